// Stand-in for the DOTween tweening plug-in (namespace DG.Tweening, with its UI module), written from what the
// game's scripts call. Not the plug-in's code: only the members the scripts use, doing the same observable work.
// Tweens advance once a frame (Engine.FrameHooks) on scaled time, or on unscaled time with SetUpdate(true).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Ease curves. OutQuad is the default of a new tween.</summary>
    public enum Ease { Linear, OutQuad, InCubic, OutCubic }

    /// <summary>A running tween. Advanced by the frame loop until it completes or its target is destroyed.</summary>
    public abstract class Tween
    {
        /// <summary>Multiplies the time this tween advances by each frame.</summary>
        public float timeScale = 1;

        internal object target;
        internal float duration, delay, position;
        internal bool unscaled, paused, started, dead;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal TweenCallback onStart, onUpdate, onComplete;

        // ---- the frame loop ----

        static readonly List<Tween> active = new List<Tween>();
        static System.Random random = new System.Random(1);
        internal static float Random01() => (float)random.NextDouble();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Engine.FrameHooks += UpdateAll;
            Engine.ResetHooks += () =>
            {
                // A new start of the player: forget every tween.
                active.Clear();
                random = new System.Random(1);
            };
        }

        internal static void Add(Tween t) { active.Add(t); }

        static void UpdateAll()
        {
            // Tweens created by callbacks during this pass start on the next frame.
            foreach (var t in active.ToArray())
            {
                try { t.Advance(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            active.RemoveAll(t => t.dead);
        }

        bool TargetGone() => target is UnityEngine.Object o && o == null;

        void Advance()
        {
            if (dead) return;
            if (TargetGone()) { dead = true; return; }
            if (paused) return;
            position += (unscaled ? Time.unscaledDeltaTime : Time.deltaTime) * timeScale;
            if (!started)
            {
                if (position < delay) return;
                started = true;
                Begin();
                onStart?.Invoke();
                if (dead || TargetGone()) { dead = true; return; }
            }
            float t = position - delay;
            if (!(duration > 0) || t >= duration)
            {
                dead = true;
                End();
                onUpdate?.Invoke();
                onComplete?.Invoke();
                return;
            }
            Apply(Eased(t / duration));
            onUpdate?.Invoke();
        }

        float Eased(float t)
        {
            if (curve != null) return curve.Evaluate(t);
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = 1 - t; return 1 - u * u * u; }
                default: return t * (2 - t);
            }
        }

        /// <summary>Reads the value at start (after the delay).</summary>
        internal abstract void Begin();
        /// <summary>Sets the value for an eased progress.</summary>
        internal abstract void Apply(float e);
        /// <summary>Sets exactly the end value.</summary>
        internal abstract void End();
    }

    /// <summary>A tween of one value of one target, made by the DO... shortcuts.</summary>
    public class Tweener : Tween
    {
        readonly Action begin, end;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action begin, Action<float> apply, Action end)
        {
            this.target = target; this.duration = duration;
            this.begin = begin; this.apply = apply; this.end = end;
            Add(this);
        }

        internal override void Begin() => begin();
        internal override void Apply(float e) => apply(e);
        internal override void End() => end();

        // ---- builders shared by the shortcuts ----

        internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set, float to, bool snap = false)
        {
            float from = 0;
            Func<float, float> s = v => snap ? Mathf.Round(v) : v;
            return new Tweener(target, duration, () => from = get(), e => set(s(from + (to - from) * e)), () => set(s(to)));
        }

        internal static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 to)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = get(), e => set(from + (to - from) * e), () => set(to));
        }

        internal static Tweener Colour(object target, float duration, Func<Color> get, Action<Color> set, Color to)
        {
            Color from = default;
            return new Tweener(target, duration, () => from = get(),
                e => set(new Color(from.r + (to.r - from.r) * e, from.g + (to.g - from.g) * e,
                    from.b + (to.b - from.b) * e, from.a + (to.a - from.a) * e)),
                () => set(to));
        }

        /// <summary>Changes only the alpha, keeping the colour's current rgb each frame.</summary>
        internal static Tweener Fade(object target, float duration, Func<Color> get, Action<Color> set, float to)
        {
            return Float(target, duration, () => get().a, a => { var c = get(); c.a = a; set(c); }, to);
        }

        /// <summary>Moves around the start value through vibrato-per-second random points, shrinking when fadeOut,
        /// and ends at the start value. Randomness (0..180) mixes random directions into back-and-forth ones.</summary>
        internal static Tweener Shake(object target, float duration, Func<Vector3> get, Action<Vector3> set,
            Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            Vector3 from = default;
            Vector3[] points = null;
            Func<Vector3, Vector3> s = v => snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
            return new Tweener(target, duration, () =>
            {
                from = get();
                int n = Math.Max(2, (int)Math.Round(vibrato * duration));
                float k = Mathf.Clamp01(randomness / 180f);
                points = new Vector3[n + 2];
                for (int i = 1; i <= n; i++)
                {
                    float amp = fadeOut ? (float)(n - i + 1) / n : 1f;
                    float sign = i % 2 == 1 ? 1 : -1;
                    var jitter = new Vector3(Random01() * 2 - 1, Random01() * 2 - 1, Random01() * 2 - 1);
                    points[i] = new Vector3(
                        strength.x * (sign * (1 - k) + jitter.x * k),
                        strength.y * (sign * (1 - k) + jitter.y * k),
                        strength.z * (sign * (1 - k) + jitter.z * k)) * amp;
                }
            }, e =>
            {
                float p = Mathf.Clamp01(e) * (points.Length - 1);
                int i = Math.Min((int)p, points.Length - 2);
                set(s(from + Vector3.Lerp(points[i], points[i + 1], p - i)));
            }, () => set(from));
        }

        /// <summary>Turns each angle the short way round, ending at exactly the given angles.</summary>
        internal static Tweener Rotate(Transform target, float duration, Vector3 to)
        {
            Vector3 from = default, delta = default;
            Func<float, float, float> shortTurn = (a, b) => ((b - a) % 360 + 540) % 360 - 180;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                delta = new Vector3(shortTurn(from.x, to.x), shortTurn(from.y, to.y), shortTurn(from.z, to.z));
            }, e => target.eulerAngles = from + delta * e, () => target.eulerAngles = to);
        }
    }

    /// <summary>Pause (called by the scripts).</summary>
    public static class TweenExtensions
    {
        /// <summary>Stops the tween advancing.</summary>
        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null) t.paused = true;
            return t;
        }
    }

    /// <summary>Chained settings; each returns the same tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>True: advance on unscaled time, so the tween runs while Time.timeScale is 0.</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.unscaled = isIndependentUpdate; return t; }
        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    /// <summary>Shortcuts on Transform, Camera and Material.</summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Vector(target, duration, () => target.position, v => target.position = v, endValue);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Vector(target, duration, () => target.localScale, v => target.localScale = v, endValue);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration) =>
            Tweener.Float(target, duration, () => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue);

        /// <summary>Rotates to the given Euler angles the short way round.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) =>
            Tweener.Rotate(target, duration, endValue);

        /// <summary>Shakes localPosition by the same strength on each axis, ending where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength, int vibrato = 10,
            float randomness = 90, bool snapping = false) =>
            DOShakePosition(target, duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping);

        /// <summary>Shakes localPosition by a strength per axis, ending where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Tweener.Shake(target, duration, () => target.localPosition, v => target.localPosition = v,
                strength, vibrato, randomness, snapping, fadeOut);

        /// <summary>Shakes the camera's localPosition, ending where it started.</summary>
        public static Tweener DOShakePosition(this Camera target, float duration, Vector3 strength, int vibrato = 10) =>
            Tweener.Shake(target, duration, () => target.transform.localPosition, v => target.transform.localPosition = v,
                strength, vibrato, 90, false, true);

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            Tweener.Colour(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tweener DOFade(this Material target, float endValue, float duration) =>
            Tweener.Fade(target, duration, () => target.color, c => target.color = c, endValue);
    }

    /// <summary>Shortcuts on the UI widgets (Image, Text, Slider).</summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            Tweener.Fade(target, duration, () => target.color, c => target.color = c, endValue);

        public static Tweener DOFade(this Text target, float endValue, float duration) =>
            Tweener.Fade(target, duration, () => target.color, c => target.color = c, endValue);

        /// <summary>Moves the slider's value; with snapping it takes whole numbers only.</summary>
        public static Tweener DOValue(this Slider target, float endValue, float duration, bool snapping = false) =>
            Tweener.Float(target, duration, () => target.value, v => target.value = v, endValue, snapping);

        /// <summary>Types the string progressively (a growing prefix), ending with the full text.</summary>
        public static Tweener DOText(this Text target, string endValue, float duration)
        {
            string full = endValue ?? "";
            return new Tweener(target, duration, () => { },
                e => target.text = full.Substring(0, Math.Max(0, Math.Min(full.Length, (int)(full.Length * e)))),
                () => target.text = full);
        }
    }
}
