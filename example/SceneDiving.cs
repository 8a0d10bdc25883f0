// Level 3, dive mode: the input object "Diving Tool", the diver's camera "DivingController", the dive
// HUD under the NGUI root (with the tour drop-down), the fish-name template, water, lights, sun rays,
// particles and minimap, and the scene's inspector references. The reef itself comes from the
// high-res bundle; the loading screen from the app-wide part.
using System;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildDiving()
    {
        // Reuses the Camera that the app-wide part added at this same path. If that part has not
        // added it yet, GetComponent returns null and the input controller gets no NGUI camera.
        Camera uiCamera = Object("UI Root/UI Camera").GetComponent<Camera>();
        InputController input = Add<InputController>(Object("Diving Tool"), c => c.NGUI_Camera = uiCamera);

        // The reef scene's controllers: the bundle loader, the dive-mode Overview and the tour marker.
        GameObject reef = Object("Reef Scene");
        reef.AddComponent<GuidanceToolController>();
        // An active object named App Controller must already exist. GameObject.Find returns null
        // otherwise, and the chained GetComponent then throws.
        Add<Diving>(reef, c => c.appController = GameObject.Find("App Controller").GetComponent<AppController>());
        GameObject tourMarker = Object("Reef Scene/TourMarker");
        Add<MeshRenderer>(tourMarker);
        Add<GuidingTour>(reef, c => c.TourMarker = tourMarker);
        GameObject marker = Object("TransformMarker");
        Add<InputDeviceState>(marker);
        // The index order matters: 0 is the chooser, 1 the XZ plane and 2 the Y plane, matching
        // the assignments to TransformMarker below.
        Transform[] icons = new Transform[3];
        string[] iconNames = { "IconChooser", "IconPlaneXZ", "IconPlaneY" };
        for (int i = 0; i < icons.Length; i++)
        {
            icons[i] = Object("TransformMarker/" + iconNames[i]).transform;
            Add<MeshRenderer>(icons[i].gameObject);
        }
        Add<TransformMarker>(marker, c =>
        {
            c.IconChooser = icons[0]; c.IconPlaneXZ = icons[1]; c.IconPlaneY = icons[2];
            c.SceneCollider = Object("TransformMarker/SceneCollider").transform;
        });

        // The diver's camera, with the lights, water and sky it switches at the surface.
        GameObject diver = Object("DivingController");
        // The tag lets Camera.main resolve to the diver's camera.
        diver.tag = "MainCamera";
        // The diver starts one unit above the water surface plane, which sits at y 0.
        diver.transform.position = new Vector3(0f, 1f, 0f);
        Add<Camera>(diver);
        CharacterController character = Add<CharacterController>(diver);
        WbImageProcessing image = Add<WbImageProcessing>(diver);
        CameraController camera = Add<CameraController>(diver, c => c.m_cController = character);
        // The two water planes are 0.05 apart. The surface at 0 carries WaterMobile, and the
        // underside at -0.05 has only a renderer. Both are handed to the diving controller.
        GameObject upperWater = DivePlane("Water/Surface", 0f);
        Add<WaterMobile>(upperWater);
        GameObject lowerWater = DivePlane("Water/Underside", -0.05f);
        GameObject sky = Object("Sky");
        Add<TOD_Sky>(sky);
        Add<WbDivingController>(diver, c =>
        {
            c.controller = character;
            c.imageProcessing = image;
            c.upperWaterPlane = upperWater;
            c.lowerWaterPlane = lowerWater;
            c.mSkyTOD = sky;
            // The fog colours are RGBA values from 0 to 1: a light blue for the high colour and a
            // dark blue for the low one.
            c.fogColorHigh = new Color(0.3f, 0.7f, 0.9f, 1f);
            c.fogColorLow = new Color(0.05f, 0.2f, 0.4f, 1f);
        });

        // One blank 2 by 2 texture is the caustics' null texture, and the two caustic frames are
        // further blank 2 by 2 textures.
        Texture2D blank = new Texture2D(2, 2);
        GameObject sun = Object("Sun");
        // The sun and the underwater light go on separate layers, named by Overview's constants.
        sun.layer = LayerMask.NameToLayer(Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER);
        Add<Light>(sun);
        GameObject underwaterLight = Object("Underwater Light");
        underwaterLight.layer = LayerMask.NameToLayer(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER);
        Add<Light>(underwaterLight);
        Add<WbCaustics>(underwaterLight, c => { c.nullTexture = blank; c.causticTextures = new Texture[] { new Texture2D(2, 2), new Texture2D(2, 2) }; });

        // The deep plane lies 30 units below the surface plane, on its own layer named by
        // Overview.
        GameObject deepPlane = DivePlane("Deep Water Plane", -30f);
        deepPlane.layer = LayerMask.NameToLayer(Overview.STR_LAYER_DEEP_WATER_PLANE_LAYER);
        Add<WbDeepWaterPlane>(deepPlane);
        GameObject ray = Object("Sun Rays/Ray");
        Add<MeshRenderer>(ray);
        WbSunrayRotater rotater = Add<WbSunrayRotater>(ray);
        Add<WbSunLookAtPlayer>(Object("Sun Rays"), c =>
        {
            c.divingController = diver.transform;
            c.rayObject = ray.transform;
            // The rays array holds the single rotater of the one Ray object.
            c.rays = new[] { rotater };
        });
        GameObject particles = Object("Particles");
        ParticleRenderer particleRenderer = Add<ParticleRenderer>(particles);
        // The particles follow the diver's transform, with an activation depth of -1, one unit
        // below the surface plane's height.
        Add<WbParticles>(particles, c => { c.target = diver.transform; c.activationDepth = -1f; c.particlEmitterRenderer = particleRenderer; });
        GameObject minimap = Object("Minimap");
        Add<NJGMap>(minimap);
        Add<MinimapController>(minimap);

        // The template every fish name is cloned from.
        GameObject fishName = Object("Fish Name Template/fishName");
        Add<TextMesh>(fishName);
        // The reference points at the child fishName, not at the template root that carries this
        // component.
        Add<WbFishNameTextMesh>(Object("Fish Name Template"), c => c.fishNameObject = fishName);

        // The HUD is built last because its components need the input controller and camera
        // controller created above.
        BuildDiveHud(input, camera);
    }

    static void BuildDiveHud(InputController input, CameraController camera)
    {
        // Because of the trailing slash, every child path is simply hud plus a name.
        const string hud = "UI Root/Dive HUD/";
        Add<DeactivateHUDOutsideDivingMode>(Object("UI Root/Dive HUD"));

        GameObject air = Object(hud + "AirPressure");
        Add<UISprite>(air);
        UILabel airLabel = DiveLabel(hud + "AirPressure/lblAirPressure");
        Add<HUDAirPressure>(air, c => c.AirPressureLabel = airLabel);
        UILabel depthLabel = DiveLabel(hud + "DepthGauge/lblDepth");
        Add<HUDDepthGauge>(Object(hud + "DepthGauge/Needle"), c => c.DepthLabel = depthLabel);
        Add<HUDRotatingCompass>(Object(hud + "Compass/Arrow"));

        UILabel timeLabel = DiveLabel(hud + "DivingTimer");
        // The timer sits on its own label's object. It is created before the speed-mode toggle,
        // which needs it.
        DivingTimer timer = Add<DivingTimer>(timeLabel.gameObject, c => c.timeLabel = timeLabel);
        GameObject speedMode = Object(hud + "btn_speedMode");
        SpeedModeToggle toggle = Add<SpeedModeToggle>(speedMode, c => { c.inputController = input; c.divingTimer = timer; });
        // EventDelegate finds the method by name, so renaming ToggleSpeedMode breaks this click
        // without a compile error.
        Add<UIButton>(speedMode).onClick.Add(new EventDelegate(toggle, "ToggleSpeedMode"));

        GameObject warning = Object(hud + "SpeedWarning");
        Add<UIWidget>(warning);
        UILabel warningLabel = DiveLabel(hud + "SpeedWarning/lblSpeed");
        // The warning's container is the warning object itself, so the component works on the
        // object it sits on.
        Add<SpeedWarning>(warning, c => { c.cameraController = camera; c.container = warning; c.label = warningLabel; });
        GameObject indicator = Object(hud + "SpeedIndicator");
        UISlider slider = Add<UISlider>(indicator);
        Add<SpeedIndicator_PC>(indicator, c => { c.inputController = input; c.slider = slider; });
        GameObject multi = Object(hud + "btn_speedMulti");
        UILabel multiLabel = DiveLabel(hud + "btn_speedMulti/lblMulti");
        UILabel speedLabel = DiveLabel(hud + "btn_speedMulti/lblSpeed");
        MultiSpeedButton multiButton = Add<MultiSpeedButton>(multi, c =>
        {
            // This button gets the same camera controller as the speed warning, with maxMulti set
            // to 4.
            c.multiLabel = multiLabel; c.speedLabel = speedLabel; c.camController = camera; c.maxMulti = 4;
        });
        Add<UIButton>(multi).onClick.Add(new EventDelegate(multiButton, "OnMultiClicked"));

        // Sprite names are ico_ plus the icon name, for example ico_arrowUp, and the active names
        // below add _active. The array order fixes the fields at 385, so index 4 is the mouse.
        string[] icons = { "arrowUp", "arrowDown", "arrowRight", "arrowLeft", "mouse" };
        UISprite[] sprites = new UISprite[icons.Length];
        for (int i = 0; i < icons.Length; i++)
        {
            sprites[i] = Add<UISprite>(Object(hud + "NavigationIcons/" + icons[i]));
            sprites[i].spriteName = "ico_" + icons[i];
        }
        Add<HighlightNavigationIcons>(Object(hud + "NavigationIcons"), c =>
        {
            c.arrowUp = sprites[0]; c.arrowDown = sprites[1]; c.arrowRight = sprites[2]; c.arrowLeft = sprites[3]; c.mouse = sprites[4];
            c.arrowUpActive = "ico_arrowUp_active"; c.arrowDownActive = "ico_arrowDown_active";
            c.arrowRightActive = "ico_arrowRight_active"; c.arrowLeftActive = "ico_arrowLeft_active";
            c.mouseActive = "ico_mouse_active";
            c.inputController = input;
        });

        // The tour drop-down, filled with the reef's tours when the high-res bundle loads.
        GameObject tourDropDown = Object(hud + "TourDropDown");
        UIPopupList popUp = Add<UIPopupList>(tourDropDown);
        UILabel tourLabel = DiveLabel(hud + "TourDropDown/lblTour");
        // PopUpListTours gets both the still empty list and its label, and the next line routes
        // the list's changes to its OnValueChanged.
        PopUpListTours tours = Add<PopUpListTours>(tourDropDown, c => { c.popUpList = popUp; c.tourLabel = tourLabel; });
        popUp.onChange.Add(new EventDelegate(tours, "OnValueChanged"));

        GameObject home = Object(hud + "btn_home");
        ButtonExit exit = Add<ButtonExit>(home);
        Add<UIButton>(home).onClick.Add(new EventDelegate(exit, "OnButtonHome"));
    }

    /// <summary>
    /// Unlike AwLabel, this sets no localization key and no text.
    /// </summary>
    static UILabel DiveLabel(string path) { return Add<UILabel>(Object(path)); }

    /// <summary>A flat plane with a renderer at the given height.</summary>
    static GameObject DivePlane(string path, float y)
    {
        // Example: DivePlane("Deep Water Plane", -30f) places a sheet 500 by 500 wide and 0.01
        // thick, centred 30 units below the origin.
        GameObject go = Object(path);
        go.transform.position = new Vector3(0f, y, 0f);
        go.transform.localScale = new Vector3(500f, 0.01f, 500f);
        Add<MeshFilter>(go);
        Add<MeshRenderer>(go);
        return go;
    }
}
