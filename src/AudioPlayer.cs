/*
 * Plays named sound effects and looping music from clip lists grouped per unit, and exposes both
 * through a static entry point. An AudioPlayer registers itself in Awake as
 * GlobalAudioPlayer.audioPlayer and survives scene loads. The static methods forward to it and do
 * nothing until that registration has happened. Effects play on the component's own AudioSource
 * unless a caller passes another. Music plays on a separate persistent object named MusicPlayer,
 * which playMusic finds or creates on every call.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioPlayer : MonoBehaviour
{
    /// <summary>
    /// Clip groups searched by name. Every group is scanned, so names are matched across all units.
    /// </summary>
    public UnitClips[] unitClips;
    private void Awake()
    {
        // The static facade depends on this assignment. Any call made through it before Awake is
        // silently dropped.
        GlobalAudioPlayer.audioPlayer = this;
        sfxSource = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    public void playSFX(string name, bool blendSFX = true, AudioSource audioSource = null)
    {
        // Unity's implicit bool check on the passed source falls back to the component's own
        // source when none is given.
        AudioSource source = audioSource ? audioSource : sfxSource;
        for (int i = 0; i < unitClips.Length; i++)
        {
            foreach (var item in unitClips[i].audioItems)
            {
                // Each match reassigns and restarts the same source, so if several items share a
                // name, the last one found is what plays. An unknown name plays nothing and leaves
                // the current clip untouched.
                if (item.name == name)
                {

                    source.clip = item.clip;
                    source.playOnAwake = false;
                    source.loop = false;
                    source.Play();
                }
            }
        }

    }
    public void StopMusic()
    {
        if (musicSource != null)
        {
            // Disabling the component halts playback. playMusic enables it again before playing.
            this.musicSource.enabled = false;
        }
    }

    /// <summary>
    /// 设置音乐音量
    /// </summary>
    /// <param name="value"></param>
    public void SetMusicVolume(float value)
    {
        if (musicSource != null)
        {
            musicSource.volume = value;
        }
    }
    /// <summary>
    /// 设置音效音量
    /// </summary>
    /// <param name="value"></param>
    public void SetSfxVolume(float value)
    {
        if (sfxSource != null)
        {
            sfxSource.volume = value;
        }
    }

    /// <summary>
    /// 设置全局音高(用于慢放)
    /// </summary>
    /// <param name="scale"></param>
    public void SetAudioPitch(float scale)
    {
        if (musicSource != null)
        {
            musicSource.pitch = scale;
        }
        if (sfxSource != null)
        {
            sfxSource.pitch = scale;
        }
    }

    public void playMusic(string name)
    {

        // The lookup is by object name on every call, so an existing MusicPlayer from an earlier
        // scene is reused rather than duplicated.
        if (GameObject.Find("MusicPlayer"))
        {
            musicSource = GameObject.Find("MusicPlayer").GetComponent<AudioSource>();
        }
        else
        {
            GameObject go = new GameObject();
            go.name = "MusicPlayer";
            DontDestroyOnLoad(go);
            musicSource = go.AddComponent<AudioSource>();
        }
        this.musicSource.enabled = true;
        for (int i = 0; i < unitClips.Length; i++)
        {
            foreach (var item in unitClips[i].audioItems)
            {
                if (item.name == name)
                {
                    musicSource.clip = item.clip;
                    musicSource.playOnAwake = false;
                    musicSource.loop = true;
                    // Each call overwrites the source volume with the item's own volume, replacing
                    // any value set earlier through SetMusicVolume.
                    musicSource.volume = item.volume;
                    musicSource.Play();
                }
            }
        }
    }
    [HideInInspector]
    public AudioSource sfxSource;
    [Header("音效音量")]
    public float sfxVolume = 1f;
    [HideInInspector]
    public AudioSource musicSource;
    [Header("音乐音量")]
    public float musicVolume = 1f;
}

public static class GlobalAudioPlayer
{
    public static AudioPlayer audioPlayer;
    public static void PlaySFX(string sfxName, bool blendSFX = true, AudioSource audioSource = null)
    {
        // Also skips empty names, so callers can pass an unset sound field without checking it
        // first.
        if (audioPlayer != null && sfxName != string.Empty)
        {
            audioPlayer.playSFX(sfxName, blendSFX, audioSource);
        }
    }
    public static void PlayMusic(string musicName)
    {
        if (audioPlayer != null)
        {
            audioPlayer.playMusic(musicName);
        }
    }
    public static void StopMusic()
    {
        if (audioPlayer != null)
        {
            audioPlayer.StopMusic();
        }
    }
    public static void SetAudioPitch(float scale)
    {
        if (audioPlayer != null)
        {
            audioPlayer.SetAudioPitch(scale);
        }
    }
}

[System.Serializable]
public class UnitClips
{
    public string unitName;
    public AudioItem[] audioItems;
}
