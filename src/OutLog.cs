/*
 * Counts errors in the static exceptCount: each Error call adds one, and once Awake has
 * subscribed, every Exception-type message reaching the engine log adds one too. Info and
 * Important only write a prefixed log line.
 */
using System;
using UnityEngine;

/// <summary>
/// 日志输出组件: 统计错误数, 超过100个时Main冻结游戏
/// </summary>
public class OutLog : MonoBehaviour
{
    public static int exceptCount;
    public static bool reportBug;

    void Awake()
    {
        // Unsubscribed in OnDestroy, so a destroyed component is no longer called.
        Application.logMessageReceived += HandleLog;
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= HandleLog;
    }

    /// <summary>
    /// 引擎捕获的异常也计入错误数
    /// </summary>
    void HandleLog(string condition, string stackTrace, LogType type)
    {
        // Only Exception messages are counted here; LogError from Error is not, so those calls are
        // counted once, by Error itself.
        if (type == LogType.Exception)
        {
            exceptCount++;
        }
    }

    public static void Important(string msg, bool report = true)
    {
        Debug.Log("[log] " + msg);
    }

    public static void Info(object obj, string msg)
    {
        Debug.Log("[info] " + Tag(obj) + msg);
    }

    public static void Info(string tag, string msg)
    {
        // A null tag logs just the message, with no prefix.
        Debug.Log("[info] " + (tag == null ? "" : tag + ": ") + msg);
    }

    public static void Error(object obj, string msg)
    {
        exceptCount++;
        Debug.LogError(Tag(obj) + msg);
    }

    public static void Error(string tag, string msg)
    {
        exceptCount++;
        Debug.LogError((tag == null ? "" : tag + ": ") + msg);
    }

    static string Tag(object obj)
    {
        // The prefix is the runtime class name of obj, or empty for null.
        return obj == null ? "" : obj.GetType().Name + ": ";
    }
}
