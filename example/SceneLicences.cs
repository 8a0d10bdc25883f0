// The licences part of level 1: the licence manager panel (LicenseManager with its region, subregion
// and reef row prefabs in the child layout the code reads, the four filters, open and close) and the
// download list (ReefDownloadList on "Downloads", with its row prefab).
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Root path of the licence panel; every child path in BuildLicences is built from it, so
    /// renaming the panel only needs this value changed.
    /// </summary>
    const string LicRoot = "UI Root/LicenseManager";

    static partial void BuildLicences()
    {
        GameObject panel = Object(LicRoot);
        Add<UIWidget>(panel);
        LicenseManager lm = panel.AddComponent<LicenseManager>();
        // A height of 0 leaves the container's widget height as it is; only the row templates
        // below pass a positive height.
        lm.regionContainer = LicWidget(LicRoot + "/Regions", 0).gameObject;
        lm.goRightContainer = Object(LicRoot + "/Right");
        lm.goTitleContainer = Object(LicRoot + "/Right/Title");
        lm.lblSubRegion = Add<UILabel>(Object(LicRoot + "/Right/Title/Subregion"));
        lm.lblReefCount = Add<UILabel>(Object(LicRoot + "/Right/Title/Count"));
        lm.icoCircleActivate = Add<UISprite>(Object(LicRoot + "/Right/Title/CircleActivate"));
        lm.icoCircleDive = Add<UISprite>(Object(LicRoot + "/Right/Title/CircleDive"));
        lm.reefContainer = LicWidget(LicRoot + "/Right/Reefs", 0).gameObject;
        // The right-hand side (subregion title, counts and reef rows) starts hidden, while the
        // region list stays visible.
        lm.goRightContainer.SetActive(false);

        // The four filters: each button is its own colour switch.
        lm.sprFilterActivate = LicButton<SwitchObjectsColour>(LicRoot + "/Filters/Activate", lm, "OnFilterActivateClick");
        // Each filter button becomes its own colour switch and calls the matching filter handler
        // on the manager with no arguments.
        lm.sprFilterDive = LicButton<SwitchObjectsColour>(LicRoot + "/Filters/Dive", lm, "OnFilterDiveClick");
        lm.sprFilterDownload = LicButton<SwitchObjectsColour>(LicRoot + "/Filters/Download", lm, "OnFilterDownloadClick");
        lm.sprFilterUpdate = LicButton<SwitchObjectsColour>(LicRoot + "/Filters/Update", lm, "OnFilterUpdateClick");

        // The row prefabs (assets in the scene author's project; here templates under an inactive holder).
        string p = LicRoot + "/Prefabs/";
        // The region row template is 40 high, while subregion and reef rows use 30.
        GameObject region = LicWidget(p + "RegionItem", 40).gameObject;
        LicChildren(region, "Background", "Icon", "Arrow", "Title", "Count", "CountIcon", "Subregions");
        Add<UILabel>(Object(p + "RegionItem/Title"));
        Add<UILabel>(Object(p + "RegionItem/Count"));
        // GetChild(0) is "Open" when LicChildren created both children in this order, so the arrow
        // starts in its closed look, matching the subregions container hidden below.
        LicChildren(Object(p + "RegionItem/Arrow"), "Open", "Closed").transform.GetChild(0).gameObject.SetActive(false);
        GameObject subregions = LicWidget(p + "RegionItem/Subregions", 0).gameObject;
        Object(p + "RegionItem/Subregions/Background");
        subregions.SetActive(false);
        // The whole region row is the button; a click passes its own subregions container and
        // arrow to the handler, in that order.
        LicButton<UIButton>(p + "RegionItem", lm, "OnRegionArrowContainerClick", subregions, Object(p + "RegionItem/Arrow"));
        lm.regionItemPrefab = region;

        GameObject subregion = LicWidget(p + "SubregionItem", 30).gameObject;
        LicChildren(subregion, "Background", "Title", "Activate", "Dive", "Download", "Arrow");
        Add<UILabel>(Object(p + "SubregionItem/Title"));
        // Each count label also gets a SetObjectsColour.
        foreach (string count in new[] { "Activate", "Dive", "Download" })
        {
            Add<UILabel>(Object(p + "SubregionItem/" + count));
            Add<SetObjectsColour>(Object(p + "SubregionItem/" + count));
        }
        // Index 1 is "Selected" under the same creation order, so a subregion arrow starts in its
        // normal look.
        LicChildren(Object(p + "SubregionItem/Arrow"), "Normal", "Selected").transform.GetChild(1).gameObject.SetActive(false);
        LicButton<UIButton>(p + "SubregionItem", lm, "OnSubregionArrowContainerClick", subregion, Object(p + "SubregionItem/Arrow"));
        lm.subregionItemPrefab = subregion;

        GameObject reef = LicWidget(p + "ReefItem", 30).gameObject;
        LicChildren(reef, "Background", "Title", "State", "Actions");
        Add<UILabel>(Object(p + "ReefItem/Title"));
        LicChildren(Object(p + "ReefItem/State"), "Locked", "Complete", "Empty");
        // Only the "Locked" state is clickable; it passes the reef row to the activate handler.
        LicButton<UIButton>(p + "ReefItem/State/Locked", lm, "OnReefActivateClick", reef);
        LicChildren(Object(p + "ReefItem/Actions"), "Delete", "Update", "Progress", "Download");
        LicButton<UIButton>(p + "ReefItem/Actions/Delete", lm, "OnReefDeleteClick", reef);
        LicButton<UIButton>(p + "ReefItem/Actions/Update", lm, "OnReefUpdateClick", reef);
        Add<UIProgressBar>(Object(p + "ReefItem/Actions/Progress/Bar"));
        Add<UILabel>(Object(p + "ReefItem/Actions/Progress/Percent"));
        LicButton<UIButton>(p + "ReefItem/Actions/Progress", lm, "OnReefDownloadCancelClick", reef);
        LicButton<UIButton>(p + "ReefItem/Actions/Download", lm, "OnReefDownloadClick", reef);
        // Every child of State and Actions starts inactive, so a new reef row shows no state or
        // action until one is turned on.
        foreach (string icon in new[] { "State", "Actions" })
            foreach (Transform child in reef.transform.Find(icon)) child.gameObject.SetActive(false);
        lm.reefItemPrefab = reef;
        // Hiding the holder keeps all three row templates out of view while they remain in the
        // scene.
        Object(LicRoot + "/Prefabs").SetActive(false);

        // The popups it opens (shared with the other parts of the level) and the close button.
        PopUpManager question = LicPopUp("PopUpQuestion"), hint = LicPopUp("PopUpHint2Buttons");
        // The question and two-button hint popups are looked up by name first, so popups already
        // made by another part of the level are reused rather than duplicated.
        lm.goPopUpQuestion = question.gameObject;
        lm.popUpQuestionText = question.popUpQuestionText;
        lm.goPopUpHint = hint.gameObject;
        lm.popUpHintText = hint.popUpHintText;
        lm.popUpHintButtonYes = hint.popUpYesButton;
        // Called only after every field of the manager has been assigned.
        Wire(lm, 0);
        panel.SetActive(false);

        // Opened from the hamburger menu (the app-wide part's), closed by its button or Escape.
        BackButton back = LicFind<BackButton>();
        // When a BackButton exists, its handler is added to the close button first and the
        // manager's close handler second; both run on one click, in the order they were added.
        if (back != null) LicButton<UIButton>(LicRoot + "/btn_close", back, "BackClicked");
        LicButton<UIButton>(LicRoot + "/btn_close", lm, "OnCloseLicenseManager");

        // The download list is built last, after the licence panel is hidden.
        BuildDownloadList();
    }

    /// <summary>ReefDownloadList on "Downloads"; child 0 is the "DownloadContainer" shown while reefs download.</summary>
    static void BuildDownloadList()
    {
        const string D = "UI Root/Downloads";
        GameObject downloads = Object(D);
        string c = D + "/DownloadContainer/";
        // The DownloadContainer, child 0 of "Downloads", starts hidden.
        Object(c).SetActive(false);
        ReefDownloadList list = downloads.AddComponent<ReefDownloadList>();
        list.goArrowUp = LicButton<UIButton>(c + "btn_arrow_up", list, "OnArrowUpClick").gameObject;
        list.goArrowDown = LicButton<UIButton>(c + "btn_arrow_down", list, "OnArrowDownClick").gameObject;
        list.goIcoAlert = LicButton<UIButton>(c + "ico_alert", list, "OnAlertClick").gameObject;
        list.lblOverallProgress = Add<UILabel>(Object(c + "label_overall"));
        list.overallProgress = Add<UIProgressBar>(Object(c + "progress_overall"));
        list.goParent = Object(c + "List");
        // The download row template is 30 high; its cancel button passes the row itself to
        // OnDownloadCancelClick.
        GameObject item = LicWidget(c + "Prefabs/DownloadItem", 30).gameObject;
        LicChildren(item, "btn_cancel", "label_percent", "label_name", "progress");
        LicButton<UIButton>(c + "Prefabs/DownloadItem/btn_cancel", list, "OnDownloadCancelClick", item);
        Add<UILabel>(Object(c + "Prefabs/DownloadItem/label_percent"));
        Add<UILabel>(Object(c + "Prefabs/DownloadItem/label_name"));
        Add<UIProgressBar>(Object(c + "Prefabs/DownloadItem/progress"));
        // The holder is hidden so the download row template is not displayed itself.
        Object(c + "Prefabs").SetActive(false);
        list.downloadItem = item;
        // Of the three header buttons, only the down arrow stays active; the up arrow, the alert
        // icon and the list itself start hidden.
        list.goArrowUp.SetActive(false);
        list.goIcoAlert.SetActive(false);
        list.goParent.SetActive(false);
        PopUpManager alert = LicPopUp("PopUpAlert");
        list.goPopUpAlert = alert.gameObject;
        list.lblAlertText = alert.popUpAlertText;
        Wire(list, 0);
    }

    /// <summary>
    /// Adds a UIWidget at path. A height of 40 sets the widget to 40, while 0 or a negative value
    /// keeps its current height.
    /// </summary>
    static UIWidget LicWidget(string path, int height)
    {
        UIWidget widget = Add<UIWidget>(Object(path));
        if (height > 0) widget.height = height;
        return widget;
    }

    /// <summary>The named children of a row, in the order the code indexes them.</summary>
    static GameObject LicChildren(GameObject parent, params string[] names)
    {
        // Children are added only when missing, so repeated calls never duplicate them. The parent
        // is returned so index-based lookups can follow directly.
        foreach (string name in names)
        {
            if (parent.transform.Find(name) == null) new GameObject(name).transform.parent = parent.transform;
        }
        return parent;
    }

    /// <summary>A button whose click calls target.method with the given objects, as the scene wires it.</summary>
    static T LicButton<T>(string path, MonoBehaviour target, string method, params UnityEngine.Object[] args) where T : UIButton
    {
        // Reuses an existing component of type T before adding one, so a second call on the same
        // path, as for btn_close, adds another click handler to the same button.
        GameObject go = Object(path);
        T button = go.GetComponent<T>() ?? Add<T>(go);
        EventDelegate del = new EventDelegate(target, method);
        // Each extra object fills the delegate parameter at the same index, so the number of args
        // must not exceed the parameter count of the target method.
        for (int i = 0; i < args.Length; i++) del.parameters[i].obj = args[i];
        button.onClick.Add(del);
        return button;
    }

    /// <summary>A popup of the level by name among the new objects (the other parts make them; made here if absent).</summary>
    static PopUpManager LicPopUp(string name)
    {
        // Looks through inactive children too, and the first popup whose object name matches wins.
        foreach (GameObject root in pending)
            foreach (PopUpManager popUp in root.GetComponentsInChildren<PopUpManager>(true))
                if (popUp.name == name) return popUp;
        string p = "UI Root/" + name;
        GameObject go = Object(p);
        Add<UIWidget>(go);
        PopUpManager popup = go.AddComponent<PopUpManager>();
        // A single label serves as the hint, alert and question text, so whichever popup type is
        // shown writes to the same label.
        popup.popUpHintText = popup.popUpAlertText = popup.popUpQuestionText = Add<UILabel>(Object(p + "/label_text"));
        Add<UIWidget>(Object(p + "/btn_yes"));
        // The yes "button" is recorded as its label, which lets callers change the button text.
        popup.popUpYesButton = Add<UILabel>(Object(p + "/btn_yes/label"));
        Wire(popup, 0);
        // Popups made here start hidden, like the panel.
        go.SetActive(false);
        return popup;
    }

    static T LicFind<T>() where T : Component
    {
        // Returns the first T found across the pending roots, including inactive objects, or null
        // when there is none.
        foreach (GameObject root in pending)
            foreach (T found in root.GetComponentsInChildren<T>(true)) return found;
        return null;
    }
}
