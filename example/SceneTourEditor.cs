// The tour editor part of level 2: the diving controller that owns the editor's input
// (WbDivingController with its CameraController), the transform marker's inspector values (icon
// textures, icon plane, edit panel, hotspot tooltip), and under "UI Root/UIGuidanceTool/TourEditor"
// the buttons wired to Overview's tour-edit calls and the tour and hotspot edit dialogs.
using UnityEngine;

public static partial class Scenes
{
    const string EditorUI = "UI Root/UIGuidanceTool/TourEditor/";

    static partial void BuildTourEditor()
    {
        // The diving controller of the guidance scene: its MovementController takes the clicks of
        // the tour editor. Its own camera stays off; the reef is seen through the main camera.
        GameObject diver = Object("DivingController");
        diver.transform.position = new Vector3(0, 200, 0);
        diver.AddComponent<Camera>().enabled = false;
        CharacterController character = diver.AddComponent<CharacterController>();
        Add<CameraController>(diver).m_cController = character;
        GameObject water = Object("DivingController/WaterUnderside");
        water.AddComponent<MeshRenderer>();
        WbDivingController diving = Add<WbDivingController>(diver);
        diving.controller = character;
        diving.lowerWaterPlane = water;
        diving.fogDistance = new[] { 20f, 25f, 20f, 15f };

        // The transform marker: its icon textures, the icon plane, the edit panel and the hotspot tooltip.
        TransformMarker marker = Object("TransformMarker").GetComponent<TransformMarker>();
        marker.IconPlaneXZ.gameObject.AddComponent<IconPlane>();
        marker.CrossFade = EditorTexture("CrossFade");
        marker.Highlight = EditorTexture("Highlight");
        marker.CursorDelete = EditorTexture("CursorDelete");
        marker.CursorRotate = EditorTexture("CursorRotate");
        marker.CursorRotate3D = EditorTexture("CursorRotate3D");
        marker.CursorTranslate = EditorTexture("CursorTranslate");
        marker.CursorUpDown = EditorTexture("CursorUpDown");
        marker.PfeileRotate = EditorTexture("PfeileRotate");
        marker.PfeileTranslate = EditorTexture("PfeileTranslate");
        marker.PfeileUpDown = EditorTexture("PfeileUpDown");
        marker.ShipCircle = EditorTextures("ShipCircle");
        marker.StromCircle = EditorTextures("StromCircle");
        marker.TourenCircle = EditorTextures("TourenCircle");
        GameObject editTour = Object("UI Root/UIGuidanceTool/EditTour");
        editTour.AddComponent<EditTourCtrl>();
        editTour.SetActive(false);
        marker.mEditTour = editTour;
        GameObject hotspotTooltip = Object("UI Root/UIGuidanceTool/HotspotTooltip");
        hotspotTooltip.AddComponent<UIWidget>().SetDimensions(200, 40);
        hotspotTooltip.AddComponent<HotspotTooltipCtrl>().lbl_hotspotName = GuidanceLabel("UI Root/UIGuidanceTool/HotspotTooltip/lblHotspotName", "");
        hotspotTooltip.SetActive(false);
        marker.mHotspotToolTip = hotspotTooltip;

        // The editor's buttons call Overview's tour-edit calls.
        Overview overview = Object("Overview").GetComponent<Overview>();
        EditorButton("btnNewTour", overview, "StartNewTour", Overview.TourObject_type.TourObject_TOUR);
        EditorButton("btnNewHotspot", overview, "StartNewTour", Overview.TourObject_type.TourObject_HOTSPOT);
        EditorButton("btnEditTour", overview, "EditTour");
        EditorButton("btnCloseEditTour", overview, "CloseEditTour");

        // The tour dialog: name and description typed in, the specs as state buttons; Save hands
        // them to Overview.SaveTour (a new tour by the reef's id).
        string dlg = EditorUI + "DlgTourEdit/";
        DlgTourEdit tourDialog = Object(EditorUI + "DlgTourEdit").AddComponent<DlgTourEdit>();
        EditorInput(dlg + "Title");
        EditorInput(dlg + "Description");
        tourDialog.goPhotoNr = GuidanceLabel(dlg + "lblPhotoNr", "");
        EditorStates(dlg + "Specs/Difficulty", 4);
        EditorStates(dlg + "Specs/StartingPoint", 4);
        ReefButtonStateChange duration = EditorStates(dlg + "Specs/Duration", 0);
        duration.lbl_duration1 = GuidanceLabel(dlg + "Specs/Duration/lbl1", "0");
        duration.lbl_duration10 = GuidanceLabel(dlg + "Specs/Duration/lbl10", "0");
        duration.lbl_duration100 = GuidanceLabel(dlg + "Specs/Duration/lbl100", "0");
        GuidanceButton(dlg + "Specs/Duration/btnIncrease", duration, "OnClickIncreaseDurationButton");
        GuidanceButton(dlg + "Specs/Duration/btnDecrease", duration, "OnClickDecreaseDurationButton");
        AppConfig appConfig = AppConfig.instance;
        EditorButton("DlgTourEdit/btnSave", overview, "SaveTour", null, null, null, null, tourDialog, "tourName", appConfig, "reefId",
            tourDialog, "tourText", tourDialog, "tourChallenge", tourDialog, "tourDivetime", null, null);

        // The hotspot dialog: its title is also the hotspot's name.
        dlg = EditorUI + "DlgHotspotEdit/";
        DlgHotspotEdit hotspotDialog = Object(EditorUI + "DlgHotspotEdit").AddComponent<DlgHotspotEdit>();
        EditorInput(dlg + "Title");
        EditorInput(dlg + "Description");
        hotspotDialog.goPhotoNr = GuidanceLabel(dlg + "lblPhotoNr", "");
        EditorButton("DlgHotspotEdit/btnSave", overview, "SaveHotspot", null, null, null, null, hotspotDialog, "tourName", appConfig, "reefId",
            hotspotDialog, "tourText", hotspotDialog, "tourName");
    }

