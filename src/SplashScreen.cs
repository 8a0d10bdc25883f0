/*
 * Each GUI pass, draws the texture scaled to fit and inset by padding pixels on every side.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour 
{
	public Texture m_texture;
	public int padding = 100;

	void OnGUI()
	{
		if (m_texture != null)
		{
			GUI.DrawTexture(new Rect(padding, padding, Screen.width - 2 * padding, Screen.height - 2 * padding), m_texture, ScaleMode.ScaleToFit, true);
		}
	}
}
