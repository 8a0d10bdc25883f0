/*
 * Shows a reef's pictures as a strip of thumbnails plus a large image, in either a small or a
 * full-screen view. Thumbnails are built from the reef's own pictures, then hotspot pictures, then
 * tour pictures; pictures with duplicate links or an excluded author are skipped, and creation
 * stops once the loaded assets pass a share of system memory. The full image bundle is fetched
 * only on the first thumbnail click. Its completion callback reruns thumbnail loading and applies
 * the click held in imageToSet. SetValues loads the labels and the large image for currentImage,
 * and the navigation, swipe and view-switch handlers all move or reuse that index.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class ReefMediaViewer : MonoBehaviour
{
    
    public GameObject goSmallScreen;
	public GameObject goFullScreen;
	public UILabel lblTitle;
	public UILabel lblDescription;
	public UILabel lblCopyright;
	public UILabel lblCopyrightFull;
	
	public GameObject goImageThumbPrefab;
	public GameObject goImageContainer;
	public UITexture txtImage;
	public UITexture txtImageFull;

    /// <summary>
    /// Found in Awake on the object named "App Config". It supplies the reef id and the bundle
    /// loader used for every texture.
    /// </summary>
    private GameObject appConfigObject;
    private AppConfig appConfig;
    private ReefBundle reefBundle;
    private ReefConfig.Reef reef;

    /// <summary>
    /// These lists run in parallel: index i in allPictureDatas describes the thumbnail object at
    /// index i in allPictures, and currentImage indexes both.
    /// </summary>
    private List<ReefConfig.ReefPicture> allPictureDatas;
    private List<GameObject> allPictures;
	private int currentImage;

    /// <summary>
    /// hasLoadedFromBundle decides whether a click loads the bundle first. stopAllocatingMemory is
    /// set by CreateGameObject and halts thumbnail creation until LoadImageThumbnailsFromReefData
    /// returns.
    /// </summary>
    private bool hasLoadedFromBundle = false;
    private bool stopAllocatingMemory = false;
    private float memoryUsage = 0f;
    private long usedMemory = 0;
    private long systemMemory = 0;

    /// <summary>
    /// Holds a thumbnail clicked before the image bundle was loaded; _onLoadBundleComplete applies
    /// it.
    /// </summary>
    private GameObject imageToSet = null;
    private const string ERROR_BAD_IMAGEDATA = "BAD_imagedata";
    /// <summary>
    /// No thumbnail is made for a picture whose authorId contains this text.
    /// </summary>
    private const string FORBIDDEN_AUTHOR = "Jane Roe";
    /// <summary>
    /// Appended to texture names for every bundle type except ImageBundle.
    /// </summary>
    private const string THUMB_POSTFIX = "_thumb";

    #region Init
	void Awake()
	{
        appConfigObject = GameObject.Find("App Config").gameObject;
        appConfig = appConfigObject.GetComponent<AppConfig>();
        reefBundle = appConfigObject.GetComponent<ReefBundle>();
        reef = reefBundle.reef;
		
        allPictureDatas = new List<ReefConfig.ReefPicture>();
        allPictures = new List<GameObject>();
        
		currentImage = 0;
		
		// The resize handlers are hooked to the widgets' onChange. The language listener added
		// here is removed in OnDestroy, so GUIConfig does not keep calling a destroyed viewer.
		txtImage.GetComponent<UIWidget>().onChange += OnResize;
		txtImageFull.GetComponent<UIWidget>().onChange += OnResizeFull;
        GUIConfig.AddOnLanguageChangeListener(OnLanguageChange);
	}
	
	void Start()
	{
	}
    void OnDestroy()
    {
        GUIConfig.RemoveOnLanguageChangeListener(OnLanguageChange);
    }
    
    public void LoadImageThumbnailsFromReefData(ReefBundle.ReefBundleTypes reefBundleType)
    {
        // The memory total restarts on each call. Pictures already listed are skipped by
        // CheckUnique and add nothing to it.
        usedMemory = 0;
        // The thumbnail source depends on the scene index: 2 uses medium-res, 3 uses high-res, and
        // any other scene falls back to other and logs.
        ReefBundle.ReefBundleTypes thumbType = ReefBundle.ReefBundleTypes.other;
        if (Application.loadedLevel == 2)  //Overview Map
        {
            thumbType = ReefBundle.ReefBundleTypes.MediumResReefBundle;
        }
        else if (Application.loadedLevel == 3) //Diving Map
        {
            thumbType = ReefBundle.ReefBundleTypes.HighResReefBundle;
        }
        else
        {
            Debug.Log("Attempt to load thumbnails outside overview or diving mode....");
        }

        // All three passes filter the same way: stop while the memory flag is set, skip links
        // already listed, and skip excluded authors. The order of the passes fixes the order of
        // the thumbnails.
        foreach (ReefConfig.ReefPicture p in reef.pictures)
        {
            if (stopAllocatingMemory)
            {
                break;
            }
            if (CheckUnique(p))
            {
                if (!p.authorId.Contains(FORBIDDEN_AUTHOR))
                {
                    GameObject obj = CreateGameObject(thumbType, p);
                    obj.name = Path.GetFileNameWithoutExtension(p.link);

                    allPictureDatas.Add(p);
                    allPictures.Add(obj);
                }
            }
        }

        foreach (ReefConfig.Hotspot h in reef.staticHotspots)
        {
            foreach (ReefConfig.ReefPicture p in h.pictures)
            {
                if (stopAllocatingMemory)
                {
                    break;
                }
                if (CheckUnique(p))
                {
                    if (!p.authorId.Contains(FORBIDDEN_AUTHOR))
                    {
                        GameObject obj = CreateGameObject(thumbType, p);
                        obj.name = Path.GetFileNameWithoutExtension(p.link);

                        allPictureDatas.Add(p);
                        allPictures.Add(obj);
                    }
                }
            }
        }

        foreach (ReefConfig.Tour t in reef.staticTours)
        {
            foreach (ReefConfig.ReefPicture p in t.pictures)
            {
                if (stopAllocatingMemory)
                {
                    break;
                }
                if (CheckUnique(p))
                {
                    if (!p.authorId.Contains(FORBIDDEN_AUTHOR))
                    {
                        GameObject obj = CreateGameObject(thumbType, p);
                        obj.name = Path.GetFileNameWithoutExtension(p.link);

                        allPictureDatas.Add(p);
                        allPictures.Add(obj);
                    }
                }
            }
        }
        

        // Centering on click is added only when the strip overflows. For example, 10 thumbnails
        // 120 wide make 1200, which exceeds a 1000-wide container, so every thumbnail gets
        // CenterOnClick.
        if (allPictures.Count * goImageThumbPrefab.GetComponent<UIWidget>().width > goImageContainer.GetComponent<UIWidget>().width)
        {
            foreach (GameObject go in allPictures)
            {
                if (go.GetComponent<CenterOnClick>() == null)
                {
                    go.AddComponent<CenterOnClick>();
                }
            }
        }

        // The flag is cleared after SetValues so that a later call can create thumbnails again.
        SetValues();
        stopAllocatingMemory = false;
	}

    /// <summary>
    /// Creates a thumbnail under goImageContainer, loads its texture from the given bundle and adds
    /// the asset's runtime size to usedMemory. For example, the link "pics/coral.jpg" looks up
    /// "coral_thumb" with MediumResReefBundle but "coral" with ImageBundle.
    /// </summary>
    GameObject CreateGameObject(ReefBundle.ReefBundleTypes reefBundleType, ReefConfig.ReefPicture p)
    {
        GameObject obj = AddItem(goImageContainer, goImageThumbPrefab); 

        string texName = Path.GetFileNameWithoutExtension(p.link);
        obj.name = texName;

        if (reefBundleType != ReefBundle.ReefBundleTypes.ImageBundle)
        {
            texName += THUMB_POSTFIX;
        }

        if (Debug.isDebugBuild)
        {
            Debug.Log("7 Create Game Object for texture asset " + texName + " from " + reefBundleType.ToString());
        }

        TextAsset asset = reefBundle.LoadTextFromReefBundle(reefBundleType, texName);
        // The 2x2 texture is a placeholder that LoadImage resizes. If the asset is missing, the
        // thumbnail keeps the placeholder.
        Texture2D tex = new Texture2D(2, 2);
        
        // Running total in KB. systemMemorySize is in MB, so it is converted to KB before the
        // ratio is taken.
        if (asset != null)
        {
            tex.LoadImage(asset.bytes);
            usedMemory += ((Profiler.GetRuntimeMemorySize(asset) / 1024));
        }
        systemMemory = SystemInfo.systemMemorySize * 1024L; //value in KB
        memoryUsage = (float)usedMemory / (float)systemMemory;

        // With 2048 MB of system memory (2,097,152 KB), the flag trips once thumbnails exceed
        // about 1,216,348 KB. The thumbnail that crosses the line is still shown.
        if (memoryUsage > MEMORY_USAGE_THRESHOLD)
        {
            stopAllocatingMemory = true;
            Debug.LogError(ERROR_MEMORY_LOW + Mathf.RoundToInt(usedMemory) + " / " + systemMemory + " (" + 100f * memoryUsage + "%)");
        }

        obj.GetComponent<UITexture>().mainTexture = tex;
        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// Scans the pictures already kept, comparing links, so only the first picture with a given
    /// link is kept.
    /// </summary>
    bool CheckUnique(ReefConfig.ReefPicture picture){
       
        bool unique = true;
        foreach (ReefConfig.ReefPicture p in allPictureDatas)
        {
            if (picture.link == p.link)
            {
                unique = false;
                break;
            }
        }
        return unique;
    }
    #endregion Init
    
    #region Events
    /// <summary>
    /// Only ImageBundle completions are handled. Thumbnails are reloaded with existing links
    /// skipped, and the table is repositioned to lay out any new ones. The pending click in
    /// imageToSet is then applied; if it is null, SetCurrentImage reselects currentImage instead.
    /// </summary>
    void _onLoadBundleComplete(ReefBundle.ReefBundleTypes reefBundleType, ReefConfig.Reef reef, string reefId)
    {
        if(reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle) 
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log(VERBOSE_MESSAGE_COMPLETE_RUN);
            }

            LoadImageThumbnailsFromReefData(ReefBundle.ReefBundleTypes.ImageBundle);
            hasLoadedFromBundle = true;
            UITable tb = goImageContainer.GetComponent<UITable>();
            if(tb)
            {
                tb.Reposition();
            }

            SetCurrentImage(imageToSet);
            SetValues();
        }
    }

    /// <summary>
    /// Load errors are only logged in debug builds. hasLoadedFromBundle stays false, so the next
    /// thumbnail click tries the load again.
    /// </summary>
    void _onLoadBundleError(ReefBundle.ReefBundleTypes reefBundleType, string reefId, string reefBundleUrl, string error)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning("Pics Bundle load error: " + error);
        }
    }

    void _onLoadBundleProgress(ReefBundle.ReefBundleTypes reefBundleType, string reefId, float progress)
    {
        if (Debug.isDebugBuild)
        {
           Debug.Log(VERBOSE_BUNDLE_PROGRESS);
        }
    }

    void _onReefBundleError(ReefBundle.ReefBundleTypes reefBundleType, string error)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogWarning("Pics Bundle load error: " + error);
        }
    }

    void _onLoadProgressListener(ReefBundle.ReefBundleTypes reefBundleType, float progress)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(VERBOSE_LOAD_PROGRESS + progress);
        }

    }
    #endregion Events
    #region UI
    /// <summary>
    /// Starts the image bundle download for the configured reef; no progress callback is passed.
    /// </summary>
    void LoadPicsAssetBundle()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log(VERBOSE_LOG_PICS + VERBOSE_MESSAGE_START);
        }
        string reefId = appConfig.reefId;
        reefBundle.LoadReefBundleFromWWW(ReefBundle.ReefBundleTypes.ImageBundle, reefId, _onLoadBundleComplete, _onReefBundleError, null);
    }

    private const string VERBOSE_LOG_PICS = "ReefMediaViewer.cs::";
    private const string VERBOSE_MESSAGE_START = "LoadPicsAssetBundle(): Start....";
    private const string VERBOSE_MESSAGE_COMPLETE_RUN = "_onLoadBundleComplete RUNNING";
    private const string VERBOSE_BUTTON_CLICK_1 = "SetValues(): hasLoadedFromBundle was false, loading bundle before displaying...";
    private const string VERBOSE_BUNDLE_PROGRESS = "BundleLoadingProgress...";
    private const string VERBOSE_LOAD_PROGRESS = "...loading from www...progress = ";

    private const string ERROR_MEMORY_LOW = "Cannot allocate more memory: ";
    /// <summary>
    /// The fraction of system memory that thumbnail assets may use before thumbnail creation stops.
    /// </summary>
    private const float MEMORY_USAGE_THRESHOLD = 0.58f;

    void SetValues(bool changeImageEvent = false)
	{
        if (allPictures != null && allPictures.Count > 0 && currentImage >= 0 && currentImage < allPictures.Count)
        {
            ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(allPictureDatas[currentImage].languages, GUIConfig.LangID);
            lblTitle.text = content.title;
            lblDescription.text = content.description;

            string texName = Path.GetFileNameWithoutExtension(allPictureDatas[currentImage].link);
            if (changeImageEvent)
            {
                FlurryEvents.OnViewImage(texName, reef.id);
            }

            if (Debug.isDebugBuild)
            {
                Debug.Log(VERBOSE_LOAD_TEX_FROM_REEF_BUNDLE 
                    + texName + VERBOSE_LOAD_TEX_FROM_REEF_BUNDLE_2 
                    + ReefBundle.ReefBundleTypes.ImageBundle.ToString());
            }
            TextAsset asset = reefBundle.LoadTextFromReefBundle(ReefBundle.ReefBundleTypes.ImageBundle, texName);

            Texture2D tex = new Texture2D(2, 2);
            if (asset != null)
            {
                tex.LoadImage(asset.bytes);
            }
            else
            {
                if(Debug.isDebugBuild)
                {
                    Debug.LogError("Bad image data: " + texName);
                }
                // A missing asset still replaces the view's texture with the blank 2x2 placeholder
                // and is reported as bad image data.
                FlurryEvents.SendDataError(ERROR_BAD_IMAGEDATA, texName);
            }


            if (goSmallScreen.activeSelf)
            {
                if (txtImage.mainTexture != null)
                {
                    // The old large texture is destroyed before it is replaced, because each call
                    // creates a new Texture2D that would otherwise stay in memory.
                    DestroyImmediate(txtImage.mainTexture, true);
                }

                lblCopyright.text = "Copyright © " + allPictureDatas[currentImage].authorId;
                txtImage.mainTexture = tex;

                // Child 0 of a thumbnail is its selection border.
                allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                if (txtImageFull.mainTexture != null)
                {
                    DestroyImmediate(txtImageFull.mainTexture, true);
                }

                lblCopyrightFull.text = "Copyright © " + allPictureDatas[currentImage].authorId;
                txtImageFull.mainTexture = tex;
            }
        }
    }
    private const string VERBOSE_LOAD_TEX_FROM_REEF_BUNDLE = "8 Load texture asset ";
    private const string VERBOSE_LOAD_TEX_FROM_REEF_BUNDLE_2 = " from ";
    
    /// <summary>
    /// Copies the prefab's local position, rotation and scale after parenting, because assigning
    /// Transform.parent keeps the world placement and would leave other local values. The layer
    /// follows the parent. With a null parent, the clone is returned unparented.
    /// </summary>
    GameObject AddItem(GameObject parent, GameObject prefab)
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
		return go;
    }

    /// <summary>
    /// A click before the bundle is loaded stores go and starts the download; later clicks select
    /// the image at once. If there are several clicks before the load completes, only the last go
    /// is kept.
    /// </summary>
    public void AttemptSetCurrentImage(GameObject go)
    {
        if (hasLoadedFromBundle == false)
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log(VERBOSE_LOG_PICS + VERBOSE_BUTTON_CLICK_1);
            }
            imageToSet = go;
            LoadPicsAssetBundle();
        }
        else
        {
            SetCurrentImage(go);
        }
    }
    #endregion UI
    #region Input
    /// <summary>
    /// Selects the first thumbnail whose name equals go.name: it moves the border, centers the
    /// thumbnail when CenterOnClick is present and refreshes the view. A null go reselects
    /// currentImage, which is reset to 0 if out of range. A go whose name matches no thumbnail
    /// changes nothing.
    /// </summary>
    public void SetCurrentImage(GameObject go)
	{
        if (go != null && allPictures != null)
        {
            if (Debug.isDebugBuild)
            {
                Debug.Log("SetCurrentImage(" + go.name + ")... Current image count in allPictures = " + allPictures.Count);
            }

            for (int i = 0; i < allPictures.Count; i++)
            {
                if (go.name == allPictures[i].name)
                {
                    //turn off border of previous image in left to right list
                    allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(false);
                    currentImage = i;
                    allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(true);

                    if (allPictures[i].GetComponent<CenterOnClick>() != null)
                    {
                        allPictures[i].GetComponent<CenterOnClick>().OnClick();
                    }
                    else
                    {
                        if(Debug.isDebugBuild)
                        {
                            Debug.Log("no center on click component");
                        }
                    }

                    SetValues(true);
                    return;
                }
            }
        }
        else if (allPictures != null && allPictures.Count > 0)
        {
            if(currentImage < 0 || currentImage >= allPictures.Count)
            {
                currentImage = 0;
            }
            allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(true);
            if (allPictures[currentImage].GetComponent<CenterOnClick>() != null)
            {
                allPictures[currentImage].GetComponent<CenterOnClick>().OnClick();
            }
            else
            {
                if(Debug.isDebugBuild)
                {
                    Debug.Log("no center on click component");
                }
            }

            SetValues(true);
        }
	}

    /// <summary>
    /// Steps back with wrap-around; with 5 pictures, index 0 becomes 4.
    /// </summary>
    public void OnPreviousImageClick()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        }
        if(allPictures!= null && allPictures.Count > 0 && currentImage >= 0 && currentImage < allPictures.Count)
        {
            allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(false);
            currentImage--;
            if (currentImage < 0)
            {
                currentImage = allPictures.Count - 1;
            }

            if (allPictures[currentImage].GetComponent<CenterOnClick>() != null)
            {
                allPictures[currentImage].GetComponent<CenterOnClick>().OnClick();
            }

            SetValues(true);
        }
        else
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("pictures wrong: " + allPictures + " currentImg: " + currentImage);
            }

            if (allPictures != null && Debug.isDebugBuild)
            {
                Debug.Log("piccount: " + allPictures.Count);
            }
        }
    }

    /// <summary>
    /// The sign of the touch's total horizontal drag picks the direction. A drag to the left
    /// (negative x) shows the next picture, a drag to the right shows the previous one, and exactly
    /// zero does nothing.
    /// </summary>
    public void OnSwipe() 
    {
        FlurryEvents.UserClicked("SwipeMediaViewer", true);
        if (UICamera.currentTouch.totalDelta.x < 0) //left
        {
            OnSwipeLeft();
        }
        else if(UICamera.currentTouch.totalDelta.x > 0) //right
        {
            OnSwipeRight();
        }
    }

    public void OnSwipeLeft()
    {
        OnNextImageClick();
    }

    public void OnSwipeRight()
    {
        OnPreviousImageClick();
    }
    
    /// <summary>
    /// Steps forward with wrap-around; with 5 pictures, index 4 becomes 0.
    /// </summary>
    public void OnNextImageClick()
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        }
        if (allPictures != null && allPictures.Count > 0 && currentImage >= 0 && currentImage < allPictures.Count)
        {
            allPictures[currentImage].transform.GetChild(0).gameObject.SetActive(false);
            currentImage++;
            if (currentImage > allPictures.Count - 1)
            {
                currentImage = 0;
            }

            if (allPictures[currentImage].GetComponent<CenterOnClick>() != null)
            {
                allPictures[currentImage].GetComponent<CenterOnClick>().OnClick();
            }

            SetValues(true);
        }
        else
        {
            if(Debug.isDebugBuild)
            {
                Debug.Log("pictures wrong: " + allPictures + " currentImg: " + currentImage);
            }
            if(allPictures != null && Debug.isDebugBuild)
            {
                Debug.Log("piccount: " + allPictures.Count);
            }
        }
    }

    /// <summary>
    /// Returns to the small view at panel depth 97, freeing the full-screen texture first. The
    /// views are switched before SetValues because SetValues picks its target from
    /// goSmallScreen.activeSelf.
    /// </summary>
    public void OnSmallScreenClick()
	{
        Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        gameObject.GetComponent<UIPanel>().depth = 97;
		if (txtImageFull.mainTexture != null)
		{
			DestroyImmediate(txtImageFull.mainTexture, true);
		}
		goSmallScreen.SetActive(true);
		goFullScreen.SetActive(false);
		SetValues();
	}

	/// <summary>
	/// Raises the panel to depth 125 for full screen, frees the small view's texture and reloads
	/// the image into txtImageFull.
	/// </summary>
	public void OnFullScreenClick()
	{
        if (Debug.isDebugBuild)
        {
            Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        }
        FlurryEvents.UserClicked("ReefMediaViewer_FullScreen");
		gameObject.GetComponent<UIPanel>().depth = 125;
		if (txtImage.mainTexture != null)
		{
			DestroyImmediate(txtImage.mainTexture, true);
		}
		goFullScreen.SetActive(true);
		goSmallScreen.SetActive(false);
		SetValues();
	}
	
	/// <summary>
	/// Resets to the small-view state and depth, then hides the viewer's first child; no texture is
	/// freed here.
	/// </summary>
	public void OnMediaViewerCloseClick()
	{
        if (Debug.isDebugBuild)
        {
            Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        }
        gameObject.GetComponent<UIPanel>().depth = 97;
		goFullScreen.SetActive(false);
		goSmallScreen.SetActive(true);
        gameObject.transform.GetChild(0).gameObject.SetActive(false);
	}

    public void OnReefImageClick(GameObject go)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(this.GetType().Name + " - " + MethodBase.GetCurrentMethod());
        }
        AttemptSetCurrentImage(go);
    }

    /// <summary>
    /// go is a thumbnail's border, shown while the thumbnail is pressed or hovered.
    /// </summary>
    public void OnReefImageHoverPressed(GameObject go)
    {
        go.SetActive(true);
    }
    /// <summary>
    /// Hides the border on release unless its parent is the current thumbnail. This expects
    /// allPictures to be non-empty.
    /// </summary>
    public void OnReefImageHoverExitReleased(GameObject go)
    {

        if (go.transform.parent.name != allPictures[currentImage].name)
        {
            go.SetActive(false);
        }
    }
    #endregion Input
	#region Resize
	void OnResize()
	{
	}

	/// <summary>
	/// Fits the full image inside its parent. If the image is wider, its width is clamped and its
	/// height follows the aspect ratio; otherwise its height is set to the parent's and its width
	/// follows. For example, a 1600-wide image in a 1200-wide parent becomes 1200 wide.
	/// </summary>
	void OnResizeFull()
	{
		//align to width
		if (txtImageFull.width > txtImageFull.transform.parent.GetComponent<UIWidget>().width)
		{
			txtImageFull.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			txtImageFull.width = txtImageFull.transform.parent.GetComponent<UIWidget>().width;
		}
		else
		{
			txtImageFull.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
			txtImageFull.height = txtImageFull.transform.parent.GetComponent<UIWidget>().height;
		}
	}
    #endregion Resize
    /// <summary>
    /// Relabels the current picture in the new language without reloading its texture.
    /// </summary>
    public void OnLanguageChange()
    {
        if (allPictureDatas != null && allPictureDatas.Count > currentImage)
        {
            ReefConfig.LanguageContent content = ReefConfig.GetLanguageContent(allPictureDatas[currentImage].languages, GUIConfig.LangID);
            lblTitle.text = content.title;
            lblDescription.text = content.description;
        }
    }
}
