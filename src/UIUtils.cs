/*
 * Helpers for finding a child object by path and putting a view's object tree on the UI layer,
 * plus a SetActive shortcut that toggles a component's whole GameObject.
 */
using UnityEngine;

public static class UIUtils
{
    /// <summary>
    /// 按路径查找子物体, 找不到返回null
    /// </summary>
    public static GameObject Find(GameObject go, string path)
    {
        Transform t = go.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    /// <summary>
    /// 界面及其子物体放到UI层
    /// </summary>
    public static void SetLayer(GameObject go, ViewLayer layer)
    {
        NGUITools.SetLayer(go, LayerMask.NameToLayer("UI"));
    }
}

/// <summary>
/// 组件的显示隐藏
/// </summary>
public static class ComponentExtensions
{
    public static void SetActive(this Component component, bool active)
    {
        component.gameObject.SetActive(active);
    }
}
