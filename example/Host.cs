// The host: does the engine's part for the app. It prepares the data folder, starts the licence
// server stand-in, registers the scene builders, loads scene 0 and plays the user's actions.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    public static string RepoRoot = typeof(Host).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>()
        .First(a => a.Key == "RepoRoot").Value;

    public static string DataDir;
    public static LicenseServerStandIn.LicenseServer Server;

    /// <summary>Starts the app on the data folder (a copy of stubs/Content when null) and runs its first frames.</summary>
    public static void Start(string dataDir)
    {
        DataDir = Path.GetFullPath(dataDir ?? NewDataFolder());
        foreach (string sub in new[] { "streaming", "server", "user" })
            Directory.CreateDirectory(Path.Combine(DataDir, sub));
        PackBundles(DataDir);

        EngineLoop.Reset();
        EngineLoop.Setup(Path.Combine(RepoRoot, "src", "Resources"), Path.Combine(DataDir, "streaming"),
                         Path.Combine(DataDir, "streaming"), Path.Combine(DataDir, "user"));
        Server = LicenseServerStandIn.LicenseServer.Start();
        Scenes.Register();
        Application.LoadLevel(0);
        EngineLoop.Frames(60);
    }

    public static void Stop()
    {
        EngineLoop.Quit();
        if (Server != null) Server.Dispose();
        Server = null;
    }

    /// <summary>Every folder named *.bundle becomes a zip file of the same name (the asset bundle).</summary>
    public static void PackBundles(string dir)
    {
        foreach (string bundleDir in Directory.GetDirectories(dir, "*.bundle", SearchOption.AllDirectories)
                     .OrderByDescending(d => d.Length))
        {
            string zip = bundleDir + ".zip";
            if (File.Exists(zip)) File.Delete(zip);
            ZipFile.CreateFromDirectory(bundleDir, zip);
            Directory.Delete(bundleDir, true);
            File.Move(zip, bundleDir);
        }
    }

    /// <summary>A fresh copy of the stand-in content (stubs/Content) in a new temporary folder.</summary>
    public static string NewDataFolder()
    {
        string dir = Path.Combine(Path.GetTempPath(), "reefapp-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        CopyDirectory(Path.Combine(RepoRoot, "stubs", "Content"), dir);
        return dir;
    }

    static void CopyDirectory(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from))
            File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        foreach (string dir in Directory.GetDirectories(from))
            CopyDirectory(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}
