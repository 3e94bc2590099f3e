/*
 * Tracks the open views and decides between them. Register closes the views the new one should
 * replace, gives the new view panel depths within its layer's band of 100, and shows the shared
 * background beneath the topmost non-full-screen view. UnRegister removes a view and decides
 * whether the background stays. Depths are rewritten in place on UIPanel components, so the order
 * views open in sets their stacking within a layer. BackgroundView and MainView never enter the
 * list. Views removed here are closed with ManagerCloseView, which does not call back into
 * UnRegister.
 */
using System;
using System.Collections.Generic;

public static class ViewManager {
    private static List<IView> openViewList = new List<IView>();

    /// <summary>
    /// 是否开启了互斥界面
    /// </summary>
    public static bool isOpenMutexUI {
        get {
            foreach (IView view in openViewList) {
                if (view.isMutexUI) {
                    return true;
                }
            }
            return false;
        }
    }

    public static void Register(IView view) {
        if (view is BackgroundView || view is MainView) {
            return;
        }

        // Starts from whether the background is already open; the later steps can only turn it on,
        // never off.
        bool isBgActive = Singleton<BackgroundView>.Instance.isOpened;

        lock (openViewList) {
            // 普通界面和信息提示界面不自动关闭其他界面
            if (view.layerType != ViewLayer.BaseUI && view.layerType != ViewLayer.MessageUI && !view.isMessageBoxUI) {
                // 根据自动关闭的层级关系进行关闭
                int count = openViewList.Count;
                // Only views outside the BaseUI and MessageUI layers that are not message boxes
                // replace others; the walk runs backwards so Remove does not shift entries not yet
                // visited.
                for (int i = count - 1; i >= 0; i--) {
                    IView openView = openViewList[i];
                    // 等待界面主动关闭前置界面
                    if (openView is WaitingView) {
                        // A WaitingView is closed whatever the new view is.
                        openView.ManagerCloseView();
                        openViewList.Remove(openView);
                    } else {
                        if (openView.layerType == ViewLayer.BaseUI ||
                            openView.layerType == ViewLayer.MessageUI ||
                            openView.layerType == ViewLayer.ConfirmUI) {
                            continue;
                        }

                        // 全屏界面之间不隐藏
                        if (view.isFullUI || (!view.isFullUI && !openView.isFullUI)) {

                            // 不隐藏全屏跟非全屏界面
                            if (!view.isFullUI && !openView.isFullUI) {
                                isBgActive = true;
                            }
                            openView.ManagerCloseView();
                            openViewList.Remove(openView);
                        }
                    }
                }
            }

            AddView(view);

            // 设置背景界面是否打开
            if (!isBgActive && view.layerType != ViewLayer.BaseUI && view.layerType != ViewLayer.MessageUI && !view.isFullUI) {
                isBgActive = true;
            }

            SetBackgroundActive(isBgActive);
        }      
    }

