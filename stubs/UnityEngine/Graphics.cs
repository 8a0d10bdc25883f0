// Stand-in for the engine's Graphics: blits do nothing (no rendering).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
