/*
 * Stores the user info that arrives when a match begins.
 */
namespace Com.Net
{
    class MsgUserInfo
    {
        /// <summary>
        /// 进入比赛时收到: 保存用户信息, 自己的id决定哪些球是自己的.
        /// </summary>
        public static void Get_MsgUserInfo(INetData data)
        {
            UserInfoData value = new UserInfoData();
            value.MatchNetData(data);
            Singleton<LoginModel>.Instance.userInfoData = value;
            // From here on, IsMyself is true for this id.
            World.myself.id = value.idUser;
        }
    }
}
