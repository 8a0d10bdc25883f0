/*
 * Applies named colour keys, resolved through GUIConfig.GetColourValue, to the sprite, label,
 * input and popup list found on this object. The keys are also passed on to any
 * SwitchObjectsColour components. SetColours runs on Start when executeOnStart is set, and
 * GetColours can be called later with a new key.
 */
using UnityEngine;

public class SetObjectsColour : MonoBehaviour {

	public string colour;
	public string colourHoverTouch;
	public string inputColour;
	public string caretColour;
	public string popUpListColorHighlighted;
	public string popUpListColor;
	
	public bool executeOnStart = true;
	
	private UISprite sprite;
	private UILabel label;
	private UIInput input;
	private UIPopupList popupList;
		
	
	private void Start () {
		if(executeOnStart){
			SetColours();
		}
	}
	
	public void SetColours(){
		GetColours();
		
		SwitchObjectsColour[] switchColours = gameObject.GetComponents<SwitchObjectsColour>();
		foreach(SwitchObjectsColour sC in switchColours){
			// An empty or null key leaves that SwitchObjectsColour setting unchanged.
			if(colour != null && colour != string.Empty){
				sC.SetNormalColours(colour);
			}
			if(colourHoverTouch != null && colourHoverTouch != string.Empty){
				sC.SetHoverTouchColours(colourHoverTouch);
			}
		}
		
	}
	
	/// <summary>
	/// A non-empty cN replaces the stored colour key for later calls too. A sprite takes precedence
	/// over a label, so only one of them is coloured. Components are looked up once and cached.
	/// </summary>
	public void GetColours(string cN = ""){
		if(cN != string.Empty){
			colour = cN;
		}
		if(gameObject.GetComponent<UISprite>() != null){
			if(sprite == null){
				sprite = gameObject.GetComponent<UISprite>();
			}
			sprite.color = GUIConfig.GetColourValue(colour);
		}else if(gameObject.GetComponent<UILabel>() != null){
			if(label == null){
				label = gameObject.GetComponent<UILabel>();	
			}
			label.color = GUIConfig.GetColourValue(colour);
		}
		if(gameObject.GetComponent<UIInput>() != null){
			if(input == null){
					input = gameObject.GetComponent<UIInput>();
				}
				input.activeTextColor = GUIConfig.GetColourValue(inputColour);
				if(caretColour != null && caretColour != string.Empty){
					input.caretColor = GUIConfig.GetColourValue(caretColour);
				}else{
					// Without a caret key, the caret falls back to black.
					input.caretColor = Color.black;
				}
				input.selectionColor = GUIConfig.GetColourValue("markedText");
		}
		
		if(gameObject.GetComponent<UIPopupList>() != null){
			if(popupList == null){
				popupList = gameObject.GetComponent<UIPopupList>();		
			}
			popupList.textColor = GUIConfig.GetColourValue(colour);
			
			// Empty popup colour keys fall back to "profileList" and "profileListHighlight".
			popupList.backgroundColor = GUIConfig.GetColourValue(popUpListColor == null || popUpListColor.Equals(string.Empty) ? "profileList": popUpListColor);
			popupList.highlightColor = GUIConfig.GetColourValue(popUpListColorHighlighted == null || popUpListColorHighlighted.Equals(string.Empty) ? "profileListHighlight": popUpListColorHighlighted);
		}
		
	}	
}
