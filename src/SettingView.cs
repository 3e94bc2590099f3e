/*
 * Settings panel whose three buttons each raise a SettingModel value by a quarter, wrapping past 1
 * back to 0. After each change it relabels the buttons and asks the main game view to redraw its
 * buttons. Init must find all four controls before calling UpdateShow, because UpdateShow writes
 * the labels of three of them.
 */
using UnityEngine;

/// <summary>
/// 设置界面: 按钮透明度、分裂和吐孢子按钮的大小
/// </summary>
public class SettingView : BaseView<SettingView>
{
    // 每点一次增加的值, 超过1后回到0
    private const float STEP = 0.25f;

    private Button btnAlpha;        // 按钮透明度
    private Button btnSplit;        // 分裂按钮大小
    private Button btnSpore;        // 吐孢子按钮大小
    private UIButton btnClose;

    public override string prefabName
    {
        get { return "SettingView"; }
    }

    protected override void Init()
    {
        base.Init();
        btnAlpha = FindComponent<Button>("AlphaBtn"); btnAlpha.onClick += ClickBtnAlpha;
        btnSplit = FindComponent<Button>("SplitBtn"); btnSplit.onClick += ClickBtnSplit;
        btnSpore = FindComponent<Button>("SporeBtn"); btnSpore.onClick += ClickBtnSpore;
        btnClose = FindComponent<UIButton>("CloseBtn");
        // Closing goes through NGUI's EventDelegate list, while the other three buttons use a
        // delegate that receives the clicked GameObject.
        EventDelegate.Add(btnClose.onClick, ClosePanel);
        UpdateShow();
    }

    private void ClickBtnAlpha(GameObject go)
    {
        SettingModel.Instance.BtnAlpha = NextValue(SettingModel.Instance.BtnAlpha);
        UpdateShow();
    }

    private void ClickBtnSplit(GameObject go)
    {
        SettingModel.Instance.SplitSize = NextValue(SettingModel.Instance.SplitSize);
        UpdateShow();
    }

    private void ClickBtnSpore(GameObject go)
    {
        SettingModel.Instance.SporeSize = NextValue(SettingModel.Instance.SporeSize);
        UpdateShow();
    }

    private float NextValue(float value)
    {
        // The values cycle 0, 0.25, 0.5, 0.75, 1 and then 0 again. 1 + 0.25 = 1.25 is over 1 and
        // wraps, while exactly 1 is kept. Quarters are exact in float, so rounding does not
        // disturb the comparison.
        value += STEP;
        return value > 1f ? 0f : value;
    }

    // 显示设置的值, 并让游戏界面重画两个按钮
    private void UpdateShow()
    {
        // An alpha of 0.75 shows 75%. The size labels add the 0.5 base, so a SplitSize of 0.75
        // shows 125%, and sizes run from 50% to 150%. The int cast truncates.
        btnAlpha.label.text = "按钮透明度：" + (int)(SettingModel.Instance.BtnAlpha * 100) + "%";
        btnSplit.label.text = "分裂按钮大小：" + (int)((0.5f + SettingModel.Instance.SplitSize) * 100) + "%";
        btnSpore.label.text = "吐孢子按钮大小：" + (int)((0.5f + SettingModel.Instance.SporeSize) * 100) + "%";

        // 游戏界面加载过才有按钮可画
        if (MainView.Instance.gameObject != null)
        {
            MainView.Instance.UpdateBtnsAlpha();
            MainView.Instance.UpdateBtnsPos();
        }
    }

    private void ClosePanel()
    {
        CloseView();
    }
}
