using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one shared tooltip label next to the hovered widget, after a delay, and shifts it back
/// inside the camera view.
/// </summary>
public class Tooltips : MonoBehaviour {

	public UILabel text;
	public UIWidget tooltip;
	public float waitSeconds;
	public UISprite background;
	
	private bool mouseOver;
	
	void Start () {
		// Overrides any inspector value, so the delay is always half a second.
		waitSeconds = 0.5f;
	}

	public void OnHoverEnter () {
		mouseOver = true;
		// Reads UIEventTrigger.current, so this must be called while a trigger has set it; a null
		// current throws.
		tooltip.leftAnchor.target = UIEventTrigger.current.transform;
		tooltip.leftAnchor.relative =1.0f;
		tooltip.bottomAnchor.target = UIEventTrigger.current.transform;
		tooltip.bottomAnchor.relative = 1.0f;

		tooltip.leftAnchor.absolute = 0;
		tooltip.bottomAnchor.absolute = 0;
		
		tooltip.topAnchor.target = UIEventTrigger.current.transform;
		tooltip.topAnchor.relative = 1.0f;
		// The top edge sits 20 units above the target's top while the bottom sits on it, giving
		// the tooltip a fixed height.
		tooltip.topAnchor.absolute = 20;

		tooltip.leftAnchor.absolute = 0;
		tooltip.bottomAnchor.absolute = 0;
		tooltip.topAnchor.absolute = 20;
		
		text.text = ReefLocalization.GetDialog(TooltipTrigger.sKey);
		// Each hover enter starts its own wait; mouseOver decides at the end whether the tooltip
		// is shown.
		StartCoroutine(Wait());
	}
	
	//This is to correct the position if it is offscreen
	private void CheckPosition(){
		//subtract the max x value from the min x value to get the width
		float xdistance = background.worldCorners[2].x - background.worldCorners[1].x;
		//subtract the max y value from the min y value too get the height
		float ydistance = background.worldCorners[1].y - background.worldCorners[0].y;
		
		Vector3 currentLocation = this.gameObject.transform.localPosition;
		Vector3[] currentCameraCorners = NGUITools.GetSides(UICamera.currentCamera);
		
		//check to see if the right bounds exceed the right corner of the camera, and set the new x dimension to be the width to the right of the current position
		if(currentLocation.x + xdistance> currentCameraCorners[2].x){
			float offsetright = currentLocation.x + xdistance - currentCameraCorners[2].x;
			currentLocation.x -= offsetright;
			this.gameObject.GetComponent<UIWidget>().leftAnchor.absolute -= Mathf.RoundToInt(offsetright);
		}
		// Corner 3 is the bottom edge; offsetdown is negative here, so subtracting it raises the
		// tooltip.
		if(currentLocation.y - ydistance < currentCameraCorners[3].y){
			float offsetdown = currentLocation.y - ydistance - currentCameraCorners[3].y;
			currentLocation.y -= offsetdown;
			this.gameObject.GetComponent<UIWidget>().bottomAnchor.absolute -= Mathf.RoundToInt(offsetdown);
		}
	}
	
	IEnumerator Wait () {
		yield return new WaitForSeconds(waitSeconds);
		// Skips showing if the pointer left during the wait.
		if(mouseOver){
			CheckPosition();
			// Anchor offsets changed in CheckPosition take effect only after this reset.
			tooltip.ResetAndUpdateAnchors();
			tooltip.alpha = 1;
		}
	}
	
	public void OnHoverExit () {
		mouseOver = false;
		tooltip.alpha = 0;
	}

}
