/*
 * Applies the daily-best reply. The reply holds two weights and two 64-byte player names; the
 * weights are stored divided by 100 in RankModel, and then BestView is redrawn.
 */
using System.IO;
namespace Com.Net
{
    class MsgBestInfo
    {
        public static void Get_MsgBestInfo(INetData data)
        {
            MemoryStream stream = data.GetMemoryStream();
            uint num = NetUtils.ReadUInt(stream);
            uint num2 = NetUtils.ReadUInt(stream);
            string todayBestPlayer = NetUtils.ReadString(stream, 64);
            string storyBestPlayer = NetUtils.ReadString(stream, 64);
            Singleton<RankModel>.Instance.todayBestPlayer = todayBestPlayer;
            // Integer division drops the remainder, so 12345 stores as 123.
            Singleton<RankModel>.Instance.todayBestWeight = num / 100u;
            Singleton<RankModel>.Instance.storyBestPlayer = storyBestPlayer;
            Singleton<RankModel>.Instance.storyBestWeight = num2 / 100u;
            Singleton<BestView>.Instance.UpdateShow();
        }
    }
}
