// Stands in for the DOTween plug-in (DG.Tweening): DOScale, DOLocalMoveY, DOKill, OnComplete, DOTween.Clear.
// Tweens advance in PlayerLoop.Step with DOTween's default OutQuad ease; a killed tween never completes.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        internal Transform target;
        internal float duration, elapsed;
        internal Func<float> getStart;
        internal Action<float, float> apply; // (start, eased progress)
        internal float start;
        internal bool started, killed;
        internal TweenCallback onComplete;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        public static int Clear(bool destroy = false)
        {
            foreach (Tween t in tweens) t.killed = true;
            tweens.Clear();
            return 0;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed) continue;
                if (t.target == null) { t.killed = true; continue; }
                if (!t.started) { t.started = true; t.start = t.getStart(); }
                t.elapsed += deltaTime;
                float x = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                t.apply(t.start, 1 - (1 - x) * (1 - x));
                if (x >= 1)
                {
                    t.killed = true;
                    if (t.onComplete != null) PlayerLoop.Run(() => t.onComplete());
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static Tweener Add(Transform target, float duration, Func<float> getStart, Action<float, float> apply)
        {
            var t = new Tweener { target = target, duration = duration, getStart = getStart, apply = apply };
            tweens.Add(t);
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// All three axes start from localScale.x here, whereas DOTween tweens each axis from its
        /// own current value.
        /// </summary>
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(target, duration, () => target.localScale.x, (s, e) =>
            {
                float v = s + (endValue - s) * e;
                target.localScale = new Vector3(v, v, v);
            });

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            DOTween.Add(target, duration, () => target.localPosition.y, (s, e) =>
            {
                Vector3 p = target.localPosition;
                target.localPosition = new Vector3(p.x, s + (endValue - s) * e, p.z);
            });

        /// <summary>
        /// complete is ignored and 0 is returned, unlike DOTween, which can complete the tweens
        /// before killing them and returns how many it killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            foreach (Tween t in DOTween.tweens) if (t.target == target.transform) t.killed = true;
            return 0;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }
}
