/// <summary>
/// 设置: 按钮透明度、分裂和吐孢子按钮的大小、长按时是否连续吐孢子
/// </summary>
public class SettingModel : BaseModel<SettingModel>
{
    // 分裂和吐孢子按钮的透明度, 0~1
    public float BtnAlpha = 1f;
    // 分裂按钮大小, 按钮缩放为 0.5 + SplitSize
    public float SplitSize = 0.5f;
    // 吐孢子按钮大小, 按钮缩放为 0.5 + SporeSize
    public float SporeSize = 0.5f;
    // 长按吐孢子按钮时是否连续吐
    public bool SporeCheck = true;

    public bool IsSporeCheck()
    {
        return SporeCheck;
    }
}
