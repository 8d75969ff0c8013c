// Stand-in for DOTween's extension methods (Kill/Pause/Play, OnComplete/SetUpdate, transform shortcuts; not DOTween's code).
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>
        /// Stops the tween; with complete, it first jumps to its end and runs its callbacks.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed)
            {
                return;
            }
            if (complete)
            {
                t.Finish();
            }
            t.killed = true;
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.paused = true;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.paused = false;
            }
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            // A null tween throws here, unlike DOTween, which returns a null or inactive tween
            // unchanged.
            t.onComplete = action;
            return t;
        }

        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaled = isIndependentUpdate;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Kills the live tweens whose target is this component; returns how many.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int count = 0;
            foreach (Tween t in TweenRunner.Live)
            {
                if (!t.killed && t.hasTarget && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// The snapping argument is ignored here and in DOLocalMove and DOLocalMoveX, unlike
        /// DOTween, which snaps the tweened values to whole numbers when it is true.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Make(target, duration, () => from = target.position, t => target.position = Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 from = Vector3.zero;
            return Make(target, duration, () => from = target.localPosition, t => target.localPosition = Lerp(from, endValue, t));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            float from = 0f;
            return Make(target, duration, () => from = target.localPosition.x, t =>
            {
                Vector3 p = target.localPosition;
                p.x = t >= 1f ? endValue : from + (endValue - from) * t;
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Make(target, duration, () => from = target.localScale, t => target.localScale = Lerp(from, endValue, t));
        }

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Quaternion from = Quaternion.identity;
            return Make(target, duration, () => from = target.localRotation,
                t => target.localRotation = t >= 1f ? endValue : Quaternion.Slerp(from, endValue, t));
        }

        private static Tweener Make(Transform target, float duration, Action begin, Action<float> apply)
        {
            var tween = new ValueTweener { duration = duration, hasTarget = true, target = target, begin = begin, apply = apply };
            return TweenRunner.Add(tween);
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return t >= 1f ? b : new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
    }
}
