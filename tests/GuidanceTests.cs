/*
 * Each test starts the app through Host, optionally on a data folder it has edited first, and
 * dives into the showcase reef as a guest. It then plays input through Actions.Run lines (mouse,
 * wheel, click, frames) and reads on-screen text back with Actions.Show or from scene objects.
 * Each test ends with Host.Stop. A test that needs a second scenario stops the first host, makes a
 * fresh folder with Host.NewDataFolder, edits files in it and then calls Enter again with that
 * folder.
 */
using System.Linq;
using System.IO;
using UnityEngine;
using Xunit;

public class GuidanceTests
{
    /// <summary>
    /// Paths are built by concatenation, so Bar + "ReefTab" gives "UI
    /// Root/UIGuidanceTool/BottomBar/ReefTab".
    /// </summary>
    const string UI = "UI Root/UIGuidanceTool/";
    const string Bar = UI + "BottomBar/";

    /// <summary>A guest dives in on the showcase reef, as the map's dive button does.</summary>
    static void Enter(string data = null)
    {
        // A null data argument starts on the default data; tests that change reef or user files
        // pass a folder from Host.NewDataFolder instead.
        Host.Start(data);
        // The guest user is loaded before the state change in DiveIn.
        GameObject.Find("App Config").GetComponent<AppConfig>().LoadGuestUser();
        DiveIn();
    }

    static void DiveIn()
    {
        // Finishing the "StartGuidance" state loads the reef scene; the tests read the scene only
        // after these 40 frames have run.
        GameObject.Find("App Controller").GetComponent<AppController>().AppStateHasFinished("StartGuidance");
        EngineLoop.Frames(40);
    }

    /// <summary>
    /// Lines run in the given order, so a move, down, down, up sequence forms one drag and "frames
    /// n" advances the loop between steps.
    /// </summary>
    static void Run(params string[] lines) { foreach (string line in lines) Actions.Run(line); }

    /// <summary>
    /// The camera target that mouse, wheel and list clicks move; tests compare it with world points
    /// and with Camera.main.
    /// </summary>
    static Vector3 Desired() { return GameObject.Find("DesiredCameraLocation").transform.position; }

    [Fact]
    public void OpeningTheReefFillsTheBottomBarWithItsFacts()
    {
        Enter();
        // Level 2 is the reef view; after "Finished", AHeldReefAndPictureBundleAreNotLoadedAgain
        // expects level 1.
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal(new[] { "CORAL GARDEN ", "NORTHERN REEFS" }, Actions.Show(UI + "ReefName").ToArray());
        var facts = Actions.Show(Bar + "ReefTab");
        // Only the first seven entries are checked in order; the "15-25 " entry may appear
        // anywhere after them.
        Assert.Equal(new[] { " 27° 18.000' N", " 33° 51.000' E", "E ", "S ", "W/NW ", "21-23 ", "24-27 " }, facts.GetRange(0, 7));
        Assert.Contains("15-25 ", facts);
        Assert.Equal("A sheltered garden of hard corals at the foot of a sandy slope.", Actions.Show(Bar + "Description")[0]);
        // The reef's bounds come from its prefab (mediumres: 300 x 120 m).
        Assert.Equal("300 m", GameObject.Find("length").GetComponent<TextMesh>().text);
        Assert.Equal("120 m", GameObject.Find("width").GetComponent<TextMesh>().text);
        Host.Stop();
        // A reef bundle without reef.xml ends in a bundle error, which takes the app back to the region map.
        string data = Host.NewDataFolder();
        // The bundle folder stays in place and only its reef.xml is removed.
        File.Delete(Path.Combine(data, "streaming", "Data", "Reefs", "EG", "EG_MPN001_MedRes.bundle", "reef.xml"));
        Enter(data);
        Assert.Equal(AppController.AppState.RegionMap, GameObject.Find("App Controller").GetComponent<AppController>().appState);
        Host.Stop();
    }

