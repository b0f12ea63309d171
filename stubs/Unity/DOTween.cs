// Stand-in for the DOTween tweening library (DG.Tweening): fades, eases, delays, completion
// callbacks and delayed calls, advanced by the player loop in scaled time. A plain stand-in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only CanvasGroup alpha fades and plain waits exist here, each stepped by the delta the
    /// player loop passes in, and Init ignores every option it is given.
    /// </summary>
    public enum LogBehaviour
    {
        Default,
        ErrorsOnly
    }

    public enum Ease
    {
        Linear,
        OutExpo
    }

    public delegate void TweenCallback();

    public interface IDOTweenInit
    {
    }

    public class Tween
    {
        internal float Delay;
        internal float Duration;
        internal float Elapsed;
        /// <summary>
        /// New tweens default to Linear here, whereas DOTween defaults to OutQuad.
        /// </summary>
        internal Ease Ease = Ease.Linear;
        internal TweenCallback Completed;
        internal bool Started;

        internal virtual void Begin()
        {
        }

        internal virtual void Apply(float eased)
        {
        }

        /// <summary>
        /// Returns true once the tween has completed.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            Elapsed += deltaTime;
            if (Elapsed < Delay)
            {
                return false;
            }
            if (!Started)
            {
                Started = true;
                Begin();
            }
            float t = Duration <= 0f ? 1f : Math.Min(1f, (Elapsed - Delay) / Duration);
            Apply(Ease == Ease.OutExpo ? (t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t)) : t);
            if (t < 1f)
            {
                return false;
            }
            Completed?.Invoke();
            return true;
        }
    }

    public class Tweener : Tween
    {
        private readonly Func<float> _getter;
        private readonly Action<float> _setter;
        private readonly float _endValue;
        private float _startValue;

        internal Tweener(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            Duration = duration;
        }

        internal override void Begin()
        {
            _startValue = _getter();
        }

        internal override void Apply(float eased)
        {
            _setter(_startValue + (_endValue - _startValue) * eased);
        }
    }

    public static class DOTween
    {
        private class Settings : IDOTweenInit
        {
        }

        private static readonly List<Tween> _tweens = new List<Tween>();

        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            return new Settings();
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            _tweens.Add(tween);
            return tween;
        }

        internal static void Step(float deltaTime)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (tween.Step(deltaTime))
                {
                    _tweens.Remove(tween);
                }
            }
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Steps with the same delta as every other tween, whereas DOTween's DelayedCall ignores
        /// the time scale unless told otherwise.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback)
        {
            return DOTween.Add(new Tween { Delay = delay, Completed = callback });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.Ease = ease;
            return tween;
        }

        public static T SetDelay<T>(this T tween, float delay) where T : Tween
        {
            tween.Delay = delay;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.Completed = action;
            return tween;
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new Tweener(() => target.alpha, value => target.alpha = value, endValue, duration));
        }
    }
}
