namespace Com.Net
{
    /// <summary>
    /// 刺, 光点或孢子(1332; 1335 的光点也用它). 字段顺序: uint id, uint idOwner (孢子为其 TLight 的id),
    /// uint weight (重量×100), ushort usPosX, ushort usPosY (坐标×100), ushort usDir (角度),
    /// byte ucTypeType (0 光点, 1 刺, 2 孢子), byte ucNewBorn.
    /// </summary>
    public class MonsterInfoData
    {
        public uint id;
        public uint idOwner;
        public uint weight;
        public ushort usPosX;
        public ushort usPosY;
        public ushort usDir;
        public byte ucTypeType;
        public byte ucNewBorn;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            id = NetUtils.ReadUInt(stream);
            idOwner = NetUtils.ReadUInt(stream);
            weight = NetUtils.ReadUInt(stream);
            usPosX = NetUtils.ReadUShort(stream);
            usPosY = NetUtils.ReadUShort(stream);
            usDir = NetUtils.ReadUShort(stream);
            ucTypeType = NetUtils.ReadUByte(stream);
            ucNewBorn = NetUtils.ReadUByte(stream);
        }
    }
}
