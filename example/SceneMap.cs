// The region map part of level 1: "Region Map Controller" (RegionMapController, InputController,
// ClickableReefLabels), "Region Camera" (the main camera with CameraController, RegionCamera and the
// region-map camera settings), the map prefab RegionMapController instantiates as "Region Map" (its reef
// and location marker prefabs come from the region bundle), the bottom bar with the reef card, the
// search input, "Downloads" with its DownloadContainer, and the popups these use.
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildMap()
    {
        GameObject appConfig = GameObject.Find("App Config");
        RegionBundle regionBundle = appConfig.GetComponent<RegionBundle>();
        Camera uiCamera = Object("UI Root/UI Camera").GetComponent<Camera>();

        // The main camera, looking at the map (z 0) from the front; its settings are the region-map
        // row of SceneCameraSettings.
        GameObject cameraObject = Object("Region Camera");
        cameraObject.tag = "MainCamera";
        Add<Camera>(cameraObject);
        cameraObject.AddComponent<CameraController>();   // its CharacterController stays empty on the map
        Add<RegionCamera>(cameraObject);
        RegionMapCameraSettings settings = Add<RegionMapCameraSettings>(cameraObject);
        settings.minZoom = 0.6f;
        settings.maxZoom = 13f;
        settings.startZoom = 13f;
        settings.viewCenterX = 2.379f;
        settings.viewCenterY = -2.5929f;
        settings.viewCenterZ = -0.2711f;
        settings.viewWidth = 48f;
        settings.viewHeight = 24.6f;
        Add<AudioSource>(cameraObject);

        // The map prefab (an asset in the project, kept out of the scene): the map graphic (SVGMap loads
        // "Map" from the region bundle), a collider over it, and the marker prefabs of the region bundle.
        GameObject prefabs = new GameObject("Map Prefabs");
        prefabs.SetActive(false);
        GameObject mapPrefab = new GameObject("Region Map");
        mapPrefab.transform.parent = prefabs.transform;
        RegionMap regionMap = mapPrefab.AddComponent<RegionMap>();
        regionMap.useGpsMarkerPositioning = true;
        regionMap.referenceDistance = 5f;   // labels show (distance factor below 0.3) once a marker is focused
        regionMap.reefMarkerPrefab = regionBundle.LoadPrefabFromRegionBundle("ReefMarker") as GameObject;
        regionMap.locationMarkerPrefab = regionBundle.LoadPrefabFromRegionBundle("LocationMarker") as GameObject;
        mapPrefab.AddComponent<SVGMap>().regionBundle = regionBundle;
        mapPrefab.AddComponent<UIXWidget>();
        mapPrefab.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0f);   // flat on the map, behind its markers

        // The search box; its result row is a prefab too.
        GameObject resultPrefab = new GameObject("SearchResultPrefab");
        resultPrefab.transform.parent = prefabs.transform;
        Add<UILabel>(resultPrefab);
        Add<UIEventTrigger>(resultPrefab);
        Add<SearchResultHandler>(resultPrefab);
        Add<UISprite>(MapChild(resultPrefab, "background"));

        // The bottom bar: the card of the selected reef.
        string b = "UI Root/BottomBar/";
        GameObject bar = Object("UI Root/BottomBar");
        Add<UIWidget>(bar);
        BottomBar bottomBar = bar.AddComponent<BottomBar>();
        bottomBar.txtReefImage = Add<UITexture>(Object(b + "texture_reef"));
        bottomBar.lblReefName = Add<UILabel>(Object(b + "label_reef_name"));
        bottomBar.lblSubregionName = Add<UILabel>(Object(b + "label_subregion_name"));
        bottomBar.goInfoTextContainer = Object(b + "info");
        bottomBar.infoScrollView = Add<UIScrollView>(Object(b + "info/scrollview"));
        bottomBar.lblExcerpt = Add<UILabel>(Object(b + "info/scrollview/label_excerpt"));
        bottomBar.lblMediaviewerCount = Add<UILabel>(Object(b + "counts/label_pictures"));
        bottomBar.lblHotspotCount = Add<UILabel>(Object(b + "counts/label_hotspots"));
        bottomBar.lblTourCount = Add<UILabel>(Object(b + "counts/label_tours"));
        bottomBar.goChallengeContainer = Object(b + "challenge");
        for (int i = 1; i <= 5; i++) Add<UISprite>(Object(b + "challenge/level" + i));
        bottomBar.goImageContainer = Object(b + "images");
        Add<ImageContainer>(bottomBar.goImageContainer);
        for (int i = 1; i <= 5; i++) Add<UITexture>(Object(b + "images/image" + i));
        string[] icons = { "icoAttention", "icoRecommend", "icoMarinepark", "icoWreck", "icoNightDive", "icoFish", "icoCoral",
                           "icoCavern", "icoBigFish", "icoBeach", "icoDailyBoat", "icoSafari" };
        foreach (string icon in icons)
        {
            GameObject go = Object(b + "features/" + icon);
            typeof(BottomBar).GetField(icon).SetValue(bottomBar, Add<UISprite>(go));
            Add<BoxCollider>(go);
        }
        bottomBar.goActivate = MapButton(b + "btn_activate", bottomBar, "OnActivateClick", "activate").gameObject;
        bottomBar.goDownload = MapButton(b + "btn_download", bottomBar, "OnDownloadClick", "download").gameObject;
        bottomBar.goDownloading = Object(b + "downloading");
        bottomBar.progressBar = Add<UIProgressBar>(Object(b + "downloading/progressbar"));
        bottomBar.goPreview = Object(b + "preview");

        // The controller: builds the map and its markers, steps through the reefs, starts a dive.
        GameObject controllerObject = Object("Region Map Controller");
        InputController inputController = controllerObject.AddComponent<InputController>();
        inputController.NGUI_Camera = uiCamera;
        Wire(inputController, 0);
        RegionMapController controller = controllerObject.AddComponent<RegionMapController>();
        Add<ClickableReefLabels>(controllerObject);
        controller.mapPrefab = mapPrefab;
        controller.bottomBar = bottomBar;
        controller.lblTitle = Add<UILabel>(Object("UI Root/RegionTitle/label_title"));
        controller.lblSubtitle = Add<UILabel>(Object("UI Root/RegionTitle/label_subtitle"));
        bottomBar.regionMapController = controller;
        bottomBar.goDive = MapButton(b + "btn_dive", controller, "OnDiveInClick", "diveIn").gameObject;
        MapButton(b + "btn_previous", controller, "OnPreviousReefClick");
        MapButton(b + "btn_next", controller, "OnNextReefClick");

        // The popups of the map and the bottom bar (shared with the other parts of the level).
        PopUpManager question = MapPopup("PopUpQuestion");
        PopUpManager hint = MapPopup("PopUpHint1Button");
        PopUpManager hint2 = MapPopup("PopUpHint2Buttons");
        PopUpManager alert = MapPopup("PopUpAlert");
        controller.goPopUpQuestion = bottomBar.goPopUpQuestion = question.gameObject;
        controller.popUpQuestionText = bottomBar.popUpQuestionText = question.popUpQuestionText;
        controller.goPopUpHint = controller.popUpPayment = hint.gameObject;
        controller.popUpHintText = hint.popUpHintText;
        bottomBar.goPopUpHint2 = hint2.gameObject;
        bottomBar.popUpHint2Text = hint2.popUpHintText;
        bottomBar.popUpHint2ButtonYes = hint2.popUpYesButton;
        bottomBar.goPopUpAlert = alert.gameObject;
        bottomBar.popUpAlertText = alert.popUpAlertText;
        controller.mainCamera = cameraObject.GetComponent<Camera>();
        controller.appConfig = appConfig.GetComponent<AppConfig>();
        Wire(controller, 0);
        Wire(bottomBar, 0);

        // The download list beside the map (RegionMapController shows its container while reefs load).
        Object("UI Root/Downloads/DownloadContainer").SetActive(false);

        // The loading screen shown when a dive starts (the app-wide part's, made here if absent).
        if (MapFind("LoadingScreen") == null)
        {
            GameObject loading = Object("UI Root/LoadingScreen");
            Add<SetRandomFullscreenImage>(loading);
        }

        // The search input: typing lists matching locations and reefs, enter or a click on a row picks one.
        GameObject search = Object("UI Root/Search");
        if (MapFind("LoginScreen") != null && MapFind("RegisterScreen") != null)
            Add<AutoCompleteSearch_UI_Behaviour>(search);
        GameObject input = Object("UI Root/Search/AutoCompleteSearchInput");
        UIInput uiInput = input.AddComponent<UIInput>();
        uiInput.label = Add<UILabel>(Object("UI Root/Search/AutoCompleteSearchInput/label"));
        Wire(uiInput, 0);
        AutoCompleteSearch autoComplete = Add<AutoCompleteSearch>(input);
        autoComplete.searchResult = resultPrefab;
        autoComplete.maxEntries = 5;
        autoComplete.listItemSize = 30;
        autoComplete.backgroundSprite = Object("UI Root/Search/AutoCompleteSearchInput/background");
        Add<UISprite>(autoComplete.backgroundSprite);
        EventDelegate changed = new EventDelegate(autoComplete, "OnTextUpdated");
        changed.parameters[0].obj = uiInput.label;
        uiInput.onChange.Add(changed);
        EventDelegate submit = new EventDelegate(autoComplete, "OnEnter");
        submit.parameters[0].obj = uiInput.label;
        uiInput.onSubmit.Add(submit);
    }

    /// <summary>A button whose click calls target.method, as the scene wires it.</summary>
    static UIButton MapButton(string path, MonoBehaviour target, string method, string textKey = null)
    {
        UIButton button = Add<UIButton>(Object(path));
        button.onClick.Add(new EventDelegate(target, method));
        if (textKey != null)
        {
            GameObject label = Object(path + "/label");
            Add<UILabel>(label);
            ReefLocalize localize = Add<ReefLocalize>(label);
            localize.localizationKey = textKey;
            localize.toUpperCases = true;
        }
        return button;
    }

    /// <summary>A popup of the level (found by name among the new objects, else made under UI Root), hidden.</summary>
    static PopUpManager MapPopup(string name)
    {
        GameObject go = MapFind(name);
        if (go != null && go.GetComponent<PopUpManager>() != null) return go.GetComponent<PopUpManager>();
        string p = "UI Root/" + name;
        go = Object(p);
        Add<UIWidget>(go);
        PopUpManager popup = go.AddComponent<PopUpManager>();
        popup.popUpHintText = popup.popUpAlertText = popup.popUpQuestionText = Add<UILabel>(Object(p + "/label_text"));
        popup.popUpYesButton = Add<UILabel>(Object(p + "/btn_yes/label"));
        Add<UIWidget>(MapButton(p + "/btn_yes", popup, "OnYesClick").gameObject);
        popup.buttonCancel = MapButton(p + "/btn_cancel", popup, "OnLaterOKClick").gameObject;
        // The other popups and panels it switches, as the account part's popups have them.
        foreach (GameObject root in pending)
            foreach (PopUpManager other in root.GetComponentsInChildren<PopUpManager>(true))
                if (other != popup && popup.goRegisterScreen == null)
                {
                    popup.goPopUpHint = other.goPopUpHint; popup.goPopUpAlert = other.goPopUpAlert; popup.goPopUpQuestion = other.goPopUpQuestion;
                    popup.goLoginRegisterBackground = other.goLoginRegisterBackground; popup.goRegisterScreen = other.goRegisterScreen;
                    popup.goPopUpHint1Title = other.goPopUpHint1Title; popup.goPopUpAlertTitle = other.goPopUpAlertTitle;
                    popup.goPopUpQuestionTitle = other.goPopUpQuestionTitle; popup.goPopUpReleaseNoteTitle = other.goPopUpReleaseNoteTitle;
                    popup.goPopUpHint2Title = Add<UILabel>(Object(p + "/Title"));
                }
        Late(() =>
        {
            popup.goBottomBar = MapFind("BottomBar");
            LicenseManager licences = null;
            foreach (GameObject root in pending)
                foreach (LicenseManager found in root.GetComponentsInChildren<LicenseManager>(true)) licences = found;
            if (licences != null) popup.goLicenseManger = licences.gameObject;
        });
        Wire(popup, 0);
        go.SetActive(false);
        return popup;
    }

    /// <summary>An object of this scene by name among the new (not yet active) objects.</summary>
    static GameObject MapFind(string name)
    {
        foreach (GameObject root in pending)
        {
            if (root.name == name) return root;
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == name) return t.gameObject;
        }
        return null;
    }

    static GameObject MapChild(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
    }
}
