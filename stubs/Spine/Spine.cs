// Stand-in for the Spine runtime (namespaces Spine and Spine.Unity), written from what the game's scripts call;
// not the plug-in's code. There is no skeleton art here: a skeleton knows every animation it is asked for, each
// lasting SkeletonData.Durations[name] seconds (1 s when not set). Tracks advance once a frame in the engine's
// frame hooks by Time.deltaTime * the component's timeScale; Start fires when SetAnimation is called, Complete
// when the animation's duration has passed (each loop for looping ones; a non-looping one then holds its end).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    /// <summary>An animation of a skeleton: a name and a length in seconds.</summary>
    public class Animation
    {
        /// <summary>The name (spine-csharp keeps it as this lower-case field; the scripts read it).</summary>
        public readonly string name;
        float? duration;

        internal Animation(string name) { this.name = name; }

        public string Name => name;

        /// <summary>Seconds: set on this animation, else SkeletonData.Durations[name], else SkeletonData.DefaultDuration.</summary>
        public float Duration
        {
            get => duration ?? (SkeletonData.Durations.TryGetValue(name, out var d) ? d : SkeletonData.DefaultDuration);
            set => duration = value;
        }

        public override string ToString() => name;
    }

    /// <summary>An animation playing on a track of an AnimationState.</summary>
    public class TrackEntry
    {
        /// <summary>The animation (lower-case field as in spine-csharp; the scripts read it).</summary>
        public readonly Animation animation;
        internal readonly bool loop;
        internal readonly int trackIndex;
        internal float trackTime;
        internal int completions;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            this.trackIndex = trackIndex; this.animation = animation; this.loop = loop;
        }

        public Animation Animation => animation;

        public override string ToString() => animation.name;
    }

    /// <summary>Plays animations on numbered tracks and raises Start and Complete for them.</summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        /// <summary>An animation started on a track (raised from SetAnimation).</summary>
        public event TrackEntryDelegate Start;
        /// <summary>An animation reached its end (each loop for a looping one).</summary>
        public event TrackEntryDelegate Complete;

        const float Epsilon = 1e-4f;   // frame steps summed in float fall a hair short of whole seconds
        readonly SkeletonData data;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        internal AnimationState(SkeletonData data) { this.data = data; }

        /// <summary>Replaces what plays on the track with the named animation, from its start.</summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            if (trackIndex < 0) throw new ArgumentOutOfRangeException(nameof(trackIndex), "trackIndex must be >= 0.");
            var animation = data.FindAnimation(animationName);
            if (animation == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
            while (tracks.Count <= trackIndex) tracks.Add(null);
            var entry = new TrackEntry(trackIndex, animation, loop);
            tracks[trackIndex] = entry;
            Start?.Invoke(entry);
            return entry;
        }

        internal TrackEntry GetCurrent(int trackIndex) => trackIndex >= 0 && trackIndex < tracks.Count ? tracks[trackIndex] : null;

        /// <summary>Advances every track by delta seconds and raises Complete where an animation reached its end.</summary>
        internal void Update(float delta)
        {
            if (delta <= 0) return;
            for (int i = 0; i < tracks.Count; i++)
            {
                var entry = tracks[i];
                if (entry == null) continue;
                float duration = entry.animation.Duration;
                if (!entry.loop && entry.completions > 0) continue;     // holds its last frame
                entry.trackTime += delta;
                if (duration <= 0)
                {
                    // A zero-length animation completes at once, once per frame while it loops.
                    entry.completions++;
                    Complete?.Invoke(entry);
                    continue;
                }
                while (entry.trackTime >= duration * (entry.completions + 1) - Epsilon && tracks[i] == entry)
                {
                    entry.completions++;
                    Complete?.Invoke(entry);
                    if (!entry.loop) break;
                }
            }
        }
    }

    /// <summary>What a skeleton is made of; here only its animations, known by name.</summary>
    public class SkeletonData
    {
        /// <summary>Length in seconds of each animation by name, for every skeleton (a test may set it).</summary>
        public static readonly Dictionary<string, float> Durations = new Dictionary<string, float>();
        /// <summary>Length of an animation with no entry in Durations.</summary>
        public const float DefaultDuration = 1f;

        readonly Dictionary<string, Animation> animations = new Dictionary<string, Animation>();

        /// <summary>The named animation, or null for a null or empty name (a blank skeleton knows every other name).</summary>
        public Animation FindAnimation(string animationName)
        {
            if (string.IsNullOrEmpty(animationName)) return null;
            if (!animations.TryGetValue(animationName, out var a)) animations[animationName] = a = new Animation(animationName);
            return a;
        }
    }

    /// <summary>A skeleton instance: its data and its tint colour.</summary>
    public class Skeleton
    {
        /// <summary>The data (lower-case field as in spine-csharp; the scripts read it).</summary>
        public readonly SkeletonData data;
        /// <summary>Tint colour components (set with the SetColor extension).</summary>
        public float R = 1, G = 1, B = 1, A = 1;

        internal Skeleton(SkeletonData data) { this.data = data; }

        public SkeletonData Data => data;
    }
}

