// Stand-in for the engine's Coroutine: a running IEnumerator and what it waits on (EngineLoop resumes it).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        internal string methodName;  // set when started by name
        object wait;                 // what the last yield returned
        int yieldFrame;              // frame of the last yield (a wait ends at a later frame)
        float resumeTime;
        List<Coroutine> waiters;     // coroutines waiting for this one to end

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal bool AtEndOfFrame { get { return !done && wait is WaitForEndOfFrame; } }

        /// Whether the coroutine may resume in the coroutine phase of this frame.
        internal bool Ready
        {
            get
            {
                if (done || Time.frameCount <= yieldFrame) return false;
                switch (wait)
                {
                    case WaitForSeconds _: return Time.time >= resumeTime;
                    case WaitForEndOfFrame _: return false;
                    case Coroutine c: return c.done;
                    case WWW w: return w.isDone;
                    case AsyncOperation op: return op.isDone;
                    default: return true;
                }
            }
        }

        internal void Step()
        {
            if (done) return;
            if (!owner) { done = true; return; }
            object y;
            try
            {
                if (!routine.MoveNext()) { Finish(); return; }
                y = routine.Current;
            }
            catch (Exception e) { Debug.LogException(e); Finish(); return; }
            yieldFrame = Time.frameCount;
            if (y is IEnumerator nested) y = owner.StartCoroutine(nested);
            wait = y;
            if (y is WaitForSeconds ws) resumeTime = Time.time + ws.seconds;
            else if (y is Coroutine c && !c.done) (c.waiters = c.waiters ?? new List<Coroutine>()).Add(this);
        }

        void Finish()
        {
            done = true;
            if (waiters == null) return;
            foreach (Coroutine w in waiters) if (w.wait == this) w.Step();
        }
    }
}
