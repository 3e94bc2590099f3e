namespace Com.Net
{
    /// <summary>
    /// 动作指令(1306). 字段顺序: uint idUser, uint idTarget, uint dwData, ushort usAction,
    /// byte ucDir, byte 补位, ushort usPosX, ushort usPosY.
    /// </summary>
    public class ActionData
    {
        public uint idUser;
        public uint idTarget;
        public uint dwData;
        public ushort usAction;
        public byte ucDir;
        public ushort usPosX;
        public ushort usPosY;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            idUser = NetUtils.ReadUInt(stream);
            idTarget = NetUtils.ReadUInt(stream);
            dwData = NetUtils.ReadUInt(stream);
            usAction = NetUtils.ReadUShort(stream);
            ucDir = NetUtils.ReadUByte(stream);
            NetUtils.ReadUByte(stream);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
        }
    }
}
