/*
 * Holds device details in static strings that other code fills in, and turns a fixed set of them
 * into one JSON object of string values. The network type and IP getters also store their result
 * in these fields, so GetPhoneInfoJson reports them only after they have been called or set
 * elsewhere.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using LitJson;

/// <summary>
/// 手机信息: 由SDK回调填充, 登录后发给服务器
/// </summary>
public static class PhoneUtil
{
    public static string deviceID = string.Empty;
    public static string phoneBrand = string.Empty;
    public static string phoneType = string.Empty;
    //运营商
    public static string mno = string.Empty;
    //网络类型
    public static string nm = string.Empty;
    public static string screen = string.Empty;
    public static string os_version = string.Empty;
    public static string os = string.Empty;
    public static string processInfo = string.Empty;
    public static string ip = string.Empty;
    public static bool isInBackground;

    public static string GetNetWorkType()
    {
        if (string.IsNullOrEmpty(nm))
        {
            // This fallback is used only while nm is empty, so once nm is set, a later change to
            // World.isWifi is not reflected.
            nm = World.isWifi ? "wifi" : "mobile";
        }
        return nm;
    }

    /// <summary>
    /// 本机的第一个IPv4地址
    /// </summary>
    public static string GetIPAddress()
    {
        // The field is reset first so the result falls back to loopback when the host has no IPv4
        // address. IPv6 entries are skipped.
        ip = "127.0.0.1";
        foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                ip = address.ToString();
                break;
            }
        }
        return ip;
    }

    public static void DonotSleep()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public static string GetPhoneInfoJson()
    {
        Dictionary<string, string> info = new Dictionary<string, string>();
        info["deviceID"] = deviceID;
        info["phoneBrand"] = phoneBrand;
        info["phoneType"] = phoneType;
        info["mno"] = mno;
        info["nm"] = nm;
        info["screen"] = screen;
        info["os_version"] = os_version;
        info["os"] = os;
        info["ip"] = ip;
        // Fields that were never set appear as empty strings rather than being left out.
        return JsonMapper.ToJson(info);
    }
}
