/*
 * Tests that drive the app's licence manager end to end. Each test builds a data folder with Data
 * or Host.NewDataFolder, starts the app on it with Host.Start, and logs in through LogInAsUser. It
 * then clicks through the UI by GameObject paths with Run, and checks labels, active objects,
 * files on disk and map marker states before Host.Stop. Data must be called before Host.Start,
 * because the folder is passed to it. LogInAsUser and Config need a running app whose scene holds
 * the "App Config" object and a LoginScreen.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Licence manager, activation, downloads, reef versions (level 1).</summary>
public class LicenceTests
{
    /// <summary>
    /// Every licence manager path is built from this prefix, so its trailing slash is what makes
    /// plain concatenation yield child paths.
    /// </summary>
    const string LM = "UI Root/LicenseManager/";
    const string Reefs = LM + "Right/Reefs/";
    /// <summary>
    /// The login answer handed to the app: its License list names only EG_MPN002, and its Credits
    /// value is 3.
    /// </summary>
    const string UserXml = "<User><Reference>4711</Reference><Email>diver@example.org</Email><NickName>Nemo</NickName>"
        + "<Credits>3</Credits><License><Reefs><Reef>EG_MPN002</Reef></Reefs></License><ProfileImage>ico_avatar</ProfileImage>"
        + "<AMV>18</AMV><Tank>12</Tank><UUID /></User>";

    /// <summary>
    /// Lines run one after another through Actions.Run, in the command forms the tests use, such as
    /// "click &lt;path&gt;" and "frames N".
    /// </summary>
    static void Run(params string[] lines) { foreach (string line in lines) Actions.Run(line); }
    static AppConfig Config { get { return GameObject.Find("App Config").GetComponent<AppConfig>(); } }
    /// <summary>
    /// Unity's GameObject.Find returns only active objects, so this is true only for an object that
    /// exists and is active in the hierarchy.
    /// </summary>
    static bool Active(string path) { return GameObject.Find(path) != null; }
    /// <summary>
    /// An inactive or missing path makes GameObject.Find return null, so this throws instead of
    /// returning an empty text.
    /// </summary>
    static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// The file path where a downloaded EG reef file is expected; Downloaded("x") is used only to
    /// get that directory.
    /// </summary>
    static string Downloaded(string file) { return Path.Combine(Host.DataDir, "user", "Download", "Reefs", "EG", file); }

    /// <summary>
    /// A data folder whose showcase reef is not shipped (so it downloads like the others), with the given
    /// reefs already downloaded at version 1.
    /// </summary>
    static string Data(params string[] installed)
    {
        string data = Host.NewDataFolder();
        string shipped = Path.Combine(data, "streaming", "Data", "Reefs");
        // Deleting the shipped Reefs folder, contents included, means no reef can be loaded from
        // the streaming data.
        if (Directory.Exists(shipped)) Directory.Delete(shipped, true);
        string dir = Path.Combine(data, "user", "Download", "Reefs", "EG");
        Directory.CreateDirectory(dir);
        foreach (string reef in installed)
        {
            // Each installed reef gets three empty bundle files; only their presence is written,
            // not any content.
            foreach (string type in new[] { "_MedRes", "_HighRes", "_Pics" }) File.WriteAllText(Path.Combine(dir, reef + type + ".bundle"), "");
            // The version file records version 1 and a minimum build of 1.0.70 for the reef.
            File.WriteAllText(Path.Combine(dir, reef + ".version"),
                "<Reef><Reference>" + reef + "</Reference><Version>1</Version><MinimumBuildVersionNeeded>1.0.70</MinimumBuildVersionNeeded></Reef>");
        }
        return data;
    }

    /// <summary>
    /// Behind the login: the test's own answer of the account server (a User XML for the login, the refusal
    /// otherwise) is handed to the app's auto-login code; then the app talks to the licence stand-in again.
    /// </summary>
    static void LogInAsUser()
    {
        // While the using block lives, requests whose path, query or body contain "method=login"
        // get UserXml, and every other request gets an error with code 100.
        using (new TestServer(Config, request => request.Contains("method=login") ? UserXml
            : "<Errors><Error><Code>100</Code><Message>refused</Message></Error></Errors>"))
        {
            LoginScreen login = UnityEngine.Object.FindObjectOfType<LoginScreen>();
            // The login is started directly with the login screen's auto-login callbacks instead
            // of through clicks on the login form.
            Config.HttpLoginRequest("diver@example.org", "00", login.OnAutoLoginSuccess, login.OnAutoLoginError);
            // Up to 100 frames are run, stopping early once the role becomes USER; the 10 extra
            // frames still run while the server answers.
            for (int i = 0; i < 100 && Config.userRole != AppConfig.LoginStatus.USER; i++) EngineLoop.Frame();
            EngineLoop.Frames(10);
        }
        // The check comes after the using block, so licenseApiURL is already restored when it
        // runs; a login that never finished fails here.
        Assert.Equal(AppConfig.LoginStatus.USER, Config.userRole);
    }

    static void OpenSubregion(string subregion)
    {
        // The region is clicked only when its subregion list is not already active, so a second
        // call for the same region doesn't click the region again.
        if (!Active(LM + "Regions/EG/Subregions")) Run("click " + LM + "Regions/EG");
        Run("click " + LM + "Regions/EG/Subregions/" + subregion);
    }

    [Fact]
    public void LicenceManagerShowsTheTreeWithCountsAndFilters()
    {
        Host.Start(Data("EG_MPN002"));
        LogInAsUser();
        Run("click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        // The title label holds '|'-separated parts, and only the trimmed second part is compared.
        Assert.Equal("GULF OF OMAN", Text(LM + "Regions/OM/Title").Split('|')[1].Trim());
        Assert.Equal("3", Text(LM + "Regions/EG/Count"));
        Run("click " + LM + "Regions/EG");
        // Actions.Show gives a subregion row as its name followed by three count texts.
        Assert.Equal(new[] { "Northern Reefs", "0", "1", "1" }, Actions.Show(LM + "Regions/EG/Subregions/EG_MPN").ToArray());
        Assert.Equal(new[] { "Southern Reefs", "1", "0", "0" }, Actions.Show(LM + "Regions/EG/Subregions/EG_SOU").ToArray());
        OpenSubregion("EG_MPN");
        Assert.True(Active(Reefs + "EG_MPN001/Actions/Download") && Active(Reefs + "EG_MPN002/Actions/Delete"));
        Run("click " + LM + "Filters/Dive");
        Assert.False(Active(Reefs + "EG_MPN001"));
        Assert.True(Active(Reefs + "EG_MPN002"));
        Run("click " + LM + "Filters/Download");
        Assert.True(Active(Reefs + "EG_MPN001") && Active(Reefs + "EG_MPN002"));
        Run("click " + LM + "Regions/EG/Subregions/EG_SOU", "click " + LM + "Regions/OM", "click " + LM + "Regions/OM/Subregions/OM_DAY");
        Assert.True(Active(Reefs + "OM_DAY001/State/Locked"));   // switching regions keeps no subregion index of the old one
        Run("click " + LM + "Regions/EG", "click " + LM + "Regions/EG/Subregions/EG_MPN");
        Assert.True(Active(Reefs + "EG_MPN002") && !Active(Reefs + "OM_DAY001"));
        Run("click " + LM + "btn_close");
        Assert.False(Active(LM));
        Host.Stop();
    }

    /// <summary>
    /// Checks the activation refusals and their messages for a logged-in user, then the hint and
    /// offline prompts for a guest.
    /// </summary>
    [Fact]
    public void ActivationIsRefusedForAUserAndAGuestGetsTheRegisterHint()
    {
        Host.Start(Data());
        LogInAsUser();
        // Passing true includes inactive children, so the LicenseManager is found before its panel
        // is opened.
        LicenseManager lm = GameObject.Find("UI Root").GetComponentsInChildren<LicenseManager>(true)[0];
        Run("click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        OpenSubregion("EG_SOU");
        Run("click " + Reefs + "EG_SOU001/State/Locked");
        Assert.Equal("Do you want to activate Turtle Bay? This uses one credit.", lm.popUpQuestionText.text);
        PopUpManager question = lm.goPopUpQuestion.GetComponent<PopUpManager>();
        question.OnYesClick();
        // Five frames let the activation request reach the local server and its code 100 refusal
        // come back.
        EngineLoop.Frames(5);
        Assert.Equal(PopUpManager.dialogBuyReefLicenseFailure, question.popUpAlertText.text);   // the stand-in's refusal (100)
        Assert.True(question.goPopUpAlert.activeSelf);
        // The error handler is called directly: code 123 has its own message, 104 falls back to
        // the general failure text, and 108 opens the payment screen.
        question.OnBuyReefLicenseErrorLM(123, "");
        Assert.Equal(PopUpManager.dialogBuyReefLicenseFailure123, question.popUpAlertText.text);
        question.OnBuyReefLicenseErrorLM(104, "");
        Assert.Equal(PopUpManager.dialogBuyReefLicenseFailure, question.popUpAlertText.text);
        question.OnBuyReefLicenseErrorLM(108, "");   // not enough credits: the shop opens
        Assert.True(Active("UI Root/UIRegionMap/PaymentScreenPanel/PaymentScreen"));

        // The same tree after a logout and the guest entry: the locked reef hints at registration,
        // a download asks to go online.
        UnityEngine.Object.FindObjectOfType<ProfileInfoScreen>().OnLogoutClick();
        // After the logout, the guest button enters the app without an account, and the same
        // licence manager is opened again.
        Run("click UI Root/UIRegionMap/LoginScreen/Container/btn_guest", "click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        OpenSubregion("EG_SOU");
        Run("click " + Reefs + "EG_SOU001/State/Locked");
        Assert.Equal(LicenseManager.dialogActivateReefGuest, lm.popUpHintText.text);
        Assert.Equal("Register", lm.popUpHintButtonYes.text);
        Assert.True(lm.goPopUpHint.activeSelf);
        OpenSubregion("EG_MPN");
        Run("click " + Reefs + "EG_MPN001/Actions/Download");
        Assert.Equal(PopUpManager.PopUpType.SwitchOnline, PopUpManager.popUpType);
        Assert.Equal(LicenseManager.dialogOfflineRequest, lm.popUpQuestionText.text);
        Host.Stop();
    }

    [Fact]
    public void DownloadShowsProgressAndSavesTheBundlesWhichDeleteRemoves()
    {
        Host.Start(Data());
        LogInAsUser();
        // The marker is fetched before the download starts so that its state can be followed
        // through download and delete.
        MapMarker marker = RegionMapController.instance.GetMapMarkerForReef("EG_MPN002");
        Run("click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        OpenSubregion("EG_MPN");
        // The arrow button opens the downloads list, whose row for the reef is then read along
        // with the reef's own progress label.
        Run("click " + Reefs + "EG_MPN002/Actions/Download", "click UI Root/Downloads/DownloadContainer/btn_arrow_down");
        Assert.Equal("50 %", Text(Reefs + "EG_MPN002/Actions/Progress/Percent"));
        Assert.Equal("50 %", Text("UI Root/Downloads/DownloadContainer/List/EG_MPN002/label_percent"));
        Assert.Equal(MapMarker.State.DOWNLOADING, marker.MarkerState);
        // Five frames let the download finish and the files be written.
        Run("frames 5");
        foreach (string file in new[] { "_MedRes.bundle", "_HighRes.bundle", "_Pics.bundle", ".version" })
            Assert.True(File.Exists(Downloaded("EG_MPN002" + file)), file);
        Assert.True(Active(Reefs + "EG_MPN002/State/Complete") && Active(Reefs + "EG_MPN002/Actions/Delete"));
        Assert.Equal(MapMarker.State.DOWNLOADED, marker.MarkerState);
        Assert.Equal(new[] { "Northern Reefs", "0", "1", "1" }, Actions.Show(LM + "Regions/EG/Subregions/EG_MPN").ToArray());
        Run("click " + Reefs + "EG_MPN002/Actions/Delete");
        // The pattern "EG_MPN002_*" matches the bundle files only; the ".version" file has no
        // underscore after the reef name.
        Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(Downloaded("x")), "EG_MPN002_*"));
        Assert.True(Active(Reefs + "EG_MPN002/Actions/Download"));
        Assert.Equal(MapMarker.State.ToDOWNLOAD, marker.MarkerState);
        Host.Stop();
    }

    /// <summary>
    /// Cancels one download from the downloads list and one from the reef row's progress widget,
    /// then expects no files and no running reef downloads.
    /// </summary>
    [Fact]
    public void CancelStopsAllThreeBundlesOfTheReefAndLeavesNoFile()
    {
        Host.Start(Data());
        LogInAsUser();
        Run("click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        OpenSubregion("EG_MPN");
        Run("click " + Reefs + "EG_MPN002/Actions/Download", "click UI Root/Downloads/DownloadContainer/btn_arrow_down",
            "click UI Root/Downloads/DownloadContainer/List/EG_MPN002/btn_cancel", "frames 6");
        Run("click " + Reefs + "EG_MPN001/Actions/Download", "click " + Reefs + "EG_MPN001/Actions/Progress", "frames 6");
        // The download directory may never have been created, so a missing directory counts as
        // empty.
        Assert.Empty(Directory.Exists(Path.GetDirectoryName(Downloaded("x"))) ? Directory.GetFiles(Path.GetDirectoryName(Downloaded("x"))) : new string[0]);
        Assert.Equal(0, Config.GetDownloadCount("reef"));
        Assert.True(Active(Reefs + "EG_MPN001/Actions/Download") && Active(Reefs + "EG_MPN002/Actions/Download"));
        Assert.Equal(MapMarker.State.ToDOWNLOAD, RegionMapController.instance.GetMapMarkerForReef("EG_MPN002").MarkerState);
        Host.Stop();
    }

    [Fact]
    public void ANewerServerVersionOffersTheUpdateWhichDownloadsIt()
    {
        Host.Start(Data("EG_MPN002", "EG_SOU001"));   // both at version 1; the server has version 2 of each
        LogInAsUser();
        Assert.Equal(new[] { "EG_MPN002" }, ReefBundleVersioning.reefsToDownload);   // EG_SOU001's needs app 1.10.0, this is 1.5.0
        Run("click UI Root/UIRegionMap/MainMenu/btn_licenseManager");
        OpenSubregion("EG_MPN");
        // With the Update filter on, a reef without a pending update, such as EG_MPN001, is
        // hidden.
        Run("click " + LM + "Filters/Update");
        Assert.True(Active(Reefs + "EG_MPN002/Actions/Update") && !Active(Reefs + "EG_MPN001"));
        Run("click " + Reefs + "EG_MPN002/Actions/Update", "frames 6");
        Assert.Contains("<Version>2</Version>", File.ReadAllText(Downloaded("EG_MPN002.version")));
        Assert.False(Active(Reefs + "EG_MPN002/Actions/Update"));
        Host.Stop();
        // A shipped reef that is also downloaded at the server's version is up to date.
        string data = Host.NewDataFolder(), versions = Path.Combine(data, "server", "standalone", "versionsTripartite.xml");
        // The server's versions file is edited by text replacement, which changes nothing if the
        // exact text is absent, and that would leave the later check meaningless.
        File.WriteAllText(versions, File.ReadAllText(versions).Replace("EG_MPN001</Reference><Version>1<", "EG_MPN001</Reference><Version>101<"));
        string dir = Path.Combine(data, "user", "Download", "Reefs", "EG");
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "EG_MPN001_MedRes.bundle"), "");
        File.WriteAllText(Path.Combine(dir, "EG_MPN001.version"), "<Reef><Reference>EG_MPN001</Reference><Version>101</Version></Reef>");
        Host.Start(data);
        // The reef is added after Host.Start, because Config looks up the running scene's object,
        // and before the login.
        Config.reefsInStreamingAssets.Add("EG_MPN001");   // the inspector's list of the reefs this build ships
        LogInAsUser();
        Assert.DoesNotContain("EG_MPN001", ReefBundleVersioning.reefsToDownload);
        Host.Stop();
    }

    [Fact]
    public void VersionsCompareByNumberNotAsDecimals()
    {
        // Compared as decimals, 1.10 would be smaller than 1.9; the conversion must rank the 10 in
        // the second component above the 9.
        Assert.True(ReefBundleVersioning.convertBuildVersionStringToFloat("1.10.0") > ReefBundleVersioning.convertBuildVersionStringToFloat("1.9.0"));
        string data = Host.NewDataFolder();
        // A server app version newer than the running app sets the static appNeedsUpdate flag.
        File.WriteAllText(Path.Combine(data, "server", "appVersion.txt"), "1.10.0\n");   // the app is 1.5.0
        Host.Start(data);
        Assert.True(AppConfig.appNeedsUpdate);
        Host.Stop();
        // A second start without a prepared folder must leave the static flag false, so a value
        // set by the previous start must not carry over.
        Host.Start(null);
        Assert.False(AppConfig.appNeedsUpdate);
        Host.Stop();
    }
}
