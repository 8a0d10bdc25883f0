/*
 * Downloads, caches and serves one reef asset bundle and one picture bundle at a time for a single
 * reef, inside a MonoBehaviour so that loading can run as a coroutine. LoadReefBundleFromWWW
 * raises the start event and then checks whether the requested bundle is already held. If it is,
 * completion is reported on the next frame; if not, the old bundle in the same slot is unloaded,
 * the new one is downloaded and named, reef data is parsed, and the user tours and hotspots for
 * the reef are loaded before completion fires. The hotspot, tour and texture methods all read
 * _reef, _hotspots, _tours and the two bundles, so they depend on a successful load.
 * OnDownloadReefBundleComplete separately writes a downloaded bundle and its version info to disk,
 * and OnDestroy unloads both bundles.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
public class ReefBundle : MonoBehaviour
{
    /// <summary>
    /// Signatures for listeners registered through the Add/Remove methods below; these are fired
    /// for every load and carry the reef id, unlike the per-call callbacks passed to
    /// LoadReefBundleFromWWW.
    /// </summary>
    public delegate void OnLoadBundleCompleteListener(ReefBundleTypes reefBundleType, ReefConfig.Reef reef, string reefId);
    public delegate void OnLoadBundleErrorListener(ReefBundleTypes reefBundleType, string reefId, string reefBundleUrl, string error);
    public delegate void OnLoadBundleProgressListener(ReefBundleTypes reefBundleType, string reefId, float progress);
    public delegate void OnLoadBundleStartListener(ReefBundleTypes reefBundleType, string reefId);

    /// <summary>
    /// Per-call callbacks handed to LoadReefBundleFromWWW; they take no reef id because the caller
    /// already knows which load it started.
    /// </summary>
    public delegate void OnLoadErrorListener(ReefBundleTypes reefBundleType, string error);
    public delegate void OnLoadProgressListener(ReefBundleTypes reefBundleType, float progress);

    public delegate void OnTextureLoadCompleteListener(ReefBundleTypes reefBundleType, Texture2D texture);

    /// <summary>
    /// MediumResReefBundle and HighResReefBundle share the single _reefBundle slot, so loading one
    /// unloads the other, while ImageBundle is held separately in _pictureBundle.
    /// </summary>
    public enum ReefBundleTypes
    {
        MediumResReefBundle,
        HighResReefBundle,
        ImageBundle,
        other
    }

    /// <summary>
    /// Values compared with a hotspot's or tour's type field to choose where its picture comes
    /// from: the bundle, the user picture folder or the shared picture folder.
    /// </summary>
    const string ASSET_SRC_TYPE_USER = "user";
    const string ASSET_SRC_TYPE_SHARED = "shared";
    const string ASSET_SRC_TYPE_REEF_BUNDLE = "reefbundle";

    /// <summary>
    /// Error text passed to the error callbacks and sent as a data-error event when a reef bundle
    /// has no "reef" text asset.
    /// </summary>
    const string ERROR_NO_REEFXML = "MISSING_reef.xml";

    /// <summary>
    /// IsEqualReefBundle checks this along with the bundle name. Before any load it holds
    /// MediumResReefBundle, which is the enum's first member and therefore the default.
    /// </summary>
    [HideInInspector]
    public ReefBundleTypes thisBundleType; //Set when bundle is loaded

    /// <summary>
    /// Multicast delegates that stay null until a listener is added; each On... method checks for
    /// null before invoking.
    /// </summary>
    protected OnLoadBundleStartListener _onLoadBundleStart;
    protected OnLoadBundleCompleteListener _onLoadBundleComplete;
    protected OnLoadBundleProgressListener _onLoadBundleProgress;
    protected OnLoadBundleErrorListener _onLoadBundleError;

    /// <summary>
    /// The fld parsed into a Reef object
    /// </summary>
    private ReefConfig.Reef _reef;

    //Returns null if not set
    public ReefConfig.Reef reef
    {
        get { return _reef; }
    }

    /// <summary>
    /// Holds the medium- or high-res bundle. After a download its name is set to the reef id plus a
    /// suffix, and IsEqualReefBundle matches on that name.
    /// </summary>
    private AssetBundle _reefBundle;

    /// <summary>
    /// Holds the image bundle, named reef id plus "_Pics" once it is stored.
    /// </summary>
    private AssetBundle _pictureBundle;

    /// <summary>
    /// Replaced on each successful load with the user hotspots stored for that reef.
    /// SaveReefUserHotspot and DeleteReefUserHotspot keep it in step with the files on disk.
    /// </summary>
    private List<ReefConfig.Hotspot> _hotspots;

    /// <summary>
    /// Dynamic user-supplied/created hotspots
    /// </summary>
    /// <value>The hotspots.</value>
    public List<ReefConfig.Hotspot> userHotspots
    {
        get { return _hotspots; }
    }

   
    /// <summary>
    /// Replaced on each successful load with the user tours for the reef, and kept in step with
    /// disk by SaveReefUserTour and DeleteReefUserTour.
    /// </summary>
    private List<ReefConfig.Tour> _tours;

    //Returns null if not set
    public List<ReefConfig.Tour> userTours
    {
        get { return _tours; }
    }

    private Texture2D[] _thumbs;

    /// <summary>
    /// When true, reef data is parsed from the "reef" XML text asset even if the bundle also holds
    /// a serialized "reefData" asset. When false, the serialized asset is used whenever the bundle
    /// contains it.
    /// </summary>
    private bool m_loadDataFromXML = true;

    #region Constructor
    public ReefBundle() { }
    #endregion

    /// <summary>
    /// Acts only when itemType is "reef". It first writes the raw download bytes to the path
    /// ReefConfig gives for this type and id, then stores the matching version entry in the reef's
    /// version file. The two steps run independently, so a failed bundle write does not stop the
    /// version file from being written.
    /// </summary>
    public void OnDownloadReefBundleComplete(string itemType, ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {
        if (itemType == "reef")
        {
            // The parent folder is created first because File.WriteAllBytes does not create
            // missing directories.
            string reefBundlePath = ReefConfig.GetDownloadedReefBundlePath(reefBundleType, itemId);
            string directory = Path.GetDirectoryName(reefBundlePath);

            //Make sure the directory exists
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log("ReefBundle.cs:: OnDownloadReefBundleComplete(): Writing downloaded reef bundle to disk: " + reefBundlePath);
            }

            // A write failure is logged only in debug builds, and the method carries on to the
            // version step.
            try
            {
                //Save the bundle to disk so it can be used in the future
                File.WriteAllBytes(reefBundlePath, itemDownload.bytes);
            }
            catch (Exception exc)
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarning("Attempted File.WriteAllBytes(" + reefBundlePath + ", itemDownload.bytes); -- Exception: " + exc.ToString());
            }

            //Save a local copy of its downloaded version .dat file
            try
            {
                //Make sure the directory exists for the version file
                string reefBundleVersionInfoPath = ReefConfig.GetDownloadedReefVersionPath(itemId);
                string parent = Path.GetDirectoryName(reefBundleVersionInfoPath);
                if (!Directory.Exists(parent))
                {
                    Directory.CreateDirectory(parent);
                }

                //let's save a version of the bundle version info locally so we know what version we've downloaded
                foreach (ReefBundleVersioning.ReefVersionInfo version in ReefBundleVersioning.latestReefVersionInfos)
                {
                    //Strip off the api appendage to prepare to save the reef file (at least until the api version control is put in)
                    if (ReefBundleVersioning.GetBaseReefID(version.id) == ReefBundleVersioning.GetBaseReefID(itemId))
                    {
                        // The entry's id is set to its base id before writing, so the version file
                        // stores the id without its suffix.
                        version.id = ReefBundleVersioning.GetBaseReefID(version.id);
                        ReefBundleVersioning.WriteCurrentlyDownloadedReefVersionInfoToVersionFile(reefBundleVersionInfoPath, version);
                        break;
                    }
                }
            }
            catch (InvalidOperationException exc)
            {
                if (Debug.isDebugBuild) Debug.LogError(exc.InnerException.Message);
            }
        }
    }

    /// <summary>
    /// Adding the same listener twice makes it fire twice per event, and each Remove call takes
    /// away one occurrence.
    /// </summary>
    public void AddLoadBundleStartListener(OnLoadBundleStartListener listener)
    {
        _onLoadBundleStart += listener;
    }

    public void RemoveLoadBundleStartListener(OnLoadBundleStartListener listener)
    {
        _onLoadBundleStart -= listener;
    }

    /// <summary>
    /// The load coroutine raises this as its first step, both when it reuses a held bundle and when
    /// it downloads a new one.
    /// </summary>
    public void OnLoadBundleStart(ReefBundleTypes reefBundleType, string reefId)
    {
        if (_onLoadBundleStart != null)
        {
            _onLoadBundleStart(reefBundleType, reefId);
        }
    }

    public void AddLoadBundleProgressListener(OnLoadBundleProgressListener listener)
    {
        _onLoadBundleProgress += listener;
    }

    public void RemoveLoadBundleProgressListener(OnLoadBundleProgressListener listener)
    {
        _onLoadBundleProgress -= listener;
    }

    /// <summary>
    /// The load coroutine uses this to decide whether to poll the download every frame or to wait
    /// on it in a single yield.
    /// </summary>
    public bool HasLoadBundleProgressListener()
    {
        return _onLoadBundleProgress != null;
    }

    public void OnLoadBundleProgress(ReefBundleTypes reefBundleType, string reefId, float progress)
    {
        if (_onLoadBundleProgress != null)
        {
            _onLoadBundleProgress(reefBundleType, reefId, progress);
        }
    }

    public void AddLoadBundleCompleteListener(OnLoadBundleCompleteListener listener)
    {
        _onLoadBundleComplete += listener;
    }

    public void RemoveLoadBundleCompleteListener(OnLoadBundleCompleteListener listener)
    {
        _onLoadBundleComplete -= listener;
    }

    public void OnLoadBundleComplete(ReefBundleTypes reefBundleType, ReefConfig.Reef reef, string reefId)
    {
        if (_onLoadBundleComplete != null)
        {
            _onLoadBundleComplete(reefBundleType, reef, reefId);
        }
    }

    public void AddLoadBundleErrorListener(OnLoadBundleErrorListener listener)
    {
        _onLoadBundleError += listener;
    }

    public void RemoveLoadBundleErrorListener(OnLoadBundleErrorListener listener)
    {
        _onLoadBundleError -= listener;
    }

    public void OnLoadBundleError(ReefBundleTypes reefBundleType, string reefId, string reefBundleUrl, string error)
    {
        if (_onLoadBundleError != null)
        {
            _onLoadBundleError(reefBundleType, reefId, reefBundleUrl, error);
        }
    }

    /// <summary>
    /// Runs synchronously up to its first yield, so the start event fires before
    /// LoadReefBundleFromWWW returns. Per-call callbacks always fire before the matching registered
    /// listeners.
    /// </summary>
    protected IEnumerator _LoadReefBundleFromWWW(ReefBundleTypes reefBundleType, string reefId,
                                                OnLoadBundleCompleteListener onComplete, OnLoadErrorListener onError, OnLoadProgressListener onProgress)
    {
        if (Debug.isDebugBuild) Debug.Log("ReefBundle.cs:: _LoadReefBundleFromWWW(" + reefBundleType.ToString() + ", " + reefId + ")");

        OnLoadBundleStart(reefBundleType, reefId);

        // A hit here skips the download completely; the held bundle and the reef parsed earlier
        // are reused.
        if (IsEqualReefBundle(reefBundleType, reefId))
        {
            // Waiting one frame keeps completion asynchronous even on a cache hit, so callers see
            // the same ordering either way.
            yield return null;

            // onComplete is called here and at the end without a null check, so callers must pass
            // one.
            onComplete(reefBundleType, _reef, reefId);

            OnLoadBundleComplete(reefBundleType, _reef, reefId);
        }
        else
        {
            // The slot is emptied before downloading. For reef types this also clears _reef, so
            // reef reads null until the new load succeeds.
            if (reefBundleType != ReefBundleTypes.ImageBundle)
            {
                DestroyReefBundle();
            }
            else
            {
                DestroyPicsBundle();
            }

            string url = ReefConfig.GetReefBundleUrl(reefBundleType, reefId);

            if (Debug.isDebugBuild)
                Debug.Log("ReefBundle.cs::_LoadReefBundleFromWWW(): WWW assetDownload = new WWW(" + url + ");");

            WWW assetDownload = new WWW(url);

            // With no progress consumers, yielding the WWW resumes the coroutine once the download
            // finishes. Otherwise the download is polled each frame and its 0 to 1 progress is
            // sent to both the per-call callback and the registered listeners.
            if (onProgress == null && !HasLoadBundleProgressListener())
            {
                yield return assetDownload;
            }
            else
            {
                while (!assetDownload.isDone)
                {
                    if (onProgress != null)
                    {
                        onProgress(reefBundleType, assetDownload.progress);
                    }

                    OnLoadBundleProgress(reefBundleType, reefId, assetDownload.progress);

                    yield return null;
                }
            }

            // On a download error no completion fires, and the slot emptied above stays empty. The
            // registered error listeners fire only inside the onError check, so they are reached
            // only when the caller supplied onError.
            if (!string.IsNullOrEmpty(assetDownload.error))
            {
                if (onError != null)
                {
                    onError(reefBundleType, assetDownload.error);
                    OnLoadBundleError(reefBundleType, reefId, url, assetDownload.error);
                }
            }
            else
            {
                if (reefBundleType == ReefBundleTypes.ImageBundle)
                {
                    // DestroyPicsBundle ran before the download, so this slot is normally empty
                    // here. If another load filled it in the meantime, that bundle is kept and the
                    // new one is not stored.
                    if (_pictureBundle == null)
                    {
                        _pictureBundle = assetDownload.assetBundle;
                        // For reef id "abc" the bundle is named "abc_Pics", which
                        // IsEqualReefBundle matches on the next ImageBundle request for "abc".
                        _pictureBundle.name = reefId + "_Pics";

                        if (Debug.isDebugBuild)
                        {
                            Debug.Log("Loaded image bundle " + _pictureBundle.name);
                        }
                    }
                }
                else
                {
                    _reefBundle = assetDownload.assetBundle;

                    //Check reefBundleType and assign the bundle name according to the string we used when loading from AssetBundle
                    //This is to correctly identify thisBundleType correctly. If we were to use assetDownload.assetBundle.name, we'd get an id 
                    //like "reefid_medresreef.bundle.3" which would not correctly identify a bundle we've  already downloaded. We want to preserve
                    //valuable resources like speed and bandwidth
                    if (reefBundleType == ReefBundleTypes.HighResReefBundle)
                    {
                        // Example: loading reef "r12" at high res names the bundle "r12_HighRes".
                        // A later IsEqualReefBundle(HighResReefBundle, "r12") is true once
                        // thisBundleType has been set to HighResReefBundle.
                        _reefBundle.name = reefId + "_HighRes";
                    }
                    else if (reefBundleType == ReefBundleTypes.MediumResReefBundle)
                    {
                        _reefBundle.name = reefId + "_MedRes";
                    }
                    else
                    {
                        _reefBundle.name = "DEBUGME";
                    }

                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Loaded Reef bundle. Named it: " + _reefBundle.name);
                    }
                }

                // This stays null for image bundles. For reef bundles, null after parsing means no
                // completion callback fires.
                ReefConfig.Reef newReef = null;

                if (reefBundleType != ReefBundleTypes.ImageBundle)
                {
                    try
                    {
                        // Name of the serialized reef-data asset that can take the place of XML
                        // parsing.
                        string reefDataAssetName = "reefData";
                        float startTime = Time.realtimeSinceStartup;

                        // The XML path is used when the flag is set or when the serialized asset
                        // is missing, so a bundle without "reefData" still loads.
                        if (m_loadDataFromXML || !_reefBundle.Contains(reefDataAssetName))
                        {
                            // Looks up the text asset named "reef" in the bundle that was just
                            // stored. If it is missing, the serialized-asset path is not tried.
                            TextAsset reefXmlAsset = LoadTextFromReefBundle(reefBundleType, "reef");

                            if (reefXmlAsset == null)
                            {
                                // Sends a data-error event with the reef id, even in release
                                // builds.
                                FlurryEvents.SendDataError(ERROR_NO_REEFXML, reefId);
                                Debug.LogError("Could not find reef.xml in reef bundle: " + reefId);
                                if (onError != null)
                                {
                                    onError(reefBundleType, ERROR_NO_REEFXML);
                                    OnLoadBundleError(reefBundleType, reefId, url, ERROR_NO_REEFXML);
                                }
                            }
                            else
                            {
                                // The whole XML text is parsed into a new Reef; the start time
                                // taken above measures how long this took for the debug log.
                                StringReader reefXmlReader = new StringReader(reefXmlAsset.text);
                                newReef = ReefConfig.ReadReefAsXml(reefXmlReader);
                                float duration = Time.realtimeSinceStartup - startTime;

                                if (Debug.isDebugBuild)
                                {
                                    Debug.Log("Loading Reef data from XML took " + duration + " seconds");
                                }
                            }
                        }
                        else
                        {
                            // Deserializes the reef from the "reefData" asset instead of from XML.
                            newReef = AssetUtil.LoadReefDataFromAssetInBundle(_reefBundle, reefDataAssetName);

                            float duration = Time.realtimeSinceStartup - startTime;

                            if (Debug.isDebugBuild)
                            {
                                Debug.Log("Loading Reef data from Asset took " + duration + " seconds");
                            }
                        }
                    }
                    catch (InvalidOperationException exc)
                    {
                        if (Debug.isDebugBuild) Debug.LogError(exc.InnerException.Message);
                        if (onError != null)
                        {
                            string errorMessage = exc.InnerException.Message;
                            onError(reefBundleType, errorMessage);
                            OnLoadBundleError(reefBundleType, reefId, url, errorMessage);
                        }
                    }
                }

                // An image bundle completes even without parsed data. In that case _reef keeps
                // whatever reef was loaded before, which can be null.
                if ((newReef != null) || (reefBundleType == ReefBundleTypes.ImageBundle))
                {
                    if (newReef != null)
                    {
                        _reef = newReef;
                    }

                    //Load user tours (if any)
                    _tours = ReefConfig.LoadUserToursForReef(reefId);

                    //Load user hotspots (if any)
                    _hotspots = ReefConfig.LoadUserHotspotsForReef(reefId);

                    // Record the type only after success, so a failed load leaves the type of the
                    // bundle that is actually held; a picture bundle leaves the reef bundle's type.
                    if (reefBundleType != ReefBundleTypes.ImageBundle) thisBundleType = reefBundleType;

                    // Completion comes only after _reef, _tours and _hotspots are set, so
                    // callbacks can use the hotspot and tour methods at once.
                    onComplete(reefBundleType, _reef, reefId);

                    OnLoadBundleComplete(reefBundleType, _reef, reefId);
                }
            }
        }
    }

    //Loads a Reef bundle from its url
    //Uses Unity 4 specific APIs
    public void LoadReefBundleFromWWW(ReefBundleTypes reefBundleType, string reefId,
        OnLoadBundleCompleteListener onComplete, OnLoadErrorListener onError, OnLoadProgressListener onProgress)
    {
        // The coroutine runs on this component, so it stops if the GameObject is deactivated or
        // destroyed.
        StartCoroutine(_LoadReefBundleFromWWW(reefBundleType, reefId, onComplete, onError, onProgress));
    }

    /// <summary>
    /// Unload(true) also destroys every object already loaded from the bundle, such as the prefab
    /// from GetMainAssetFromReefBundle. _reef is cleared along with the bundle, but the user
    /// hotspot and tour lists are left as they are.
    /// </summary>
    public void DestroyReefBundle()
    {
        if (_reefBundle != null)
        {
            _reefBundle.Unload(true);
            _reefBundle = null;
            _reef = null;
        }
    }

    /// <summary>
    /// Unloads the picture bundle and the objects loaded from it; the reef bundle and _reef are not
    /// touched.
    /// </summary>
    public void DestroyPicsBundle()
    {
        if (_pictureBundle != null)
        {
            _pictureBundle.Unload(true);
            _pictureBundle = null;
        }
    }

    public bool IsEmptyReefBundle()
    {
        return (_reefBundle == null);
    }

    /// <summary>
    /// Verifies that the type and name of the reefbundle matched the one currently stored in this ReefBundle Instance
    /// For now, we only have to worry about Medium Res And High Res Fbx bundles, but there are more types
    /// </summary>
    /// <param name="reefBundleType">Reef bundle type.(High or medium res)</param>
    /// <param name="reefId">Reef identifier.</param>
    public bool IsEqualReefBundle(ReefBundleTypes reefBundleType, string reefId)
    {
        // An empty reef slot returns false for every type, including ImageBundle, so a held
        // picture bundle is only recognized while a reef bundle is also held.
        if (IsEmptyReefBundle())
        {
            if (Debug.isDebugBuild) Debug.Log("IsEqualReefBundle : the reefBundle is null");
            return false;
        }

        if (Debug.isDebugBuild)
            Debug.Log("IsEqualReefBundle(" + reefBundleType.ToString() + ", " + reefId + ") checked against reefbundle name = " + _reefBundle.name);

        bool result = false;
        // Reef types must match both the stored name and thisBundleType; the picture bundle is
        // matched by name only.
        if (reefBundleType == ReefBundleTypes.HighResReefBundle)
        {
            result = (_reefBundle.name == reefId + "_HighRes") && reefBundleType == thisBundleType;
        }
        else if (reefBundleType == ReefBundleTypes.MediumResReefBundle)
        { 
            result = (_reefBundle.name == reefId + "_MedRes") && reefBundleType == thisBundleType;
        }
        else if (reefBundleType == ReefBundleTypes.ImageBundle)
        {
            result = (_pictureBundle != null && _pictureBundle.name == reefId + "_Pics");
        }
        else
        {
            result = false;
        }
        
        return result;
    }

    /// <summary>
    /// Loads every GameObject in the reef bundle and returns the first one as the main prefab;
    /// which object comes first depends on the bundle's contents.
    /// </summary>
    public UnityEngine.Object GetMainAssetFromReefBundle()
    {
        if (Debug.isDebugBuild)
            Debug.Log("ReefBundle.cs:: GetMainAssetFromReefBundle: _reef.medResFBX=" + _reef.medResFBX + "      _reef.highResFBX=" + _reef.highResFBX);

        if (_reefBundle)
        {
            UnityEngine.Object[] assets = null;
            try
            {
                // If loading throws, the error is logged even in release builds and null is
                // returned.
                assets = _reefBundle.LoadAll(typeof(GameObject));
            }
            catch (Exception e)
            {
                Debug.LogError("Error with loading GameObjects from Asset Bundle " + _reefBundle.name + ":\n" + e.Message);
                return null;
            }

            foreach (UnityEngine.Object asset in assets)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Found Object in Bundle: " + asset.name);
            }

            // The loop above only logs names; the choice is simply index 0.
            UnityEngine.Object asset2 = assets[0];

            if (!asset2)
            {
                if (Debug.isDebugBuild)
                    Debug.LogWarning("Could not load asset with index [0] from bundle -- there may have been naming inconsistencies between the fbx used to create the bundle and the name in reef.xml (used in the bundle)");
                return null;
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Name of main Prefab: " + asset2.name);
                return asset2;
            }
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("_reefBundle was null!");
        }

        return null;
    }

    /// <summary>
    /// reefBundleType is ignored, so this checks only the reef bundle and never the picture bundle.
    /// </summary>
    public bool HasReefBundleAsset(ReefBundleTypes reefBundleType, string assetName)
    {
        if (_reefBundle != null)
        {
            return _reefBundle.Contains(assetName);
        }

        return false;
    }

    /// <summary>
    /// Images are stored in bundles as raw byte text assets and decoded here. The 4x4 texture is
    /// only a placeholder, because LoadImage resizes it to the decoded image.
    /// </summary>
    public Texture2D LoadTexture2DFromReefBundle(ReefBundleTypes reefBundleType, string textureName)
    {
        if (Debug.isDebugBuild)
            Debug.Log("Call to LoadTexture2DFromReefBundle (" + reefBundleType.ToString() + ", " + textureName + ")");

        // The reef bundle must be held even for ImageBundle requests, because that check comes
        // before the text lookup that would read the picture bundle.
        if (_reefBundle != null)
        {
            Texture2D result = new Texture2D(4, 4);

            if (Debug.isDebugBuild)
                Debug.Log("1 Load texture asset " + textureName + " from " + reefBundleType.ToString());

            //We no longer have to store textures as asset bundle types..
            TextAsset textAsset = LoadTextFromReefBundle(reefBundleType, textureName);

            if (!textAsset)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("ReefBundle.cs:: LoadTexture2DFromReefBundle(): could not load texture2D text asset " + textureName + " from reef bundle");
            }
            else
            {
                // LoadImage returns false when the bytes are not a decodable image, and null is
                // returned in that case.
                bool didLoadTexture = result.LoadImage(textAsset.bytes);

                if (didLoadTexture)
                {
                    return result;
                }
                else
                {
                    if (Debug.isDebugBuild)
                        Debug.Log("Texture: " + textureName + " could not be loaded");

                    return null;
                }
            }
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("Failure in LoadTexture2DFromReefBunde : reefbundle nulL");
            }
        }
           

        return null;
    }

    /// <summary>
    /// Picks the bundle by type: the medium and high-res types read _reefBundle, and ImageBundle
    /// reads _pictureBundle. The "as" cast gives null when the named asset is not a TextAsset.
    /// </summary>
    public TextAsset LoadTextFromReefBundle(ReefBundleTypes reefBundleType, string textName)
    {
        if (reefBundleType == ReefBundleTypes.MediumResReefBundle || reefBundleType == ReefBundleTypes.HighResReefBundle)
        {
            if (_reefBundle != null)
            {
                return _reefBundle.Load(textName, typeof(TextAsset)) as TextAsset;
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("LoadTextFromReefBundle -- Reef Bundle was null!");
                }
            }
        }
        else if (reefBundleType == ReefBundleTypes.ImageBundle)
        {
            if (_pictureBundle != null)
            {
                if (Debug.isDebugBuild) Debug.Log("2 Load texture asset " + textName + " from " + reefBundleType.ToString());
                return _pictureBundle.Load(textName, typeof(TextAsset)) as TextAsset;
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("LoadTextFromReefBundle -- picture Bundle was null!");
                }
            }
        }
        else
        {
            if (Debug.isDebugBuild)
                Debug.Log("Invalid reef bundle Type");
        }

        return null;
    }

    /// <summary>
    /// Needs a completed load, since both _reef and _hotspots are read. Example: 3 static and 2
    /// user hotspots give an array of 5, with the user ones at indexes 3 and 4.
    /// </summary>
    public ReefConfig.Hotspot[] GetReefHotspots()
    {
        int sCount = _reef.staticHotspots.Count;

        //Convert static hotspots to an array
        ReefConfig.Hotspot[] hotspots = _reef.staticHotspots.ToArray();

        //Resize array to accomodate dynamic hotspots we'll be appending
        System.Array.Resize(ref hotspots, sCount + _hotspots.Count);

        //Add dynamic hotspots to end
        for (int i = 0; i < _hotspots.Count; ++i)
        {
            hotspots[sCount + i] = _hotspots[i];
        }

        return hotspots;
    }

    /// <summary>
    /// An id matches directly or after every "h" in the stored id is replaced by "hot". For
    /// example, a stored "h5" becomes "hot5" and matches a request for "hot5". Static hotspots are
    /// searched first, so a static one wins when both lists share an id.
    /// </summary>
    public ReefConfig.Hotspot FindReefHotspot(string hotspotId, bool staticOnly)
    {
        if (_reef != null)
        {
            List<ReefConfig.Hotspot> serverStatics = reef.staticHotspots;

            //look in static hotspots
            for (int i = 0; i < serverStatics.Count; ++i)
            {
                ReefConfig.Hotspot hotspot = serverStatics[i];

                //Many static hotspot ids in the old CMS are incorrect so we have to replace the "h" for "hot" to match them up
                if (hotspot.id == hotspotId || hotspot.id.Replace("h", "hot") == hotspotId)
                {
                    return hotspot;
                }
            }

            //Look in dynamic user hotspots too, if we're not restricted
            if (!staticOnly)
            {
                // User hotspots go through the same rewritten-id comparison as the static ones.
                for (int i = 0; i < _hotspots.Count; ++i)
                {
                    ReefConfig.Hotspot hotspot = _hotspots[i];

                    if (Debug.isDebugBuild)
                        Debug.LogWarning("hotspot.id = " + hotspot.id + "    hotspotId=" + hotspotId);

                    //Many static hotspot ids in the old CMS are incorrect so we have to replace the "h" for "hot" to match them up
                    if (hotspot.id == hotspotId || hotspot.id.Replace("h", "hot") == hotspotId)
                    {
                        return hotspot;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The file name drops a leading "user_", so "user_42" is saved as "42.xml" in the reef's user
    /// hotspot folder. The file is written before the list is updated, and a hotspot already in the
    /// list is not added again.
    /// </summary>
    public void SaveReefUserHotspot(ReefConfig.Hotspot hotspot)
    {
        string hid = hotspot.id;

        //Strip off user_ in case it was appended
        if (hid.StartsWith("user_"))
        {
            hid = hid.Substring(5);
        }

        string userFolder = ReefConfig.GetUserFolderForHotspot(_reef.id);

        //Make sure the directory exists
        if (!Directory.Exists(userFolder))
        {
            Directory.CreateDirectory(userFolder);
        }

        string hotspotPath = userFolder + Path.DirectorySeparatorChar + hid + ".xml";

        if (Debug.isDebugBuild)
            Debug.Log("SaveHotspot: " + hotspotPath);

        ReefConfig.SaveHotspot(hotspotPath, hotspot);

        if (!_hotspots.Contains(hotspot))
        {
            _hotspots.Add(hotspot);
        }
    }

    /// <summary>
    /// Builds the same path as SaveReefUserHotspot, so a hotspot saved with or without the "user_"
    /// prefix maps to the same file.
    /// </summary>
    public void DeleteReefUserHotspot(ReefConfig.Hotspot hotspot)
    {
        string hid = hotspot.id;

        //Strip off user_ in case it was appended
        if (hid.StartsWith("user_"))
        {
            hid = hid.Substring(5);
        }

        string hotspotPath = ReefConfig.GetUserFolderForHotspot(reef.id) + Path.DirectorySeparatorChar + hid + ".xml";

        if (Debug.isDebugBuild)
            Debug.Log("DeleteHotspot: " + hotspotPath);

        File.Delete(hotspotPath);

        if (_hotspots.Contains(hotspot))
        {
            _hotspots.Remove(hotspot);
        }
    }

    /// <summary>
    /// Chooses the picture source from hotspot.type: "reefbundle" reads from the bundle of the
    /// given type, while "user" and "shared" read files on disk. An unknown type or a missing file
    /// returns the blank 4x4 texture. A failed non-byte bundle load returns a 2x2 blank instead.
    /// </summary>
    public Texture2D LoadReefHotspotTexture(ReefBundleTypes reefBundleType, ReefConfig.Hotspot hotspot, string pictureLink, bool isByteFile = false)
    {
        Texture2D result = new Texture2D(4, 4);

        if (hotspot.type == ASSET_SRC_TYPE_REEF_BUNDLE)
        {
            //Texture is contained in fld
            if (isByteFile)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("3 Load texture asset " + pictureLink + " from " + reefBundleType.ToString());

                // With isByteFile set, the bytes are read straight from the given bundle type.
                // This skips LoadTexture2DFromReefBundle's check that a reef bundle is held.
                TextAsset picBytes = LoadTextFromReefBundle(reefBundleType, pictureLink);

                if (picBytes != null)
                {
                    result.LoadImage(picBytes.bytes);
                }
                else
                {
                    if (Debug.isDebugBuild) Debug.Log("Hotspot picture : " + pictureLink + " not found");
                }
            }
            else
            {
                result = LoadTexture2DFromReefBundle(reefBundleType, pictureLink);

                if (result == null)
                {
                    //Return a blank texture 2d
                    result = new Texture2D(2, 2);
                }
            }
        }
        else if (hotspot.type == ASSET_SRC_TYPE_USER)
        {
            //Degenerate case: Reef images in /User/Custom/Media/Images/<reefAlias>/ 
            char seperator = Path.DirectorySeparatorChar;
            string hotspotPicsDir = ReefConfig.GetUserHotspotPicturesPathForReef(hotspot.reefAlias);
            // For pictureLink "coral1" this first tries "coral1.jpg" in the reef's user picture
            // folder, then falls back to "coral1.png".
            string picturePath = hotspotPicsDir + seperator + pictureLink + ".jpg";

            //Attempt to load low res texture
            if (!File.Exists(picturePath))
            {
                picturePath = hotspotPicsDir + seperator + pictureLink + ".png";
            }

            if (File.Exists(picturePath))
            {
                result = _LoadTextureFromImagePath(picturePath);
            }
        }
        else if (hotspot.type == ASSET_SRC_TYPE_SHARED)
        {
            //Degenerate case: Reef images in /User/Custom/Media/Images/Shared/<reefAlias>/
            char seperator = Path.DirectorySeparatorChar;
            // The shared folder is resolved from both the reef alias and the hotspot id, unlike
            // the user folder, which uses only the alias.
            string hotspotPicsDir = ReefConfig.GetSharedHotspotPicturesPathForReef(hotspot.reefAlias, hotspot.id);
            string picturePath = hotspotPicsDir + seperator + pictureLink + ".jpg";

            //Attempt to load low res texture
            if (!File.Exists(picturePath))
            {
                picturePath = hotspotPicsDir + seperator + pictureLink + ".png";
            }

            if (File.Exists(picturePath))
            {
                result = _LoadTextureFromImagePath(picturePath);
            }
        }


        return result; 
    }
    
    /// <summary>
    /// Like GetReefHotspots: static tours come first and user tours are appended, and both _reef
    /// and _tours must be set.
    /// </summary>
    public ReefConfig.Tour[] GetReefTours()
    {
        int sCount = _reef.staticTours.Count;

        ReefConfig.Tour[] tours = _reef.staticTours.ToArray();

        //Resize array to accomodate dynamic tours we'll be appending
        System.Array.Resize(ref tours, sCount + _tours.Count);

        //Append user tours
        for (int i = 0; i < _tours.Count; ++i)
        {
            tours[sCount + i] = _tours[i];
        }

        return tours;
    }
    
    /// <summary>
    /// Tour ids must match exactly; there is no "h" to "hot" rewrite as there is for hotspots.
    /// Static tours are searched first.
    /// </summary>
    public ReefConfig.Tour FindReefTour(string tourId, bool staticOnly)
    {
        if (reef != null)
        {
            List<ReefConfig.Tour> serverStatics = reef.staticTours;

            //look in static tours
            for (int i = 0; i < serverStatics.Count; ++i)
            {
                ReefConfig.Tour tour = serverStatics[i];

                if (tour.id == tourId)
                {
                    return tour;
                }
            }

            //Look in dynamic user tours too, if we're not restricted
            if (!staticOnly)
            {
                for (int i = 0; i < _tours.Count; ++i)
                {
                    ReefConfig.Tour tour = _tours[i];
                    Debug.Log("tour iD: " + tour.id + " " +tourId);
                    if (tour.id == tourId)
                    {
                        return tour;
                    }
                }
            }
        }

        return null;
    }
    
    /// <summary>
    /// Uses the same "user_" stripping and save-then-add order as SaveReefUserHotspot, but with the
    /// tour folder.
    /// </summary>
    public void SaveReefUserTour(ReefConfig.Tour tour)
    {
        string tId = tour.id;
        
        //Strip off user_ in case it was appended
        if (tId.StartsWith("user_"))
        {
            tId = tId.Substring(5);
        }
        
        string userFolder = ReefConfig.GetUserFolderForTour(reef.id);
        
        //Make sure the directory exists
        if (!Directory.Exists(userFolder))
        {
            Directory.CreateDirectory(userFolder);
        }
        
        string tourPath = userFolder + Path.DirectorySeparatorChar + tId + ".xml";
        
        if (Debug.isDebugBuild)
            Debug.Log("SaveTour: " + tourPath);
        
        ReefConfig.SaveTour(tourPath, tour);
        
        if (!_tours.Contains(tour))
        {
            _tours.Add(tour);
        }
    }

    /// <summary>
    /// Builds the same path as SaveReefUserTour, deletes the file, then removes the tour from the
    /// list.
    /// </summary>
    public void DeleteReefUserTour(ReefConfig.Tour tour)
    {
        string tId = tour.id;

        //Strip off user_ in case it was appended
        if (tId.StartsWith("user_"))
        {
            tId = tId.Substring(5);
        }

        string tourPath = ReefConfig.GetUserFolderForTour(reef.id) + Path.DirectorySeparatorChar + tId + ".xml";

        if (Debug.isDebugBuild)
            Debug.Log("DeleteTour: " + tourPath);

        File.Delete(tourPath);

        if (_tours.Contains(tour))
        {
            _tours.Remove(tour);
        }
    }

    /// <summary>
    /// Works like LoadReefHotspotTexture, except that bundle pictures always come from the image
    /// bundle. The non-byte path also needs a reef bundle to be held, because it goes through
    /// LoadTexture2DFromReefBundle.
    /// </summary>
    public Texture2D LoadReefTourTexture(ReefConfig.Tour tour, string pictureLink, bool isByteFile = false)
    {
        Texture2D result = new Texture2D(4, 4);

        if (tour.type == ASSET_SRC_TYPE_REEF_BUNDLE)
        {
            //Texture is contained in fld
            if (isByteFile)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("4 Load texture asset " + pictureLink + " from " + ReefBundleTypes.ImageBundle.ToString());
                
                TextAsset picBytes = LoadTextFromReefBundle(ReefBundleTypes.ImageBundle, pictureLink);
                if (picBytes != null)
                {
                    result.LoadImage(picBytes.bytes);
                }
            }
            else
            {
                if (Debug.isDebugBuild)
                    Debug.Log("4 Load texture asset " + pictureLink + " from " + ReefBundleTypes.ImageBundle.ToString());
                
                result = LoadTexture2DFromReefBundle(ReefBundleTypes.ImageBundle, pictureLink);
                
                if (result == null)
                {
                    result = new Texture2D(2, 2);
                }
            }
        }
        else if (tour.type == ASSET_SRC_TYPE_USER)
        {
            //Degenerate case: Reef images in /User/Custom/Media/Images/<reefAlias>/ 
            char seperator = Path.DirectorySeparatorChar;
            // Tries pictureLink + ".jpg" in the user tour picture folder first and falls back to
            // ".png".
            string tourPicsDir = ReefConfig.GetUserTourPicturesPathForReef(tour.reefAlias);
            string picturePath = tourPicsDir + seperator + pictureLink + ".jpg";
            
            //Attempt to load low res texture
            if (!File.Exists(picturePath))
            {
                picturePath = tourPicsDir + seperator + pictureLink + ".png";
            }
            
            if (File.Exists(picturePath))
            {
                result = _LoadTextureFromImagePath(picturePath);
            }
        }
        else if (tour.type == ASSET_SRC_TYPE_SHARED)
        {
            //Degenerate case: Reef images in /User/Custom/Media/Images/Shared/<reefAlias>/
            char seperator = Path.DirectorySeparatorChar;
            // The shared tour folder is resolved from the reef alias and the tour id.
            string tourPicsDir = ReefConfig.GetSharedTourPicturesPathForReef(tour.reefAlias, tour.id);
            string picturePath = tourPicsDir + seperator + pictureLink + ".jpg";
            
            //Attempt to load low res texture
            if (!File.Exists(picturePath))
            {
                picturePath = tourPicsDir + seperator + pictureLink + ".png";
            }
            
            if (File.Exists(picturePath))
            {
                result = _LoadTextureFromImagePath(picturePath);
            }
        }
        
        return result;
    }
    
    /// <summary>
    /// Callers check that the file exists before calling. The whole file is read into memory, and
    /// the sampling settings are applied before LoadImage resizes the 4x4 placeholder to the image.
    /// </summary>
    protected Texture2D _LoadTextureFromImagePath(string picturePath)
    {
        if (Debug.isDebugBuild)
            Debug.Log("ReefBundle.cs:: _LoadTextureFromImagePath(): Attempting to load textures for images from path:" + picturePath);

        byte[] fileData = File.ReadAllBytes(picturePath);
        Texture2D tex = new Texture2D(4, 4);
        tex.filterMode = FilterMode.Trilinear;
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.anisoLevel = 4;
        tex.LoadImage(fileData);
        return tex;
    }

    /// <summary>
    /// Both the reef bundle and the picture bundle are unloaded here.
    /// </summary>
    void OnDestroy()
    {
        // Unity calls this when the component or its GameObject is destroyed, so both bundles and
        // every object loaded from them are released together.
        DestroyReefBundle();
        DestroyPicsBundle();
    }
}
