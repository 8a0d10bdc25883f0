using UnityEngine;
using System.Collections.Generic;

public class BtnReefPanelToggle : MonoBehaviour {
	public List<UIWidget> panelsToToggle = new List<UIWidget>();
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Flips each listed panel from its current visibility, so panels that start out of step with
	/// each other stay out of step; null entries are skipped.
	/// </summary>
	void OnClick()
	{
		GameObject p = transform.parent.gameObject;
		foreach (UIWidget panel in panelsToToggle) {
			if(panel != null) {
				NGUITools.SetActiveSelf(panel.gameObject, !panel.isVisible);
			}
		}
	}
}
