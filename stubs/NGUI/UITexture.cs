// Stand-in for NGUI's UITexture: a widget that holds its texture.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
