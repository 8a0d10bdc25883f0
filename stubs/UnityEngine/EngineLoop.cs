// Stand-in-only: the engine's player loop, driven by the host one frame at a time (scenes, messages, destroys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// Frame order: level load, async work, Start, FixedUpdate, Update, Invoke, coroutines, LateUpdate,
    /// WaitForEndOfFrame, deferred Destroy. The first Frame() loads scene 0 if it is registered and no level
    /// was loaded or requested.
    public static class EngineLoop
    {
        /// <summary>
        /// Each Frame() advances time by this fixed step (1/30 s by default), unlike the engine,
        /// where the time between frames follows the real clock.
        /// </summary>
        public static float deltaTime = 1f / 30f;
        /// Set once Quit() ran (also through Application.Quit); the host stops then.
        public static bool quitting { get; private set; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        /// Work that advances once a frame (downloads, async loads); returns false when finished.
        internal static readonly List<Func<bool>> tickers = new List<Func<bool>>();
        static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly List<(int level, bool additive, Action done)> pendingLoads = new List<(int, bool, Action)>();
        internal static string resourcesPath;

        public static void Setup(string resourcesPath, string dataPath, string streamingAssetsPath, string persistentDataPath)
        {
            EngineLoop.resourcesPath = resourcesPath;
            Application.dataPath = dataPath;
            Application.streamingAssetsPath = streamingAssetsPath;
            Application.persistentDataPath = persistentDataPath;
            PlayerPrefs.Forget();
        }

        public static void RegisterScene(int index, string name, Action build) { scenes[index] = (name, build); }

        public static void Frames(int n) { for (int i = 0; i < n && !quitting; i++) Frame(); }

        public static void Frame()
        {
            Time.Advance(deltaTime);
            if (Application.loadedLevel < 0 && pendingLoads.Count == 0 && scenes.ContainsKey(0)) RequestLoad(0, false, null);
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(load.level, load.additive);
                load.done?.Invoke();
            }
            foreach (Func<bool> tick in tickers.ToArray())
                if (!tick()) tickers.Remove(tick);

            MonoBehaviour[] bs = behaviours.ToArray();
            foreach (MonoBehaviour b in bs)
                if (b.live && !b.started) { b.started = true; Messages.Send(b, "Start", null); }
            if (Input.GetMouseButtonDown(0)) MouseDown();
            // FixedUpdate runs exactly once per frame here, just before Update, unlike the engine,
            // which runs it on its own fixed time step, zero or more times in a frame.
            Phase(bs, "FixedUpdate");
            Phase(bs, "Update");
            foreach (var inv in invokes.ToArray())
            {
                if (inv.due > Time.time || !invokes.Remove(inv)) continue;
                if (inv.owner) Messages.Call(inv.owner, inv.method, null);
            }
            foreach (Coroutine c in coroutines.ToArray()) if (c.Ready) c.Step();
            Phase(bs, "LateUpdate");
            foreach (Coroutine c in coroutines.ToArray()) if (c.AtEndOfFrame && c.owner) c.Step();
            foreach (var d in destroyQueue.ToArray())
                if (d.due <= Time.time && destroyQueue.Remove(d)) DestroyNow(d.obj);

            Input.EndFrame();
            behaviours.RemoveAll(b => b.destroyed);
            coroutines.RemoveAll(c => c.done);
        }

        /// The engine's OnMouseDown: the collider under the pointer as a scene camera sees it (the last camera
        /// first; NGUI cameras are left to NGUI) gets the message.
        static void MouseDown()
        {
            Camera[] cameras = Camera.allCameras;
            for (int i = cameras.Length - 1; i >= 0; i--)
            {
                if (Array.Exists(cameras[i].gameObject.GetComponents<Component>(), c => c.GetType().Name == "UICamera")) continue;
                Ray ray = cameras[i].ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out RaycastHit hit, cameras[i].farClipPlane, cameras[i].cullingMask))
                {
                    hit.collider.gameObject.SendMessage("OnMouseDown", null, SendMessageOptions.DontRequireReceiver);
                    return;
                }
            }
        }

        static void Phase(MonoBehaviour[] bs, string message)
        {
            foreach (MonoBehaviour b in bs)
                if (b.live && b.started && Messages.Has(b, message)) Messages.Send(b, message, null);
        }

        /// Sends OnApplicationQuit to every script (once).
        public static void Quit()
        {
            if (quitting) return;
            quitting = true;
            SendToAll("OnApplicationQuit", null);
        }

        /// Sends OnApplicationFocus(focus) to every script, as when the app window gains or loses focus.
        public static void Focus(bool focus) { SendToAll("OnApplicationFocus", focus); }

        /// Destroys everything and forgets scenes, time, input, preferences and the loaded level.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); tickers.Clear();
            invokes.Clear(); destroyQueue.Clear(); scenes.Clear(); pendingLoads.Clear();
            quitting = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
            Application.ResetLevel();
        }

        static void SendToAll(string message, object arg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.live) Messages.Send(b, message, arg);
        }

        // ---- scenes

        internal static int SceneIndex(string name)
        {
            foreach (var s in scenes) if (s.Value.name == name) return s.Key;
            return -1;
        }
        internal static bool HasScene(int index) { return scenes.ContainsKey(index); }

        /// The load happens at the start of the next frame.
        internal static bool RequestLoad(int index, bool additive, Action done)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Level '" + index + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return false;
            }
            pendingLoads.Add((index, additive, done));
            return true;
        }

        static void LoadNow(int index, bool additive)
        {
            bool first = Application.loadedLevel < 0;
            if (!additive)
                foreach (GameObject go in objects.ToArray())
                    if (go && go.transform.parent == null && !go.keepOnLoad && !go.prefab) DestroyNow(go);
            Application.SetLevel(index, scenes[index].name);
            Console.WriteLine("Level " + index + " \"" + scenes[index].name + "\"" + (additive ? " (additive)" : "") + " loaded");
            try { scenes[index].build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            if (!first) SendToAll("OnLevelWasLoaded", index);
        }

        // ---- objects

        /// Re-evaluates Awake/OnEnable/OnDisable for every script under go after an active-state change.
        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb) mb.Refresh();
            foreach (Transform t in go.transform.children.ToArray())
                if (t) RefreshTree(t.gameObject);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName = null)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner && (methodName == null || c.methodName == methodName)) c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay) { invokes.Add((owner, method, Time.time + delay)); }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }

        internal static void QueueDestroy(Object obj, float due) { destroyQueue.Add((obj, due)); }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go) DestroyTree(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) Dispose(mb);
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject root)
        {
            var tree = new List<GameObject>();
            Collect(root, tree);
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live) { mb.live = false; Messages.Send(mb, "OnDisable", null); }
            foreach (GameObject go in tree)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Dispose(mb);
            root.transform.Detach();
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            objects.RemoveAll(o => o.destroyed);
        }

        static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform t in go.transform.children) Collect(t.gameObject, into);
        }

        /// OnDisable/OnDestroy of one script going away; its coroutines and invokes end.
        static void Dispose(MonoBehaviour mb)
        {
            if (mb.live) { mb.live = false; Messages.Send(mb, "OnDisable", null); }
            if (mb.awake) Messages.Send(mb, "OnDestroy", null);
            StopCoroutines(mb);
            CancelInvoke(mb, null);
        }
    }
}
