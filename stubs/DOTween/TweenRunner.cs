// Stand-in for DOTween's update loop (advances the live tweens in Host.FrameUpdate, clears on Host.Resetting; not DOTween's code).
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenRunner
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        static TweenRunner()
        {
            Host.FrameUpdate += Update;
            Host.Resetting += Clear;
        }

        internal static IEnumerable<Tween> Live
        {
            get
            {
                return tweens.ToArray();
            }
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        /// <summary>
        /// Tweens made during this update (e.g. in an OnComplete) first advance in the next frame.
        /// </summary>
        private static void Update()
        {
            Tween[] now = tweens.ToArray();
            float scaled = Time.deltaTime;
            float unscaled = Time.unscaledDeltaTime;
            foreach (Tween t in now)
            {
                if (t.killed || t.paused)
                {
                    continue;
                }
                try
                {
                    t.Advance(t.unscaled ? unscaled : scaled);
                }
                catch
                {
                    // A tween whose setter or callback throws is dropped, then the error goes on to the host.
                    t.killed = true;
                    tweens.RemoveAll(x => x.killed);
                    throw;
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        private static void Clear()
        {
            foreach (Tween t in tweens)
            {
                t.killed = true;
            }
            tweens.Clear();
        }
    }
}
