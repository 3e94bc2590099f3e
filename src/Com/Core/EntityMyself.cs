/*
 * Marks a ball as one of the player's own. Each movement sync it receives is counted in
 * World.myself before the usual ball handling.
 */
using UnityEngine;
using Com.Net;

namespace Com.Core
{
	/// <summary>
	/// 自己的球: 由World.myself统一管理, 摄像机跟随
	/// </summary>
	public class EntityMyself : EntityBoll {
		// 是否是自己最大的球(名字始终可读)
		public bool bbiggest = false;

		public EntityMyself() : base(EntityType.Myself) {
		}

		public override void MoveByCheck(Vector2 checkPos, Vector2 currPos, int cface, int dface, MOVE_MODE ucMode, float speed) {
			World.myself.moveCollectCount++;
			base.MoveByCheck(checkPos, currPos, cface, dface, ucMode, speed);
		}
	}
}
