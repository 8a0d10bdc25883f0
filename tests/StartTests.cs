/*
 * Checks app start: with the default data the controller reaches the region map in level 1 with
 * the EG bundle's three reefs loaded. When the bundle folder is deleted, or replaced by a plain
 * file, the start must end in BundleError, with no next state and level 0 still loaded.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsTheRegionBundleAndTheRegionMap()
    {
        Host.Start(null);
        AppController controller = GameObject.Find("App Controller").GetComponent<AppController>();
        RegionBundle regionBundle = GameObject.Find("App Config").GetComponent<RegionBundle>();
        Assert.Equal(AppController.AppState.RegionMap, controller.appState);
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal("EG", regionBundle.region.id);
        Assert.Equal(3, regionBundle.GetRegionReefCount());
        Assert.Equal("Turtle Bay", regionBundle.FindRegionReef("EG_SOU001").languages[0].title);
        Host.Stop();
    }

    [Fact]
    public void MissingOrBrokenRegionBundleEndsInBundleErrorAndStaysIdle()
    {
        // Each case uses a fresh data folder, because the deletion changes it.
        string data = Host.NewDataFolder();
        Directory.Delete(Path.Combine(data, "streaming", "Data", "Regions", "EG.bundle"), true);
        Host.Start(data);
        AppController controller = GameObject.Find("App Controller").GetComponent<AppController>();
        Assert.Equal("BundleError", controller.appStateFinishEvent);
        Assert.Equal(AppController.AppState.None, controller.appStateNext);
        Assert.Equal(0, Application.loadedLevel);
        Host.Stop();
        data = Host.NewDataFolder();
        // The same path first deleted as a directory, then written back as a text file, so the
        // loader finds something that is not an asset bundle.
        string bundle = Path.Combine(data, "streaming", "Data", "Regions", "EG.bundle");
        Directory.Delete(bundle, true);
        File.WriteAllText(bundle, "not an asset bundle");
        Host.Start(data);
        Assert.Equal("BundleError", GameObject.Find("App Controller").GetComponent<AppController>().appStateFinishEvent);
        Host.Stop();
    }
}
