namespace Com.Net
{
    /// <summary>
    /// 进入比赛时的用户信息(1330). 字段顺序: uint idUser (自己的id, 即自己的球的 idOwner).
    /// </summary>
    public class UserInfoData
    {
        public uint idUser;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            idUser = NetUtils.ReadUInt(stream);
        }
    }
}
