/*
 * Shows lights and spores and reuses their objects. An entity keeps its GameObject after
 * LeaveWorld: the object is hidden and moved under World.bodyFree, and the entity is queued in a
 * static pool. Lights share one queue; spores have one queue per cfgId. EnterWorld loads a prefab
 * only when the entity has no object yet, and otherwise reparents and resets the existing one.
 * MoveByCheck sets a target that MoveStep then eases toward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.Data;

namespace Com.Core
{
	/// <summary>
	/// 光点和孢子。离开场景的不销毁, 隐藏后放回池里(光点一个池, 孢子按cfgId分池), 下次进入时复用。
	/// 孢子收到移动同步后每帧滑向校正位置。
	/// </summary>
	public class EntityLight : EntityParent {
		private const string LIGHT_PATH = "Default/Light";
		private const string SPORE_PATH = "Default/Spore";
		// 孢子每秒追上与校正位置差距的比例
		private const float FOLLOW_RATE = 15f;

		public static Queue<EntityLight> lightCollector = new Queue<EntityLight>();
		public static Dictionary<int, Queue<EntityLight>> sporeCollector = new Dictionary<int, Queue<EntityLight>>();

		// 是否在池里
		public bool inCollector = false;
		// 1: 出生时从无长大
		public int bornType;
		private TLight cfg;
		private LightController controller;

		private Vector2 targetPos;
		private bool isMoving = false;

		public EntityLight(EntityType type) {
			this.type = type;
		}

		/// <summary>
		/// 预先生成光点物体, 隐藏着放进池里
		/// </summary>
		public void PrepLoad() {
			// Uses the current cfgId, type and position, so those must be set before calling.
			LoadLight();
			gameObject.transform.parent = World.bodyFree;
			gameObject.SetActive(false);
			inCollector = true;
			lightCollector.Enqueue(this);
		}

		private void LoadLight() {
			cfg = TData<TLight>.GetData(cfgId);
			// type picks the prefab; the TLight row is read for both lights and spores.
			gameObject = LoadBody(type == EntityType.Spore ? SPORE_PATH : LIGHT_PATH);
			gameObject.transform.position = new Vector3(X, Y, Z);
			head = gameObject.transform;
			controller = gameObject.GetComponent<LightController>();
			controller.light = this;
		}

		public override void EnterWorld() {
			if(gameObject == null) {
				LoadLight();
			}
			else {
				cfg = TData<TLight>.GetData(cfgId);
				// A pooled object returns under World.bodyClone, where LoadBody places new ones.
				gameObject.transform.parent = World.bodyClone;
			}
			gameObject.name = type + "_" + id;
			gameObject.transform.position = new Vector3(X, Y, Z);
			gameObject.transform.localScale = Vector3.one * scale;
			isMoving = false;
			controller.isLeave = false;
			controller.SetBornType(bornType, cfg);
			gameObject.SetActive(true);
			controller.EnterWorld();
		}

		public override void LeaveWorld() {
			// The controller is flagged and movement is stopped before the object is hidden.
			controller.isLeave = true;
			isMoving = false;
			gameObject.SetActive(false);
			gameObject.transform.parent = World.bodyFree;
			inCollector = true;
			// Each spore queue is created the first time a spore of that cfgId leaves.
			if(type == EntityType.Spore) {
				if(!sporeCollector.ContainsKey(cfgId)) {
					sporeCollector[cfgId] = new Queue<EntityLight>();
				}
				sporeCollector[cfgId].Enqueue(this);
			}
			else {
				lightCollector.Enqueue(this);
			}
		}

		/// <summary>
		/// 每帧滑向最近一次校正的位置, 到达后停下
		/// </summary>
		public void MoveStep() {
			if(!isMoving || gameObject == null) {
				return;
			}
			Vector3 pos = gameObject.transform.position;
			// Exponential easing: with a 0.02 s frame, t is 0.3, so each frame closes 30% of the
			// remaining gap. Frames of 1/15 s or longer snap straight to the target.
			float t = Math.Min(1f, Time.deltaTime * FOLLOW_RATE);
			pos.x += (targetPos.x - pos.x) * t;
			pos.y += (targetPos.y - pos.y) * t;
			// Within 0.01 on both axes the position snaps to the target and movement stops, so the
			// easing ends.
			if(t >= 1f || (Math.Abs(targetPos.x - pos.x) < 0.01f && Math.Abs(targetPos.y - pos.y) < 0.01f)) {
				pos.x = targetPos.x;
				pos.y = targetPos.y;
				isMoving = false;
			}
			gameObject.transform.position = pos;
			X = pos.x;
			Y = pos.y;
		}

		/// <summary>
		/// 服务器校正的位置
		/// </summary>
		public void MoveByCheck(Vector2 pos) {
			targetPos = pos;
			isMoving = true;
		}
	}
}
