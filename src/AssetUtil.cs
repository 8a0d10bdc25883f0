/*
 * Loads region and reef configuration objects, from Resources or from an AssetBundle, by fetching
 * a wrapper asset and returning its data field.
 */
using UnityEngine;
using System;

public static class AssetUtil
{
	public static T LoadAssetFromResources<T>(string assetName) where T : UnityEngine.Object
	{
		// Returns null when no asset of type T exists at that Resources path.
		return UnityEngine.Resources.Load<T>(assetName);
	}

	public static ReefConfig.Regions LoadRegionsFromAsset(string assetName)
	{
		// A missing asset leaves this null, so the field access below throws
		// NullReferenceException.
		RegionsAsset asset = LoadAssetFromResources<RegionsAsset>(assetName);

		return (ReefConfig.Regions)asset.regions;
	}

	public static ReefConfig.Regions LoadRegionDataFromAssetInResources(string assetName)
	{
		RegionAsset asset = LoadAssetFromResources<RegionAsset>(assetName);

		return asset.regions;
	}	

	public static ReefConfig.Regions LoadRegionDataFromAssetInBundle(AssetBundle regionBundle, string assetName)
	{
		AssetBundleRequest req = regionBundle.LoadAsync(assetName, typeof(RegionAsset));
		RegionAsset asset = req.asset as RegionAsset;

		return asset.regions;		
	}

	public static ReefConfig.Reef LoadReefDataFromAssetInBundle(AssetBundle reefBundle, string assetName)
	{
		AssetBundleRequest req = reefBundle.LoadAsync(assetName, typeof(ReefAsset));
		ReefAsset asset = req.asset as ReefAsset;
		return asset.reef;
	}
}
