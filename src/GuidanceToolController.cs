using UnityEngine;
using System.IO;
using System.Linq;

public class GuidanceToolController : MonoBehaviour
{
    public GameObject appConfigPrefab;
    public GameObject appObject;
    public GameObject appConfigObject;
    public ReefBundle reefBundle;
    public GameObject mediaViewerObject;
    public BottomBarGuidanceTool bottomBar;
    public UILabel lblReefName;
    public UILabel lblSubregionName;
    public GameObject lengthWidthPrefab;
    public GameObject lengthWidthLinePrefab;
    public GameObject lengthWidthLineEndPrefab;

    private ReefConfig.Reef _reef;
    private const string ERROR_NO_REEFBUNDLE = "MISSING_reefbundle";

    protected void OnReefBundleComplete(ReefBundle.ReefBundleTypes reefBundleTypes, ReefConfig.Reef reef, string reefId)
    {
        float endTime = Time.realtimeSinceStartup;
        if (Debug.isDebugBuild)
        {
            Debug.Log("GuidanceToolController.cs:: OnReefBundleComplete(): Completed Reef Bundle (" + Time.time.ToString("0.00") + "s) - Frame = " + Time.frameCount);
        }

        if (Debug.isDebugBuild && reef != null)
        {
            Debug.Log("GuidanceToolController.cs:: OnReefBundleComplete(): Reef loaded: " + reef.id + " - Frame=" + Time.frameCount);
        }

        if (reef == null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("Reef is null, types (" + reefBundleTypes + ")");
            }
            FlurryEvents.SendDataError(ERROR_NO_REEFBUNDLE, reefId);
            return;
        }

        _reef = reef;
        
        // Set labels
        ReefConfig.LanguageContent reefContent = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);

        if (lblReefName != null)
        {
            lblReefName.text = reefContent.title.ToUpper() + " ";
        }

        if(lblSubregionName != null)
        {
            appObject = GameObject.Find("App Config");
            lblSubregionName.text = appObject.GetComponent<RegionBundle>().GetSubRegionName(reef.subRegionId).ToUpper();    
        }

        ReefBundle appReefBundle = appConfigObject.GetComponent<ReefBundle>();

        // Instantiate the main prefab loaded from the reef bundle
#if UNITY_EDITOR
        bool IS_EDITOR = true;
#else
        bool IS_EDITOR = false;