namespace Spine.Unity
{
    public static class SkeletonExtensions
    {
        /// <summary>Tints the whole skeleton.</summary>
        public static void SetColor(this Skeleton skeleton, Color color)
        {
            skeleton.R = color.r; skeleton.G = color.g; skeleton.B = color.b; skeleton.A = color.a;
        }
    }

    /// <summary>The skeleton and animation state a Spine component drives, advanced by one static frame hook.</summary>
    internal sealed class SkeletonPlayer
    {
        internal readonly Behaviour owner;
        internal readonly Func<float> timeScale;
        internal readonly Skeleton skeleton;
        internal readonly AnimationState state;

        static readonly List<SkeletonPlayer> players = new List<SkeletonPlayer>();
        static bool hooked;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.ResetHooks += () => players.Clear();
        }

        SkeletonPlayer(Behaviour owner, Func<float> timeScale)
        {
            this.owner = owner; this.timeScale = timeScale;
            var data = new SkeletonData();
            skeleton = new Skeleton(data);
            state = new AnimationState(data);
        }

        /// <summary>The owner's player; a new one for a new component or for a copy made by Instantiate.</summary>
        internal static SkeletonPlayer For(Behaviour owner, ref SkeletonPlayer current, Func<float> timeScale)
        {
            if (current != null && ReferenceEquals(current.owner, owner)) return current;
            current = new SkeletonPlayer(owner, timeScale);
            players.Add(current);
            if (!hooked) { Engine.FrameHooks += UpdateAll; hooked = true; }
            return current;
        }

        static void UpdateAll()
        {
            players.RemoveAll(p => p.owner == null);
            foreach (var p in players.ToArray())
            {
                var o = p.owner;
                if (o == null || !o.gameObject.live || !o.isActiveAndEnabled) continue;
                // A negative timeScale plays backwards; it takes as long, so the track time goes on all the same.
                try { p.state.Update(Math.Abs(Time.deltaTime * p.timeScale())); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    /// <summary>A Spine skeleton in the scene (mesh-rendered), playing animations.</summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>Speed of this skeleton's animations (0 stops them).</summary>
        public float timeScale = 1;
        SkeletonPlayer player;

        SkeletonPlayer Player => SkeletonPlayer.For(this, ref player, () => timeScale);

        public AnimationState state => Player.state;
        public AnimationState AnimationState => Player.state;
        public Skeleton skeleton => Player.skeleton;
        public Skeleton Skeleton => Player.skeleton;

        /// <summary>The name of the animation on track 0; "" when none plays (the Inspector's empty starting name).</summary>
        public string AnimationName => Player.state.GetCurrent(0)?.animation.name ?? "";
    }

    /// <summary>A Spine skeleton drawn in the UI, playing animations.</summary>
    public class SkeletonGraphic : MonoBehaviour
    {
        /// <summary>Speed of this skeleton's animations (0 stops them).</summary>
        public float timeScale = 1;
        SkeletonPlayer player;

        SkeletonPlayer Player => SkeletonPlayer.For(this, ref player, () => timeScale);

        public AnimationState AnimationState => Player.state;
        public Skeleton Skeleton => Player.skeleton;
    }
}
