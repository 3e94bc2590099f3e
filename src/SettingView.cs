using System;
using UnityEngine;

/// <summary>
/// 设置界面: 按钮透明度、分裂和吐孢子按钮的大小
/// </summary>
public class SettingView : BaseView<SettingView>
{
    public override string prefabName
    {
        get { return "SettingView"; }
    }

    protected override void Init()
    {
        throw new NotImplementedException("[profile]");
    }
}
