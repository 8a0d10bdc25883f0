// Stand-in for the engine's RenderTexture (what OnRenderImage receives; nothing is rendered).
namespace UnityEngine
{
    public class RenderTexture : Texture { }
}
