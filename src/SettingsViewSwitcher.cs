/*
 * Highlights one entry of a settings list. ChangeColorToActive swaps the colour keys of the
 * entry's labels and arrow between active and inactive, and moves the arrow 10 units. OnClick only
 * activates the target widget. viewIsActive lets each direction take effect once, so the arrow
 * offset is never applied twice in a row.
 */
using UnityEngine;
using System.Collections.Generic;

public class SettingsViewSwitcher : MonoBehaviour {
	public List<UIWidget> widgetList;
	public List<SettingsViewSwitcher> otherSwitchers;
	public List<UILabel> labels;
	public UIWidget targetWidget;
	public UISprite listArrow;
	private bool viewIsActive;


	// Use this for initialization
	void Start () 
	{
		viewIsActive = false;
	}
	
	// Update is called once per frame
	void Update () {

	}

	public void ChangeColorToActive(bool active)
	{
		if(active)
		{
			if(!viewIsActive)
			{
				foreach(UILabel l in labels)
				{
					// Every label and the list arrow need a SetObjectsColour component.
					l.gameObject.GetComponent<SetObjectsColour>().colour = "settingsItem1FontColorActive";
					l.gameObject.GetComponent<SetObjectsColour>().SetColours();
				}
				listArrow.gameObject.GetComponent<SetObjectsColour>().colour = "listArrowActive";
				listArrow.gameObject.GetComponent<SetObjectsColour>().SetColours();
				// Both anchors move by the same amount, so the arrow shifts without changing
				// width. The inactive branch subtracts the same 10.
				listArrow.rightAnchor.absolute += 10;
				listArrow.leftAnchor.absolute +=10;
				viewIsActive = true;
			}
		}
		else
		{
			if(viewIsActive)
			{
				foreach(UILabel l in labels)
				{
					l.gameObject.GetComponent<SetObjectsColour>().colour = "settingsItem1FontColorInActive";
					l.gameObject.GetComponent<SetObjectsColour>().SetColours();
				}
				listArrow.gameObject.GetComponent<SetObjectsColour>().colour = "listArrowInActive";
				listArrow.gameObject.GetComponent<SetObjectsColour>().SetColours();
				listArrow.rightAnchor.absolute -= 10;
				listArrow.leftAnchor.absolute -= 10;
				viewIsActive = false;
			}
		}
	}

	/// <summary>
	/// Deactivates each switcher in otherSwitchers, skipping itself and null entries.
	/// </summary>
	private void SetOtherSwitchersColors()
	{
		foreach(SettingsViewSwitcher switcher in otherSwitchers)
		{
			if(switcher != this)
			{
				if(switcher != null)
				{
					switcher.ChangeColorToActive(false);
				}
			}
		}
	}

	public void OnClick()
	{
		targetWidget.gameObject.SetActive(true);
	}
}
