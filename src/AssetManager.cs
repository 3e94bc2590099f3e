/*
 * Loads startup data and asset bundles. FirstLoad fills every config table and sets World.cfg and
 * World.isDebug from settings row 1. It then puts each body sprite into BodyPool by name before
 * calling back. The other methods read bundles from the streaming assets folder and log an error
 * when a file can't be opened. Shared bundles are kept in a dictionary by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Com.Core;
using Com.Data;

/// <summary>
/// 资源加载: 首次加载配置表和精灵池; 资源包(streamingAssets下)的加载和缓存
/// </summary>
public class AssetManager : Singleton<AssetManager>
{
    /// <summary>
    /// 球、光点等共用的精灵图, 放进BodyPool
    /// </summary>
    public const string BODY_SPRITE_PATH = "AssetBundle/Body";

    /// <summary>
    /// Holds shared bundles by name, filled by LoadAndCacheSharedAsset.
    /// </summary>
    Dictionary<string, AssetBundle> sharedAssets = new Dictionary<string, AssetBundle>();

    public void FirstLoad(Action<UnityEngine.Object> callback)
    {
        TData.LoadAll();
        World.cfg = TData<TWorldConfig>.GetData(1);
        World.isDebug = World.cfg.isDebug == 1;
        foreach (Sprite sp in Resources.LoadAll<Sprite>(BODY_SPRITE_PATH))
        {
            BodyPool.SetSprite(sp.name, sp);
        }
        // The callback always receives null and only signals that loading has finished.
        callback(null);
    }

    /// <summary>
    /// 从资源包读取第一个T类型的资源
    /// </summary>
    public void LoadAsset<T>(string path, Action<T> callback, string name, bool isCache = false, bool isAsync = true) where T : UnityEngine.Object
    {
        AssetBundle bundle = LoadBundle(path);
        // The callback gets null when the bundle failed to load, and also when the bundle holds no
        // asset of type T.
        T[] assets = bundle == null ? new T[0] : bundle.LoadAllAssets<T>();
        callback(assets.Length > 0 ? assets[0] : null);
    }

    /// <summary>
    /// 地图场景在资源包 scene_<模板id>.assetbundle 里
    /// </summary>
    public void LoadSceneLevel(int idTemplate, Action<GameObject> callback)
    {
        LoadBundle("scene_" + idTemplate + ".assetbundle");
        UnityEngine.SceneManagement.SceneManager.LoadScene(idTemplate.ToString());
        callback(null);
    }

    /// <summary>
    /// 共用资源包只读一次, 以后直接返回缓存
    /// </summary>
    public void LoadAndCacheSharedAsset(string name, Action<UnityEngine.Object> callback)
    {
        AssetBundle bundle;
        // A failed load is cached too, so later calls for that name return null without opening
        // the file again.
        if (!sharedAssets.TryGetValue(name, out bundle))
        {
            bundle = LoadBundle(name);
            sharedAssets[name] = bundle;
        }
        callback(bundle);
    }

    AssetBundle LoadBundle(string path)
    {
        AssetBundle bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + "/" + path);
        if (bundle == null)
        {
            OutLog.Error(this, "cannot load bundle " + path);
        }
        return bundle;
    }
}
