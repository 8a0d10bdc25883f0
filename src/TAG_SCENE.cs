/// <summary>
/// The scene a key binding of InputSettings belongs to, by level number (AppConfig.Scenes).
/// </summary>
public enum TAG_SCENE
{
	APP_GUIDANCE	= 0,
	REGION_MAP		= 1,
	OVERVIEW		= 2,
	DIVE_MODE		= 3
}
