// Stand-in for the engine's AudioListener component.
namespace UnityEngine
{
    public class AudioListener : Behaviour { }
}
