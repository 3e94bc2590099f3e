/*
 * Static fields shared across the game: connection, player, scene transforms, camera, login and
 * reconnect flags, and the config row. Apart from BeginDateTime, nothing here sets them, except
 * DebugInfo, which keeps only the newest message and also logs it.
 */
using System;
using UnityEngine;
using Com.Net;
using Com.Data;

/// <summary>
/// 全局对象: 启动时由Main填充, 各模块共用
/// </summary>
public static class World
{
    public static Main main;
    public static NetSocket socket;
    public static Com.Core.MySelf myself;
    public static Transform parent;
    public static Transform driver;
    public static Transform bodyFree;
    public static Transform bodyClone;
    public static Camera cameraUI2;
    public static bool isWifi;
    public static ConnectExData connectExData;
    /// <summary>
    /// 0 帐号服务器, 1 游戏服务器, 2 已连上游戏服务器
    /// </summary>
    public static int AccountLoginState;
    public static bool isReconnect;
    public static bool isLogout;
    public static bool bPhoneInfoSent;
    public static bool isDebug;
    public static string debugInfo;
    /// <summary>
    /// 配置表 TWorldConfig 的设置行
    /// </summary>
    public static TWorldConfig cfg;
    public static float pauseTime;
    public static float backTime;
    /// <summary>
    /// This is set once, in UTC, when the type is initialised, not when the process starts.
    /// </summary>
    public static DateTime BeginDateTime = DateTime.UtcNow;
    /// <summary>
    /// 一个格子的宽度, 球的大小以它为单位
    /// </summary>
    public const float BOX_WIDTH = 1f;

    /// <summary>
    /// 记录最近一条调试信息, 调试模式下由Main.OnGUI显示
    /// </summary>
    public static void DebugInfo(string info)
    {
        debugInfo = info;
        OutLog.Info("World", info);
    }
}
