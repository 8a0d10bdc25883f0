using UnityEngine;
using System.Collections.Generic;

public class PopUpManager : MonoBehaviour
{
    public enum PopUpType
    {
        Default,
        ReleaseNotes,
        UpdateNote,
        LoginGuest,
        DownloadMissingReefs,
        ActivateReef,
        ActivateReefGuest,
        ActivateReefLM,
        DownloadError,
        EditSaveError,
        NoConnection,
        RemoveDevice,
        OfflineRequest,
        SwitchOnline,
        QuitApplication,
        WantToLogout,
		ReefNeedsUpdate,
	}

    public delegate void OnLaterOkClickCallback();
    public delegate void OnYesClickCallback();

	public static PopUpType popUpType = PopUpType.Default;

	public GameObject goPopUpHint;
	public GameObject goPopUpAlert;
	public GameObject goPopUpQuestion;

	public UILabel popUpHintText;
	public UILabel popUpAlertText;
	public UILabel popUpQuestionText;

	public UILabel popUpYesButton;

	public GameObject goBottomBar;
	public GameObject goLoginRegisterBackground;
	public GameObject goRegisterScreen;
	public GameObject goLicenseManger;

	public UILabel goPopUpHint1Title;
	public UILabel goPopUpHint2Title;
	public UILabel goPopUpAlertTitle;
	public UILabel goPopUpQuestionTitle;
	public UILabel goPopUpReleaseNoteTitle;

	public GameObject buttonCancel;


	public static string dialogBuyReefLicenseSuccess;
	public static string dialogBuyReefLicenseFailure;
    public static string dialogBuyReefLicenseFailure83;
    public static string dialogBuyReefLicenseFailure103;   
    public static string dialogBuyReefLicenseFailure123;

    public static string dialogStartDownload;
	public static string dialogYes;

    private static Stack<PopUpType> popupTypeQueue = new Stack<PopUpType>();

    private static List<GameObject> openPopUps = new List<GameObject>();
    private static int popUpDepth = 999;

    public OnLaterOkClickCallback currentOnLater;
    public OnYesClickCallback currentOnYes;

    public static bool tryOnlineMode = false;
    public static string urlToOpen = "https://www.vendor-site.example";

    private GameObject appConfigObject;
    private AppConfig appConfig;

    public static string versionToDownload = string.Empty;

    // Use this for initialization
    void Start()
    {
        appConfigObject = GameObject.Find("App Config").gameObject;
        appConfig = appConfigObject.GetComponent<AppConfig>();
    }

	public void SetTitle(string localizationKey)
	{
		switch (popUpType)
		{
			case PopUpType.ReleaseNotes:
				if (goPopUpReleaseNoteTitle)
				{
					ReefLocalize reefLocalize = goPopUpReleaseNoteTitle.GetComponent<ReefLocalize>();
					if (reefLocalize) {
						reefLocalize.localizationKey = localizationKey;
					}
				}
				break;
			case PopUpType.UpdateNote:
				if (goPopUpReleaseNoteTitle)
				{
					ReefLocalize reefLocalize = goPopUpReleaseNoteTitle.GetComponent<ReefLocalize>();
					if (reefLocalize) {
						reefLocalize.localizationKey = localizationKey;
					}
				}
				break;
		}
	}

	public void Show()
    {
        currentOnLater = null;
        currentOnYes = null;

        ShowAndHideAllPopups();
    }

    private void ShowAndHideAllPopups()
    {
        popUpDepth++;

        if (Debug.isDebugBuild)
        {
            Debug.Log("Show Popup");
        }

        for (int i = 0; i < openPopUps.Count; i++) {
            if (openPopUps[i] != null) {
                openPopUps[i].SetActive(false);
            }
        }

        openPopUps.Add(gameObject);
        gameObject.SetActive(true);

        gameObject.GetComponent<UIWidget>().depth = popUpDepth;
    }

    public void Show(OnYesClickCallback onYes, OnLaterOkClickCallback onLater)
    {
        currentOnLater = onLater;
        currentOnYes = onYes;

        ShowAndHideAllPopups();
    }

    public void Show(OnLaterOkClickCallback onOK)
    {
        currentOnLater = onOK;
        currentOnYes = null;

        ShowAndHideAllPopups();
    }

