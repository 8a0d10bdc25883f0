// Stand-in for the engine's Component: the part of a GameObject; lookups go through its GameObject.
namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
        public Component GetComponent(System.Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponentsInChildren<T>() where T : class { return gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInParent<T>() where T : class { return gameObject.GetComponentsInParent<T>(); }

        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

        // Unity 4 shortcuts.
        public Renderer renderer { get { return gameObject.renderer; } }
        public Camera camera { get { return gameObject.camera; } }
        public Light light { get { return gameObject.light; } }
        public AudioSource audio { get { return gameObject.audio; } }
    }
}
