// Stand-in for NGUI's UITable: lays its active children out in rows of 'columns' cells sized by their widgets.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    /// <summary>Cells per row; 0 puts every child in one row.</summary>
    public int columns = 0;
    public Vector2 padding = Vector2.zero;

    /// <summary>Places the children left to right, rows top to bottom, each cell as large as the largest child widget.</summary>
    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        float cw = 0f, ch = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform c = transform.GetChild(i);
            if (!c.gameObject.activeSelf) continue;
            children.Add(c);
            UIWidget w = c.GetComponent<UIWidget>();
            if (w != null) { cw = Mathf.Max(cw, w.width); ch = Mathf.Max(ch, w.height); }
        }
        cw += padding.x * 2f;
        ch += padding.y * 2f;
        for (int i = 0; i < children.Count; i++)
        {
            int col = columns > 0 ? i % columns : i, row = columns > 0 ? i / columns : 0;
            Vector3 p = children[i].localPosition;
            children[i].localPosition = new Vector3(col * cw, -row * ch, p.z);
        }
    }
}
