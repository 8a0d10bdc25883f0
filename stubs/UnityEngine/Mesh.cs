// Stand-in for the engine's Mesh: holds vertex data (getters return copies); the blank placeholder is a unit cube.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        /// <summary>
        /// Setting vertices here also recalculates the bounds; Unity does that when triangles are
        /// set but not for vertices alone, where a RecalculateBounds call is needed.
        /// </summary>
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
        /// <summary>
        /// No index is checked against the vertex count here, unlike Unity, which logs an error and
        /// refuses triangles that reference vertices out of bounds.
        /// </summary>
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); RecalculateBounds(); } }
        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Merges the meshes into this one, each moved by its matrix.
        public void CombineMeshes(CombineInstance[] combine)
        {
            var v = new List<Vector3>(); var n = new List<Vector3>(); var t = new List<int>();
            var uv1 = new List<Vector2>(); var uv2l = new List<Vector2>(); var c = new List<Color>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int first = v.Count;
                foreach (Vector3 p in m.m_Vertices) v.Add(ci.transform.MultiplyPoint3x4(p));
                foreach (Vector3 q in m.m_Normals) n.Add(ci.transform.MultiplyVector(q).normalized);
                uv1.AddRange(m.m_Uv); uv2l.AddRange(m.m_Uv2); c.AddRange(m.m_Colors);
                foreach (int i in m.m_Triangles) t.Add(first + i);
            }
            m_Vertices = v.ToArray();
            m_Normals = n.Count == v.Count ? n.ToArray() : new Vector3[0];
            m_Uv = uv1.Count == v.Count ? uv1.ToArray() : new Vector2[0];
            m_Uv2 = uv2l.Count == v.Count ? uv2l.ToArray() : new Vector2[0];
            m_Colors = c.Count == v.Count ? c.ToArray() : new Color[0];
            m_Triangles = t.ToArray();
            RecalculateBounds();
        }

        // The unit cube (24 vertices, four a face) that stands in for missing mesh art.
        internal static Mesh CreateCube()
        {
            var m = new Mesh { name = "Cube" };
            var v = new List<Vector3>(); var n = new List<Vector3>(); var uv = new List<Vector2>(); var t = new List<int>();
            for (int axis = 0; axis < 3; axis++)
                for (int sign = -1; sign <= 1; sign += 2)
                {
                    Vector3 normal = Vector3.zero, a = Vector3.zero, b = Vector3.zero;
                    normal[axis] = sign; a[(axis + 1) % 3] = 1f; b[(axis + 2) % 3] = 1f;
                    if (sign < 0) { Vector3 s = a; a = b; b = s; }
                    int first = v.Count;
                    for (int k = 0; k < 4; k++)
                    {
                        float u = k == 1 || k == 2 ? 1f : 0f, w = k >= 2 ? 1f : 0f;
                        v.Add((normal + (u * 2f - 1f) * a + (w * 2f - 1f) * b) * 0.5f);
                        n.Add(normal);
                        uv.Add(new Vector2(u, w));
                    }
                    t.AddRange(new[] { first, first + 2, first + 1, first, first + 3, first + 2 });
                }
            m.m_Vertices = v.ToArray(); m.m_Normals = n.ToArray(); m.m_Uv = uv.ToArray(); m.m_Triangles = t.ToArray();
            m.RecalculateBounds();
            return m;
        }

        internal Mesh Copy()
        {
            var m = (Mesh)MemberwiseClone();
            m.name = name + " Instance";
            return m;
        }
    }
}
