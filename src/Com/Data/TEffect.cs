namespace Com.Data
{
    /// <summary>
    /// 特效表: 预制体地址, 缩放, 是否循环, 不循环时的时长 (秒)
    /// </summary>
    public class TEffect : TBase
    {
        public string url;
        public float scale;
        public bool isLoop;
        public float time;
    }
}