    public void Hide()
    {
		switch (popUpType)
		{
			case PopUpType.ReleaseNotes:
			case PopUpType.UpdateNote:
			case PopUpType.LoginGuest:
				ShowBottomBar();
				break;
		}

        openPopUps.Remove(gameObject);
        gameObject.SetActive(false);
    }

	private void ShowBottomBar() {
		if (appConfig.userRole != AppConfig.LoginStatus.GUEST) {
			goBottomBar.SetActive (true);
		} 
	}

    /// <summary>
    /// Callback from ButtonCancel
    /// </summary>
    public void OnLaterOKClick()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod() + " - State: " + popUpType);
        }
		if (currentOnLater != null) {
			currentOnLater();
			Hide();
		} else {
			switch (popUpType)
			{
					
				case PopUpType.ReleaseNotes:			
				case PopUpType.LoginGuest:
					Hide();
					break;
				case PopUpType.UpdateNote:
					Application.OpenURL("http://download.installer-host.example/SetupDorroMex_" + versionToDownload + ".dmg");
					Hide ();
					break;
				default:
					Hide();
					break;
			}
		}
	}

	/// <summary>
	/// Callback from ButtonYes
	/// </summary>
	public void OnYesClick()
	{
		if (Debug.isDebugBuild)
        {
			Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod() + " - State: " + popUpType);
		}
        if (currentOnYes != null)
        {
            currentOnYes();
            Hide();
        }
        else
        {
            switch (popUpType)
            {
                case PopUpType.DownloadMissingReefs:					
					//download medium res bundle;
					foreach (string missingReefId in ReefBundleVersioning.reefsToDownload) {
						string url1 = ReefConfig.GetDownloadServerReefBundleUrl (ReefBundle.ReefBundleTypes.MediumResReefBundle, missingReefId, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
						appConfig.DownloadFromWWW (url1, "reef", ReefBundle.ReefBundleTypes.MediumResReefBundle, missingReefId);

						//download hires bundle
						string url2 = ReefConfig.GetDownloadServerReefBundleUrl (ReefBundle.ReefBundleTypes.HighResReefBundle, missingReefId, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
						appConfig.DownloadFromWWW (url2, "reef", ReefBundle.ReefBundleTypes.HighResReefBundle, missingReefId);

						//download image bundle
						string url3 = ReefConfig.GetDownloadServerReefBundleUrl (ReefBundle.ReefBundleTypes.ImageBundle, missingReefId, appConfig.bundleServerPlattform, appConfig.bundleServerRandomUrl);
						appConfig.DownloadFromWWW (url3, "reef", ReefBundle.ReefBundleTypes.ImageBundle, missingReefId);
					}
                    break;
                case PopUpType.ActivateReef:
                    if (appConfig.userRole == AppConfig.LoginStatus.USER)
                    {
                        // Special case: needs to be set again after 'OnPopUp'
                        popUpType = PopUpType.Default;

                        if (appConfig.user.HasReefLicense(appConfig.reefId))
                        {
                            appConfig.HttpReefLicenseRequest(appConfig.user.id, new string[] { appConfig.reefId });
                        }
                        else
                        {
                            //buy the expected variant
                            appConfig.HttpBuyReefLicenseRequest(appConfig.userId, appConfig.reefId, OnBuyReefLicenseSuccess, OnBuyReefLicenseError);
                        }
                    }

                    break;
                case PopUpType.ActivateReefGuest:
                    // Special case: needs to be set again after 'OnPopUp'
                    popUpType = PopUpType.Default;

                    goLoginRegisterBackground.SetActive(true);
                    goRegisterScreen.SetActive(true);

                    popUpYesButton.text = dialogYes;
                    popUpYesButton.transform.parent.GetComponent<UIWidget>().leftAnchor.absolute = -125;

                    goLicenseManger.SetActive(false);
                    goBottomBar.SetActive(false);
                    GameObject.Find("ProfileInfoScreen").GetComponent<ProfileInfoScreen>().OnEditClick();

                    break;
                case PopUpType.ActivateReefLM:
                    if (appConfig.userRole == AppConfig.LoginStatus.USER)
                    {
                        // Special case: needs to be set again after 'OnPopUp'
                        popUpType = PopUpType.Default;

                        if (appConfig.user.HasReefLicense(LicenseManager.reefId))
                        {
                            appConfig.HttpReefLicenseRequest(appConfig.user.id, new string[] { LicenseManager.reefId });
                        }
                        else
                        {
                            //buy the expected variant
                            appConfig.HttpBuyReefLicenseRequest(appConfig.userId, LicenseManager.reefId, OnBuyReefLicenseSuccess, OnBuyReefLicenseErrorLM);
                        }
                    }

                    break;
                case PopUpType.RemoveDevice:
                    if (appConfig.userRole == AppConfig.LoginStatus.USER)
                    {
                        GameObject.Find("ProfileInfoScreen").GetComponent<ProfileInfoScreen>().OnDeviceRemove();
                    }

                    break;
                case PopUpType.OfflineRequest:
                    tryOnlineMode = true;

                    if (Application.loadedLevel > 1)
                    {
                        GameObject appControllerObject = GameObject.Find("App Controller");
                        if (appControllerObject != null)
                        {
                            appControllerObject.SendMessage("AppStateHasFinished", "Finished");
                        }
                    }
                    else
                    {
                        GameObject.Find("LoginScreen").GetComponent<LoginScreen>().SwitchToOnlineMode();
                    }
                    break;
                case PopUpType.SwitchOnline:
                    tryOnlineMode = true;

                    if (Application.loadedLevel > 1)
                    {
                        GameObject appControllerObject = GameObject.Find("App Controller");
                        if (appControllerObject != null)
                        {
                            appControllerObject.SendMessage("AppStateHasFinished", "Finished");
                        }
                    }
                    else
                    {
                        GameObject.Find("LoginScreen").GetComponent<LoginScreen>().SwitchToOnlineMode();
                    }
                    break;

                case PopUpType.QuitApplication:
#if UNITY_WEBPLAYER
                UnityEngine.Application.OpenURL(urlToOpen);                
#else
                Application.Quit();
#endif
                    break;
                case PopUpType.WantToLogout:
                    GameObject.Find("ProfileInfoScreen").GetComponent<ProfileInfoScreen>().OnLogoutClick();
                    break;
            }
            Hide();
        }
	}

	public void OnBuyReefLicenseSuccess(string userId, float credits, string reefId)
	{
		popUpHintText.text = dialogBuyReefLicenseSuccess;
		goPopUpHint.SetActive(true);
	}

    public void OnBuyReefLicenseErrorLM(int errorCode, string error)
    {
        HandleReefLicenseError(errorCode, error, OpenShopDialogWithReefSelectedInLicenseManager);
    }

    public void OnBuyReefLicenseError(int errorCode, string error)
    {
        HandleReefLicenseError(errorCode, error, OpenShopDialogWithSelectedReef);
    }

    private void OpenShopDialogWithReefSelectedInLicenseManager()
    {
        NGUITools.SetActive(GameObject.Find("PaymentScreenPanel"), true);
        FlurryEvents.UserClicked("PaymentThroughLicenseManager");
        BackButton.AddBackAction(BackButton.BackAction.PaymentScreen);
        InAppShopManager.GetInstance().OpenShopDialog(LicenseManager.reefId);
    }

    private void OpenShopDialogWithSelectedReef() 
    {
        NGUITools.SetActive(GameObject.Find("PaymentScreenPanel"), true);
        FlurryEvents.UserClicked("PaymentThroughBottomBar");
        BackButton.AddBackAction(BackButton.BackAction.PaymentScreen);
        InAppShopManager.GetInstance().SetDialogActiveWithSelectedReef();
	}

    private void HandleReefLicenseError(int errorCode, string error, System.Action NotEnoughCreditsResponse)
    {
        if (errorCode == 108)
        {
            if (NotEnoughCreditsResponse != null)
            {
                NotEnoughCreditsResponse();                
            }
            return;
        }
        else if (errorCode == 103)
        {
            popUpAlertText.text = dialogBuyReefLicenseFailure103;
        }
        else if (errorCode == 123)
        {
            popUpAlertText.text = dialogBuyReefLicenseFailure123;
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                Debug.LogError("License Error [" + errorCode + "]: " + error);
            }
            popUpAlertText.text = dialogBuyReefLicenseFailure;
        }
        goPopUpAlert.SetActive(true);
	}
}
