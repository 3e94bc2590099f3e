/*
 * Keeps one screen-space name label for each entity, keyed by entity id, and reuses hidden labels
 * from a queue instead of destroying them. PreloadRes must run first so that the template object
 * is set before AddBillboard clones it. The public fields slotBillboard, RelatedCamera and
 * ViewCamera are never set in this class and must be assigned by the caller. Each frame,
 * UpdateBillboardPos derives a font size from the entity's radius and the orthographic camera
 * size. It then maps the head and name points from one camera's view into the other's world space
 * and passes both to the entity's PlayerHead.
 */
using UnityEngine;
using System.Collections;
using Com.Core;

using System.Collections.Generic;

public class BillboardManager
{
    private GameObject clonePrefab;
    public GameObject slotBillboard;
    public Camera RelatedCamera;
    public Camera ViewCamera;
    private PlayerHead head;

    /// <summary>
    /// Holds the labels in use, keyed by entity id. RemoveBillboard moves a label from here into
    /// billboardPool, while hiding a label leaves its entry here.
    /// </summary>
    private Dictionary<ulong, PlayerHead> billboardDic = new Dictionary<ulong, PlayerHead>();
    /// <summary>
    /// Holds deactivated labels waiting for reuse. AddBillboard takes a label from here before it
    /// clones a new one.
    /// </summary>
    private Queue<PlayerHead> billboardPool = new Queue<PlayerHead>();

    #region 单例相关

    private static volatile BillboardManager instance = null;

    public static BillboardManager Instance
    {
        get
        {
            // The instance is created lazily, on the first read of Instance.
            if (instance == null)
            {
                instance = new BillboardManager();
            }
            return instance;
        }
    }

    #endregion

    /// <summary>
    /// Both paths end in LoadResCallback. With asset bundles, the prefab arrives through the
    /// callback passed to AssetManager rather than being returned directly.
    /// </summary>
    public void PreloadRes()
    {
        string resPath = "";

        if (AppStart.UseAssetbundle)
        {
            resPath = "BillboardView.assetbundle";
            AssetManager.Instance.LoadAsset<GameObject>(resPath, LoadResCallback, "BillboardView");
        }
        else
        {
            resPath = "AssetBundle/UI/BillboardView";
            LoadResCallback(ResManager.Instance.Load(resPath) as GameObject);
        }
    }

    private void LoadResCallback(GameObject go)
    {
        clonePrefab = go;
        // The template stays inactive so it never shows on its own. AddBillboard switches on each
        // clone it makes.
        clonePrefab.SetActive(false);
    }

    /// <summary>
    /// If the id already has a label, that label is only reactivated. Its name, camp and head
    /// visibility stay as they were, so showHead has no effect in that case.
    /// </summary>
    public void AddBillboard(EntityParent entity, bool showHead = true)
    {
        if (!billboardDic.ContainsKey(entity.id))
        {
            // A pooled label keeps its place under slotBillboard and is refreshed with the new
            // entity's id, camp, name and head visibility.
            if (billboardPool.Count > 0)
            {
                PlayerHead playerBillboard = billboardPool.Dequeue();
                playerBillboard.SetActive(true);
                playerBillboard.entityId = entity.id;
                playerBillboard.UpdateCamp(entity.camp);
                playerBillboard.UpdateName(entity.name);
                playerBillboard.gameObject.name = "Billboard_" + entity.type + "_" + entity.id;
                playerBillboard.SetHeadActive(showHead);
                billboardDic[entity.id] = playerBillboard;
            }
            else
            {
                GameObject go = GameObject.Instantiate(clonePrefab) as GameObject;
                go.transform.parent = slotBillboard.transform;
                // A new clone starts far off at (1000, 1000) until the first UpdateBillboardPos
                // call moves it.
                go.transform.localPosition = new Vector3(1000, 1000, 0);
                go.transform.localScale = Vector3.one;
                go.SetActive(true);
                // The layer decides which cameras draw the label, through their culling masks.
                go.layer = LayerMask.NameToLayer("Billboard");
                go.name = "Billboard_" + entity.type + "_" + entity.id;

                billboardDic[entity.id] = new PlayerHead(entity.id, entity.name, entity.camp, go);
                billboardDic[entity.id].SetHeadActive(showHead);
            }
        }
        else
        {
            billboardDic[entity.id].SetActive(true);
        }
    }

