/*
 * Routes in-game ranking updates to MainView by subtype. Each branch receives the stream
 * positioned just past the 4-byte header.
 */
using System.IO;
namespace Com.Net
{
    class MsgGameOrder
    {
        public static void Get_MsgGameOrder(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            byte b = NetUtils.ReadUByte(stream);
            byte b2 = NetUtils.ReadUByte(stream);
            uint num = NetUtils.ReadUShort(stream);
            // Subtype 0 replaces the list, 2 appends, and 3 changes entries, each with the count
            // byte. Subtype 1 is the local player's own entry and is skipped when the count is 0.
            switch (b)
            {
                case 1:
                    if (b2 < 1)
                    {
                        return;
                    }
                    Singleton<MainView>.Instance.UpdateRankData_my(stream);
                    break;
                case 0:
                    Singleton<MainView>.Instance.UpdateRankData_list(b2, stream);
                    break;
                case 2:
                    Singleton<MainView>.Instance.UpdateRankData_append(b2, stream);
                    break;
                case 3:
                    Singleton<MainView>.Instance.UpdateRankData_change(b2, stream);
                    break;
            }
        }
    }
}
