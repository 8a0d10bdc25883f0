// Stand-in for NGUI's UIDrawCall: its clipping modes and material (the stand-in never makes one).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping { None, TextureMask, SoftClip, ConstrainButDontClip }

    public Material dynamicMaterial;
}
