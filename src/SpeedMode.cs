/// <summary>
/// Dive speed: free exploration, or real time with the dive timer running.
/// </summary>
public enum SpeedMode
{
	Exploration,
	Realtime
}
