/*
 * Persistent singleton for video requests. Awake publishes the object as Instance and keeps it
 * across scene loads. PlayVideo plays nothing: when closeAllVideo is true it runs the callback at
 * once, and otherwise it does nothing, so callers continue only in the first case.
 */
using System;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Windows;

public class MediaPlayerManager : MonoBehaviour
{
    public static MediaPlayerManager Instance { get; private set; }

    private void Awake()
    {
        // Each newly awakened instance overwrites Instance, so the most recent one wins.
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private Action action;
    
    public bool closeAllVideo = true;
   
    
    public void PlayVideo(string videoName, Action action = null)
    {
        if (closeAllVideo)
        {
            action?.Invoke();
        }
    }

    void ToggleAudioSources(bool isOn)
    {
        // FindObjectsOfType returns only active objects, so sources on inactive objects keep their
        // mute state.
        AudioSource[] audioSources = FindObjectsOfType<AudioSource>();
        for (int i = 0; i < audioSources.Length; i++)
        {
            audioSources[i].mute = !isOn;
        }
    }
}
