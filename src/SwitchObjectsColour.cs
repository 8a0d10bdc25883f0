/*
 * Extends the NGUI button so its normal, disabled, hover and pressed colours can be set from
 * GUIConfig colour keys. Its visual state can also be forced from code; passing true to SetState
 * applies it without a tween.
 */
using UnityEngine;

public class SwitchObjectsColour : UIButton 
{
	public SwitchObjectsColour(){}
	
	public void SetNormalColours(string c){
		mStartingColor = GUIConfig.GetColourValue(c);
		mDefaultColor = GUIConfig.GetColourValue(c);
		this.disabledColor = GUIConfig.GetColourValue(c);
	}

	public void SetHoverTouchColours(string c){
		this.hover = GUIConfig.GetColourValue(c);
		this.pressed = GUIConfig.GetColourValue(c);
	}
		 
	public void ChangeStatePressed(){
		SetState(UIButtonColor.State.Pressed, true);
	}
	public void ChangeStateHover(){
		SetState(UIButtonColor.State.Hover, true);
	}
	public void ChangeStateHoverOut(){
		SetState(UIButtonColor.State.Normal, true);
	}
}
