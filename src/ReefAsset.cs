/*
 * Wraps one ReefConfig.Reef in a ScriptableObject and loads it by asset path, using the static
 * filePath when no path is given.
 */
using UnityEngine;

public class ReefAsset : ScriptableObject 
{
	public ReefConfig.Reef reef;

	public static string filePath;
	
	public static ReefAsset LoadRegionAsset()
	{
		return LoadReefAsset (filePath);
	}

	public static ReefAsset LoadReefAsset(string path)
	{
		return Resources.LoadAssetAtPath<ReefAsset> (path);
	}
}
