// Stand-in for the engine's MeshCollider: hit by rays as the box of its mesh's bounds (the unit cube for a blank mesh).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        internal override Bounds LocalBox
        {
            get
            {
                MeshFilter f = gameObject.GetComponent<MeshFilter>();
                Mesh m = f != null ? f.sharedMesh : null;
                return m != null && m.vertexCount > 0 ? m.bounds : base.LocalBox;
            }
        }
    }
}
