/*
 * Drives a license-manager screen that lists reefs grouped by region and subregion, shows each
 * reef's license and download state, and starts, tracks and cancels reef bundle downloads. Start
 * loads the region data, sorts it by localized title and, for non-guests, builds a left column of
 * region and subregion items named with their data ids. Selecting a subregion fills a right column
 * with one item per reef. Visible state lives in which child icons of each item are active, and
 * the filters, download handlers and counters all read and write those same child indices, so the
 * prefab child order is a shared contract. currentRegion and currentSubregion index into
 * regionItems and are -1 when nothing is selected. UpdatePositions and UpdateReefPosition must run
 * after any show, hide or sort to restack the items.
 */
using UnityEngine;
using System.Collections.Generic;

public class LicenseManager : MonoBehaviour 
{
    /// <summary>
    /// OnReefActivateClick builds the activation question as dialogQuestion1 + reef name +
    /// dialogQuestion2; the other dialog strings fill the offline, guest and register popups. All
    /// are static, so every instance shares them.
    /// </summary>
    public static string dialogQuestion1 = null;
    public static string dialogQuestion2;
    public static string dialogDownloadError;
    public static string dialogActivateReefGuest;
    public static string dialogRegister;
    public static string dialogOfflineRequest;
    /// <summary>
    /// Shared id of the reef last targeted by an activate or cancel click. OnDownloadCancel resets
    /// it to null once no download for that reef remains.
    /// </summary>
    public static string reefId = null;
    /// <summary>
    /// Set by OnReefDownloadCancelClick and kept true by OnDownloadCancel only while AppConfig
    /// still reports a download for reefId.
    /// </summary>
    public static bool cancel = false;

    public GameObject regionItemPrefab;
    public GameObject subregionItemPrefab;
    public GameObject regionContainer;
    public GameObject goRightContainer;
    public GameObject goTitleContainer;
    public UILabel lblSubRegion;

    public GameObject reefItemPrefab;
    public GameObject reefContainer;
    public UILabel lblReefCount;

    public GameObject goPopUpQuestion;
    public UILabel popUpQuestionText;
    public GameObject goPopUpHint;
    public UILabel popUpHintText;
    public UILabel popUpHintButtonYes;

    public UISprite icoCircleActivate;
    public UISprite icoCircleDive;

    /// <summary>
    /// A filter button shows as on when its normal colour is buttonBlueHover and as off when it is
    /// buttonBlueNormal.
    /// </summary>
    public SwitchObjectsColour sprFilterActivate;
    public SwitchObjectsColour sprFilterDive;
    public SwitchObjectsColour sprFilterDownload;
    public SwitchObjectsColour sprFilterUpdate;

    public string requestedReef;
    public GameObject goSettings;

    /// <summary>
    /// Loaded and sorted in Start. When the items are created, regionItems[i] and its subregions[j]
    /// line up index for index with regions.regions[i] and its subRegions[j], and UpdateCounter
    /// relies on that pairing.
    /// </summary>
    ReefConfig.Regions regions;
    /// <summary>
    /// Region items in display order, each holding its own subregion items; currentRegion and
    /// currentSubregion index this list.
    /// </summary>
    List<RegionSubregionGameObject> regionItems;
    /// <summary>
    /// Holds only the reef items of the selected subregion. Each item is named with its reef id,
    /// which is how the download and activation handlers find it; reefs not shown here get no icon
    /// updates.
    /// </summary>
    List<GameObject> reefItems;
    GameObject appConfigObject;
    AppConfig appConfig;
    RegionBundle regionBundle;

    string buttonBlueNormal;
    string buttonBlueHover;

    /// <summary>
    /// -1 means no selection. prevRegion holds the region that was selected before the latest
    /// region click, and OnSubregionArrowContainerClick compares it to decide whether a click
    /// closes the open subregion.
    /// </summary>
    int currentRegion = -1;
    int prevRegion = -1;
    int currentSubregion = -1;
    /// <summary>
    /// With all four filters off, or all four on, every reef is shown; any other mix shows only
    /// reefs that match at least one active filter.
    /// </summary>
    bool filterActivate = false;
    bool filterDive = false;
    bool filterDownload = false;
    bool filterUpdate = false;
    /// <summary>
    /// Set once the left column has been built, so that a later OnLogin does not create the items a
    /// second time.
    /// </summary>
    bool init = false;

    /// <summary>
    /// Looked up by name in Start; OnOpenLicenseManager and OnCloseLicenseManager toggle it.
    /// </summary>
    GameObject divingTool = null;

    /// <summary>
    /// Pairs a region item with its subregion items in the same order as its subRegions list, so a
    /// subregion can be reached by region index and subregion index.
    /// </summary>
    public class RegionSubregionGameObject
    {
        public GameObject go;
        public List<GameObject> subregions = new List<GameObject>();

        public RegionSubregionGameObject(GameObject gameObj) { go = gameObj; }
    }

    /// <summary>
    /// Registers every listener first, then loads and sorts the region data. The left column is
    /// built from the sorted lists, so the sort must come before CreateLeftContainerItems. Guests
    /// get no items here; OnLogin builds them later.
    /// </summary>
    void Start() 
    {
        regionItems = new List<RegionSubregionGameObject>();
        reefItems = new List<GameObject>();
        appConfigObject = GameObject.Find("App Config");
        appConfig = appConfigObject.GetComponent<AppConfig>();
        regionBundle = appConfigObject.GetComponent<RegionBundle>();

        buttonBlueNormal = "buttonBlueNormal";
        buttonBlueHover = "buttonBlueHover";

        // Each Add here has a matching Remove in OnDestroy, which keeps AppConfig and the static
        // screens from calling back into a destroyed component.
        GUIConfig.AddOnLanguageChangeListener(OnLanguageChange);
        LoginScreen.AddOnLoginListener(OnLogin);

        appConfig.AddDownloadStartListener(OnDownloadStart);
        appConfig.AddDownloadProgressListener(OnDownloadProgress);
        appConfig.AddDownloadCompleteListener(OnDownloadComplete);
        appConfig.AddDownloadErrorListener(OnDownloadError);
        appConfig.AddDownloadCancelListener(OnDownloadCancel);

        GUIConfig.AddOnLanguageChangeListener(OnLanguageChange);
        appConfig.AddBuyReefLicenseSuccessListener(OnActivateSuccess);
        ProfileInfoScreen.AddOnLogoutListener(OnLogout);

        // Times only the data load; the result is printed in debug builds.
        float t1 = Time.realtimeSinceStartup;

        // Just a flag for loading xml or your xml asset file
        bool isFromXmlFile = false;

        // With the flag false, the asset branch always runs; the XML branch would cast the loaded
        // BasicRegions to ReefConfig.Regions.
        if (isFromXmlFile)
            regions = (ReefConfig.Regions)XMLUtil.LoadXmlFromResources<BasicRegions>("regions");
        else
            regions = AssetUtil.LoadRegionsFromAsset("regionsData");

        float t2 = Time.realtimeSinceStartup - t1;

        // Debug time
        if (Debug.isDebugBuild)
            Debug.Log("Loading Regions data from " + (isFromXmlFile ? "XML" : "Asset") + " took "+ t2 +" seconds");

        // Items are created in list order, so this sort fixes the top-to-bottom order of regions,
        // subregions and reefs.
        SortListAlphabetically();

        // init is false on the first Start, so only the role decides here; a guest gets the column
        // later through OnLogin.
        if (appConfig.userRole != AppConfig.LoginStatus.GUEST && !init) CreateLeftContainerItems();

        // Find returns null when no object has this name.
        divingTool = GameObject.Find("Diving Tool");
    }