    /// <summary>
    /// Closes every tracked view without going through UnRegister, then hides the background.
    /// </summary>
    public static void Reset()
    {
        lock (openViewList)
        {
            int count = openViewList.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                IView openView = openViewList[i];
                openView.ManagerCloseView();
                openViewList.Remove(openView);
            }
            
        }
        openViewList.Clear();
        SetBackgroundActive(false);
    }

    private static void SetBackgroundActive(bool active)
    {

        if (Singleton<BackgroundView>.Instance.gameObject == null)
            return;

        if (active)
        {
            // Defaults to the background's own layer band; when an eligible view exists, the
            // background goes one below the highest-depth non-full view, so a view at depth 309
            // puts it at 308.
            int depth = 100 * (int)Singleton<BackgroundView>.Instance.layerType;
            // Sorting highest depth first lets the loop stop at the topmost non-full view.
            openViewList.Sort(ViewDepthCompare);

            foreach (IView view in openViewList)
            {
                if (view.layerType == ViewLayer.BaseUI || view.layerType == ViewLayer.MessageUI) {
                    continue;
                }
                if (!view.isFullUI)
                {
                    depth = view.depth - 1;
                    break;
                }
            }

            var components = Singleton<BackgroundView>.Instance.gameObject.GetComponentsInChildren<UIPanel>(true);
            Array.Sort(components, DepthCompare);
            // Same spacing as AddView: panels are numbered upward from the base in steps of 3.
            int tmpDepth = -9999;
            for (int i = 0; i < components.Length; i++)
            {
                UIPanel o = components[i];
                if (o.depth == tmpDepth)
                {
                    o.depth = depth - 3;
                }
                else
                {
                    tmpDepth = o.depth;
                    o.depth = depth;
                    depth += 3;
                }
            }

            Singleton<BackgroundView>.Instance.OpenView();
        }
        else
        {
            Singleton<BackgroundView>.Instance.CloseView();
        }
    }

    public static bool IsOpenFullUI() {

        foreach (IView view in openViewList) {
            if (view.isFullUI) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The background stays only while some remaining view outside BaseUI and MessageUI is not
    /// full-screen.
    /// </summary>
    public static void UnRegister(IView view)
    {
        if (view is BackgroundView || view is MainView) {
            return;
        }

        lock (openViewList)
        {
            bool isBgActive = false;
            openViewList.Remove(view);

            foreach (IView openView in openViewList)
            {
                if (openView.layerType == ViewLayer.BaseUI || openView.layerType == ViewLayer.MessageUI) {
                    continue;
                }
                if (!openView.isFullUI)
                {
                    isBgActive = true;
                    break;
                }
            }
  
            SetBackgroundActive(isBgActive);
        }
    }

    public static void Update() {
        lock (openViewList) {

            // A view's Update may close views and shrink the list. The index steps back by the
            // number removed, clamped to -1 so the next pass starts at 0. With five views, if the
            // view at index 3 removes two, i becomes 1 and the loop continues at 2.
            for (int i = 0, count = openViewList.Count; i < count; i++) {

                // 界面关闭可能会产生GC
                int openViewCount = openViewList.Count;
                openViewList[i].Update();
                int newOpenCount = openViewList.Count;
                count = newOpenCount;

                // 如果此时界面关闭可能会导致索引超出范围
                if (openViewCount - newOpenCount > 0) {
                    i -= openViewCount - newOpenCount;

                    if (i < -1) {
                        i = -1;
                    }
                }
            }
        }

        // MainView is never in the list, so it is updated here while it is open.
        if (Singleton<MainView>.Instance.isOpened) {
            Singleton<MainView>.Instance.Update();
        }
    }

    private static void AddView(IView view) {
        // 背景界面单独排位
        if (view is BackgroundView) {
            return;
        }

        if (view.layerType != ViewLayer.BaseUI) {

            // The new view starts two above the highest depth in its layer band, after GetMaxDepth
            // has rebased that band.
            int depth = GetMaxDepth(view.layerType);
            depth += 2;
            view.depth = depth;

            // Panels are sorted by prefab depth and renumbered from depth in steps of 3; a panel
            // sharing the previous panel's original depth gets that panel's new value. Original
            // depths 0, 0, 5 from base 309 become 309, 309, 312.
            var components = view.gameObject.GetComponentsInChildren<UIPanel>(true);
            Array.Sort(components, DepthCompare);
            int tmpDepth = -9999;
            for (int i = 0; i < components.Length; i++) {
                UIPanel o = components[i];
                if (o.depth == tmpDepth) {
                    o.depth = depth - 3;
                } else {
                    tmpDepth = o.depth;
                    o.depth = depth;
                    depth += 3;
                }
            }
        }
        // Duplicates are not added, though their depths are reassigned on each call.
        if (!openViewList.Contains(view)) {
            openViewList.Add(view);
        }

    }

    private static int DepthCompare(UIPanel left, UIPanel right) {
        if (left.depth == right.depth) {
            return 0;
        } else if (left.depth > right.depth) {
            return 1;
        } else {
            return -1;
        }
    }

    /// <summary>
    /// Orders by descending depth, the reverse of DepthCompare.
    /// </summary>
    private static int ViewDepthCompare(IView left, IView right) {

        if (left.depth == right.depth) {
            return 0;
        } else if (left.depth > right.depth) {
            return -1;
        } else {
            return 1;
        }
    }

    /// <summary>
    /// Rebases every panel of the layer's open views so the smallest becomes 100 times the layer
    /// value. It returns the largest depth found, counting the band start, shifted by the same
    /// offset and never below the start. A layer value of 3 with panels at 305 and 312 moves them
    /// to 300 and 307 and returns 307. With no panels, 300 - 1000 + 300 falls below the start, so
    /// 300 is returned.
    /// </summary>
    private static int GetMaxDepth(ViewLayer layer) {
        int startDepth = 100 * (int)layer;
        // 最小deth初始化为一个较大的值，能够保证控件层级不会重叠
        int tmpMinDepth = 1000;

        int tmpMaxDepth = startDepth;
        foreach (IView view in openViewList) {
            if (view.layerType == layer) {
                var components = view.gameObject.GetComponentsInChildren<UIPanel>(true);
                foreach (var panel in components) {
                    if (tmpMaxDepth < panel.depth) {
                        tmpMaxDepth = panel.depth;
                    }

                    if (tmpMinDepth > panel.depth) {
                        tmpMinDepth = panel.depth;
                    }
                }
            }
        }

        foreach (IView view in openViewList) {
            if (view.layerType == layer) {
                var components = view.gameObject.GetComponentsInChildren<UIPanel>(true);

                // 当前界面最小的deth值等于指定的开始deth值
                foreach (var panel in components) {
                    panel.depth = panel.depth - tmpMinDepth + startDepth;
                }
            }
        }

        return tmpMaxDepth - tmpMinDepth + startDepth<startDepth ? startDepth : tmpMaxDepth - tmpMinDepth + startDepth;
    }
}
