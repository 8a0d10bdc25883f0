// Stand-in for Time of Day's TOD_CycleParameters: the date, hour and place the sky is set to.
using System;

[Serializable]
public class TOD_CycleParameters
{
    public float Hour = 12f;
    public int Day = 1;
    public int Month = 1;
    public int Year = 2000;
    public float Latitude;
    public float Longitude;
    public float UTC;
}