    [Fact]
    public void CurrentsGoToTheSlotOfTheirTimeOfDay()
    {
        Enter();
        // Slots 1 to 3 are checked; slot 0 is not asserted.
        GameObject[] slots = Overview.mInst.mCurrents;
        Assert.Equal(new[] { "cm050_morning", "cn100_noon", "ca050_afternoon" }, new[] { slots[1].name, slots[2].name, slots[3].name });
        Assert.Equal(LayerMask.NameToLayer("Afternoon Layer"), slots[3].layer);
        Host.Stop();
    }

    [Fact]
    public void MouseAndWheelMoveTheCameraAndTheNorthArrowResetsIt()
    {
        Enter();
        Vector3 start = Desired();
        // A drag from (640,400) to (700,440), 60 px right, must move the target by more than 10 m.
        Run("mouse 640 400 move", "mouse 640 400 down", "mouse 700 440 down", "mouse 700 440 up", "frames 10");
        Vector3 turned = Desired();
        Assert.True(Vector3.Distance(start, turned) > 10f);
        // Renderer.bounds centers on mr001's world position, so this is the reef's origin.
        Vector3 center = GameObject.Find("mr001").renderer.bounds.center;
        Run("wheel 1", "frames 10");
        // One wheel step brings the target more than 10 m closer to the reef, and after 10 frames
        // the camera sits within 1 m of it.
        Assert.True(Vector3.Distance(Desired(), center) < Vector3.Distance(turned, center) - 10f);
        Assert.True(Vector3.Distance(Desired(), Camera.main.transform.position) < 1f);
        // A click at (1160,400) must put the target back within 0.01 m of where it started.
        Run("mouse 1160 400 move", "mouse 1160 400 down", "mouse 1160 400 up", "frames 5");
        Assert.True(Vector3.Distance(start, Desired()) < 0.01f);
        // Zooming on and on stops short of the reef.
        for (int i = 0; i < 30; i++) Run("wheel 1");
        Run("frames 30");
        // Bounds here are the unit cube under mr001's transform, sized per axis by the summed
        // absolute row entries of its matrix: with no rotation and scale (300, s, 120) that is 300
        // by 120, so the camera must stay outside that box.
        Assert.False(GameObject.Find("mr001").renderer.bounds.Contains(Camera.main.transform.position));
        Assert.True(Vector3.Distance(Desired(), center) < 80f);
        Host.Stop();
    }

    [Fact]
    public void OpeningATourDrawsItsRouteWithLengthAndDayTime()
    {
        Enter();
        Run("click " + Bar + "Tabs/btnTours");
        // Each tour shows its title, the unit and its length in metres.
        Assert.Equal(new[] { "Morning garden tour", "m", "122", "Afternoon slope dive", "m", "241" }, Actions.Show(Bar + "TourTab").ToArray());
        // Two frames pass before the description and route objects are read.
        Run("click " + Bar + "TourTab/Scroll View/tourItemsContainer/t002", "frames 2");
        Assert.Equal("Down the slope to the table corals.", Actions.Show(Bar + "Description")[0]);
        Assert.Equal("AFTERNOON ", Actions.Show(UI + "Toggles/TimeToggle")[0]);
        Assert.NotNull(GameObject.Find("LineAir").GetComponent<LineRenderer>());
        Assert.NotNull(GameObject.Find("TourCone_END"));
        // The camera target goes to the tour's first point (0,-6,-40), 40 m off and 4 m up.
        Assert.InRange(Vector3.Distance(Desired(), new Vector3(0, -6, -40)), 36f, 44f);
        // Show then hide; after one frame the end cone is gone from the scene.
        Run("click " + UI + "Toggles/TourToggle/btnShow", "click " + UI + "Toggles/TourToggle/btnHide", "frames 1");
        Assert.Null(GameObject.Find("TourCone_END"));
        Host.Stop();
    }

