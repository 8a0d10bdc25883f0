// Stand-in for the engine's LineRenderer: holds its points, widths and colours (nothing is drawn).
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];   // as the engine: a new line has two points
        Color m_StartColor = Color.white, m_EndColor = Color.white;
        float m_StartWidth = 1f, m_EndWidth = 1f;

        public void SetVertexCount(int count) { System.Array.Resize(ref m_Positions, System.Math.Max(0, count)); }
        // The engine ignores (and logs) an index out of range.
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < m_Positions.Length) m_Positions[index] = position;
            else Debug.LogError("LineRenderer.SetPosition index out of bounds!");
        }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
    }
}
