/// <summary>
/// Level numbers (Application.loadedLevel) of the app's pages: the region map with the login,
/// the reef overview (guidance tool) and dive mode.
/// </summary>
public enum EnumAppState
{
	LANDINGPAGE	= 1,
	BOOKMARKS	= 2,
	DIVING		= 3
}
