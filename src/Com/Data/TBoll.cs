namespace Com.Data
{
    /// <summary>
    /// 球和刺的外观表: 半径(缩放为1时)和精灵图名 (BodyPool里)
    /// </summary>
    public class TBoll : TBase
    {
        public float radius;
        public string spriteName;
    }
}
