// Stand-in for DOTween, the tweening plug-in: a small working replacement with only the members the
// scripts and the host call. Each tween runs frame by frame from the target's value at its start to
// the end value, shaped by its ease, then calls OnComplete once.
using System;
using System.Collections.Generic;
using DG.Tweening.Core.Easing;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        InOutQuad,
        OutBack,
        InElastic
    }

    public delegate void TweenCallback();

    public class Tween
    {
        internal readonly Component Target;
        private readonly float _duration;
        private readonly Func<Action<float>> _start;
        private Action<float> _apply;
        private float _elapsed;
        private Ease _ease = Ease.OutQuad;
        private TweenCallback _onComplete;

        internal Tween(Component target, float duration, Func<Action<float>> start)
        {
            Target = target;
            _duration = duration;
            _start = start;
        }

        public Tween SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        /// <summary>
        /// Returns true once the tween has reached its end value.
        /// </summary>
        internal bool Update(float deltaTime)
        {
            _apply ??= _start();
            _elapsed += deltaTime;
            var done = _elapsed >= _duration;
            _apply(done ? 1f : EaseManager.Evaluate(_ease, _elapsed, _duration));
            if (done) _onComplete?.Invoke();
            return done;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        /// <summary>
        /// Runs every tween by one frame; the host calls it after each frame.
        /// </summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var tween in _tweens.ToArray())
            {
                // A tween killed by an earlier one's callback, or on a destroyed object, stops.
                if (!_tweens.Contains(tween) || tween.Target.gameObject.Destroyed || tween.Update(deltaTime))
                    _tweens.Remove(tween);
            }
        }

        internal static Tween Add(Component target, float duration, Func<Action<float>> start)
        {
            var tween = new Tween(target, duration, start);
            _tweens.Add(tween);
            return tween;
        }

        internal static void Kill(Component target) => _tweens.RemoveAll(x => x.Target == target);
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Add(target, duration, () =>
            {
                var from = target.position;
                return t => target.position = from + (endValue - from) * t;
            });

        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            DOTween.Add(target, duration, () =>
            {
                var from = target.localScale;
                return t => target.localScale = from + (new Vector3(endValue, endValue, endValue) - from) * t;
            });

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.Add(target, duration, () =>
            {
                var from = target.color;
                return t => target.color = Color.LerpUnclamped(from, endValue, t);
            });

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.Add(target, duration, () =>
            {
                var from = target.color;
                var to = new Color(from.r, from.g, from.b, endValue);
                return t => target.color = Color.LerpUnclamped(from, to, t);
            });

        /// <summary>
        /// Stops the target's tweens where they are, without completing them.
        /// </summary>
        public static void DOKill(this Component target) => DOTween.Kill(target);
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        /// <summary>
        /// The share of the way from start to end at time of duration; elastic and back eases
        /// leave the 0..1 range on the way.
        /// </summary>
        public static float Evaluate(Ease ease, float time, float duration)
        {
            var t = time / duration;
            switch (ease)
            {
                case Ease.InOutQuad:
                    return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.OutBack:
                    const float overshoot = 1.70158f;
                    return (t - 1f) * (t - 1f) * ((overshoot + 1f) * (t - 1f) + overshoot) + 1f;
                case Ease.InElastic:
                    if (t <= 0f) return 0f;
                    const float period = 0.3f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - period / 4) * 2 * Math.PI / period));
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
