using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hover source for the tooltip; publishes the hovered widget's name, position, size and text key
/// through static fields that Tooltips reads.
/// </summary>
public class TooltipTrigger : UIEventTrigger {
	
	public string key;
	public string key2;
	
	public GameObject goExtractLeft;
	
	public static string gameObjectName;
	public static Vector3 gameObjectPosition;
	public static Vector2 gameObjectSize;

	/// <summary>
	/// Key of the last hovered trigger; shared by every trigger, so only the most recent hover is
	/// kept.
	/// </summary>
	public static string sKey;

	public List<EventDelegate> onHoverOverTooltip = new List<EventDelegate>();

	public bool shouldDisplayOnPress;

	private Tooltips tooltip;

	// Use this for initialization
	public void Start () {
		//This object might not exist, so we need to check
		GameObject tempobj = GameObject.Find ("Tooltip");
		//If it exists, then we will grab the reference.
		if(tempobj != null){
			tooltip = tempobj.GetComponent<Tooltips>();
		}
	}
	
	void OnPress(bool isDown){
	}
		
	void OnHover (bool isOver) {
		//Check to see if we already did an event on the UIWidget (since events are executed in a random order, it could be this script that executes or the UIWidget at random). If we haven't call it on this object.
		if(UIEventTrigger.current != null || tooltip == null){
			//Do nothing, since the UIWidget already did this.
		}
		else{
			// Set for the duration of the tooltip call so Tooltips can anchor to this transform;
			// cleared again below, which lets the next hover event pass the guard.
			UIEventTrigger.current = this;
			gameObjectName = UIEventTrigger.current.name;
			gameObjectPosition = UIEventTrigger.current.transform.position;
			// Requires a UIWidget on the same object; without one this line throws.
			gameObjectSize = UIEventTrigger.current.GetComponent<UIWidget>().localSize;
			// key2 is used only while goExtractLeft exists and is inactive.
			if(goExtractLeft == null || goExtractLeft.activeSelf){
				sKey = UIEventTrigger.current.GetComponent<TooltipTrigger>().key;
			}
			else{
				sKey = UIEventTrigger.current.GetComponent<TooltipTrigger>().key2;
			}
			
			if(isOver){
				tooltip.OnHoverEnter();
			}
			else{
				tooltip.OnHoverExit();
			}

			UIEventTrigger.current = null;
		}
	}
}
