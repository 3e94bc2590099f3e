/*
 * Declares the contract ViewManager uses for views and the layers that order them; a layer's first
 * depth is its value times 100, so ConfirmUI starts at 300.
 */
using UnityEngine;

/// <summary>
/// 界面层级: 数值乘以100是该层第一个深度
/// </summary>
public enum ViewLayer
{
    BaseUI = 0,
    UI2 = 1,
    MessageUI = 2,
    ConfirmUI = 3,
    TopUI = 4,
}

/// <summary>
/// ViewManager管理的界面
/// </summary>
public interface IView
{
    bool isFullUI { get; }
    bool isMessageBoxUI { get; }
    bool isMutexUI { get; }
    ViewLayer layerType { get; }
    int depth { get; set; }
    GameObject gameObject { get; }
    void ManagerCloseView();
    void Update();
}