    /// <summary>
    /// The label goes back to the pool deactivated, and any later AddBillboard call may reuse it
    /// for a different entity.
    /// </summary>
    public void RemoveBillboard(uint entityId)
    {
        if (billboardDic.ContainsKey(entityId))
        {
            PlayerHead playerBillboard = billboardDic[entityId];
            playerBillboard.SetActive(false);
            billboardPool.Enqueue(playerBillboard);
            billboardDic.Remove(entityId);
        }
    }

    /// <summary>
    /// The method returns early when the entity has no label or no head transform.
    /// </summary>
    public void UpdateBillboardPos(EntityParent entity)
    {
        if (!billboardDic.ContainsKey(entity.id))
        {
            return;
        }

        if (entity.head == null)
        {
            return;
        }

        head = billboardDic[entity.id];

        if (entity.head)
        {
            // The name point sits above the head by the entity's current radius, while the label
            // root follows the head point itself.
            Vector3 posHead = new Vector3(entity.head.position.x, entity.head.position.y + entity.nowRadius, entity.head.position.z);

            // Font size is radius divided by orthographicSize, times a third of the screen height,
            // capped at 28. For example, radius 1, size 10 and height 900 give 1/10*900/3 = 30,
            // which is capped to 28.
            int fontSize = (int)((entity.nowRadius / MainCamera.Instance.mainCamera.orthographicSize) * Screen.height / 3);
            fontSize = Mathf.Min(28, fontSize);
            // Below 14 the name is hidden, because a size of 0 switches the label off in
            // PlayerHead.UpdatePos. The exception is the local player while bbiggest is true,
            // which gets the floor of 14.
            if (fontSize < 14)
            {
                if (entity is EntityMyself && (entity as EntityMyself).bbiggest == true)
                {
                    fontSize = 14;
                }
                else
                {
                    fontSize = 0;
                }
            }
            UpdateBillboardPos(entity.id, entity.head.position, posHead, fontSize);
        }
    }

    private void UpdateBillboardPos(uint id, Vector3 posHead, Vector3 posName, int fontSize = 20)
    {
        if (billboardDic.ContainsKey(id) && ViewCamera != null && RelatedCamera != null)
        {
            // Each point goes from world to screen through RelatedCamera, then back to world
            // through ViewCamera, so the label lands over the entity on screen. Nothing moves
            // until both cameras are set.
            posHead = ViewCamera.ScreenToWorldPoint(RelatedCamera.WorldToScreenPoint(posHead));
            posName = ViewCamera.ScreenToWorldPoint(RelatedCamera.WorldToScreenPoint(posName));

            billboardDic[id].UpdatePos(posHead, posName, fontSize);
        }
    }

    /// <summary>
    /// Returns the size last written by UpdatePos. A result of 0 means either no label exists or
    /// the name is hidden.
    /// </summary>
    public int GetBillboardFontSize(uint id)
    {
        if (billboardDic.ContainsKey(id))
        {
            return billboardDic[id].lblName.fontSize;
        }
        return 0;
    }

    public void UpdateBillboardCamp(uint id, Camp camp)
    {
        if (billboardDic.ContainsKey(id))
        {
            billboardDic[id].UpdateCamp(camp);
        }
    }

    public void UpdateBillboardName(uint id, string name)
    {
        if (billboardDic.ContainsKey (id)) 
        {
            billboardDic[id].UpdateName(name);
        }
    }

    public void UpdateBillboardHeadActive(uint id, bool active)
    {
        if (billboardDic.ContainsKey(id))
        {
            billboardDic[id].SetHeadActive(active);
        }
    }

    public void HideMyBillboard()
    {
        if ((World.myself != null) && (billboardDic.ContainsKey(World.myself.id)))
        {
            // This only deactivates the label, so the entry stays in billboardDic and a later
            // AddBillboard call simply reactivates it.
            billboardDic[World.myself.id].SetActive(false);
        }
    }

    public void HideAllBillboard()
    {
        // Labels are only deactivated here, not pooled, so their ids stay registered.
        foreach (PlayerHead head in billboardDic.Values)
        {
            head.SetActive(false);
        }
    }
}
