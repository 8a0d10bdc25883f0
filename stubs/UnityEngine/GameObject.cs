// Stand-in for the engine's GameObject: name, tag, layer, active state, components, lookups and messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool prefab;       // a loaded asset, not in the scene (only on a root)
        internal bool keepOnLoad;   // DontDestroyOnLoad (only on a root)
        bool m_active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        internal GameObject(string name, bool prefab)
        {
            this.name = name;
            this.prefab = prefab;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            EngineLoop.objects.Add(this);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public bool activeSelf { get { return m_active; } }
        public bool activeInHierarchy
        {
            get
            {
                Transform p = transform.parent;
                return m_active && !destroyed && (p != null ? p.gameObject.activeInHierarchy : !prefab);
            }
        }
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            EngineLoop.RefreshTree(this);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
        public T[] GetComponents<T>() where T : class
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() where T : class
        {
            T[] all = GetComponentsInChildren<T>(false);
            return all.Length > 0 ? all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() where T : class { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            var list = new List<T>();
            CollectInChildren(transform, includeInactive, list);
            return list.ToArray();
        }
        static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list) where T : class
        {
            if (!includeInactive && !t.gameObject.activeSelf) return;
            foreach (Component c in t.gameObject.components)
                if (c is T x) list.Add(x);
            foreach (Transform child in t.children) CollectInChildren(child, includeInactive, list);
        }
        public T[] GetComponentsInParent<T>() where T : class
        {
            var list = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy)
                    foreach (Component c in t.gameObject.components)
                        if (c is T x) list.Add(x);
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        /// Awake and OnEnable run at once when the object is active (as in the engine).
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            return AddComponentOnly(type);
        }
        internal Component AddComponentOnly(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour mb)
            {
                EngineLoop.behaviours.Add(mb);
                mb.Refresh();
            }
            return c;
        }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            if (activeInHierarchy)   // inactive objects get no messages
                foreach (Component c in components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed)
                        received |= Messages.Send(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// By name among active objects; "a/b" is a path, a leading "/" means a root object.
        public static GameObject Find(string name)
        {
            bool rootOnly = name.StartsWith("/");
            if (rootOnly) name = name.Substring(1);
            int slash = name.IndexOf('/');
            string first = slash < 0 ? name : name.Substring(0, slash);
            foreach (GameObject go in EngineLoop.objects)
            {
                if (go.name != first || !go.activeInHierarchy || (rootOnly && go.transform.parent != null)) continue;
                if (slash < 0) return go;
                Transform t = go.transform.Find(name.Substring(slash + 1));
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined simply yields an empty array in this stub, unlike Unity,
            // which throws for an undefined tag.
            return EngineLoop.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
        }
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>();
            go.AddComponent<MeshRenderer>();
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        // Unity 4 shortcuts.
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
    }
}