#endif

        bool isMockupReef = IS_EDITOR && reef.id == "EG_MPN001";

        if (!isMockupReef)
        {
            GameObject mainPrefabFromBundle = appReefBundle.GetMainAssetFromReefBundle() as GameObject;
            if (mainPrefabFromBundle != null)
            {
                GameObject mainPrefabInstance = Instantiate(mainPrefabFromBundle) as GameObject;
                mainPrefabInstance.name = mainPrefabFromBundle.name;
            }
            else if (Debug.isDebugBuild)
            {
                Debug.LogError("GuidanceToolController.cs:: OnReefBundleComplete(): Main Asset Could not be loaded because the main prefab was not found in the bundle. Check naming inconsistencies between the FBX used to create the bundle and the FBX field in reef.xml (in the bundle, exported from the database).");
            }
        }
        else // this is for testing and demoing, just one particular Egypt spot that we will use that does not have any high res stuff
        {
            if (reefBundleTypes == ReefBundle.ReefBundleTypes.MediumResReefBundle)
            {
                Application.LoadLevelAdditive(4);
            }
            else if (reefBundleTypes == ReefBundle.ReefBundleTypes.HighResReefBundle)
            {
                Application.LoadLevelAdditive(5);
            }
        }
        
        Overview.AddOnCalcFinishedListener(OnCalcFinished);

        if (Debug.isDebugBuild)
        {
            Debug.Log("GuidanceToolController:: OnReefBundleComplete(): Invoking OverviewInitLate with 0.1 delay. Frame = " + Time.frameCount);
        }
        Invoke("OverviewInitLate", 0.1f);
    }

    private void OnCalcFinished(Bounds bounds)
    {
        GameObject main = GameObject.Find(Overview.STR_MAIN_MEDRES).gameObject;

        //-- Get original overall bounds of the whole reef
        Bounds origBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
        origBounds.Encapsulate(bounds);
        GameObject mockup = GOTools.getChildGameObjectByName(main, "mblock");
        if (mockup && mockup.renderer) // Add small object stored in it aswell
        {
            origBounds.Encapsulate(mockup.renderer.bounds);  
        }

        //-- Show length and width labels
        float bottomOffset = 10;
        float boundsBBottomY = origBounds.min.y - bottomOffset;

        if (lengthWidthPrefab != null && GameObject.Find("length") == null)
        {
            GameObject instance = Instantiate(lengthWidthPrefab) as GameObject;
            instance.name = "length";
            instance.GetComponent<TextMesh>().text = Mathf.RoundToInt(origBounds.size.x) + " m";

            if (lengthWidthLinePrefab != null)
            {
                GameObject lengthWidthLineInstance = Instantiate(lengthWidthLinePrefab) as GameObject;
                Transform linetransLocal = lengthWidthLineInstance.transform;
                linetransLocal.localPosition = new Vector3(0, 1, 0);
                linetransLocal.localScale = new Vector3(origBounds.size.x, 1, 0.1f);
                linetransLocal.parent = instance.transform;
            }

            if (lengthWidthLineEndPrefab != null)
            {
                GameObject lineEndInstance = Instantiate(lengthWidthLineEndPrefab) as GameObject;
                Transform lineEndTransLocal = lineEndInstance.transform;
                lineEndTransLocal.localRotation = Quaternion.Euler(0, 0, 90);
                lineEndTransLocal.localPosition = new Vector3(-origBounds.size.x / 2 + 0.5f, -lineEndTransLocal.localScale.x / 2 + 1, 0);
                lineEndTransLocal.parent = instance.transform;

                GameObject lineEndInstance2 = Instantiate(lengthWidthLineEndPrefab) as GameObject;
                Transform lineEndTransLocal2 = lineEndInstance2.transform;
                lineEndTransLocal2.localRotation = Quaternion.Euler(0, 0, 90);
                lineEndTransLocal2.localPosition = new Vector3(origBounds.size.x / 2 - 0.5f, -lineEndTransLocal2.localScale.x / 2 + 1, 0);
                lineEndTransLocal2.parent = instance.transform;

            }

            Transform transLocal = instance.transform;
            transLocal.localPosition = new Vector3(origBounds.center.x, boundsBBottomY, origBounds.center.z + origBounds.extents.z + 3);
            transLocal.localRotation = Quaternion.Euler(0, 180, 0);
            instance.transform.parent = main.transform.parent; // same as the reef
        }

        if (lengthWidthPrefab != null && GameObject.Find("width") == null)
        {
            GameObject instance = Instantiate(lengthWidthPrefab) as GameObject;
            instance.name = "width";
            instance.GetComponent<TextMesh>().text = Mathf.RoundToInt(origBounds.size.z) + " m";

            if (lengthWidthLinePrefab != null)
            {
                GameObject lengthWidthLineInstance = Instantiate(lengthWidthLinePrefab) as GameObject;
                Transform linetransLocal = lengthWidthLineInstance.transform;
                linetransLocal.localPosition = new Vector3(0, 1, 0);
                linetransLocal.localScale = new Vector3(origBounds.size.z, 1, 0.1f);
                linetransLocal.parent = instance.transform;
            }

            if (lengthWidthLineEndPrefab != null)
            {
                GameObject lineEndInstance = Instantiate(lengthWidthLineEndPrefab) as GameObject;
                Transform lineEndTransLocal = lineEndInstance.transform;
                lineEndTransLocal.localRotation = Quaternion.Euler(0, 0, 90);
                lineEndTransLocal.localPosition = new Vector3(origBounds.size.z / 2 - 0.5f, -lineEndTransLocal.localScale.x / 2 + 1, 0);
                lineEndTransLocal.parent = instance.transform;

                GameObject lineEndInstance2 = Instantiate(lengthWidthLineEndPrefab) as GameObject;
                Transform lineEndTransLocal2 = lineEndInstance2.transform;
                lineEndTransLocal2.localRotation = Quaternion.Euler(0, 0, 90);
                lineEndTransLocal2.localPosition = new Vector3(-origBounds.size.z / 2 + 0.5f, -lineEndTransLocal2.localScale.x / 2 + 1, 0);
                lineEndTransLocal2.parent = instance.transform;
            }

            Transform transLocal = instance.transform;
            transLocal.localPosition = new Vector3(origBounds.center.x - origBounds.extents.x - 2, boundsBBottomY, origBounds.center.z);
            transLocal.localRotation = Quaternion.Euler(0, 90, 0);
            instance.transform.parent = main.transform.parent; // same as the reef
        }
    }

    protected void OnReefBundleError(ReefBundle.ReefBundleTypes reefBundleType, string error)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("ERROR Reef Bundle: " + error);
        }
    }

    public void OverviewInitLate()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("GuidanceToolController:: OverviewInitLate() - Frame = " + Time.frameCount);
        }

        Overview.Init();
        Overview.AddClickShipListener(OnShipSceneClick);
        Overview.AddClickTourListener(OnShipSceneClick);
        Overview.AddClickHotspotListener(OnShipSceneClick);

        //
        // Setup Reef
        //
        if (bottomBar != null)
        {
            ReefConfig.LanguageContent reefContent = ReefConfig.GetLanguageContent(_reef.languages, GUIConfig.LangID);

            //...set satelite image
            var reefTextureName = Path.GetFileNameWithoutExtension(_reef.sateliteImage);

            Texture2D satelliteImage = reefBundle.LoadTexture2DFromReefBundle(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefTextureName);
            if (satelliteImage == null)
            {
                satelliteImage = new Texture2D(2, 2); // at least give a small texture :)
            }
            
            bottomBar.SetValues(new GpsVector(_reef.lat, _reef.lon), satelliteImage, false, false, _reef.marinepark, _reef.wrecks, _reef.nightdive,
                _reef.fish, _reef.corals, _reef.cave, _reef.bigFish, reefContent.description, reefBundle.GetReefHotspots().ToList(), reefBundle.GetReefTours().ToList(),
                _reef.temperature, _reef.visibility, _reef.currents, _reef.pictures);
        }
    }

    public void OnShipSceneClick(GameObject go, string shipId)
    {
        if (Debug.isDebugBuild) Debug.Log("OnShipSceneClick");
    }

    public void OnSidebarButtonMediaViewerClick()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        }

        FlurryEvents.UserClicked("GuidanceTool_SidebarButtonMediaViewer");
        mediaViewerObject.SetActive(true);
    }

    public void OnLanguageChange()
    {
        ReefConfig.LanguageContent reefContent = ReefConfig.GetLanguageContent(_reef.languages, GUIConfig.LangID);

        // report to flurry
        FlurryEvents.UserClicked("LanguageChange", "Language", GUIConfig.LangID);

        if (bottomBar != null)
        {
            bottomBar.OnLangaugeChange(reefContent.description, _reef.currents);
        }
    }

    // Use this for initialization
    void Start()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("GuidanceToolController:: Start()");
        }

        appObject = GameObject.Find("App Controller");
        appConfigObject = GameObject.Find("App Config");
        if(appConfigObject == null)
        {
            appConfigObject = Instantiate(appConfigPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            appConfigObject.name = appConfigPrefab.name;
            if(Debug.isDebugBuild)
            {
                Debug.LogWarning("App Config Object null!!");
            }
        }
        
        if(appConfigObject != null)
        {
            reefBundle = appConfigObject.GetComponent<ReefBundle>();

            if (Debug.isDebugBuild)
            {
                Debug.Log("reefBundle.IsEmptyReefBundle() = " + reefBundle.IsEmptyReefBundle());
            }

            if (reefBundle.IsEmptyReefBundle() || 
                (reefBundle.thisBundleType != ReefBundle.ReefBundleTypes.HighResReefBundle && Application.loadedLevel == 3) ||
                (reefBundle.thisBundleType != ReefBundle.ReefBundleTypes.MediumResReefBundle && Application.loadedLevel == 2))
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Load Reef Bundle (" + Time.time.ToString("0.00") + "s)");
                }

                AppConfig appConfig = appConfigObject.GetComponent<AppConfig>();
                if (Application.loadedLevel == 2)  // 2=overview, 3=diving
                {
                    if(Debug.isDebugBuild)
                    {
                        Debug.Log("Level=Overview, start loading medium res bundle!");
                    }

                    reefBundle.LoadReefBundleFromWWW(ReefBundle.ReefBundleTypes.MediumResReefBundle, appConfig.reefId, 
                        new ReefBundle.OnLoadBundleCompleteListener(OnReefBundleComplete), new ReefBundle.OnLoadErrorListener(OnReefBundleError), null);
                }
                else if (Application.loadedLevel == 3)
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("Level=Diving, start loading high res bundle!");
                    }

                    reefBundle.LoadReefBundleFromWWW(ReefBundle.ReefBundleTypes.HighResReefBundle, appConfig.reefId,
                        new ReefBundle.OnLoadBundleCompleteListener(OnReefBundleComplete), new ReefBundle.OnLoadErrorListener(OnReefBundleError), null);
                }
                else
                {
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("GuidanceToolController.cs:: Start(): Don't know what reef bundle to load!!!");
                    }
                }
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Reef bundle already loaded, send complete...");
                }
                this.OnReefBundleComplete(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefBundle.reef, reefBundle != null && reefBundle.reef != null ? reefBundle.reef.id : string.Empty);
            }
        }

        ReefLocalization.AddOnSetDialogsCompleteListener(OnLanguageChange);          

        if(Application.loadedLevel == 2) // load medium res
        {
            Overview.tourAtStart = string.Empty; // reset tour
        }
    }
    
    private void OnDestroy()
    {
        ReefLocalization.RemoveOnSetDialogsCompleteListener(OnLanguageChange);
    }
}
