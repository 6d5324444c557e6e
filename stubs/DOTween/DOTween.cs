// Stand-in for DOTween (DG.Tweening): enums, delegates, the static DOTween class and the frame loop that runs all tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Unset, Linear, InQuad, OutQuad, InCirc, OutCirc, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, LocalAxisAdd }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        { return TweenManager.Add(new TweenerCore<float>(null, () => getter(), v => setter(v), endValue, duration)); }

        /// <summary>Tweens only the alpha of the Color that getter/setter reach.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return TweenManager.Add(new TweenerCore<float>(null, () => getter().a,
                a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration));
        }

        public static int Kill(object targetOrId, bool complete = false) { return TweenManager.Each(targetOrId, t => { t.DoKill(complete); return true; }); }
        public static int Complete(object targetOrId, bool withCallbacks = false) { return TweenManager.Each(targetOrId, t => t.DoComplete(withCallbacks)); }
        public static int Pause(object targetOrId) { return TweenManager.Each(targetOrId, t => t.DoPause()); }
        public static int Play(object targetOrId) { return TweenManager.Each(targetOrId, t => t.DoPlay()); }
        public static int Restart(object targetOrId, bool includeDelay = true) { return TweenManager.Each(targetOrId, t => { t.DoRestart(includeDelay); return true; }); }
    }

    /// <summary>The active tweens, advanced once a frame by the hidden [DOTween] object's Update.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> active = new List<Tween>();
        static DOTweenComponent driver;

        internal static T Add<T>(T t) where T : Tween
        {
            if (driver == null)
            {
                if (!ReferenceEquals(driver, null)) active.Clear(); // the engine was reset: the old run's tweens go with it
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            active.Add(t);
            return t;
        }

        internal static void Update(float dt)
        {
            foreach (var t in active.ToArray()) if (t.active) t.Advance(dt);
            active.RemoveAll(t => !t.active);
        }

        /// <summary>Applies op to every active tween whose target or id is targetOrId; returns on how many it acted.</summary>
        internal static int Each(object targetOrId, Func<Tween, bool> op)
        {
            int n = 0;
            foreach (var t in active.ToArray())
            {
                if (!t.active || targetOrId == null) continue;
                if (ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId)) { if (op(t)) n++; }
            }
            return n;
        }
    }

    /// <summary>The hidden driver: each frame moves all tweens on by Time.deltaTime.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime); }
    }
}
