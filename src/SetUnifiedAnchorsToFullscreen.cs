/*
 * Stretches this object's UIWidget over the whole screen. Whenever the screen size reported by
 * NGUITools changes, it re-anchors all four edges around the anchor target's centre.
 */
using UnityEngine;

public class SetUnifiedAnchorsToFullscreen : MonoBehaviour {

	private UIWidget widget;

	private float currScreenWidth;
	private float currScreenHeight;

	// Use this for initialization
	void Start () {
		widget = this.GetComponent<UIWidget>();	
		currScreenWidth = NGUITools.screenSize.x;
		currScreenHeight = NGUITools.screenSize.y;
	}
	
	// Update is called once per frame
	void Update () {
		if(widget) {
			if(currScreenWidth != NGUITools.screenSize.x || 
				currScreenHeight != NGUITools.screenSize.y) {
				currScreenWidth = NGUITools.screenSize.x;
				currScreenHeight = NGUITools.screenSize.y;
				// Start only records the size, so the anchors are first set when the size differs
				// from it. Each edge sits at relative 0.5 plus half the screen size: on 1920x1080
				// the left edge is at -960 and the top at 540.
				widget.leftAnchor.Set(widget.leftAnchor.target, 0.5f, currScreenWidth/-2);
				widget.rightAnchor.Set(widget.leftAnchor.target, 0.5f, currScreenWidth/2);
				widget.bottomAnchor.Set(widget.leftAnchor.target, 0.5f, currScreenHeight/-2);
				widget.topAnchor.Set(widget.leftAnchor.target, 0.5f, currScreenHeight/2);
			}
		}
	}

}
