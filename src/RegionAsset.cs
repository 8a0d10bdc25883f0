using UnityEngine;

// Regions level
public class RegionAsset : ScriptableObject {
	public ReefConfig.Regions regions;

	public static string filePath;
	
	/// <summary>
	/// Uses the static filePath, which is shared by all callers and must be set first.
	/// </summary>
	public static RegionAsset LoadRegionAsset()
	{
		return LoadRegionAsset (filePath);
	}
	
	public static RegionAsset LoadRegionAsset(string path)
	{
		// Editor-only load; returns null if no RegionAsset exists at the path.
		return Resources.LoadAssetAtPath<RegionAsset>(path);
	}
}

// Regions level
public class RegionsAsset : ScriptableObject {
	public BasicRegions regions;

	public static string filePath;
	
	/// <summary>
	/// Uses the static filePath, which is shared by all callers and must be set first.
	/// </summary>
	public static RegionsAsset LoadRegionsAsset()
	{
		return LoadRegionsAsset (filePath);
	}
	
	public static RegionsAsset LoadRegionsAsset(string path)
	{
		return Resources.LoadAssetAtPath<RegionsAsset>(path);
	}
}
