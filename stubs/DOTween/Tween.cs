// Stand-in for DOTween (DG.Tweening): Tween/Tweener, the value tweeners, eases and per-type arithmetic.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>A running animation: delay, then `loops` passes of `duration` seconds with an ease.</summary>
    public abstract class Tween
    {
        public object target;
        public object id;
        public TweenCallback onStart, onUpdate, onComplete, onKill;

        internal bool active = true, isPlaying = true, isComplete, autoKill = DOTween.defaultAutoKill;
        internal bool startupDone, playedOnce;
        internal float duration, delay, delayElapsed, elapsed;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = DOTween.defaultEaseType;

        /// <summary>Reads the start value (once, when the tween first runs).</summary>
        internal abstract void Startup();
        /// <summary>Sets the target for pass `increments` (Incremental loops) at eased progress e.</summary>
        internal abstract void Apply(int increments, float e);

        int TotalLoops { get { return loops < 0 ? int.MaxValue : Math.Max(1, loops); } }

        bool TargetGone() { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }

        void DoStartup() { if (!startupDone) { startupDone = true; Startup(); } }

        internal void Advance(float dt)
        {
            if (TargetGone()) { DoKill(false); return; }
            if (!isPlaying || isComplete) return;
            if (delayElapsed < delay)
            {
                delayElapsed += dt;
                if (delayElapsed < delay) return;
                dt = delayElapsed - delay;
                delayElapsed = delay;
            }
            if (!playedOnce)
            {
                playedOnce = true;
                if (!Safe(DoStartup)) return;
                Call(onStart);
                if (!active) return;
            }
            elapsed += dt;
            while (duration <= 0 || elapsed >= duration)
            {
                if (completedLoops + 1 >= TotalLoops) { Finish(); return; }
                if (duration <= 0) break;
                elapsed -= duration;
                completedLoops++;
            }
            Goto(completedLoops, elapsed);
            if (active) Call(onUpdate);
        }

        void Goto(int loop, float pos)
        {
            float t = duration > 0 ? Math.Min(1f, Math.Max(0f, pos / duration)) : 1f;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            int inc = loopType == LoopType.Incremental ? loop : 0;
            Safe(() => Apply(inc, Eases.Evaluate(ease, t)));
        }

        /// <summary>Safe mode: a setter that throws (target gone) kills the tween with a warning.</summary>
        bool Safe(Action a)
        {
            try { a(); return true; }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: tween target error, tween killed: " + e.Message);
                DoKill(false);
                return false;
            }
        }

        void Finish()
        {
            completedLoops = TotalLoops - 1;
            elapsed = duration;
            Goto(completedLoops, duration);
            if (!active) return;
            isComplete = true;
            isPlaying = false;
            Call(onUpdate);
            Call(onComplete);
            if (autoKill) DoKill(false);
        }

        static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e); }
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) { DoComplete(false); if (!active) return; }
            active = false;
            isPlaying = false;
            Call(onKill);
        }

        /// <summary>Jumps to the end and fires onUpdate/onComplete; infinite loops are left alone (as DOTween does).</summary>
        internal bool DoComplete(bool withCallbacks)
        {
            if (!active || isComplete || loops < 0) return false;
            if (!Safe(DoStartup)) return false;
            Finish();
            return true;
        }

        internal bool DoPause() { if (!active || !isPlaying) return false; isPlaying = false; return true; }
        internal bool DoPlay() { if (!active || isComplete || isPlaying) return false; isPlaying = true; return true; }

        internal void DoRestart(bool includeDelay)
        {
            if (!active) return;
            elapsed = 0;
            completedLoops = 0;
            isComplete = false;
            delayElapsed = includeDelay ? 0 : delay;
            isPlaying = true;
            if (startupDone) Goto(0, 0);
        }
    }

    /// <summary>A tween that moves one value of its target from a start to an end value.</summary>
    public abstract class Tweener : Tween
    {
        /// <summary>From(): the current value becomes the end, `from` (absolute or added) is set now.</summary>
        internal abstract void MakeFrom(bool isRelative);
    }

    internal sealed class TweenerCore<T> : Tweener
    {
        readonly Func<T> get;
        readonly Action<T> set;
        T start, end, change;
        internal Func<T, T> fixChange;

        internal TweenerCore(object target, Func<T> get, Action<T> set, T end, float duration)
        {
            this.target = target; this.get = get; this.set = set; this.end = end; this.duration = duration;
        }

        internal override void Startup()
        {
            start = get();
            change = Ops<T>.Sub(end, start);
            if (fixChange != null) change = fixChange(change);
        }

        internal override void Apply(int increments, float e)
        {
            set(Ops<T>.Add(start, Ops<T>.Mul(change, increments + e)));
        }

        internal override void MakeFrom(bool isRelative)
        {
            T cur = get();
            start = isRelative ? Ops<T>.Add(cur, end) : end;
            end = cur;
            change = Ops<T>.Sub(end, start);
            startupDone = true;
            set(start);
        }
    }

    /// <summary>DOShakePosition: visits random offsets (fading if asked) and ends back at the start.</summary>
    internal sealed class ShakeTweener : Tweener
    {
        static readonly System.Random rnd = new System.Random();
        readonly Transform tr;
        readonly Vector3 strength;
        readonly bool snapping;
        Vector3 origin;
        Vector3[] points;

        internal ShakeTweener(Transform tr, float duration, Vector3 strength, int vibrato, bool snapping, bool fadeOut)
        {
            target = tr; this.tr = tr; this.duration = duration; this.strength = strength; this.snapping = snapping;
            ease = Ease.Linear;
            int n = Math.Max(2, (int)(vibrato * duration));
            points = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                float amp = fadeOut ? (float)(n - 1 - i) / (n - 1) : 1f;
                float sign = i % 2 == 0 ? 1f : -1f;
                points[i] = new Vector3(strength.x * R(sign), strength.y * R(sign), strength.z * R(sign)) * amp;
            }
            points[n - 1] = Vector3.zero;
        }

        static float R(float sign) { return sign * (0.3f + 0.7f * (float)rnd.NextDouble()); }

        /// <summary>
        /// Reads and later writes tr.position, the world position, while DOTween's DOShakePosition
        /// shakes the Transform's localPosition; the two agree only when the parent adds no offset,
        /// rotation or scale.
        /// </summary>
        internal override void Startup() { origin = tr.position; }

        internal override void Apply(int increments, float e)
        {
            float f = e * points.Length;
            int k = Math.Min(points.Length - 1, (int)f);
            Vector3 a = k == 0 ? Vector3.zero : points[k - 1];
            Vector3 p = origin + a + (points[k] - a) * Math.Min(1f, f - k);
            tr.position = snapping ? Ops.Round(p) : p;
        }

        internal override void MakeFrom(bool isRelative) { }
    }

    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.InCirc: return 1 - (float)Math.Sqrt(1 - t * t);
                case Ease.OutCirc: t -= 1; return (float)Math.Sqrt(1 - t * t);
                case Ease.OutBounce:
                    if (t < 1 / 2.75f) return 7.5625f * t * t;
                    if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t * (2 - t); // OutQuad, DOTween's default ease
            }
        }
    }

    internal static class Ops
    {
        internal static Vector2 Round(Vector2 v) { return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)); }
        internal static Vector3 Round(Vector3 v) { return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)); }
    }

    /// <summary>+, - and *float for the value types tweens move.</summary>
    internal static class Ops<T>
    {
        internal static readonly Func<T, T, T> Add, Sub;
        internal static readonly Func<T, float, T> Mul;

        /// <summary>
        /// Only float, Vector2, Vector3 and Color get arithmetic here, whereas DOTween also tweens
        /// types such as int, double, Vector4, Quaternion, Rect and string; for any other T this
        /// constructor throws, which reaches a TweenerCore as a TypeInitializationException when
        /// Startup first uses Ops&lt;T&gt;, and Safe then kills that tween with a warning.
        /// </summary>
        static Ops()
        {
            object add, sub, mul;
            if (typeof(T) == typeof(float))
            { add = (Func<float, float, float>)((a, b) => a + b); sub = (Func<float, float, float>)((a, b) => a - b); mul = (Func<float, float, float>)((a, f) => a * f); }
            else if (typeof(T) == typeof(Vector2))
            { add = (Func<Vector2, Vector2, Vector2>)((a, b) => a + b); sub = (Func<Vector2, Vector2, Vector2>)((a, b) => a - b); mul = (Func<Vector2, float, Vector2>)((a, f) => a * f); }
            else if (typeof(T) == typeof(Vector3))
            { add = (Func<Vector3, Vector3, Vector3>)((a, b) => a + b); sub = (Func<Vector3, Vector3, Vector3>)((a, b) => a - b); mul = (Func<Vector3, float, Vector3>)((a, f) => a * f); }
            else if (typeof(T) == typeof(Color))
            { add = (Func<Color, Color, Color>)((a, b) => a + b); sub = (Func<Color, Color, Color>)((a, b) => a - b); mul = (Func<Color, float, Color>)((a, f) => a * f); }
            else throw new NotSupportedException("DOTween stand-in: no tweening of " + typeof(T));
            Add = (Func<T, T, T>)add; Sub = (Func<T, T, T>)sub; Mul = (Func<T, float, T>)mul;
        }
    }
}
