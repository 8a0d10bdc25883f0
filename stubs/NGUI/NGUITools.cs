// Stand-in for NGUI's NGUITools: the helpers the app calls (activation, lookup, children, screen size); a sound is printed, not played.
using UnityEngine;

public static class NGUITools
{
    public static Vector2 screenSize { get { return new Vector2(Screen.width, Screen.height); } }

    public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

    public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

    public static void SetActiveSelf(GameObject go, bool state) { go.SetActive(state); }

    /// <summary>Activates or deactivates go; activating an object whose children are all inactive activates them too (as NGUI does).</summary>
    public static void SetActive(GameObject go, bool state)
    {
        if (go == null) return;
        if (state) Activate(go.transform);
        else go.SetActive(false);
    }

    static void Activate(Transform t)
    {
        t.gameObject.SetActive(true);
        for (int i = 0; i < t.childCount; i++)
            if (t.GetChild(i).gameObject.activeSelf) return;
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }

    /// <summary>A new object under parent (a copy of prefab when given) with the parent's layer.</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>Destroys obj; a GameObject is first taken out of its parent.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    /// <summary>Prints the sound NGUI would play (there is no audio output).</summary>
    public static AudioSource PlaySound(AudioClip clip, float volume)
    {
        if (clip != null && volume > 0.01f) Debug.Log("sound: " + clip.name);
        return null;
    }

    /// <summary>World-space middle points of the camera's left, top, right and bottom edges, halfway between its clip planes.</summary>
    public static Vector3[] GetSides(Camera cam)
    {
        float z = Mathf.Lerp(cam.nearClipPlane, cam.farClipPlane, 0.5f);
        return new[] { cam.ViewportToWorldPoint(new Vector3(0f, 0.5f, z)), cam.ViewportToWorldPoint(new Vector3(0.5f, 1f, z)),
                       cam.ViewportToWorldPoint(new Vector3(1f, 0.5f, z)), cam.ViewportToWorldPoint(new Vector3(0.5f, 0f, z)) };
    }
}
