// Stand-in for the engine's MeshFilter: holds a mesh (the blank unit cube until one is set); `mesh` gives its own copy, as the engine.
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Shared;
        bool m_Assigned, m_Instanced;

        public Mesh sharedMesh
        {
            get { if (!m_Assigned) { m_Shared = Mesh.CreateCube(); m_Assigned = true; } return m_Shared; }
            set { m_Shared = value; m_Assigned = true; m_Instanced = false; }
        }
        public Mesh mesh
        {
            get
            {
                Mesh shared = sharedMesh;
                if (!m_Instanced && shared != null) { m_Shared = shared.Copy(); m_Instanced = true; }
                return m_Shared;
            }
            set { m_Shared = value; m_Assigned = true; m_Instanced = true; }
        }
    }
}
