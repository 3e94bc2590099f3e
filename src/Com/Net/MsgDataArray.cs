/*
 * Reads a typed data array header (type byte, count byte, 16-bit value). It acts only on type 5,
 * taking its first 32-bit entry as the fight end time.
 */
using System.IO;
namespace Com.Net
{
    class MsgDataArray
    {
        public static void Get_MsgDataArray(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            byte b2 = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUShort(stream);
            uint endTime;
            // For type 5 with a count of zero, nothing more is read. Other types are left unread.
            if (b == 5)
            {
                if (b2 < 1)
                {
                    return;
                }
                endTime = NetUtils.ReadUInt(stream);
                Singleton<FightModel>.Instance.endTime = endTime;
                Singleton<MainView>.Instance.UpdateTime();
            }
        }
    }
}
