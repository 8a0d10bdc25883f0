// Stand-in for the engine's legacy ParticleRenderer.
namespace UnityEngine
{
    public class ParticleRenderer : Renderer { }
}
