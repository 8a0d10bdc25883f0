/*
 * xUnit tests that play a dive end to end. Dive starts the app as a guest, finishes the guidance
 * tool step and then the diving step, and runs 60 frames after each. Tests then send keys and
 * mouse input through Actions and read the HUD, the diver transform and static fields of
 * WbDivingController, CameraController and FishFinder. Application.loadedLevel tells the scenes
 * apart: 1 is the region map, 2 the guidance tool and 3 the dive. Each test calls Host.Stop itself
 * at its end.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class DiveTests
{
    /// Starts the app as a guest, opens the showcase reef in the guidance tool and presses Dive, as the app does.
    static AppController Dive()
    {
        Host.Start(null);
        GameObject.Find("App Config").GetComponent<AppConfig>().LoadGuestUser();
        AppController app = GameObject.Find("App Controller").GetComponent<AppController>();
        // AppStateHasFinished takes the name of the finished step. The 60 frames give the scene
        // load time to complete before the level is checked.
        app.AppStateHasFinished("StartGuidance");
        EngineLoop.Frames(60);
        Assert.Equal(2, Application.loadedLevel);
        app.AppStateHasFinished("StartDiving");
        EngineLoop.Frames(60);
        return app;
    }

    [Fact]
    public void DiveSwimsWithTheKeysAndShowsDepthAirAndTimeOnTheHud()
    {
        Dive();
        Assert.Equal(3, Application.loadedLevel);
        Assert.Equal(ReefBundle.ReefBundleTypes.HighResReefBundle, GameObject.Find("App Config").GetComponent<ReefBundle>().thisBundleType);
        Transform diver = GameObject.Find("DivingController").transform;
        Vector3 start = diver.position;
        Actions.Run("key W");
        // The W key lights the up arrow icon. After 40 frames the diver has moved more than a
        // metre forward and below the surface at speed multiplier 2.
        Assert.Equal("ico_arrowUp_active", GameObject.Find("UI Root/Dive HUD/NavigationIcons/arrowUp").GetComponent<UISprite>().spriteName);
        Actions.Run("frames 40");
        Assert.Equal(2, CameraController.speedMulti);
        Assert.True(Vector3.Dot(diver.position - start, diver.forward) > 1f);   // at the tour start the diver looks down
        Assert.True(WbDivingController.divingDepth < -1f);
        // The gauge shows the depth rounded up to whole metres; a depth of -1.3 shows 2.
        Assert.Equal(Mathf.CeilToInt(-WbDivingController.divingDepth).ToString(), Actions.Show("UI Root/Dive HUD/DepthGauge")[0]);
        // The pressure is the tank level times 200, rounded down; a level of 0.995 shows 199.
        Assert.Equal(Mathf.FloorToInt(WbDivingController.getAirTankLevel() * 200).ToString(), Actions.Show("UI Root/Dive HUD/AirPressure")[0]);
        Assert.StartsWith("speed 1.", Actions.Show("UI Root/Dive HUD/SpeedWarning")[0]);  // above 0.7 m/s
        foreach (string line in new[] { "mouse 400 300 down", "mouse 400 300 up", "mouse 400 400 move" }) Actions.Run(line);
        Assert.True(diver.forward.z > 0.2f);   // a click on the view turns mouse look on; the mouse pitches the view up
        Assert.Equal("ico_mouse_active", GameObject.Find("UI Root/Dive HUD/NavigationIcons/mouse").GetComponent<UISprite>().spriteName);
        // The speed mode button toggles the dive timer. It is empty at first, reads 00:00:00 once
        // switched on, and is empty again after a second press.
        Assert.Equal("", Actions.Show("UI Root/Dive HUD/DivingTimer")[0]);
        Actions.Run("click UI Root/Dive HUD/btn_speedMode");
        Assert.Equal("00:00:00", Actions.Show("UI Root/Dive HUD/DivingTimer")[0]);
        Actions.Run("click UI Root/Dive HUD/btn_speedMode");
        Assert.Equal("", Actions.Show("UI Root/Dive HUD/DivingTimer")[0]);
        Host.Stop();
    }

    [Fact]
    public void ReefLifeAndSceneryLiveAroundTheDiver()
    {
        Dive();
        List<string> names = new List<string>();
        foreach (WbFishName fish in FishFinder.mFishList)
            if (fish && fish.gameObject.GetComponentInChildren<TextMesh>().GetComponent<MeshRenderer>().enabled) names.Add(fish.getName());
        Assert.Equal(new[] { "Anthias", "Fusilier", "Grouper" }, names.ToArray());
        Assert.Equal(6, GameObject.Find("EG_MPN001/fish/swarm_anthias").GetComponentsInChildren<WbFish>().Length);
        GameObject cluster = GameObject.Find("Xcluster_0 (0.0, 0.0, 0.0)");  // the reef zone around the diver
        Assert.NotNull(GameObject.Find("Xcluster_0 (0.0, 0.0, 0.0)/X_CORAL_0"));
        Assert.Equal(3, cluster.GetComponents<FishTour>().Length);             // a fish tour for each coral (FishesEveryCoral 1)
        Assert.NotNull(NJGMap.instance.userMapTexture);
        Assert.True(GameObject.Find("Sun Rays/Ray").GetComponent<MeshRenderer>().enabled);
        Assert.False(GameObject.Find("Deep Water Plane").GetComponent<MeshRenderer>().enabled);
        Light caustics = GameObject.Find("Underwater Light").GetComponent<Light>();
        // Near the start the caustics cookie is the null texture. After moving to y -10 and two
        // frames, a real caustics texture replaces it.
        Assert.Equal(GameObject.Find("Underwater Light").GetComponent<WbCaustics>().nullTexture, caustics.cookie);
        GameObject.Find("DivingController").transform.position = new Vector3(0, -10, 0);
        Actions.Run("frames 2");
        Assert.NotEqual(GameObject.Find("Underwater Light").GetComponent<WbCaustics>().nullTexture, caustics.cookie);
        GameObject.Find("DivingController").transform.position = new Vector3(100, -28, 0);  // away from the fish, near the plane
        Actions.Run("frames 2");
        Assert.True(GameObject.Find("Deep Water Plane").GetComponent<MeshRenderer>().enabled);
        // Far from the fish, no name label stays shown.
        Assert.DoesNotContain(FishFinder.mFishList, f => f && f.gameObject.GetComponentInChildren<TextMesh>().GetComponent<MeshRenderer>().enabled);
        Host.Stop();
    }

    [Fact]
    public void EscapeGoesBackToTheGuidanceToolAndHomeToTheRegionMapWithTheReefSelected()
    {
        AppController app = Dive();
        // Escape in the dive loads the guidance tool scene again and sets the GuidanceTool state.
        Actions.Run("key Escape");
        Actions.Run("frames 60");
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(AppController.AppState.GuidanceTool, app.appState);
        app.AppStateHasFinished("StartDiving");
        Actions.Run("frames 60");
        // The home button goes straight to the region map. It records the reef just left in both
        // returnedFromReef and reefId, so the map can select it again.
        Actions.Run("click UI Root/Dive HUD/btn_home");
        Actions.Run("frames 30");
        AppConfig config = GameObject.Find("App Config").GetComponent<AppConfig>();
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(AppController.AppState.RegionMap, app.appState);
        Assert.Equal("EG_MPN001", config.returnedFromReef);
        Assert.Equal("EG_MPN001", config.reefId);
        Host.Stop();
    }

    [Fact]
    public void AirUseFollowsTimeAndDepthAndKeepsWholeSeconds()
    {
        Dive();
        Transform diver = GameObject.Find("DivingController").transform;
        float[] perMinute = new float[2];
        for (int i = 0; i < 2; i++)
        {
            // The surface run uses y 0.5 and the depth run y -20. The position is set again after
            // the sleep, so the measured frame runs at the same depth.
            diver.position = new Vector3(0, i == 0 ? 0.5f : -20f, 0);
            Actions.Run("frames 2");
            float air = WbDivingController.airTankLevel, time = WbDivingController.divingTime;
            Thread.Sleep(1100);
            diver.position = new Vector3(0, i == 0 ? 0.5f : -20f, 0);
            EngineLoop.Frame();
            float ms = WbDivingController.divingTime - time;
            // divingTime is in milliseconds and must have advanced by at least the 1100 ms slept,
            // so the rate is measured over real elapsed time.
            Assert.True(ms >= 1100f, "the dive clock kept " + ms + " ms of 1.1 s");
            // Converts the air drop to a rate per minute; a drop of about 0.367 over 1100 ms gives
            // 20.
            perMinute[i] = (air - WbDivingController.airTankLevel) / ms * 60000f;
        }
        Assert.InRange(perMinute[0], 19.5f, 20.5f);     // the guest's AMV of 20 litres a minute at the surface
        Assert.InRange(perMinute[1], 59f, 61f);         // three times that at 20 m (3 bar)
        Host.Stop();
    }

    [Fact]
    public void CrossingTheSurfaceSwitchesFogLightsAndSky()
    {
        Dive();
        Transform diver = GameObject.Find("DivingController").transform;
        Camera camera = diver.GetComponent<Camera>();
        GameObject sky = GameObject.Find("Sky");
        Light sun = GameObject.Find("Sun").GetComponent<Light>(), below = GameObject.Find("Underwater Light").GetComponent<Light>();
        // Five metres below the surface, fog is on, the sky is hidden, only the underwater light
        // shines and the view reaches 20 m. Five metres above, each of these is reversed and the
        // far clip plane returns to 5000.
        diver.position = new Vector3(0, -5, 0);
        Actions.Run("frames 2");
        Assert.True(RenderSettings.fog);
        Assert.False(sky.activeSelf);
        Assert.True(below.enabled && !sun.enabled);
        Assert.Equal(20f, camera.farClipPlane);     // spring visibility of the reef, 15 to 25 m
        diver.position = new Vector3(0, 5, 0);
        Actions.Run("frames 2");
        Assert.False(RenderSettings.fog);
        Assert.True(sky.activeSelf);
        Assert.True(sun.enabled && !below.enabled);
        Assert.Equal(5000f, camera.farClipPlane);
        Host.Stop();
    }

    [Fact]
    public void SpeedStepsFollowTheKeysWithinTheirLimits()
    {
        Dive();
        InputController input = GameObject.Find("Diving Tool").GetComponent<InputController>();
        UISlider slider = GameObject.Find("UI Root/Dive HUD/SpeedIndicator").GetComponent<UISlider>();
        // The first six presses are UpArrow, then eight are S, then two more UpArrow. Levels rise
        // one at a time to a cap of 5. Below 0 they step by two down to a floor of -4.
        int[] levels = { 1, 2, 3, 4, 5, 5, 4, 3, 2, 1, 0, -2, -4, -4, -2, 0 };
        // The multiplier is 2 raised to the absolute level: level 3 gives 8, level -4 gives 16,
        // and level 0 gives 1.
        int[] multis = { 2, 4, 8, 16, 32, 32, 16, 8, 4, 2, 1, 4, 16, 16, 4, 1 };
        for (int i = 0; i < levels.Length; i++)
        {
            Actions.Run(i < 6 || i > 13 ? "key UpArrow" : "key S");
            Assert.Equal(levels[i], input.SpeedLevel);
            Assert.Equal(multis[i], CameraController.speedMulti);
        }
        Actions.Run("key W");
        Assert.Equal(1f / 7f * 3f, slider.value, 3);  // level 1 of -2..5
        Host.Stop();
    }
}