    [Fact]
    public void HoveringATourMarkerShowsItsTooltipForThreeSeconds()
    {
        Enter();
        // Sixty frames pass before the first marker is projected, so it is read where the camera
        // ends up.
        Run("click " + Bar + "Tabs/btnTours", "click " + Bar + "TourTab/Scroll View/tourItemsContainer/t002", "frames 60");
        // WorldToScreenPoint gives pixels; they are cut to int because the mouse line takes whole
        // numbers.
        Vector3 p = Camera.main.WorldToScreenPoint(GuidingTour.GetMarkers()[0].transform.position);
        Run("mouse " + (int)p.x + " " + (int)p.y + " move", "frames 1");
        Assert.Equal(new[] { "AFTERNOON SLOPE DIVE", "50" }, Actions.Show(UI + "TourTooltip").ToArray());
        // Challenge 3 lights the third of the three icons.
        TourTooltipCtrl tooltip = GameObject.Find(UI + "TourTooltip").GetComponent<TourTooltipCtrl>();
        Assert.Equal(new[] { false, false, true }, tooltip.IconsChallenge.ConvertAll(i => i.gameObject.activeSelf).ToArray());
        // A new entry type shows its own icon alone.
        tooltip.SetEntry("3/boat");
        tooltip.SetEntry("1/walk");
        Assert.Equal(new[] { true, false, false }, new[] { tooltip.IcoLand, tooltip.IcoSafariBoat, tooltip.IcoZodiak }.Select(i => i.gameObject.activeSelf).ToArray());
        // Moving the pointer to (100,100) and running 100 frames must leave no tooltip object to
        // find.
        Run("mouse 100 100 move", "frames 100");
        Assert.Null(GameObject.Find(UI + "TourTooltip"));
        Host.Stop();
    }

    [Fact]
    public void TourAirRunsOutOnALongRouteWithASmallTank()
    {
        Enter();
        // The route and times are read from the reef's config before the tour is opened.
        ReefConfig.Tour tour = GameObject.Find("App Config").GetComponent<ReefBundle>().FindReefTour("t002", true);
        int length, minutes;
        // With the default air values t002 gives 241 m and 12 minutes.
        Overview.GetTourValues(tour, out length, out minutes);
        Assert.Equal(241, length);
        Assert.Equal(12, minutes);
        Run("click " + Bar + "Tabs/btnTours", "click " + Bar + "TourTab/Scroll View/tourItemsContainer/t002", "frames 1");
        // With the default air values the remaining-route line has no LineRenderer.
        Assert.Null(GameObject.Find("LineRest").GetComponent<LineRenderer>());
        // After these air values and one frame a LineRenderer appears, and the length stays 241 m
        // while the minutes drop below 12.
        GuidingTour.SetAirValues(30f, 2f);
        Run("frames 1");
        LineRenderer rest = GameObject.Find("LineRest").GetComponent<LineRenderer>();
        Assert.NotNull(rest);
        Overview.GetTourValues(tour, out length, out minutes);
        Assert.Equal(241, length);
        Assert.True(minutes < 12);
        Host.Stop();
    }

