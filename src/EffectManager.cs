/*
 * Looks up an effect's config by id, instantiates its prefab at a world position or, when given a
 * parent, at a local position on the parent's layer, scales it uniformly and returns the object.
 */
using UnityEngine;
using Com.Data;

public class EffectManager
{
    private static volatile EffectManager instance = null;
    public static EffectManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EffectManager();
            }
            return instance;
        }
    }

    public GameObject PlayEffect(int effectId, Vector3 pos, Transform parent = null)
    {
        // Unknown ids are logged and yield null, so callers must handle a null object.
        if (!TData<TEffect>.Contains(effectId))
        {
            OutLog.Error((string)null, "not exist effect id = " + effectId);
            return null;
        }

        TEffect effect = TData<TEffect>.GetData(effectId);
        GameObject prefab = ResManager.Instance.LoadEffect(effect.url) as GameObject;
        GameObject go = GameObject.Instantiate(prefab) as GameObject;
        go.SetActive(true);
        if (parent == null)
        {
            go.transform.position = pos;
        }
        else
        {
            NGUITools.SetLayer(go, parent.gameObject.layer);
            go.transform.parent = parent;
            go.transform.localPosition = pos;
        }
        go.transform.localScale = new Vector3(effect.scale, effect.scale, effect.scale);
        if (!effect.isLoop)
        {
            // Non-looping effects are destroyed 0.1 seconds after their configured time; looping
            // ones stay until the caller destroys them.
            GameObject.Destroy(go, effect.time + 0.1f);
        }
        return go;
    }
}