    /// <summary>
    /// Uses appConfig, which Start assigns, so Start must have run before this component is
    /// destroyed.
    /// </summary>
    void OnDestroy()
    {
        GUIConfig.RemoveOnLanguageChangeListener(OnLanguageChange);
        LoginScreen.RemoveOnLoginListener(OnLogin);

        appConfig.RemoveDownloadStartListener(OnDownloadStart);
        appConfig.RemoveDownloadProgressListener(OnDownloadProgress);
        appConfig.RemoveDownloadCompleteListener(OnDownloadComplete);
        appConfig.RemoveDownloadErrorListener(OnDownloadError);
        appConfig.RemoveDownloadCancelListener(OnDownloadCancel);

        GUIConfig.RemoveOnLanguageChangeListener(OnLanguageChange);
        appConfig.RemoveBuyReefLicenseSuccessListener(OnActivateSuccess);
        ProfileInfoScreen.RemoveOnLogoutListener(OnLogout);
    }

    /// <summary>
    /// Sorts all three levels in place by the title for the current GUIConfig.LangID, using
    /// string.CompareTo. For example, titles "North" and "East" end up as East then North. It does
    /// not touch any item GameObjects already created.
    /// </summary>
    public void SortListAlphabetically()
    {
        // Sort regions alphabetically based on its language content title
        regions.regions.Sort(delegate(ReefConfig.Region x, ReefConfig.Region y)
                                        {
                                            ReefConfig.LanguageContent xLang = ReefConfig.GetLanguageContent(x.languages, GUIConfig.LangID);
                                            ReefConfig.LanguageContent yLang = ReefConfig.GetLanguageContent(y.languages, GUIConfig.LangID);

                                            return xLang.title.CompareTo(yLang.title);
                                        }
                             );

        // Sort subregions alphabetically based on its language content title
        foreach (ReefConfig.Region region in regions.regions)
        {
            region.subRegions.Sort(delegate(ReefConfig.SubRegion x, ReefConfig.SubRegion y)
                                     {
                                        ReefConfig.LanguageContent xLang = ReefConfig.GetLanguageContent(x.languages, GUIConfig.LangID);
                                        ReefConfig.LanguageContent yLang = ReefConfig.GetLanguageContent(y.languages, GUIConfig.LangID);

                                        return xLang.title.CompareTo(yLang.title);
                                     }
                                  );

            // Sort reefs alphabetically based on its language content title
            foreach (ReefConfig.SubRegion subregion in region.subRegions)
            {
                subregion.reefs.Sort(delegate(ReefConfig.Reef x, ReefConfig.Reef y)
                                        {
                                            ReefConfig.LanguageContent xLang = ReefConfig.GetLanguageContent(x.languages, GUIConfig.LangID);
                                            ReefConfig.LanguageContent yLang = ReefConfig.GetLanguageContent(y.languages, GUIConfig.LangID);

                                            return xLang.title.CompareTo(yLang.title);
                                        }
                                     );
            }
        }
    }

    /// <summary>
    /// Instantiates the prefab and, when both objects exist, parents it and copies the prefab's
    /// local position, rotation and scale and the parent's layer. If parent is null, the clone is
    /// returned unparented, with none of these values applied.
    /// </summary>
    GameObject AddItem(GameObject parent, GameObject prefab)
    {
        GameObject obj = Instantiate(prefab) as GameObject;

        if (obj != null && parent != null)
        {
            Transform t = obj.transform;
            // Parenting comes first so that the local values that follow are relative to the new
            // parent.
            t.parent = parent.transform;
            t.localPosition = prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
            obj.layer = parent.layer;
        }

        return obj;
    }

    /// <summary>
    /// Shows or hides each reef item by its status icons and then restacks the visible ones.
    /// </summary>
    void FilterReefs()
    {
        foreach (GameObject item in reefItems)
        {
            Transform t = item.transform;

            if ((filterActivate && filterDive && filterDownload && filterUpdate)
              ||(!filterActivate && !filterDive && !filterDownload && !filterUpdate))
            {
                item.SetActive(true);
            }
            else
            {
                // Activate matches the locker icon, Dive the renewal icon, Download the download
                // cloud and Update the update cloud. For example, with only Download on, a locked
                // reef is hidden and an uninstalled, licensed reef shows. Always-accessible reefs
                // never get the renewal icon, so the Dive filter hides them.
                if ((filterActivate && t.GetChild(2).GetChild(0).gameObject.activeSelf)
                  || (filterDive && t.GetChild(3).GetChild(0).gameObject.activeSelf)
                  || (filterDownload && t.GetChild(3).GetChild(3).gameObject.activeSelf)
                  || (filterUpdate && t.GetChild(3).GetChild(1).gameObject.activeSelf))
                {
                    item.SetActive(true);
                }
                else
                {
                    item.SetActive(false);
                }
            }
        }

        // Hidden items keep their slots until this call collapses the gaps.
        UpdateReefPosition();
    }

    /// <summary>
    /// Turns all four filters off and repaints their buttons. It does not call FilterReefs, so
    /// items already hidden stay hidden until the next fill or filter click.
    /// </summary>
    void DeactivateFilter()
    {
        filterActivate = false;
        filterDive = false;
        filterDownload = false;
        filterUpdate = false;

        sprFilterActivate.SetNormalColours(buttonBlueNormal);
        sprFilterActivate.UpdateColor(true);
        sprFilterDive.SetNormalColours(buttonBlueNormal);
        sprFilterDive.UpdateColor(true);
        sprFilterDownload.SetNormalColours(buttonBlueNormal);
        sprFilterDownload.UpdateColor(true);
        sprFilterUpdate.SetNormalColours(buttonBlueNormal);
        sprFilterUpdate.UpdateColor(true);
    }

    /// <summary>
    /// Linear search across every region, subregion and reef for a matching id. It returns the
    /// title in the current language, or an empty string when no reef has that id.
    /// </summary>
    string GetReefName(string reefId)
    {
        foreach (ReefConfig.Region region in regions.regions)
        {
            foreach (ReefConfig.SubRegion subRegion in region.subRegions)
            {
                foreach (ReefConfig.Reef reef in subRegion.reefs)
                {
                    if (reef.id == reefId)
                    {
                        ReefConfig.LanguageContent langContent = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);
                        return langContent.title;
                    }
                }
            }
        }

