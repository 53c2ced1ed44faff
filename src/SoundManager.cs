/*
 * Plays game audio through three dedicated AudioSources (UI, background, story) and a pool of
 * effect sources. It loads each clip through ResourceManager from a fixed asset folder and
 * releases the channel's previous clip before loading a new one. UI, story and effect clips load
 * synchronously, while background clips load asynchronously and are assigned in a callback. Effect
 * playbacks are keyed by a long in m_EffectSoundDic, which is shared by stopping by key, stopping
 * by source and the timed cleanup coroutine. Awake must run first so that the cached transforms
 * exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class SoundManager : MonoSingleton<SoundManager>
{
    //ui
	public AudioSource m_UiAudioSource;
	private Transform m_UiAudioTrs;
    //bg
	public AudioSource m_BgAudioSource;
	private Transform m_BgAudioTrs;
    //story
    public AudioSource m_StorySource;
    private Transform m_StoryAudioTrs;

    //可播放声效的声音 技能 主角 视频

    public List<AudioSource> m_EffectAudioList;//发射器为技能播放,


    private bool m_bOpenUISound = true;
    private bool m_bOpenBgSound = true;
    private bool m_bOpenStorySound = true;
    private bool m_bOpenEffectSound = true;

    private string m_sUiSoundPath = "Assets/GameData/Sounds/UI/";
    private string m_sBgSoundPath = "Assets/GameData/Sounds/BG/";
    private string m_sStorySoundPath = "Assets/GameData/Sounds/Story/";
    private string m_sEffectSoundPath = "Assets/GameData/Sounds/SoundEffect/";

    private Dictionary<long, AudioSource> m_AllSoundObjs = new Dictionary<long, AudioSource>();

    /// <summary>
    /// Maps a playback key to the pooled source playing it. An entry lives from PlayEffectSound
    /// until StopEffectSound or WaitEffectSound removes it, and its presence tells the coroutine
    /// that the clip still needs releasing.
    /// </summary>
    Dictionary<long, AudioSource> m_EffectSoundDic = new Dictionary<long, AudioSource>();

    #region Init
    public Transform UIAudioTrs
    {
        get { return m_UiAudioTrs; }
    }
    public Transform BgAudioTrs
    {
        get { return m_BgAudioTrs; }
    }
    public Transform StoryAudioTrs
    {
        get { return m_StoryAudioTrs; }
    }
    protected override void Awake()
    {
        base.Awake();
        Init();
    }
    private void Init()
    {
        // The inspector references must be assigned before Awake, because a missing one throws
        // here.
        m_UiAudioTrs = m_UiAudioSource.transform;
        m_BgAudioTrs = m_BgAudioSource.transform;
        m_StoryAudioTrs = m_StorySource.transform;
    }
    #endregion

    #region Score
    #region  Slider Change

    /// <summary>
    /// 切换背景声音音量：由滑动条拖动而改变音量
    /// </summary>
    /// <param name="value"></param>
    public void ChangeBGSound(float value)
    {
        m_BgAudioSource.volume = value;
    }

    /// <summary>
    /// 切换UI音效：由滑动条拖动而改变音量
    /// </summary>
    /// <param name="value"></param>
    public void ChangeUISound(float value)
    {
        // Example: a value of 1 gives the UI source 0.8 and every pooled effect source 0.7, so
        // effects sit slightly below UI sounds.
        m_UiAudioSource.volume = value * 0.8f;
        foreach (var item in m_EffectAudioList)
        {
            item.volume = value * 0.7f;
        }
    }

    /// <summary>
    /// 切换剧情音效：由滑动条拖动而改变音量
    /// </summary>
    /// <param name="value"></param>
    public void ChangeStorySound(float value)
    {
        m_StorySource.volume = value;
    }
    #endregion

    #region PlayMusic
    /// <summary>
    /// 播放UI音乐
    /// </summary>
    /// <param name="soundName"></param>
    public void PlayUiSound(string soundName)
    {
        if (!m_bOpenUISound || string.IsNullOrEmpty(soundName))
            return;
        // Releases the clip loaded by the previous call, found by its remembered path, before the
        // next line overwrites that path; without this step each UI sound would leave another clip
        // loaded.
        if (m_UiAudioSource.clip != null && !string.IsNullOrEmpty(m_sLateUiSoundPath))
        {
            ResourceManager.Instance.ReleaseResource(m_sLateUiSoundPath, false);
            m_UiAudioSource.clip = null;
        }
        m_sLateUiSoundPath = m_sUiSoundPath + soundName;
        var clip = ResourceManager.Instance.LoadResource<AudioClip>(m_sLateUiSoundPath);
        m_UiAudioSource.clip = clip;
        m_UiAudioSource.Play();

    }

    /// <summary>
    /// Holds the path of the clip each channel loaded last, so the next play or stop call can
    /// release it by path.
    /// </summary>
    string m_sLateUiSoundPath = "";
    string m_sLateBgSoundPath = "";
    string m_sLateStorySoundPath = "";
    string m_sLateEffectSoundPath = "";
    /// <summary>
    /// 播放背景音乐
    /// </summary>
    /// <param name="soundName"></param>
    public void PlayBgSound(string soundName)
    {
        if (!m_bOpenBgSound || string.IsNullOrEmpty(soundName))
            return;
        if (m_BgAudioSource.clip != null && !string.IsNullOrEmpty(m_sLateBgSoundPath))
        {

            ResourceManager.Instance.ReleaseResource(m_sLateBgSoundPath, true);
            m_BgAudioSource.clip = null;
        }

        m_sLateBgSoundPath = m_sBgSoundPath + soundName;
        // Loads at the highest priority; the clip is only assigned and started once
        // OnLoadSoundFinish runs, so the background source holds no clip until then.
        ResourceManager.Instance.AsyncLoadResource(m_sLateBgSoundPath, OnLoadSoundFinish, LoadResPriority.RES_MAX);
    }
    void OnLoadSoundFinish(string path, UnityEngine.Object obj, object param1 = null, object param2 = null, object param3 = null)
    {
        AudioClip clip = obj as AudioClip;
        if (m_BgAudioSource.clip != null)
            ResourceManager.Instance.ReleaseResource(m_BgAudioSource.clip, true);
        m_BgAudioSource.clip = clip;
        m_BgAudioSource.Play();
    }
    public void PlayStorySound(string soundName)
    {
        if (!m_bOpenStorySound)
            return;
        if (m_StorySource.clip != null && !string.IsNullOrEmpty(m_sLateStorySoundPath))
        {
            ResourceManager.Instance.ReleaseResource(m_sLateStorySoundPath, true);
            m_StorySource.clip = null;
        }
        // This check comes after the release, so a call with an empty name releases the current
        // story clip and assigns nothing new.
        if (string.IsNullOrEmpty(soundName))
            return;
        m_sLateStorySoundPath = m_sStorySoundPath + soundName;
        var clip = ResourceManager.Instance.LoadResource<AudioClip>(m_sLateStorySoundPath);
        m_StorySource.clip = clip;
        m_StorySource.Play();
    }
    public void StopStorySound()
    {
        if (m_StorySource.clip != null && !string.IsNullOrEmpty(m_sLateStorySoundPath))
        {
            ResourceManager.Instance.ReleaseResource(m_sLateStorySoundPath, true);
            m_StorySource.clip = null;
        }
        // Clearing the path stops a later play call from releasing this path a second time.
        m_sLateStorySoundPath = "";
        m_StorySource.Stop();
    }
    /// <summary>
    /// 停止声效
    /// </summary>
    /// <param name="guid"></param>
    public void StopEffectSound(long guid)
    {
        AudioSource audio = null;
        if (m_EffectSoundDic.TryGetValue(guid, out audio))
        {
            if (audio.clip != null)
            {
                ResourceManager.Instance.ReleaseResource(audio.clip, true);
                audio.clip = null;
            }
            m_EffectSoundDic.Remove(guid);
        }

    }
    void StopEffectSound(AudioSource audio)
    {
        // Scans for the key that owns this source. The return after the nested call matters: that
        // call removes an entry from the dictionary being enumerated, and continuing the loop
        // would throw.
        foreach (var item in m_EffectSoundDic)
        {
            if (item.Value == audio)
            {
                StopEffectSound(item.Key);
                return;
            }
        }
    }
    public float PlayEffectSound(long guid, string soundName)
    {
        if (!m_bOpenEffectSound)
        {
            return 0;
        }
        AudioSource audio = null;
        //探有没有空闲的AudioSource
        for (int i = 0; i < m_EffectAudioList.Count; i++)
        {
            if (!m_EffectAudioList[i].isPlaying)
            {
                audio = m_EffectAudioList[i];
            }
        }
        //如果没有空闲的,就拿第0个
        if (audio == null)
        {
            audio = m_EffectAudioList[0];
        }
        m_sLateEffectSoundPath = m_sEffectSoundPath + soundName;
        var clip = ResourceManager.Instance.LoadResource<AudioClip>(m_sLateEffectSoundPath);
        if (clip == null)
        {
            return 0;
        }
        // Frees the clip and entry this source was still tracked with, so a reused source's
        // earlier effect is released before the new clip replaces it.
        StopEffectSound(audio);
        audio.clip = clip;
        audio.Play();
        // Add throws if the same guid is still playing on another source; callers must stop the
        // earlier sound or wait for it to finish before reusing a guid.
        m_EffectSoundDic.Add(guid, audio);

        StartCoroutine(WaitEffectSound(guid, audio, clip));

        // Callers get the clip length in seconds; a return of 0 means nothing played.
        return clip.length;
    }

    public float PlayEffectSound(string soundName)
    {
        if (!m_bOpenEffectSound)
        {
            return 0;
        }
        AudioSource audio = null;
        //探有没有空闲的AudioSource
        for (int i = 0; i < m_EffectAudioList.Count; i++)
        {
            if (!m_EffectAudioList[i].isPlaying)
            {
                audio = m_EffectAudioList[i];
            }
        }
        //如果没有空闲的,就拿第0个
        if (audio == null)
        {
            audio = m_EffectAudioList[0];
        }
        m_sLateEffectSoundPath = m_sEffectSoundPath + soundName;
        var clip = ResourceManager.Instance.LoadResource<AudioClip>(m_sLateEffectSoundPath);
        if (clip == null)
        {
            return 0;
        }
        StopEffectSound(audio);
        audio.clip = clip;
        audio.Play();

        // With no caller key, the clip's instance ID serves as the key; unlike Add, the indexer
        // overwrites the entry when the same clip is played again.
        m_EffectSoundDic[clip.GetInstanceID()] = audio;
        StartCoroutine(WaitEffectSound(clip.GetInstanceID(), audio, clip));

        return clip.length;
    }

    IEnumerator WaitEffectSound(long guid, AudioSource source, AudioClip clip)
    {
        // Waits for the clip's length. If StopEffectSound has already removed the key, the release
        // is skipped, so the clip is not released twice.
        yield return new WaitForSeconds(clip.length);
        if (m_EffectSoundDic.ContainsKey(guid))
        {
            if (source != null && clip != null)
            {
                ResourceManager.Instance.ReleaseResource(clip, true);
                source.clip = null;
            }
            m_EffectSoundDic.Remove(guid);
        }
    }
    #endregion
    #endregion

    public void Pause(bool pause)
    {
        // Copies the effect pool and appends the three channel sources, so one loop pauses or
        // resumes every source without changing m_EffectAudioList.
        List<AudioSource> sources = new List<AudioSource>(m_EffectAudioList) { m_UiAudioSource, m_BgAudioSource, m_StorySource };
        foreach (var item in sources)
        {
            if (pause)
                item.Pause();
            else
                item.UnPause();
        }
    }
}
