/*
 * Drives the reef detail bar on the region map. SetValues fills labels, tag icons and preview
 * images for one reef and picks which action button (activate, download, downloading, dive) to
 * show. AppConfig download and license callbacks and static cancel/delete callbacks then switch
 * those buttons for events whose id matches the stored reefId. A safari tour panel can replace the
 * images and text, listing the reef's tours and highlighting the chosen tour's reefs on the
 * RegionMap. GetObjects must run (it is called from Start) before SetValues or the click handlers,
 * since they use appConfig, regionMap, regionBundle and the icon colours it sets.
 */
using UnityEngine;
using System.Collections.Generic;

public class BottomBar : MonoBehaviour {
	/// <summary>
	/// Static dialog texts shared by every instance; OnActivateClick puts the reef name between the
	/// two question parts, so they must include their own spacing.
	/// </summary>
	public static string dialogQuestion1;
	public static string dialogQuestion2;
	public static string dialogDownloadError;
	public static string dialogActivateReefGuest;
	public static string dialogRegister;
    public static string dialogOfflineRequest;

	public RegionMapController regionMapController;
    /// <summary>
    /// Action buttons. Each state branch below sets all of them at once, so that only one shows.
    /// </summary>
    public GameObject goActivate, goDive, goDownload, goDownloading, goPreview;
	public GameObject goImageContainer,goChallengeContainer;
    public GameObject goPopUpQuestion, goPopUpAlert, goPopUpHint2;
	public GameObject goInfoTextContainer;
	public GameObject goSafariTourContainer, safariTourItemPrefab, safariTourContainer;

	public UITexture txtReefImage;
	public UILabel lblReefName, lblSubregionName;
	public UILabel lblMediaviewerCount, lblHotspotCount, lblTourCount;
	public UILabel lblExcerpt;
	public UILabel popUpQuestionText, popUpAlertText, popUpHint2Text, popUpHint2ButtonYes;
	public UIScrollView infoScrollView;
	public UISprite icoAttention, icoRecommend, icoMarinepark, icoWreck, icoNightDive, icoFish, icoCoral,
		icoCavern, icoBigFish, icoBeach, icoDailyBoat, icoSafari;
	public UIProgressBar progressBar;
	
	private Color colourIconActive;
	private Color colourIconInactive;
	private Color buttonBlueNormal;

	private GameObject appConfigObject;
	private AppConfig appConfig;
	/// <summary>
	/// Taken from the App Config object; it supplies safari data for the tour panel and the reef's
	/// safari references.
	/// </summary>
	private RegionBundle regionBundle;
	private RegionMap regionMap;

	public string reefId;
	private string reefName;

	/// <summary>
	/// True from the first download start event for the selected reef until all bundles complete,
	/// one fails or the download is cancelled. While set, SetValues shows the downloading button
	/// instead of working out the state.
	/// </summary>
	private bool isDownloading;
	/// <summary>
	/// Counts completed bundle downloads for the selected reef; reset on the first start of a new
	/// download.
	/// </summary>
	private int completedBundles;
	
	// safari tour
	private List<GameObject> safariTourItems = new List<GameObject>();
	/// <summary>
	/// Index into safariTourItems of the highlighted tour, or -1 for none. Select and deselect use
	/// it, so it must be changed only after DeselectSafari has run on the old index.
	/// </summary>
	private int currentSafari;
	
	// Use this for initialization
	void Start() {
		// GetObjects finds appConfig, so it has to come before the license listener is added.
		GetObjects();
		
		appConfig.AddBuyReefLicenseSuccessListener(new AppConfig.OnBuyReefLicenseSuccessListener(OnActivateSuccess));
	}

    void OnEnable() {
        // Tells other listeners whether the bar is visible; OnDisable sends false.
        EventManager.instance.fire<bool>("onEnabledBottomBar", true);
    }

    void OnDisable() {
        EventManager.instance.fire<bool>("onEnabledBottomBar", false);
    }

