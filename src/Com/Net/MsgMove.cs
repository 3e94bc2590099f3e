/*
 * Sends a movement request (type 1301): a 32-bit zero, then mode byte, speed step byte and 16-bit
 * direction.
 */
using System.IO;
namespace Com.Net
{
    class MsgMove
    {
        public static void Send_MsgMove(byte mode, byte speedStep, ushort dir)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUInt(message, 0u);
            NetUtils.WriteUByte(message, mode);
            NetUtils.WriteUByte(message, speedStep);
            NetUtils.WriteUShort(message, dir);
            NetUtils.Send(message, 1301);
        }
    }
}
