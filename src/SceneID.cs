/// <summary>
/// Level numbers (Application.loadedLevel) of the three app scenes.
/// </summary>
public enum SceneID
{
	REGION_MAP		= 1,
	GUIDANCE_TOOL	= 2,
	DIVING_TOOL		= 3
}