	public void OnDestroy() {
		// The static listeners are removed unconditionally, but the appConfig ones only if
		// GetObjects got as far as finding appConfig.
		ReefConfig.RemoveOnDeleteBundleListener(new ReefConfig.OnDeleteBundle(OnDeleteBundle));
        ReefDownloadList.RemoveOnDownloadCancelListener(new ReefDownloadList.OnDownloadCancelListener(OnDownloadCancel));				
		
		if(appConfig != null) {
			appConfig.RemoveDownloadStartListener(new AppConfig.OnDownloadStartListener(OnDownloadStart));
			appConfig.RemoveDownloadProgressListener(new AppConfig.OnDownloadProgressListener(OnDownloadProgress));
			appConfig.RemoveDownloadCompleteListener(new AppConfig.OnDownloadCompleteListener(OnDownloadComplete));
			appConfig.RemoveDownloadErrorListener(new AppConfig.OnDownloadErrorListener(OnDownloadError));	
			appConfig.RemoveBuyReefLicenseSuccessListener(new AppConfig.OnBuyReefLicenseSuccessListener(OnActivateSuccess));
		}
	}

	/// <summary>
	/// Loads the icon colours, finds the region map and App Config objects and registers the
	/// listeners. The appConfig listeners are added only on the first call, guarded by
	/// appConfigObject, so calling this again does not add them twice. Each call clears
	/// isDownloading.
	/// </summary>
	public void GetObjects() {
		colourIconActive = GUIConfig.GetColourValue("iconActive");
		colourIconInactive = GUIConfig.GetColourValue("iconInactive");
		buttonBlueNormal = GUIConfig.GetColourValue("buttonBlueNormal");
		
        GameObject regionMapObj = GameObject.Find("Region Map");
		// A missing "Region Map" object leaves regionMap null; the safari highlight calls need it.
		if(regionMapObj != null) {
			regionMap = regionMapObj.GetComponent<RegionMap>();
		}

        if(this.appConfigObject == null) {
			this.appConfigObject = GameObject.Find("App Config").gameObject;
	        this.appConfig = this.appConfigObject.GetComponent<AppConfig>();
			this.appConfig.AddDownloadStartListener(new AppConfig.OnDownloadStartListener(OnDownloadStart));
			this.appConfig.AddDownloadProgressListener(new AppConfig.OnDownloadProgressListener(OnDownloadProgress));
			this.appConfig.AddDownloadCompleteListener(new AppConfig.OnDownloadCompleteListener(OnDownloadComplete));
			this.appConfig.AddDownloadErrorListener(new AppConfig.OnDownloadErrorListener(OnDownloadError));
	        this.regionBundle = this.appConfigObject.GetComponent<RegionBundle>();		
		}
        this.isDownloading = false;

		// These static listeners are removed and added again on every GetObjects call, unlike the
		// appConfig ones above, so only one of each stays registered.
		ReefDownloadList.RemoveOnDownloadCancelListener(new ReefDownloadList.OnDownloadCancelListener(OnDownloadCancel));
		ReefConfig.RemoveOnDeleteBundleListener(new ReefConfig.OnDeleteBundle(OnDeleteBundle));
		ReefDownloadList.AddOnDownloadCancelListener(new ReefDownloadList.OnDownloadCancelListener(OnDownloadCancel));						
		ReefConfig.AddOnDeleteBundleListener(new ReefConfig.OnDeleteBundle(OnDeleteBundle));		
	}

	/// <summary>
	/// When the selected reef's bundle is deleted, only the download button stays visible. Bundles
	/// of other reefs leave the bar alone.
	/// </summary>
	private void OnDeleteBundle(string itemId) {
		if(this.reefId == itemId) {
			
			goDive.SetActive(false);
			goDownload.SetActive(true);
			goActivate.SetActive(false);
			goDownloading.SetActive(false);
			goPreview.SetActive(false);
			
		}
	}
	
