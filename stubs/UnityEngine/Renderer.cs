// Stand-in for the engine's Renderer: its materials and flags; bounds are those of the blank unit-cube mesh under its transform.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = { new Material(Shader.Find("Diffuse")) };
        bool m_Instanced;

        public bool enabled { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public bool receiveShadows { get; set; } = true;
        // Nothing is drawn; a renderer counts as visible while it is enabled on an active object.
        public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }

        // As the engine: the first read of material(s) gives this renderer its own copies.
        public Material material
        {
            get { Instance(); return sharedMaterial; }
            set { sharedMaterial = value; }
        }
        public Material[] materials { get { Instance(); return (Material[])m_Materials.Clone(); } }
        void Instance()
        {
            if (m_Instanced) return;
            m_Instanced = true;
            for (int i = 0; i < m_Materials.Length; i++)
                if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }

        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                var ext = new Vector3(
                    (Mathf.Abs(m.m00) + Mathf.Abs(m.m01) + Mathf.Abs(m.m02)) * 0.5f,
                    (Mathf.Abs(m.m10) + Mathf.Abs(m.m11) + Mathf.Abs(m.m12)) * 0.5f,
                    (Mathf.Abs(m.m20) + Mathf.Abs(m.m21) + Mathf.Abs(m.m22)) * 0.5f);
                return new Bounds(m.MultiplyPoint3x4(Vector3.zero), ext * 2f);
            }
        }
    }
}
