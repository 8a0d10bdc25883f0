// Stand-in for NGUI's UILabel: a widget that holds its text (nothing is printed on screen).
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    public Overflow overflowMethod = Overflow.ShrinkContent;

    string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
