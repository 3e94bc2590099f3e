/*
 * Plays looping background music and one-shot effects through two AudioSources on one persistent
 * object, loading clips from Resources by numeric id. Init must run first. Until then both play
 * methods return without doing anything, and MusicVolume is only stored, to be applied when Init
 * creates the music source.
 */
using UnityEngine;

/// <summary>
/// 音乐和音效: 声音文件在 Resources/Sound/<id>
/// </summary>
public static class SoundManager
{
    static AudioSource musicSource;
    static AudioSource soundSource;
    static float musicVolume = 1f;

    public static float MusicVolume
    {
        get { return musicVolume; }
        set
        {
            musicVolume = value;
            if (musicSource != null)
            {
                musicSource.volume = value;
            }
        }
    }

    public static void Init()
    {
        GameObject go = new GameObject("SoundManager");
        // Keeping the object across scene loads lets music continue through scene changes.
        Object.DontDestroyOnLoad(go);
        musicSource = go.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.volume = musicVolume;
        soundSource = go.AddComponent<AudioSource>();
    }

    /// <summary>
    /// 播放背景音乐, id为0时停止
    /// </summary>
    public static void PlayMusic(int id)
    {
        if (musicSource == null)
        {
            return;
        }
        if (id == 0)
        {
            musicSource.Stop();
            return;
        }
        AudioClip clip = LoadClip(id);
        // Asking again for the clip that is already playing does nothing, so it does not restart.
        // A stopped clip or a different clip is started from the beginning.
        if (clip == null || musicSource.clip == clip && musicSource.isPlaying)
        {
            return;
        }
        musicSource.clip = clip;
        musicSource.Play();
    }

    public static void PlaySound(int id)
    {
        if (soundSource == null)
        {
            return;
        }
        AudioClip clip = LoadClip(id);
        if (clip != null)
        {
            // PlayOneShot lets effects overlap on one source without cutting each other off.
            soundSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// 实体离开时的声音处理: 音效不跟随实体, 没有要停的声音
    /// </summary>
    public static void EntityLeave(uint id)
    {
    }

    static AudioClip LoadClip(int id)
    {
        // Id 7 loads Resources/Sound/7. A missing file is logged and yields null, which both
        // callers treat as nothing to play.
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + id);
        if (clip == null)
        {
            OutLog.Error("SoundManager", "no sound " + id);
        }
        return clip;
    }
}
