using UnityEngine;

// Regions level
public class RegionAsset : ScriptableObject {
	public ReefConfig.Regions regions;

	public static string filePath;
	
	/// <summary>
	/// The return type is RegionsAsset, not RegionAsset, so the load looks for a RegionsAsset at
	/// the path.
	/// </summary>
	public static RegionsAsset LoadRegionAsset()
	{
		return LoadRegionAsset (filePath);
	}
	
	public static RegionsAsset LoadRegionAsset(string path)
	{
		// Editor-only load; returns null if no RegionsAsset exists at the path.
		return Resources.LoadAssetAtPath<RegionsAsset>(path);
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
