// Stand-in for NGUI's SpringPanel: moves a panel to its target position at once instead of springing there.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        go.transform.localPosition = pos;
        SpringPanel sp = go.GetComponent<SpringPanel>();
        return sp != null ? sp : go.AddComponent<SpringPanel>();
    }
}
