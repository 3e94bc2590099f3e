/*
 * Keeps one process-wide sprite table keyed by name. Registering a name twice, or asking for an
 * unknown one, logs an error; the second registration is ignored and the lookup returns null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Com.Core
{
	public class BodyPool {
		private static Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
		public static void SetSprite(string name, Sprite sp) {
			if(sprites.ContainsKey(name)) {
				OutLog.Error(null, "ERROR:have contain sprite=" + name);
				return;
			}
			sprites[name] = sp;
		}
		public static Sprite GetSprite(string name) {
			if(!sprites.ContainsKey(name)) {
				OutLog.Error(null, "ERROR:not contain sprite=" + name);
				// Callers get null for an unregistered name and must check for it.
				return null;
			}
			return sprites[name];
		}
	}
	
}
