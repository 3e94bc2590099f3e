/*
 * Decodes two fixed-layout end-of-game records: a result summary and a result order entry. Each is
 * read field by field in wire order from the payload stream.
 */
using System.IO;
namespace Com.Net
{
    class MsgGameResult
    {
        /// <summary>
        /// Layout: three 32-bit values, two bytes (the second named colot), a 16-bit value, then
        /// 32-bit weight, another 32-bit value and 32-bit time remaining.
        /// </summary>
        public static void Get_MsgGameResult(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint num = NetUtils.ReadUInt(stream);
            uint num2 = NetUtils.ReadUInt(stream);
            uint num3 = NetUtils.ReadUInt(stream);
            byte b = NetUtils.ReadUByte(stream);
            byte colot = NetUtils.ReadUByte(stream);
            uint num4 = NetUtils.ReadUShort(stream);
            uint weight = NetUtils.ReadUInt(stream);
            uint num5 = NetUtils.ReadUInt(stream);
            uint timeRemain = NetUtils.ReadUInt(stream);
        }
    }
    class MsgGameResultOrder
    {
        /// <summary>
        /// Layout: a 32-bit value, four bytes, two 16-bit values, 32-bit time remaining and weight,
        /// three 64-byte strings (name, title, target) and a 255-byte avatar URL.
        /// </summary>
        public static void Get_MsgGameResultOrder(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint num = NetUtils.ReadUInt(stream);
            byte b = NetUtils.ReadUByte(stream);
            byte color = NetUtils.ReadUByte(stream);
            byte ActonColor = NetUtils.ReadUByte(stream);
            byte b2 = NetUtils.ReadUByte(stream);
            uint num2 = NetUtils.ReadUShort(stream);
            uint num3 = NetUtils.ReadUShort(stream);
            uint timeRemain = NetUtils.ReadUInt(stream);
            uint weight = NetUtils.ReadUInt(stream);
            string name = NetUtils.ReadString(stream, 64);
            string title = NetUtils.ReadString(stream, 64);
            string target = NetUtils.ReadString(stream, 64);
            string avatarUrl = NetUtils.ReadString(stream, 255);
        }
    }
}
