/*
 * Static holder for the label prefab that WbFishName clones; it is set in Awake and is null before
 * then.
 */
using UnityEngine;

public class WbFishNameTextMesh : MonoBehaviour
{
    public GameObject fishNameObject;

    private static WbFishNameTextMesh instance = null;

    public void Awake()
    {
        instance = this;
    }

    public static WbFishNameTextMesh getInstance()
    {
        return instance;
    }
}
