namespace Com.Core
{
	/// <summary>
	/// 场景里实体的种类
	/// </summary>
	public enum EntityType {
		Myself,		// 自己的球
		Snake,		// 其他玩家的球
		Thorn,		// 刺
		Light,		// 光点
		Spore,		// 孢子
	}

	/// <summary>
	/// 阵营
	/// </summary>
	public enum Camp {
		None,
		Blue,
		Red,
	}

	/// <summary>
	/// 与自己的关系, 决定名字的颜色
	/// </summary>
	public enum Relationship {
		Myself,
		Friend,
		Enemy,
	}

	/// <summary>
	/// 特效加载完成的回调, 参数为特效名
	/// </summary>
	public delegate void EffectCallBack(string effect);
}

namespace Com.Net
{
	/// <summary>
	/// 角色属性消息(1333)刷新的属性
	/// </summary>
	public enum AttrType {
		Weight,		// 重量
		Status,		// 状态位: 第0位出生保护, 第1位隐身
	}

	/// <summary>
	/// 移动指令(1301)和移动同步(1302)里的移动方式
	/// </summary>
	public enum MOVE_MODE : byte {
		STOP = 0,	// 停止
		MOVE = 1,	// 按方向移动
	}
}
