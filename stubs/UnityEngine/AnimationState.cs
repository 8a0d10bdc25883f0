// Stand-in for the engine's AnimationState: the playback speed and time of one clip.
namespace UnityEngine
{
    public class AnimationState
    {
        internal AnimationClip clip;
        internal float time;
        public float speed { get; set; } = 1f;
    }
}
