/*
 * Exercises the guidance tool's tour and hotspot editor through simulated mouse and button input
 * after entering the reef as a guest. Tests place hotspots and tour points by projecting world
 * points to screen coordinates, save through the editor dialogs, then read the XML files back with
 * ReefConfig and check ids, file names, positions and capped values. Another test seeds a tour
 * file before start, edits it, and checks it is overwritten in place; the last round-trips
 * ReefConfig's save and load directly and shows that broken or non-XML files are skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class TourEditorTests
{
    const string Ed = "UI Root/UIGuidanceTool/TourEditor/";
    const string Bar = "UI Root/UIGuidanceTool/BottomBar/";

    /// <summary>A guest dives in on the showcase reef, as the map's dive button does.</summary>
    static void Enter(string data = null)
    {
        Host.Start(data);
        GameObject.Find("App Config").GetComponent<AppConfig>().LoadGuestUser();
        Go("StartGuidance");
    }

    static void Go(string finished)
    {
        // The controller's next state is chosen by the event name; 60 frames let the scene switch
        // settle before input.
        GameObject.Find("App Controller").GetComponent<AppController>().AppStateHasFinished(finished);
        EngineLoop.Frames(60);
    }

    static void Run(params string[] lines) { foreach (string line in lines) Actions.Run(line); }

    /// <summary>The mouse at the screen place of a world point: down and up ("down" false: only moved there).</summary>
    static void Mouse(Vector3 world, bool press = true)
    {
        // Screen coordinates are rounded to whole pixels because the mouse lines take integers.
        Vector3 s = Camera.main.WorldToScreenPoint(world);
        string at = "mouse " + Mathf.RoundToInt(s.x) + " " + Mathf.RoundToInt(s.y);
        Run(at + " move");
        if (press) Run(at + " down", at + " up");
    }

    static string UserFolder(string kind) { return Path.Combine(Application.persistentDataPath, "User", "Reefs", "EG", "EG_MPN001", kind); }

    static void OpenTour(string id) { Run("click " + Bar + "Tabs/btnTours", "click " + Bar + "TourTab/Scroll View/tourItemsContainer/" + id, "frames 60"); }

    [Fact]
    public void OwnTourAndHotspotAreSavedAndComeBackWithTheReef()
    {
        Enter();
        // A hotspot has one place: a second click moves it.
        Run("click " + Ed + "btnNewHotspot", "frames 2");
        Mouse(new Vector3(-20, -18, 0));
        Mouse(new Vector3(20, -18, 30));
        Run("type " + Ed + "DlgHotspotEdit/Title Anemone corner", "click " + Ed + "DlgHotspotEdit/btnSave");
        // Exactly one file must exist, so the second click moved the hotspot instead of adding
        // one.
        ReefConfig.Hotspot hotspot = ReefConfig.LoadHotspot(Assert.Single(Directory.GetFiles(UserFolder("Hotspots"))));
        // The expected point lies 2 m above the click at y −18, within a 2 m tolerance.
        Assert.True(Vector3.Distance(new Vector3(20, -16, 30), hotspot.position.GetPos()) < 2f);
        Assert.NotNull(GameObject.Find("MARKER_HOTSPOT_" + hotspot.id));

        Run("click " + Ed + "btnNewTour", "frames 2");
        Assert.Equal(Overview.Touredit_type.Touredit_NEW, Overview.GetTourState());
        Vector3[] points = { new Vector3(10, -18, 0), new Vector3(60, -18, 5), new Vector3(100, -18, 20) };
        Mouse(points[0]);
        Mouse(points[1]);
        // A press dragged before its release places no point.
        Mouse(new Vector3(80, -18, 0), false);
        // Press at (500, 300), drag to (520, 320) and release: this drag must add no track point.
        Run("mouse 500 300 down", "mouse 520 320 down", "mouse 520 320 up", "frames 60");
        Mouse(points[2]);
        // The dive time steps by 5 and stops at 995, the most its three digits show.
        for (int i = 0; i < 200; i++) Run("click " + Ed + "DlgTourEdit/Specs/Duration/btnIncrease");
        // One press on difficulty gives challenge 1, checked below.
        Run("type " + Ed + "DlgTourEdit/Title My reef walk", "click " + Ed + "DlgTourEdit/Specs/Difficulty/btnIncrease",
            "click " + Ed + "DlgTourEdit/btnSave");
        Assert.Equal(Overview.Touredit_type.Touredit_SELECT, Overview.GetTourState());

        // The file is named by the tour's id without "user_"; the track lies on the reef, 2 m above the clicks.
        string file = Assert.Single(Directory.GetFiles(UserFolder("Tours")));
        ReefConfig.Tour tour = ReefConfig.LoadTour(file);
        Assert.Matches("^user_[0-9a-f]{32}$", tour.id);
        // Substring(5) drops the five characters of "user_".
        Assert.Equal(tour.id.Substring(5) + ".xml", Path.GetFileName(file));
        Assert.Equal("My reef walk", tour.languages[0].title);
        Assert.Equal(1, tour.challenge);
        Assert.Equal(995, tour.divetime);
        Assert.Equal(3, tour.track.Count);
        // Each stored point is the click point raised by 2 on the y axis, within 2 m.
        for (int i = 0; i < 3; i++) Assert.True(Vector3.Distance(points[i] + 2 * Vector3.up, tour.track[i].GetPos()) < 2f);

        // Home to the map and back in: both are listed beside the reef's own, and the tour opens with its route.
        Go("Finished");
        Go("StartGuidance");
        Run("click " + Bar + "Tabs/btnHotspots");
        // The reef's two hotspots come first, the user's own last.
        Assert.Equal(new[] { "Anemone city", "Coral pinnacle", "Anemone corner" }, Actions.Show(Bar + "HotspotTab").ToArray());
        Assert.NotNull(GameObject.Find("MARKER_HOTSPOT_" + hotspot.id));
        OpenTour(tour.id);
        Assert.Equal("My reef walk", Actions.Show(Bar + "TourTab")[6]);
        // Markers must sit exactly on the stored track points, in order.
        Assert.Equal(tour.track.Select(p => p.GetPos()), GuidingTour.GetMarkers().Select(m => m.transform.position));
        Assert.NotNull(GameObject.Find("GuidingTour/LineAir").GetComponent<LineRenderer>());
        Host.Stop();
    }

    [Fact]
    public void EditingMovesAPointAndSavesTheTourInPlace()
    {
        string data = Host.NewDataFolder();
        string folder = Path.Combine(data, "user", "User", "Reefs", "EG", "EG_MPN001", "Tours");
        Directory.CreateDirectory(folder);
        // Placed where the editor's user tours are read from once Host starts on this folder.
        string file = Path.Combine(folder, "0123.xml");
        ReefConfig.SaveTour(file, new ReefConfig.Tour
        {
            id = "user_0123", challenge = 2, divetime = 40,
            languages = new List<ReefConfig.LanguageContent> { new ReefConfig.LanguageContent { code = "en", title = "Saved walk" } },
            track = new[] { new Vector3(0, -16, 0), new Vector3(40, -16, 0), new Vector3(80, -16, 10) }.Select(v => new ReefConfig.Point(v)).ToList(),
        });
        Enter(data);
        // Save only acts on a new tour.
        Run("click " + Ed + "DlgTourEdit/btnSave");
        // Still one file: saving with no new tour wrote nothing.
        Assert.Single(Directory.GetFiles(folder));
        OpenTour("user_0123");

        Run("click " + Ed + "btnEditTour");
        Assert.Equal(Overview.Touredit_type.Touredit_EDIT, Overview.GetTourState());
        // Pick the first point, choose "move" on the ring above it, hold and drag.
        Vector3 first = GuidingTour.GetMarkers()[0].transform.position;
        Mouse(first);
        Vector3 s = Camera.main.WorldToScreenPoint(first);
        // The ring's move control is taken to lie 110 pixels above the point's screen position;
        // dragging to 150 moves the point.
        string ring = "mouse " + (int)s.x + " " + (int)(s.y + 110);
        Run(ring + " move", ring + " down", "frames 10", "mouse " + (int)s.x + " " + (int)(s.y + 150) + " move", "frames 3");
        Vector3 moved = GuidingTour.GetMarkers()[0].transform.position;
        Assert.True(Vector3.Distance(first, moved) > 1f);
        // The move keeps the height to three decimals, so only x and z change.
        Assert.Equal(first.y, moved.y, 3);
        // Releasing the mouse and closing the editor is what saves; no save button is pressed.
        Run("mouse " + (int)s.x + " " + (int)(s.y + 150) + " up", "click " + Ed + "btnCloseEditTour");

        Assert.Equal(Overview.Touredit_type.Touredit_SELECT, Overview.GetTourState());
        ReefConfig.Tour saved = ReefConfig.LoadTour(Assert.Single(Directory.GetFiles(folder)));
        // The file keeps its name and holds the moved first point, while the second point and the
        // title are unchanged.
        Assert.Equal(moved, saved.track[0].GetPos());
        Assert.Equal(new Vector3(40, -16, 0), saved.track[1].GetPos());
        Assert.Equal("Saved walk", saved.languages[0].title);
        Host.Stop();
    }

    [Fact]
    public void ClickingAHotspotMarkerInSelectModeReachesTheListeners()
    {
        Enter();
        TransformMarker marker = TransformMarker.mInst;
        // Entering the reef must already have hooked the controller to marker clicks.
        Assert.Contains(marker._onToggleClickHotspot.GetInvocationList(), d => d.Target is GuidanceToolController);
        List<string> clicked = new List<string>();
        Overview.AddClickHotspotListener((go, id) => clicked.Add(go.name + " " + id));
        Vector3 hotspot = GameObject.Find("MARKER_HOTSPOT_2").transform.position;
        // Hover first and let two frames pass, so the press lands on a marker already under the
        // pointer.
        Mouse(hotspot, false);
        Run("frames 2");
        Mouse(hotspot);
        // One click gives one call, with the marker's object name and the hotspot id "002".
        Assert.Equal(new[] { "MARKER_HOTSPOT_2 002" }, clicked);
        Host.Stop();
    }

    [Fact]
    public void UserToursAndHotspotsRoundTripAndOnlyReadableXmlFilesLoad()
    {
        Host.Start(null);
        ReefConfig.Tour tour = new ReefConfig.Tour
        {
            id = "user_a1", reefAlias = "EG_MPN001", challenge = 3, entryDayBoat = true,
            track = new List<ReefConfig.Point> { new ReefConfig.Point(new Vector3(1.5f, -2, 3)) },
            objects = new List<ReefConfig.ReefObject> { new ReefConfig.ReefObject { type = "hotspot", id = "002", position = new ReefConfig.Point(new Vector3(4, 5, 6)), rotation = new ReefConfig.Rotation(Quaternion.identity) } },
        };
        string tours = ReefConfig.GetUserFolderForTour("EG_MPN001");
        // With no tours folder yet, loading gives an empty list rather than failing.
        Assert.Empty(ReefConfig.LoadUserToursForReef("EG_MPN001"));
        Directory.CreateDirectory(tours);
        ReefConfig.SaveTour(Path.Combine(tours, "a1.xml"), tour);
        File.WriteAllText(Path.Combine(tours, "broken.xml"), "<Tour><Track>");
        File.WriteAllText(Path.Combine(tours, "notes.txt"), "<Tour/>");
        // The truncated XML and the .txt file are both skipped; only a1.xml loads.
        ReefConfig.Tour back = Assert.Single(ReefConfig.LoadUserToursForReef("EG_MPN001"));
        // Tuples compare id, challenge, boat flag and the first track point in one assert.
        Assert.Equal(("user_a1", 3, true, new Vector3(1.5f, -2, 3)), (back.id, back.challenge, back.entryDayBoat, back.track[0].GetPos()));
        Assert.Equal(("002", new Vector3(4, 5, 6), Quaternion.identity), (back.objects[0].id, back.objects[0].position.GetPos(), back.objects[0].rotation.AsQuaternion()));

        string hotspots = ReefConfig.GetUserFolderForHotspot("EG_MPN001");
        Directory.CreateDirectory(hotspots);
        ReefConfig.SaveHotspot(Path.Combine(hotspots, "b2.xml"), new ReefConfig.Hotspot { id = "user_b2", name = "Wall", position = new ReefConfig.Point(new Vector3(7, -8, 9)) });
        // The hotspot folder is separate from the tours folder and holds only b2.xml.
        ReefConfig.Hotspot h = Assert.Single(ReefConfig.LoadUserHotspotsForReef("EG_MPN001"));
        Assert.Equal(("user_b2", "Wall", new Vector3(7, -8, 9)), (h.id, h.name, h.position.GetPos()));
        Host.Stop();
    }
}
