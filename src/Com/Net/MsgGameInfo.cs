/*
 * Decodes a player's game statistics record into GameInfo. If the query was for the local player,
 * it stores the record in LoginModel and refreshes the login view. Every reply is passed on to
 * UserInfoView.
 */
using System.IO;
namespace Com.Net
{
    class MsgGameInfo
    {
        public static void Get_MsgGameInfo(INetData data)
        {
            GameInfo value = new GameInfo();
            MemoryStream stream = data.GetMemoryStream();
            value.ucAvatar = NetUtils.ReadUByte(stream);
            // Second byte is read only to keep the stream aligned.
            NetUtils.ReadUByte(stream);
            value.usLevel = NetUtils.ReadUShort(stream);
            value.dwExp = NetUtils.ReadUInt(stream);
            value.dwLevexp = NetUtils.ReadUInt(stream);
            value.dwGameTimes = NetUtils.ReadUInt(stream);
            value.dwWinTimes = NetUtils.ReadUInt(stream);
            value.dwMaxWeight = NetUtils.ReadUInt(stream);
            value.dwKillTimes = NetUtils.ReadUInt(stream);
            value.dwEatTimes = NetUtils.ReadUInt(stream);
            value.strAvatarURL = NetUtils.ReadString(stream, 255);
            // isQueryMyself is set by MsgQuery.Send_QueryGameInfo, so the answer depends on the
            // last game info query sent, not on the contents of this reply.
            if (Singleton<LoginModel>.Instance.isQueryMyself)
            {
                Singleton<LoginModel>.Instance.userGameInfo = value;
                Singleton<LoginView>.Instance.UpdateUserBaseInfo();
            }
            Singleton<UserInfoView>.Instance.UpdateGameInfo(value);
        }
    }
}
