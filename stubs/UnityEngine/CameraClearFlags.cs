// Stand-in for the engine's CameraClearFlags (the engine's values).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, Nothing = 4 }
}
