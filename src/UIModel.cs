/*
 * Places configured effect objects over UI2 elements using this object's camera. ShowEffect
 * projects the target through the UI2 camera into screen space and then back into this camera's
 * world. It then reuses the cached object for that effect id, or creates one from the TEffect
 * config. Awake must run first, as it sets Instance and both cameras.
 */
using System.Collections.Generic;
using UnityEngine;
using Com.Data;

public class UIModel : MonoBehaviour {

    public static UIModel Instance;
    public Camera RelatedCamera;
    public Camera ViewCamera;
    private UIViewport viewport;

    private Dictionary<int, GameObject> effectDic = new Dictionary<int, GameObject>();
    void Awake()
    {
        Instance = this;
        ViewCamera = this.transform.gameObject.GetComponent<Camera>();
        RelatedCamera = World.cameraUI2;
    }

    public void ShowEffect(int effectId, Transform slotUI2)
    {
        // The screen z from the UI2 camera is reused as the distance for this camera's
        // unprojection.
        Vector3 pos = this.ViewCamera.ScreenToWorldPoint(RelatedCamera.WorldToScreenPoint(slotUI2.transform.position));
        
        if (effectDic.ContainsKey(effectId))
        {
            // A cached effect is only reactivated and moved, so its scale and parent stay as
            // created.
            effectDic[effectId].SetActive(true);
            effectDic[effectId].transform.position = pos;
        }
        else
        {
            GameObject go = CreateUIEffect(effectId, pos);
            // Unknown ids are not cached, so each later call looks them up and logs again.
            if (go != null)
                effectDic[effectId] = go;
        }
    }

    public void HideEffect(int effectId)
    {
        if (effectDic.ContainsKey(effectId))
        {
            effectDic[effectId].SetActive(false);
        }
    }

    private GameObject CreateUIEffect(int effectId, Vector3 pos)
    {
        if (!TData<TEffect>.Contains(effectId))
        {
            OutLog.Error(null, "not exist effect id = " + effectId);
            return null;
        }
        TEffect config = TData<TEffect>.GetData(effectId);
        GameObject data = ResManager.Instance.LoadEffect(config.url) as GameObject;
        GameObject out_pre = (GameObject)Object.Instantiate(data);
        out_pre.SetActive(true);
        out_pre.transform.parent = this.transform;
        NGUITools.SetLayer(out_pre, LayerMask.NameToLayer("UIModel"));
        out_pre.transform.localScale = new Vector3(config.scale, config.scale, config.scale);
        out_pre.transform.position = pos;
        return out_pre;
    }
}
