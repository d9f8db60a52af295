// Stands in for More Effective Coroutines (MEC): IEnumerator<float> coroutines with tags, run on the host's frame loop.
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace MEC
{
    /// <summary>
    /// Has no members here, so every handle is the same empty value; in MEC a handle identifies its
    /// coroutine, for instance so it can be killed.
    /// </summary>
    public struct CoroutineHandle
    {
    }

    public static class Timing
    {
        private class Routine
        {
            public IEnumerator<float> body;
            public string tag;
            public float resumeAt = float.NegativeInfinity;
            public bool done;
        }

        private static readonly List<Routine> routines = new List<Routine>();

        public static Thread MainThread { get; private set; } = Thread.CurrentThread;
        public static float LocalTime { get; private set; }

        static Timing()
        {
            Host.Tick += Tick;
        }

        private static void Tick()
        {
            MainThread = Thread.CurrentThread;
            LocalTime = Time.time;
            foreach (var routine in routines.ToArray())
            {
                if (routine.done || LocalTime + 1e-4f < routine.resumeAt)
                    continue;
                try
                {
                    if (routine.body.MoveNext())
                        routine.resumeAt = routine.body.Current;
                    else
                        routine.done = true;
                }
                catch (Exception e)
                {
                    routine.done = true;
                    Debug.LogException(e);
                }
            }
            routines.RemoveAll(r => r.done);
        }

        public static CoroutineHandle RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine != null)
                routines.Add(new Routine { body = coroutine, tag = tag });
            return new CoroutineHandle();
        }

        public static int KillCoroutines()
        {
            return Kill(r => true);
        }

        public static int KillCoroutines(string tag)
        {
            return Kill(r => r.tag == tag);
        }

        private static int Kill(Predicate<Routine> match)
        {
            int count = 0;
            foreach (var routine in routines)
            {
                if (!routine.done && match(routine))
                {
                    routine.done = true;
                    count++;
                }
            }
            routines.RemoveAll(r => r.done);
            return count;
        }

        public static float WaitForSeconds(float waitTime)
        {
            return LocalTime + waitTime;
        }
    }
}
