/*
 * Lazily created singleton that loads effect sprite sets and caches them by effect name and then
 * by sprite name; frames are looked up as name_index. LoadEffectRes answers from the cache, reads
 * the sprites synchronously from Resources, or starts an asset-bundle load and queues the callback
 * until LoadEffectFinish stores the sprites and fires the queued callbacks. The pools are static
 * but created only by the Instance getter, so Instance must be read before any other member is
 * used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Com.Core
{
	public class EffectResourse {
		public const string EFFECT_REBORN = "effectreborn";

		private static volatile EffectResourse instance = null;  
		
		/// <summary>
		/// 获取实例
		/// </summary>
		public static EffectResourse Instance  
		{  
			get
			{  
	            if (instance == null)
	            {
                    instance = new EffectResourse();

                    resoursePool = new Dictionary<string, Dictionary<string, Sprite>>();
                    callBackPool = new Dictionary<string, EffectCallBack>();
	            }  
	            return instance;  
	        }  
	    }
		private static Dictionary<string, Dictionary<string, Sprite>> resoursePool;
		private static Dictionary<string, EffectCallBack> callBackPool;


		public Sprite GetSprite(string effect, int index) {
			if(resoursePool.ContainsKey(effect)) {
				// For a cached effect with no frame at that index, the dictionary indexer throws
				// KeyNotFoundException; only an uncached effect returns null.
				return resoursePool[effect][effect + "_" + index];
			}
			return null;
		}
		public int GetSpriteCount(string effect) {
			if(resoursePool.ContainsKey(effect)) {
				// Counts every sprite in the set, which equals the frame count only when the set
				// holds nothing but name_index frames.
				return resoursePool[effect].Count;
			}
			return 0;
		}
		public void LoadEffectRes(string effect, EffectCallBack callback) {
			string name = effect + ".assetbundle";
			if(resoursePool.ContainsKey(effect)) {
				if(callback != null) {
					callback(effect);
				}
			}
			else {
				if (AppStart.UseAssetbundle) {
                    // A request for an effect whose bundle is still loading joins the waiting
                    // callback instead of loading it again.
                    if (callBackPool.ContainsKey(effect)) {
                        callBackPool[effect] += callback;
                        return;
                    }
                    callBackPool.Add(effect, callback);
					AssetManager.Instance.LoadAndCacheSharedAsset(name, LoadEffectFinish);
				}
				else {
					// This path finishes before returning, so the callback fires inside this call.
					Sprite[] localSprites = Resources.LoadAll<Sprite>("AssetBundle/Effect/" + effect);
					
					Dictionary<string, Sprite> pool = new Dictionary<string, Sprite>();
					foreach(Sprite sp in localSprites) {
						pool.Add(sp.name, sp);
					}
					resoursePool.Add(effect, pool);
					if(callback != null) {
						callback(effect);
					}
				}
			}
		}
		
		void LoadEffectFinish(UnityEngine.Object obj) {
            Dictionary<string, Sprite> pool = new Dictionary<string, Sprite>();
            AssetBundle bundle = (AssetBundle)obj;
            Sprite[] sprites = bundle.LoadAllAssets<Sprite>();
            string effect = null;
            foreach (Sprite sp in sprites)
            {
                if (effect == null)
                {
                    // The cache key is the text before the first underscore of a sprite name. It
                    // must equal the requested effect name, or the queued callbacks are not found.
                    effect = sp.name.Split(new char[] { '_' })[0];
                }
                pool.Add(sp.name, sp);
            }
			resoursePool.Add(effect, pool);

			// Callbacks are not removed after firing; later requests find the effect in
			// resoursePool and are answered directly.
			if(callBackPool.ContainsKey(effect) && callBackPool[effect] != null) {
				callBackPool[effect](effect);
			}
		}
	}
}