    [Fact]
    public void HotspotsOpenFromTheListAndFromTheReef()
    {
        Enter();
        Run("click " + Bar + "Tabs/btnHotspots");
        Assert.Equal(new[] { "Anemone city", "Coral pinnacle" }, Actions.Show(Bar + "HotspotTab").ToArray());
        Run("click " + Bar + "HotspotTab/Scroll View/hotspotItemsContainer/h002", "frames 2");
        Assert.Equal("A lone pinnacle rising from the sand.", Actions.Show(Bar + "Description")[0]);
        // h002 lies at (40,-16,-30), and the target must land 36 to 44 m from it, as for tours.
        Assert.InRange(Vector3.Distance(Desired(), new Vector3(40, -16, -30)), 36f, 44f);
        Run("frames 20");
        // A click on the first hotspot's marker in the 3D view opens its item and its first picture.
        Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("MARKER_HOTSPOT_1").transform.position);
        Run("mouse " + (int)p.x + " " + (int)p.y + " move", "mouse " + (int)p.x + " " + (int)p.y + " down",
            "mouse " + (int)p.x + " " + (int)p.y + " up", "frames 20");
        Assert.Equal("A field of anemones with their clownfish.", Actions.Show(Bar + "Description")[0]);
        Assert.Equal("Clownfish", Actions.Show(UI + "MediaViewer/Window/SmallScreen")[0]);
        // Switching hotspots off removes the markers from the scene.
        Run("click " + UI + "Toggles/HotspotsToggle");
        Assert.Null(GameObject.Find("MARKER_HOTSPOT_1"));
        Host.Stop();
        // A hotspot or depth placeholder with a child still makes one marker, and the next hotspot keeps its number.
        string data = Host.NewDataFolder();
        string prefab = Path.Combine(data, "streaming", "Data", "Reefs", "EG", "EG_MPN001_MedRes.bundle", "EG_MPN001.prefab.xml");
        // Two self-closing placeholders at those positions are rewritten to hold a child named
        // "label".
        File.WriteAllText(prefab, File.ReadAllText(prefab).Replace("pos=\"-80,-16,10\"/>", "pos=\"-80,-16,10\"><GameObject name=\"label\"/></GameObject>")
            .Replace("pos=\"100,-17,20\"/>", "pos=\"100,-17,20\"><GameObject name=\"label\"/></GameObject>"));
        Enter(data);
        Assert.Null(GameObject.Find("MARKER_DEPTH_2"));
        // Sorted by name, the hotspot markers must be exactly 1 and 2 with no gap.
        Assert.Equal(new[] { "MARKER_HOTSPOT_1", "MARKER_HOTSPOT_2" },
            Object.FindObjectsOfType<MarkerObject>().Where(m => m.mType == "hotspot").Select(m => m.name).OrderBy(n => n).ToArray());
        Host.Stop();
    }

    [Fact]
    public void UserHotspotsAreAddedOnceAndOpenFromTheReef()
    {
        // The user hotspot file must exist before Enter, so the reef picks it up when it loads.
        string data = Host.NewDataFolder();
        string dir = Path.Combine(data, "user", "User", "Reefs", "EG", "EG_MPN001", "Hotspots");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "u1.xml"), "<Hotspot><Reference>user_u1</Reference><Type>user</Type>" +
            "<Position><X>45</X><Y>-16</Y><Z>-25</Z></Position><Languages><Language><Code>en</Code><IsDefault>true</IsDefault>" +
            "<Title>My spot</Title><Description>Where we saw the turtle.</Description></Language></Languages><Pictures /></Hotspot>");
        Enter(data);
        // Assert.Single requires exactly one marker of that name, and its mID is the file's
        // Reference.
        Assert.Equal("user_u1", Assert.Single(System.Array.FindAll(Object.FindObjectsOfType<MarkerObject>(), m => m.name == "MARKER_HOTSPOT_user_u1")).mID);
        // h002 at (40,-16,-30) is 5 m from the user spot on x and z, so after 30 frames the user
        // marker is in view near the target.
        Run("click " + Bar + "Tabs/btnHotspots", "click " + Bar + "HotspotTab/Scroll View/hotspotItemsContainer/h002", "frames 30");
        Vector3 p = Camera.main.WorldToScreenPoint(GameObject.Find("MARKER_HOTSPOT_user_u1").transform.position);
        string at = "mouse " + (int)p.x + " " + (int)p.y;
        Run(at + " move", at + " down", at + " up", "frames 20");
        Assert.Equal("Where we saw the turtle.", Actions.Show(Bar + "Description")[0]);
        Host.Stop();
    }

    [Fact]
    public void TheMediaViewerWalksThroughTheReefsPictures()
    {
        Enter();
        Run("click " + Bar + "ImageContainer/Scroll View/imageItemContainer/garden01", "frames 10");
        string small = UI + "MediaViewer/Window/SmallScreen";
        Assert.Equal(new[] { "Garden slope", "Hard corals on the sandy slope.", "Copyright © Reef Team" }, Actions.Show(small).ToArray());
        Run("click " + small + "/btnNext");
        Assert.Equal("Table corals", Actions.Show(small)[0]);
        // From "Table corals" two steps back pass "Garden slope" and reach "Start at the beach",
        // so that picture comes before garden01.
        Run("click " + small + "/btnPrevious", "click " + small + "/btnPrevious");
        Assert.Equal("Start at the beach", Actions.Show(small)[0]);
        // Reef, hotspot and tour pictures, each once.
        Assert.Equal(5, GameObject.Find(UI + "MediaViewer/Window/Thumbs/Scroll View/Grid").transform.childCount);
        Run("click " + small + "/btnFullScreen");
        Assert.Equal(new[] { "Copyright © Reef Team" }, Actions.Show(UI + "MediaViewer/Window/FullScreen").ToArray());
        Host.Stop();
    }

    [Fact]
    public void AHeldReefAndPictureBundleAreNotLoadedAgain()
    {
        Enter();
        ReefBundle bundle = GameObject.Find("App Config").GetComponent<ReefBundle>();
        Run("click " + Bar + "ImageContainer/Scroll View/imageItemContainer/garden01", "frames 10");
        // References are taken before leaving the reef so that Assert.Same can compare them after
        // diving in again.
        Object prefab = bundle.GetMainAssetFromReefBundle();
        TextAsset picture = bundle.LoadTextFromReefBundle(ReefBundle.ReefBundleTypes.ImageBundle, "garden01");
        GameObject.Find("App Controller").GetComponent<AppController>().AppStateHasFinished("Finished");
        EngineLoop.Frames(40);
        Assert.Equal(1, Application.loadedLevel);
        DiveIn();
        Run("click " + Bar + "ImageContainer/Scroll View/imageItemContainer/garden01", "frames 10");
        Assert.Same(prefab, bundle.GetMainAssetFromReefBundle());
        Assert.Same(picture, bundle.LoadTextFromReefBundle(ReefBundle.ReefBundleTypes.ImageBundle, "garden01"));
        Assert.Equal("Garden slope", Actions.Show(UI + "MediaViewer/Window/SmallScreen")[0]);
        // Destroying the component unloads the picture bundle with the reef bundle.
        Object.Destroy(bundle);
        EngineLoop.Frames(1);
        Assert.True(picture == null && prefab == null);
        Host.Stop();
    }

    [Fact]
    public void ShadingTimeAndSeasonButtonsSwitchTheirModes()
    {
        Enter();
        Renderer reef = GameObject.Find("mr001").renderer;
        // Each click moves the material from ReefOverview to ReefGreyscale to ReefDepth.
        Assert.Equal("ReefOverview", reef.sharedMaterial.name);
        Run("click " + UI + "Toggles/ShaderToggle");
        Assert.Equal("TOPOGRAPHY", Actions.Show(UI + "Toggles/ShaderToggle")[0]);
        Assert.Equal("ReefGreyscale", reef.sharedMaterial.name);
        Run("click " + UI + "Toggles/ShaderToggle");
        Assert.Equal("ReefDepth", reef.sharedMaterial.name);
        // Depth colours for the profile's maximum depth, in five steps.
        Run("click " + UI + "Toggles/ShaderToggle");
        int max = GameObject.Find("ProfileInfoScreen").GetComponent<ProfileInfoScreen>().GetCurrentMaxDepth();
        var legend = Actions.Show(UI + "Toggles/ShaderToggle");
        // For a max depth of 30 the legend reads "-6 m" first, since (int)(-30 / 5f) is -6, then
        // "-30 m" at index 4 and "MY MAX DEPTH" at index 5.
        Assert.Equal(new[] { (int)(-max / 5f) + " m", -max + " m", "MY MAX DEPTH" }, new[] { legend[0], legend[4], legend[5] });
        Run("click " + UI + "Toggles/TimeToggle", "click " + UI + "Toggles/SeasonsToggle");
        Assert.Equal(new[] { "AFTERNOON ", "SUMMER " }, Actions.Show(UI + "Toggles").GetRange(0, 2).ToArray());
        int mask = Camera.main.cullingMask;
        // Layer n is bit 1 << n of the culling mask: the afternoon layer must be on and the noon
        // layer off.
        Assert.True((mask & (1 << LayerMask.NameToLayer("Afternoon Layer"))) != 0);
        Assert.True((mask & (1 << LayerMask.NameToLayer("Noon Layer"))) == 0);
        // The season toggle sets the sky cycle's month to 7.
        Assert.Equal(7, GameObject.Find("Sky").GetComponent<TOD_Sky>().Cycle.Month);
        Host.Stop();
    }
}
