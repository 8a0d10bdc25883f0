// Stand-in for NGUI's UIPopupList: a list of items and the chosen one; choosing another runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    /// <summary>The list whose delegates are running.</summary>
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public Color textColor = Color.white;
    public Color backgroundColor = Color.white;
    public Color highlightColor = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);

    string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem == null || current == this) return;
            UIPopupList old = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = old; }
        }
    }

    public void AddItem(string text) { items.Add(text); }

    public void Clear() { items.Clear(); }
}
