/// <summary>
/// 数据模型基类, 每种模型一个单例
/// </summary>
public class BaseModel<T> : Singleton<T> where T : new()
{
}
