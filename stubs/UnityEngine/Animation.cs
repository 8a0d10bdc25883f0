// Stand-in for the engine's legacy Animation: its clip and the state for it (nothing is animated).
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        AnimationState m_State;

        public AnimationClip clip { get; set; }

        // The state of the animation's clip by its name; null for any other name, as the engine.
        public AnimationState this[string name]
        {
            get
            {
                if (clip == null || clip.name != name) return null;
                if (m_State == null || m_State.clip != clip) m_State = new AnimationState { clip = clip };
                return m_State;
            }
        }

        public void Rewind() { if (m_State != null) m_State.time = 0f; }
    }
}
