/*
 * Drives the login screen. Awake chooses between restoring the logged-in UI after a scene return,
 * retrying online mode, starting an automatic login from stored credentials, or showing the login
 * form. Login requests go through AppConfig.HttpLoginRequest with success and error callbacks
 * defined here. The success paths reach SuccessfullyLoggedIn, which swaps the login UI for the
 * bottom bar, and OnLogin, which raises the login listeners and redeems a stored voucher. Error
 * codes at or below -1 count as no connection; in that case a cached, unexpired User.xml allows an
 * offline login, which sets the static offlineLogin flag.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class LoginScreen : MonoBehaviour {
    /// <summary>
    /// Resolved in Awake from the object named App Config. SwitchToOnlineMode resolves it again
    /// when it is still null.
    /// </summary>
    private AppConfig appConfig;

    public GameObject appConfigObject;
    public GameObject goBottomBar;
    public GameObject goLoginNotice;
    public GameObject goLoginScreen;
    public GameObject goScreenBackground;
    public GameObject goHeaderLoggedIn;
    public GameObject goRetry;
    public GameObject goProfileInfoScreenContainer;
    public GameObject goLicenseManager;
    public GameObject goPopUpHint;
    public GameObject goPopUpReleaseNote;
    public GameObject goPopUpAlert;
    public GameObject goPopUpQuestion;
    public GameObject goPopUpLoginFailure;
    public GameObject goPopUpNoConnection;

    public GameObject goPopUpGuestAccess;

    // UI consists of (2x Input field)
    public GameObject goUserNamePH;
    public GameObject goPasswordPH;

    public UIToggle checkbox;

    public UILabel lblUserName;

    public UILabel lblInputEmail;
    public UIInput lblInputPassword;
    public UILabel errorMessage;

    public UILabel popUpHintText;
    public UILabel popUpReleaseNoteText;
    public UILabel popUpAlertText;
    public UILabel popUpQuestionText;

    public UILabel popUpGuestAccess;

    public UIInput inputInputEmail;

    public UITexture screenTexture;

    public GameObject goApply;
    public GameObject goApplyLbl;

    public delegate void OnLoginListener();
    /// <summary>
    /// Static multicast delegate, so its listeners are not tied to one LoginScreen instance.
    /// OnLogin invokes it. The online, guest and offline login paths call OnLogin, but the
    /// returnedFromScene branch in Awake does not.
    /// </summary>
    public static OnLoginListener _onLogin;

    public static string dialogLoginFailure;
    public static string dialogPasswordSuccess;
    public static string dialogPasswordFailure;
    public static string dialogGuest;
    public static string dialogGuestAccessInfo;
    public static string dialogNoConnection;
    public static string dialogOfflineMode;
    public static string dialogSwitchOnlineError;
    public static string dialogAutoLogin;

    public static string dialogThirtyDayWarning;

    /// <summary>
    /// Static flag, set when a session runs from the cached User.xml or when switching to online
    /// mode fails, and cleared by each successful server login.
    /// </summary>
    public static bool offlineLogin = false;

    InAppShopManager m_inAppShopManager;

    GameObject m_registerContainer;

    /// <summary>
    /// loginActive gates OnLoginLoginClick. ActivateRegisterButton copies it from correctInput,
    /// which comes from email validation while typing.
    /// </summary>
    bool loginActive;
    bool correctInput;

    private bool isRetry = false;

    /// <summary>
    /// Auto-login credentials loaded by Awake or SwitchToOnlineMode. OnRetryClick reuses them, so
    /// one of those must have loaded them first.
    /// </summary>
    private AppConfig.LoginData loginData;

    /// <summary>
    /// Colour names resolved through GUIConfig.GetColourValue and the colour components in
    /// ActivateRegisterButton.
    /// </summary>
    private string normalColour = "buttonCyan";
    private string hoverTouchColour = "buttonBlueHover";
    private string deactivatedColour = "headerBackground";

    private string labelColour = "white";
    private string labelDeactivatedColour = "buttonTextLightGrey";

    public static string dialogStartDownload = null;

    public static void AddOnLoginListener(OnLoginListener listener)
    {
        _onLogin += listener;
    }

    public static void RemoveOnLoginListener(OnLoginListener listener)
    {
        _onLogin -= listener;
    }

    /// <summary>
    /// Order matters: the login event and region-map reset run first, then the listeners, then
    /// voucher redemption. A voucher stored for the user's email goes to the shop manager and is
    /// then cleared, so the next login won't pass the same voucher again.
    /// </summary>
    public void OnLogin()
    {
        AppConfig.instance.SendLoginEvent();
        FlurryEvents.OnEnterRegionMap();

        var controller = RegionMapController.instance;
        if (controller != null)
        {
            controller.bottomBarIsInit = false;
        }

        if (_onLogin != null)
        {
            _onLogin();
        }

        string email = appConfig.userEmail;
        string voucher = Register.getVoucher(email);
        if (!string.IsNullOrEmpty(voucher))
        {
            m_inAppShopManager.onVoucher(voucher);
            Register.clearVoucher(email);
        }
    }
    
    void Awake() {
        // wait with the update function until the login is finished
        this.enabled = false;

        appConfigObject = GameObject.Find("App Config");
        appConfig = appConfigObject.GetComponent<AppConfig>();
        m_inAppShopManager = UnityEngine.Object.FindObjectOfType<InAppShopManager>();
        // FindObjectOfType returns null when no Register exists, and Find returns null without a
        // ContainerRegister child; either case makes this line throw.
        m_registerContainer = UnityEngine.Object.FindObjectOfType<Register>().transform.Find("ContainerRegister").gameObject;

        // A scene return goes straight to the logged-in UI with no request. A pending online-mode
        // attempt retries with stored data. Otherwise the background login starts only when
        // autoLogIn is "true" and both the username and encrypted password are non-empty; if not,
        // the form is shown.
        if (appConfig.returnedFromScene) {
            FlurryEvents.OnEnterRegionMap();
            SuccessfullyLoggedIn();
        } else if (PopUpManager.tryOnlineMode) {
            SwitchToOnlineMode();
        } else {
            goScreenBackground.SetActive(true);
            loginData = AppConfig.LoadAutoLoginData();
            if (loginData != null && loginData.autoLogIn == "true" && !string.IsNullOrEmpty(loginData.username) && !string.IsNullOrEmpty(loginData.encrPassword)) {
                // ^ loginData might still be from an expired session
                // automatic retry
                appConfig.HttpLoginRequest(loginData.username, loginData.encrPassword, OnAutoLoginSuccess, OnAutoLoginError);
                goLoginNotice.SetActive(true);
            } else {
                // no auto login
                goLoginScreen.SetActive(true);
            }
        }
        
        // Registered here and removed in OnDestroy, so the logout callback is attached only while
        // this component exists.
        ProfileInfoScreen.AddOnLogoutListener(OnLogout);    
    }

    void OnDestroy()
    {
        ProfileInfoScreen.RemoveOnLogoutListener(OnLogout);
    }
    
    public void showRegisterScreen() {
        m_registerContainer.SetActive(true);
        goLoginScreen.SetActive(false);
    }

    /// <summary>
    /// Each online auto-login resets the ThirtyDayWarning preference to NOT DONE. If an app update
    /// is needed, the update note with a cancel button replaces the release-note download. OnLogin
    /// runs last either way.
    /// </summary>
    public void OnAutoLoginSuccess(AppConfig.User user) {
        offlineLogin = false;
        goLoginNotice.SetActive(false);
        PlayerPrefs.SetString("ThirtyDayWarning", "NOT DONE");
        SuccessfullyLoggedIn();

        if (AppConfig.appNeedsUpdate) {
			PopUpManager.popUpType = PopUpManager.PopUpType.UpdateNote;
            popUpReleaseNoteText.text = ReefLocalization.GetDialog("updateNote");
            PopUpManager popup = goPopUpReleaseNote.GetComponent<PopUpManager>();
			popup.buttonCancel.SetActive(true);
			popup.Show();
            popUpReleaseNoteText.gameObject.GetComponent<UIWidget>().ResizeCollider();
        }
		else {
        	StartCoroutine (FetchLoginMessage());
		}

        OnLogin();
    }

    /// <summary>
    /// The outcomes are: with no connection, a cached User.xml and an unexpired user, the app logs
    /// in offline and shows the thirty-day warning once (then clears its flag) or else the
    /// offline-mode hint. An expired cached user gets the auto-login hint and the form. A missing
    /// file or any server error shows only the form.
    /// </summary>
    public void OnAutoLoginError(int errorCode, string error) {
        goLoginNotice.SetActive(false);

        if (errorCode <= -1) {
            // no network connection
			char initialPathChar = Path.DirectorySeparatorChar;

            if (File.Exists (AppConfig.GetUserPath() + initialPathChar + "User.xml")) {
				// use older login credentials when offline
				offlineLogin = true;
				appConfig.LoadUser();
				
				if (!appConfig.userExpired) {
					lblUserName.text = appConfig.userNickName;
					lblInputEmail.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
					lblInputPassword.value = string.Empty;
					goUserNamePH.SetActive(true);
					goPasswordPH.SetActive(true);
					goBottomBar.SetActive(true);
					
					SuccessfullyLoggedIn();
					OnLogin();
					
					if (appConfig.shouldDisplayThirtyDayWarning) {
						PopUpManager.popUpType = PopUpManager.PopUpType.Default;
						popUpHintText.text = dialogThirtyDayWarning;
						goPopUpHint.GetComponent<PopUpManager>().Show();
						
						appConfig.shouldDisplayThirtyDayWarning = false;
					}
					else {
						PopUpManager.popUpType = PopUpManager.PopUpType.Default;
						popUpHintText.text = dialogOfflineMode;
						goPopUpHint.GetComponent<PopUpManager>().Show();
					}					
				}
				else {
					PopUpManager.popUpType = PopUpManager.PopUpType.Default;
					popUpHintText.text = dialogAutoLogin;
					goPopUpHint.GetComponent<PopUpManager>().Show();
					goLoginScreen.SetActive(true);
				}
			}
			else {
				goLoginScreen.SetActive(true);
			}

        }
        else {
            goLoginScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Does nothing until ActivateRegisterButton has enabled login for a valid email. The password
    /// is encrypted before sending, the form is swapped for the notice, and the failure popup is
    /// reused to show the in-progress notice text.
    /// </summary>
    public void OnLoginLoginClick()
    {
		Debug.Log (this.GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());

        goPopUpLoginFailure.SetActive(false);
        if (loginActive) {
            FlurryEvents.UserClicked("LoginButton");

            errorMessage.text = ReefLocalization.GetDialog("dialogLoginNotice");
            goPopUpLoginFailure.SetActive(true);

            string email = inputInputEmail.value;
            string password = AppConfig.EncryptPassword(lblInputPassword.value);
            goLoginScreen.SetActive(false);
            goLoginNotice.SetActive(true);

            appConfig.HttpLoginRequest(email, password, OnLoginSuccess, OnLoginError);
            lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(false);
		}
    }

    public void OnLogout() {
        if (goPopUpLoginFailure != null) {
            goPopUpLoginFailure.SetActive(false);
        }
    }

    /// <summary>
    /// Loads the guest user and names it with dialogGuest without any server request. The inputs
    /// and placeholders are reset as after a normal login, but SuccessfullyLoggedIn is not called,
    /// so the bottom bar and back actions are not changed here.
    /// </summary>
    public void OnGuestLoginClick() {
        lblUserName.text = dialogGuest;
        appConfig.LoadGuestUser();
        appConfig.user.nickName = dialogGuest;

        goScreenBackground.SetActive(false);
        goLoginScreen.SetActive(false);
        goPopUpNoConnection.SetActive(false);

        if (AppConfig.appNeedsUpdate) {
			PopUpManager.popUpType = PopUpManager.PopUpType.UpdateNote;
            popUpReleaseNoteText.text = ReefLocalization.GetDialog("updateNote");
            PopUpManager popup = goPopUpReleaseNote.GetComponent<PopUpManager>();
			popup.buttonCancel.SetActive(true);
			popup.Show();
            popUpReleaseNoteText.gameObject.GetComponent<UIWidget>().ResizeCollider();
        }
        else {
			PopUpManager.popUpType = PopUpManager.PopUpType.LoginGuest;
			popUpGuestAccess.text = dialogGuestAccessInfo;
			goPopUpGuestAccess.GetComponent<PopUpManager>().Show();
        }

        lblInputEmail.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
        lblInputPassword.value = string.Empty;
        goUserNamePH.SetActive(true);
        goPasswordPH.SetActive(true);

        OnLogin();
    }

    /// <summary>
    /// The remember-me toggle saves the typed email and a freshly encrypted password only when a
    /// password was entered; otherwise any stored auto-login data is deleted. This step reads the
    /// inputs, so it has to run before they are cleared below.
    /// </summary>
    public void OnLoginSuccess(AppConfig.User user)
    {
		offlineLogin = false;
        goLoginNotice.SetActive(false);

        // save username in login screen if toggle is active
        if (checkbox.value && !string.IsNullOrEmpty(lblInputPassword.value)) {
            AppConfig.SaveAutoLoginData(new AppConfig.LoginData {autoLogIn="true", username=lblInputEmail.text, encrPassword=AppConfig.EncryptPassword(lblInputPassword.value)});
        }
        else {
            AppConfig.DeleteAutoLoginData();
        }
        lblInputEmail.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
        lblInputPassword.value = string.Empty;
        goUserNamePH.SetActive(true);
        goPasswordPH.SetActive(true);

        SuccessfullyLoggedIn();
        OnLogin();

        Debug.Log("app needs update: " + AppConfig.appNeedsUpdate);
        if (AppConfig.appNeedsUpdate) {
			PopUpManager.popUpType = PopUpManager.PopUpType.UpdateNote;
            popUpReleaseNoteText.text = ReefLocalization.GetDialog("updateNote");
            PopUpManager popup = goPopUpReleaseNote.GetComponent<PopUpManager>();
			popup.buttonCancel.SetActive(true);
			popup.Show();
            popUpReleaseNoteText.gameObject.GetComponent<UIWidget>().ResizeCollider();
        }
		else {
        	StartCoroutine (FetchLoginMessage());
		}
    }

    /// <summary>
    /// Shared end point of the login paths. It resets the back-button actions and adds Logout as
    /// the only action from here, and it shows the nickname in upper case, so "diver" becomes
    /// "DIVER".
    /// </summary>
    public void SuccessfullyLoggedIn() {
        goPopUpNoConnection.SetActive(false);
		goLicenseManager.SetActive(false);
		goProfileInfoScreenContainer.SetActive(false);
        goScreenBackground.SetActive(false);
        goLoginScreen.SetActive(false);
        goBottomBar.SetActive(true);

        lblUserName.text = appConfig.userNickName.ToUpper();
        BackButton.ResetBackButton();
        BackButton.AddBackAction(BackButton.BackAction.Logout);
    }


    /// <summary>
    /// Changing focus from username to password with the (Tab) key.
    /// Leaves the password input on (Tab).
    /// </summary>
    public void Update() {
        // Runs only once enabled is set true, since Awake turns the component off.
        if (this.lblInputPassword.isSelected) {
            if (Input.GetKey(KeyCode.Tab)) {
                this.lblInputPassword.isSelected = false;
            }
        } else if(this.lblInputEmail.transform.parent.GetComponent<UIInput>().isSelected) {
            if (Input.GetKey(KeyCode.Tab)) {
                this.lblInputEmail.gameObject.transform.parent.GetComponent<UIInput>().isSelected = false;
                this.lblInputPassword.isSelected = true;
            }
        }
    }

    /// <summary>
    /// Changing inputType alone doesn't redraw the field; UpdateLabel refreshes the shown text as
    /// plain or masked.
    /// </summary>
    public void ShowPassword(bool show)
    {
        if (show)
        {
            this.lblInputPassword.inputType = UIInput.InputType.Standard;
        }
        else
        {
            this.lblInputPassword.inputType = UIInput.InputType.Password;
        }
        this.lblInputPassword.UpdateLabel();
    }

    /// <summary>
    /// The form is shown again first, and the offline branch then hides it through
    /// SuccessfullyLoggedIn. An offline login needs User.xml, LoadUser returning true and an
    /// unexpired user. Because of short-circuiting, LoadUser only runs when the file exists. For
    /// server errors, two specific codes get their own localized hints; any other code shows
    /// dialogLoginFailure in the failure popup.
    /// </summary>
    public void OnLoginError(int errorCode, string error) {
        goLoginNotice.SetActive(false);
        goLoginScreen.SetActive(true);

        if (errorCode <= -1) {
            // no network connection
			char initialPathChar = Path.DirectorySeparatorChar;

            if (File.Exists (AppConfig.GetUserPath () + initialPathChar + "User.xml") && appConfig.LoadUser() && !appConfig.userExpired) {
				// use older login credentials when offline
				offlineLogin = true;
				appConfig.LoadUser();
				lblUserName.text = appConfig.userNickName;
				lblInputEmail.gameObject.transform.parent.GetComponent<UIInput>().value = string.Empty;
				lblInputPassword.value = string.Empty;
				goUserNamePH.SetActive(true);
				goPasswordPH.SetActive(true);
				goBottomBar.SetActive(true);
				
				SuccessfullyLoggedIn();
				OnLogin();
				
				PopUpManager.popUpType = PopUpManager.PopUpType.Default;
				popUpHintText.text = dialogOfflineMode;
				goPopUpHint.GetComponent<PopUpManager>().Show();
			}
			else
			{
            	errorMessage.text = ReefLocalization.GetDialog("noConnection");
            	goPopUpLoginFailure.SetActive(true);
			}
        }
        else {
            if (errorCode == 345) {
                popUpHintText.text = ReefLocalization.GetDialog("dialogNotActivated");
                PopUpManager.popUpType = PopUpManager.PopUpType.Default;
                // This branch activates the hint directly instead of calling PopUpManager.Show
                // like the other branches do.
                NGUITools.SetActive(goPopUpHint, true);

                errorMessage.text = ReefLocalization.GetDialog("dialogLoginFailureActivate");
                goPopUpLoginFailure.SetActive(true);
            }
            else if (errorCode == 522) {
                PopUpManager.popUpType = PopUpManager.PopUpType.Default;
                popUpHintText.text = ReefLocalization.GetDialog("dialogUUIDFailure");
                goPopUpHint.GetComponent<PopUpManager>().Show();
            }
            else {
                errorMessage.text = dialogLoginFailure;
                goPopUpLoginFailure.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Needs loginData to have been loaded. The result goes through the auto-login callbacks, the
    /// same as in Awake.
    /// </summary>
    public void OnRetryClick() {
        isRetry = true;
        appConfig.HttpLoginRequest(loginData.username, loginData.encrPassword, OnAutoLoginSuccess, OnAutoLoginError);
    }

    /// <summary>
    /// With stored data it retries the login: success follows the auto-login path and failure keeps
    /// offline mode. Unlike Awake, it doesn't check the autoLogIn flag or whether the fields are
    /// empty. Without stored data it returns to the login form.
    /// </summary>
    public void SwitchToOnlineMode() {
        if (Debug.isDebugBuild) {
            Debug.Log("Try switching to online mode");
        }
        if (appConfig == null) {
            appConfigObject = GameObject.Find("App Config");
            appConfig = appConfigObject.GetComponent<AppConfig>();

        }
        loginData = AppConfig.LoadAutoLoginData();
        if (loginData != null) {
            appConfig.HttpLoginRequest(loginData.username, loginData.encrPassword, OnAutoLoginSuccess, OnSwitchToOnlineModeError);
        }
        else {
            ReturnToLoginScreen();
        }
    }

    public void ReturnToLoginScreen() {
        goPopUpNoConnection.SetActive(false);
        goLicenseManager.SetActive(false);
        goProfileInfoScreenContainer.SetActive(false);
        goScreenBackground.SetActive(true);
        goLoginScreen.SetActive(true);

        goBottomBar.SetActive(false);
    }

    /// <summary>
    /// From scene index 2 upward, the hint object is found by name, replacing the goPopUpHint
    /// field, and its fifth child label gets the text, but no popup is shown from here. In scenes 0
    /// and 1 the usual hint popup is shown.
    /// </summary>
    private void OnSwitchToOnlineModeError(int errorCode, string error) {
        offlineLogin = true;

        PopUpManager.popUpType = PopUpManager.PopUpType.Default;
        if (Application.loadedLevel > 1) {
            goPopUpHint = GameObject.Find("PopUpHint1Button");
            goPopUpHint.transform.GetChild(4).GetComponent<UILabel>().text = dialogSwitchOnlineError;
        }
        else {
            popUpHintText.text = dialogSwitchOnlineError;
            goPopUpHint.GetComponent<PopUpManager>().Show();
        }
    }

    /// <summary>
    /// Downloads release notes per language: with LangID X, it fetches releaseNotes_X.txt under the
    /// random bundle server URL. On a download error it shows the bottom bar and asks to start a
    /// download only if reefs are queued. On success the text fills the release-notes popup, which
    /// has no cancel button. A NullReferenceException in either branch is logged and the coroutine
    /// ends.
    /// </summary>
    public IEnumerator FetchLoginMessage() {
        string url = appConfig.bundleServerRandomUrl + "/releaseNotes_" + GUIConfig.LangID + ".txt";
        WWW releaseNoteDownload = new WWW (url);
        while (!releaseNoteDownload.isDone) {
            // Yielding the WWW object suspends the coroutine until the request completes, so this
            // loop normally runs once.
            yield return releaseNoteDownload;
        }

        try {
            if (!string.IsNullOrEmpty (releaseNoteDownload.error)) {
				goBottomBar.SetActive (true);
				if (ReefBundleVersioning.reefsToDownload.Count > 0) {
					// new reefs where found that need to be downloaded
					PopUpManager.popUpType = PopUpManager.PopUpType.DownloadMissingReefs;
                	popUpQuestionText.text = dialogStartDownload;
					goPopUpQuestion.GetComponent<PopUpManager>().Show();
				}
			} else {
				PopUpManager.popUpType = PopUpManager.PopUpType.ReleaseNotes;
				popUpReleaseNoteText.text = releaseNoteDownload.text;
				PopUpManager popup = goPopUpReleaseNote.GetComponent<PopUpManager>();
				popup.buttonCancel.SetActive(false);
				popup.Show();
                popUpReleaseNoteText.gameObject.GetComponent<UIWidget>().ResizeCollider();
			}
        }
        catch (NullReferenceException wwwError) {
            Debug.LogError(wwwError);
        }
    }

    /// <summary>
    /// Sends a reset request only when the email text is non-empty; the text isn't validated first.
    /// An empty field shows the email field's first child again and alerts with
    /// dialogPasswordFailure.
    /// </summary>
    public void OnForgotPassword() {
        FlurryEvents.UserClicked("UserForgotPassword");
        lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(false);

        if (!string.IsNullOrEmpty(lblInputEmail.text)) {
            appConfig.HttpPasswordForgottenRequest(lblInputEmail.text, OnForgotPasswordSuccess, OnForgotPasswordError);
        }
        else {
            lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(true);
            PopUpManager.popUpType = PopUpManager.PopUpType.Default;
            popUpAlertText.text = dialogPasswordFailure;
            goPopUpAlert.GetComponent<PopUpManager>().Show();
        }
    }

    public void OnForgotPasswordSuccess(string status) {
        lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        // The success message reuses the login-failure popup and writes into its lbl_errorMessage
        // child.
        UILabel label = goPopUpLoginFailure.gameObject.transform.FindChild("lbl_errorMessage").GetComponent<UILabel>();
        label.text = dialogPasswordSuccess;
        goPopUpLoginFailure.SetActive(true);
    }

    public void OnForgotPasswordError(int errorCode, string error)
    {

        lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(true);
        
        // With no connection, dialogNoConnection and dialogPasswordFailure are joined directly.
        // One specific server code closes the failure popup and shows the localized
        // dialogUUIDFailure hint. Any other code shows dialogPasswordFailure.
        if (errorCode <= -1) {
            // no network connection
            PopUpManager.popUpType = PopUpManager.PopUpType.NoConnection;
            popUpAlertText.text = dialogNoConnection + dialogPasswordFailure;
            goPopUpAlert.GetComponent<PopUpManager>().Show();
        }
        else if (errorCode == 522)
        {
            goPopUpLoginFailure.SetActive(false);
            PopUpManager.popUpType = PopUpManager.PopUpType.Default;
            popUpHintText.text = ReefLocalization.GetDialog("dialogUUIDFailure");
            goPopUpHint.GetComponent<PopUpManager>().Show();
        }
        else {
            PopUpManager.popUpType = PopUpManager.PopUpType.Default;
            popUpAlertText.text = dialogPasswordFailure;
            goPopUpAlert.GetComponent<PopUpManager>().Show();
        }
    }

    public void OnInput(UILabel lbl) {
        // Labels are matched by object name. Focusing the user name hides its placeholder and the
        // email field's first child; focusing the password hides only its placeholder.
        if (lbl.gameObject.name == "lblUserName") {
            goUserNamePH.SetActive(false);
            lblInputEmail.gameObject.transform.GetChild(0).gameObject.SetActive(false);
        }
        if (lbl.gameObject.name == "lblPassword") {
            goPasswordPH.SetActive(false);
        }
    }

    public void WhileInput() {
        // Revalidates on every edit, so the button state follows the current email text.
        correctInput = CheckInput();
        ActivateRegisterButton();
    }

	public void OnChangeEmail() {
        // The placeholder is visible only while the field value is empty.
        if (this.inputInputEmail.value == string.Empty) {
            goUserNamePH.SetActive(true);
        }
        else {
            goUserNamePH.SetActive(false);
        }
    }

    public void OnChangePassword() {
        if (this.lblInputPassword.value == string.Empty) {
            this.goPasswordPH.SetActive(true);
        }
        else {
            goPasswordPH.SetActive(false);
        }
    }

    public void OnInputOver(UILabel lbl) {
        if (lbl.gameObject.name == "lblUserName" && lbl.text == string.Empty) {
            goUserNamePH.SetActive(true);
        }
        if (lbl.gameObject.name == "lblPassword" && lbl.text == string.Empty) {
            goPasswordPH.SetActive(true);
        }
    }

    /// <summary>
    /// When enabled, the collider is on, the normal and hover colours use the cyan and blue names,
    /// and the label is white. When disabled, all of these use the deactivated names and the
    /// collider is off, so clicks don't reach the button.
    /// </summary>
    public void ActivateRegisterButton() {
        if (correctInput) {
            loginActive = true;
            goApply.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = true;
            goApply.GetComponent<UISprite>().color = GUIConfig.GetColourValue(normalColour);
            goApply.GetComponent<SwitchObjectsColour>().SetNormalColours(normalColour);
            goApply.GetComponent<SwitchObjectsColour>().SetHoverTouchColours(hoverTouchColour);
            goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelColour);
            goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelColour);
        }
        else {
            loginActive = false;
            goApply.gameObject.GetComponent<UnityEngine.BoxCollider>().enabled = false;
            goApply.GetComponent<UISprite>().color = GUIConfig.GetColourValue(deactivatedColour);
            goApply.GetComponent<SwitchObjectsColour>().SetNormalColours(deactivatedColour);
            goApply.GetComponent<SwitchObjectsColour>().SetHoverTouchColours(deactivatedColour);
            goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelDeactivatedColour);
            goApplyLbl.GetComponent<SetObjectsColour>().GetColours(labelDeactivatedColour);
        }
    }

    /// <summary>
    /// Only the email format is checked; an empty password still passes.
    /// </summary>
    public bool CheckInput() {
        bool sendEnabled = true;
        if (!AppConfig.ValidateEmail(inputInputEmail.value)) {
            sendEnabled = false;
        }
        return sendEnabled;
    }

    // hotfix for initial submit on first press of Enter-button
    public void OnPasswordSubmit(UIInput input) {
        // Deselects the input before running the same handler as the login button.
        input.isSelected = false;
        OnLoginLoginClick();
    }
}
