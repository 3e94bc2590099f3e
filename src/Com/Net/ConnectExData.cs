namespace Com.Net
{
    /// <summary>
    /// 帐号服务器登录结果(1003). 字段顺序: uint idAccount, uint dwAuthenID, uint dwPort,
    /// string(64) szInfo, string(64) szAccount.
    /// 成功时 idAccount 非0, dwAuthenID 为游戏服务器的令牌, szInfo 为游戏服务器IP;
    /// 失败时 idAccount 为0, szInfo 为原因.
    /// </summary>
    public class ConnectExData
    {
        public uint idAccount;
        public uint dwAuthenID;
        public uint dwPort;
        public string szInfo;
        public string szAccount;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            idAccount = NetUtils.ReadUInt(stream);
            dwAuthenID = NetUtils.ReadUInt(stream);
            dwPort = NetUtils.ReadUInt(stream);
            szInfo = NetUtils.ReadString(stream, 64);
            szAccount = NetUtils.ReadString(stream, 64);
        }
    }
}
