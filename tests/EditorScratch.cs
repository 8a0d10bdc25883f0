using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class EditorScratch
{
    readonly ITestOutputHelper output;
    public EditorScratch(ITestOutputHelper o) { output = o; }

    static void Dump(Transform t, int d, System.IO.TextWriter w)
    {
        w.WriteLine(new string(' ', d * 2) + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.gameObject.GetComponents<Component>().Select(c => c.GetType().Name)) + "] " + t.position);
        foreach (Transform c in t) Dump(c, d + 1, w);
    }

    [Fact]
    public void Explore()
    {
        var log = new System.IO.StreamWriter("/tmp/ed/log.txt"); log.AutoFlush = true; Console.SetOut(log);
        Debug.isDebugBuild = Environment.GetEnvironmentVariable("EDDBG") == "1";
        Host.Start(null);
        GameObject.Find("App Config").GetComponent<AppConfig>().LoadGuestUser();
        GameObject.Find("App Controller").GetComponent<AppController>().AppStateHasFinished("StartGuidance");
        EngineLoop.Frames(40);
        foreach (var w in new[] { new Vector3(-100, -18, 0), new Vector3(0, -18, 0), new Vector3(100, -18, 20), GameObject.Find("MARKER_HOTSPOT_1").transform.position, GameObject.Find("MARKER_SHIP_ZD_1").transform.position })
            Console.WriteLine("screen of " + w + ": " + Camera.main.WorldToScreenPoint(w) + " cam " + Camera.main.transform.position + " wb " + (WbDivingController.mCamera == Camera.main));
        foreach (string line in System.IO.File.ReadAllLines("/tmp/ed/script.txt")) { Console.WriteLine("> " + line); if (line == "!markers") { foreach (var m in GuidingTour.GetMarkers()) Console.WriteLine("  tour marker " + m.transform.position + " screen " + Camera.main.WorldToScreenPoint(m.transform.position)); Console.WriteLine("  state " + Overview.GetTourState() + " tours " + string.Join(",", GameObject.Find("App Config").GetComponent<ReefBundle>().GetReefTours().Select(t => t.id))); continue; } if (line.StartsWith("!open ")) { int i = int.Parse(line.Substring(6)); Actions.Run("click UI Root/UIGuidanceTool/BottomBar/TourTab/Scroll View/tourItemsContainer/" + GameObject.Find("App Config").GetComponent<ReefBundle>().GetReefTours()[i].id); continue; } try { Actions.Run(line); } catch (Exception e) { Console.WriteLine("action failed: " + e); } }
        foreach (var mo in UnityEngine.Object.FindObjectsOfType<MarkerObject>()) Console.WriteLine("marker object " + mo.name + " " + mo.mType + " " + mo.mID + " " + mo.transform.position + " parent " + mo.transform.parent.name);
        Console.WriteLine("markers " + GuidingTour.GetMarkers().Count + " state " + Overview.GetTourState() + " marker " + GuidingTour.mInst.TourMarker.transform.position+ " user " + Application.persistentDataPath);
        foreach (var f in System.IO.Directory.GetFiles(Application.persistentDataPath, "*.xml", System.IO.SearchOption.AllDirectories)) { Console.WriteLine(f); if (f.Contains("Reefs")) Console.WriteLine(System.IO.File.ReadAllText(f)); }
        using (var w = new System.IO.StreamWriter("/tmp/ed/tree.txt"))
            foreach (GameObject go in ((System.Collections.Generic.List<GameObject>)typeof(EngineLoop).GetField("objects", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).ToArray().Where(g => g.transform.parent == null)) Dump(go.transform, 0, w);
        Host.Stop();
        Debug.isDebugBuild = false;
    }
}
