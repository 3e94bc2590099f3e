/*
 * Builds the scene object for one ball or thorn from its TBoll row and keeps its position in step
 * with the server. A thorn is a single sprite whose scale follows its weight. A ball gets head,
 * arrow and name children and hands itself to its BollController. MoveByCheck stores the mode,
 * speed and checked position, and MoveStep then advances the object each frame. Effects load
 * asynchronously, so OnEffectLoaded first checks that the ball still wants one and still exists.
 */
using System;
using UnityEngine;
using Com.Data;
using Com.Net;

namespace Com.Core
{
	/// <summary>
	/// 球(自己的或其他玩家的)和刺。球的物体由BollController驱动(头、箭头、名字牌、出生特效),
	/// 刺由ThornController转动。每帧沿服务器给的方向和速度前进, 收到移动同步时校正位置。
	/// </summary>
	public class EntityBoll : EntityParent {
		private const string BOLL_PATH = "Default/Boll";
		private const string THORN_PATH = "Default/Thorn";

		public uint ownerId;
		// 朝向(角度, 0为+x, 逆时针)
		public int face;
		public TBoll cfg;
		public BollController controller;

		public SpriteRenderer headSpriteRenderer;
		public Transform nameBoard;
		public Renderer nameRenderer;
		public GameObject arrow;
		public GameObject rebornEffect;
		// 是否已加上出生特效
		public bool addEffect = false;

		// 当前移动方式和速度(地图单位/秒)
		private MOVE_MODE moveMode = MOVE_MODE.STOP;
		private float speed = 0f;

		public EntityBoll(EntityType type) {
			this.type = type;
		}

		// 状态第0位: 出生保护
		public bool isProtect {
			get { return MathUtils.BitTest(state, 0) == 1; }
		}

		// 状态第1位: 隐身
		public bool isInVisible {
			get { return MathUtils.BitTest(state, 1) == 1; }
		}

		public override void EnterWorld() {
			// The TBoll row supplies the sprite name here, and also the radius used for a thorn's
			// nowRadius.
			cfg = TData<TBoll>.GetData(cfgId);
			if(type == EntityType.Thorn) {
				gameObject = LoadBody(THORN_PATH);
				head = gameObject.transform;
				gameObject.GetComponent<SpriteRenderer>().sprite = BodyPool.GetSprite(cfg.spriteName);
				gameObject.transform.position = new Vector3(X, Y, Z);
				UpdateThornScale();
				// A thorn gets no controller, so the ball setup below is skipped and MoveStep
				// leaves the thorn where it is.
				return;
			}
			gameObject = LoadBody(BOLL_PATH);
			head = gameObject.transform.FindChild("head");
			headSpriteRenderer = head.GetComponent<SpriteRenderer>();
			headSpriteRenderer.sprite = BodyPool.GetSprite(cfg.spriteName);
			arrow = gameObject.transform.FindChild("arrow").gameObject;
			nameBoard = gameObject.transform.FindChild("name");
			nameRenderer = nameBoard.GetComponent<Renderer>();
			nameBoard.GetComponent<TextMesh>().text = name;

			controller = gameObject.GetComponent<BollController>();
			controller.snake = this;
			controller.InitNode();
		}

		public override void LeaveWorld() {
			if(controller != null) {
				// Flagging the controller makes MoveStep return at once for this ball from now on.
				controller.isLeave = true;
			}
			// Clearing addEffect makes an effect load that is still in progress discard its
			// result.
			addEffect = false;
			rebornEffect = null;
			if(gameObject != null) {
				GameObject.Destroy(gameObject);
				gameObject = null;
			}
			head = null;
		}

		public override void UpdateAttr(AttrType attrType, uint value1, uint value2) {
			base.UpdateAttr(attrType, value1, value2);
			if(attrType != AttrType.Weight) {
				return;
			}
			// Only a weight change rescales: a ball through its controller, a thorn directly while
			// its object exists.
			if(controller != null) {
				controller.updateScale();
			}
			else if(type == EntityType.Thorn && gameObject != null) {
				UpdateThornScale();
			}
		}

		private void UpdateThornScale() {
			gameObject.transform.localScale = Vector3.one * scale;
			// Example: weight 400 gives scale 20, so a row radius of 0.5 is shown as 10.
			nowRadius = scale * cfg.radius;
		}

		/// <summary>
		/// 每帧沿当前朝向(被击退时为击退方向)按速度前进; 停止时只同步位置
		/// </summary>
		public void MoveStep() {
			if(controller == null || controller.isLeave) {
				return;
			}
			Vector3 pos = controller.transform.position;
			if(moveMode != MOVE_MODE.STOP && speed > 0) {
				// destFace is in degrees from +x, counterclockwise. At 90 degrees, speed 5 and a
				// 0.02 s frame, the ball moves 0.1 up.
				double rad = controller.destFace * Math.PI / 180.0;
				pos.x += (float)Math.Cos(rad) * speed * Time.deltaTime;
				pos.y += (float)Math.Sin(rad) * speed * Time.deltaTime;
				controller.transform.position = pos;
			}
			// X and Y follow the object even when it is stopped, so MySelf.GetCameraView reads the
			// object's actual position.
			X = pos.x;
			Y = pos.y;
		}

		/// <summary>
		/// 服务器的移动同步: 位置校正到checkPos, 之后按新的方式、朝向和速度前进
		/// </summary>
		public virtual void MoveByCheck(Vector2 checkPos, Vector2 currPos, int cface, int dface, MOVE_MODE ucMode, float speed) {
			moveMode = ucMode;
			this.speed = speed;
			face = dface;
			// The entity's X and Y jump to checkPos at once. The object itself is left to the
			// controller, which receives both the checked and the current position.
			X = checkPos.x;
			Y = checkPos.y;
			if(controller != null) {
				controller.MoveByCheck(checkPos, currPos, cface, dface, ucMode, speed);
			}
		}

		/// <summary>
		/// 加上特效: 特效图加载完后在球上生成
		/// </summary>
		public void AddEffect(string effect) {
			addEffect = true;
			// The effect object is only created once its sprites have loaded, in OnEffectLoaded.
			EffectResourse.Instance.LoadEffectRes(effect, OnEffectLoaded);
		}

		public void RemoveEffect(string effect) {
			addEffect = false;
			if(rebornEffect != null) {
				GameObject.Destroy(rebornEffect);
				rebornEffect = null;
			}
		}

		private void OnEffectLoaded(string effect) {
			// 加载期间特效已被去掉或球已离开
			if(!addEffect || gameObject == null || rebornEffect != null) {
				return;
			}
			// Reaching this point means no effect child exists yet, so repeated AddEffect calls
			// still leave only one.
			rebornEffect = new GameObject(effect);
			rebornEffect.transform.parent = gameObject.transform;
			rebornEffect.transform.localPosition = Vector3.zero;
			// The effect's size follows the ball's scale: weight 100 gives scale 10, so 10 × 3.8 =
			// 38.
			rebornEffect.transform.localScale = Vector3.one * scale * 3.8f;
			SpriteRenderer effectRenderer = rebornEffect.AddComponent<SpriteRenderer>();
			if(EffectResourse.Instance.GetSpriteCount(effect) > 0) {
				effectRenderer.sprite = EffectResourse.Instance.GetSprite(effect, 0);
			}
			controller.initRebornEffect();
		}
	}
}
