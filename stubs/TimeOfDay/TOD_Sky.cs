// Stand-in for Time of Day's TOD_Sky: the sky component; holds its date/time cycle, draws nothing.
using UnityEngine;

public class TOD_Sky : MonoBehaviour
{
    public TOD_CycleParameters Cycle = new TOD_CycleParameters();
}
