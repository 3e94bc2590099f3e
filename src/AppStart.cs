/*
 * Reads the settings row at startup and copies its run mode and server type into static fields
 * that other code reads. Assets come straight from Resources, so there is no download to wait for.
 */
using UnityEngine;
using Com.Data;

public enum RunModeType
{
    Local = 0,
}

/// <summary>
/// 启动场景的组件: 读运行模式, 本包直接用Resources, 没有资源包更新
/// </summary>
public class AppStart : MonoBehaviour
{
    public const int DEVELOP_MODE = 0;
    public const int FOUR399_MODE = 1;
    public const int MOBILE_MODE = 2;
    /// <summary>
    /// SDKManager里的两条平台路线: 4399 和 fn
    /// </summary>
    public const int NormalMode = FOUR399_MODE;
    public const int SdkMode = MOBILE_MODE;

    /// <summary>
    /// Stays DEVELOP_MODE until Start overwrites it with cfg.runMode.
    /// </summary>
    public static int RunMode = DEVELOP_MODE;
    public static bool UseAssetbundle = false;
    public static int ServerType;
    /// <summary>
    /// 资源更新完成, Main.Update等它
    /// </summary>
    public static bool AssetbundleUpdateOk;

    void Start()
    {
        TWorldConfig cfg = TData.LoadSettings();
        RunMode = cfg.runMode;
        ServerType = cfg.serverType;
        // Set in the same frame that the settings are read, so anything waiting on this flag goes
        // ahead at once.
        AssetbundleUpdateOk = true;
    }
}
