/*
 * Runs the app's screen flow as a state machine. Update acts only when appStateFinished is set: it
 * promotes appStateNext to appState, clears the flag and starts that state's work, such as a
 * region bundle download, a reef bundle download or a level load. Bundle callbacks and outside
 * callers report results through AppStateHasFinished with an event string. That method picks the
 * next state from the current one and sets the flag again, so the change takes effect on the
 * following frame. An event with no matching transition leaves appStateNext at None, and the
 * machine then idles in None.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AppController : MonoBehaviour
{
  /// <summary>
  /// Application state
  /// </summary>
  public enum AppState
  {
    /// <summary>
    /// Also the state the machine settles in when a finish event has no transition.
    /// </summary>
    None=0,
    /// <summary>
    /// Starts the region bundle download; "BundleLoaded" then leads to RegionMap.
    /// </summary>
    RegionMapPrepare,
    /// <summary>
    /// Passes straight through to RegionMapPrepare on the next frame and marks
    /// appConfig.returnedFromScene.
    /// </summary>
    RegionMapContinue,
    RegionMap,
    GuidanceToolPrepare,
    GuidanceTool,
    DivingMode,
  };

  /// <summary>
  /// Level numbers (Application.loadedLevel)
  /// </summary>
  public enum LevelIDs { MENU = 1 };

  // Public members
  public GameObject appConfigObject;
  /// <summary>
  /// The state whose work Update last started; AppStateHasFinished branches on it.
  /// </summary>
  public AppState appState;
  /// <summary>
  /// Read by Update only while appStateFinished is true, then reset to None.
  /// </summary>
  public AppState appStateNext;
  /// <summary>
  /// Gate between the two halves of the machine: true means a transition is pending, and false
  /// means the current state is still running and can accept a finish event.
  /// </summary>
  public bool appStateFinished;
  /// <summary>
  /// Last event passed to AppStateHasFinished, kept after the transition for inspection.
  /// </summary>
  public string appStateFinishEvent;
  public int test;
  public int currentLoadingScreen;

  // Private members
  private AsyncOperation m_Async = null;

  /// <summary>
  /// Holds scene activation back until loading reaches 0.9, then allows activation and waits on the
  /// operation until the scene is live.
  /// </summary>
  protected IEnumerator LoadLevelAsync(string levelName) {
    m_Async = Application.LoadLevelAsync(levelName);
    
    // If this is true the scene will automatically activate Application.isLoadingLevel < - returns progress during loading
    m_Async.allowSceneActivation = false;

    // With activation blocked Unity keeps isDone false and stops progress at 0.9, so the progress
    // check is the real exit.
    while (!m_Async.isDone)
    {
      float progress = m_Async.progress;
      if (progress >= 0.9f)
        break;

      yield return null;
    }

    if (Debug.isDebugBuild)
      Debug.Log("Done loading: " + Time.time.ToString("0.00") + "s" + " - Frame = " + Time.frameCount);

    // Done loading the scene
    m_Async.allowSceneActivation = true;
    // Yielding the AsyncOperation resumes the coroutine only after activation completes.
    yield return m_Async;
    yield break;
  }

  /// <summary>
  /// Synchronous load; a null or empty name is skipped with no error and no state change.
  /// </summary>
  protected void LoadLevel(string levelName)
  {
    if (!string.IsNullOrEmpty(levelName)) {

      if (Debug.isDebugBuild)
        Debug.Log("Load level: " + levelName + " (" + Time.time.ToString("0.00") + "s)"
                  + "  - Frame=" + Time.frameCount);

      Application.LoadLevel(levelName);
    }
  }

  /// <summary>
  /// Fetches the component by the scene object's name and asks it to refresh its stored version
  /// info.
  /// </summary>
  public void CheckUpdateVersionInfo() {
    ReefBundleVersioning reefBundleVersioning
      = GameObject.Find("ReefBundleVersioning").GetComponent<ReefBundleVersioning>();

    reefBundleVersioning.DownloadAndSaveLatestVersionInfoFile();
  }

  /// <summary>
  /// Reports "BundleLoaded", which moves RegionMapPrepare on to RegionMap.
  /// </summary>
  protected void OnRegionBundleComplete(ReefConfig.Region region) {
    if (Debug.isDebugBuild)
      Debug.Log("Completed Region Bundle (" + Time.time.ToString("0.00") + "s)");

    AppStateHasFinished("BundleLoaded");
  }

  /// <summary>
  /// Reports "BundleError"; from RegionMapPrepare this has no transition, so the machine idles in
  /// None.
  /// </summary>
  protected void OnRegionBundleError(string error) {
    if (Debug.isDebugBuild)
      Debug.LogError("ERROR Region Bundle: " + error);
    
    AppStateHasFinished("BundleError");
  }

  /// <summary>
  /// Empty handler passed only to satisfy LoadRegionBundleFromWWW's progress parameter.
  /// </summary>
  protected void OnRegionBundleProgress(float progress) {
  }

  /// <summary>
  /// Relies on a RegionBundle component on appConfigObject; the three callbacks feed the results
  /// back into the state machine.
  /// </summary>
  protected void LoadRegionBundle(string regionId) {
    if (Debug.isDebugBuild)
      Debug.Log("Loading Region Bundle " + regionId);
    
    RegionBundle regionBundle = appConfigObject.GetComponent<RegionBundle>();
    regionBundle.LoadRegionBundleFromWWW(regionId,
                                         OnRegionBundleComplete,
                                         OnRegionBundleError,
                                         OnRegionBundleProgress);
  }

  /// <summary>
  /// Turns the finished bundle type into a finish event. Medium-res moves GuidanceToolPrepare on to
  /// GuidanceTool, and any type other than medium or high res reports nothing.
  /// </summary>
  protected void OnReefBundleComplete(ReefBundle.ReefBundleTypes reefBundleType,
                                      ReefConfig.Reef reef,
                                      string reefId) {

    if (Debug.isDebugBuild)
      Debug.Log("Completed Reef Bundle " + reefId + " (" + Time.time.ToString("0.00") + "s)");

    if (reefBundleType == ReefBundle.ReefBundleTypes.MediumResReefBundle) {
      AppStateHasFinished("MediumResBundleLoaded");
    }
    else if (reefBundleType == ReefBundle.ReefBundleTypes.HighResReefBundle) {
      AppStateHasFinished("HighResBundleLoaded");
    }
  }

  protected void OnReefBundleError(ReefBundle.ReefBundleTypes reefBundleType, string error) {
    if (Debug.isDebugBuild)
      Debug.LogError("ERROR Reef Bundle, type = " + reefBundleType.ToString() + "   error: " + error);

    // Image bundle errors are ignored, so the running state carries on unchanged.
    if (reefBundleType == ReefBundle.ReefBundleTypes.ImageBundle) {
      // Just do Continue
    }
    else {
      // From GuidanceToolPrepare this sends the flow back to the region map through
      // RegionMapContinue.
      AppStateHasFinished("BundleError");
    }
  }

  /// <summary>
  /// Starts a reef download only if a user exists and holds a license for appConfig.reefId, or that
  /// reef is always accessible. Otherwise nothing loads, no finish event is reported, and the
  /// machine stays in its current state.
  /// </summary>
  protected void LoadReefBundle(ReefBundle.ReefBundleTypes reefBundleType, string reefId)
  {
    if (Debug.isDebugBuild)
      Debug.Log("AppController.cs:: LoadReefBundle(" + reefBundleType.ToString() + ", " + reefId + ")");
    
    AppConfig appConfig = appConfigObject.GetComponent<AppConfig>();
    if (appConfig.user != null) {
      // The access check reads appConfig.reefId and not the reefId argument; Update passes
      // appConfig.reefId, so both are the same there.
      if (appConfig.user.HasReefLicense(appConfig.reefId)
          || appConfig.IsAlwaysAccessibleReef(appConfig.reefId)) {

        ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
        // No progress callback is given here.
        reefBundle.LoadReefBundleFromWWW(reefBundleType, reefId,
                                         OnReefBundleComplete,
                                         OnReefBundleError,
                                         null);

        if (Debug.isDebugBuild)
          Debug.Log("AppController.cs:: LoadReefBundle(): Exiting");
      }
    }
  }

  /// <summary>
  /// Continue to the next App State, based on the current state and the event that
  /// happened in the existing state.
  /// </summary>
  /// <param name="finishEvent">Finish event.</param>
  public void AppStateHasFinished(string finishEvent) {
    // Only the first event per running state counts; later calls are dropped until Update clears
    // the flag.
    if (!appStateFinished) {
      appStateFinishEvent = finishEvent;
      appStateFinished = true;

      // Branches on the state that was running. For example, "MediumResBundleLoaded" while in
      // GuidanceToolPrepare sets appStateNext to GuidanceTool.
      switch (appState) {
      case AppState.RegionMapPrepare:
        if ("BundleLoaded" == appStateFinishEvent) {
          appStateNext = AppState.RegionMap;
        }
        else if ("BundleError" == appStateFinishEvent) {
        }
        break;

      // The sidebar is hidden only when the loaded scene index is 3 and an object named "Diving
      // Tool" exists.
      case AppState.RegionMap:

        // Disable sidebar menu.
        if (Application.loadedLevel == 3)
        {
          GameObject divingTool = GameObject.Find("Diving Tool");
          if (divingTool != null)
            divingTool.SetActive(false);
        }
        
        if ("StartGuidance" == appStateFinishEvent) {
          appStateNext = AppState.GuidanceToolPrepare;
        }
        break;

      case AppState.GuidanceToolPrepare:

        // Disable sidebar menu.
        if (Application.loadedLevel == 3)
        {
          GameObject divingTool = GameObject.Find("Diving Tool");
          if (divingTool != null)
            divingTool.SetActive(false);
        }
        
        if ("MediumResBundleLoaded" == appStateFinishEvent) {
          appStateNext = AppState.GuidanceTool;
        }
        else if ("BundleError" == appStateFinishEvent) {
          // Go back to region map
          appStateNext = AppState.RegionMapContinue;
        }
        break;

      case AppState.GuidanceTool:
        if ("StartDiving" == appStateFinishEvent) {
          appStateNext = AppState.DivingMode;
        }
        else if ("Finished" == appStateFinishEvent) {
          // "Finished" and "Aborted" both restart from RegionMapPrepare, which downloads the
          // region bundle again.
          appStateNext = AppState.RegionMapPrepare;
        }
        else if ("Aborted" == appStateFinishEvent) {
          appStateNext = AppState.RegionMapPrepare;
        }
        break;

      case AppState.DivingMode:

        // Disable sidebar menu.
        if (Application.loadedLevel == 3)
        {
          GameObject divingTool = GameObject.Find("Diving Tool");
          if (divingTool != null)
            divingTool.SetActive(false);
        }
        
        if ("StartGuidance" == appStateFinishEvent) {
          appStateNext = AppState.GuidanceToolPrepare;
        }
        else if ("Finished" == appStateFinishEvent) {
          appStateNext = AppState.RegionMapPrepare;
        }
        break;
      }
    }
  }

  // Methods
  void Awake() {
    // Keeps the controller, its state and its pending callbacks alive across LoadLevel calls.
    DontDestroyOnLoad(gameObject);
  }

  public void OnApplicationQuit()
  {
    FlurryEvents.UserQuitApp();
  }

	// Use this for initialization
	void Start () {
    // Setting the flag with RegionMapPrepare as next makes the first Update begin the flow.
    appState = AppState.None;
    appStateNext = AppState.RegionMapPrepare;
    appStateFinished = true;
    m_Async = null;

    // Falls back to a scene lookup by name when the field is not assigned in the inspector.
    if (!appConfigObject) {
      appConfigObject = GameObject.Find("App Config");
    }

    AppConfig appConfig = appConfigObject.GetComponent<AppConfig>();
    ReefBundle reefBundle = appConfigObject.GetComponent<ReefBundle>();
    // AppConfig's download-complete notifications are forwarded to ReefBundle.
    appConfig.AddDownloadCompleteListener(reefBundle.OnDownloadReefBundleComplete);

    // The PlayerPrefs key makes the install event fire once per device install.
    if (!PlayerPrefs.HasKey("installLogged"))
    {
      FlurryEvents.SendUnityAnalyticsEvent("InstallMAC");
      PlayerPrefs.SetInt("installLogged", 1);
    }
  }

	// Update is called once per frame
  void Update () {
    if (appStateFinished) {
      // StateFlow (next state is the one to start right now)
      AppState currentState = appStateNext;
      appState = appStateNext;
      appStateNext = AppState.None;
      // The flag is cleared before the state's work starts, so a callback that fires during that
      // work can still register its finish event.
      appStateFinished = false;

      AppConfig appConfig = appConfigObject.GetComponent<AppConfig>();

      switch (currentState) {
      case AppState.RegionMapPrepare:
        FlurryEvents.OnStartToLoadScreen(AppConfig.Scenes.RegionMap);
        LoadRegionBundle(appConfig.regionId);
        break;
        
      // Sets up RegionMapPrepare as the next state and leaves the flag set, so the region map is
      // prepared again on the following frame.
      case AppState.RegionMapContinue:
        Debug.LogError("Continuing to Region Map");
        appState = AppState.None;
        appStateNext = AppState.RegionMapPrepare;
        appStateFinished = true;
        appConfig.returnedFromScene = true;
        break;

      case AppState.RegionMap:
        LoadLevel(appConfig.regionMapLevelName);
        break;
      
      // Only the medium-res reef bundle is requested; its completion event decides the move to
      // GuidanceTool.
      case AppState.GuidanceToolPrepare:
        FlurryEvents.OnStartToLoadScreen(AppConfig.Scenes.Overview);

        // Everything starts with the scene, so start with loading the scene
        LoadReefBundle(ReefBundle.ReefBundleTypes.MediumResReefBundle,
                       appConfig.reefId);
        break;

      case AppState.GuidanceTool:
        LoadLevel(appConfig.guidanceToolLevelName);
        FlurryEvents.OnEnterOverview();
        break;
      
      case AppState.DivingMode:
        LoadLevel(appConfig.divingModeLevelName);
        FlurryEvents.OnEnterDiveMode();
        break;
      }
    }

    // Runs every frame for the active state, but no state has work here.
    switch (appState) {
    case AppState.RegionMap:
      break;
    case AppState.GuidanceTool:
      break;
    }
	}
}
