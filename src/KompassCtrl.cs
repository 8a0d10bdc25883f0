/*
 * Lays out a square compass area on screen. Its side is a tenth of the screen width, and it is
 * centred on a point taken from the object's local position.
 */
using UnityEngine;

public class KompassCtrl : MonoBehaviour
{
	public Texture2D texture = null;
	public Vector2 size = Vector2.zero;
	public float AngleOffset = 180.0F;

	private Transform _mediaviewer = null;
	private float angle    = 0.0F;
	private Vector2 pos    = Vector2.zero;
	private Rect rect      = new Rect();
	private Vector2 pivot  = Vector2.zero;
    private void Start()
	{
	}
	
	//---------------------
	private void UpdateSettings()
	{
		this.size.x = Screen.width * 0.1f;
		this.size.y = Screen.width * 0.1f;
        // Local x and y are read as fractions of the screen, so a local position of (0.5, 0.5)
        // lands on the screen centre.
        this.pos = new Vector2(base.transform.localPosition.x * Screen.width,
                               base.transform.localPosition.y * Screen.height);
		

		this.rect = new Rect(pos.x - this.size.x*0.5f, pos.y - this.size.y*0.5f, this.size.x, this.size.y);
		this.pivot = new Vector2(rect.xMin + rect.width * 0.5f, rect.yMin + rect.height * 0.5f);
	}
}
