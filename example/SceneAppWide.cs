// The app-wide part of levels 1-3: the NGUI root with its UI camera, the colour and text set-up
// (GUIConfig, ReefLocalization), the settings panel, the hamburger menu, the back button ("btn_back"),
// the tooltip ("Tooltip") and the loading screen; in levels 2 and 3 the header and profile screen the
// back button reads; in scene 0 the clips of "AudioFiles".
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildAppWide(int level)
    {
        GameObject root = Object("UI Root");
        // As NGUI's root: 2 units for the screen's height, here far below the 3D scene (once all parts are under it).
        Late(() => { root.transform.position = new Vector3(0f, -10000f, 0f); root.transform.localScale = Vector3.one * (2f / Screen.height); });
        GameObject uiCamera = Object("UI Root/UI Camera");
        Add<Camera>(uiCamera);
        Add<UICamera>(uiCamera);
        Add<GUIConfig>(root);
        Add<ReefLocalization>(root);
        string P = level == 1 ? "UI Root/UIRegionMap/" : "UI Root/UIGuidanceTool/";

        // The settings panel; the Settings component sits on its parent (ProfileInfoScreen.goSettings). It is
        // open at load: its toggles start, and report their state, in the first second, which Settings ignores.
        GameObject panel = Object(P + "Settings/SettingsPanel");
        UIWidget panelWidget = panel.AddComponent<UIWidget>();
        string left = P + "Settings/SettingsPanel/LeftContainer/", right = P + "Settings/SettingsPanel/RightContainer/";
        string general = right + "GeneralView/";
        AwLabel(P + "Settings/SettingsPanel/lbl_title", "settings");
        foreach (string[] view in new[] { new[] { "GeneralView", "general" }, new[] { "CreditsView", "credits" }, new[] { "TermsOfUseView", "termsOfUse" } })
        {
            GameObject target = Object(right + view[0]);
            AwLabel(right + view[0] + "/lbl_title", view[1]);
            UIWidget widget = target.AddComponent<UIWidget>();
            UILabel label = AwLabel(left + "btn_" + view[1] + "/Label", view[1]);
            Add<SettingsViewSwitcher>(Object(left + "btn_" + view[1]), s => { s.targetWidget = widget; s.labels = new List<UILabel> { label }; });
            if (view[0] != "GeneralView") target.SetActive(false);
        }
        UIPopupList languages = Object(general + "popup_language").AddComponent<UIPopupList>();
        languages.gameObject.AddComponent<UILabel>();
        Object(general + "popup_language/flag").AddComponent<UISprite>().spriteName = "flag_de";
        Add<ReefLocalizeSprites>(Object(general + "popup_language/flag"), s => s.langSpriteIds = new[] {
            new ReefLocalizeSprites.DictionaryFake { langId = "de", iconId = "flag_de" },
            new ReefLocalizeSprites.DictionaryFake { langId = "en", iconId = "flag_en" } });
        AwLabel(general + "lbl_language", "language");
        AwLabel(general + "lbl_measurement", "measurement");
        Settings settings = AwSet<Settings>(Object(P + "Settings"), s =>
        {
            s.popUpListLanguages = languages;
            s.languageRegionLabel = AwLabel(left + "lbl_languageRegion", null);
            s.versionLabel = AwLabel(left + "lbl_version", null);
            s.qualityLabel = AwLabel(general + "btn_quality/lbl_quality", null);
        });
        languages.onChange.Add(new EventDelegate(settings, "OnLanguageChange"));
        settings.musicToggle = AwToggle(general + "toggle_music", "music", 0, settings, "OnMusicChange");
        settings.soundToggle = AwToggle(general + "toggle_sound", "sound", 0, settings, "OnSoundChange");
        settings.notificationToggle = AwToggle(general + "toggle_notifications", "notifications", 0, settings, "OnNotificationChange");
        settings.loadingTimeTipsToggle = AwToggle(general + "toggle_tips", "loadingTips", 0, settings, "OnDivingTipChange");
        settings.measurementToggle1 = AwToggle(general + "radio_metric", "metric", 1, settings, "OnMeasurementChange");
        settings.measurementToggle1.value = true;
        settings.measurementToggle2 = AwToggle(general + "radio_imperial", "imperial", 1, settings, "OnMeasurementChange");
        AwButton(general + "btn_quality", "quality", settings, "QualityClicked");
        AwButton(general + "btn_homepage", "homepage", settings, "UrlClicked");
        AwButton(general + "btn_forum", "forum", settings, "ForumClicked");

        // The hamburger menu: each entry shows its panel (the others hide) and records a back action.
        GameObject menuObject = Object(P + "MainMenu");
        HamburgerManager menu = menuObject.AddComponent<HamburgerManager>();
        menu.widgetsToToggle = new List<UIWidget> { panelWidget };
        menu.settings = panelWidget;
        ButtonOnOff exit = Object(P + "MainMenu/ButtonExitProgramm").AddComponent<ButtonOnOff>();
        AwButton(P + "MainMenu/ButtonExitProgramm", "quit", exit, "OnButtonCancel");
        AwButton(P + "MainMenu/btn_settings", "settings", menu, "ShowWidget", panelWidget)
            .onClick.Add(new EventDelegate(settings, "OnOpenSettings"));

        // The back button (Escape and its click) with its tooltip, and the shared tooltip.
        GameObject backObject = Object(P + "btn_back");
        BackButton back = AwSet<BackButton>(backObject, b => { b.hamburgerManager = menu; b.settingsGO = panel; });
        menu.backButton = back;
        AwButton(P + "btn_back", null, back, "BackClicked");
        AwSet<TooltipTrigger>(backObject, t => t.key = "tooltipBack");
        AwSet<TooltipTrigger>(Object(P + "MainMenu/btn_settings"), t => t.key = "tooltipSettings");
        GameObject tooltipObject = Object(P + "Tooltip");
        UIWidget tooltipWidget = tooltipObject.AddComponent<UIWidget>();
        tooltipWidget.alpha = 0f;
        Add<Tooltips>(tooltipObject, t =>
        {
            t.tooltip = tooltipWidget;
            t.background = Object(P + "Tooltip/Background").AddComponent<UISprite>();
            t.text = AwLabel(P + "Tooltip/Label", null);
        });

        // The loading screen: a full-screen picture with the tip, its icon and a darkening layer.
        string screen = P + "LoadingScreen";
        UITexture picture = Object(screen + "/Container/Texture").AddComponent<UITexture>();
        Add<SetRandomFullscreenImage>(Object(screen), s => s.screenTexture = picture);
        AwLabel(screen + "/Container/Texture/lblText", null);
        foreach (string part in new[] { "quickTipsIcon", "textureDarken" })
        {
            Object(screen + "/Container/Texture/" + part).AddComponent<UISprite>();
            Add<ControlLoadingTipObject>(Object(screen + "/Container/Texture/" + part), c => { });
        }
        picture.gameObject.SetActive(false);

        // Outside level 1 (where the account part builds them) the header and profile screen the back button reads.
        if (level > 1)
        {
            GameObject profileContainer = Object(P + "ProfileInfoScreen/ProfileInfoScreenContainer");
            profileContainer.SetActive(false);
            GameObject image = Object(P + "ProfileInfoScreen/ProfileInfoScreenContainer/ProfileImage");
            image.AddComponent<UISprite>();
            UIPopupList organisations = Object(P + "ProfileInfoScreen/ProfileInfoScreenContainer/PopupOrganisation").AddComponent<UIPopupList>();
            UIPopupList trainings = Object(P + "ProfileInfoScreen/ProfileInfoScreenContainer/PopupTraining").AddComponent<UIPopupList>();
            ProfileInfoScreen profile = Add<ProfileInfoScreen>(Object(P + "ProfileInfoScreen"), p =>
            {
                p.goSettings = panel; p.goProfileImage = image; p.plOrganisation = organisations; p.plTraining = trainings;
            });
            organisations.onChange.Add(new EventDelegate(profile, "OnOrganisationValueChange"));
            trainings.onChange.Add(new EventDelegate(profile, "OnTrainingValueChange"));
            foreach (string child in new[] { "btn_mm", "ProfileContainer_Guest", "ProfileContainer_LoggedIn", "AmvTankContainer" })
                Object(P + "Header/" + child);
            Add<Header>(Object(P + "Header"), h =>
            {
                h.goSettings = panel; h.backButton = backObject; h.mainMenu = menuObject;
                h.containerAmvTank = Object(P + "Header/AmvTankContainer");
            });

            // The question popup of the quit button.
            GameObject question = Object(P + "PopUps/PopUpQuestion");
            question.AddComponent<UIWidget>();
            question.AddComponent<UIPanel>();
            UILabel questionText = AwLabel(P + "PopUps/PopUpQuestion/Label", null);
            PopUpManager popup = question.AddComponent<PopUpManager>();
            popup.goPopUpQuestion = question;
            popup.popUpQuestionText = questionText;
            popup.popUpYesButton = AwLabel(P + "PopUps/PopUpQuestion/ButtonYes/Label", "buttonYes");
            AwButton(P + "PopUps/PopUpQuestion/ButtonYes", null, popup, "OnYesClick");
            AwButton(P + "PopUps/PopUpQuestion/ButtonCancel", null, popup, "OnLaterOKClick");
            question.SetActive(false);
        }

        // References to the other parts' objects, once every part is built.
        Late(() =>
        {
            GameObject question = AwBuilt("PopUpQuestion"), licences = AwBuilt("LicenseManager");
            GameObject payment = AwBuilt("PaymentScreenPanel"), viewer = AwBuilt("MediaViewer"), diving = AwBuilt("Diving Tool");
            if (question != null)
            {
                PopUpManager manager = question.GetComponent<PopUpManager>();
                back.logoutPopup = exit.goPopUpQuestion = question;
                back.logoutText = exit.popUpQuestionText = manager != null && manager.popUpQuestionText != null
                    ? manager.popUpQuestionText : question.GetComponentsInChildren<UILabel>(true)[0];
                if (question.GetComponent<UIPanel>() == null) question.AddComponent<UIPanel>();
            }
            settings.goLicenseManager = licences;
            back.paymentGO = payment;
            back.divingTool = diving;
            if (licences != null && licences.GetComponent<UIWidget>() != null)
            {
                back.licenseGO = licences;
                menu.licenseManager = licences.GetComponent<UIWidget>();
                menu.widgetsToToggle.Add(menu.licenseManager);
                AwButton(P + "MainMenu/btn_licenseManager", "licenseManager", menu, "ShowWidget", menu.licenseManager);
            }
            if (viewer != null)
            {
                back.mediaViewerGO = viewer;
                menu.mediaViewer = viewer.GetComponent<UIWidget>() ?? viewer.AddComponent<UIWidget>();
                menu.widgetsToToggle.Add(menu.mediaViewer);
                AwButton(P + "MainMenu/btn_mediaViewer", "mediaViewer", menu, "ShowWidget", menu.mediaViewer);
            }
        });
    }

    /// <summary>Scene 0: the blank clips AudioController hands out by name.</summary>
    static void AddAudioClips(AudioFiles files)
    {
        foreach (System.Reflection.FieldInfo field in typeof(AudioFiles).GetFields())
            if (field.FieldType == typeof(AudioClip)) field.SetValue(files, new AudioClip { name = field.Name });
    }

    /// <summary>Adds a component with the references the scene author wired; the others stay empty.</summary>
    static T AwSet<T>(GameObject go, Action<T> set) where T : Component
    {
        T component = go.AddComponent<T>();
        set(component);
        return component;
    }

    /// <summary>An object of this scene (not yet active) by name.</summary>
    static GameObject AwBuilt(string name)
    {
        foreach (GameObject root in pending)
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                if (t.name == name) return t.gameObject;
        return null;
    }

    /// <summary>A label; with a key it is localized by ReefLocalize.</summary>
    static UILabel AwLabel(string path, string key)
    {
        GameObject go = Object(path);
        UILabel label = go.AddComponent<UILabel>();
        if (key != null) Add<ReefLocalize>(go, r => r.localizationKey = key);
        return label;
    }

    /// <summary>A button with a click sound that calls target.method (with the given arguments) on click.</summary>
    static UIButton AwButton(string path, string key, MonoBehaviour target, string method, params UnityEngine.Object[] args)
    {
        GameObject go = Object(path);
        if (go.GetComponent<UIWidget>() == null) go.AddComponent<UISprite>();
        if (key != null) AwLabel(path + "/Label", key);
        UIButton button = go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>();
        button.onClick.Add(AwCall(target, method, args));
        if (go.GetComponent<ReefPlaySound>() == null) Add<ReefPlaySound>(go, s => s.soundName = "click");
        return button;
    }

    /// <summary>A toggle (a radio button in a non-zero group) with its localized label; on change it calls
    /// target.method, handing the label's text to a method that takes one.</summary>
    static UIToggle AwToggle(string path, string key, int group, MonoBehaviour target, string method)
    {
        GameObject go = Object(path);
        go.AddComponent<UISprite>();
        UILabel label = AwLabel(path + "/Label", key);
        UIToggle toggle = go.AddComponent<UIToggle>();
        toggle.group = group;
        EventDelegate call = AwCall(target, method);
        if (call.parameters.Length == 1) { call.parameters[0].obj = label; call.parameters[0].field = "text"; }
        toggle.onChange.Add(call);
        Add<ReefPlaySound>(go, s => s.soundName = "click");
        return toggle;
    }

    static EventDelegate AwCall(MonoBehaviour target, string method, params UnityEngine.Object[] args)
    {
        EventDelegate call = new EventDelegate(target, method);
        for (int i = 0; i < args.Length; i++) call.parameters[i].obj = args[i];
        return call;
    }
}
