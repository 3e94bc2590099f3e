/*
 * Loads assets from Unity's Resources folders by path, logs an error and returns null when nothing
 * is found, and prefixes a fixed subfolder for effects.
 */
using UnityEngine;

/// <summary>
/// 从Resources读取资源
/// </summary>
public class ResManager : Singleton<ResManager>
{
    public Object Load(string path)
    {
        Object obj = Resources.Load(path);
        if (obj == null)
        {
            OutLog.Error(this, "cannot load " + path);
        }
        return obj;
    }

    /// <summary>
    /// 特效预制体在 Resources/AssetBundle/Effect/ 下
    /// </summary>
    public Object LoadEffect(string url)
    {
        return Load("AssetBundle/Effect/" + url);
    }
}
