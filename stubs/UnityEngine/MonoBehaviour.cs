// Stand-in for the engine's MonoBehaviour: script messages (see EngineLoop), coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awake, started, live;   // Awake done, Start done, OnEnable in force

        /// Brings Awake/OnEnable/OnDisable up to date with the active and enabled state.
        internal void Refresh()
        {
            if (destroyed) return;
            bool active = gameObject.activeInHierarchy;
            if (active && !awake)
            {
                awake = true;
                Messages.Send(this, "Awake", null);
                if (destroyed) return;
            }
            bool want = active && enabled && awake;
            if (!active) EngineLoop.StopCoroutines(this);
            if (want == live) return;
            live = want;
            Messages.Send(this, want ? "OnEnable" : "OnDisable", null);
        }

        /// Runs the routine up to its first yield at once; it then resumes in the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            EngineLoop.coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            Coroutine c = StartCoroutine(Messages.Call(this, methodName, null) as IEnumerator);
            if (c != null) c.methodName = methodName;
            return c;
        }
        /// Stops the coroutines of this script that were started by this method name.
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, methodName); }

        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }
        public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
    }
}
