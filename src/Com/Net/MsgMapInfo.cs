/*
 * Decodes a map info record and tells SceneManager to load that map and template.
 */
namespace Com.Net
{
    class MsgMapInfo
    {
        public static void Get_MsgMapInfo(INetData data)
        {
            MapInfoData value = new MapInfoData();
            value.MatchNetData(data);
            World.DebugInfo("Load Map");
            SceneManager.Instance.LoadMap((int)value.idMap, value.idTemplate);
        }
    }
}
