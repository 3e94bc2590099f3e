/// <summary>
/// 战斗模式
/// </summary>
public enum FightMode
{
}
