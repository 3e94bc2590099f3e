/*
 * Small stateless helpers for display text: time spans as zero-padded clock strings, masses as
 * whole numbers, colour-tagged text and a single-bit test.
 */
using System;

public static class CommonUtils
{
    /// <summary>
    /// 秒数显示为 分:秒
    /// </summary>
    public static string GetTimeForMS(int seconds)
    {
        // Negative input shows as 00:00, and minutes are not capped at 59, so 3725 gives 62:05.
        seconds = Math.Max(0, seconds);
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }

    /// <summary>
    /// 秒数显示为 时:分:秒
    /// </summary>
    public static string GetTimeForHMS(int seconds)
    {
        seconds = Math.Max(0, seconds);
        // 3725 gives 01:02:05; hours are not capped at 24.
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    /// <summary>
    /// 质量的显示文字
    /// </summary>
    public static string GetUserMass(float mass)
    {
        // The cast truncates toward zero, so 12.9 shows as 12.
        return ((int)mass).ToString();
    }

    /// <summary>
    /// 体重(服务器数值)换算成质量显示
    /// </summary>
    public static string GetUserMassByWeight(float weight)
    {
        // The weight is passed on unchanged.
        return GetUserMass(weight);
    }
}

public static class ColorUtils
{
    /// <summary>
    /// NGUI的颜色标记: [rrggbb]文字[-]
    /// </summary>
    public static string GetColorStr(string text, string color)
    {
        // color must already include its brackets, for example "[ff0000]".
        return color + text + "[-]";
    }
}

public static class MathUtils
{
    /// <summary>
    /// 第bit位是1返回1, 否则0
    /// </summary>
    public static int BitTest(uint value, int bit)
    {
        // With value 6 (binary 110), bit 1 gives 1 and bit 0 gives 0.
        return (int)((value >> bit) & 1u);
    }
}
