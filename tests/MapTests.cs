/*
 * xUnit tests of the region map. Each starts the host, enters as a guest through the login screen
 * and the guest popup, then clicks, drags, scrolls and types through Actions. Results are read
 * back from the bottom bar card, the camera position and the marker states. Card joins the trimmed
 * texts that Actions.Show reports for the bottom bar with "|", so one string covers name, region,
 * description, the numbers and the action button. Some tests prepare a new data folder first,
 * laying out downloaded bundles, a version file or edited server data before the host starts.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Browse the region map, search, dive in (level 1), through the host's scenes and actions.</summary>
public class MapTests
{
    const string Bar = "UI Root/BottomBar";
    const string Search = "UI Root/Search/AutoCompleteSearchInput";

    /// <summary>
    /// Both are looked up anew on each use, so objects from a restarted host are found.
    /// </summary>
    static AppConfig Config { get { return GameObject.Find("App Config").GetComponent<AppConfig>(); } }
    static RegionMap Map { get { return GameObject.Find("Region Map").GetComponent<RegionMap>(); } }
    /// <summary>
    /// First throws when no marker has the id, so a wrong id fails the test at once.
    /// </summary>
    static MapMarker Marker(string id) { return Map.GetComponentsInChildren<MapMarker>().First(m => m.markerId == id); }
    static string Card() { return string.Join("|", Actions.Show(Bar).Select(t => t.Trim())); }

    static void Run(params string[] lines) { foreach (string line in lines) Actions.Run(line); }

    /// <summary>Starts the app (on a copy of the stand-in content when data is null) and enters as a guest.</summary>
    static void StartAsGuest(string data = null)
    {
        Host.Start(data);
        // Clicks the guest button and then OK on the guest access popup; five frames let the map
        // settle after login.
        Run("click UI Root/UIRegionMap/LoginScreen/Container/btn_guest", "click UI Root/UIRegionMap/PopUps/PopUpGuestAccess/ButtonOK", "frames 5");
    }

    /// <summary>A user's click (press and release) where a world point shows on screen.</summary>
    static void ClickAt(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        // The invariant culture keeps a dot as the decimal separator in the action line, whatever
        // the machine's locale.
        string xy = p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
        // Forty frames give the camera glide or the selection time to finish before the caller
        // checks the result.
        Run("mouse " + xy + " down", "mouse " + xy + " up", "frames 40");
    }

    [Fact]
    public void ClickingAMarkerShowsItsReefAndNextPreviousWalkTheReefs()
    {
        StartAsGuest();
        Assert.Equal("CORAL GARDEN|Northern Reefs|A sheltered garden of hard corals.|1|0|0|DIVE IN", Card());   // the start reef
        Vector3 blueWall = Marker("EG_MPN002").OrigPos;
        ClickAt(blueWall);                              // far out: the camera glides to the marker and zooms in
        // The camera is centred on the marker's x to two decimal places, yet the card still shows
        // the start reef.
        Assert.Equal(blueWall.x, Camera.main.transform.position.x, 2);
        Assert.StartsWith("CORAL GARDEN", Card());
        ClickAt(blueWall);                              // close up: the click selects it
        Assert.Equal("BLUE WALL|Northern Reefs|A wall dropping into deep blue water.|1|0|0|ACTIVATE", Card());
        // The bar shows the reef's preview and thumbnail. The challenge shows level 3, not level
        // 1. The big fish icon is active and the wreck icon is not.
        Assert.Equal("EG_MPN002_preview", GameObject.Find(Bar + "/texture_reef").GetComponent<UITexture>().mainTexture.name);
        Assert.NotNull(GameObject.Find(Bar + "/images/image1").GetComponent<UITexture>().mainTexture);   // its thumbnail
        Assert.True(GameObject.Find(Bar + "/challenge/level3") != null && GameObject.Find(Bar + "/challenge/level1") == null);
        Assert.True(GameObject.Find(Bar + "/features/icoBigFish").GetComponent<BoxCollider>().enabled);   // big fish, no wrecks
        Assert.False(GameObject.Find(Bar + "/features/icoWreck").GetComponent<BoxCollider>().enabled);
        Run("click " + Bar + "/btn_next", "frames 5");   // reefs run from the top of the map down
        Assert.StartsWith("CORAL GARDEN", Card());
        // Two more steps wrap past the last reef to the first. The three reefs cycle Blue Wall,
        // Coral Garden, Turtle Bay, and previous from Blue Wall wraps to Turtle Bay.
        Run("click " + Bar + "/btn_next", "frames 5", "click " + Bar + "/btn_next", "frames 5");
        Assert.StartsWith("BLUE WALL", Card());
        Run("click " + Bar + "/btn_previous", "frames 5");
        Assert.StartsWith("TURTLE BAY|Southern Reefs", Card());
        Host.Stop();
    }

    [Fact]
    public void TypingPartOfANameListsItAndPickingItSelectsTheReef()
    {
        StartAsGuest();
        Run("type " + Search + " tur");
        // Show lists the typed text first, then each result row.
        Assert.Equal(new[] { "tur", "Turtle Bay" }, Actions.Show("UI Root/Search"));
        Run("click " + Search + "/SearchResultPrefab(Clone)", "frames 30");
        // Picking the result fills the input with the full name, shows that reef's card and
        // centres the camera on its marker.
        Assert.Equal("Turtle Bay", GameObject.Find(Search).GetComponent<UIInput>().value);
        Assert.StartsWith("TURTLE BAY|Southern Reefs|A bay of seagrass where turtles feed.", Card());
        Assert.Equal(Marker("EG_SOU001").OrigPos.x, Camera.main.transform.position.x, 2);
        Host.Stop();
    }

    [Fact]
    public void DiveInOnTheShowcaseReefLoadsTheGuidanceToolAndALockedReefOffersActivation()
    {
        StartAsGuest();
        Run("click " + Bar + "/btn_previous", "frames 5");
        Assert.StartsWith("BLUE WALL", Card());
        // A locked reef has no dive button, only activate.
        Assert.Null(GameObject.Find(Bar + "/btn_dive"));
        Run("click " + Bar + "/btn_activate", "frames 2");   // a guest is asked to register
        Assert.Equal(BottomBar.dialogActivateReefGuest, Actions.Show("UI Root/PopUpHint2Buttons")[0]);
        Run("click UI Root/PopUpHint2Buttons/btn_cancel", "click " + Bar + "/btn_next", "frames 5");
        Assert.StartsWith("CORAL GARDEN", Card());
        // Coral Garden is ready, so Dive in loads the guidance tool scene with its id as the
        // current reef.
        Run("click " + Bar + "/btn_dive", "frames 60");
        Assert.Equal(AppController.AppState.GuidanceTool, GameObject.Find("App Controller").GetComponent<AppController>().appState);
        Assert.Equal(2, Application.loadedLevel);
        Assert.Equal("EG_MPN001", Config.reefId);
        Host.Stop();
    }

    [Fact]
    public void DraggingTheMapPansTheCameraAndTheWheelZoomsWithinItsLimits()
    {
        StartAsGuest();
        Vector3 start = Camera.main.transform.position;
        // A 200 pixel drag to the right moves the camera left by more than half a unit and keeps
        // its z.
        Run("mouse 300 300 down", "mouse 400 300 move", "mouse 500 300 move", "mouse 500 300 up", "frames 30");
        Assert.True(Camera.main.transform.position.x < start.x - 0.5f);   // the map follows the mouse to the right
        Assert.Equal(start.z, Camera.main.transform.position.z, 3);
        // The scroll axis is held at 1 for 200 frames, long enough to reach the limit, then
        // released. The camera settles at z -0.6 and goes no nearer.
        Input.SetAxis("Mouse ScrollWheel", 1f);
        Run("frames 200");
        Input.SetAxis("Mouse ScrollWheel", 0f);
        Run("frames 60");
        Assert.Equal(-0.6f, Camera.main.transform.position.z, 2);        // zoomed in to the nearest allowed
        Host.Stop();
    }

    [Fact]
    public void ClickingTheSelectedMarkersIconActsByItsState()
    {
        StartAsGuest();
        Run("click " + Bar + "/btn_previous", "frames 40");
        // The bigPoint icon acts by the marker's state. On the locked reef it opens the
        // registration question, and on the ready reef it dives in straight away.
        ClickAt(Marker("EG_MPN002").bigPoint.transform.position);   // locked: a guest is asked to register
        Assert.Equal(BottomBar.dialogActivateReefGuest, Actions.Show("UI Root/PopUpHint2Buttons")[0]);
        Run("click UI Root/PopUpHint2Buttons/btn_cancel", "click " + Bar + "/btn_next", "frames 40");
        ClickAt(Marker("EG_MPN001").bigPoint.transform.position);   // ready: dive in
        Assert.Equal(2, Application.loadedLevel);
        Host.Stop();
    }

    [Fact]
    public void MarkersStandByTheirGpsPositionBetweenTheMapCorners()
    {
        StartAsGuest();
        Transform markers = Map.transform.Find("Map(Clone)/markers");
        // The two corner markers bound the map. The expected corners lie at latitudes 24.5 to 28.5
        // and longitudes 32.5 to 36.5.
        Vector3 bl = markers.Find("marker_links_unten").position, tr = markers.Find("marker_rechts_oben").position;
        RegionBundle bundle = Config.GetComponent<RegionBundle>();
        foreach (MapMarker m in Map.GetComponentsInChildren<MapMarker>())
        {
            // Reefs are checked at their OrigPos against their own coordinates. Every other marker
            // is checked at its current position against the region's first location.
            double lat = m.type == "Reef" ? bundle.FindRegionReef(m.markerId).lat : bundle.GetRegionLocations()[0].lat;
            double lon = m.type == "Reef" ? bundle.FindRegionReef(m.markerId).lon : bundle.GetRegionLocations()[0].lon;
            Vector3 pos = m.type == "Reef" ? m.OrigPos : m.transform.position;
            // Longitude maps linearly; for example, 34.5 lies halfway, at bl.x plus half the
            // width.
            Assert.Equal(bl.x + (lon - 32.5) / 4.0 * (tr.x - bl.x), pos.x, 3);   // linear in longitude
            Vector2 merc = RegionMap.GpsToMercator(lat, lon), mbl = RegionMap.GpsToMercator(24.5, 32.5), mtr = RegionMap.GpsToMercator(28.5, 36.5);
            // Latitude goes through the Mercator projection before being scaled between the
            // corners, so equal degree steps are not equal on the map.
            Assert.Equal(bl.y + (merc.y - mbl.y) / (mtr.y - mbl.y) * (tr.y - bl.y), pos.y, 3);   // Mercator in latitude
        }
        Assert.True(Marker("EG_MPN002").OrigPos.x > Marker("EG_MPN001").OrigPos.x && Marker("EG_MPN002").OrigPos.y > Marker("EG_MPN001").OrigPos.y);
        Assert.True(Marker("EG_SOU001").OrigPos.y < Marker("EG_MPN001").OrigPos.y);
        Host.Stop();
    }

    [Fact]
    public void MarkerStateFollowsTheLicenceBeforeTheInstalledBundles()
    {
        string data = Host.NewDataFolder();
        string download = Path.Combine(data, "user", "Download", "Reefs", "EG");
        Directory.CreateDirectory(download);
        // Empty files named for the three bundle types are enough for the reef to count as
        // installed.
        foreach (string type in new[] { "_MedRes", "_HighRes", "_Pics" }) File.WriteAllText(Path.Combine(download, "EG_MPN002" + type + ".bundle"), "");
        Host.Start(data);
        Run("frames 5");
        // Before any login every marker state is INVALID.
        Assert.Equal(MapMarker.State.INVALID, Marker("EG_MPN002").MarkerState);   // no user yet: no state
        // Only the guest button is clicked here, and the states are set afterwards.
        Run("click UI Root/UIRegionMap/LoginScreen/Container/btn_guest", "frames 5");
        Assert.Equal(MapMarker.State.DOWNLOADED, Marker("EG_MPN001").MarkerState);   // showcase, shipped
        Assert.Equal(MapMarker.State.BUYABLE, Marker("EG_MPN002").MarkerState);      // installed, but no licence
        Assert.Equal(MapMarker.State.BUYABLE, Marker("EG_SOU001").MarkerState);
        Host.Stop();

        data = Host.NewDataFolder();
        Directory.Delete(Path.Combine(data, "streaming", "Data", "Reefs"), true);
        StartAsGuest(data);
        Assert.Equal(MapMarker.State.ToDOWNLOAD, Marker("EG_MPN001").MarkerState);   // showcase, not installed
        Assert.StartsWith("CORAL GARDEN", Card());
        Assert.EndsWith("DOWNLOAD", Card());
        Host.Stop();
    }

    [Fact]
    public void SearchMatchesPrefixesUnderThreeLettersAndPartsFromThreeOn()
    {
        StartAsGuest();
        Run("type " + Search + " ur");
        // With two letters only name prefixes match, so "ur" finds nothing. From three letters any
        // part of the name matches, so "urt" finds Turtle Bay.
        Assert.Equal(new[] { "ur" }, Actions.Show("UI Root/Search"));
        Run("type " + Search + " urt");
        Assert.Equal(new[] { "urt", "Turtle Bay" }, Actions.Show("UI Root/Search"));
        Run("type " + Search + " Ha");   // a location: it is focused, no reef is selected
        Assert.Equal(new[] { "Ha", "Harbour Town" }, Actions.Show("UI Root/Search"));
        Run("click " + Search + "/SearchResultPrefab(Clone)", "frames 30");
        // A location result centres the camera on the location marker to one decimal and leaves
        // the selected reef's card as it was.
        Assert.Equal(Marker("EG_LOC_HRG").transform.position.x, Camera.main.transform.position.x, 1);
        Assert.StartsWith("CORAL GARDEN", Card());
        Host.Stop();
    }

    [Fact]
    public void DiveInIsRefusedWhileAPaymentRunsAndAnOutdatedReefOffersTheUpdate()
    {
        StartAsGuest();
        // While a payment runs, Dive in shows the payment message and stays on the map scene.
        Config.paymentInProgress = true;
        Run("click " + Bar + "/btn_dive", "frames 10");
        Assert.Contains(ReefLocalization.GetDialog("dialogPaymentInProgress"), Actions.Show("UI Root/UIRegionMap/PopUps/PopUpHint1Button"));
        Assert.Equal(1, Application.loadedLevel);
        Host.Stop();

        // The showcase reef downloaded at version 1 while the bundle server has version 2.
        string data = Host.NewDataFolder();
        Directory.Delete(Path.Combine(data, "streaming", "Data", "Reefs"), true);
        string download = Path.Combine(data, "user", "Download", "Reefs", "EG");
        Directory.CreateDirectory(download);
        foreach (string type in new[] { "_MedRes", "_HighRes", "_Pics" }) File.WriteAllText(Path.Combine(download, "EG_MPN001" + type + ".bundle"), "");
        File.WriteAllText(Path.Combine(download, "EG_MPN001.version"), "<Reef><Reference>EG_MPN001</Reference><Version>1</Version><MinimumBuildVersionNeeded>1.0.70</MinimumBuildVersionNeeded></Reef>");
        string versions = Path.Combine(data, "server", "standalone", "versionsTripartite.xml");
        // Replace changes the server file only where this exact text appears, raising the showcase
        // reef to version 2 against the local version 1. Dive in then asks to update instead of
        // loading the reef.
        File.WriteAllText(versions, File.ReadAllText(versions).Replace("<Reference>EG_MPN001</Reference><Version>1</Version>", "<Reference>EG_MPN001</Reference><Version>2</Version>"));
        StartAsGuest(data);
        Run("frames 10", "click " + Bar + "/btn_dive", "frames 10");
        Assert.Contains(ReefLocalization.GetDialog("dialogUpdateReef"), Actions.Show("UI Root/UIRegionMap/PopUps/PopUpQuestion"));
        Assert.Equal(1, Application.loadedLevel);
        Host.Stop();
    }
}
