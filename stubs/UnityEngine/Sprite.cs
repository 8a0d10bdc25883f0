// Stand-in for the engine's Sprite: a named image asset.
namespace UnityEngine
{
    public class Sprite : Object { }
}
