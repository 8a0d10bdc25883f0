/// <summary>
/// Where the diver is relative to the surface; AboveSeaLevel is the start state.
/// </summary>
public enum WbDivingState
{
	AboveSeaLevel,
	DiveDown,
	BeneathSeaLevel,
	DiveUp
}
