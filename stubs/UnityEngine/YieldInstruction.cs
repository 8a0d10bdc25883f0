// Stand-in for the engine's YieldInstruction: base of what a coroutine may wait on.
namespace UnityEngine
{
    public class YieldInstruction { }
}
