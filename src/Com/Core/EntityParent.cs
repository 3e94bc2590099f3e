/*
 * Holds the fields that every scene entity shares and the attribute updates they all take.
 * Subclasses override EnterWorld and LeaveWorld to build and remove their objects, using LoadBody.
 */
using System;
using UnityEngine;
using Com.Net;

namespace Com.Core
{
	/// <summary>
	/// 场景里所有实体(球、刺、光点、孢子)的基类: 身份、位置、重量, 以及它在场景里的物体。
	/// 进入场景时从Resources实例化预制体放在World.bodyClone下。
	/// </summary>
	public class EntityParent {
		public uint id;
		public EntityType type;
		public string name = string.Empty;
		public Camp camp = Camp.None;
		// 配置表id
		public int cfgId;
		// 位置(地图单位)
		public float X;
		public float Y;
		public float Z;
		// 重量(服务器数值÷100)
		public uint weight;
		// 状态位(dwEffect / 属性21)
		public uint state;
		// 头部节点, 名字牌和摄像机按它定位
		public Transform head;
		// 当前显示的半径
		public float nowRadius;

		protected GameObject gameObject;

		/// <summary>
		/// 缩放随重量的平方根增长: 重量1为1, 重量100为10
		/// </summary>
		public float scale {
			get { return (float)Math.Sqrt(weight); }
		}

		public virtual void EnterWorld() {
		}

		public virtual void LeaveWorld() {
		}

		/// <summary>
		/// 重量以服务器数值(×100)传来; 状态整体替换
		/// </summary>
		public virtual void UpdateAttr(AttrType attrType, uint value1, uint value2) {
			switch(attrType) {
			case AttrType.Weight:
				// Integer division drops the remainder: 12345 gives weight 123 and a scale of
				// about 11.09. Values under 100 give weight 0 and scale 0.
				weight = value1 / 100;
				break;
			case AttrType.Status:
				state = value1;
				break;
			}
		}

		/// <summary>
		/// 实例化预制体, 放到场景的实体节点下
		/// </summary>
		protected GameObject LoadBody(string path) {
			// The prefab comes from ResManager and is cloned. The clone is named type_id, for
			// example Light_42.
			GameObject prefab = ResManager.Instance.Load(path) as GameObject;
			GameObject go = GameObject.Instantiate(prefab) as GameObject;
			go.transform.parent = World.bodyClone;
			go.name = type + "_" + id;
			return go;
		}
	}
}
