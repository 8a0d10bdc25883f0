// Stand-in for Time of Day's TOD_Camera: the camera component that follows the sky; only enabled/disabled.
using UnityEngine;

public class TOD_Camera : MonoBehaviour
{
}
