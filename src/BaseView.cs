/*
 * Base for singleton UI views. OpenView marks the view open and, on first use, loads the prefab
 * from an asset bundle or a resource path. LoadViewCallback instantiates it under the ViewTree
 * parent, indexes every descendant by name and runs Init; if the view should still be open, it
 * also activates the object and registers it with ViewManager. Closing runs the other way:
 * full-screen notification, unregistration, then deactivation. The asynchronous callback reads
 * isOpened, so opening or closing before loading finishes decides whether the new object starts
 * active. Subclasses override the virtual flags to choose layer, parent, mutex and full-screen
 * behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class BaseView<T> : Singleton<T>, IView where T : new() {

    /// <summary>
    /// Index from descendant name to Transform, filled once after loading; when names repeat, the
    /// first one met in depth-first order is kept.
    /// </summary>
    protected Dictionary<string, Transform> m_name2transform = new Dictionary<string, Transform>();
    public bool isOpened;

    /// <summary>
    /// 是否初始化
    /// </summary>
    protected bool isLoaded;
    /// <summary>
    /// Set after Init runs in LoadViewCallback; CloseView uses it to tell a view still loading from
    /// a loaded one.
    /// </summary>
    protected bool isInited;
    protected string path;

    protected UIPanel bl;

    public Transform transform {
        get;
        private set;
    }

    public virtual bool isFullUI {
        get { return false; }
    }

    public virtual bool isMessageBoxUI {
        get { return false; }
    }

    public virtual bool isMutexUI {
        get { return false; }
    }

    public virtual bool isAssetBundle {
        get { return true; }
    }

    public virtual bool isAsyncLoad {
        get { return true; }
    }

    public virtual bool isCloseMainUI {
        get { return true; }
    }

    public virtual string prefabName {
        get { return null; }
    }

    public virtual string viewName {
        get { return null; }
    }

    public virtual ViewType viewType {
        get { return ViewType.NormalView; }
    }

    public virtual ViewLayer layerType {
        get { return ViewLayer.UI2; }
    }

    /// <summary>
    /// 界面深度
    /// </summary>
    public virtual int depth {
        get;
        set;
    }

    private GameObject mGameObject;
    public GameObject gameObject {
        get { return mGameObject; }
        // Only the first non-null assignment is taken, and it also sets transform; later
        // assignments are ignored.
        set {
            if (mGameObject == null && value != null) {
                mGameObject = value;
                transform = mGameObject.transform;
            }

        }
    }

    public BaseView() {
    }

    public virtual void Update() { }

    public virtual void SetActiveCallback() {
        isOpened = true;
    }

    public virtual void HideCallback() {
        isOpened = false;
    }

    public virtual void OpenView(float duration = 0) {
        ShowView(duration);
    }

    public virtual void CloseView(float duration = 0) {

        // A view still loading gets past this guard, so clearing isOpened below makes
        // LoadViewCallback leave the new object inactive.
        if (!isOpened && isInited)
            return;

        isOpened = false;

        if (gameObject != null) {
            HanderBeforeCloseView();
            // Unlike ManagerCloseView, this path removes the view from ViewManager itself;
            // ViewManager calls ManagerCloseView for views it takes out of its own list.
            ViewManager.UnRegister(this);
            CloseViewHelp(duration);
        }
    }

    public virtual void ManagerCloseView() {

        if (isOpened == false)
            return;

        isOpened = false;
        if (gameObject != null) {
            HanderBeforeCloseView();
            CloseViewHelp(0f);
        }

    }

    public virtual void LoadView() {
        // Stops a second load request while an asynchronous load is pending.
        if (isLoaded)
            return;
        isLoaded = true;
        // The asset bundle route goes through AssetManager, asynchronous when isAsyncLoad is true;
        // otherwise ResManager loads the prefab and the callback runs at once.
        if (AppStart.UseAssetbundle) {
            path = prefabName + ".assetbundle";
            AssetManager.Instance.LoadAsset<GameObject>(path, LoadViewCallback, viewName, false, isAsyncLoad);
        } else {
            path = "AssetBundle/UI/" + prefabName;
            LoadViewCallback(ResManager.Instance.Load(path) as GameObject);
        }
       
    }

    protected virtual void Init() {
        
    }

    protected Transform FindTransform(string transformName)
    {
        // Only names indexed by FillNameData can be found; a miss logs an error and returns null.
        if (m_name2transform.ContainsKey(transformName))
        {
            return m_name2transform[transformName];
        }

        OutLog.Error(this, "cannot find " + transformName);
        return null;
    }

    /// <summary>
    /// 查找组件
    /// </summary>
    /// <typeparam name="V"></typeparam>
    /// <param name="name">路径</param>
    /// <returns></returns>
    protected V FindComponent<V>(string name) where V : UnityEngine.Component {
        Transform transform = this.FindTransform(name);
        if (transform == null) {
            return null;
        }

        return transform.GetComponent<V>();
    }

    protected V FindComponentInChildren<V>(string name) where V : UnityEngine.Component  {
        Transform transform = this.FindTransform(name);
        if (transform == null) {
            return null;
        }

        // Includes inactive objects and returns the first match, or null when there is none.
        V[] listV = transform.GetComponentsInChildren<V>(true);
        if (listV.Length == 0) {
            return null;
        }
        return listV[0];
    }

    protected virtual void HanderAfterOpenView() {
        if (isFullUI) {
            // Opening and closing a full-screen view both set the UI2 camera to clear depth only,
            // then raise the matching UIEvent.
            World.cameraUI2.clearFlags = CameraClearFlags.Depth;
            EventDispatcher.TriggerEvent(UIEvent.OpenFullUI);
        }       
    }

    protected virtual void HanderBeforeCloseView() {
        if (isFullUI) {
            World.cameraUI2.clearFlags = CameraClearFlags.Depth;
            EventDispatcher.TriggerEvent(UIEvent.CloseFullUI);            
        }
    }

    /// <summary>
    /// 加载界面回调
    /// </summary>
    /// <param name="prefab"></param>
    protected virtual void LoadViewCallback(GameObject prefab) {
        if (prefab == null)
            return;
        
        // ViewTree picks the parent by viewType: main views go under mainui, all others under the
        // ViewTree object.
        gameObject = NGUITools.AddChild(ViewTree.GetParentObject(viewType), prefab);
        bl = gameObject.GetComponent<UIPanel>();
        UIUtils.SetLayer(gameObject, layerType);
        

        // 填充名字数据
        FillNameData(gameObject.transform);
        Init();
        isInited = true;

        // isOpened may have changed during loading; if CloseView ran meanwhile, the object stays
        // hidden and is not registered.
        gameObject.SetActive(isOpened);
        if (isOpened) {
            OpenViewHelp();
        }
    }

    private void ShowView(float alphaDuration = 0)
    {

        // While any mutex view is open, only MessageUI, BaseUI and ConfirmUI layer views may open;
        // a view already open is ignored.
        if ((ViewManager.isOpenMutexUI && layerType != ViewLayer.MessageUI && layerType != ViewLayer.BaseUI && layerType != ViewLayer.ConfirmUI) || isOpened)
            return;
        
        // Set before LoadView so the load callback knows to activate and register the view.
        isOpened = true;
        
        if (gameObject == null) {
            LoadView();
        } else {
            gameObject.SetActive(true);
            OpenViewHelp();
        }
    }

    private void OpenViewHelp()
    {

        ViewManager.Register(this);
        HanderAfterOpenView();
    }

    protected virtual void CloseViewHelp(float duration = 0) {

        if (gameObject) {
            gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Recursive depth-first walk; the root itself is not indexed.
    /// </summary>
    private void FillNameData(Transform rootTransform)
    {
        for (int i = 0; i < rootTransform.childCount; i++)
        {
            Transform childTransform = rootTransform.GetChild(i);
            string name = childTransform.name;
            if (!m_name2transform.ContainsKey(name))
            {
                m_name2transform.Add(name, childTransform);
            }

            FillNameData(childTransform);
        }
    }
}
