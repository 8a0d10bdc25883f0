// Stand-in for the engine's AnimationClip: a named animation asset.
namespace UnityEngine
{
    public class AnimationClip : Object { }
}
