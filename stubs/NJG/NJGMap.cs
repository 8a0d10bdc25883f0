// Stand-in for NJG MiniMap's NJGMap (global namespace, as src names it): the minimap; holds its bounds and texture, renders nothing.
using UnityEngine;

public class NJGMap : MonoBehaviour
{
    private static NJGMap mInstance;

    /// <summary>The map in the scene (found once, as the library does), or null when there is none.</summary>
    public static NJGMap instance
    {
        get
        {
            if (mInstance == null)
                mInstance = (NJGMap)Object.FindObjectOfType(typeof(NJGMap));
            return mInstance;
        }
    }

    public Bounds bounds;
    public Vector3 customBounds;
    public Vector3 customBoundsCenter;
    public Texture2D userMapTexture;

    private Texture2D mapTexture;

    /// <summary>The stand-in renders no map, so there is nothing to recompute from the bounds.</summary>
    public void UpdateBounds()
    {
    }

    public void SetTexture(Texture2D texture)
    {
        mapTexture = texture;
    }
}
