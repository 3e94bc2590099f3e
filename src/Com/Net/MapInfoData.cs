namespace Com.Net
{
    /// <summary>
    /// 地图信息(1321). 字段顺序: uint idMap (TMap 的 id), uint idTemplate (场景模板).
    /// </summary>
    public class MapInfoData
    {
        public uint idMap;
        public uint idTemplate;

        public void MatchNetData(INetData data)
        {
            System.IO.MemoryStream stream = data.GetMemoryStream();
            idMap = NetUtils.ReadUInt(stream);
            idTemplate = NetUtils.ReadUInt(stream);
        }
    }
}
