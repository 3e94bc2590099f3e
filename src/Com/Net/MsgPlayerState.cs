/*
 * Receives and sends player state flags as (user id, flag) pairs after a 4-byte header of type
 * byte, count byte and 16-bit value.
 */
using System.IO;
namespace Com.Net
{
    class MsgPlayerState
    {
        public static void Get_MsgPlayerState(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUByte(stream);
            uint num2 = NetUtils.ReadUShort(stream);
            // Only type 1 is applied. The count byte sets how many 8-byte pairs are read.
            if (b == 1)
            {
                for (int i = 0; i < (int)num; i++)
                {
                    uint num3 = NetUtils.ReadUInt(stream);
                    uint num4 = NetUtils.ReadUInt(stream);
                    SceneManager.Instance.updatePlayState(num3, num4);
                }
            }
        }
        /// <summary>
        /// Sends a single pair, with header type 11 and count 1, as message type 1401.
        /// </summary>
        public static void Send_MsgPlayerState(uint idUser, uint dwFlag)
        {
            MemoryStream message = new MemoryStream();
            NetUtils.WriteUByte(message, 11);
            NetUtils.WriteUByte(message, 1);
            NetUtils.WriteUShort(message, 0);
            NetUtils.WriteUInt(message, idUser);
            NetUtils.WriteUInt(message, dwFlag);
            NetUtils.Send(message, 1401);
        }
    }
}
