// Stand-in for DOTween (DG.Tweening), which no registry serves: the scale tween that the game's
// scripts call, written from those callers and run by the engine stand-in's player loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease has many more members; here any ease but OutQuad runs as OutBounce.
    /// </summary>
    public enum Ease { OutQuad, OutBounce }

    public class Tweener
    {
        readonly Transform target;
        readonly Vector3 end;
        readonly float duration;
        Vector3 start;
        float delay, elapsed;
        bool begun;
        Ease ease;
        Action complete;

        internal Tweener(Transform target, Vector3 end, float duration)
        {
            this.target = target;
            this.end = end;
            this.duration = duration;
            // Steps once per Engine.Frame by the fixed Time.deltaTime, not in DOTween's own update
            // component.
            Engine.Tweens.Add(Step);
        }

        public Tweener SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            complete = action;
            return this;
        }

        /// <summary>One frame of the tween; true once it has ended, or when its target is gone.</summary>
        bool Step()
        {
            if (!target)
                return true;
            elapsed += Time.deltaTime;
            if (elapsed < delay)
                return false;
            if (!begun)
                start = target.localScale;
            begun = true;
            var t = duration > 0 ? (elapsed - delay) / duration : 1;
            target.localScale = t < 1 ? start + (end - start) * Eased(t) : end;
            if (t < 1)
                return false;
            complete?.Invoke();
            return true;
        }

        float Eased(float t)
        {
            if (ease == Ease.OutQuad)
                return t * (2 - t);
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d)
                return n * t * t;
            if (t < 2 / d)
                return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d)
                return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new Tweener(target, endValue, duration);
    }
}