         return string.Empty;
    }

    /// <summary>
    /// Builds one region item per region and one subregion item per subregion under it, writes
    /// their titles and reef counts, then stacks them and sets init.
    /// </summary>
    void CreateLeftContainerItems()
    {
        // Create region item
        for (int i = 0 ; i < regions.regions.Count; i++)
        {
            ReefConfig.Region region = regions.regions[ i ];
            GameObject regionObj = AddItem(regionContainer, regionItemPrefab);
            // Region and subregion items are named with their data ids. SetCurrentRegion,
            // SetCurrentSubregion and the RegionBundle lookups match on these names.
            regionObj.name = region.id;        // Reference ID
            Transform regionObjTransform = regionObj.transform;
            ReefConfig.LanguageContent langRegion = ReefConfig.GetLanguageContent(region.languages, GUIConfig.LangID);
            // For example, subtitle "abc" and title "xyz" give the label "ABC | XYZ".
            regionObjTransform.GetChild(3).GetComponent<UILabel>().text = langRegion.subtitle.ToUpper() + " | " + langRegion.title.ToUpper();      // Text
            regionItems.Add(new RegionSubregionGameObject(regionObj));

            int countReef = 0;

            // Create subregion item
            foreach (ReefConfig.SubRegion subregion in region.subRegions)
            {
                int available = 0;
                int downloaded = 0;
                int notDownloaded = 0;
                // Child 6 of a region item is its subregion container, which the arrow clicks show
                // and hide.
                GameObject subregionObj = AddItem(regionObjTransform.GetChild(6).gameObject, subregionItemPrefab);
                subregionObj.name = subregion.id;   // Reference ID
                Transform subregionObjTransform = subregionObj.transform;
                ReefConfig.LanguageContent langSubRegion = ReefConfig.GetLanguageContent(subregion.languages, GUIConfig.LangID);
                subregionObjTransform.GetChild(1).GetComponent<UILabel>().text = langSubRegion.title;   // Text
                // Sums every reef in the region for the region's count label in child 4.
                countReef += subregion.reefs.Count;

                // Calculate reef count
                foreach (ReefConfig.Reef reef in subregion.reefs)
                {
                    // A licensed or always-accessible reef counts as downloaded only when its
                    // medium-res, high-res and image bundles are all installed, and otherwise
                    // counts as not downloaded. Any other reef counts as available to activate.
                    // For example, 5 reefs with 2 unlicensed, 1 fully installed and 2 missing a
                    // bundle give 2, 1 and 2.
                    if (appConfig.user.HasReefLicense(reef.id) || appConfig.IsAlwaysAccessibleReef(reef.id))
                    {
                        if (ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.MediumResReefBundle, reef.id) &&
                            ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.HighResReefBundle, reef.id) &&
                            ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.ImageBundle, reef.id))
                            downloaded++;
                        else notDownloaded++;
                    }
                    else available++;
                }

                // A zero count is drawn in the plain lmText colour, and a non-zero count in its
                // category colour.
                if (available <= 0) subregionObjTransform.GetChild(2).GetComponent<SetObjectsColour>().colour = "lmText";
                else subregionObjTransform.GetChild(2).GetComponent<SetObjectsColour>().colour = "lmActivate";

                if (downloaded <= 0) subregionObjTransform.GetChild(3).GetComponent<SetObjectsColour>().colour = "lmText";
                else subregionObjTransform.GetChild(3).GetComponent<SetObjectsColour>().colour = "lmDive";

                if (notDownloaded <= 0) subregionObjTransform.GetChild(4).GetComponent<SetObjectsColour>().colour = "lmText";
                else subregionObjTransform.GetChild(4).GetComponent<SetObjectsColour>().colour = "lmDownload";

                subregionObjTransform.GetChild(2).GetComponent<SetObjectsColour>().SetColours();
                subregionObjTransform.GetChild(3).GetComponent<SetObjectsColour>().SetColours();
                subregionObjTransform.GetChild(4).GetComponent<SetObjectsColour>().SetColours();
                // FillRightContainer later parses these label texts back into numbers, so they
                // must stay plain integers.
                subregionObjTransform.GetChild(2).GetComponent<UILabel>().text = available.ToString();
                subregionObjTransform.GetChild(3).GetComponent<UILabel>().text = downloaded.ToString();
                subregionObjTransform.GetChild(4).GetComponent<UILabel>().text = notDownloaded.ToString();

                // Add subregion to the list of region
                regionItems[i].subregions.Add(subregionObj);
            }

            regionObjTransform.GetChild(4).GetComponent<UILabel>().text = countReef.ToString();
        }

        // Placement needs every item to exist, so it runs after all items are created.
        UpdatePositions();
        init = true;
    }
    
    /// <summary>
    /// Needs currentRegion and currentSubregion to point at the subregion that go represents. It
    /// reads that subregion's counts from its labels, rebuilds the reef items from scratch and
    /// restacks them.
    /// </summary>
    void FillRightContainer(GameObject go)
    {
        // Returns without changes when a second click has just closed the subregion.
        if (currentSubregion < 0) return;

        // Fill information about subregion
        lblSubRegion.text = appConfig.GetComponent<RegionBundle>().GetSubRegionName(go.name);
        lblReefCount.text = regions.regions[currentRegion].subRegions[currentSubregion].reefs.Count.ToString();

        // Set the information of the ring data
        Transform t = go.transform;
        // These values come from the labels written by CreateLeftContainerItems or UpdateCounter,
        // not from a fresh count.
        float available = System.Convert.ToInt32(t.GetChild(2).GetComponent<UILabel>().text);
        float downloaded = System.Convert.ToInt32(t.GetChild(3).GetComponent<UILabel>().text);
        // Despite its name, this holds the total of all three counts and is the denominator for
        // both rings.
        float notDownloaded = available + downloaded + System.Convert.ToInt32(t.GetChild(4).GetComponent<UILabel>().text);
        // The dive ring is filled to the activate share plus the dive share, so it is drawn
        // stacked past the activate ring. For example, counts 2, 3 and 5 give a total of 10, an
        // activate fill of 0.2 and a dive fill of 0.5.
        float activateRatio = available / notDownloaded;
        float diveRatio = downloaded / notDownloaded;
        icoCircleActivate.fillAmount = activateRatio;
        icoCircleDive.fillAmount = activateRatio + diveRatio;

        // Removed all previously created items
        foreach (GameObject item in reefItems)
            Destroy(item);
        // Destroy takes effect at the end of the frame, so the list is cleared here to stop later
        // loops from touching the old items.
        reefItems.Clear();

        if(Debug.isDebugBuild)
            Debug.Log("LicenseManager.cs:: FillRightContainer(): Iterating over all reefs and updating Licene manager graphics....");
        string xlogStr = string.Empty;
        // Only builds the reef-id list for the debug warning below.
        foreach (ReefConfig.Reef r in regions.regions[currentRegion].subRegions[currentSubregion].reefs)
            xlogStr += r.id + "\n";

        if(Debug.isDebugBuild)
            Debug.LogWarning("ALL REEFS IN LICENSE MANAGER for subregion ("+lblSubRegion.text+"("+lblReefCount.text+"):\n"+xlogStr);

        // Create reef items
        foreach (ReefConfig.Reef reef in regions.regions[currentRegion].subRegions[currentSubregion].reefs)
        {
            // One reef item per reef, in the sorted data order, all visible; the filters were
            // reset by the caller.
            GameObject reefObj = AddItem(reefContainer, reefItemPrefab);
            reefObj.name = reef.id;        // Reference ID
            Transform reefObjTransform = reefObj.transform;
            ReefConfig.LanguageContent langReef = ReefConfig.GetLanguageContent(reef.languages, GUIConfig.LangID);
            reefObjTransform.GetChild(1).GetComponent<UILabel>().text = langReef.title;      // Text

            // Uses the same three-way split as the counters. Installed reefs get the complete
            // circle, plus the renewal icon unless they are always accessible. Licensed reefs that
            // are not installed get the empty circle and either download progress or the download
            // cloud. Unlicensed reefs get the locker.
            if (appConfig.user.HasReefLicense(reef.id) || appConfig.IsAlwaysAccessibleReef(reef.id))
            {
                if (ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.MediumResReefBundle, reef.id) &&
                    ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.HighResReefBundle, reef.id) &&
                    ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.ImageBundle, reef.id))
                {
                    if (!appConfig.IsAlwaysAccessibleReef(reef.id))
                        reefObjTransform.GetChild(3).GetChild(0).gameObject.SetActive(true);                // Diving tools renewal icon
                    reefObjTransform.GetChild(2).GetChild(1).gameObject.SetActive(true);                    // Complete circle icon
                    
                    // An installed reef that is still downloading activates the whole action group
                    // in child 3. Otherwise the update cloud appears only when
                    // ReefBundleVersioning reports a newer version.
                    if(appConfig.GetIfReefIsDownloading(reef.id, "reef")) 
                        reefObjTransform.GetChild(3).gameObject.SetActive(true);
                    else if(ReefBundleVersioning.GetIfNewerVersionAvailable(reef.id))
                    {
                        reefObjTransform.GetChild(3).GetChild(1).gameObject.SetActive(true);                    // Update cloud icon
                        
                        if(Debug.isDebugBuild)
                            Debug.Log("ReefConfig.GetIfNewerVersionAvailable(reef.id) = "+ReefBundleVersioning.GetIfNewerVersionAvailable(reef.id)+"    reef.id="+reef.id);
                    }
                }
                else
                {
                    reefObjTransform.GetChild(2).GetChild(2).gameObject.SetActive(true);                    // Empty circle icon

                    if (appConfig.GetIfReefIsDownloading(reef.id, "reef"))
                        reefObjTransform.GetChild(3).GetChild(2).gameObject.SetActive(true);                // Download progress icon
                    else
                        reefObjTransform.GetChild(3).GetChild(3).gameObject.SetActive(true);                // Download cloud icon
                }
            }
            else
            {
                reefObjTransform.GetChild(2).GetChild(0).gameObject.SetActive(true);                        // Locker icon
            }

            // Tracked in reefItems so that the download handlers, filters and sorting can find it.
            reefItems.Add(reefObj);
            reefObj.SetActive(true);
        }

        UpdateReefPosition();
    }

    /// <summary>
    /// Restacks the left column in two passes. The first pass places each region one regionHeight
    /// below the previous one and stacks the subregions of expanded regions. The second pass pushes
    /// the region after an expanded one down past its subregions.
    /// </summary>
    void UpdatePositions()
    {
        // Nothing to place before CreateLeftContainerItems has run.
        if (regionItems.Count <= 0) return;

        // Rearrange region items
        int regionHeight = regionItemPrefab.GetComponent<UIWidget>().height;
        int subregionHeight = subregionItemPrefab.GetComponent<UIWidget>().height;

        for (int i = 0; i < regionItems.Count; i++)
        {
            // The first region sits one unit below the container widget's worldCorners[1]; every
            // later region is placed relative to the one before it.
            if (i == 0) 
            {
                regionItems[0].go.transform.localPosition = regionContainer.GetComponent<UIWidget>().worldCorners[1] - Vector3.up;
                regionItems[0].go.SetActive(true);
            }
            else
            {
                regionItems[i].go.transform.localPosition = regionItems[i - 1].go.transform.localPosition - regionHeight * Vector3.up;
                regionItems[i].go.SetActive(true);
            }

            // Rearrange subregion items
            GameObject subregionContainer = regionItems[i].go.transform.GetChild(6).gameObject;

            // A region counts as expanded only when its subregion container is active and has more
            // than one child.
            if (subregionContainer.activeSelf && subregionContainer.transform.childCount > 1)
            {
                for (int j = 0; j < regionItems[i].subregions.Count; j++)
                {
                    GameObject subregion = regionItems[i].subregions[j];

                    if (j == 0)
                    {
                        subregion.transform.localPosition = subregionContainer.GetComponent<UIWidget>().worldCorners[1] - Vector3.up;
                        subregion.SetActive(true);
                    }
                    else
                    {
                        subregion.transform.localPosition = regionItems[i].subregions[j - 1].transform.localPosition - subregionHeight * Vector3.up;
                        subregion.SetActive(true);
                    }
                }
            }
        }

        // Update the next region position
        for (int i = 0; i < regionItems.Count; i++)
        {
            // For example, with regionHeight 40 and subregionHeight 30, an expanded region at y 0
            // with 3 subregions puts the next region at 0 - 40 - 90 = -130. If that next region
            // and the one after it are both collapsed, the one after lands at -170.
            GameObject subregionContainer = regionItems[i].go.transform.GetChild(6).gameObject;

            if (subregionContainer.activeSelf && subregionContainer.transform.childCount > 1)
            {
                if (i + 1 < regionItems.Count)
                {
                    regionItems[i + 1].go.transform.localPosition = regionItems[i].go.transform.localPosition - Vector3.up * regionHeight - Vector3.up * subregionHeight * regionItems[i].subregions.Count;
                }
            }
            else
            {
                // A collapsed region that follows an expanded one was already placed when that
                // previous region was handled, so it is moved here only when the previous region
                // is also collapsed.
                if (i > 0)
                {
                    GameObject prevSubregionContainer = regionItems[i-1].go.transform.GetChild(6).gameObject;
                    if (!prevSubregionContainer.activeSelf) regionItems[i].go.transform.localPosition = regionItems[i - 1].go.transform.localPosition - Vector3.up * regionHeight;
                }
            }
        }
    }

    /// <summary>
    /// Pins the reef container just below the title container, then stacks the active reef items
    /// downward and gives each hidden item the previous item's position.
    /// </summary>
    void UpdateReefPosition()
    {
        // Nothing to stack after FillRightContainer has produced no items.
        if (reefItems.Count <= 0) return;
        
        Vector3 position = reefContainer.transform.position;
        position.y = goTitleContainer.transform.position.y - 0.000001f;
        reefContainer.transform.position = position;

        int reefHeight = reefItemPrefab.GetComponent<UIWidget>().height;
        bool foundFirst = false;

        // Leading hidden items are skipped until the first active item is placed at the top.
        for (int i = 0; i < reefItems.Count; i++)
        {
            if (!foundFirst)
            {
                if (!reefItems[ i ].activeSelf) continue;
                reefItems[i].transform.localPosition = reefContainer.GetComponent<UIWidget>().worldCorners[1] - Vector3.up;
                foundFirst = true;
            }
            else
            {
                // For example, with active A, hidden B and active C, B sits on A and C sits one
                // reefHeight below A, so hidden items leave no gap.
                if (!reefItems[i].activeSelf) reefItems[i].transform.localPosition = reefItems[i - 1].transform.localPosition;
                else reefItems[i].transform.localPosition = reefItems[i - 1].transform.localPosition - reefHeight * Vector3.up;
            }
        }
    }

    /// <summary>
    /// Recounts every subregion from the license and bundle state, repaints its three count labels,
    /// and refreshes the rings if the recounted subregion is the selected one. Region totals in
    /// child 4 are not changed.
    /// </summary>
    void UpdateCounter()
    {
        for (int i = 0 ; i < regions.regions.Count; i++)
        {
            for (int j = 0; j < regions.regions[i].subRegions.Count; j++)
            {
                float available = 0;
                float downloaded = 0;
                float notDownloaded = 0;

                if (Debug.isDebugBuild)
                    Debug.Log("LicenseManager.cs:: UpdateCounter(): Counting Reefs available...");

                // Calculate reef count
                foreach (ReefConfig.Reef reef in regions.regions[i].subRegions[j].reefs)
                {
                    if (appConfig.user.HasReefLicense(reef.id) || appConfig.IsAlwaysAccessibleReef(reef.id))
                    {
                        if (ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.MediumResReefBundle, reef.id) &&
                            ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.HighResReefBundle, reef.id) &&
                            ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.ImageBundle, reef.id))
                            downloaded++;
                        else notDownloaded++;
                    }
                    else available++;
                }

                // Relies on regionItems[i].subregions[j] being the item for
                // regions.regions[i].subRegions[j].
                Transform t = regionItems[i].subregions[j].transform;

                if (available <= 0) t.GetChild(2).GetComponent<SetObjectsColour>().colour = "lmText";
                else t.GetChild(2).GetComponent<SetObjectsColour>().colour = "lmActivate";

                if (downloaded <= 0) t.GetChild(3).GetComponent<SetObjectsColour>().colour = "lmText";
                else t.GetChild(3).GetComponent<SetObjectsColour>().colour = "lmDive";

                if (notDownloaded <= 0) t.GetChild(4).GetComponent<SetObjectsColour>().colour = "lmText";
                else t.GetChild(4).GetComponent<SetObjectsColour>().colour = "lmDownload";

                t.GetChild(2).GetComponent<SetObjectsColour>().SetColours();
                t.GetChild(3).GetComponent<SetObjectsColour>().SetColours();
                t.GetChild(4).GetComponent<SetObjectsColour>().SetColours();
                t.GetChild(2).GetComponent<UILabel>().text = available.ToString();
                t.GetChild(3).GetComponent<UILabel>().text = downloaded.ToString();
                t.GetChild(4).GetComponent<UILabel>().text = notDownloaded.ToString();

                if (currentRegion >= 0 && currentSubregion >= 0)
                {
                    // Compared by name (the subregion id), so the rings follow the selected
                    // subregion even when the loop reaches it through different indices.
                    if (regionItems[ i ].subregions[j].name == regionItems[currentRegion].subregions[currentSubregion].name)
                    {
                        // Update the subregion right information
                        float activateRatio = available / (available + downloaded + notDownloaded);
                        // The counts are floats here, so the ratios are fractional; for example, 1
                        // available out of 4 gives 0.25.
                        float diveRatio = downloaded / (available + downloaded + notDownloaded);
                        icoCircleActivate.fillAmount = activateRatio;
                        icoCircleDive.fillAmount = activateRatio + diveRatio;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sets currentRegion to the index of the region item named like go. If no item matches, the
    /// old value stays.
    /// </summary>
    void SetCurrentRegion(GameObject go)
    {
        for (int i = 0; i < regionItems.Count; i++)
        {
            if (go.name == regionItems[ i ].go.name)
            {
                currentRegion = i;
                break;
            }
        }
    }

    /// <summary>
    /// Searches only within currentRegion, so currentRegion must already be valid. If no subregion
    /// matches, currentSubregion keeps its old value.
    /// </summary>
    void SetCurrentSubregion(GameObject go)
    {
        for (int i = 0; i < regionItems[ currentRegion ].subregions.Count; i++)
        {
            if (go.name == regionItems[currentRegion].subregions[i].name)
            {
                currentSubregion = i;
                break;
            }
        }
    }

    /// <summary>
    /// Builds the left column for a user who was a guest when Start ran; init prevents a second
    /// build.
    /// </summary>
    void OnLogin()
    {
        if (!init) CreateLeftContainerItems();
    }

    /// <summary>
    /// Un-highlights the selected subregion, collapses every region, clears the selection and hides
    /// the right column. The items themselves are kept.
    /// </summary>
    void OnLogout()
    {
        if (currentRegion >= 0 && currentSubregion >= 0)
        {
            Transform t = regionItems[currentRegion].subregions[currentSubregion].transform;
            t.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("lmRegionText");
            t.GetChild(5).GetChild(0).gameObject.SetActive(true);
            t.GetChild(5).GetChild(1).gameObject.SetActive(false);
        }

        // Only the containers are hidden; the positions are not restacked here.
        for (int i = 0; i < regionItems.Count; i++)
        {
            regionItems[i].go.transform.GetChild(6).gameObject.SetActive(false);
        }

        currentRegion = -1;
        currentSubregion = -1;

        goRightContainer.SetActive(false);
    }

    /// <summary>
    /// Switches the matching reef item from the download cloud to the progress icon. Items not
    /// shown in the right column are ignored.
    /// </summary>
    void OnDownloadStart(string itemType, string itemId)
    {
        foreach (GameObject item in reefItems)
        {
            if (item.name == itemId)
            {
                item.transform.GetChild(3).GetChild(2).gameObject.SetActive(true);
                item.transform.GetChild(3).GetChild(3).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The bundle-aware overloads of the start, progress, error and cancel handlers drop the bundle
    /// type and update the reef item the same way.
    /// </summary>
    void OnDownloadStart(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        OnDownloadStart(itemType, itemId);
    }

    /// <summary>
    /// For example, progress 0.456 sets the bar to 0.456 and the label to "45 %", because the cast
    /// to int truncates.
    /// </summary>
    void OnDownloadProgress(string itemType, string itemId, float progress)
    {
        foreach (GameObject item in reefItems)
        {
            if (item.name == itemId)
            {
                item.transform.GetChild(3).GetChild(2).GetChild(0).GetComponent<UIProgressBar>().value = progress;
                item.transform.GetChild(3).GetChild(2).GetChild(1).GetComponent<UILabel>().text = (int)(progress * 100) + " %";
            }
        }
    }

    void OnDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress)
    {
        OnDownloadProgress(itemType, itemId, progress);
    }

    /// <summary>
    /// Marks the reef as installed: complete circle and renewal icon on, empty circle and progress
    /// off.
    /// </summary>
    void OnDownloadComplete(string itemType, string itemId, WWW itemDownload)
    {
        foreach (GameObject item in reefItems)
        {
            if (item.name == itemId)
            {
                item.transform.GetChild(2).GetChild(1).gameObject.SetActive(true);
                item.transform.GetChild(2).GetChild(2).gameObject.SetActive(false);
                item.transform.GetChild(3).GetChild(0).gameObject.SetActive(true);
                item.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Medium-res and high-res completions are ignored; only the image bundle's completion recounts
    /// and flips the reef item to installed.
    /// </summary>
    void OnDownloadComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload)
    {
        if (reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle)
        {
            UpdateCounter();
            OnDownloadComplete(itemType, itemId, itemDownload);
        }
    }    

    void OnDownloadError(string itemType, string itemId, string itemUrl, string error)
    {
        foreach (GameObject item in reefItems)
        {
            if (item.name == itemId)
            {
                item.transform.GetChild(3).GetChild(3).gameObject.SetActive(true);
                item.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    void OnDownloadError(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error)
    {
        OnDownloadError(itemType, itemId, itemUrl, error);
    }

    /// <summary>
    /// Restores the download cloud on the matching item after settling the shared cancel state.
    /// </summary>
    void OnDownloadCancel(string itemType, string itemId)
    {
        // Resets the shared cancel request set by OnReefDownloadCancelClick once the last bundle of
        // the reef has reported its cancel.
        cancel = cancel && appConfig.HasDownload(itemType, reefId);
        // Once no download for the reef remains, the shared id is released.
        if (!cancel) reefId = null;

        foreach (GameObject item in reefItems)
        {
            if (item.name == itemId)
            {
                item.transform.GetChild(3).GetChild(3).gameObject.SetActive(true);
                item.transform.GetChild(3).GetChild(2).gameObject.SetActive(false);
            }
        }
    }

    void OnDownloadCancel(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId)
    {
        OnDownloadCancel(itemType, itemId);
    }

    /// <summary>
    /// The reefId parameter hides the static field of the same name. The newly licensed reef is
    /// shown as not installed, with the empty circle and download cloud, and the counters are then
    /// redone.
    /// </summary>
    void OnActivateSuccess(string userId, float credits, string reefId)
    {
        foreach (GameObject item in reefItems)
        {
            if (item.name == reefId)
            {
                Transform t = item.transform;
                t.GetChild(2).GetChild(2).gameObject.SetActive(true);
                t.GetChild(2).GetChild(0).gameObject.SetActive(false);
                t.GetChild(3).GetChild(3).gameObject.SetActive(true);
            }
        }
        
        UpdateCounter();
    }

    /// <summary>
    /// Rewrites the region and subregion titles in the new language, collapses everything, re-sorts
    /// the item lists by their new labels, clears the selection, hides the right column, and
    /// renames, re-sorts and restacks the reef items.
    /// </summary>
    void OnLanguageChange()
    {
        // Un-highlights the selected subregion before the selection is cleared below.
        if (currentRegion >= 0 && currentSubregion >= 0)
        {
            Transform t = regionItems[currentRegion].subregions[currentSubregion].transform;
            t.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("lmRegionText");
            t.GetChild(5).GetChild(0).gameObject.SetActive(true);
            t.GetChild(5).GetChild(1).gameObject.SetActive(false);
        }

        for (int i = 0; i < regionItems.Count; i++)
        {
            // Update region title
            ReefConfig.LanguageContent regionLang = ReefConfig.GetLanguageContent(regions.regions[i].languages, GUIConfig.LangID);
            // Titles are taken from regions.regions[i] before the item lists are re-sorted, so
            // this step depends on the index pairing still holding.
            regionItems[i].go.transform.GetChild(3).GetComponent<UILabel>().text = regionLang.title;

            for (int j = 0; j < regionItems[i].subregions.Count; j++)
            {
                // Update subregion title
                ReefConfig.LanguageContent subregionLang = ReefConfig.GetLanguageContent(regions.regions[i].subRegions[j].languages, GUIConfig.LangID);
                regionItems[i].subregions[j].transform.GetChild(1).GetComponent<UILabel>().text = subregionLang.title;
            }

            // Every region is collapsed, so UpdatePositions will stack them as closed.
            regionItems[i].go.transform.GetChild(6).gameObject.SetActive(false);
        }

        // Sort this render to make them alphabetical order
        regionItems.Sort(delegate(RegionSubregionGameObject x, RegionSubregionGameObject y)
                            {
                                // Only the GameObject lists are re-sorted; regions.regions keeps
                                // the order set by SortListAlphabetically.
                                string xReg = x.go.transform.GetChild(3).GetComponent<UILabel>().text;
                                string yReg = y.go.transform.GetChild(3).GetComponent<UILabel>().text;

                                return xReg.CompareTo(yReg);
                            }
                        );

        foreach (RegionSubregionGameObject x in regionItems)
        {
            x.subregions.Sort(delegate(GameObject xSubreg, GameObject ySubreg)
                                 {
                                     string xSubReg = xSubreg.transform.GetChild(1).GetComponent<UILabel>().text;
                                     string ySubReg = ySubreg.transform.GetChild(1).GetComponent<UILabel>().text;

                                     return xSubReg.CompareTo(ySubReg);
                                 }
                             );
        }
        
        // The selection is cleared after sorting, because the old indices no longer point at the
        // same items.
        currentRegion = -1;
        currentSubregion = -1;

        // The new order only shows after this restack, because sorting the list does not move any
        // item.
        UpdatePositions();

        goRightContainer.SetActive(false);

        if (currentRegion >= 0 && currentSubregion >= 0)
            lblSubRegion.text = regionItems[currentRegion].subregions[currentSubregion].transform.GetChild(1).GetComponent<UILabel>().text;

        // Update the reef name
        foreach (GameObject item in reefItems)
            item.transform.GetChild(1).GetComponent<UILabel>().text = regionBundle.GetReefName(item.name);

        // Sort it to make them alphabetical order
        reefItems.Sort(delegate(GameObject xReef, GameObject yReef)
                            {
                                string xReefLbl = xReef.transform.GetChild(1).GetComponent<UILabel>().text;
                                string yReefLbl = yReef.transform.GetChild(1).GetComponent<UILabel>().text;

                                return xReefLbl.CompareTo(yReefLbl);
                            }
                        );

        // Reef items were renamed and re-sorted above, so they are restacked in their new order.
        UpdateReefPosition();
    }

    #region NGUI Callback Function

    /// <summary>
    /// Expects subregionContainer to be a direct child of its region item. Clicking the open region
    /// toggles it. Clicking another region collapses the previous one, un-highlights its selected
    /// subregion, hides the right column, clears the subregion selection, and then expands the new
    /// one.
    /// </summary>
    public void OnRegionArrowContainerClick(GameObject subregionContainer, GameObject arrowContainer)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        // Kept so that OnSubregionArrowContainerClick can tell a repeat click within one region
        // from a switch of region.
        prevRegion = currentRegion;
        SetCurrentRegion(subregionContainer.transform.parent.gameObject);

        // Arrow child 0 marks an expanded region and child 1 a collapsed one.
        if (currentRegion == prevRegion)
        {
            if (subregionContainer.activeSelf)
            {
                subregionContainer.SetActive(false);
                arrowContainer.transform.GetChild(1).gameObject.SetActive(true);
                arrowContainer.transform.GetChild(0).gameObject.SetActive(false);
            }
            else
            {
                subregionContainer.SetActive(true);
                arrowContainer.transform.GetChild(0).gameObject.SetActive(true);
                arrowContainer.transform.GetChild(1).gameObject.SetActive(false);
            }
        }
        else
        {
            // No previous region exists on the first click after start, logout or a language
            // change.
            if (prevRegion >= 0)
            {
                Transform prevRegionTrans = regionItems[prevRegion].go.transform;
                prevRegionTrans.GetChild(6).gameObject.SetActive(false);
                prevRegionTrans.GetChild(2).GetChild(0).gameObject.SetActive(false);
                prevRegionTrans.GetChild(2).GetChild(1).gameObject.SetActive(true);

                // currentSubregion still indexes into the previous region at this point, which is
                // why it is used with prevRegion.
                if (currentSubregion >= 0)
                {
                    regionItems[prevRegion].subregions[currentSubregion].transform.GetChild(5).GetChild(0).gameObject.SetActive(true);
                    regionItems[prevRegion].subregions[currentSubregion].transform.GetChild(5).GetChild(1).gameObject.SetActive(false);
                    regionItems[prevRegion].subregions[currentSubregion].transform.GetChild(1).GetComponent<UILabel>().color =
                        GUIConfig.GetColourValue("lmRegionText");
                }

                goRightContainer.SetActive(false);
                currentSubregion = -1;
            }

            // The new region always opens expanded, whatever state its container was in before.
            subregionContainer.SetActive(true);
            arrowContainer.transform.GetChild(0).gameObject.SetActive(true);
            arrowContainer.transform.GetChild(1).gameObject.SetActive(false);
        }

        // Expanding or collapsing changes the heights, so the whole left column is restacked.
        UpdatePositions();
    }

    /// <summary>
    /// Resets the filters, shows the right column, selects the clicked subregion, and either closes
    /// it (on a repeat click) or highlights it. It then fills or skips the right column through
    /// FillRightContainer.
    /// </summary>
    public void OnSubregionArrowContainerClick(GameObject subregion, GameObject arrowContainer)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        // A fresh fill shows all reefs, so the filter buttons are reset to off to match.
        DeactivateFilter();

        if (!goRightContainer.activeSelf) goRightContainer.SetActive(true);

        // Removes the highlight from the old selection before the new one is set.
        if (currentRegion >= 0 && currentSubregion >= 0)
        {
            Transform t = regionItems[currentRegion].subregions[currentSubregion].transform;
            t.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("lmRegionText");
            t.GetChild(5).GetChild(0).gameObject.SetActive(true);
            t.GetChild(5).GetChild(1).gameObject.SetActive(false);
        }

        // Holds the old index so that a click on the already-selected subregion can be detected.
        int tempSubregion = currentSubregion;
        SetCurrentSubregion(subregion);

        // && binds tighter than ||, so this means (prevRegion < 0 and same index) or (same region,
        // same name and same index). For example, the first click in region 0 on subregion 2 goes
        // from -1 to 2 and highlights it; clicking it again matches the second case and closes it.
        if (prevRegion < 0 && (currentSubregion == tempSubregion) ||
           (prevRegion == currentRegion && subregion.name == regionItems[currentRegion].subregions[currentSubregion].name
                && currentSubregion == tempSubregion)
           )
        {
            goRightContainer.SetActive(false);
            arrowContainer.transform.GetChild(0).gameObject.SetActive(true);
            arrowContainer.transform.GetChild(1).gameObject.SetActive(false);
            currentSubregion = -1;
        }
        else
        {
            regionItems[currentRegion].subregions[currentSubregion].transform.GetChild(1).GetComponent<UILabel>().color = 
                GUIConfig.GetColourValue("lmSubregionTextS");
            arrowContainer.transform.GetChild(1).gameObject.SetActive(true);
            arrowContainer.transform.GetChild(0).gameObject.SetActive(false);
        }

        // From here on, later subregion clicks in this region count as repeats of the same region.
        prevRegion = currentRegion;

        // When the click closed the subregion, currentSubregion is -1 and FillRightContainer
        // returns at once.
        FillRightContainer(subregion);
    }

    /// <summary>
    /// Records the reef id and opens a popup chosen by login role: an activation question for
    /// users, an offline request for offline users, and a register hint for guests. Any other role
    /// gets no popup.
    /// </summary>
    public void OnReefActivateClick(GameObject go)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Activate", "What", "Bundle", "Name", GetReefName(go.name));

        // Stored in the shared static so that code reacting to the popup can know which reef was
        // meant.
        reefId = go.name;

        if (appConfig.userRole == AppConfig.LoginStatus.USER)
        {
            PopUpManager.popUpType = PopUpManager.PopUpType.ActivateReefLM;
            popUpQuestionText.text = dialogQuestion1 + GetReefName(go.name) + dialogQuestion2;
            goPopUpQuestion.GetComponent<PopUpManager>().Show();
        }
        else if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
        {
            PopUpManager.popUpType = PopUpManager.PopUpType.OfflineRequest;
            popUpQuestionText.text = dialogOfflineRequest;
            goPopUpQuestion.GetComponent<PopUpManager>().Show();
        }
        else if(appConfig.userRole == AppConfig.LoginStatus.GUEST)
        {
            PopUpManager.popUpType = PopUpManager.PopUpType.ActivateReefGuest;
            popUpHintText.text = dialogActivateReefGuest;
            popUpHintButtonYes.text = dialogRegister;
            // Shifts the hint's Yes button by changing the left anchor's absolute offset of its
            // parent widget.
            popUpHintButtonYes.transform.parent.GetComponent<UIWidget>().leftAnchor.absolute = -155;
            goPopUpHint.GetComponent<PopUpManager>().Show();
        }
    }

    /// <summary>
    /// Deletes all three bundles of the reef and switches its item to not installed: empty circle
    /// and download cloud on, complete circle and renewal icon off. It then recounts.
    /// </summary>
    public void OnReefDeleteClick(GameObject go)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Delete", "What", "Bundle", "Name", go.name);

        // The item's name is its reef id, which is what the delete calls take.
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.MediumResReefBundle, go.name);
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.HighResReefBundle, go.name);
        ReefConfig.DeleteInstalledReefBundle(ReefBundle.ReefBundleTypes.ImageBundle, go.name);

        // The icons are flipped directly, because no delete event updates them.
        go.transform.GetChild(2).GetChild(2).gameObject.SetActive(true);
        go.transform.GetChild(2).GetChild(1).gameObject.SetActive(false);
        go.transform.GetChild(3).GetChild(3).gameObject.SetActive(true);
        go.transform.GetChild(3).GetChild(0).gameObject.SetActive(false);
        UpdateCounter();
    }

    /// <summary>
    /// Hides the renewal and update icons and requests the three bundles again in the order
    /// medium-res, high-res, image. The progress icon appears through OnDownloadStart when
    /// AppConfig reports the start.
    /// </summary>
    public void OnReefUpdateClick(GameObject go)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Update", "What", "Bundle");
        go.transform.GetChild(3).GetChild(0).gameObject.SetActive(false);
        go.transform.GetChild(3).GetChild(1).gameObject.SetActive(false);

        // Download the medium-resolution reef bundle
        string url1 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.MediumResReefBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
        // Each bundle gets its own URL and its own download request, tagged with the item type
        // "reef" and the reef id.
        appConfig.DownloadFromWWW(url1, "reef", ReefBundle.ReefBundleTypes.MediumResReefBundle, go.name);

        // Download the high-resolution reef bundle
        string url2 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.HighResReefBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
        appConfig.DownloadFromWWW(url2, "reef", ReefBundle.ReefBundleTypes.HighResReefBundle, go.name);

        // Download the image bundle
        string url3 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.ImageBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
        appConfig.DownloadFromWWW(url3, "reef", ReefBundle.ReefBundleTypes.ImageBundle, go.name);
    }

    /// <summary>
    /// Records a cancel request for this reef in the shared static fields, which OnDownloadCancel
    /// later settles. This method itself calls no download API.
    /// </summary>
    public void OnReefDownloadCancelClick(GameObject go)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_DownloadCancel", "ReefID", go.name);
        
        cancel = true;
        reefId = go.name;

        // Brings back the update cloud if a newer version exists.
        if (ReefBundleVersioning.GetIfNewerVersionAvailable(reefId))
            go.transform.GetChild(3).GetChild(1).gameObject.SetActive(true);        // Show update icon
    }

    /// <summary>
    /// Only online users start the three bundle downloads; offline users and guests are offered to
    /// switch online instead.
    /// </summary>
    public void OnReefDownloadClick(GameObject go)
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Download", "ReefID", go.name);

        // Same bundle order as OnReefUpdateClick: medium-res, high-res, then image. The item only
        // shows as installed after the image bundle completes.
        if (appConfig.userRole == AppConfig.LoginStatus.USER)
        {
            // Download the MR then HR
            string url1 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.MediumResReefBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
            appConfig.DownloadFromWWW(url1, "reef", ReefBundle.ReefBundleTypes.MediumResReefBundle, go.name);
            
            string url2 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.HighResReefBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
            appConfig.DownloadFromWWW(url2, "reef", ReefBundle.ReefBundleTypes.HighResReefBundle, go.name);
            
            string url3 = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.ImageBundle, go.name, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
            appConfig.DownloadFromWWW(url3, "reef", ReefBundle.ReefBundleTypes.ImageBundle, go.name);
        }
        else
        {
           // Reuses the offline-request text with the SwitchOnline popup type.
           PopUpManager.popUpType = PopUpManager.PopUpType.SwitchOnline;
           popUpQuestionText.text = dialogOfflineRequest;
           goPopUpQuestion.GetComponent<PopUpManager>().Show();
        }
    }

    /// <summary>
    /// Toggles the Activate filter, repaints its button and refilters the list. The Dive, Download
    /// and Update handlers below follow the same steps for their own flags.
    /// </summary>
    public void OnFilterActivateClick()
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Filters", "FilterName", "Activate");

        // Toggling twice returns to off; FilterReefs applies the new combination straight away.
        filterActivate = !filterActivate;

        if (filterActivate)
        {
            sprFilterActivate.SetNormalColours(buttonBlueHover);
            sprFilterActivate.UpdateColor(true);
        }
        else
        {
            sprFilterActivate.SetNormalColours(buttonBlueNormal);
            sprFilterActivate.UpdateColor(true);
        }

        FilterReefs();
    }

    public void OnFilterDiveClick()
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Filters", "FilterName", "Dive");

        filterDive = !filterDive;

        if (filterDive)
        {
            sprFilterDive.SetNormalColours(buttonBlueHover);
            sprFilterDive.UpdateColor(true);
        }
        else
        {
            sprFilterDive.SetNormalColours(buttonBlueNormal);
            sprFilterDive.UpdateColor(true);
        }

        FilterReefs();
    }

    public void OnFilterDownloadClick()
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_Filters", "FilterName", "Download");

        filterDownload = !filterDownload;

        if (filterDownload)
        {
            sprFilterDownload.SetNormalColours(buttonBlueHover);
            sprFilterDownload.UpdateColor(true);
        }
        else
        {
            sprFilterDownload.SetNormalColours(buttonBlueNormal);
            sprFilterDownload.UpdateColor(true);
        }

        FilterReefs();
    }

    public void OnFilterUpdateClick()
    {
        if(Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        FlurryEvents.UserClicked("LicenceManager_FiltersUpdate");

        filterUpdate = !filterUpdate;

        if (filterUpdate)
        {
            sprFilterUpdate.SetNormalColours(buttonBlueHover);
            sprFilterUpdate.UpdateColor(true);
        }
        else
        {
            sprFilterUpdate.SetNormalColours(buttonBlueNormal);
            sprFilterUpdate.UpdateColor(true);
        }

        FilterReefs();
    }

    /// <summary>
    /// Hides the diving tool when the license manager opens while the scene at build index 3 is
    /// loaded and the settings panel is closed.
    /// </summary>
    public void OnOpenLicenseManager()
    {
        // divingTool is null if Start found no object with that name, and then SetActive would
        // throw.
        if (Application.loadedLevel == 3 && !goSettings.activeSelf)
        {
            divingTool.SetActive(false);
            FlurryEvents.UserClicked("LicenceManager_OpenInDivingMode");
        }
    }

    /// <summary>
    /// Reverses OnOpenLicenseManager under the same scene and settings conditions.
    /// </summary>
    public void OnCloseLicenseManager()
    {
        if (Application.loadedLevel == 3 && !goSettings.activeSelf)
            divingTool.SetActive(true);
    }

    #endregion
}