    /// <summary>A button under the editor whose click calls target.method; arguments are fixed values, or (object, field) pairs.</summary>
    static void EditorButton(string path, MonoBehaviour target, string method, params object[] args)
    {
        UIButton button = GuidanceComponent<UIButton>(EditorUI + path);
        EventDelegate call = new EventDelegate(target, method);
        bool pairs = args.Length == 2 * call.parameters.Length;
        if (!pairs && args.Length != call.parameters.Length) throw new System.ArgumentException(method + ": one value or one (object, field) pair per parameter");
        for (int i = 0; i < call.parameters.Length && i < args.Length; i++)
        {
            if (!pairs) call.parameters[i].value = args[i];
            else if (args[2 * i + 1] == null) call.parameters[i].obj = (UnityEngine.Object)args[2 * i];
            else { call.parameters[i].obj = (UnityEngine.Object)args[2 * i]; call.parameters[i].field = (string)args[2 * i + 1]; }
        }
        button.onClick.Add(call);
    }

    /// <summary>A text field of a dialog: the input on the field, its label the "Content" child the dialog reads.</summary>
    static void EditorInput(string path)
    {
        UIInput input = GuidanceComponent<UIInput>(path);
        input.label = GuidanceLabel(path + "/Content", "");
    }

    /// <summary>A state button of the tour specs with its "ico_state_" icons and +/- buttons.</summary>
    static ReefButtonStateChange EditorStates(string path, int icons)
    {
        ReefButtonStateChange states = GuidanceComponent<ReefButtonStateChange>(path);
        for (int i = 0; i < icons; i++) GuidanceComponent<UISprite>(path + "/ico_state_" + i);
        if (icons > 0)
        {
            GuidanceButton(path + "/btnIncrease", states, "onClickIncreaseButton");
            GuidanceButton(path + "/btnDecrease", states, "onClickDecreaseButton");
        }
        return states;
    }

    static Texture EditorTexture(string name)
    {
        return new Texture2D(2, 2) { name = name };
    }

    static Texture[] EditorTextures(string name)
    {
        Texture[] textures = new Texture[4];
        for (int i = 0; i < textures.Length; i++) textures[i] = EditorTexture(name + i);
        return textures;
    }
}
