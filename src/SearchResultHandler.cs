/*
 * Colours a list entry: hover-over and select apply the active colour keys, and hover-out,
 * deselect and release restore the inactive ones. The UILabel must be on this object and the
 * UISprite on its first child.
 */
using UnityEngine;

public class SearchResultHandler : MonoBehaviour {

	public void OnHoverOver() {
		Highlight();
	}
	
	public void OnHoverOut() {
		UnHighlight();
	}
	
	public void OnSelected() {
		Highlight();
	}
	
	public void OnDeselected() {
		UnHighlight();
	}
	
	public void OnReleased() {
		UnHighlight();
	}
	
	public void Highlight() {
		transform.GetChild(0).GetComponent<UISprite>().color = GUIConfig.GetColourValue("listItemBackgroundActive");
        GetComponent<UILabel>().color = GUIConfig.GetColourValue("autoCompleteListTextActive");
	}
	
	public void UnHighlight() {
		transform.GetChild(0).GetComponent<UISprite>().color = GUIConfig.GetColourValue("listItemBackgroundInActive");
        GetComponent<UILabel>().color = GUIConfig.GetColourValue("autoCompleteListTextDeActive");
	}
	
}
