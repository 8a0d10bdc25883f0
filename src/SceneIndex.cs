/// <summary>
/// Level numbers (Application.loadedLevel) of the scenes where the left stick pans.
/// </summary>
public enum SceneIndex
{
	MissionBriefing	= 1,	// region map
	Overview		= 2		// guidance tool
}
