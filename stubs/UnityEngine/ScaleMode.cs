// Stand-in for the engine's ScaleMode (how GUI.DrawTexture fits an image).
namespace UnityEngine
{
    public enum ScaleMode { ScaleToFit = 2 }
}
