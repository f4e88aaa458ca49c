// Stand-in for Unity's audio (AudioSource, AudioClip), written from what the game's scripts call. Not Unity's code:
// nothing is heard; a source keeps its settings and knows whether, and what, it is playing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sound asset; art and sound are not here, so clips are blank placeholders with a name and a
    /// length of 0.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip() { }
        public float length { get; internal set; }
    }

    /// <summary>A silent audio source. Play starts its clip (none: nothing plays); it plays until Stop, until
    /// the clip's length has passed in real time when not looping, or until the source is disabled, deactivated
    /// or destroyed (checked each frame), as in Unity.</summary>
    public class AudioSource : Behaviour
    {
        float vol = 1f;
        bool playing;
        float startedAt;

        public AudioClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool loop { get; set; }
        public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }

        public bool isPlaying
        {
            get
            {
                if (!playing) return false;
                if (destroyed || !isActiveAndEnabled || clip == null || (!loop && Time.unscaledTime - startedAt > clip.length)) playing = false;
                return playing;
            }
        }

        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) { playing = false; return; }
            playing = true;
            startedAt = Time.unscaledTime;
            if (!sounding.Contains(this)) sounding.Add(this);
        }

        public void Stop() { playing = false; sounding.Remove(this); }

        static readonly List<AudioSource> sounding = new List<AudioSource>();

        static void Sweep()
        {
            foreach (var s in sounding.ToArray())
                if (!s.isPlaying) sounding.Remove(s);
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.FrameHooks += Sweep;
            Engine.ResetHooks += () => sounding.Clear();
        }
    }
}
