// Stand-in for the engine's UnityEngine.Object (skeleton; the engine-core work fills it in).
namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;
        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && !this); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public static void Destroy(Object o) { }
        public static void Destroy(Object o, float t) { }
        public static void DestroyImmediate(Object o) { }
        public static void DontDestroyOnLoad(Object o) { }
        public static Object Instantiate(Object o) { return o; }
        public static Object Instantiate(Object o, Vector3 p, Quaternion r) { return o; }
        public static T Instantiate<T>(T o) where T : Object { return o; }
        public static Object FindObjectOfType(System.Type t) { return null; }
        public static Object[] FindObjectsOfType(System.Type t) { return (Object[])System.Array.CreateInstance(t, 0); }
        public static T FindObjectOfType<T>() where T : Object { return null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return new T[0]; }
        public override string ToString() { return name; }
    }
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(System.Type t) { return gameObject.GetComponent(t); }
    }
    public class Behaviour : Component { public bool enabled { get; set; } = true; }
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(System.Collections.IEnumerator e) { return null; }
        public Coroutine StartCoroutine(string m) { return null; }
    }
    public class Coroutine : YieldInstruction { }
    public class YieldInstruction { }
    public class ScriptableObject : Object { }
    public class Transform : Component, System.Collections.IEnumerable
    {
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; }
        public Quaternion localRotation { get; set; }
        public Vector3 localScale { get; set; }
        public Transform parent { get; set; }
        public int childCount { get { return 0; } }
        public Transform GetChild(int i) { return null; }
        public Transform Find(string n) { return null; }
        public System.Collections.IEnumerator GetEnumerator() { yield break; }
    }
    public sealed class GameObject : Object
    {
        public GameObject() { }
        public GameObject(string name) { this.name = name; }
        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public string tag { get; set; }
        public int layer { get; set; }
        public bool activeSelf { get; internal set; }
        public bool activeInHierarchy { get { return activeSelf; } }
        public void SetActive(bool v) { activeSelf = v; }
        public T GetComponent<T>() where T : class { return null; }
        public Component GetComponent(System.Type t) { return null; }
        public T AddComponent<T>() where T : Component { return null; }
        public Component AddComponent(System.Type t) { return null; }
        public static GameObject Find(string n) { return null; }
    }
}
