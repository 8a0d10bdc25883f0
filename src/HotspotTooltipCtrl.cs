using UnityEngine;

/// <summary>
/// The hotspot tooltip: shows the hotspot's name (HotspotTooltip.hotSpotName on lbl_hotspotName)
/// and keeps itself at the hotspot's place on screen, as TourTooltipCtrl does for tours.
/// </summary>
public class HotspotTooltipCtrl : HotspotTooltip
{
	public UILabel lbl_hotspotName;

	protected GameObject mHotspotGO;

	void Update()
	{
		if (mHotspotGO != null)
		{
			// convert 3D to 2D and apply the UI scaling
			Vector3 positionOn2DScreen = WbDivingController.mCamera.WorldToScreenPoint(mHotspotGO.transform.position);
			Vector3 parentScale = transform.lossyScale;
			Vector3 porpertyScale = transform.localScale;
			float x = (positionOn2DScreen.x - (Screen.width / 2)) * parentScale.x / porpertyScale.x;
			float y = (positionOn2DScreen.y - (Screen.height / 2)) * parentScale.y / porpertyScale.y;
			transform.position = new Vector3(x, y, 0);
		}
	}

	/// <summary>
	/// Follows hotspotGO; a null hotspot leaves the shown name as it is.
	/// </summary>
	public void SetHotspotGO(GameObject hotspotGO, ReefConfig.Hotspot hotspot)
	{
		mHotspotGO = hotspotGO;
		HotspotTooltipGO = lbl_hotspotName.gameObject;
		if (hotspot != null)
		{
			hotSpotName = ReefConfig.GetLanguageContent(hotspot.languages, GUIConfig.LangID).title;
		}
	}
}
