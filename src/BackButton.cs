/*
 * Back-key navigation for the app: a static stack of BackAction values records what the next back
 * press should undo. Start seeds the stack from the loaded scene index and subscribes to login and
 * logout events, which rebuild the stack. Escape or a direct BackClicked call first closes
 * overlays the stack does not track, then dispatches on the top action. Panel handlers hide
 * widgets, pop, and call RecreateLastState to reopen the panel now on top. Scene handlers clear
 * the stack and message AppController, while Quit and Logout only show a confirmation popup.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackButton : MonoBehaviour {

  public enum BackAction : int {
    Logout,
    SceneRegionMap,
    SceneGuidance,
    HamburgerPanel,
    MediaViewer,
    Settings,
    LicenseManager,
    PaymentScreen,
    PopUpBox,
    Quit
  }
  
  protected AppController appController;
  private AppConfig appConfig;
  
  public HamburgerManager hamburgerManager;

  public GameObject divingTool;
  public GameObject logoutPopup;
  public UILabel logoutText;
  public GameObject mediaViewerGO;
  public GameObject settingsGO;
  public GameObject licenseGO;
  public GameObject paymentGO;
  
  private GameObject leftJoystick;
  private GameObject rightJoystick;

  public GameObject popUpToClose;

  /// <summary>
  /// Static, so it is shared by every instance and survives scene loads; it is created only in
  /// Start or ResetBackButton, and the static add and remove methods assume one of those has
  /// already run.
  /// </summary>
  public static Stack<BackAction> stack;

  private GameObject m_profileInfoScreenContainer;
	private ProfileInfoScreen m_profileInfoScreen;

  private GameObject m_amvContainer;

  private Register m_register;

  private GameObject m_creditsView;

  private GameObject m_termsOfUseView;
  
  /// <summary>
  /// Everything found here is later used by BackClicked without null checks; settingsGO must
  /// already be assigned for the Find chain to work.
  /// </summary>
  void Awake()
  {
    m_profileInfoScreen = GameObject.Find("ProfileInfoScreen").transform.GetComponent<ProfileInfoScreen>();
    m_profileInfoScreenContainer = m_profileInfoScreen.transform.Find("ProfileInfoScreenContainer").gameObject;
    m_amvContainer = FindObjectOfType<Header>().transform.FindChild("AmvTankContainer").gameObject;
    m_register = FindObjectOfType<Register>();

    m_creditsView = settingsGO.transform.Find("RightContainer").Find("CreditsView").gameObject;
    m_termsOfUseView = settingsGO.transform.Find("RightContainer").Find("TermsOfUseView").gameObject;
  }

  void Start() {
    if (stack == null) {
      stack = new Stack<BackAction>();
    }
    
    appController = GameObject.Find("App Controller").GetComponent<AppController>();
    appConfig = GameObject.Find("App Config").GetComponent<AppConfig>();

    // Scene 1 pushes Quit only when returnedFromScene is false, so returning from a scene adds
    // nothing here. Scene 2 pushes SceneRegionMap and scene 3 pushes SceneGuidance, and other
    // indices push nothing.
    switch(Application.loadedLevel){
      case 1:
        if(!appConfig.returnedFromScene) {
          AddBackAction(BackAction.Quit);
        }
        break;
      case 2:
        AddBackAction(BackAction.SceneRegionMap);
        break;
      case 3:
        AddBackAction(BackAction.SceneGuidance);
        
        break;
    }

    LoginScreen.AddOnLoginListener(OnLogin);
    ProfileInfoScreen.AddOnLogoutListener(OnLogout);

    Invoke("GetJoystickRef", 0.3f);
  }

  void GetJoystickRef() {
    rightJoystick = GameObject.Find("RightJoystick");
    leftJoystick = GameObject.Find("LeftJoystick");
  }

  /// <summary>
  /// Removes the listeners so the static login and logout lists stop calling a destroyed component.
  /// </summary>
  public void OnDestroy() {
    LoginScreen.RemoveOnLoginListener(OnLogin);
    ProfileInfoScreen.RemoveOnLogoutListener(OnLogout);
  }

  /// <summary>
  /// Leaves Quit at the bottom and Logout on top, so the first back press after login runs
  /// DoActionLogout.
  /// </summary>
  public void OnLogin() {
    stack.Clear();

    AddBackAction(BackAction.Quit);
    AddBackAction(BackAction.Logout);
  }

  public void OnLogout() {
    stack.Clear();
    AddBackAction(BackAction.Quit);
  }

  /// <summary>
  /// Only an action equal to the current top is ignored. Pushing Settings twice gives one entry,
  /// but Settings, MediaViewer, Settings gives three.
  /// </summary>
  public static void AddBackAction(BackAction action) {
    if (stack.Count == 0 || action != stack.Peek()) {
      stack.Push(action);

      if (Debug.isDebugBuild)
        Debug.Log("pushed action: " + action + ", count: " + stack.Count);
    }
  }
  
  /// <summary>
  /// Popping an empty stack does nothing.
  /// </summary>
  public static void RemoveBackAction() {
    if (stack.Count > 0) {
    BackAction action = stack.Pop();
      if (Debug.isDebugBuild)
        Debug.Log("removed action: " + action);
    }
  }
  
  /// <summary>
  /// Unlike Start, scene 1 always gets Quit here, whatever returnedFromScene holds.
  /// </summary>
  public static void ResetBackButton() {
    if (stack == null) {
      stack = new Stack<BackAction>();
    }
    
    stack.Clear();
    
    switch(Application.loadedLevel) {
      case 1:
        AddBackAction(BackAction.Quit);
        break;
      case 2:
        AddBackAction(BackAction.SceneRegionMap);
        break;
      case 3:
        AddBackAction(BackAction.SceneGuidance);
        break;
    }
  }// ResetBackButton

  
  public void Update() {
    if (Input.GetKeyDown(KeyCode.Escape)) {
      BackClicked ();
    }
  }

  /// <summary>
  /// Returns true when it closed the profile container, which BackClicked treats as consuming the
  /// press.
  /// </summary>
  private bool disableProfileContainerIfEnabled() {
    if(m_profileInfoScreenContainer.activeSelf) {
      m_profileInfoScreen.OnCloseClick();

      return true;
    }

    return false;
  }

  /// <summary>
  /// An empty stack gives false, as does any top other than Quit.
  /// </summary>
  private bool isCloseAppBackButtonAction() {
    if(stack.Count > 0) {
      BackAction topMostAction = stack.Peek();

      if(topMostAction == BackAction.Quit) {
        return true;
      }
    }

    return false;
  }

  /// <summary>
  /// Each untracked overlay check returns early, so one press closes exactly one thing, and the
  /// stack is only consulted once none of them is open.
  /// </summary>
  public void BackClicked(){
    Debug.Log("stack: " + stack + "count: " + stack.Count);
    if(m_creditsView.activeSelf) {
      m_creditsView.SetActive(false);
      return;
    }

    if(m_termsOfUseView.activeSelf) {
      m_termsOfUseView.SetActive(false);
      return;
    }

    if(m_register != null && m_register.goRegisterScreen != null && m_register.goRegisterScreen.activeSelf) {
      m_register.OnCancelClick();
      return;
    }

    // In scene 3 this runs on every press that gets this far, even when the profile container then
    // takes the press.
    if(Application.loadedLevel == 3) {
      m_amvContainer.gameObject.SetActive(true);
    }
    
    if(disableProfileContainerIfEnabled()) {
      return;
    }

    if(!isCloseAppBackButtonAction()) {
      m_profileInfoScreen.onEnableHeader();
    }

    // Only peeks; each handler decides whether to pop. Logout and Quit never pop, so pressing back
    // again shows the same popup again.
    if (stack.Count > 0) {
      BackAction action = stack.Peek();
      
      switch(action) {
        case BackAction.HamburgerPanel:
          DoActionHamburgerPanel();
          break;
        case BackAction.Settings:
          DoActionSettings();
          break;
        case BackAction.LicenseManager:
          DoActionLicenseManager();
          break;
        case BackAction.MediaViewer:
          DoActionMediaViewer();
          break;
        case BackAction.Logout:
          DoActionLogout();
          break;
        case BackAction.PopUpBox:
          DoActionPopUpBox();
          break;
        case BackAction.SceneGuidance:
          DoActionSceneGuidance();
          break;
        case BackAction.SceneRegionMap:
          DoActionSceneRegionMap();
          break;
        case BackAction.Quit:
          DoActionQuit();
          break;
        case BackAction.PaymentScreen:
          DoActionPaymentScreen();
          break;
        default:
          break;
      }// switch
    } else {
      if (Debug.isDebugBuild)
        Debug.Log("stack empty, but back clicked");
    }// else
  }// BackClicked
  
  
  public void DoActionHamburgerPanel() {
    if (Debug.isDebugBuild)
      Debug.Log("DoActionHamburgerPanel");
    
    hamburgerManager.HideAllWidgets();
    RemoveBackAction();
  }
  
  
  public void DoActionLogout() {
    if(appConfig.userRole == AppConfig.LoginStatus.USER || appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE){
      logoutText.text = ReefLocalization.GetDialog("dialogWantToLogout");
      PopUpManager.popUpType = PopUpManager.PopUpType.WantToLogout;
      logoutPopup.GetComponent<PopUpManager>().Show();
    }else{
      m_profileInfoScreen.OnLogoutClick();
    }
  }

  /// <summary>
  /// With popUpToClose null nothing happens and PopUpBox stays on top, so later presses keep
  /// landing here.
  /// </summary>
  public void DoActionPopUpBox() {
    if(popUpToClose != null) {
      if (Debug.isDebugBuild)
        Debug.Log("DoActionPopupBox");
      
      popUpToClose.SetActive(false);
      RemoveBackAction();
    }
  }

  /// <summary>
  /// Reopens the panel for the new top after a pop. For a stack ending Settings, MediaViewer,
  /// DoActionMediaViewer pops MediaViewer, then this sees Settings and activates settingsGO. Any
  /// other top, such as Quit, reopens nothing.
  /// </summary>
  public void RecreateLastState() {
    if (stack.Count > 0) {
      BackAction action = stack.Peek();
      
      switch(action) {
        case BackAction.MediaViewer:
          if (Application.loadedLevel == 3) {
            divingTool.SetActive(false);
          }
          mediaViewerGO.SetActive(true);
          break;
        case BackAction.Settings:
          if (Application.loadedLevel == 3) {
            divingTool.SetActive(false);
          }
          settingsGO.SetActive(true);
          break;
        case BackAction.LicenseManager:
          if (Application.loadedLevel == 3) {
            divingTool.SetActive(false);
          }
          licenseGO.SetActive(true);
          break;
      }// switch
    }
  }
  
  /// <summary>
  /// In scene 3 the diving tool is shown first, and RecreateLastState hides it again if another
  /// panel is reopened.
  /// </summary>
  public void DoActionLicenseManager() {
    if (Debug.isDebugBuild)
      Debug.Log("DoActionLicenseManager");

    hamburgerManager.HideAllWidgets();

    if (Application.loadedLevel == 3) {
      divingTool.SetActive(true);
    }

    RemoveBackAction();
    RecreateLastState();
  }
  
  
  public void DoActionSettings() {
    if (Debug.isDebugBuild)
      Debug.Log("DoActionSettings");
    
    hamburgerManager.HideAllWidgets();

    if (Application.loadedLevel == 3) {
      divingTool.SetActive(true);
    }

    RemoveBackAction();
    RecreateLastState();
  }
  
  
  public void DoActionMediaViewer() {
    if (Debug.isDebugBuild)
      Debug.Log("DoActionMediaViewer");

    hamburgerManager.HideAllWidgets();

    if (Application.loadedLevel == 3) {
      divingTool.SetActive(true);
    }

    RemoveBackAction();
    RecreateLastState();
  }
  
  /// <summary>
  /// The stack is static, so it is cleared before leaving to keep this scene's entries out of the
  /// next one.
  /// </summary>
  public void DoActionSceneGuidance() {
    stack.Clear();

    UniRate.Instance.LogEvent(false);
    
    GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Show();
    appController.SendMessage("AppStateHasFinished", "StartGuidance");
  }
  
  
  public void DoActionSceneRegionMap() {
    stack.Clear();
    
    // returnedFromScene makes Start in scene 1 skip pushing Quit, and the current reefId is stored
    // as returnedFromReef.
    appConfig.GetComponent<AppConfig>().returnedFromScene = true;
    appConfig.GetComponent<AppConfig>().returnedFromReef = appConfig.GetComponent<AppConfig>().reefId;
    
    GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Show();
    appController.SendMessage("AppStateHasFinished", "Finished");
  }

  public void DoActionQuit() {
    PopUpManager.popUpType = PopUpManager.PopUpType.QuitApplication;
    logoutText.text = ReefLocalization.GetDialog("dialogQuitApplication");
    logoutPopup.GetComponent<PopUpManager>().Show();
  }

  /// <summary>
  /// The entry is popped even when paymentGO is null, so only the hiding step is skipped.
  /// </summary>
  public void DoActionPaymentScreen() {
    RemoveBackAction();
    if(paymentGO != null){
      paymentGO.SetActive(false);
    }else {
      if (Debug.isDebugBuild)
      Debug.Log("paymentscreen in BackButton.cs is null");
    }
    RecreateLastState();
  }
  
  
}
