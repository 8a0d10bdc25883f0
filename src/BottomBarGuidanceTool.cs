/*
 * Drives the bottom information bar of a reef screen, which has three tabs for the reef, a hotspot
 * and a tour. SetValues is called once after Awake. It fills the labels and icon colours, builds
 * the hotspot, tour and picture items from prefabs, lays them out, marks the first hotspot and
 * tour as selected, and starts a picture rebuild. Tab and item click handlers change which
 * description and picture set are shown. They restart DestroyOldAndCreateNewPictures, whose
 * rebuild counter lets only the newest run finish and fire the registered callback. The hotspot
 * lists and the tour lists each hold data and items side by side, indexed by currentHotspot and
 * currentTour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Needs a UIWidget on its own GameObject (read in Awake) and a scene object named "App Config"
/// carrying a ReefBundle.
/// </summary>
public class BottomBarGuidanceTool : MonoBehaviour
{
    /// <summary>
    /// Whichever of the three tab roots is active decides where the description, the pictures and
    /// the language refresh take their data from.
    /// </summary>
    public GameObject goReefTab;
    public GameObject goHotspotTab;
    public GameObject goTourTab;
    public GameObject goHide;
    public GameObject goShow;

    /// <summary>
    /// Icons are tinted with the active or inactive colour in SetValues; five of them also have
    /// their BoxCollider switched on or off.
    /// </summary>
    public UISprite icoAttention;
    public UISprite icoRecommend;
    public UISprite icoMarinepark;
    public UISprite icoWreck;
    public UISprite icoNightDive;
    public UISprite icoFish;
    public UISprite icoCoral;
    public UISprite icoCavern;
    public UISprite icoBigFish;
    public UILabel lblLat;
    public UILabel lblLon;
    public UILabel lblDescription;
    /// <summary>
    /// Each current label is built by joining localized direction strings with "/" for that time of
    /// day.
    /// </summary>
    public UILabel lblCurrentMorning;
    public UILabel lblCurrentNoon;
    public UILabel lblCurrentNight;
    /// <summary>
    /// Temperature and visibility labels show "from-to " for one quarter each, with q1 through q4
    /// shown as spring through winter.
    /// </summary>
    public UILabel lblTemperatureSpring;
    public UILabel lblTemperatureSummer;
    public UILabel lblTemperatureAutumn;
    public UILabel lblTemperatureWinter;
    public UILabel lblVisibilitySpring;
    public UILabel lblVisibilitySummer;
    public UILabel lblVisibilityAutumn;
    public UILabel lblVisibilityWinter;

    public UITexture txtReefImage;

    /// <summary>
    /// Items are instantiated as children of these containers, and each container's UIWidget and
    /// BoxCollider are resized to fit its items.
    /// </summary>
    public GameObject goHotspotContainer;
    public GameObject goTourContainer;
    public GameObject goImageContainer;
    public GameObject goHotspotItemPrefab;
    public GameObject goTourItemPrefab;
    public GameObject goImageItemPrefab;
    public GameObject goMediaViewer;

    /// <summary>
    /// Shown or hidden when a tour item is clicked.
    /// </summary>
    public GameObject goActive;
    public GameObject goInactive;
    /// <summary>
    /// Active while the selected tour is marked as the dive start; OnTourItemEntryClick toggles it.
    /// </summary>
    public GameObject goIcoEntryDiveButton;

    /// <summary>
    /// Parallel to hotspotDatas: the item at index i displays the data at index i, and the language
    /// refresh relies on this.
    /// </summary>
    public List<GameObject> hotspotItems;
    public List<GameObject> tourItems;

    /// <summary>
    /// Localized compass texts assigned from outside this class; the current loops pick one by
    /// matching an angle in steps of 45.
    /// </summary>
    public static string dialogNE;
    public static string dialogE;
    public static string dialogSE;
    public static string dialogS;
    public static string dialogSW;
    public static string dialogW;
    public static string dialogNW;
    public static string dialogN;

    /// <summary>
    /// Read from GUIConfig in Awake and used to tint the feature icons.
    /// </summary>
    private Color colourIconActive;
    private Color colourIconInactive;

    /// <summary>
    /// Compared with ReefCurrent.daytime; entries whose daytime equals afternoon are written to
    /// lblCurrentNight.
    /// </summary>
    private const string morning = "Morning";
    private const string noon = "Noon";
    private const string afternoon = "Afternoon";

    /// <summary>
    /// Thumbnail GameObjects currently in the picture strip; DestroyOldAndCreateNewPictures empties
    /// and refills this list.
    /// </summary>
    private List<GameObject> imageItems;
    private List<ReefConfig.Hotspot> hotspotDatas;
    private List<ReefConfig.Tour> tourDatas;

    /// <summary>
    /// Index of the selected entry in both hotspot lists; 0 until an item click changes it.
    /// </summary>
    private int currentHotspot;
    private int currentTour;

    /// <summary>
    /// isVisible tracks the hide/show state, and bottomBarHeight stores the widget height taken on
    /// hide so show can shift the anchors back by the same amount.
    /// </summary>
    private bool isVisible;
    private int bottomBarHeight;
    private UIWidget widget;

    /// <summary>
    /// Reef-level description kept aside so the reef tab can restore it after hotspot or tour text
    /// replaced the label.
    /// </summary>
    private string reefDescprition;
    private List<ReefConfig.ReefPicture> reefPictures;
    private ReefBundle reefBundle;

    /// <summary>
    /// False until SetValues finishes; while false, SelectHotspot and SelectTour only restyle items
    /// and load no description or pictures.
    /// </summary>
    private bool init;

    /// <summary>
    /// Incremented by every picture rebuild; a running rebuild stops once this no longer matches
    /// the id it took at start.
    /// </summary>
    private int m_pictureRebuildId;

    /// <summary>
    /// Multicast callback fired when a picture rebuild completes, or directly when a hotspot click
    /// needs no rebuild.
    /// </summary>
    private OnHotspotClickedCoroutineFinished m_onHotspotClickedCoroutineFinished;

    /// <summary>
    /// Set when a scroll reset ran while a scroll view's parent was inactive, so
    /// resetScrollViewIfNecessary can repeat the reset later.
    /// </summary>
    private bool m_resetScrollViewPositionNotExecutedProperyBecauseGOwasDisabled = false;

    /// <summary>
    /// Creates every list before SetValues or any click handler can use them.
    /// </summary>
    void Awake()
    {
        colourIconActive = GUIConfig.GetColourValue("iconActive2");
        colourIconInactive = GUIConfig.GetColourValue("iconInactive2");

        hotspotItems = new List<GameObject>();
        tourItems = new List<GameObject>();
        imageItems = new List<GameObject>();
        hotspotDatas = new List<ReefConfig.Hotspot>();
        tourDatas = new List<ReefConfig.Tour>();

        // The bar starts visible, so the first hide click saves the widget's current height.
        isVisible = true;
        widget = gameObject.GetComponent<UIWidget>();

        currentHotspot = 0;
        currentTour = 0;

        reefPictures = new List<ReefConfig.ReefPicture>();
        // GameObject.Find returns null when no object has this name, and the GetComponent call
        // would then throw; "App Config" must exist when Awake runs.
        reefBundle = GameObject.Find("App Config").GetComponent<ReefBundle>();
    }

    /// <summary>
    /// Expects non-null lists and a non-null hasMarinepark string. Items are appended to the
    /// existing lists, and the layout and selection steps at the end depend on every item having
    /// been added first.
    /// </summary>
    public void SetValues(GpsVector latLon, Texture2D reefImage, Boolean hasAttention, Boolean hasRecommend, String hasMarinepark, Boolean hasWreck, Boolean hasNightDive, Boolean hasFish, Boolean hasCoral, Boolean hasCavern, Boolean hasBigFish, String description, List<ReefConfig.Hotspot> hotspots, List<ReefConfig.Tour> tours, ReefConfig.QuartalValuePairs temperature, ReefConfig.QuartalValuePairs visibility, List<ReefConfig.ReefCurrent> currents, List<ReefConfig.ReefPicture> pictures)
    {
        lblLat.text = latLon.LatToUserReadableString();
        lblLon.text = latLon.LonToUserReadableString();
        txtReefImage.mainTexture = reefImage;

        // Attention and recommend icons only change colour; their colliders are left as they are.
        if (hasAttention)
        {
            icoAttention.color = colourIconActive;
        }
        else
        {
            icoAttention.color = colourIconInactive;

        }

        if (hasRecommend)
        {
            icoRecommend.color = colourIconActive;
        }
        else
        {
            icoRecommend.color = colourIconInactive;
        }

        // Marine park is passed as a string; any non-empty value counts as present.
        if (hasMarinepark.Length > 0)
        {
            icoMarinepark.color = colourIconActive;
        }
        else
        {
            icoMarinepark.color = colourIconInactive;
        }

        if (hasWreck)
        {
            icoWreck.color = colourIconActive;
        }
        else
        {
            icoWreck.color = colourIconInactive;
        }
        // The collider is enabled only when the feature exists, so an inactive icon cannot be
        // clicked.
        icoWreck.GetComponent<BoxCollider>().enabled = hasWreck;

        if (hasNightDive)
        {
            icoNightDive.color = colourIconActive;
        }
        else
        {
            icoNightDive.color = colourIconInactive;
        }
        icoNightDive.GetComponent<BoxCollider>().enabled = hasNightDive;

        if (hasFish)
        {
            icoFish.color = colourIconActive;
        }
        else
        {
            icoFish.color = colourIconInactive;
        }
        icoFish.GetComponent<BoxCollider>().enabled = hasFish;

        if (hasCoral)
        {
            icoCoral.color = colourIconActive;
        }
        else
        {
            icoCoral.color = colourIconInactive;
        }
        icoCoral.GetComponent<BoxCollider>().enabled = hasCoral;

        if (hasCavern)
        {
            icoCavern.color = colourIconActive;
        }
        else
        {
            icoCavern.color = colourIconInactive;
        }
        icoCavern.GetComponent<BoxCollider>().enabled = hasCavern;

        if (hasBigFish)
        {
            icoBigFish.color = colourIconActive;
        }
        else
        {
            icoBigFish.color = colourIconInactive;
        }

        lblDescription.text = description;
        reefDescprition = description;

        // ResizeHeight lets the label grow with its text; switching the GameObject off and on
        // re-runs its enable logic so the new text and size are applied.
        lblDescription.overflowMethod = UILabel.Overflow.ResizeHeight;
        lblDescription.gameObject.SetActive(false);
        lblDescription.gameObject.SetActive(true);

        // In a hotspot item, child 1 is the title label and child 2 is the selection marker,
        // hidden until SelectHotspot shows it.
        foreach (ReefConfig.Hotspot hotspot in hotspots)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(hotspot.languages, GUIConfig.LangID);

            GameObject newItem = AddItem(goHotspotContainer, goHotspotItemPrefab);
            Transform newItemTransform = newItem.transform;
            // OnHotspotItemClick finds an item by comparing GameObject names with this id; if two
            // ids are equal, the first one in the list wins.
            newItem.name = hotspot.id;
            newItemTransform.GetChild(1).GetComponent<UILabel>().text = languageContent.title;
            newItemTransform.GetChild(1).GetComponent<UILabel>().overflowMethod = UILabel.Overflow.ResizeFreely;
            newItemTransform.GetChild(2).gameObject.SetActive(false);
            newItemTransform.GetChild(1).GetComponent<SetObjectsColour>().SetColours();

            hotspotDatas.Add(hotspot);
            hotspotItems.Add(newItem);
        }

        foreach (ReefConfig.Tour tour in tours)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tour.languages, GUIConfig.LangID);

            GameObject newItem = AddItem(goTourContainer, goTourItemPrefab);
            Transform newItemTransform = newItem.transform;
            newItem.name = tour.id;
            newItemTransform.GetChild(1).GetComponent<UILabel>().text = languageContent.title;
            // challenge is 1-based: challenge 1 enables child 0 under child 2. A value below 1 or
            // above that child count makes GetChild throw.
            newItemTransform.GetChild(2).GetChild(tour.challenge - 1).gameObject.SetActive(true);
            // At most one entry icon is shown, with beach first, then day boat, then safari boat;
            // if no flag is set, none is shown.
            if (tour.entryBeach)
            {
                newItemTransform.GetChild(3).GetChild(0).gameObject.SetActive(true);
            }
            else if (tour.entryDayBoat)
            {
                newItemTransform.GetChild(3).GetChild(1).gameObject.SetActive(true);
            }
            else if (tour.entrySafariBoat)
            {
                newItemTransform.GetChild(3).GetChild(2).gameObject.SetActive(true);
            }
            Int32 duration;
            Int32 distance;
            // Only the distance is displayed, in child 1 of child 4.
            Overview.GetTourValues(tour, out distance, out duration);
            newItemTransform.GetChild(4).GetChild(1).GetComponent<UILabel>().text = distance.ToString();
            // Child 5 stays hidden until SelectTour shows it for the selected tour.
            newItemTransform.GetChild(5).gameObject.SetActive(false);
            newItemTransform.GetChild(1).GetComponent<SetObjectsColour>().SetColours();
            newItemTransform.GetChild(3).GetChild(0).GetComponent<SetObjectsColour>().SetColours();
            newItemTransform.GetChild(3).GetChild(1).GetComponent<SetObjectsColour>().SetColours();
            newItemTransform.GetChild(3).GetChild(2).GetComponent<SetObjectsColour>().SetColours();
            newItemTransform.GetChild(4).GetChild(0).GetComponent<SetObjectsColour>().SetColours();
            newItemTransform.GetChild(4).GetChild(1).GetComponent<SetObjectsColour>().SetColours();

            tourDatas.Add(tour);
            tourItems.Add(newItem);
        }

        // Example: q1From 24 and q1To 27 give "24-27 " in the spring label.
        lblTemperatureSpring.text = temperature.q1From + "-" + temperature.q1To + " ";
        lblTemperatureSummer.text = temperature.q2From + "-" + temperature.q2To + " ";
        lblTemperatureAutumn.text = temperature.q3From + "-" + temperature.q3To + " ";
        lblTemperatureWinter.text = temperature.q4From + "-" + temperature.q4To + " ";

        lblVisibilitySpring.text = visibility.q1From + "-" + visibility.q1To + " ";
        lblVisibilitySummer.text = visibility.q2From + "-" + visibility.q2To + " ";
        lblVisibilityAutumn.text = visibility.q3From + "-" + visibility.q3To + " ";
        lblVisibilityWinter.text = visibility.q4From + "-" + visibility.q4To + " ";

        // Angles other than the eight listed leave currDir empty. For example, morning currents at
        // 90 and 180 give dialogE + "/" + dialogS. Text is appended to whatever the label already
        // holds.
        foreach (ReefConfig.ReefCurrent current in currents)
        {
            String currDir = String.Empty;
            switch (current.angle)
            {
                case 45:
                    currDir = dialogNE;
                    break;
                case 90:
                    currDir = dialogE;
                    break;
                case 135:
                    currDir = dialogSE;
                    break;
                case 180:
                    currDir = dialogS;
                    break;
                case 225:
                    currDir = dialogSW;
                    break;
                case 270:
                    currDir = dialogW;
                    break;
                case 315:
                    currDir = dialogNW;
                    break;
                case 360:
                    currDir = dialogN;
                    break;
            }

            // Any daytime other than the three constants is ignored.
            if (current.daytime == morning)
            {
                if (lblCurrentMorning.text != String.Empty)
                {
                    lblCurrentMorning.text += "/";
                }
                lblCurrentMorning.text += currDir;
            }
            else if (current.daytime == noon)
            {
                if (lblCurrentNoon.text != String.Empty)
                {
                    lblCurrentNoon.text += "/";
                }
                lblCurrentNoon.text += currDir;
            }
            else if (current.daytime == afternoon)
            {
                if (lblCurrentNight.text != String.Empty)
                {
                    lblCurrentNight.text += "/";
                }
                lblCurrentNight.text += currDir;
            }
        }

        // A trailing space is added to each current label, like the temperature and visibility
        // labels.
        lblCurrentMorning.text += " ";
        lblCurrentNoon.text += " ";
        lblCurrentNight.text += " ";

        foreach (ReefConfig.ReefPicture picture in pictures)
        {
            String imgName = Path.GetFileNameWithoutExtension(picture.link) + "_thumb";
            GameObject newPictureItem = AddItem(goImageContainer, goImageItemPrefab);
            // The item carries the file name without extension; OnReefImageClick passes this
            // GameObject to the media viewer.
            newPictureItem.name = Path.GetFileNameWithoutExtension(picture.link);

            TextAsset ta;
            Texture2D tex;

            if (Application.loadedLevel == 2)
            {
                ta = reefBundle.LoadTextFromReefBundle(ReefBundle.ReefBundleTypes.MediumResReefBundle, imgName);
                // A 2x2 texture is created first; LoadImage replaces its contents only when the
                // bundle returned an asset, otherwise the small placeholder stays.
                tex = new Texture2D(2, 2);
                if (ta != null)
                    tex.LoadImage(ta.bytes);
                newPictureItem.GetComponent<UITexture>().mainTexture = tex;
            }
            else if (Application.loadedLevel == 3)
            {
                ta = reefBundle.LoadTextFromReefBundle(ReefBundle.ReefBundleTypes.HighResReefBundle, imgName);
                tex = new Texture2D(2, 2);
                if (ta != null)
                    tex.LoadImage(ta.bytes);
                newPictureItem.GetComponent<UITexture>().mainTexture = tex;
            }

            imageItems.Add(newPictureItem);
            reefPictures.Add(picture);
        }

        // Layout runs after all items exist, because each layout uses the first item's size and
        // the item count.
        UpdateHotspotPosition();
        UpdateTourPosition();
        UpdatePicturePosition();
        // init is still false here, so selecting index 0 only styles the item; the reef
        // description stays in the label.
        if (hotspotItems.Count > 0)
        {
            SelectHotspot();
        }
        if (tourItems.Count > 0)
        {
            SelectTour();
        }

        // Rebuilds the strip from reefPictures with the author filter and the bundle fallback; the
        // thumbnails created above are destroyed first.
        StartCoroutine(DestroyOldAndCreateNewPictures(reefPictures));

        resetScrollViewPosition();
        // Set last, so that from now on selecting a hotspot or tour also loads its description and
        // pictures.
        init = true;
    }

    /// <summary>
    /// Copies the prefab's local position, rotation and scale after parenting, so the item sits
    /// under the new parent as the prefab was authored. It takes the parent's layer so the parent's
    /// UI camera draws it. If parent is null, the unparented instance is still returned.
    /// </summary>
    private GameObject AddItem(GameObject parent, GameObject prefab)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = prefab.transform.localPosition;
            t.localRotation = prefab.transform.localRotation;
            t.localScale = prefab.transform.localScale;
            go.layer = parent.layer;
        }
        return (go);
    }

    /// <summary>
    /// Stacks the hotspot items downward from the container's top edge. For an item height of 40,
    /// items sit at top, top-40 and top-80, and the container becomes 3*(40+1)=123 high.
    /// </summary>
    private void UpdateHotspotPosition()
    {
        if (hotspotItems == null || hotspotItems.Count <= 0)
        {
            return;
        }

        // Every item is assumed to be as tall as the first one.
        Int32 totalItemHeight = hotspotItems[0].GetComponent<UIWidget>().height;

        // worldCorners[1] is the widget's top-left corner in NGUI, so the first item's y becomes
        // the container's top.
        Vector3 goPosition = hotspotItems[0].transform.localPosition;
        goPosition.y = goHotspotContainer.GetComponent<UIWidget>().worldCorners[1].y;
        hotspotItems[0].transform.localPosition = goPosition;
        hotspotItems[0].SetActive(true);

        for (Int32 i = 1; i < hotspotItems.Count; i++)
        {
            hotspotItems[i].transform.localPosition = hotspotItems[i - 1].transform.localPosition - totalItemHeight * Vector3.up;
            hotspotItems[i].SetActive(true);
        }

        // Switching the container off and on makes its widgets refresh after the item moves.
        goHotspotContainer.SetActive(false);
        goHotspotContainer.SetActive(true);

        goHotspotContainer.GetComponent<UIWidget>().SetDimensions(goHotspotContainer.GetComponent<UIWidget>().width, hotspotItems.Count * (totalItemHeight + 1));

        // The collider takes the widget's size; its centre y is the widget's world centre minus
        // half the height (integer division), and x is kept.
        goHotspotContainer.GetComponent<BoxCollider>().size = new Vector2(goHotspotContainer.GetComponent<UIWidget>().width, goHotspotContainer.GetComponent<UIWidget>().height);
        goHotspotContainer.GetComponent<BoxCollider>().center = new Vector2(goHotspotContainer.GetComponent<BoxCollider>().center.x, goHotspotContainer.GetComponent<UIWidget>().worldCenter.y - goHotspotContainer.GetComponent<UIWidget>().height / 2);
    }

    /// <summary>
    /// Same vertical stacking and container sizing as UpdateHotspotPosition, applied to the tour
    /// items.
    /// </summary>
    private void UpdateTourPosition()
    {
        if (tourItems == null || tourItems.Count <= 0)
        {
            return;
        }

        Int32 totalItemHeight = tourItems[0].GetComponent<UIWidget>().height;

        Vector3 goPosition = tourItems[0].transform.localPosition;
        goPosition.y = goTourContainer.GetComponent<UIWidget>().worldCorners[1].y;
        tourItems[0].transform.localPosition = goPosition;
        tourItems[0].SetActive(true);

        for (Int32 i = 1; i < tourItems.Count; i++)
        {
            tourItems[i].transform.localPosition = tourItems[i - 1].transform.localPosition - totalItemHeight * Vector3.up;
            tourItems[i].SetActive(true);
        }

        goTourContainer.SetActive(false);
        goTourContainer.SetActive(true);

        goTourContainer.GetComponent<UIWidget>().SetDimensions(goTourContainer.GetComponent<UIWidget>().width, tourItems.Count * (totalItemHeight + 1));

        goTourContainer.GetComponent<BoxCollider>().size = new Vector2(goTourContainer.GetComponent<UIWidget>().width, goTourContainer.GetComponent<UIWidget>().height);
        goTourContainer.GetComponent<BoxCollider>().center = new Vector2(goTourContainer.GetComponent<BoxCollider>().center.x, goTourContainer.GetComponent<UIWidget>().worldCenter.y - goTourContainer.GetComponent<UIWidget>().height / 2);
    }

    /// <summary>
    /// Lines the thumbnails up left to right. The first starts 10 units right of the grandparent
    /// widget's top-left x, and each next one is moved by width+5. With width 100 they sit at x0,
    /// x0+105 and x0+210.
    /// </summary>
    private void UpdatePicturePosition()
    {
        if (imageItems == null || imageItems.Count <= 0)
        {
            return;
        }

        Int32 totalItemWidth = imageItems[0].GetComponent<UIWidget>().width;

        Vector3 goPosition = imageItems[0].transform.localPosition;
        goPosition.x = goImageContainer.transform.parent.transform.parent.GetComponent<UIWidget>().worldCorners[1].x + 10; //magic number
        imageItems[0].transform.localPosition = goPosition;
        imageItems[0].SetActive(true);

        for (Int32 i = 1; i < imageItems.Count; i++)
        {
            // Subtracting a multiple of Vector3.left moves the item to the right.
            imageItems[i].transform.localPosition = imageItems[i - 1].transform.localPosition - (totalItemWidth + 5) * Vector3.left;
            imageItems[i].SetActive(true);
        }

        goImageContainer.SetActive(false);
        goImageContainer.SetActive(true);

        // The container is width count*(width+1); only its width changes, its height stays.
        goImageContainer.GetComponent<UIWidget>().SetDimensions(imageItems.Count * (totalItemWidth + 1), goImageContainer.GetComponent<UIWidget>().height);

        goImageContainer.GetComponent<BoxCollider>().size = new Vector2(goImageContainer.GetComponent<UIWidget>().width, goImageContainer.GetComponent<UIWidget>().height);
        // The collider's centre x is the world centre plus half the width, and y is kept.
        goImageContainer.GetComponent<BoxCollider>().center = new Vector2(goImageContainer.GetComponent<UIWidget>().worldCenter.x + goImageContainer.GetComponent<UIWidget>().width / 2, goImageContainer.GetComponent<BoxCollider>().center.y);
    }

    /// <summary>
    /// Takes a new rebuild id, then removes the current thumbnails. It adds one thumbnail per
    /// picture, yielding a frame after each one. If a newer rebuild starts meanwhile, it stops at
    /// the next id check without firing the callback.
    /// </summary>
    private IEnumerator DestroyOldAndCreateNewPictures(List<ReefConfig.ReefPicture> pictures)
    {
        int rebuildId = ++m_pictureRebuildId;
        foreach (GameObject go in imageItems)
        {
            // Textures built at runtime are not freed together with their GameObject, so each one
            // is destroyed explicitly before the GameObject.
            DestroyImmediate(go.GetComponent<UITexture>().mainTexture, true);
            Destroy(go);
        }
        
        imageItems.Clear();
        // Yielding an object that is not a YieldInstruction makes Unity resume the coroutine on
        // the next frame, giving the Destroy calls time to take effect.
        yield return imageItems;
        if (rebuildId != m_pictureRebuildId)
        {
            yield break;
        }

        foreach (ReefConfig.ReefPicture picture in pictures)
        {
            // Pictures whose authorId contains the fixed author string are left out of the strip.
            if (!picture.authorId.Contains("Jordan Sample"))
            {
                String imgName = Path.GetFileNameWithoutExtension(picture.link) + "_thumb";
                GameObject temp = AddItem(goImageContainer, goImageItemPrefab);
                temp.name = Path.GetFileNameWithoutExtension(picture.link);

                // ImageBundle is the fallback; scene index 2 uses the medium-resolution bundle and
                // index 3 the high-resolution one.
                ReefBundle.ReefBundleTypes reefBundleTypeToUse = ReefBundle.ReefBundleTypes.ImageBundle;

                if (Application.loadedLevel == 2)
                {
                    reefBundleTypeToUse = ReefBundle.ReefBundleTypes.MediumResReefBundle;
                }
                else if (Application.loadedLevel == 3)
                {
                    reefBundleTypeToUse = ReefBundle.ReefBundleTypes.HighResReefBundle;
                }

                TextAsset ta = reefBundle.LoadTextFromReefBundle(reefBundleTypeToUse, imgName);
                Texture2D tex = new Texture2D(2, 2);
                if (ta != null)
                    tex.LoadImage(ta.bytes);

                // Any texture the prefab instance already carries is destroyed before the loaded
                // one replaces it.
                if (temp.GetComponent<UITexture>().mainTexture != null)
                {
                    DestroyImmediate(temp.GetComponent<UITexture>().mainTexture, true);
                }
                temp.GetComponent<UITexture>().mainTexture = tex;

                imageItems.Add(temp);

                yield return imageItems;
                if (rebuildId != m_pictureRebuildId)
                {
                    yield break;
                }
                // The layout is recomputed after every added thumbnail, so the strip grows one
                // item per frame.
                UpdatePicturePosition();
            }
        }
        // For an empty picture list, execution reaches this point after the first yield, and the
        // callback fires on the following frame.
        yield return imageItems;
        if (rebuildId != m_pictureRebuildId)
        {
            yield break;
        }
        // Invoked only by the run that is still the newest; the listeners come from
        // registerOnHotspotClickedCoroutineFinished.
        m_onHotspotClickedCoroutineFinished();
    }

    public delegate void OnHotspotClickedCoroutineFinished();

    /// <summary>
    /// Combines the method into the multicast delegate; registering the same method twice makes it
    /// run twice.
    /// </summary>
    public void registerOnHotspotClickedCoroutineFinished(OnHotspotClickedCoroutineFinished method)
    {
        m_onHotspotClickedCoroutineFinished += method;
    }
    /// <summary>
    /// Removes one registration of the method from the delegate.
    /// </summary>
    public void unregisterOnHotspotClickedCoroutineFinished(OnHotspotClickedCoroutineFinished method)
    {
        m_onHotspotClickedCoroutineFinished -= method;
    }

    /// <summary>
    /// Hides the bar by moving its anchors down by its own height. For example, with height 200 and
    /// anchors top 200 and bottom 0, the anchors become top 0 and bottom -200. The hide button is
    /// then swapped for the show button.
    /// </summary>
    public void OnBottomBarHideClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_HideBottomBar");
        if (isVisible)
        {
            isVisible = false;
            // Saved so ShowBottomBar can add the same amount back to both anchors.
            bottomBarHeight = widget.height;
            widget.topAnchor.absolute = 0;
            widget.bottomAnchor.absolute -= bottomBarHeight;
            widget.ResetAndUpdateAnchors();

            goShow.SetActive(true);
            goHide.SetActive(false);
        }
    }

    public void OnBottombarShowClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_ShowBottomBar");
        ShowBottomBar();
    }

    /// <summary>
    /// Does nothing while the bar is visible. It adds the saved height to both anchors, so the
    /// example above returns to top 200 and bottom 0. Every tab click calls it, so choosing a tab
    /// also reopens the bar.
    /// </summary>
    public void ShowBottomBar()
    {
        if (!isVisible)
        {
            isVisible = true;
            widget.topAnchor.absolute += bottomBarHeight;
            widget.bottomAnchor.absolute += bottomBarHeight;
            widget.ResetAndUpdateAnchors();

            goHide.SetActive(true);
            goShow.SetActive(false);
        }
    }

    /// <summary>
    /// Reloads the reef description and pictures only when the reef tab is not already active. The
    /// scroll reset and ShowBottomBar run on every click.
    /// </summary>
    public void OnReefInfoClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_ShowReefInfo");

        resetScrollViewPosition();
        if (!goReefTab.activeSelf)
        {
            lblDescription.text = reefDescprition;
            lblDescription.gameObject.SetActive(false);
            lblDescription.gameObject.SetActive(true);

            goReefTab.SetActive(true);
            goHotspotTab.SetActive(false);
            goTourTab.SetActive(false);

            StartCoroutine(DestroyOldAndCreateNewPictures(reefPictures));
        }
        ShowBottomBar();
    }

    /// <summary>
    /// Uses hotspotDatas[currentHotspot], so at least one hotspot must exist. When the tab is
    /// already open, no rebuild starts, so the callback is fired directly.
    /// </summary>
    public void OnHotspotClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_ShowHotSpot");
        resetScrollViewPosition();
        if (!goHotspotTab.activeSelf)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(hotspotDatas[currentHotspot].languages, GUIConfig.LangID);
            lblDescription.text = languageContent.description;
            lblDescription.gameObject.SetActive(false);
            lblDescription.gameObject.SetActive(true);

            StartCoroutine(DestroyOldAndCreateNewPictures(hotspotDatas[currentHotspot].pictures));

            goHotspotTab.SetActive(true);
            goReefTab.SetActive(false);
            goTourTab.SetActive(false);
        }
        else 
        {
            m_onHotspotClickedCoroutineFinished();
        }
        ShowBottomBar();
    }

    /// <summary>
    /// Works like OnHotspotClick for the tour tab, but fires no callback when the tab is already
    /// open. At least one tour must exist.
    /// </summary>
    public void OnTourClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_ShowTour");

        resetScrollViewPosition();
        if (!goTourTab.activeSelf)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tourDatas[currentTour].languages, GUIConfig.LangID);
            lblDescription.text = languageContent.description;
            lblDescription.gameObject.SetActive(false);
            lblDescription.gameObject.SetActive(true);

            StartCoroutine(DestroyOldAndCreateNewPictures(tourDatas[currentTour].pictures));

            goTourTab.SetActive(true);
            goReefTab.SetActive(false);
            goHotspotTab.SetActive(false);
        }
        ShowBottomBar();
    }

    /// <summary>
    /// The image strip scrolls in its container's parent, and the description scrolls in the
    /// label's parent.
    /// </summary>
    private void resetScrollViewPosition()
    {
        goImageContainer.transform.parent.GetComponent<UIScrollView>().ResetPosition();
        lblDescription.transform.parent.GetComponent<UIScrollView>().ResetPosition();

        m_resetScrollViewPositionNotExecutedProperyBecauseGOwasDisabled = false;
        // The image check looks at the container's grandparent, and the description check at the
        // label's parent; either being inactive marks the reset for a retry.
        if (!goImageContainer.transform.parent.parent.gameObject.activeSelf || !lblDescription.transform.parent.gameObject.activeSelf)
        {
            m_resetScrollViewPositionNotExecutedProperyBecauseGOwasDisabled = true;
        }
    }

    /// <summary>
    /// Restarts the picture rebuild for whichever tab is active; with no tab active, no pictures
    /// are rebuilt. A pending scroll reset is then retried.
    /// </summary>
    public void updateCurrentlySetOfPictures()
    {
        if (goReefTab.activeSelf)
        {
            StartCoroutine(DestroyOldAndCreateNewPictures(reefPictures));
        }
        else if (goHotspotTab.activeSelf)
        {
            StartCoroutine(DestroyOldAndCreateNewPictures(hotspotDatas[currentHotspot].pictures));
        }
        else if (goTourTab.activeSelf)
        {
            StartCoroutine(DestroyOldAndCreateNewPictures(tourDatas[currentTour].pictures));
        }
        resetScrollViewIfNecessary();
    }

    public void resetScrollViewIfNecessary()
    {
        if (m_resetScrollViewPositionNotExecutedProperyBecauseGOwasDisabled)
        {
            resetScrollViewPosition();
        }
    }

    /// <summary>
    /// Does nothing when no "App Controller" exists. Otherwise it shows the random image on the
    /// "LoadingScreen" object, then sends AppStateHasFinished with "StartDiving" to the controller.
    /// </summary>
    public void OnDiveClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        GameObject appControllerObject = GameObject.Find("App Controller");
        if (appControllerObject != null)
        {
            Debug.Log("SWITCH TO DIVING STATE:");

            GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Show();
            appControllerObject.SendMessage("AppStateHasFinished", "StartDiving");

        }
    }

    /// <summary>
    /// Finds the clicked item by name. A different index moves the selection, and because init is
    /// true this loads the hotspot's description and pictures. Clicking the current item fires the
    /// callback directly. In every case the current hotspot is then opened in the reef view.
    /// </summary>
    public void OnHotspotItemClick(GameObject go)
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_HotspotItem", "Name", go.name);
        resetScrollViewPosition();

        for (Int32 i = 0; i < hotspotItems.Count; i++)
        {
            if (go.name == hotspotItems[i].name)
            {
                if (currentHotspot != i)
                {
                    DeselectHotspot();
                    currentHotspot = i;
                    SelectHotspot();
                }
                else
                {
                    m_onHotspotClickedCoroutineFinished();
                }
                break;
            }
        }

        Debug.LogWarning("Selecting Hotspot in reef: hotspotDatas[currentHotspot].id = " + hotspotDatas[currentHotspot].id + "     hotspotDatas[currentHotspot].name=" + hotspotDatas[currentHotspot].name);

        SelectHotspotInReef(hotspotDatas[currentHotspot]);
    }

    /// <summary>
    /// Before the selection changes, clears the entry-dive marker: the button is hidden and child 8
    /// of the current item is recoloured. A new index moves the selection; afterwards the current
    /// tour is always opened in the reef view.
    /// </summary>
    public void OnTourItemClick(GameObject go)
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_TourItem", "Name", go.name);
        resetScrollViewPosition();
        goIcoEntryDiveButton.SetActive(false);
        // Child 8 is the entry-dive button whose colour OnTourItemEntryClick switches.
        tourItems[currentTour].transform.GetChild(8).GetComponent<UISprite>().color = GUIConfig.GetColourValue("buttonBlueNormal");
        for (Int32 i = 0; i < tourItems.Count; i++)
        {
            if (go.name == tourItems[i].name && currentTour != i)
            {
                if (currentTour != i)
                {
                    DeselectTour();
                    currentTour = i;
                    SelectTour();
                }
                break;
            }
        }

        SelectTourInReef(tourDatas[currentTour]);

        goActive.SetActive(true);
        goInactive.SetActive(false);
    }

    /// <summary>
    /// Toggles whether the selected tour is the dive start. Overview.tourAtStart holds that tour's
    /// id, or an empty string when no tour is marked.
    /// </summary>
    public void OnTourItemEntryClick()
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.UserClicked("GuidanceTool_TourItemEntry");
        if (goIcoEntryDiveButton.activeSelf)
        {
            // turn off entry dive
            goIcoEntryDiveButton.SetActive(false);
            tourItems[currentTour].transform.GetChild(8).GetComponent<UISprite>().color = GUIConfig.GetColourValue("buttonBlueNormal");
            Overview.tourAtStart = String.Empty;
        }
        else
        {
            // turn on entry dive
            goIcoEntryDiveButton.SetActive(true);
            tourItems[currentTour].transform.GetChild(8).GetComponent<UISprite>().color = GUIConfig.GetColourValue("bottomDive");
            Overview.tourAtStart = tourDatas[currentTour].id;
        }
    }

    /// <summary>
    /// Passes the clicked thumbnail to the viewer, shows the viewer's first child and registers a
    /// back action for the media viewer.
    /// </summary>
    public void OnReefImageClick(GameObject go)
    {
        Debug.Log(GetType().Name + " - " + MethodBase.GetCurrentMethod());
        FlurryEvents.OnEnterGallery(go.name);

        goMediaViewer.GetComponent<ReefMediaViewer>().AttemptSetCurrentImage(go);
        goMediaViewer.transform.GetChild(0).gameObject.SetActive(true);

        BackButton.AddBackAction(BackButton.BackAction.MediaViewer);
    }

    /// <summary>
    /// Disables SwitchObjectsColour on the title and sets the active colour directly;
    /// DeselectHotspot enables it again. It must run only after currentHotspot points at the new
    /// item.
    /// </summary>
    private void SelectHotspot()
    {
        Transform currentSelectedItem = hotspotItems[currentHotspot].transform;
        currentSelectedItem.GetChild(1).GetComponent<SwitchObjectsColour>().enabled = false;
        currentSelectedItem.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomBarTextActive");
        currentSelectedItem.GetChild(2).gameObject.SetActive(true);
        // Skipped during SetValues, where init is still false.
        if(init)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(hotspotDatas[currentHotspot].languages, GUIConfig.LangID);
            StartCoroutine(DestroyOldAndCreateNewPictures(hotspotDatas[currentHotspot].pictures));
            lblDescription.text = languageContent.description;
        }
    }

    /// <summary>
    /// Highlights the title, the entry icons (child 3) and the distance labels (child 4), and shows
    /// children 5 and 8. Once init is true, it also loads the tour's description and pictures.
    /// </summary>
    private void SelectTour()
    {
        Transform currentSelectedItem = tourItems[currentTour].transform;
        currentSelectedItem.GetChild(1).GetComponent<SwitchObjectsColour>().enabled = false;
        currentSelectedItem.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomBarTextActive");
        currentSelectedItem.GetChild(3).GetChild(0).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconActive2");
        currentSelectedItem.GetChild(3).GetChild(1).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconActive2");
        currentSelectedItem.GetChild(3).GetChild(2).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconActive2");
        currentSelectedItem.GetChild(4).GetChild(0).GetComponent<UILabel>().color = GUIConfig.GetColourValue("iconActive2");
        currentSelectedItem.GetChild(4).GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("iconActive2");
        currentSelectedItem.GetChild(5).gameObject.SetActive(true);
        currentSelectedItem.GetChild(8).gameObject.SetActive(true);

        if (init)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tourDatas[currentTour].languages, GUIConfig.LangID);
            StartCoroutine(DestroyOldAndCreateNewPictures(tourDatas[currentTour].pictures));
            lblDescription.text = languageContent.description;
        }
    }

    /// <summary>
    /// Undoes SelectHotspot for the item at the current index, so it must be called before
    /// currentHotspot changes.
    /// </summary>
    private void DeselectHotspot()
    {
        Transform currentSelectedItem = hotspotItems[currentHotspot].transform;
        currentSelectedItem.GetChild(1).GetComponent<SwitchObjectsColour>().enabled = true;
        currentSelectedItem.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomBarValueText");
        currentSelectedItem.GetChild(2).gameObject.SetActive(false);
    }

    /// <summary>
    /// Undoes SelectTour for the item at the current index, so it must be called before currentTour
    /// changes.
    /// </summary>
    private void DeselectTour()
    {
        Transform currentSelectedItem = tourItems[currentTour].transform;
        currentSelectedItem.GetChild(1).GetComponent<SwitchObjectsColour>().enabled = true;
        currentSelectedItem.GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomBarValueText");
        currentSelectedItem.GetChild(3).GetChild(0).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconInactive2");
        currentSelectedItem.GetChild(3).GetChild(1).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconInactive2");
        currentSelectedItem.GetChild(3).GetChild(2).GetComponent<UISprite>().color = GUIConfig.GetColourValue("iconInactive2");
        currentSelectedItem.GetChild(4).GetChild(0).GetComponent<UILabel>().color = GUIConfig.GetColourValue("iconInactive2");
        currentSelectedItem.GetChild(4).GetChild(1).GetComponent<UILabel>().color = GUIConfig.GetColourValue("iconInactive2");
        currentSelectedItem.GetChild(5).gameObject.SetActive(false);
        currentSelectedItem.GetChild(8).gameObject.SetActive(false);
    }

    /// <summary>
    /// A null hotspot is ignored; jumpToHotspot is forwarded to Overview.OpenHotspot.
    /// </summary>
    public void SelectHotspotInReef(ReefConfig.Hotspot hotspot, bool jumpToHotspot = true)
    {
        if (hotspot != null)
        {
            Overview.OpenHotspot(hotspot, jumpToHotspot);
        }
    }

    /// <summary>
    /// A null tour is ignored; Overview.OpenTour is always called with true.
    /// </summary>
    public void SelectTourInReef(ReefConfig.Tour tour)
    {
        if (tour != null)
        {
            Overview.OpenTour(tour, true);
        }
    }

    /// <summary>
    /// The description argument is used only when the reef tab is active, and only then is the
    /// stored reef description replaced. The hotspot and tour tabs reload their text from the
    /// current data instead.
    /// </summary>
    public void OnLangaugeChange(String description, List<ReefConfig.ReefCurrent> currents)
    {
        if (goReefTab.activeSelf)
        {
            lblDescription.text = description;
            reefDescprition = description;
        }
        else if (goHotspotTab.activeSelf)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(hotspotDatas[currentHotspot].languages, GUIConfig.LangID);
            lblDescription.text = languageContent.description;
        }
        else if (goTourTab.activeSelf)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tourDatas[currentTour].languages, GUIConfig.LangID);
            lblDescription.text = languageContent.description;
        }

        lblDescription.gameObject.SetActive(false);
        lblDescription.gameObject.SetActive(true);

        // The current labels are cleared and rebuilt the same way as in SetValues, without the
        // trailing space.
        lblCurrentMorning.text = String.Empty;
        lblCurrentNoon.text = String.Empty;
        lblCurrentNight.text = String.Empty;

        foreach (ReefConfig.ReefCurrent current in currents)
        {
            String currDir = String.Empty;
            switch (current.angle)
            {
                case 45:
                    currDir = dialogNE;
                    break;
                case 90:
                    currDir = dialogE;
                    break;
                case 135:
                    currDir = dialogSE;
                    break;
                case 180:
                    currDir = dialogS;
                    break;
                case 225:
                    currDir = dialogSW;
                    break;
                case 270:
                    currDir = dialogW;
                    break;
                case 315:
                    currDir = dialogNW;
                    break;
                case 360:
                    currDir = dialogN;
                    break;
            }

            if (current.daytime == morning)
            {
                if (lblCurrentMorning.text != String.Empty)
                {
                    lblCurrentMorning.text += "/";
                }
                lblCurrentMorning.text += currDir;
            }
            else if (current.daytime == noon)
            {
                if (lblCurrentNoon.text != String.Empty)
                {
                    lblCurrentNoon.text += "/";
                }
                lblCurrentNoon.text += currDir;
            }
            else if (current.daytime == afternoon)
            {
                if (lblCurrentNight.text != String.Empty)
                {
                    lblCurrentNight.text += "/";
                }
                lblCurrentNight.text += currDir;
            }
        }

        // Item titles are updated by index, relying on the data and item lists being parallel.
        for (Int32 i = 0; i < hotspotDatas.Count; i++)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(hotspotDatas[i].languages, GUIConfig.LangID);
            hotspotItems[i].transform.GetChild(1).GetComponent<UILabel>().text = languageContent.title;
        }

        for (Int32 i = 0; i < tourDatas.Count; i++)
        {
            ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(tourDatas[i].languages, GUIConfig.LangID);
            tourItems[i].transform.GetChild(1).GetComponent<UILabel>().text = languageContent.title;
        }
    }

    /// <summary>
    /// Requires at least one tour; on an empty list the index 0 is out of range and the indexer
    /// throws.
    /// </summary>
    public String GetCurrentTourId()
    {
        return tourDatas[currentTour].id;
    }
}
