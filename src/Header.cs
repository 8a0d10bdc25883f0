/*
 * Keeps the app header in step with the login state and the loaded scene: profile or guest
 * container, credits, nickname, abbreviation, avatar, amv and tank values, and an offline-mode
 * marker. Start caches AppConfig and the scene index, subscribes to ProfileInfoScreen's profile,
 * image and logout callbacks (and to LoginScreen's login callback on the landing page), then fills
 * the fields through LoadUserData. OnDestroy removes the same listeners. Button handlers open the
 * payment screen, close the main menu, or send AppStateHasFinished to the App Controller to leave
 * the bookmarks or diving scene.
 */
using UnityEngine;
using Logger = WbTools.Logger;

public class Header : MonoBehaviour
{
    public GameObject containerProfile;
    public GameObject m_profileContainer_guest;
    /// <summary>
    /// Reef Payment
    /// </summary>
    public GameObject containerReefPayment;
    public GameObject containerAmvTank;
    public GameObject backButton;
    public GameObject mainMenu;

    public GameObject btn_mm_N;
    public GameObject btn_mm_H;
    public GameObject offlineMode;

    public GameObject goPaymentScreen;
    public GameObject goSettings;
    public GameObject goLicenseManager;

    public UILabel reefCount;
    public UILabel username;
    public UILabel amvCount;
    public UILabel tankCount;
    public UILabel abbreviation;
    public UISprite profileImage;

    /// <summary>
    /// Text shown as the user name for guests; it is not set in this class, so it stays null until
    /// assigned from outside.
    /// </summary>
    public static string dialogGuest;

    private GameObject appConfigObject;
    private GameObject goLoginScreen;
    private GameObject goRegisterScreen;

    private AppConfig appConfig;

    /// <summary>
    /// Captured once in Start; every scene check here uses it except mainMenuCloseClick, which
    /// reads Application.loadedLevel directly.
    /// </summary>
    private int loadedLevel;
        
    void Start () 
	{
        appConfigObject = GameObject.Find("App Config");
        appConfig = appConfigObject.GetComponent<AppConfig>();
        loadedLevel = Application.loadedLevel;

        ProfileInfoScreen.AddOnNewProfileValuesListener(UpdateHeader);
        ProfileInfoScreen.AddOnNewProfileImageListener(UpdateHeaderImage);
        ProfileInfoScreen.AddOnLogoutListener(OnLogout);

        if (loadedLevel == (int)EnumAppState.LANDINGPAGE)
        {
            // Only the landing page listens for logins, so OnLoginRegister runs there after a
            // login.
            LoginScreen.AddOnLoginListener(OnLoginRegister);
        }	
		LoadUserData();	
	}

    void OnDestroy()
    {
        // Mirrors the subscriptions in Start so the static screen events stop calling into this
        // destroyed header.
        ProfileInfoScreen.RemoveOnLogoutListener(OnLogout);
        ProfileInfoScreen.RemoveOnNewProfileValuesListener(UpdateHeader);
        ProfileInfoScreen.RemoveOnNewProfileImageListener(UpdateHeaderImage);
        LoginScreen.RemoveOnLoginListener(OnLoginRegister);
    }

