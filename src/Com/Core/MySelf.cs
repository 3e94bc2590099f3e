/*
 * Tracks the player's own balls by id, kept current through Add and Remove. Each frame, Update
 * flags the heaviest ball. GetCameraView turns all the balls into a centre point and a zoom for
 * the camera. IsMyself counts both the player id and any listed ball id as the player's.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Core
{
	/// <summary>
	/// 玩家自己(World.myself): 自己的id、外观、总重量和质量, 以及场景里属于自己的球。
	/// 摄像机对准这些球的范围中心, 范围越大视野越大。
	/// </summary>
	public class MySelf : MonoBehaviour {
		// 视野(正交大小)在配置的基础距离上随球的范围半径增加的倍数
		private const float VIEW_RADIUS_SCALE = 2f;

		public uint id;
		public uint baseLook;
		// 总重量(服务器数值÷100, 至少10)
		public uint weight;
		// 显示的质量
		public uint mass;
		public Camp camp = Camp.None;
		// 自己的球所占范围的中心和半径
		public float x;
		public float y;
		public float Radius;
		// 收到的自己的球的移动同步数
		public int moveCollectCount;

		private Dictionary<uint, EntityMyself> bolls = new Dictionary<uint, EntityMyself>();

		public int Count {
			get { return bolls.Count; }
		}

		/// <summary>
		/// 标出最重的球
		/// </summary>
		void Update() {
			EntityMyself biggest = null;
			// Strict > keeps the first ball met on a tie, so only one ball is flagged.
			foreach(EntityMyself boll in bolls.Values) {
				if(biggest == null || boll.weight > biggest.weight) {
					biggest = boll;
				}
			}
			foreach(EntityMyself boll in bolls.Values) {
				boll.bbiggest = boll == biggest;
			}
		}

		public void UpdateMass() {
			mass = weight;
			Singleton<MainView>.Instance.UpdateUserMass();
		}

		public void Add(uint id, EntityMyself boll) {
			bolls[id] = boll;
		}

		public void Remove(uint id) {
			bolls.Remove(id);
		}

		public bool IsMyself(uint id) {
			return id == this.id || bolls.ContainsKey(id);
		}

		/// <summary>
		/// x, y为自己所有球(含半径)外框的中心, z为想要的正交大小: 基础距离 + 外框半径×2。
		/// 没有球时保持上次的中心, 用基础距离。
		/// </summary>
		public Vector3 GetCameraView() {
			// Radius is reset so no stale size remains after the last ball leaves.
			if(bolls.Count == 0) {
				Radius = 0f;
				return new Vector3(x, y, World.cfg.cameraDistance);
			}
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;
			foreach(EntityMyself boll in bolls.Values) {
				minX = Math.Min(minX, boll.X - boll.nowRadius);
				minY = Math.Min(minY, boll.Y - boll.nowRadius);
				maxX = Math.Max(maxX, boll.X + boll.nowRadius);
				maxY = Math.Max(maxY, boll.Y + boll.nowRadius);
			}
			x = (minX + maxX) / 2f;
			y = (minY + maxY) / 2f;
			// Example: balls at (0,0) with radius 1 and (10,0) with radius 2 give a box from -1 to
			// 12 by -2 to 2. That makes the centre (5.5, 0), Radius 6.5 and the size
			// cameraDistance + 13.
			Radius = Math.Max(maxX - minX, maxY - minY) / 2f;
			return new Vector3(x, y, World.cfg.cameraDistance + Radius * VIEW_RADIUS_SCALE);
		}
	}
}
