/*
 * Holds each map's camera bounds, as loaded from its config table.
 */
namespace Com.Data
{
    /// <summary>
    /// 地图表: 摄像机的边界
    /// </summary>
    public class TMap : TBase
    {
        public float minMapX;
        public float maxMapX;
        public float minMapY;
        public float maxMapY;
    }
}
