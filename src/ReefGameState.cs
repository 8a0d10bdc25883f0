/// <summary>
/// Level numbers (Application.loadedLevel) of the two scenes that show a reef.
/// </summary>
public enum ReefGameState
{
	Guidance	= 2,
	Diving		= 3
}
