/*
 * xUnit tests that drive the whole app through the Host, Actions and EngineLoop helpers and check
 * settings, localization, the back stack, audio muting, the loading screen, tooltips and analytics
 * output. Start clears the AppSettings singleton and the back stack before Host.Start, so each run
 * begins as a fresh process would. Dispose stops the host and clears both again after every test.
 * Assertions read the live scene through GameObject paths built from the R, Panel and General
 * prefixes. The Console helper captures standard output so tests can look for logged sound and
 * analytics events.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class AppWideTests : IDisposable
{
    /// <summary>
    /// Each prefix ends with a slash so a child name can be appended directly; Panel.TrimEnd('/')
    /// names the settings panel object itself.
    /// </summary>
    const string R = "UI Root/UIRegionMap/", Panel = R + "Settings/SettingsPanel/", General = Panel + "RightContainer/GeneralView/";

    // AppSettings and the back stack live once per process: a start begins as a new process does.
    static void Start(string data = null)
    {
        ForgetSettings();
        BackButton.stack = null;
        Host.Start(data);
    }

    /// <summary>
    /// Sets the private static instance field to null through reflection, so the next GetInstance
    /// call builds the settings again from the file on disk. If the field cannot be found, GetField
    /// returns null and the SetValue call throws.
    /// </summary>
    static void ForgetSettings() { typeof(AppSettings).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null); }

    /// <summary>
    /// xUnit builds a new instance of the class for each test and disposes it afterwards, so this
    /// cleanup also runs when a test fails before its own Host.Stop.
    /// </summary>
    public void Dispose()
    {
        Host.Stop();
        ForgetSettings();
        BackButton.stack = null;
    }

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong path fails with a
    /// NullReferenceException rather than an assertion message.
    /// </summary>
    static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }

    /// <summary>
    /// The method's name hides System.Console inside this class, which is why the body names it in
    /// full. The finally block puts the previous writer back even when run throws, so later output
    /// is not lost into this StringWriter.
    /// </summary>
    static string Console(Action run)
    {
        TextWriter old = System.Console.Out;
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        try { run(); } finally { System.Console.SetOut(old); }
        return output.ToString();
    }

    [Fact]
    public void SettingsLanguageAndUnitsFollowEverywhereAndApplyAtTheNextStart()
    {
        string data = Host.NewDataFolder();
        Start(data);
        Assert.Equal("English", GameObject.Find(General + "popup_language").GetComponent<UIPopupList>().value);
        // Changing the language switches texts at once. The panel title, the summary label and the
        // static quit dialog text all read German. The expected labels keep their trailing spaces
        // because the comparisons are exact.
        Actions.Run("select " + General + "popup_language Deutsch");
        Actions.Run("click " + General + "radio_imperial");
        Assert.Equal("Einstellungen ", Text(Panel + "lbl_title"));
        Assert.Equal("Deutsch | Imperial  ", Text(Panel + "LeftContainer/lbl_languageRegion"));
        Assert.Equal("Möchtest du das Programm wirklich beenden?", ButtonOnOff.dialogQuitApplication);
        // The choice is already on disk before the stop, in user/User/AppSettingsXml.xml under the
        // data folder.
        Assert.Contains("<Language>Deutsch</Language>", File.ReadAllText(Path.Combine(data, "user", "User", "AppSettingsXml.xml")));
        Host.Stop();

        // Restarting on the same folder after Start has dropped the cached settings shows that
        // language, units and the flag sprite are restored from the saved file and not from
        // memory.
        Start(data);
        Assert.Equal("de", GUIConfig.LangID);
        Assert.Equal("Einstellungen ", Text(Panel + "lbl_title"));
        Assert.True(GameObject.Find(General + "radio_imperial").GetComponent<UIToggle>().value);
        Assert.Equal("flag_de", GameObject.Find(General + "popup_language/flag").GetComponent<UISprite>().spriteName);
    }

    [Fact]
    public void AppSettingsFallBackToDefaultsAndWriteEveryChange()
    {
        string data = Host.NewDataFolder(), file = Path.Combine(data, "user", "User", "AppSettingsXml.xml");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        // An unfinished XML document: the test expects loading it to fall back to defaults and to
        // write a complete file over it.
        File.WriteAllText(file, "<AppSettingsXml><Music>");
        Start(data);
        AppSettings settings = AppSettings.GetInstance();
        Assert.True(settings.music && settings.sound && settings.notifications && settings.divingTips);
        Assert.Equal(new[] { "English", "en", "metric" }, new[] { settings.language, settings.langId, settings.measurement });
        Assert.Contains("<Music>true</Music>", File.ReadAllText(file));
        // Setting language alone leaves langId at en, so the two values are stored separately.
        // ForgetSettings then forces a reload from disk, and quality 3 and the new language read
        // back only if each setter saved the file when it was called.
        settings.language = "Français";
        settings.quality = 3;
        Assert.Equal("en", settings.langId);
        ForgetSettings();
        Assert.Equal(3, AppSettings.GetInstance().quality);
        Assert.Equal("Français", AppSettings.GetInstance().language);
    }

    [Fact]
    public void BothLanguagesHoldEveryKeyTheCodeAndTheScreensRead()
    {
        Start();
        // Gathers every literal key passed as GetDialog("key") in the src .cs files, skipping
        // lines that begin with //. It adds the unit and quality keys and the keys of every
        // ReefLocalize and TooltipTrigger in the loaded scene, and Distinct drops repeats. Keys
        // built at runtime do not match the pattern and go unchecked.
        string[] keys = Directory.GetFiles(Path.Combine(Host.RepoRoot, "src"), "*.cs")
            .SelectMany(f => File.ReadAllLines(f)).Where(l => !l.TrimStart().StartsWith("//"))
            .SelectMany(l => Regex.Matches(l, "GetDialog\\s*\\(\\s*\"([^\"]+)\"\\s*\\)").Cast<Match>().Select(m => m.Groups[1].Value))
            .Concat(new[] { "metric", "imperial", "low", "medium", "high" })
            .Concat(UnityEngine.Object.FindObjectsOfType(typeof(ReefLocalize)).Cast<ReefLocalize>().Select(l => l.localizationKey))
            .Concat(UnityEngine.Object.FindObjectsOfType(typeof(TooltipTrigger)).Cast<TooltipTrigger>().Select(t => t.key))
            .Distinct().ToArray();
        foreach (string lang in new[] { "de", "en" })
        {
            GUIConfig.SetLanguageId(lang);
            // The tip count is itself a localized value and must parse as an integer of at least
            // 3. A count of 5, for example, adds loadingTimePopupTip1 through loadingTimePopupTip5
            // to the keys checked.
            int tips = int.Parse(ReefLocalization.GetDialog("loadingTimeTipCount"));
            Assert.True(tips >= 3);
            foreach (string key in keys.Concat(Enumerable.Range(1, tips).Select(i => "loadingTimePopupTip" + i)))
                Assert.True(ReefLocalization.GetDialog(key).Trim() != "", lang + ": " + key);
        }
        // An unknown key gives an empty string rather than an exception, which is why the loop
        // above trims each value and compares it with "".
        Assert.Equal("", ReefLocalization.GetDialog("noSuchKey"));
    }

    [Fact]
    public void EscapeClosesCreditsThenSettingsThenAsksToQuit()
    {
        Start();
        Actions.Run("click " + R + "MainMenu/btn_settings");
        Actions.Run("click " + Panel + "LeftContainer/btn_credits");
        // Each Escape pops one back action. The first closes only the credits view and leaves the
        // panel. The second closes the panel without a popup. The third, with only Quit left,
        // opens the quit question.
        Actions.Run("key Escape");
        Assert.Null(GameObject.Find(Panel + "RightContainer/CreditsView"));
        Assert.NotNull(GameObject.Find(Panel.TrimEnd('/')));
        Actions.Run("key Escape");
        Assert.Null(GameObject.Find(Panel.TrimEnd('/')));
        Assert.Null(GameObject.Find(R + "PopUps/PopUpQuestion"));
        Actions.Run("key Escape");
        Assert.Contains("Do you really want to quit? ", Actions.Show(R + "PopUps/PopUpQuestion"));
        Assert.Equal(PopUpManager.PopUpType.QuitApplication, PopUpManager.popUpType);
        // Opening the quit question leaves Quit on the stack.
        Assert.Equal(new[] { BackButton.BackAction.Quit }, BackButton.stack.ToArray());
    }

    [Fact]
    public void BackActionsStackWithoutRepeatsAndResetToTheScenesOwn()
    {
        Start();
        // Adding Settings twice stores it once. ToArray lists the newest action first, with the
        // scene's own Quit at the bottom.
        BackButton.AddBackAction(BackButton.BackAction.Settings);
        BackButton.AddBackAction(BackButton.BackAction.Settings);
        BackButton.AddBackAction(BackButton.BackAction.LicenseManager);
        Assert.Equal(new[] { BackButton.BackAction.LicenseManager, BackButton.BackAction.Settings, BackButton.BackAction.Quit }, BackButton.stack.ToArray());
        // Four removals on three entries: the fourth runs on an empty stack and must not throw.
        for (int i = 0; i < 4; i++) BackButton.RemoveBackAction();
        Assert.Empty(BackButton.stack);
        BackButton.AddBackAction(BackButton.BackAction.MediaViewer);
        // Reset discards MediaViewer and leaves only the scene's own Quit.
        BackButton.ResetBackButton();
        Assert.Equal(new[] { BackButton.BackAction.Quit }, BackButton.stack.ToArray());
    }

    [Fact]
    public void MusicOffMutesTheBackgroundMusicAndSoundOffSilencesClicks()
    {
        Start();
        // The MuteWatcher found here carries the background music source, which starts at full
        // volume.
        AudioSource music = ((MuteWatcher)UnityEngine.Object.FindObjectOfType(typeof(MuteWatcher))).audio;
        Assert.Equal("background2", music.clip.name);
        Assert.Equal(1f, music.volume);
        Actions.Run("toggle " + General + "toggle_music off");
        Assert.Equal(0f, music.volume);
        // With sound on, a click logs "sound: click" to the console. After sound is switched off,
        // a click logs nothing, and both switches are stored as false.
        Assert.Contains("sound: click", Console(() => Actions.Run("click " + R + "MainMenu/btn_settings")));
        Actions.Run("toggle " + General + "toggle_sound off");
        Assert.DoesNotContain("sound: click", Console(() => Actions.Run("click " + General + "btn_quality")));
        Assert.False(AppSettings.GetInstance().music || AppSettings.GetInstance().sound);
    }

    [Fact]
    public void MuteReachesEveryListenerAndRestoresEachVolume()
    {
        Start();
        GameObject a = new GameObject("a"), b = new GameObject("b");
        a.AddComponent<AudioSource>().volume = 0.5f;
        b.AddComponent<AudioSource>();
        a.AddComponent<MuteWatcher>();
        b.AddComponent<MuteWatcher>();
        ReefPlaySound click = b.AddComponent<ReefPlaySound>();
        click.volume = 0.8f;
        // One frame lets the new components start before the controller is asked to mute them.
        EngineLoop.Frame();
        // Passing false mutes. Muting music twice must not overwrite the saved volumes with 0, so
        // the restore below still brings a back to 0.5, b to its default 1 and the click to 0.8.
        AudioController.GetInstance().MuteMusic(false);
        AudioController.GetInstance().MuteMusic(false);
        AudioController.GetInstance().MuteSound(false);
        Assert.Equal(new[] { 0f, 0f, 0f }, new[] { a.audio.volume, b.audio.volume, click.volume });
        AudioController.GetInstance().MuteMusic(true);
        AudioController.GetInstance().MuteSound(true);
        Assert.Equal(new[] { 0.5f, 1f, 0.8f }, new[] { a.audio.volume, b.audio.volume, click.volume });
    }

    [Fact]
    public void TheLoadingScreenShowsAPictureAndATipOnlyWithTipsOn()
    {
        Start();
        SetRandomFullscreenImage loading = GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>();
        string tip = R + "LoadingScreen/Container/Texture/";
        for (int i = 0; i < 5; i++)   // each load rolls a picture and shows it
        {
            loading.Show();
            // The texture name is the prefix plus the rolled index; an index of 3, for example,
            // gives Background_pic_03.
            Assert.Equal("Background_pic_0" + SetRandomFullscreenImage.currentImage, loading.screenTexture.mainTexture.name);
        }
        Assert.StartsWith("Tip", Text(tip + "lblText"));
        Assert.NotNull(GameObject.Find(tip + "quickTipsIcon"));
        loading.Hide();
        // With tips off, the next Show leaves the tip label empty and removes the quick tips icon.
        Actions.Run("toggle " + General + "toggle_tips off");
        loading.Show();
        Assert.Equal("", Text(tip + "lblText"));
        Assert.Null(GameObject.Find(tip + "quickTipsIcon"));
    }

    [Fact]
    public void EveryTipIsDrawnAndNoneTwiceInARow()
    {
        Start();
        // Showing the screen once first makes the tip label exist before the loop reads it.
        GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Show();
        string last = null;
        var seen = new System.Collections.Generic.HashSet<string>();
        for (int i = 0; i < 100; i++)
        {
            LoadingScreenTipManager.RandomizeTip();
            LoadingScreenTipManager.ShowLoadingScreenTip();
            string text = Text(R + "LoadingScreen/Container/Texture/lblText");
            Assert.NotEqual(last, text);
            // last is updated in the same expression. The first draw is compared with null, and
            // every later draw must differ from the one before it; across 100 draws, exactly five
            // distinct tips must appear.
            seen.Add(last = text);
        }
        Assert.Equal(5, seen.Count);
    }

    [Fact]
    public void HoveringAButtonShowsItsTooltipAfterTheDelay()
    {
        Start();
        UIWidget tooltip = GameObject.Find(R + "Tooltip").GetComponent<UIWidget>();
        Actions.Run("hover " + R + "btn_back");
        // The tooltip stays hidden for the first 5 frames and is fully shown after 20, so the
        // delay falls between those counts.
        EngineLoop.Frames(5);
        Assert.Equal(0f, tooltip.alpha);
        EngineLoop.Frames(15);
        Assert.Equal(1f, tooltip.alpha);
        Assert.Equal(new[] { "Back " }, Actions.Show(R + "Tooltip"));
        // Hovering another control hides the open tooltip at once, without waiting for a delay.
        Actions.Run("hover " + R + "MainMenu/btn_settings");
        Assert.Equal(0f, tooltip.alpha);
    }

    [Fact]
    public void UsageEventsReachTheAnalyticsOnceWhereAskedTo()
    {
        Start();
        string clicked = Console(() => Actions.Run("click " + R + "MainMenu/btn_settings"));
        // One click reports to both analytics paths, each with its own line format.
        Assert.Contains("UnityAnalytics event: User_Click/Button=Settings", clicked);
        Assert.Contains("GA event: User_Click/Settings//0", clicked);
        // Both calls pass true for the same button, and the GA line appears only once, so repeats
        // of such a click are reported a single time.
        string twice = Console(() => { FlurryEvents.UserClicked("Next", true); FlurryEvents.UserClicked("Next", true); });
        Assert.Single(Regex.Matches(twice, "GA event: User_Click/Next//0"));
    }
}
