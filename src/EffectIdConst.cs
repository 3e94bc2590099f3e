using UnityEngine;

/// <summary>
/// Effect table ids. PlayEffect logs an error and returns null for any id missing from TEffect.
/// </summary>
public class EffectIdConst
{
    /// <summary>
    /// 撞墙
    /// </summary>
    public const int HitWall = 271014;
    /// <summary>
    /// 子弹击中玩家
    /// </summary>
    public const int BulletHitPlayer = 271005;
    /// <summary>
    /// 子弹击中掉落物
    /// </summary>
    public const int BulletHitOther = 271010;
    /// <summary>
    /// 炸弹击中食物
    /// </summary>
    public const int BombHitItem = 271016;
    /// <summary>
    /// 炸弹击中玩家
    /// </summary>
    public const int BombHitPlayer = 271017;
}
