// Stand-in for the DOTween package (DG.Tweening): the shortcuts the game calls, as real tweens advanced by the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutQuad, OutCubic, InOutCubic }

    /// <summary>A tween: takes its start value on its first step, then moves the value to the end over its duration in game time.</summary>
    public class Tweener
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static Tweener() { Engine.Tweens += Step; }
        readonly Object target; readonly float duration; readonly Func<Action<float>> begin;
        Action<float> set; float elapsed; Ease ease = Ease.OutQuad;

        internal Tweener(Object target, float duration, Func<Action<float>> begin) { this.target = target; this.duration = duration; this.begin = begin; running.Add(this); }
        public Tweener SetEase(Ease e) { ease = e; return this; }

        static void Step()
        {
            foreach (var t in running.ToArray())
            {
                var done = !t.target;
                if (!done)
                    try
                    {
                        t.set ??= t.begin();
                        t.elapsed += Time.deltaTime;
                        done = t.elapsed >= t.duration - 1e-5f;
                        t.set(Eval(t.ease, done ? 1 : t.elapsed / t.duration));
                    }
                    catch (Exception e) { Debug.LogException(e); done = true; }
                if (done) running.Remove(t);
            }
        }
        static float Eval(Ease e, float t)
        {
            switch (e)
            {
                case Ease.Linear: return t;
                case Ease.OutCubic: return 1 - (1 - t) * (1 - t) * (1 - t);
                case Ease.InOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) * (2 - 2 * t) / 2;
                default: return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup g, float to, float duration) =>
            new Tweener(g, duration, () => { var a = g.alpha; return e => g.alpha = a + (to - a) * e; });
        public static Tweener DOFade(this Image i, float to, float duration) =>
            new Tweener(i, duration, () => { var a = i.color.a; return e => { var c = i.color; c.a = a + (to - a) * e; i.color = c; }; });
        public static Tweener DOSizeDelta(this RectTransform r, Vector2 to, float duration) =>
            new Tweener(r, duration, () => { var a = r.sizeDelta; return e => r.sizeDelta = a + (to - a) * e; });
        public static Tweener DOValue(this Slider s, float to, float duration) =>
            new Tweener(s, duration, () => { var a = s.value; return e => s.value = a + (to - a) * e; });
    }
}
