/// <summary>
/// Platforms as bit flags (RestrictToPlatform.includePlatform).
/// </summary>
[System.Flags]
public enum Platforms
{
	Windows	= 1 << 0,
	Mac		= 1 << 1,
	Android	= 1 << 2,
	iOS		= 1 << 3
}
