// Stand-in for the engine's ScriptableObject: a data asset (loaded from XML by Resources and AssetBundle).
namespace UnityEngine
{
    public class ScriptableObject : Object { }
}
