/*
 * Holds at most one region asset bundle at a time and answers queries about the region it
 * describes. LoadRegionBundleFromWWW starts a coroutine that reuses the bundle already loaded
 * under the same region id, or else unloads it and downloads the new one. It reads the region data
 * from a prebuilt "regionData" asset or a "region" XML text, keeps the first region, indexes its
 * reefs by id and then calls onComplete. The query methods read _region and _regionReefIndex
 * without null checks, so they need a completed load. DestroyRegionBundle unloads the bundle,
 * clears all three fields and also runs when the component is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class RegionBundle : MonoBehaviour
{
	
    #region Delegates
    //-------------------------------------------------------------
	
    public delegate void OnBundleLoadComplete(ReefConfig.Region region);
    public delegate void OnTextureLoadComplete(Texture2D texture);
    public delegate void OnLoadError(string error);

    public delegate void OnLoadProgress(float progress);
    //-------------------------------------------------------------
    #endregion

    #region Bundle Properties
    //-------------------------------------------------------------

    private ReefConfig.Region _region = null;
    /// <summary>
    /// Null until a load completes, and again after DestroyRegionBundle.
    /// </summary>
    public  ReefConfig.Region  region { get { return _region; } }

    /// <summary>
    /// Reef lookup for FindRegionReef, filled from every subregion of the loaded region.
    /// </summary>
    private Dictionary<string, ReefConfig.Reef> _regionReefIndex = null;

    /// <summary>
    /// Its name is set to the region id after download, and IsEqualRegionBundle uses that name as
    /// the cache key.
    /// </summary>
    private AssetBundle _regionBundle = null;
    //-------------------------------------------------------------
    #endregion

    #region Loading / Unloading Methods
    //-------------------------------------------------------------
    private bool loadDataFromXML;
	

    /// <summary>
    /// Callbacks arrive on a later frame in both branches; onError and onProgress may be null,
    /// while onComplete is called without a check.
    /// </summary>
    protected IEnumerator _LoadRegionBundleFromWWW(string regionId, OnBundleLoadComplete onComplete, OnLoadError onError, OnLoadProgress onProgress)
    {
        if (IsEqualRegionBundle(regionId))
        {
            // Waits one frame so a cached hit reports back asynchronously, like a real download.
            yield return null;

            onComplete(_region);
        }
        else
        {
            // Unloads the previous bundle before downloading, so only one bundle is held.
            DestroyRegionBundle();

            string assetBundleUrl = ReefConfig.GetRegionBundleUrl(regionId);
			if(Debug.isDebugBuild) { Debug.Log("RegionBundle.cs::GetRegionBundleUrl() returned ["+assetBundleUrl+"]"); };
            WWW assetDownload = new WWW(assetBundleUrl);

            if (onProgress != null)
            {
                // Polls once per frame so onProgress sees values from 0 to 1 while the download
                // runs.
                while (!assetDownload.isDone)
                {
                    onProgress(assetDownload.progress);
                    yield return null;
                }
            }
            else
            {
                yield return assetDownload;
            }

            if (!string.IsNullOrEmpty(assetDownload.error))
            {
                if (onError != null)
                {
                    onError(assetDownload.error);
                }
            }
            else
            {
                DestroyRegionBundle();
                _regionBundle = assetDownload.assetBundle;
                // assetBundle is null when the downloaded bytes are not an asset bundle; the
                // coroutine stops after reporting it.
                if (_regionBundle == null)
                {
                    if (onError != null)
                    {
                        onError("Downloaded data is not a valid asset bundle.");
                    }
                    yield break;
                }
                _regionBundle.name = regionId;

                ReefConfig.Regions loadedRegions = null;
                try
                {
                    loadedRegions = LoadRegionData();
                }
                catch (System.Exception exception)
                {
                    if (onError != null)
                    {
                        // XmlSerializer wraps the real parse error in an
                        // InvalidOperationException, so the inner message is preferred when
                        // present.
                        onError(exception.InnerException != null ? exception.InnerException.Message : exception.Message);
                    }
                }

                // Only the first region of the data is kept.
                if (loadedRegions != null && loadedRegions.regions.Count > 0 && loadedRegions.regions[0] != null)
                {
                    _region = loadedRegions.regions[0];
                    _regionReefIndex = new Dictionary<string, ReefConfig.Reef>();
                    foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
                    {
                        foreach (ReefConfig.Reef reef in subRegion.reefs)
                        {
                            // Indexer assignment, so a reef id repeated across subregions keeps
                            // the last reef found.
                            _regionReefIndex[reef.id] = reef;
                        }
                    }

                    // Falls back to the requested id when the data gives the region none.
                    if (string.IsNullOrEmpty(_region.id))
                    {
                        _region.id = regionId;
                    }

                    onComplete(_region);
                }
            }
        }
    }

    private ReefConfig.Regions LoadRegionData()
    {
        ReefConfig.Regions region = null;

        try
        {
			string regionDataAssetName = "regionData";
			
			float startTime = Time.realtimeSinceStartup;
			
			// The XML path is used when loadDataFromXML is set or the bundle lacks a "regionData"
			// asset; otherwise AssetUtil reads the prebuilt asset. Both branches time the load for
			// a debug log.
			if (loadDataFromXML || !_regionBundle.Contains(regionDataAssetName))
			{
	            // The text asset named "region" is parsed by ReefConfig.ReadRegionAsXml.
	            TextAsset regionTextAsset = LoadTextFromRegionBundle("region");
	
	            StringReader regionStringReader = new StringReader(regionTextAsset.text);
	            region = ReefConfig.ReadRegionAsXml(regionStringReader);
				
				float deltaTime = Time.realtimeSinceStartup - startTime;
				
				if (Debug.isDebugBuild) Debug.Log("Loading Region data from XML took " + deltaTime + " seconds");
            }
			else
			{
				region = AssetUtil.LoadRegionDataFromAssetInBundle(_regionBundle, regionDataAssetName);
				
				float deltaTime = Time.realtimeSinceStartup - startTime;
				
				if (Debug.isDebugBuild) Debug.Log("Loading Region data from Asset took " + deltaTime + " seconds");
			}
        }
        catch (System.InvalidOperationException ioe)
        {
            // Logs the inner message, reports it to FlurryEvents.SystemError as "Critical", then
            // rethrows so the coroutine's catch passes it to onError.
            Debug.LogError(ioe.InnerException.Message);
			FlurryEvents.SystemError("RegionBundle.cs", "Critical", ioe.InnerException.Message);
            throw ioe;
        }
        return region;
    }

    public void LoadRegionBundleFromWWW(string regionId, OnBundleLoadComplete onComplete, OnLoadError onError, OnLoadProgress onProgress)
    {
        StartCoroutine(_LoadRegionBundleFromWWW(regionId, onComplete, onError, onProgress));
    }

    public void DestroyRegionBundle()
    {
        if (_regionBundle != null)
        {
            // Passing true also destroys every object already loaded from the bundle.
            _regionBundle.Unload(true);
            _regionBundle = null;
            _region = null;
            _regionReefIndex = null;
        }
    }

    public bool IsEmptyRegionBundle()
    {
        return _regionBundle == null;
    }

    public bool IsEqualRegionBundle(string regionId)
    {
        if (_regionBundle != null)
        {
            // Comparing by bundle name lets the same region id reuse the loaded bundle without
            // downloading.
            return _regionBundle.name == regionId;
        }
        return false;
    }
    //-------------------------------------------------------------
    #endregion

    #region Helper Methods for Loading Assets from Region Bundle
    //-------------------------------------------------------------

    /// Gets the single asset from the RegionBundle.
    public UnityEngine.Object GetMainAssetFromRegionBundle()
    {
        // Null when no bundle is loaded.
        return _regionBundle == null ? null : _regionBundle.mainAsset;
    }

    /// Determines whether the RegionBundle has an asset.
    public bool HasRegionBundleAsset(string assetName)
    {
        if (_regionBundle != null)
        {
            return _regionBundle.Contains(assetName);
        }
        return false;
    }

    /// Loads an asset from the RegionBundle as a Texture2D.
    public Texture2D LoadTexture2DFromRegionBundle(string textureName)
    {
        if (_regionBundle != null)
        {
            // Reading asset straight after LoadAsync waits for the load to finish, so this returns
            // synchronously; the as cast gives null for a missing name or wrong type.
            var textureLoadAsync = _regionBundle.LoadAsync(textureName, typeof(Texture2D));

            return textureLoadAsync.asset as Texture2D;
        }
        return null;
    }

    /// Loads an asset from the RegionBundle as a Texture2D asynchronously.
    public IEnumerator LoadTexture2DAsyncFromRegionBundle(string textureName,
        OnTextureLoadComplete onComplete, OnLoadProgress onProgress)
    {
        // Must be run as a coroutine; with no bundle loaded it ends without calling onComplete,
        // and onComplete receives null when the texture is missing.
        if (_regionBundle != null)
        {
            var assetLoad = _regionBundle.LoadAsync(textureName, typeof(Texture2D));
            if (onProgress != null)
            {
                while (!assetLoad.isDone)
                {
                    onProgress(assetLoad.progress);
                    yield return null;
                }
            }
            else
            {
                yield return assetLoad;
            }

            onComplete(assetLoad.asset as Texture2D);
        }
    }

    /// Loads an asset from the RegionBundle as a Material.
    public Material LoadMaterialFromRegionBundle(string materialName)
    {
        if (_regionBundle != null)
        {
            // Same synchronous pattern as LoadTexture2DFromRegionBundle.
            var materialLoadAsync = _regionBundle.LoadAsync(materialName, typeof(Material));

            return materialLoadAsync.asset as Material;
        }
        return null;
    }

    /// Loads an asset from the RegionBundle as a Prefab.
    public UnityEngine.Object LoadPrefabFromRegionBundle(string prefabName)
    {
        if (_regionBundle != null)
        {
            // Same synchronous pattern, returning the asset as a plain Object of any type.
            var prefabLoadAsync = _regionBundle.LoadAsync(prefabName, typeof(UnityEngine.Object));

            return prefabLoadAsync.asset;
        }
        return null;
    }

    /// Loads an asset from the RegionBundle as a TextAsset.
    public TextAsset LoadTextFromRegionBundle(string textName)
    {
        if (_regionBundle != null)
        {
            // Same synchronous pattern; LoadRegionData relies on it for the "region" text.
            var textLoadAsync = _regionBundle.LoadAsync(textName, typeof(TextAsset));

            return textLoadAsync.asset as TextAsset;
        }
        return null;
    }
    //-------------------------------------------------------------
    #endregion

    #region Loaded Bundle Query Methods
    //-------------------------------------------------------------

    public int GetRegionReefCount()
    {
        int regionReefCount = 0;

        // Sums the reef counts of all subregions of the loaded region.
        foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
        {
            regionReefCount += subRegion.reefs.Count;
        }

        return regionReefCount;
    }

    public ReefConfig.Reef[] GetRegionReefs()
    {
        int reefArrayIndex = 0;
        // Example: subregions with 2 and 3 reefs give an array of 5, filled at 0–1 and then 2–4 in
        // subregion order.
        int regionReefCount = GetRegionReefCount();
        ReefConfig.Reef[] regionReefs = new ReefConfig.Reef[regionReefCount];

        foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
        {
            int subRegionReefCount = subRegion.reefs.Count;
            for (int subRegionReefIndex = 0; subRegionReefIndex < subRegionReefCount; subRegionReefIndex++)
            {
                regionReefs[reefArrayIndex + subRegionReefIndex] = subRegion.reefs[subRegionReefIndex];
            }
            reefArrayIndex += subRegionReefCount;
        }

        return regionReefs;
    }

    public ReefConfig.Location[] GetRegionLocations()
    {
        // ToArray returns a new array, so changing it does not change the region's list.
        return _region.locations.ToArray();
    }

    public ReefConfig.Reef FindRegionReef(string reefId)
    {
        ReefConfig.Reef searchReef = null;

        // A null id returns null without touching the index; any other id needs a loaded region.
        if (reefId != null)
        {
            if (_regionReefIndex.ContainsKey(reefId))
            {
                searchReef = _regionReefIndex[reefId];
            }

            return searchReef;
        }
        else
        {
            return null;
        }
    }

    public ReefConfig.SubRegion FindRegionSubRegion(string reefId)
    {
        ReefConfig.SubRegion searchSubRegion = null;

        foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
        {
            foreach (ReefConfig.Reef reef in subRegion.reefs)
            {
                if (reefId == reef.id)
                {
                    searchSubRegion = subRegion;
                    // break leaves only the inner loop, so when an id occurs in several subregions
                    // the last one is returned; null if none matches.
                    break;
                }
            }
        }
        return searchSubRegion;
    }

    public string GetSubRegionName(string subRegionId)
    {
        string subRegionName = string.Empty;

        foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
        {
            if (subRegionId == subRegion.id)
            {
                // Title in the current GUIConfig.LangID language via
                // ReefConfig.GetLanguageContent; an unknown subregion id gives an empty string.
                ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(subRegion.languages, GUIConfig.LangID);

                subRegionName = content.title;

                break;
            }
        }
        return subRegionName;
    }

    public string GetReefName(string reefId)
    {
        string reefName = string.Empty;

        foreach (ReefConfig.SubRegion subRegion in _region.subRegions)
        {
            foreach (ReefConfig.Reef reef in subRegion.reefs)
            {
                if (reef.id == reefId )
                {
                    ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);

                    reefName = content.title;
                    
                    // As in FindRegionSubRegion, only the inner loop ends, so the last matching
                    // reef's title wins; empty string when none matches.
                    break;
                }
            }
        }
        return reefName;
    }

    public string GetSafariName(string safariId)
    {
        string safariName = string.Empty;

        foreach (ReefConfig.Safari safari in _region.safaries)
        {
            // The first matching safari wins; empty string when none matches.
            if(safari.id == safariId)
            {
                ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(safari.languages, GUIConfig.LangID);

                safariName = content.title;

                break;
            }
        }
        return safariName;
    }

    public int GetSafariReefCount(string safariId)
    {
        foreach (ReefConfig.Safari safari in _region.safaries)
        {
            if (safari.id == safariId)
            {
                // Number of reef references of the first matching safari; 0 for an unknown id.
                return safari.reefRefs.Count;
            }
        }
        return 0;
    }
    //-------------------------------------------------------------
    #endregion

    #region Monobehaviour Methods
    //-------------------------------------------------------------
    
    void OnDestroy()
    {
        // Unloads the bundle and its loaded assets along with this component.
        DestroyRegionBundle();
    }
    //-------------------------------------------------------------
    #endregion
}
