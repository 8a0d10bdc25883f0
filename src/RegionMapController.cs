/*
 * Drives the region map scene. Start finds the UI camera, the app controller and AppConfig
 * (creating AppConfig from a prefab when absent), registers download, bundle, login, language and
 * click listeners, and either loads the region bundle or uses the one already held.
 * OnRegionBundleComplete then builds the map from the region data and places reef and location
 * markers. The selected reef is shared state: currentReef indexes reefMarker for next/previous
 * navigation, while appConfig.reefId names the reef that SetBottomBar shows, that OnLanguageChange
 * retitles, and that the dive-in flow enters after checking for bundle updates and running
 * payments. Download callbacks show the download container and hide it when the last reef download
 * ends, and OnDestroy removes the listeners.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Xml.Serialization;

public class RegionMapController : MonoBehaviour
{
    /// <summary>
    /// Instantiated in Start only when the scene has no object named "App Config".
    /// </summary>
    public GameObject appConfigPrefab;
    public GameObject mapPrefab;
    public GameObject reefwdSpecCoordinatesObject;
    
    /// <summary>
    /// Found in Start by the object name "ReefBundleVersioning"; it stays null when that object is
    /// absent, and OnDiveInClick then skips the update check.
    /// </summary>
    private ReefBundleVersioning bundleVersioning;
    public UILabel lblTitle;
    public UILabel lblSubtitle;
    private bool swipeOff = false;

    public Camera mainCamera;

    public float mapMinDistance = -1.5f;
    public float mapMaxDistance = 4.0f;

    /// <summary>
    /// Found by the name "App Controller" in Start; StartDiveIn sends it the AppStateHasFinished
    /// message.
    /// </summary>
    public GameObject appObject;
    public GameObject appConfigObject;
    public GameObject mapObject;
    public GameObject nguiCameraObject;
    public GameObject downloadsObject;
    public GameObject popUpPayment;
    public GameObject goPopUpHint;
    public GameObject goPopUpQuestion;
    public GameObject unlockDialog;
    

    public UILabel popUpHintText;

    public UILabel popUpQuestionText;

    public AppConfig appConfig;
	public bool bottomBarIsInit = false;

    public GameObject reefTeaserObject;
    public GameObject MediaViewer;
    public BottomBar bottomBar;

    /// <summary>
    /// Delegates to SingletonBehaviour for the shared instance.
    /// </summary>
    public static RegionMapController instance
    {
        get
        {
            return SingletonBehaviour<RegionMapController>.instance;
        }
    }

    /// <summary>
    /// Looks the component up on each access instead of caching it.
    /// </summary>
    public UICamera nguiCamera
    {
        get
        {
            return nguiCameraObject.GetComponent<UICamera>();
        }
    }

    public UIXController uixController
    {
        get
        {
           return gameObject.GetComponent<UIXController>();
        }
    }

    /* Dialogs from Loca Files */
    public static string dialogQuestion1;
    public static string dialogQuestion2;
    /// <summary>
    /// Read by OnReefDownloadComplete as the hint popup text.
    /// </summary>
    public static string dialogAllDownloadsSuccess;
    public static string dialogReefDownload;
    /******************************/

    public GameObject downloadContainerObject
    {
        // Searches the direct children of downloadsObject for one named "DownloadContainer" on
        // each access. It returns null when downloadsObject is missing or has no such child.
        get
        {
            GameObject downloadContainerObject = null;

            if (downloadsObject != null)
            {
                downloadContainerObject = _FindChildByName(downloadsObject, "DownloadContainer");
            }
            return downloadContainerObject;
        }
    }

    /// <summary>
    /// Checks direct children only, not deeper descendants, and returns the first whose name
    /// matches exactly; enumerating a Transform yields its children in hierarchy order.
    /// </summary>
    protected static GameObject _FindChildByName(GameObject parentObject, string childName)
    {
        foreach (Transform trans in parentObject.transform)
        {
            if (trans.name == childName)
            {
                return trans.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Filled by SetupReefMarkers and sorted from highest to lowest world y. currentReef indexes
    /// into this array, so its order drives next/previous navigation.
    /// </summary>
    public MapMarker[] reefMarker;

   
    private string startReefId;

    private GameObject regionMapObject;
    private RegionMap regionMap;

    /// <summary>
    /// Upper bound on the thumbnails SetBottomBar tries to load; pictures beyond the fifth are
    /// ignored.
    /// </summary>
    private int previewImageCount = 5;

    /// <summary>
    /// Index into reefMarker for the selected reef; the next and previous handlers wrap it around
    /// at both ends.
    /// </summary>
    private int currentReef;
    /// <summary>
    /// Kept from OnRegionBundleComplete so OnLanguageChange can retitle the labels; it is null
    /// until the bundle has loaded.
    /// </summary>
    ReefConfig.Region _region;

    /// <summary>
    /// True when the last press started outside any NGUI collider, as tested in Update.
    /// </summary>
    private bool m_firstTouchOnScene = false;
    /// <summary>
    /// Set back to true 0.2 seconds after a release by updateFirstTouchOnSceneDelayed.
    /// </summary>
    private bool m_canSwipe = true;
    private bool m_doOnce;
    public int _currentReef
    {
        get
        {
            return this.currentReef;
        }
    }

    /// <summary>
    /// Moves the map widget by the drag delta in x and y only; z is kept unchanged.
    /// </summary>
    public void OnMapDrag(UIXWidget mapWidget, GameObject dragOverObject, Vector3 dragOverDelta)
    {
        Vector3 oldPos = mapWidget.transform.position;

        mapWidget.transform.position = new Vector3(
            oldPos.x + dragOverDelta.x,
            oldPos.y + dragOverDelta.y,
            oldPos.z
        );
    }

    /// <summary>
    /// Registered as the map widget's scroll listener in OnRegionBundleComplete. The scroll amount
    /// is ignored, and only the distance factor is recomputed.
    /// </summary>
    public void OnMapScroll(UIXWidget mapWidget, float scroll)
    {
        RegionMap m = mapWidget.GetComponent<RegionMap>();
        m.CalcDistanceFactor();
    }

    /// <summary>
    /// Subscribed to the region camera's On_CamUpdate in Start. Every camera update forces a
    /// distance-factor recalculation, but markers are flagged for a refresh only when deltaPos is
    /// non-zero.
    /// </summary>
    private void OnCamUpdate(object source, CamUpdateEventArgs ieA)
    {
        if (mapObject != null)
        {
            RegionMap r = mapObject.GetComponent<RegionMap>();
            r.forceCalcDistFac = true;
            r.CalcDistanceFactor();
            if (ieA.deltaPos != Vector3.zero)
            {
                r.markerForceRefresh = true;
            }
        }
    }

    /// <summary>
    /// The clicked marker and reefId are not used. Diving in goes by appConfig.reefId, which
    /// SetBottomBar sets.
    /// </summary>
    public void OnReefClick(GameObject markerObject, string reefId)
    {
        if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        OnDiveInClick();
    }

    /// <summary>
    /// Passed to the update question popup as its first callback. Queues downloads of the
    /// medium-res, high-res and image bundles for appConfig.reefId, each URL built from the same
    /// server platform and random URL settings. The "reef" item type routes their events to the
    /// OnReefDownload handlers below.
    /// </summary>
    public void UserWantsToUpdateReef()
    {
        string urlToZipfile = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.MediumResReefBundle, appConfig.reefId, appConfig.bundleServerPlattform,appConfig.bundleServerRandomUrl);
        appConfig.DownloadFromWWW(urlToZipfile, "reef", ReefBundle.ReefBundleTypes.MediumResReefBundle, appConfig.reefId);


        string urlToZipfile2 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.HighResReefBundle, appConfig.reefId, appConfig.bundleServerPlattform,appConfig.bundleServerRandomUrl);
        appConfig.DownloadFromWWW(urlToZipfile2, "reef", ReefBundle.ReefBundleTypes.HighResReefBundle, appConfig.reefId);

        string urlToZipfile3 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.ImageBundle, appConfig.reefId, appConfig.bundleServerPlattform,appConfig.bundleServerRandomUrl);
        appConfig.DownloadFromWWW(urlToZipfile3, "reef", ReefBundle.ReefBundleTypes.ImageBundle, appConfig.reefId);

    }

    /// <summary>
    /// Second callback of the update popup: dives in with the bundles already present.
    /// </summary>
    public void UserWantsToDive()
    {
        StartDiveIn();
    }

    /// <summary>
    /// Dives in only when both scene objects exist and no payment is running. It shows the loading
    /// screen, records the enter event, and uses SendMessage to tell the app controller this state
    /// has finished, passing StartGuidance. A running payment shows the payment popup instead, and
    /// missing objects are only logged in debug builds.
    /// </summary>
    public void StartDiveIn()
    {
        if (appConfigObject != null && appObject != null && appConfig.paymentInProgress == false)
        {
            // GameObject.Find returns only active objects, so the loading screen must be active
            // when this runs.
            GameObject loadingScreenObject = GameObject.Find("LoadingScreen");
            loadingScreenObject.GetComponent<SetRandomFullscreenImage>().Show();
            FlurryEvents.OnEnterReef(appConfig.reefId);
            appObject.SendMessage("AppStateHasFinished", "StartGuidance");
        }
        else if (appConfig.paymentInProgress == true)
        {
            if (popUpPayment != null)
            {
                Debug.Log("popup should be shown");
                popUpPayment.GetComponent<PopUpManager>().popUpHintText.text = ReefLocalization.GetDialog("dialogPaymentInProgress");
                // popUpType is static and shared by every PopUpManager, so it is set right before
                // each Show.
                PopUpManager.popUpType = PopUpManager.PopUpType.Default;
                popUpPayment.GetComponent<PopUpManager>().Show();
            }
            else
            {
                Debug.Log("popup should not be shown it is null");
            }
        }

        else
        {
            if (appConfigObject == null)
            {
                if (Debug.isDebugBuild) Debug.Log("diveinclick uselesss, appConfigObject null");
            }
            if (appObject == null)
            {
                if (Debug.isDebugBuild) Debug.Log("diveinclick uselesss, appObject null");
            }
        }

    }

    /// <summary>
    /// When a versioning component exists and reports the current reef as outdated, a question
    /// popup offers an update (UserWantsToUpdateReef) or a dive (UserWantsToDive). Otherwise the
    /// dive starts directly.
    /// </summary>
    public void OnDiveInClick()
    {
        if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod() + " - ReefId: " + appConfig.reefId);

        if (bundleVersioning != null && bundleVersioning.doesReefNeedToBeUpdated(appConfig.reefId) == true)
        {
            popUpQuestionText.text = ReefLocalization.GetDialog("dialogUpdateReef");
            PopUpManager.popUpType = PopUpManager.PopUpType.ReefNeedsUpdate;
            goPopUpQuestion.GetComponent<PopUpManager>().Show(UserWantsToUpdateReef, UserWantsToDive);
        }
        else
        {
            StartDiveIn();
        }


    }

    /// <summary>
    /// Clearing bottomBarIsInit makes SetBottomBar rebuild even when the reef id is unchanged.
    /// </summary>
    public void RefreshBottomBar()
    {
        bottomBarIsInit = false;
        SetBottomBar(appConfig.reefId);
    }

    /// <summary>
    /// In effect it rebuilds whenever reefId differs from the id the bar shows or bottomBarIsInit
    /// is false, since the returnedFromScene clause also needs an uninitialized bar.
    /// </summary>
    public void SetBottomBar(string reefId)
    {
        if (Debug.isDebugBuild) Debug.Log("> SetBottomBar: (returned? " + appConfig.returnedFromScene + ") passed ReefID = " + reefId + " is init : " + bottomBarIsInit + " tryonlinemode " + PopUpManager.tryOnlineMode);
        if ((reefId != bottomBar.reefId) || (appConfig.returnedFromScene && !bottomBarIsInit) || !bottomBarIsInit)
        {
            if (Debug.isDebugBuild) Debug.Log("> SetBottomBar: bottomBar.reefId = " + bottomBar.reefId + "reefID to set: " + reefId + ", appConfig.returnedFromScene = " + appConfig.returnedFromScene + bottomBarIsInit);
            RegionBundle regionBundle = appConfigObject.GetComponent<RegionBundle>();

            ReefConfig.Reef reef;
           
                // After returning from a dive scene the reef data comes from returnedFromReef. The
                // license check, the subregion lookup and the stored ids below still use reefId.
                if (appConfig.returnedFromScene == true)
                {
                    reef = regionBundle.FindRegionReef(appConfig.returnedFromReef);
                    if (Debug.isDebugBuild) Debug.Log("> SetBottomBar: reef = " + reef);

                }
                else
                {
                    reef = regionBundle.FindRegionReef(reefId);
                }

                // Unity's bool conversion also treats a destroyed RegionMap as false.
                if (regionMap)
                {
                    regionMap.resetReturnedFromScene = true;
                }

                bottomBar.GetObjects();

                // When the reef is not in the region bundle nothing is shown and bottomBarIsInit
                // stays false, so the next call tries again.
                if (reef != null)
                {
                    String previewImageFilename = Path.GetFileNameWithoutExtension(reef.previewImage);
                    Texture2D previewImage = regionBundle.LoadTexture2DFromRegionBundle(previewImageFilename);

                    // A reef counts as unlocked when the user holds a license that AppConfig also
                    // reports as valid, or when the reef is always accessible. With no user it
                    // stays locked.
                    bool isUnlocked = false;

                    if (appConfig.user != null)
                    {
                        if ((appConfig.user.HasReefLicense(reefId) && appConfig.UserHasValidReefLicense(reefId)) || appConfig.IsAlwaysAccessibleReef(reefId))
                        {
                            if (Debug.isDebugBuild) Debug.Log("reef " + reefId + " unlocked");
                            isUnlocked = true;
                        }
                        else
                        {
                            // If the user holds a license that AppConfig does not report as valid,
                            // a license request is sent for this one reef, and the bar still shows
                            // the reef as locked on this pass.
                            if (appConfig.user.HasReefLicense(reefId))
                            {
                                appConfig.HttpReefLicenseRequest(appConfig.user.id, new string[] { reefId });
                            }
                            if (Debug.isDebugBuild) Debug.Log("reef " + reefId + " locked");
                        }
                    }

                    ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);
                    ReefConfig.SubRegion subRegion = regionBundle.FindRegionSubRegion(reefId);
                    ReefConfig.LanguageContent subRegionLanguageContent = ReefConfig.GetLanguageContent(subRegion.languages, GUIConfig.LangID);

                    int difficulty = reef.challenge;


                    if (bottomBar != null)
                    {

                        List<Texture2D> previewImages = new List<Texture2D>();

                        // Tries only the first five pictures. Links starting with "Divelogs" are
                        // skipped and missing thumbnails are logged, so the list can hold fewer
                        // than five textures; for example, pictures [a, Divelogs/b, c] give
                        // thumbnails for a and c only.
                        for (int i = 0; i < previewImageCount; i++)
                        {
                            // The 0x0 texture is replaced in size and content by LoadImage;
                            // textures created for skipped slots are never added.
                            Texture2D tex = new Texture2D(0, 0);

                            if (i < reef.pictures.Count)
                            {
                                if (!reef.pictures[i].link.StartsWith("Divelogs"))
                                {
                                    previewImageFilename = Path.GetFileNameWithoutExtension(reef.pictures[i].link);
                                    // Thumbnails are read as raw image bytes from text assets
                                    // named after the picture file plus "_thumb".
                                    TextAsset thumbnailAsset = regionBundle.LoadTextFromRegionBundle(previewImageFilename + "_thumb");

                                    if (thumbnailAsset != null)
                                    {
                                        tex.LoadImage(thumbnailAsset.bytes);
                                        previewImages.Add(tex);
                                    }
                                    else
                                    {
                                        if (Debug.isDebugBuild) Debug.LogError("Thumbnail " + previewImageFilename + "_thumb was not found in " + regionBundle.region.id + " Region Bundle");
                                    }
                                }
                            }
                        }

                        bottomBar.SetValues(reef.id, languageContent.title, previewImage, subRegionLanguageContent.title, isUnlocked, difficulty, reef.pictureCount, reef.hotspotCount, reef.tourCount, false, false, reef.marinepark, reef.wrecks, reef.nightdive, reef.fish, reef.corals, reef.cave, reef.bigFish, reef.entryBeach, reef.entryDayBoat, reef.entrySafariBoat, previewImages, languageContent.excerpt);
                    }

                    // The bar is marked initialized only after a reef was found; then currentReef
                    // and appConfig.reefId follow the reef shown.
                    bottomBarIsInit = true;

                    UpdateCurrentReef(reefId);
                    appConfig.reefId = reefId;
                }


        }
    }

    /// <summary>
    /// Linear search for the first marker with this id; an unknown id leaves currentReef unchanged.
    /// </summary>
    public void UpdateCurrentReef(string reefId)
    {
        for (int i = 0; i < reefMarker.Length; i++)
        {
            if (reefMarker[i].markerId == reefId)
            {
                currentReef = i;
                break;
            }
        }
    }

    /// <summary>
    /// Only "reef" items matter here. The first one activates the download container, and later
    /// starts find it already active.
    /// </summary>
    protected void OnReefDownloadStart(string itemType, string itemId)
    {
        if (itemType == "reef")
        {
            if (downloadContainerObject != null && !downloadContainerObject.activeSelf)
            {
                downloadContainerObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The overloads that take a bundle type drop it and forward to the shorter handler, so both
    /// listener signatures behave alike.
    /// </summary>
    protected void OnReefDownloadStart(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        OnReefDownloadStart(itemType, itemId);
    }

    /// <summary>
    /// Reef progress is received but not displayed here.
    /// </summary>
    protected void OnReefDownloadProgress(string itemType, string itemId, float progress)
    {
        if (itemType == "reef")
        {
        }
    }

    protected void OnReefDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {
        OnReefDownloadProgress(itemType, itemId, progress);
    }

    /// <summary>
    /// Unlike UpdateCurrentReef, it skips null entries; it returns null when no marker has the id.
    /// </summary>
    public MapMarker GetMapMarkerForReef(string reefId)
    {
        for (int i = 0; i < reefMarker.Length; i++)
        {
            if (reefMarker[i] != null)
            {
                if (reefMarker[i].markerId.Equals(reefId))
                {
                    return reefMarker[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The container hides and the success popup shows only when GetDownloadCount("reef") reports
    /// at most one reef download. While more are counted, the container stays visible.
    /// </summary>
    protected void OnReefDownloadComplete(string itemType, string itemId, WWW itemDownload)
    {
        if (itemType == "reef")
        {
            if (appConfig.GetDownloadCount("reef") <= 1)
            {
                if (downloadContainerObject != null)
                {
                    downloadContainerObject.SetActive(false);
                }

                PopUpManager.popUpType = PopUpManager.PopUpType.Default;
                popUpHintText.text = dialogAllDownloadsSuccess;
                goPopUpHint.GetComponent<PopUpManager>().Show();
            }
        }
    }

    protected void OnReefDownloadComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {
        OnReefDownloadComplete(itemType, itemId, itemDownload);
    }

    /// <summary>
    /// Uses the same last-download test as completion, but it only hides the container and shows no
    /// popup.
    /// </summary>
    protected void OnReefDownloadError(string itemType, string itemId, string itemUrl, string error)
    {
        if (itemType == "reef")
        {
            if (appConfig.GetDownloadCount("reef") <= 1)
            {
                if (downloadContainerObject != null)
                {
                    downloadContainerObject.SetActive(false);
                }
            }
        }
    }

    protected void OnReefDownloadError(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error)
    {
        OnReefDownloadError(itemType, itemId, itemUrl, error);
    }

    /// <summary>
    /// The bundle-load listeners are registered in Start and removed in OnDestroy; their bodies are
    /// empty.
    /// </summary>
    protected void OnLoadReefBundleStart(ReefBundle.ReefBundleTypes reefBundleTypes, string reefId)
    {
    }

    protected void OnLoadReefBundleProgress(ReefBundle.ReefBundleTypes reefBundleTypes, string reefId, float progress)
    {

    }

    protected void OnLoadReefBundleComplete(ReefBundle.ReefBundleTypes reefBundleTypes, ReefConfig.Reef reef, string reefId)
    {

    }

    protected void OnLoadReefBundleError(ReefBundle.ReefBundleTypes reefBundleTypes, string reefId, string reefBundleUrl, string error)
    {

    }

    /// <summary>
    /// Adds one marker per reef at its latitude and longitude, passing this controller, then
    /// SetupReefMarkers collects and orders them. This runs after OnRegionBundleComplete has set
    /// the map's corner coordinates.
    /// </summary>
    private void AddReefMarkers(RegionMap map, RegionBundle regionBundle)
    {
        ReefConfig.Reef[] reefs = regionBundle.GetRegionReefs();
        foreach (ReefConfig.Reef reef in reefs)
        {
            map.AddReefMarker(reef.id, reef.lat, reef.lon, regionBundle.FindRegionReef(reef.id), this);
        }

        SetupReefMarkers(map);
    }

    private void SetupReefMarkers( RegionMap map )
    {
        reefMarker = map.GetMapMarker();

        if (reefMarker != null)
        {
            // Sorts in descending world y, so index 0 is the highest marker and Next moves
            // downward; for example, y values 3, 7, 1 become 7, 3, 1.
            Array.Sort(reefMarker, (MapMarker m1, MapMarker m2) =>
            {
                Vector3 m1Pos = m1.gameObject.transform.position;
                return m1Pos.y.CompareTo(m2.gameObject.transform.position.y) * -1;
            });
        }

        // Starts the selection at the configured start reef. If that id is not found, currentReef
        // keeps its previous value, which is 0 on first load.
        UpdateCurrentReef(appConfig.startReefId);

        if (Debug.isDebugBuild) Debug.Log(">>>>>>>>>>>>>>>>>>>>> OnRegionBundleComplete: " + "UpdateCurrentReef(appConfig.startReefId) which is : " + appConfig.startReefId);
    }

    /// <summary>
    /// Adds a marker per location, titled in the current language. It is called after
    /// AddReefMarkers, so FinalizeMapSetup runs once all markers exist.
    /// </summary>
    private void AddLocationMarkers(RegionMap map, RegionBundle regionBundle)
    {
        ReefConfig.Location[] locations = regionBundle.GetRegionLocations();

        foreach (ReefConfig.Location location in locations)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(location.languages, GUIConfig.LangID);

            map.AddLocationMarker(location.id, location.lat, location.lon, languageContent.title, location.isAirport, location.isEcoCamber);
        }

        FinalizeMapSetup(map);
    }

    /// <summary>
    /// Clears any selection and forces a fresh distance-factor calculation with every marker in
    /// place.
    /// </summary>
    private void FinalizeMapSetup(RegionMap map)
    {
        map.SelectMarker(null);

        map.forceCalcDistFac = true;
        map.CalcDistanceFactor();
    }

    /// <summary>
    /// Builds the map for a loaded region. It instantiates the map prefab, hooks up scrolling, sets
    /// geographic and pixel corners with a Mercator projection and the map's pixel size, adds the
    /// markers and fills the title labels. Start calls it directly when the bundle is already
    /// loaded; otherwise it runs as the bundle-load callback.
    /// </summary>
    protected void OnRegionBundleComplete(ReefConfig.Region region)
    {
        _region = region;
        mapObject = Instantiate(mapPrefab) as GameObject;
        mapObject.name = mapPrefab.name;
        // This local shadows the regionMap field; the field is set separately in Start from the
        // object named "Region Map".
        RegionMap regionMap = mapObject.GetComponent<RegionMap>();
        UIXWidget mapWidget = mapObject.GetComponent<UIXWidget>();
        mapWidget.AddScrollListener(OnMapScroll);

        // Runs before the corners are set; FinalizeMapSetup recomputes with the force flag later.
        regionMap.CalcDistanceFactor();
        RegionBundle regionBundle = appConfigObject.GetComponent<RegionBundle>();

        // The corner coordinates come as strings; double.Parse uses the invariant culture and throws
        // on text it cannot read.
        regionMap.latTopRight = double.Parse(region.latTopRight, CultureInfo.InvariantCulture);
        regionMap.lonTopRight = double.Parse(region.lonTopRight, CultureInfo.InvariantCulture);
        regionMap.latBottomLeft = double.Parse(region.latBottomLeft, CultureInfo.InvariantCulture);
        regionMap.lonBottomLeft = double.Parse(region.lonBottomLeft, CultureInfo.InvariantCulture);

        regionMap.pixelLatTopRight = region.pixelLatTopRight;
        regionMap.pixelLonTopRight = region.pixelLonTopRight;
        regionMap.pixelLatBottomLeft = region.pixelLatBottomLeft;
        regionMap.pixelLonBottomLeft= region.pixelLonBottomLeft;


        regionMap.projectionType = RegionMap.ProjectionType.Mercator;

        SVGMap svgMap = mapObject.GetComponent<SVGMap>();
        svgMap.pixelWidth = region.mapWidth;
        svgMap.pixelHeight = region.mapHeight;

        svgMap.mapScale.x *= 16f;
        svgMap.mapScale.y *= 9f;

 
        AddReefMarkers(regionMap, regionBundle);
        AddLocationMarkers(regionMap, regionBundle);

        ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(region.languages, GUIConfig.LangID);
        lblTitle.text = languageContent.title + " ";
        lblSubtitle.text = languageContent.subtitle + " ";

        // The anchors are reset after the text changes so the labels lay out again for the new
        // text.
        lblSubtitle.ResetAndUpdateAnchors();
        lblTitle.ResetAndUpdateAnchors();

    }

    protected void OnRegionBundleError(string error)
    {
        if (Debug.isDebugBuild) Debug.Log("ERROR Region Bundle: " + error);
    }

    /// <summary>
    /// On each press it records whether the press started off the NGUI UI. On release, when
    /// m_doOnce is set, it re-enables swiping after 0.2 seconds.
    /// </summary>
    private void Update()
    {
         if (Input.GetMouseButtonDown(0))
        {
            // m_nguiCamera is set in Start, which runs before the first Update.
            bool c2D = UtilityHelper.checkNGUICollision(m_nguiCamera, Input.mousePosition);
            if (c2D)
            {
                m_firstTouchOnScene = false;
            }
            else
            {
                m_firstTouchOnScene = true;
            }  
        }

        if (Input.GetMouseButtonUp(0) && m_doOnce)
        {
            m_doOnce = false;
            StartCoroutine(updateFirstTouchOnSceneDelayed(0.2f));
        }
    }

    /// <summary>
    /// Waits the given seconds, then sets m_canSwipe; it does not touch m_firstTouchOnScene.
    /// </summary>
    IEnumerator updateFirstTouchOnSceneDelayed( float time )
    {
        yield return new WaitForSeconds(time);
        m_canSwipe = true;
    }

    public void TurnSwipeOn()
    {
        swipeOff = false;
    }

    private Camera m_nguiCamera;

    

    public void OnSwipe()
    {

    }

    /// <summary>
    /// Deselects the current marker, steps back with wrap-around, selects the new marker and moves
    /// the camera to it; for example, with 4 markers, currentReef 0 becomes 3.
    /// </summary>
    public void OnPreviousReefClick()
    {
        if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("RegionMap_NextOrPreviousReefButton", true);

        reefMarker[currentReef].OnDeselect();

        currentReef--;

        if (currentReef < 0)
        {
            currentReef = reefMarker.Length - 1;
        }

        regionMap.SelectMarker(reefMarker[currentReef]);

        reefMarker[currentReef].FocusCamera(0.05f, false);
    }

    /// <summary>
    /// Same as OnPreviousReefClick in the other direction; for example, with 4 markers, currentReef
    /// 3 wraps to 0.
    /// </summary>
    public void OnNextReefClick()
    {
        if (Debug.isDebugBuild) Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("RegionMap_NextOrPreviousReefButton", true);

        reefMarker[currentReef].OnDeselect();

        currentReef++;

        if (currentReef > reefMarker.Length - 1)
        {
            currentReef = 0;
        }

        regionMap.SelectMarker(reefMarker[currentReef]);

        reefMarker[currentReef].FocusCamera(0.05f, false);
    }

    /// <summary>
    /// Order matters here: appConfig must exist before the listeners are added and the region
    /// bundle loads. A bundle that is already loaded calls OnRegionBundleComplete at once, before
    /// the regionMap field below is found.
    /// </summary>
    private void Start()
    {
        nguiCameraObject = GameObject.Find("UI Camera");
        m_nguiCamera = nguiCameraObject.GetComponent<Camera>();
        swipeOff = false;

        appObject = GameObject.Find("App Controller");
        appConfigObject = GameObject.Find("App Config");
        // Creates AppConfig from the prefab only when the scene has none named "App Config". The
        // copy is renamed to the prefab's name so it carries no "(Clone)" suffix.
        if (appConfigObject == null)
        {
            appConfigObject = Instantiate(appConfigPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            appConfigObject.name = appConfigPrefab.name;
        }

        appConfig = appConfigObject.GetComponent<AppConfig>();

		bottomBarIsInit = false;

        startReefId = appConfig.startReefId;

        GameObject regionCamera = GameObject.Find("Region Camera");
        if (regionCamera != null)
        {
            mainCamera = regionCamera.GetComponent<Camera>();
        }

        downloadsObject = GameObject.Find("Downloads");
        GameObject bundleVersioningObject = GameObject.Find("ReefBundleVersioning");
        if (bundleVersioningObject != null)
        {
           bundleVersioning = bundleVersioningObject.GetComponent<ReefBundleVersioning>();
        }

        appConfig.AddDownloadStartListener(OnReefDownloadStart);
        appConfig.AddDownloadProgressListener(OnReefDownloadProgress);
        appConfig.AddDownloadCompleteListener(OnReefDownloadComplete);
        appConfig.AddDownloadErrorListener(OnReefDownloadError);

        ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
        reefBundle.AddLoadBundleStartListener(OnLoadReefBundleStart);
        reefBundle.AddLoadBundleProgressListener(OnLoadReefBundleProgress);
        reefBundle.AddLoadBundleCompleteListener(OnLoadReefBundleComplete);
        reefBundle.AddLoadBundleErrorListener(OnLoadReefBundleError);

        RegionBundle regionBundle = appConfigObject.GetComponent<RegionBundle>();

        // An empty region bundle is fetched by LoadRegionBundleFromWWW for appConfig.regionId,
        // with completion and error routed to the handlers above. Otherwise the region already
        // held is used at once.
        if (regionBundle.IsEmptyRegionBundle())
        {
            regionBundle.LoadRegionBundleFromWWW(appConfig.regionId, new RegionBundle.OnBundleLoadComplete(OnRegionBundleComplete), new RegionBundle.OnLoadError(OnRegionBundleError), null);
        }
        else
        {
            OnRegionBundleComplete(regionBundle.region);
        }

        regionCamera.GetComponent<CameraController>().On_CamUpdate += OnCamUpdate;

        // regionMapObject is null on the first Start, so the lookup by name runs here.
        if (regionMapObject == null)
        {
            regionMapObject = GameObject.Find("Region Map").gameObject;
            regionMap = regionMapObject.GetComponent<RegionMap>();

        }

        LoginScreen.AddOnLoginListener(OnLogin);
        ReefLocalization.AddOnSetDialogsCompleteListener(OnLanguageChange);    

        regionMap.AddOnReefClickListener(OnReefClick);
    }

    /// <summary>
    /// Removes the download, bundle, login, language and reef-click listeners that Start added.
    /// </summary>
    private void OnDestroy()
    {
        appConfig.RemoveDownloadStartListener(OnReefDownloadStart);
        appConfig.RemoveDownloadCompleteListener(OnReefDownloadComplete);
        appConfig.RemoveDownloadProgressListener(OnReefDownloadProgress);
        appConfig.RemoveDownloadErrorListener(OnReefDownloadError);

        

        // The ReefBundle listeners are guarded by the check on appConfigObject; Unity's null check
        // also covers an already destroyed object.
        if (appConfigObject != null)
        {
            ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
            reefBundle.RemoveLoadBundleStartListener(OnLoadReefBundleStart);
            reefBundle.RemoveLoadBundleProgressListener(OnLoadReefBundleProgress);
            reefBundle.RemoveLoadBundleCompleteListener(OnLoadReefBundleComplete);
            reefBundle.RemoveLoadBundleErrorListener(OnLoadReefBundleError);
        }

        LoginScreen.RemoveOnLoginListener(OnLogin);

        ReefLocalization.RemoveOnSetDialogsCompleteListener(OnLanguageChange);

        regionMap.RemoveOnReefClickListener(OnReefClick);

    }

    /// <summary>
    /// After login, it refreshes every reef marker's state and reselects the start reef's marker.
    /// It does nothing while regionMap has not been found.
    /// </summary>
    private void OnLogin()
    {

        if ( regionMap != null )
        {
            foreach ( MapMarker marker in reefMarker )
            {
                regionMap.UpdateMarkerState( marker );

                if (marker.markerId.Equals(appConfig.startReefId) )
                {
                    regionMap.SelectMarker( marker );
                }
            }

            if (Debug.isDebugBuild) Debug.Log("SetBottomBar(" + appConfig.startReefId + ") from RegionMapController.OnLogin()");
        }
    }

    /// <summary>
    /// Finds AppConfig by name again when the reference is missing, then retitles the region labels
    /// and the bottom bar for appConfig.reefId in the current language. Before the region bundle
    /// has loaded, only the lookup runs.
    /// </summary>
    public void OnLanguageChange()
    {
        if (appConfigObject == null)
        {
            appConfigObject = GameObject.Find("App Config").gameObject;
		    appConfig = appConfigObject.GetComponent<AppConfig>();
        }

       
        if (_region == null)
        {
            return;
        }
        ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(_region.languages, GUIConfig.LangID);
        lblTitle.text = languageContent.title + " ";
        lblSubtitle.text = languageContent.subtitle + " ";

        lblSubtitle.ResetAndUpdateAnchors();
        lblTitle.ResetAndUpdateAnchors();

        RegionBundle regionBundle = appConfigObject.GetComponent<RegionBundle>();
        // Uses appConfig.reefId, which SetBottomBar keeps in step with the reef shown.
        ReefConfig.Reef reef = regionBundle.FindRegionReef(appConfig.reefId);
        ReefConfig.LanguageContent reefLanguageContent = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);

        ReefConfig.SubRegion subRegion = regionBundle.FindRegionSubRegion(appConfig.reefId);
        ReefConfig.LanguageContent subRegionLanguageContent = ReefConfig.GetLanguageContent(subRegion.languages, GUIConfig.LangID);

        // set Bottombar
        bottomBar.OnLanguageChange(reefLanguageContent.title, subRegionLanguageContent.title, reefLanguageContent.excerpt);
    }
}
