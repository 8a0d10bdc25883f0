// The guidance tool part of level 2: the controller object ("Guidance Tool"), Overview, the tour
// drawer, the transform marker, the cameras with the compass, and the UI under
// "UI Root/UIGuidanceTool": loading screen, reef name, bottom bar (reef, hotspot and tour tabs with
// their item prefabs and the picture strip), media viewer and the view toggles.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// The trailing slash lets paths be GuidanceUI plus a name. This prefix equals the app-wide
    /// part's prefix for levels 2 and 3, so both parts build under the same UIGuidanceTool objects,
    /// such as LoadingScreen.
    /// </summary>
    const string GuidanceUI = "UI Root/UIGuidanceTool/";

    /// <summary>
    /// The bottom bar and media viewer are built before the controller object, which references
    /// both. The toggles come after it because TourToggle needs the bottom bar.
    /// </summary>
    static partial void BuildGuidance()
    {
        // Cameras: the reef camera (MainCamera) and the compass with its own camera.
        GameObject mainCamera = Object("Main Camera");
        mainCamera.tag = "MainCamera";
        // The reef camera starts 200 units up and 300 units back from the origin. Its far clip
        // plane goes to 5000, up from Unity's default of 1000.
        mainCamera.transform.position = new Vector3(0, 200, -300);
        Camera reefCamera = mainCamera.AddComponent<Camera>();
        reefCamera.farClipPlane = 5000f;
        GameObject compassCamera = Object("Compass Camera");
        // The compass camera sits 5000 units below the origin, the same depth where
        // GuidancePrefab3D parks its hidden meshes.
        compassCamera.transform.position = new Vector3(0, -5000, 0);
        compassCamera.AddComponent<Camera>();
        CompassController compass = GuidanceComponent<CompassController>("Compass Camera/Compass");
        compass.goCamera = mainCamera;
        // The local z of 1 puts the compass one unit in front of the Compass Camera parent.
        compass.transform.localPosition = new Vector3(0, 0, 1);
        compass.transform.localScale = Vector3.one * 0.12f;   // about 80 px across, at its place on the right (Update)
        compass.gameObject.AddComponent<BoxCollider>();
        compass.gameObject.AddComponent<MeshRenderer>();

        // The dive box limits object gets only a BoxCollider here, with its default size.
        Object("DiveBoxLimitsCollider").AddComponent<BoxCollider>();

        // 3D prefabs the controllers instantiate (kept out of sight: far below, renderers off).
        GameObject lengthWidth = GuidancePrefab3D("Guidance Prefabs 3D/LengthWidthLabel");
        lengthWidth.AddComponent<TextMesh>();
        GameObject lengthWidthLine = GuidancePrefab3D("Guidance Prefabs 3D/LengthWidthLine");
        GameObject lengthWidthLineEnd = GuidancePrefab3D("Guidance Prefabs 3D/LengthWidthLineEnd");

        BottomBarGuidanceTool bottomBar = BuildGuidanceBottomBar();
        ReefMediaViewer mediaViewer = BuildGuidanceMediaViewer();
        // The bar keeps the media viewer root, while the controller below takes its window.
        bottomBar.goMediaViewer = mediaViewer.gameObject;

        // The controller object: reef loading, input and the overview camera.
        GameObject tool = Object("Guidance Tool");
        GuidanceToolController controller = tool.AddComponent<GuidanceToolController>();
        controller.bottomBar = bottomBar;
        // GetChild(0) is the Window, the only direct child BuildGuidanceMediaViewer creates under
        // the MediaViewer root. A child created under the root before it would change which object
        // this picks.
        controller.mediaViewerObject = mediaViewer.transform.GetChild(0).gameObject;
        // Reef and subregion names start empty.
        controller.lblReefName = GuidanceLabel(GuidanceUI + "ReefName/lblReefName", "");
        controller.lblSubregionName = GuidanceLabel(GuidanceUI + "ReefName/lblSubregionName", "");
        controller.lengthWidthPrefab = lengthWidth;
        controller.lengthWidthLinePrefab = lengthWidthLine;
        controller.lengthWidthLineEndPrefab = lengthWidthLineEnd;
        InputController input = tool.AddComponent<InputController>();
        // The NGUI camera comes from the app-wide part's UI Camera.
        input.NGUI_Camera = Object("UI Root/UI Camera").GetComponent<Camera>();
        OverviewCameraSettings cameraSettings = tool.AddComponent<OverviewCameraSettings>();
        // The pan and twist thresholds are 1 and the zoom threshold is 0.01.
        cameraSettings.StandalonePanThreshold = 1f;
        cameraSettings.StandaloneZoomThreshold = 0.01f;
        cameraSettings.StandaloneTwistThreshold = 1f;
        tool.AddComponent<HotSpotInteraction>();

        // Overview with the reef materials a scene author assigns.
        Overview overview = Object("Overview").AddComponent<Overview>();
        overview.DepthPlane = Object("Overview/DepthPlane");
        // Each material is built from a shader found by name and gets a name of its own.
        overview.m_OverrideReefDefaultOverviewMaterial = new Material(Shader.Find("Reef/Overview")) { name = "ReefOverview" };
        overview.ReefGreyscaleShader = new Material(Shader.Find("Reef/Greyscale")) { name = "ReefGreyscale" };
        overview.ReefDepthShader = new Material(Shader.Find("Reef/Depth")) { name = "ReefDepth" };
        overview.ReefMaxDepthShader = new Material(Shader.Find("Reef/MaxDepth")) { name = "ReefMaxDepth" };

        // The tour drawer: cone, end and tour markers (meshes) and the two line holders.
        GuidingTour guidingTour = Object("GuidingTour").AddComponent<GuidingTour>();
        // The cone and end markers use the hidden-prefab helper. The tour marker does too, but
        // under the GuidingTour object.
        guidingTour.ConeMarker = GuidancePrefab3D("Guidance Prefabs 3D/ConeMarker");
        guidingTour.EndMarker = GuidancePrefab3D("Guidance Prefabs 3D/EndMarker");
        guidingTour.TourMarker = GuidancePrefab3D("GuidingTour/TourMarker");
        guidingTour.LineAir = Object("GuidingTour/LineAir");
        guidingTour.LineRest = Object("GuidingTour/LineRest");

        // The transform marker (its editing belongs to the tour editor part) with its icon planes.
        GameObject markerGo = Object("TransformMarker");
        TransformMarker transformMarker = markerGo.AddComponent<TransformMarker>();
        // GuidanceMesh adds a renderer and returns the transform, which is the type these fields
        // take.
        transformMarker.IconChooser = GuidanceMesh("TransformMarker/IconChooser");
        transformMarker.IconPlaneXZ = GuidanceMesh("TransformMarker/IconPlaneXZ");
        transformMarker.IconPlaneY = GuidanceMesh("TransformMarker/IconPlaneY");
        transformMarker.SceneCollider = Object("TransformMarker/SceneCollider").transform;
        markerGo.AddComponent<InputDeviceState>();
        GameObject tourTooltip = Object(GuidanceUI + "TourTooltip");
        // The tooltip widget is 200 by 80.
        tourTooltip.AddComponent<UIWidget>().SetDimensions(200, 80);
        TourTooltipCtrl tooltip = tourTooltip.AddComponent<TourTooltipCtrl>();
        tooltip.lbl_tourName = GuidanceLabel(GuidanceUI + "TourTooltip/lblTourName", "");
        tooltip.lbl_duration = GuidanceLabel(GuidanceUI + "TourTooltip/lblDuration", "");
        tooltip.IcoLand = GuidanceComponent<UISprite>(GuidanceUI + "TourTooltip/Entry/icoLand");
        tooltip.IcoZodiak = GuidanceComponent<UISprite>(GuidanceUI + "TourTooltip/Entry/icoZodiak");
        tooltip.IcoSafariBoat = GuidanceComponent<UISprite>(GuidanceUI + "TourTooltip/Entry/icoSafariBoat");
        tooltip.thumbnail = GuidanceComponent<UITexture>(GuidanceUI + "TourTooltip/Thumbnail");
        // The challenge icons are appended in order, so IconsChallenge[0] is ico1 and [2] is ico3.
        for (int i = 1; i <= 3; i++)
            tooltip.IconsChallenge.Add(GuidanceComponent<UISprite>(GuidanceUI + "TourTooltip/Challenge/ico" + i));
        // The tooltip starts hidden. The transform marker holds it through mTourToolTip.
        tourTooltip.SetActive(false);
        transformMarker.mTourToolTip = tourTooltip;

        BuildGuidanceToggles(bottomBar);
        // This runs after the toggles and is skipped if the app-wide part already built the
        // loading screen.
        BuildGuidanceLoadingScreen();
    }

    /// <summary>The bottom bar: reef tab (facts), hotspot and tour tabs (item lists), the shared description and picture strip.</summary>
    static BottomBarGuidanceTool BuildGuidanceBottomBar()
    {
        string bar = GuidanceUI + "BottomBar/";
        GameObject barGo = Object(GuidanceUI + "BottomBar");
        // The bar is 1024 by 220.
        barGo.AddComponent<UIWidget>().SetDimensions(1024, 220);
        BottomBarGuidanceTool b = barGo.AddComponent<BottomBarGuidanceTool>();

        b.goReefTab = Object(bar + "ReefTab");
        b.goHotspotTab = Object(bar + "HotspotTab");
        b.goTourTab = Object(bar + "TourTab");
        // Only the reef tab is active at start.
        b.goHotspotTab.SetActive(false);
        b.goTourTab.SetActive(false);
        GuidanceButton(bar + "Tabs/btnReef", b, "OnReefInfoClick");
        GuidanceButton(bar + "Tabs/btnHotspots", b, "OnHotspotClick");
        GuidanceButton(bar + "Tabs/btnTours", b, "OnTourClick");
        b.goHide = GuidanceButton(bar + "btnHide", b, "OnBottomBarHideClick").gameObject;
        // Hide starts visible and show starts hidden.
        b.goShow = GuidanceButton(bar + "btnShow", b, "OnBottombarShowClick").gameObject;
        b.goShow.SetActive(false);
        GuidanceButton(bar + "btnDive", b, "OnDiveClick");

        string reef = bar + "ReefTab/";
        b.txtReefImage = GuidanceComponent<UITexture>(reef + "txtReefImage");
        b.lblLat = GuidanceLabel(reef + "Position/lblLat", "");
        b.lblLon = GuidanceLabel(reef + "Position/lblLon", "");
        b.icoAttention = GuidanceComponent<UISprite>(reef + "Features/icoAttention");
        b.icoRecommend = GuidanceComponent<UISprite>(reef + "Features/icoRecommend");
        b.icoMarinepark = GuidanceComponent<UISprite>(reef + "Features/icoMarinepark");
        b.icoWreck = GuidanceComponent<UISprite>(reef + "Features/icoWreck");
        b.icoNightDive = GuidanceComponent<UISprite>(reef + "Features/icoNightDive");
        b.icoFish = GuidanceComponent<UISprite>(reef + "Features/icoFish");
        b.icoCoral = GuidanceComponent<UISprite>(reef + "Features/icoCoral");
        b.icoCavern = GuidanceComponent<UISprite>(reef + "Features/icoCavern");
        b.icoBigFish = GuidanceComponent<UISprite>(reef + "Features/icoBigFish");
        // Only these five of the nine feature icons get a BoxCollider.
        foreach (UISprite icon in new[] { b.icoWreck, b.icoNightDive, b.icoFish, b.icoCoral, b.icoCavern })
            icon.gameObject.AddComponent<BoxCollider>();
        b.lblCurrentMorning = GuidanceLabel(reef + "Currents/lblCurrentMorning", "");
        b.lblCurrentNoon = GuidanceLabel(reef + "Currents/lblCurrentNoon", "");
        b.lblCurrentNight = GuidanceLabel(reef + "Currents/lblCurrentNight", "");
        b.lblTemperatureSpring = GuidanceLabel(reef + "Temperature/lblSpring", "");
        b.lblTemperatureSummer = GuidanceLabel(reef + "Temperature/lblSummer", "");
        b.lblTemperatureAutumn = GuidanceLabel(reef + "Temperature/lblAutumn", "");
        b.lblTemperatureWinter = GuidanceLabel(reef + "Temperature/lblWinter", "");
        b.lblVisibilitySpring = GuidanceLabel(reef + "Visibility/lblSpring", "");
        b.lblVisibilitySummer = GuidanceLabel(reef + "Visibility/lblSummer", "");
        b.lblVisibilityAutumn = GuidanceLabel(reef + "Visibility/lblAutumn", "");
        b.lblVisibilityWinter = GuidanceLabel(reef + "Visibility/lblWinter", "");

        // The description scrolls vertically only.
        Object(bar + "Description/Scroll View").AddComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
        b.lblDescription = GuidanceLabel(bar + "Description/Scroll View/lblDescription", "");

        // The containers are 300 by 160 for hotspots, 400 by 160 for tours and 500 by 80 for
        // images. Each gets a BoxCollider from GuidanceContainer.
        b.goHotspotContainer = GuidanceContainer(bar + "HotspotTab/Scroll View/hotspotItemsContainer", 300, 160);
        b.goTourContainer = GuidanceContainer(bar + "TourTab/Scroll View/tourItemsContainer", 400, 160);
        Object(bar + "ImageContainer").AddComponent<UIWidget>().SetDimensions(500, 80);
        Object(bar + "ImageContainer/Scroll View").AddComponent<UIScrollView>();
        b.goImageContainer = GuidanceContainer(bar + "ImageContainer/Scroll View/imageItemContainer", 500, 80);

        b.goActive = Object(bar + "TourTab/TourShown");
        b.goInactive = Object(bar + "TourTab/TourHidden");
        // TourShown starts inactive and TourHidden stays active. The entry-dive icon also starts
        // hidden.
        b.goActive.SetActive(false);
        b.goIcoEntryDiveButton = Object(bar + "TourTab/icoEntryDive");
        b.goIcoEntryDiveButton.SetActive(false);

        // Item prefabs in the child layout the bar reads by index.
        GameObject hotspotItem = GuidanceTemplate("Guidance Prefabs/HotspotItem");
        hotspotItem.AddComponent<UIWidget>().SetDimensions(300, 30);
        // A click passes the template object itself as the argument of OnHotspotItemClick.
        GuidanceButton("Guidance Prefabs/HotspotItem", b, "OnHotspotItemClick", hotspotItem);
        GuidanceComponent<UISprite>("Guidance Prefabs/HotspotItem/bg");
        GuidanceItemTitle("Guidance Prefabs/HotspotItem/lblTitle");
        GuidanceComponent<UISprite>("Guidance Prefabs/HotspotItem/selected");
        b.goHotspotItemPrefab = hotspotItem;

        string tour = "Guidance Prefabs/TourItem/";
        GameObject tourItem = GuidanceTemplate("Guidance Prefabs/TourItem");
        tourItem.AddComponent<UIWidget>().SetDimensions(400, 40);
        GuidanceButton("Guidance Prefabs/TourItem", b, "OnTourItemClick", tourItem);
        // The numbered comments give each child's index in creation order. Challenge holds three
        // sprites, Entry three and Distance two labels, so inserting a child anywhere shifts the
        // later indexes.
        GuidanceComponent<UISprite>(tour + "bg");                                   // 0
        GuidanceItemTitle(tour + "lblTitle");                                       // 1
        foreach (string level in new[] { "challenge1", "challenge2", "challenge3" }) // 2
            GuidanceComponent<UISprite>(tour + "Challenge/" + level).gameObject.SetActive(false);
        foreach (string entry in new[] { "icoBeach", "icoDayBoat", "icoSafariBoat" }) // 3
        {
            // The colour key iconInactive2 is applied to each entry icon, which then starts
            // inactive.
            GuidanceComponent<UISprite>(tour + "Entry/" + entry).gameObject.AddComponent<SetObjectsColour>().colour = "iconInactive2";
            Object(tour + "Entry/" + entry).SetActive(false);
        }
        // The unit label starts as m and the distance label starts empty, both with the
        // iconInactive2 colour.
        GuidanceLabel(tour + "Distance/lblUnit", "m").gameObject.AddComponent<SetObjectsColour>().colour = "iconInactive2"; // 4
        GuidanceLabel(tour + "Distance/lblDistance", "").gameObject.AddComponent<SetObjectsColour>().colour = "iconInactive2";
        GuidanceComponent<UISprite>(tour + "selected");                             // 5
        GuidanceComponent<UISprite>(tour + "divider1");                             // 6
        GuidanceComponent<UISprite>(tour + "divider2");                             // 7
        GuidanceComponent<UISprite>(tour + "btnEntryDive");                         // 8
        // The entry-dive button is wired to OnTourItemEntryClick with no argument, then
        // deactivated.
        GuidanceButton(tour + "btnEntryDive", b, "OnTourItemEntryClick");
        Object(tour + "btnEntryDive").SetActive(false);
        b.goTourItemPrefab = tourItem;

        GameObject imageItem = GuidanceTemplate("Guidance Prefabs/ImageItem");
        // Image items are 100 by 70 textures that pass themselves to OnReefImageClick.
        imageItem.AddComponent<UITexture>().SetDimensions(100, 70);
        GuidanceButton("Guidance Prefabs/ImageItem", b, "OnReefImageClick", imageItem);
        b.goImageItemPrefab = imageItem;
        return b;
    }

    /// <summary>The media viewer: an always active root (its Awake reads the reef) whose child 0 is the window.</summary>
    static ReefMediaViewer BuildGuidanceMediaViewer()
    {
        string mv = GuidanceUI + "MediaViewer/";
        GameObject root = Object(GuidanceUI + "MediaViewer");
        // The root gets a UIPanel, and the window is 1024 by 768.
        root.AddComponent<UIPanel>();
        GameObject window = Object(mv + "Window");
        window.AddComponent<UIWidget>().SetDimensions(1024, 768);
        ReefMediaViewer v = root.AddComponent<ReefMediaViewer>();
        v.goSmallScreen = Object(mv + "Window/SmallScreen");
        v.goFullScreen = Object(mv + "Window/FullScreen");
        // The viewer opens in small-screen mode, with full screen hidden.
        v.goFullScreen.SetActive(false);
        // Only SetReefName drives this label, and no field of the viewer holds it.
        GuidanceLabel(mv + "Window/lblReefName", "").gameObject.AddComponent<SetReefName>();
        v.lblTitle = GuidanceLabel(mv + "Window/SmallScreen/lblTitle", "");
        v.lblDescription = GuidanceLabel(mv + "Window/SmallScreen/lblDescription", "");
        v.lblCopyright = GuidanceLabel(mv + "Window/SmallScreen/lblCopyright", "");
        v.txtImage = GuidanceComponent<UITexture>(mv + "Window/SmallScreen/txtImage");
        Object(mv + "Window/FullScreen").AddComponent<UIWidget>().SetDimensions(1024, 768);
        v.txtImageFull = GuidanceComponent<UITexture>(mv + "Window/FullScreen/txtImageFull");
        v.lblCopyrightFull = GuidanceLabel(mv + "Window/FullScreen/lblCopyrightFull", "");
        GuidanceButton(mv + "Window/SmallScreen/btnPrevious", v, "OnPreviousImageClick");
        GuidanceButton(mv + "Window/SmallScreen/btnNext", v, "OnNextImageClick");
        GuidanceButton(mv + "Window/SmallScreen/btnFullScreen", v, "OnFullScreenClick");
        GuidanceButton(mv + "Window/FullScreen/btnSmallScreen", v, "OnSmallScreenClick");
        GuidanceButton(mv + "Window/btnClose", v, "OnMediaViewerCloseClick");
        // The thumbnail grid is 600 by 80.
        v.goImageContainer = GuidanceContainer(mv + "Window/Thumbs/Scroll View/Grid", 600, 80);
        GameObject thumb = GuidanceTemplate("Guidance Prefabs/MediaThumb");
        thumb.AddComponent<UITexture>().SetDimensions(100, 70);
        GuidanceButton("Guidance Prefabs/MediaThumb", v, "OnReefImageClick", thumb);
        // The selection mark of the thumb template starts hidden.
        Object("Guidance Prefabs/MediaThumb/selected").AddComponent<UISprite>();
        Object("Guidance Prefabs/MediaThumb/selected").SetActive(false);
        v.goImageThumbPrefab = thumb;
        // Only the window is deactivated. The root keeps its ReefMediaViewer in whatever active
        // state it has.
        window.SetActive(false);
        return v;
    }

    /// <summary>Time of day, season, shading, hotspot and tour toggles.</summary>
    static void BuildGuidanceToggles(BottomBarGuidanceTool bottomBar)
    {
        GameObject sky = Object("Sky");
        // One TOD_Sky is shared by the time and season toggles.
        TOD_Sky todSky = sky.AddComponent<TOD_Sky>();

        TimeToggle time = GuidanceComponent<TimeToggle>(GuidanceUI + "Toggles/TimeToggle");
        time.sky = todSky;
        time.icon = GuidanceComponent<UISprite>(GuidanceUI + "Toggles/TimeToggle/icon");
        time.timeLabel = GuidanceLabel(GuidanceUI + "Toggles/TimeToggle/lblTime", "");
        GuidanceButton(GuidanceUI + "Toggles/TimeToggle", time, "OnToggleClicked");

        SeasonsToggle season = GuidanceComponent<SeasonsToggle>(GuidanceUI + "Toggles/SeasonsToggle");
        season.sky = todSky;
        season.icon = GuidanceComponent<UISprite>(GuidanceUI + "Toggles/SeasonsToggle/icon");
        season.seasonsText = GuidanceLabel(GuidanceUI + "Toggles/SeasonsToggle/lblSeason", "");
        GuidanceButton(GuidanceUI + "Toggles/SeasonsToggle", season, "OnSwitchSeasonClicked");

        string st = GuidanceUI + "Toggles/ShaderToggle/";
        ShaderToggle shader = GuidanceComponent<ShaderToggle>(GuidanceUI + "Toggles/ShaderToggle");
        // Both lists are replaced with new ones. The loop fills them in the order of modes.
        shader.goShaderContainer = new System.Collections.Generic.List<GameObject>();
        shader.goShaderTitleContainer = new System.Collections.Generic.List<GameObject>();
        // modes and titles are parallel arrays. For example, i = 2 creates LegendDepth and
        // TitleDepth labelled DEPTH. Only index 0, Texture, starts active.
        string[] modes = { "Texture", "Topography", "Depth", "MyDepth" };
        string[] titles = { "TEXTURE", "TOPOGRAPHY", "DEPTH", "MY MAX DEPTH" };
        for (int i = 0; i < modes.Length; i++)
        {
            GameObject legend = Object(st + "Legend" + modes[i]);
            GameObject title = Object(st + "Title" + modes[i]);
            GuidanceLabel(st + "Title" + modes[i] + "/lblTitle", titles[i]);
            shader.goShaderContainer.Add(legend);
            shader.goShaderTitleContainer.Add(title);
            legend.SetActive(i == 0);
            title.SetActive(i == 0);
        }
        // The MyDepth legend's ramp gets a material from the Reef/DepthRamp shader, and its five
        // labels lbl02 to lbl10 start empty.
        UITexture ramp = GuidanceComponent<UITexture>(st + "LegendMyDepth/txtRamp");
        ramp.material = new Material(Shader.Find("Reef/DepthRamp")) { name = "DepthRamp" };
        shader.goRampShader = ramp.gameObject;
        shader.lbl02Custom = GuidanceLabel(st + "LegendMyDepth/lbl02", "");
        shader.lbl04Custom = GuidanceLabel(st + "LegendMyDepth/lbl04", "");
        shader.lbl06Custom = GuidanceLabel(st + "LegendMyDepth/lbl06", "");
        shader.lbl08Custom = GuidanceLabel(st + "LegendMyDepth/lbl08", "");
        shader.lbl10Custom = GuidanceLabel(st + "LegendMyDepth/lbl10", "");
        GuidanceButton(GuidanceUI + "Toggles/ShaderToggle", shader, "SwitchContainerOnClick");

        HotspotsToggle hotspots = GuidanceComponent<HotspotsToggle>(GuidanceUI + "Toggles/HotspotsToggle");
        GuidanceButton(GuidanceUI + "Toggles/HotspotsToggle", hotspots, "ToggleHotspotsVisibility");

        TourToggle tours = GuidanceComponent<TourToggle>(GuidanceUI + "Toggles/TourToggle");
        tours.bottomBar = bottomBar;
        // goActive is the hide button and goInactive the show button. Hide starts inactive, so
        // show is visible at first.
        tours.goActive = GuidanceButton(GuidanceUI + "Toggles/TourToggle/btnHide", tours, "OnHideTourClick").gameObject;
        tours.goInactive = GuidanceButton(GuidanceUI + "Toggles/TourToggle/btnShow", tours, "OnShowTourClick").gameObject;
        tours.goActive.SetActive(false);
    }

    static void BuildGuidanceLoadingScreen()
    {
        string ls = GuidanceUI + "LoadingScreen";
        // The app-wide part builds the same path for levels 2 and 3. If it ran first, its
        // SetRandomFullscreenImage is found and nothing is added twice.
        if (Object(ls).GetComponent<SetRandomFullscreenImage>() != null) return;
        SetRandomFullscreenImage image = Object(ls).AddComponent<SetRandomFullscreenImage>();
        image.screenTexture = GuidanceComponent<UITexture>(ls + "/Container/Texture");
        GuidanceLabel(ls + "/Container/Texture/lblText", "");
        Object(ls + "/Container/Texture/quickTipsIcon").AddComponent<UISprite>();
        Object(ls + "/Container/Texture/textureDarken").AddComponent<UISprite>();
    }

    // ---- small helpers of this part ----

    static T GuidanceComponent<T>(string path) where T : Component
    {
        GameObject go = Object(path);
        // Get-or-add: repeated calls on one path return the same component rather than stacking a
        // second.
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    static UILabel GuidanceLabel(string path, string text)
    {
        UILabel label = GuidanceComponent<UILabel>(path);
        // Each call overwrites the text, and an empty string clears it.
        label.text = text;
        return label;
    }

    /// <summary>A button whose click calls target.method (with the given object as its argument, if any).</summary>
    static UIButton GuidanceButton(string path, MonoBehaviour target, string method, GameObject argument = null)
    {
        // The button is reused, but each call appends one more delegate. Wiring the same path
        // twice therefore runs both methods on a click.
        UIButton button = GuidanceComponent<UIButton>(path);
        EventDelegate call = new EventDelegate(target, method);
        // The argument goes into the delegate's first parameter.
        if (argument != null) call.parameters[0].obj = argument;
        button.onClick.Add(call);
        return button;
    }

    /// <summary>An item list container: a sized widget with a collider.</summary>
    static GameObject GuidanceContainer(string path, int width, int height)
    {
        GameObject go = Object(path);
        go.AddComponent<UIWidget>().SetDimensions(width, height);
        // The BoxCollider takes its default size.
        go.AddComponent<BoxCollider>();
        return go;
    }

    /// <summary>An item's title label with its colour components.</summary>
    static void GuidanceItemTitle(string path)
    {
        GameObject go = GuidanceLabel(path, "").gameObject;
        // The title gets the colour key bottomBarValueText plus a SwitchObjectsColour.
        go.AddComponent<SetObjectsColour>().colour = "bottomBarValueText";
        go.AddComponent<SwitchObjectsColour>();
    }

    /// <summary>A template object (inactive, instantiated by the code).</summary>
    static GameObject GuidanceTemplate(string path)
    {
        GameObject go = Object(path);
        // Templates stay inactive.
        go.SetActive(false);
        return go;
    }

    /// <summary>A 3D prefab the code instantiates: a mesh far below the reef, its renderer off.</summary>
    static GameObject GuidancePrefab3D(string path)
    {
        GameObject go = Object(path);
        // The prefab is parked 5000 units below the origin with its renderer disabled.
        go.transform.position = new Vector3(0, -5000, 0);
        go.AddComponent<MeshRenderer>().enabled = false;
        return go;
    }

    static Transform GuidanceMesh(string path)
    {
        GameObject go = Object(path);
        // Unlike GuidancePrefab3D, this leaves the renderer enabled and the position unchanged.
        go.AddComponent<MeshRenderer>();
        return go.transform;
    }
}
