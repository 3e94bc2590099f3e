/*
 * A reusable confirm dialog: Show stores the text, button types and callbacks in fields, and
 * Refresh copies them onto the widgets. Refresh runs at once when the view is already open and
 * initialised, or from HanderAfterOpenView once OpenView has finished, so a call made while the
 * dialog is closed still shows its own content. Each button handler takes the stored callback,
 * closes the view and only then invokes it.
 */
using System;
using UnityEngine;

/// <summary>
/// 按钮的文字类型
/// </summary>
public enum ConfirmBtnType
{
    Sure,
    Cancel,
}

/// <summary>
/// 确认对话框: 一个确定按钮, 或确定和取消两个按钮; 点击按钮关闭对话框再回调
/// </summary>
public class ConfirmView : BaseView<ConfirmView>
{
    private UILabel lblText;
    private Button btnSure;
    private Button btnCancel;

    private string text;
    private ConfirmBtnType sureType;
    private ConfirmBtnType cancelType;
    private Action actionSure;
    private Action actionCancel;
    private bool hasCancel;

    public override string prefabName
    {
        get { return "ConfirmView"; }
    }

    public override bool isMessageBoxUI
    {
        get { return true; }
    }

    public override ViewType viewType
    {
        get { return ViewType.NormalView; }
    }

    public override ViewLayer layerType
    {
        get { return ViewLayer.ConfirmUI; }
    }

    protected override void Init()
    {
        // Widgets are found by child name, and the click handlers are attached once here.
        lblText = FindComponent<UILabel>("lblText");
        btnSure = FindComponent<Button>("btnSure");
        btnCancel = FindComponent<Button>("btnCancel");
        btnSure.onClick += ClickBtnSure;
        btnCancel.onClick += ClickBtnCancel;
    }

    public void ShowSure(string text, ConfirmBtnType type, Action action = null)
    {
        // The single-button form hides cancel; the Cancel type and null callback only fill the
        // fields.
        Show(text, type, action, false, ConfirmBtnType.Cancel, null);
    }

    public void ShowSureCancel(string text, ConfirmBtnType sureType, Action actionSure, ConfirmBtnType cancelType, Action actionCancel)
    {
        Show(text, sureType, actionSure, true, cancelType, actionCancel);
    }

    void Show(string text, ConfirmBtnType sureType, Action actionSure, bool hasCancel, ConfirmBtnType cancelType, Action actionCancel)
    {
        this.text = text;
        this.sureType = sureType;
        this.actionSure = actionSure;
        this.hasCancel = hasCancel;
        this.cancelType = cancelType;
        this.actionCancel = actionCancel;
        // When the dialog is already showing, a second call replaces its text and callbacks in
        // place, and the earlier callbacks are never run.
        if (isOpened && isInited)
        {
            Refresh();
        }
        else
        {
            OpenView();
        }
    }

    protected override void HanderAfterOpenView()
    {
        base.HanderAfterOpenView();
        Refresh();
    }

    void Refresh()
    {
        lblText.text = text;
        btnSure.label.text = GetBtnText(sureType);
        btnCancel.gameObject.SetActive(hasCancel);
        // The cancel label is set even when the button is hidden.
        btnCancel.label.text = GetBtnText(cancelType);
    }

    static string GetBtnText(ConfirmBtnType type)
    {
        // Any type other than Sure gets the cancel text.
        return type == ConfirmBtnType.Sure ? "确定" : "取消";
    }

    void ClickBtnSure(GameObject go)
    {
        // The callback is read before CloseView, so the dialog is already closed by the time the
        // callback runs.
        Action action = actionSure;
        CloseView();
        if (action != null)
        {
            action();
        }
    }

    void ClickBtnCancel(GameObject go)
    {
        Action action = actionCancel;
        CloseView();
        if (action != null)
        {
            action();
        }
    }
}