	/// <summary>
	/// Logs the call and returns the id last set by SetValues, or null before the first call.
	/// </summary>
	public string GetSelectedReefId() {
		Debug.Log(GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		return this.reefId;
	}

	public string GetSelectedReefName() {
		Debug.Log(GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		return this.reefName;
	}

	/// <summary>
	/// Closes the safari panel if it is open when another reef is selected. DeselectSafari runs
	/// first because it needs the old index, then the images and info text come back.
	/// </summary>
	private void ReefIdChanged() {
		if(goSafariTourContainer.activeSelf) {
			DeselectSafari();
			currentSafari = -1;
			goImageContainer.SetActive(true);
	    	goInfoTextContainer.SetActive(true);
			goSafariTourContainer.SetActive(false);
			currentSafari = 0;
		}
	}
	
	public void SetValues(string reefId, string reefName, Texture2D reefImage, string subregionName, bool isUnlocked, int challenge,
    		int mediaviewerCount, int hotspotCount, int tourCount, 
    		bool hasAttention, bool hasRecommend, string hasMarinepark, bool hasWreck, bool hasNightDive, bool hasFish, bool hasCoral, bool hasCavern,
    		bool hasBigFish, bool hasBeach, bool hasDailyBoat, bool hasSafari, List<Texture2D> previewImgTextures
            , string excerpt) {
        
		// On the first call reefId is still null, so nothing is reset. Later calls with a
		// different id close the safari panel and drop the downloading state of the previous reef.
		if(this.reefId != null && !this.reefId.Equals(reefId)) {
			ReefIdChanged();
			isDownloading = false;
		}
		this.reefId = reefId;

			
		// reef image
		if(reefImage == null) {
			Texture2D texture = Resources.Load("reef_default") as Texture2D;
			if(texture == null) {
				reefImage = new Texture2D(2, 2);
			} else {
				reefImage = texture;
			}
		}
		txtReefImage.mainTexture = reefImage;

		this.reefName = reefName;
		lblSubregionName.text = subregionName;
		lblReefName.text = reefName.ToUpper();
		
		
		
		
		// detect dive / activate / download
		if(!isDownloading) {
			if(Debug.isDebugBuild) Debug.Log("Downloading: "+isDownloading+", Unlocked: "+isUnlocked);
			if(isUnlocked) { // BUNDLE DOWNLOAD BUTTON
				ReefBundle.ReefBundleTypes reefBundleType;
				// The bundle type that must be installed for diving depends on the loaded scene
				// index: 1 or 2 check the medium-res bundle, 3 the high-res one, and any other
				// index the image bundle.
				if(Application.loadedLevel == 2 || Application.loadedLevel == 1) {
					if(Debug.isDebugBuild) Debug.Log("(Application.loadedLevel == 2 || Application.loadedLevel == 1).....");
					reefBundleType = ReefBundle.ReefBundleTypes.MediumResReefBundle;
				} else if(Application.loadedLevel == 3) {
					if(Debug.isDebugBuild) Debug.Log("(Application.loadedLevel == 3).....");
					reefBundleType = ReefBundle.ReefBundleTypes.HighResReefBundle;
				} else {
					if(Debug.isDebugBuild) Debug.Log("else.....");
					reefBundleType = ReefBundle.ReefBundleTypes.ImageBundle;
				}
				
				if(ReefConfig.HasReefBundleInstalled(reefBundleType, reefId)) {
					if(Debug.isDebugBuild) Debug.Log("ReefConfig.HasReefBundleInstalled("+reefBundleType.ToString()+", "+reefId+") = TRUE");
					goDive.SetActive(true);
					goActivate.SetActive(false);
					goDownload.SetActive(false);
					goDownloading.SetActive(false);
					goPreview.SetActive(false);
				} else {
					if(Debug.isDebugBuild) Debug.Log("ReefConfig.HasReefBundleInstalled("+reefBundleType.ToString()+", "+reefId+") = FALSE");
					goDive.SetActive(false);
					goActivate.SetActive(false);
					goDownload.SetActive(true);
					goDownloading.SetActive(false);
					goPreview.SetActive(false);
					
				}
			} else {
				// A locked reef shows only the activate button, whatever is installed.
				goActivate.SetActive(true);
				goDive.SetActive(false);
				goDownload.SetActive(false);
				goDownloading.SetActive(false);
				goPreview.SetActive(false);
			}
		} else {
			goDownloading.SetActive(true);
			goDownload.SetActive(false);
			goDive.SetActive(false);
			goActivate.SetActive(false);
			goPreview.SetActive(false);
		}
		
		// challenge
		for(int i = 0; i < goChallengeContainer.transform.childCount; i++) {
			goChallengeContainer.transform.GetChild(i).gameObject.SetActive(false);
		}
		goChallengeContainer.transform.GetChild(challenge - 1).gameObject.SetActive(true);
		

		lblMediaviewerCount.text = mediaviewerCount.ToString();
		lblHotspotCount.text = hotspotCount.ToString();
		lblTourCount.text = tourCount.ToString();

		// set tags of reef
		// attention
		if(hasAttention) {
			icoAttention.color = colourIconActive;
		} else {
			icoAttention.color =  colourIconInactive;
		}
		// recommend
		if(hasRecommend) {
			icoRecommend.color = colourIconActive;
		} else {
			icoRecommend.color =  colourIconInactive;
		}
		// marinepark
		if(hasMarinepark.Length > 0) {
			icoMarinepark.color = colourIconActive;
		} else {
			icoMarinepark.color =  colourIconInactive;
		}
		// wreck
		if(hasWreck) {
			icoWreck.color =  colourIconActive;
		} else {
			icoWreck.color =  colourIconInactive;
		}
		// From here on each tag's collider is turned on only when the tag applies, so inactive
		// icons cannot be tapped. The attention, recommend and marine park icons only change
		// colour.
		icoWreck.GetComponent<BoxCollider>().enabled = hasWreck;
		// night diving
		if(hasNightDive) {
			icoNightDive.color =  colourIconActive;
		} else {
			icoNightDive.color =  colourIconInactive;
		}
		icoNightDive.GetComponent<BoxCollider>().enabled = hasNightDive;
		// fish
		if(hasFish) {
			icoFish.color =  colourIconActive;
		} else {
			icoFish.color =  colourIconInactive;
		}
		icoFish.GetComponent<BoxCollider>().enabled = hasFish;
		// coral
		if(hasCoral) {
			icoCoral.color =  colourIconActive;
		} else {
			icoCoral.color =  colourIconInactive;
		}
		icoCoral.GetComponent<BoxCollider>().enabled = hasCoral;
		// cavern
		if(hasCavern) {
			icoCavern.color =  colourIconActive;
		} else {
			icoCavern.color =  colourIconInactive;
		}
		icoCavern.GetComponent<BoxCollider>().enabled = hasCavern;
		// big fish
		if(hasBigFish) {
			icoBigFish.color =  colourIconActive;
		} else {
			icoBigFish.color =  colourIconInactive;
		}
		icoBigFish.GetComponent<BoxCollider>().enabled = hasBigFish;
		// beach dive
		if(hasBeach) {
			icoBeach.color =  colourIconActive;
		} else {
			icoBeach.color =  colourIconInactive;
		}
		icoBeach.GetComponent<BoxCollider>().enabled = hasBeach;
		// dailyboat
		if(hasDailyBoat) {
			icoDailyBoat.color =  colourIconActive;
		} else {
			icoDailyBoat.color =  colourIconInactive;
		}
		icoDailyBoat.GetComponent<BoxCollider>().enabled = hasDailyBoat;
		// safari
		if(hasSafari) {
			// Safari uses the blue button colour rather than the active icon colour, since its
			// icon opens the tour panel.
			icoSafari.color = buttonBlueNormal;
			icoSafari.gameObject.GetComponent<BoxCollider>().enabled = true;
		} else {
			icoSafari.color =  colourIconInactive;
			icoSafari.gameObject.GetComponent<BoxCollider>().enabled = false;
		}
		
		
		// add preview images to image holder
		int filledCount = 0;
		// There are five image slots. With fewer than five textures, all five slots have their old
		// texture destroyed and only the first Count get a new one. With 3 textures, slots 0-2 are
		// filled and slots 3-4 are left without a new texture. With five or more, slots up to
		// Count are replaced, so the child count must be at least Count.
		if(previewImgTextures.Count < 5) {
			for(int i = 0; i < 5; i++) {
				if(goImageContainer.transform.GetChild(i) != null) {
					if(goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture != null) {
						DestroyImmediate(goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture, true);
					}
					
					if(i < previewImgTextures.Count) {
						goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture = previewImgTextures[i];
					}
					filledCount++;
				}
			}
		} else {
			for(int i = 0; i < previewImgTextures.Count; i++) {
				if(goImageContainer.transform.GetChild(i) != null) {
					if(goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture != null) {
						DestroyImmediate(goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture, true);
					}
					goImageContainer.transform.GetChild(i).GetComponent<UITexture>().mainTexture = previewImgTextures[i];
					filledCount++;
				}
			}
		}
		
		// sets the excerpt text
			if(infoScrollView != null) {infoScrollView.ResetPosition();} else {Debug.Log("infoscrollview ref got lost");}
		lblExcerpt.text = excerpt;
		lblExcerpt.overflowMethod = UILabel.Overflow.ResizeHeight;
		lblExcerpt.gameObject.SetActive(false);
		lblExcerpt.gameObject.SetActive(true);

			if(infoScrollView != null) {infoScrollView.ResetPosition();} else {Debug.Log("infoscrollview ref got lost");}
		
	}
	
	/// <summary>
	/// Each login role opens a different popup. The question popup asks to activate this reef or to
	/// go online, and guests get the hint popup with a register button. Any other role does
	/// nothing. PopUpManager.popUpType is static and set before Show so the popup knows which
	/// action its answer belongs to.
	/// </summary>
	public void OnActivateClick() {
        if(Debug.isDebugBuild) Debug.Log(GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		if(appConfig.userRole == AppConfig.LoginStatus.USER) {
			PopUpManager.popUpType = PopUpManager.PopUpType.ActivateReef;
			popUpQuestionText.text = dialogQuestion1 + reefName + dialogQuestion2;
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		} else if(appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE) {
			PopUpManager.popUpType = PopUpManager.PopUpType.OfflineRequest;
			popUpQuestionText.text = dialogOfflineRequest;
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		} else if(appConfig.userRole == AppConfig.LoginStatus.GUEST) {
			PopUpManager.popUpType = PopUpManager.PopUpType.ActivateReefGuest;
			popUpHint2Text.text = dialogActivateReefGuest;
			popUpHint2ButtonYes.text = dialogRegister;
			popUpHint2ButtonYes.transform.parent.GetComponent<UIWidget>().leftAnchor.absolute = -155;
			goPopUpHint2.GetComponent<PopUpManager>().Show();
		}
		
	}
	
	/// <summary>
	/// Only a logged-in online user starts downloads: three bundles (medium-res, high-res, image),
	/// each queued separately. Offline users and everyone else get a switch-online question with
	/// different texts.
	/// </summary>
	public void OnDownloadClick() {
		Debug.Log(GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		// good user
		if(appConfig.userRole == AppConfig.LoginStatus.USER) {
			// get url's
			string mediumResUrl = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.MediumResReefBundle, appConfig.reefId,
					appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
			string highResUrl = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.HighResReefBundle, appConfig.reefId,
					appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
			string imageUrl = ReefConfig.GetDownloadServerReefBundleUrl(ReefBundle.ReefBundleTypes.ImageBundle, appConfig.reefId,
					appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);

			// The downloads use appConfig.reefId, while the event handlers below react only when
			// the event's item id equals this bar's reefId.
			appConfig.DownloadFromWWW(mediumResUrl, "reef", ReefBundle.ReefBundleTypes.MediumResReefBundle, appConfig.reefId);
			appConfig.DownloadFromWWW(highResUrl, "reef", ReefBundle.ReefBundleTypes.HighResReefBundle, appConfig.reefId);
			appConfig.DownloadFromWWW(imageUrl, "reef", ReefBundle.ReefBundleTypes.ImageBundle, appConfig.reefId);
			FlurryEvents.OnDownload("Download_Reef", appConfig.reefId);
			
		} else if(appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE) {		// user in offline mode
			PopUpManager.popUpType = PopUpManager.PopUpType.SwitchOnline;
			popUpQuestionText.text = ReefLocalization.GetDialog("dialogOfflineRequest");
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		} else {
			PopUpManager.popUpType = PopUpManager.PopUpType.SwitchOnline;
			popUpQuestionText.text = ReefLocalization.GetDialog("dialogSwitchOnline");
			goPopUpQuestion.GetComponent<PopUpManager>().Show();
		}
	}
	
	/// <summary>
	/// completedBundles is reset only on the first start event. The second and third bundle starts
	/// arrive with isDownloading already true, so the count keeps the bundles that have already
	/// finished.
	/// </summary>
	private void OnDownloadStart(string itemType, string itemId) {
		if(itemId == reefId) {
			if(!isDownloading) completedBundles = 0;
			isDownloading = true;
			goDownloading.SetActive(true);
			goDownload.SetActive(false);
			goDive.SetActive(false);
			goActivate.SetActive(false);
		}
	}

	/// <summary>
	/// The overloads that take a bundle type just forward. The one whose signature matches the
	/// listener delegate is the one bound in GetObjects.
	/// </summary>
	private void OnDownloadStart(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId) {
		OnDownloadStart(itemType, itemId);
	}

	/// <summary>
	/// Progress for the selected reef also switches to the downloading button if it is not showing,
	/// so the bar shows the download even when no start event came while this reef was selected.
	/// </summary>
	private void OnDownloadProgress(string itemType, string itemId, float progress) {
		if(itemId == reefId) {
			if(!goDownloading.activeSelf) {
				goDownloading.SetActive(true);
				goDownload.SetActive(false);
				goDive.SetActive(false);
				goActivate.SetActive(false);
			}
			progressBar.value = progress;
		}
	}

	private void OnDownloadProgress(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, float progress) {
		OnDownloadProgress(itemType, itemId, progress);
	}

	/// <summary>
	/// Dive is shown and isDownloading cleared only once all three bundles started by
	/// OnDownloadClick have finished.
	/// </summary>
	private void OnDownloadComplete(string itemType, string itemId, WWW itemDownload) {
		// Completions for other reefs are ignored. For example, after three starts the count goes
		// 1, 2, 3, and only the third completion shows dive.
		if(itemId == reefId) {
			completedBundles++;
			if(completedBundles >= 3) {
				isDownloading = false;
				goDive.SetActive(true);
				goDownloading.SetActive(false);
			}
		}
	}

	private void OnDownloadComplete(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, WWW itemDownload) {
		OnDownloadComplete(itemType, itemId, itemDownload);
	}

	/// <summary>
	/// Any single failed bundle ends the downloading state for the reef and shows the download
	/// button with an alert. The counter is not cleared here but is reset by the next start,
	/// because isDownloading is now false.
	/// </summary>
	private void OnDownloadError(string itemType, string itemId, string itemUrl, string error) {
		if(itemId == reefId) {
			isDownloading = false;
			goDownload.SetActive(true);
			goDownloading.SetActive(false);
			
			PopUpManager.popUpType = PopUpManager.PopUpType.Default;
			popUpAlertText.text = dialogDownloadError;
			goPopUpAlert.GetComponent<PopUpManager>().Show();
		}
	}
	
	private void OnDownloadError(string itemType, ReefBundle.ReefBundleTypes reefBundleType, string itemId, string itemUrl, string error) {
		OnDownloadError(itemType, itemId, itemUrl, error);
	}
    
    /// <summary>
    /// Unlike an error, a cancel also puts the progress bar back to zero and shows no popup.
    /// </summary>
    private void OnDownloadCancel(string itemId) {
        if(itemId == this.reefId) {
            this.isDownloading = false;
            goDownload.SetActive(true);
            goDownloading.SetActive(false);
			progressBar.value = 0f;
        }
    }

    private void OnDownloadCancel(ReefBundle.ReefBundleTypes reefBundleType, string itemId) {
        OnDownloadCancel(itemId);
    }

	/// <summary>
	/// After a purchase, dive is offered only if all three bundle types are installed. SetValues,
	/// by contrast, checks a single type chosen by scene.
	/// </summary>
	public void OnActivateSuccess(string userId, float credits, string reefId) {
		if(this.reefId == reefId) {
			// reef was activated, check if reef is already downloaded, if not show download button
            if(ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.MediumResReefBundle, reefId)
            && ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.HighResReefBundle, reefId)
            && ReefConfig.HasReefBundleInstalled(ReefBundle.ReefBundleTypes.ImageBundle, reefId)) {
				goDive.SetActive(true);
				goDownload.SetActive(false);
				goActivate.SetActive(false);
				goDownloading.SetActive(false);
			} else {
				goDive.SetActive(false);
				goDownload.SetActive(true);
				goActivate.SetActive(false);
				goDownloading.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Updates only the texts for a new language. The buttons, icons and images stay as they are.
	/// </summary>
	public void OnLanguageChange(string reefName, string subregionName, string excerpt) {
		this.reefName = reefName;

		lblSubregionName.text = subregionName;
		lblReefName.text = reefName.ToUpper();

		if(lblExcerpt != null) {
			lblExcerpt.text = excerpt;
			lblExcerpt.overflowMethod = UILabel.Overflow.ResizeHeight;
			lblExcerpt.gameObject.SetActive(false);
			lblExcerpt.gameObject.SetActive(true);
		}
	}
	
	// safari tours
	private GameObject AddItem(GameObject parent, GameObject prefab) {
		GameObject go = Instantiate(prefab) as GameObject;
        if(go != null && parent != null) {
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
	/// Toggles between the tour panel and the images and info text. Opening rebuilds the list for
	/// the current reef and selects the first tour if there is any. Closing removes the highlight
	/// before the index is cleared.
	/// </summary>
	public void OnSafariToursOpenCloseClick() {
		Debug.Log (GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		if(!goSafariTourContainer.activeSelf) {
			FlurryEvents.UserClicked("RegionMap_BotmomBarSafariTours", "State", "On");
			// fill list of safari tours
			FillSafariTourContainer();
			
			if(safariTourItems.Count > 0) {
				currentSafari = 0;
				SelectSafari();
			} else {
				currentSafari = -1;
			}
			
			goSafariTourContainer.SetActive(true);
			goImageContainer.SetActive(false);
	    	goInfoTextContainer.SetActive(false);
		} else {
			FlurryEvents.UserClicked("RegionMap_BotmomBarSafariTours", "State", "Off");
			// unhighlight safari
			DeselectSafari();
			
			currentSafari = -1;
			goImageContainer.SetActive(true);
	    	goInfoTextContainer.SetActive(true);
			goSafariTourContainer.SetActive(false);
		}
	}
	
	/// <summary>
	/// Tours are matched by object name, which FillSafariTourContainer sets to the safari id.
	/// Clicking the tour that is already selected removes its highlight. Any other tour moves the
	/// selection to it and highlights its reefs on the map.
	/// </summary>
	public void OnShowSafariTour(GameObject safariId) {
		Debug.Log (GetType().Name+" - "+System.Reflection.MethodBase.GetCurrentMethod());
		FlurryEvents.UserClicked("RegionMap_ShowSafariTour", "SafariIDName", safariId.name);
		
		// The currentSafari >= 0 test comes first, so the list is never indexed with -1.
		if(currentSafari >= 0 && safariTourItems.Count > 0 && safariTourItems[currentSafari].name.Equals(safariId.name)) {
			DeselectSafari();
			
			currentSafari = -1;
		} else {
			DeselectSafari();
			
			SetCurrentSafari(safariId.name);
			SelectSafari();
			
			// show selected safari tour reefs on map
			regionMap.HighlightSafari(GetListOfReefIdsInTour(safariId.name));
		}
	}
	
	/// <summary>
	/// Searches the region's safaris by id and returns the ids of their reefs. Duplicate ids mean
	/// the last match wins. An unknown id gives an empty list.
	/// </summary>
	private List<string> GetListOfReefIdsInTour(string tourId) {
		List<string> result = new List<string>();
		
		// determine the safari
		List<ReefConfig.ReefIds> reefRefs = null;
		foreach(ReefConfig.Safari safari in regionBundle.region.safaries) {
			if(safari.id.Equals(tourId)) {
				reefRefs = safari.reefRefs;
			}
		}
		
		// filling the result
		if(reefRefs != null) {
			foreach(ReefConfig.ReefIds reefRef in reefRefs) {
				result.Add(reefRef.id);
			}
		}

		return result;
	}

	public void ImagesClicked() {
	}

    /// <summary>
    /// Rebuilds the tour rows for the current reef. Destroy is deferred, so the old rows can still
    /// exist for the rest of the frame, but they are already gone from the list. The prefab's
    /// children are used by index: 0 holds the name label, 1 the reef count, 3 a coloured label and
    /// 4 the selection border, and the select methods rely on this order.
    /// </summary>
    private void FillSafariTourContainer() {
        // remove old content
        foreach(GameObject go in this.safariTourItems) {
            Destroy(go);
        }
        this.safariTourItems.Clear();

        // fill items
        foreach(ReefConfig.SafariIds safariId in regionBundle.FindRegionReef(this.reefId).safariRefs) {
            GameObject safariItem = AddItem(this.safariTourContainer, this.safariTourItemPrefab);
            // The row is named by safari id, so SetCurrentSafari and OnShowSafariTour can find it
            // by name.
            safariItem.name = safariId.id;
            Transform t = safariItem.transform;
            
            // name
            t.GetChild(0).GetComponent<UILabel>().text = regionBundle.GetSafariName(safariId.id);
            t.GetChild(0).GetComponent<SetObjectsColour>().SetColours();
            
            // reef count
            t.GetChild(1).GetComponent<UILabel>().text = regionBundle.GetSafariReefCount(safariId.id) + "";
            t.GetChild(3).GetComponent<SetObjectsColour>().SetColours();
            
            this.safariTourItems.Add(safariItem);
        }

        this.UpdateSafariTourPositions();
    }

    /// <summary>
    /// Lays out the rows as a vertical list. An empty or null list returns at once.
    /// </summary>
    private void UpdateSafariTourPositions() {
        if(this.safariTourItems == null || this.safariTourItems.Count <= 0) return;
        
        // update bounds
        int y = this.safariTourItemPrefab.GetComponent<UIWidget>().height;
        for(int i=0; i < safariTourItems.Count; i++) {
            if(i == 0) {
                // The first item goes just below the container's top-left local corner, and each
                // next one a full prefab height below the previous. With a height of 40, items sit
                // at top-1, top-41, top-81.
                safariTourItems[i].transform.localPosition = this.safariTourContainer.GetComponent<UIWidget>().localCorners[1] - Vector3.up;
                safariTourItems[i].SetActive(true);
            } else {
                safariTourItems[i].transform.localPosition = this.safariTourItems[i - 1].transform.localPosition - y * Vector3.up;
                safariTourItems[i].SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Sets currentSafari to the first row whose name equals the id, or -1 if none does. In that
    /// case SelectSafari does nothing.
    /// </summary>
    private void SetCurrentSafari(string safariId) {
        this.currentSafari = -1;
        for(int i=0; i < safariTourItems.Count; i++) {
            if(safariId.Equals(this.safariTourItems[i].name)) {
                this.currentSafari = i;
                break;
            }
        }
    }
	
	/// <summary>
	/// Gives the current row the highlight colour, shows its border and highlights its reefs on the
	/// map. An index out of range does nothing.
	/// </summary>
	private void SelectSafari() {
		if(this.safariTourItems.Count > 0 && this.currentSafari >= 0 && this.currentSafari < this.safariTourItems.Count) {
			// selected container
			Transform t = this.safariTourItems[currentSafari].transform;
	        if(t != null) {
				// text
				t.GetChild(0).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomSafariH");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().SetNormalColours("bottomSafariH");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().SetHoverTouchColours("bottomSafariH");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().UpdateColor(true);
				t.GetChild(3).GetComponent<UILabel>().color = GUIConfig.GetColourValue("bottomSafariH");
				
				// border
				t.GetChild(4).gameObject.SetActive(true);
	        }
			
			// highlight it on map
			regionMap.HighlightSafari(GetListOfReefIdsInTour(this.safariTourItems[currentSafari].name));
		}
	}
	
	/// <summary>
	/// Puts the current row back to its normal and hover colours, hides its border and clears the
	/// map highlight. It does nothing when no row is selected.
	/// </summary>
	private void DeselectSafari() {
		if(this.safariTourItems.Count > 0 && this.currentSafari >= 0 && this.currentSafari < this.safariTourItems.Count) {
			// selected container
			Transform t = this.safariTourItems[currentSafari].transform;
	        if(t != null) {
				// text
				t.GetChild(0).GetComponent<UILabel>().color = GUIConfig.GetColourValue("iconActive");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().SetNormalColours("buttonBlueNormal");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().SetHoverTouchColours("buttonBlueHover");
				t.GetChild(3).GetComponent<SwitchObjectsColour>().UpdateColor(true);
				t.GetChild(3).GetComponent<UILabel>().color = GUIConfig.GetColourValue("buttonBlueNormal");
				
				// border
				t.GetChild(4).gameObject.SetActive(false);
	        }
			
			// unhighlight it on map
			regionMap.UnHighlightSafari();
		}
	}
}
