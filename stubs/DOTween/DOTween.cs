// Stand-in for DOTween's DOTween.To and DOVirtual.DelayedCall (not DOTween's code; DelayedCall defaults to scaled time, see Tween.cs).
using DG.Tweening.Core;

namespace DG.Tweening
{
    public class DOTween
    {
        /// <summary>
        /// Tweens a float from the getter's value when the tween starts (its first update) to endValue.
        /// </summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new ValueTweener { duration = duration };
            float from = 0f;
            tween.begin = () => from = getter();
            tween.apply = t => setter(t >= 1f ? endValue : from + (endValue - from) * t);
            return TweenRunner.Add(tween);
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// Calls back once after delay seconds: scaled time unless ignoreTimeScale (deviation: DOTween's default is true).
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = false)
        {
            var tween = new DelayedCallTween { duration = delay, unscaled = ignoreTimeScale, delayedCallback = callback };
            return TweenRunner.Add(tween);
        }
    }
}
