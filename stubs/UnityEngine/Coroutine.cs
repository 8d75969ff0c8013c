// Stand-in for Unity's coroutines: Coroutine, YieldInstruction, WaitForEndOfFrame, WaitForFixedUpdate, AsyncOperation (not Unity's code).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }

    internal enum Phase
    {
        Update,
        Fixed,
        EndOfFrame
    }

    // Runs to its first yield at once; resumes in the phase its yield asks for; ends with its object.
    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private bool done;
        private Phase phase;
        private int frame;
        private object waitOn;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null || !Object.Alive(owner))
            {
                return null;
            }
            if (!owner.owner.Live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine);
            running.Add(c);
            c.Step();
            return c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.ToArray())
            {
                if (c.owner == (object)owner && which(c))
                {
                    c.End();
                }
            }
        }

        internal static void StopEverything()
        {
            foreach (var c in running.ToArray())
            {
                c.done = true;
            }
            running.Clear();
        }

        private void End()
        {
            done = true;
            running.Remove(this);
        }

        private void Step()
        {
            if (done)
            {
                return;
            }
            if (!Object.Alive(owner) || !owner.owner.Live)
            {
                End();
                return;
            }
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Engine.Report(e, owner.GetType().Name + " coroutine");
                more = false;
            }
            if (!more)
            {
                End();
                return;
            }
            if (done)
            {
                return;
            }
            object y = routine.Current;
            waitOn = null;
            frame = Time.frameCount;
            if (y is WaitForFixedUpdate)
            {
                phase = Phase.Fixed;
            }
            else if (y is WaitForEndOfFrame)
            {
                phase = Phase.EndOfFrame;
            }
            else
            {
                phase = Phase.Update;
                if (y is IEnumerator nested)
                {
                    y = Start(owner, nested);
                }
                if (y is Coroutine || y is AsyncOperation)
                {
                    waitOn = y;
                }
            }
        }

        private bool Ready(Phase p)
        {
            if (done || phase != p)
            {
                return false;
            }
            if (p != Phase.Update)
            {
                return true;
            }
            if (waitOn is Coroutine other)
            {
                return other.done;
            }
            if (waitOn is AsyncOperation op)
            {
                return op.isDone;
            }
            return frame < Time.frameCount;
        }

        // Resumes the coroutines that were waiting for this phase before it began.
        internal static void Resume(Phase p)
        {
            var ready = new List<Coroutine>();
            foreach (var c in running)
            {
                if (c.Ready(p))
                {
                    ready.Add(c);
                }
            }
            foreach (var c in ready)
            {
                c.Step();
            }
        }
    }
}
