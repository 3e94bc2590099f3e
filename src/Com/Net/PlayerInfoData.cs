namespace Com.Net
{
    /// <summary>
    /// 角色的一个球(1331). 字段顺序: uint idRole (球的id), uint idOwner (玩家id), uint dwBaseLook,
    /// uint dwWeight (重量×100), uint dwEffect, ushort usPosX, ushort usPosY (坐标×100), ushort usDir (角度),
    /// string(64) name.
    /// </summary>
    public class PlayerInfoData
    {
        public uint idRole;
        public uint idOwner;
        public uint dwBaseLook;
        public uint dwWeight;
        public uint dwEffect;
        public ushort usPosX;
        public ushort usPosY;
        public ushort usDir;
        public string name;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            idRole = NetUtils.ReadUInt(stream);
            idOwner = NetUtils.ReadUInt(stream);
            dwBaseLook = NetUtils.ReadUInt(stream);
            dwWeight = NetUtils.ReadUInt(stream);
            dwEffect = NetUtils.ReadUInt(stream);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
            usDir = NetUtils.ReadUShort(stream);
            name = NetUtils.ReadString(stream, 64);
        }
    }
}
