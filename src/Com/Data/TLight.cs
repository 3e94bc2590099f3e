namespace Com.Data
{
    /// <summary>
    /// 光点表: 光点的精灵图名 (BodyPool里)
    /// </summary>
    public class TLight : TBase
    {
        public string spriteName;
    }
}
