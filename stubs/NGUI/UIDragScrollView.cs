// Stand-in for NGUI's UIDragScrollView: marks a collider that drags a scroll view (looked up by type only).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
