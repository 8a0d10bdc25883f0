/*
 * Draws one texture in OnGUI. It is placed and sized from its transform relative to the screen
 * size given to UpdateSettings, and rotated by angle around a pivot. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HudElement : MonoBehaviour 
{
	public Texture2D texture;
	public Vector2 dpos = new Vector2(0,0);
	public float size = 0.3f;
	public float angle = 0.0f;
	private float alpha = 1.0f;

	private Vector2 spos = new Vector2(0,0);
	private Vector2 ssize = new Vector2(0,0);

	private Rect mRect;
	private Vector2 mPivot;

	/// <summary>
	/// Holds whichever element ran Start last.
	/// </summary>
	public static HudElement mInst = null;
	
	void Start()
	{
		mInst = this;
	}

	public Rect getRect()
	{
		return mRect;
	}

	/// <summary>
	/// localPosition is a fraction of the screen and size a fraction of its height, so the box
	/// stays square. For a 1920×1080 screen, position (0.1, 0.8) and size 0.3 give a 324-pixel
	/// square centred at (192, 864); the pivot is that centre moved by dpos × 1080.
	/// </summary>
	public void UpdateSettings(Vector2 screen)
	{
		int versionX = (int)(screen.x);
		int versionY = (int)(screen.y);

		spos = new Vector2(this.transform.localPosition.x*(float)versionX, this.transform.localPosition.y*(float)versionY);
		ssize = new Vector2(size*versionY, size*versionY);

 		mRect = new Rect(spos.x-ssize.x*0.5f, spos.y-ssize.y*0.5f, ssize.x, ssize.y);
		mPivot = new Vector2(mRect.xMin+mRect.width*0.5f+(dpos.x*(float)versionY), mRect.yMin+mRect.height*0.5f+(dpos.y*(float)versionY));
	}

	public void setAngle(float val)
	{
		angle = val;
	}

	public void setAlpha(float val)
	{
		alpha = val;
		// Zero or less disables the component, which stops OnGUI from drawing it.
		this.enabled = (val > 0.0f);
	}

	void OnGUI()
	{
		Matrix4x4 temp = GUI.matrix;
		GUIUtility.RotateAroundPivot (angle, mPivot);
		GUI.color = new Color(1,1,1,alpha);
		GUI.DrawTexture(mRect, texture);
		GUI.matrix = temp;
	}
}
