namespace Com.Net
{
    /// <summary>
    /// 角色消息(1111). 字段顺序: ushort usAction, ushort usData, uint idRole, string(64) name
    /// (与 MsgRole.Send_SlectRoleIdx 相同).
    /// </summary>
    public class RoleData
    {
        public ushort usAction;
        public ushort usData;
        public uint idRole;
        public string name;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            usAction = NetUtils.ReadUShort(stream);
            usData = NetUtils.ReadUShort(stream);
            idRole = NetUtils.ReadUInt(stream);
            name = NetUtils.ReadString(stream, 64);
        }
    }
}
