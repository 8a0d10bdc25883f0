// Stand-in for NGUI's UISprite: a widget that holds the name of its sprite and its fill amount.
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName;

    float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
