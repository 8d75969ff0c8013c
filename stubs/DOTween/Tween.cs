// Stand-in for DOTween's Tween, Tweener and delegates (a small tween runner with real timing; not DOTween's code).
// Deviation: DOVirtual.DelayedCall(delay, callback) runs on SCALED time (the callers' comments assume so); DOTween's own
// default is ignoreTimeScale = true. Pass true (or SetUpdate(true)) for unscaled time.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A running tween: advances each frame (Host.FrameUpdate) on Time.deltaTime, or Time.unscaledDeltaTime after
    /// SetUpdate(true). Eases with OutQuad (DOTween's default ease); a delayed call has no ease.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal double elapsed;
        internal bool unscaled;
        internal bool paused;
        internal bool killed;
        internal bool started;
        internal bool hasTarget;
        internal UnityEngine.Object target;
        internal TweenCallback onComplete;
        internal TweenCallback delayedCallback;
        internal Action begin;
        internal Action<float> apply;

        internal Tween()
        {
        }

        internal bool TargetGone
        {
            get
            {
                return hasTarget && target == null;
            }
        }

        internal void Advance(float dt)
        {
            if (TargetGone)
            {
                killed = true;
                return;
            }
            if (!started)
            {
                started = true;
                if (begin != null)
                {
                    begin();
                }
            }
            elapsed += dt;
            if (elapsed >= duration - 1e-5)
            {
                Finish();
                return;
            }
            if (apply != null)
            {
                float t = (float)(elapsed / duration);
                apply(t * (2f - t));
            }
        }

        /// <summary>
        /// Jumps to the end and runs the callbacks once; the tween is dead before they run.
        /// </summary>
        internal void Finish()
        {
            if (killed)
            {
                return;
            }
            killed = true;
            if (TargetGone)
            {
                return;
            }
            if (!started)
            {
                started = true;
                if (begin != null)
                {
                    begin();
                }
            }
            if (apply != null)
            {
                apply(1f);
            }
            if (delayedCallback != null)
            {
                delayedCallback();
            }
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    internal sealed class ValueTweener : Tweener
    {
    }

    internal sealed class DelayedCallTween : Tween
    {
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}
