// Stand-in for the engine's SendMessageOptions: whether a message without receiver is an error.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
