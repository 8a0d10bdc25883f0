/*
 * Tracks the select and focus state of one hotspot and opens or closes its tooltip through the
 * scene's TransformMarker. A first selection opens the tooltip. Selecting again while selected
 * only fetches the WbHotspot component, and deactivating resets both flags.
 */
using UnityEngine;

public class Hotspot : MonoBehaviour 
{
	private GuidanceToolController _gController;
	private TransformMarker _transMarker;
	private WbHotspot _wbHS;
	private bool _isSelected;
	private bool _isFocused;

	public void SelectHotspot()
	{
		if (_isSelected) 
		{
			FocusHotspot();

		}
		else 
		{
			ActivateTooltip();
		}
	}

	public void ActivateTooltip()
	{
		// WbHotspot is fetched on first use and then kept.
		if (_wbHS == null)
			GetWbHotspotScript();

		_isSelected = true;
		_transMarker.OpenToolTipHotspot ();
		_transMarker.PreventCloseTooltipHotspot(0.2f);
	}
	
	public void FocusHotspot()
	{
		if (_wbHS == null)
			GetWbHotspotScript();
	}

	public void DeactivateTooltip()
	{
		_transMarker.CloseToolTipHotspot ();
		_isSelected = false;
		_isFocused = false;
	}

	private void GetWbHotspotScript()
	{
		_wbHS = GetComponent<WbHotspot> ();
	}

	void Start()
	{
		GameObject ctrlGo = GameObject.Find("Guidance Tool");
		if (ctrlGo != null)
		{
			_gController = ctrlGo.GetComponent<GuidanceToolController>();
			ctrlGo = null;
		}
		ctrlGo = GameObject.Find ("TransformMarker");
		if (ctrlGo != null) 
		{
			_transMarker = ctrlGo.GetComponent<TransformMarker>();
		}
		_isSelected = false;
		_isFocused = false;
	}

	void Update()
	{

	}
}
