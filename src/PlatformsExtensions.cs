/// <summary>
/// Flag test for Platforms.
/// </summary>
public static class PlatformsExtensions
{
	public static bool Has(this Platforms value, Platforms flag)
	{
		return (value & flag) == flag;
	}
}
