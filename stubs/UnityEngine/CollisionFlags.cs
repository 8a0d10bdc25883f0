// Stand-in for the engine's CollisionFlags: what a CharacterController.Move touched (nothing, here).
namespace UnityEngine
{
    public enum CollisionFlags { None = 0 }
}