    public void OnPaymentButtonClick()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        }
        // Opens the shop with no argument, then shows the payment screen and hides settings and
        // license manager so only one of the three panels is visible.
        InAppShopManager.GetInstance().OpenShopDialog(null);
        ShowPaymentScreen();
    }

    public void ShowPaymentScreen()
    {
        goPaymentScreen.SetActive(true);
        goSettings.SetActive(false);
        goLicenseManager.SetActive(false);
    }

    public void hidePaymentScreen()
    {
        goPaymentScreen.SetActive(false);
    }

    public void OnBackButtonClick()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        }

        // Don't let Button be pressed on the first page (Second page is the bookmarks page)
        if (loadedLevel < (int)EnumAppState.BOOKMARKS)
        { return; }

        // Relies on EnumAppState values matching scene indices in order. Scenes before BOOKMARKS
        // are ignored. BOOKMARKS finishes the app state and records reefId as returnedFromReef.
        // DIVING asks to start guidance. Any later scene does nothing.
        if (loadedLevel == (int)EnumAppState.BOOKMARKS)
        {
            GameObject.Find("App Controller").SendMessage("AppStateHasFinished", "Finished");
            appConfig.GetComponent<AppConfig>().returnedFromScene = true;
            appConfig.GetComponent<AppConfig>().returnedFromReef = appConfig.GetComponent<AppConfig>().reefId;
        }
        else if (loadedLevel == (int)EnumAppState.DIVING)
        {
            GameObject.Find("App Controller").SendMessage("AppStateHasFinished", "StartGuidance");
        }
    }

    public void OnLoginRegister()
    {
        LoadUserData();

        if (loadedLevel == (int)EnumAppState.LANDINGPAGE)
        {
            if (backButton != null) backButton.SetActive(true);

            if (containerAmvTank != null) containerAmvTank.SetActive(false);

            // On the landing page a login shows the back button, hides the amv/tank container, and
            // shows the user profile for online or offline users and the guest container for any
            // other role.
            profileImage.spriteName = appConfig.user.profileImage;

            if (appConfig.userRole == AppConfig.LoginStatus.USER || appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
            {
                if (containerProfile != null) containerProfile.SetActive(true);
            }
            else
            {
                if (m_profileContainer_guest != null) m_profileContainer_guest.SetActive(true);
            }
        }
    }
    
    public void mainMenuCloseClick() 
	{
        if (Debug.isDebugBuild)
        {
            Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
        }

		btn_mm_N.SetActive(true);
		btn_mm_H.SetActive(false);
		mainMenu.SetActive(false);

        // In the diving scene, closing the menu also hides the amv/tank container.
        if (Application.loadedLevel == (int)EnumAppState.DIVING)
        {
            containerAmvTank.SetActive(false);
        }
    }

    /// <summary>
    /// This function Updates the user name, the abbreviation and the values of the amv and tank - not the image
    /// </summary>
    /// <param name="username"></param>
    /// <param name="amv"></param>
    /// <param name="tank"></param>
    /// <param name="abbr"></param>
    private void UpdateHeader(string username, int amv, string tank, string abbr)
    {
        // The name is upper-cased as in LoadUserData. Amv and tank are written, and both profile
        // containers hidden, only in the bookmarks and diving scenes.
        this.username.text = username.ToUpper();
        this.abbreviation.text = abbr;

        if (loadedLevel == (int)EnumAppState.BOOKMARKS || loadedLevel == (int)EnumAppState.DIVING)
        {
            amvCount.text = amv.ToString();
            tankCount.text = tank;
            containerProfile.SetActive(false);
            m_profileContainer_guest.SetActive(false);
        }
    }

    /// <summary>
    /// This function ONLY Changes the image - THIS DOES NOT CHANGE THE ABBREVIATION NOW!!!!!
    /// </summary>
    /// <param name="sprite"></param>
    private void UpdateHeaderImage(UISprite sprite)
    {
        // Ignores the sprite parameter and copies the sprite name from
        // ProfileInfoScreen.goCurrentProfileImage instead.
        this.profileImage.spriteName = ProfileInfoScreen.goCurrentProfileImage.GetComponent<UISprite>().spriteName;
    }

    private void OnLogout()
    {
        // Hides every profile-related container but leaves the back button visible.
        containerProfile.SetActive(false);
        m_profileContainer_guest.SetActive(false);
        containerAmvTank.SetActive(false);
        backButton.SetActive(true);
    }

    private void LoadUserData()
    {
        // Nothing is updated while the role is still NONE (no user).
        if(appConfig.userRole != AppConfig.LoginStatus.NONE)
        {
            // Registered users, online or offline, get credits, nickname, abbreviation and avatar.
            // The abbreviation comes from the ProfileInfoScreen object, which must exist or the
            // lookup throws.
            if (appConfig.userRole == AppConfig.LoginStatus.USER || appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
            {
                reefCount.text = appConfig.userCredits.ToString();
                username.text = appConfig.userNickName.ToUpper();
                ProfileInfoScreen profileInfoScreen = GameObject.Find("ProfileInfoScreen").gameObject.GetComponent<ProfileInfoScreen>();
                abbreviation.text = profileInfoScreen.GetCurrentAbbreviation();
                profileImage.spriteName = appConfig.user.profileImage;
                
                if(loadedLevel == (int)EnumAppState.LANDINGPAGE)
                {
                    containerProfile.SetActive(true);
                }

                /*
                 * check for offline user now to activate offline mode feature (disable logout and camera activation and map activation)
                 */
                if (appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE)
                {
                    offlineMode.SetActive(true);
                }
                else
                {
                    offlineMode.SetActive(false);
                }
            }
            else if (appConfig.userRole == AppConfig.LoginStatus.GUEST)
            {
                // Guests get the dialogGuest text, no abbreviation and the ico_avatar sprite; the
                // credit count is left as it was.
                username.text = dialogGuest;
                abbreviation.text = string.Empty;
                profileImage.spriteName = "ico_avatar";

                if (loadedLevel == (int)EnumAppState.LANDINGPAGE)
                {
                    m_profileContainer_guest.SetActive(true);
                }
                offlineMode.SetActive(false);
            }

            // This scene-dependent part runs for every role except NONE: the landing page hides
            // amv/tank, bookmarks and diving fill them from appConfig.user, and only diving shows
            // their container.
            if (loadedLevel == (int)EnumAppState.LANDINGPAGE)
            {
                backButton.SetActive(true);
                containerAmvTank.SetActive(false);
            }
            else if (loadedLevel == (int)EnumAppState.BOOKMARKS)
            {
                amvCount.text = appConfig.user.amv;
                tankCount.text = appConfig.user.tank;
                backButton.SetActive(true);

            }
            else if (loadedLevel == (int)EnumAppState.DIVING)
            {
                amvCount.text = appConfig.user.amv;
                tankCount.text = appConfig.user.tank;
                backButton.SetActive(true);
                containerAmvTank.SetActive(true);
            }
        }
    }
}
