// Stands in for DOTween (DG.Tweening): the shortcut tweens the game uses, run on the host's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Unset, Linear, OutBounce }

    public abstract class Tween
    {
        private static readonly List<Tween> running = new List<Tween>();

        internal Component target;
        /// <summary>
        /// Linear is the default here, whereas DOTween's default ease is OutQuad. Eases other than
        /// OutBounce run linear in this stub.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;
        internal bool completed;
        private readonly float duration;
        private float elapsed;
        private bool started;
        private readonly Action begin;
        private readonly Action<float> apply;

        static Tween()
        {
            Host.Tick += () =>
            {
                foreach (var tween in running.ToArray())
                {
                    if (running.Contains(tween))
                        tween.Step(Time.deltaTime);
                }
            };
        }

        internal Tween(Component target, float duration, Action begin, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            if (duration <= 0)
                Step(0);
            else
                running.Add(this);
        }

        private void Step(float deltaTime)
        {
            if (target == null)
            {
                running.Remove(this);
                return;
            }
            elapsed += deltaTime;
            float k = elapsed + 1e-4f >= duration ? 1 : elapsed / duration;
            try
            {
                if (!started)
                {
                    started = true;
                    begin();
                }
                apply(Eased(k));
                if (k < 1)
                    return;
                running.Remove(this);
                completed = true;
                onComplete?.Invoke();
            }
            catch (Exception e)
            {
                running.Remove(this);
                Debug.LogException(e);
            }
        }

        private float Eased(float k)
        {
            if (ease != Ease.OutBounce || k >= 1)
                return k;
            const float n = 7.5625f, d = 2.75f;
            if (k < 1 / d)
                return n * k * k;
            if (k < 2 / d)
                return n * (k -= 1.5f / d) * k + 0.75f;
            if (k < 2.5f / d)
                return n * (k -= 2.25f / d) * k + 0.9375f;
            return n * (k -= 2.625f / d) * k + 0.984375f;
        }

        internal static int Kill(Component target)
        {
            return running.RemoveAll(t => ReferenceEquals(t.target, target));
        }

        internal static float Lerp(float a, float b, float k)
        {
            return a + (b - a) * k;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(Component target, float duration, Action begin, Action<float> apply)
            : base(target, duration, begin, apply)
        {
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            // A zero-length tween finishes inside its constructor, so an OnComplete set afterwards
            // runs at once here. DOTween would not call a callback set on an already completed
            // tween.
            if (t.completed)
                action?.Invoke();
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target)
        {
            return Tween.Kill(target);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.position, k => target.position = new Vector3(
                Tween.Lerp(from.x, endValue.x, k), Tween.Lerp(from.y, endValue.y, k), Tween.Lerp(from.z, endValue.z, k)));
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.localPosition.y, k =>
            {
                Vector3 p = target.localPosition;
                p.y = Tween.Lerp(from, endValue, k);
                target.localPosition = p;
            });
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration)
        {
            Vector3 from = default;
            return new Tweener(target, duration, () => from = target.localScale, k =>
            {
                // A single rise to the punch and back, with no vibrato or elasticity, unlike
                // DOTween's oscillating punch.
                float s = 1 - Math.Abs(2 * k - 1);
                target.localScale = new Vector3(from.x + punch.x * s, from.y + punch.y * s, from.z + punch.z * s);
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.alpha, k => target.alpha = Tween.Lerp(from, endValue, k));
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0;
            return new Tweener(target, duration, () => from = target.color.a, k =>
            {
                Color c = target.color;
                c.a = Tween.Lerp(from, endValue, k);
                target.color = c;
            });
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = default;
            return new Tweener(target, duration, () => from = target.sizeDelta, k => target.sizeDelta =
                new Vector2(Tween.Lerp(from.x, endValue.x, k), Tween.Lerp(from.y, endValue.y, k)));
        }
    }
}
