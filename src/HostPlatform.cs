/// <summary>
/// Numeric values are fixed explicitly and may be stored, so keep them stable.
/// </summary>
public enum HostPlatform
{
	Windows = 0,
	MacOS = 1,
	Linux = 2,
}
