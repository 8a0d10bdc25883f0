/*
 * Fades a blend sprite in and out with coroutines running on one lazily created helper object.
 * GetInstance creates a GameObject named GUIHelper with this component the first time it is
 * needed. OnDestroy clears the static, so the next call makes a new one. Each fade looks up the
 * sprite named BlendSprite again and steps its alpha once per frame. BlendOver chains a fade in, a
 * wait and a fade out.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// simple helper to fade/blend over between maps and menus and screens
/// </summary>
public class InAppGUIHelper : MonoBehaviour 
{
	UISprite blendSprite;
	
	public InAppGUIHelper() {}
	
	/// <summary>
	/// This has no effect unless it is yielded from or started as a coroutine.
	/// </summary>
	public static IEnumerator WaitSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
	}
	
	UISprite FindSprite()
	{
		UISprite sprite = null;
				
		// A missing BlendSprite object gives null, and the alpha coroutines then end at once.
		GameObject gameObj = GameObject.Find("BlendSprite");
				if( gameObj != null )
				{
					sprite = gameObj.GetComponent<UISprite>();
				}
		
		return sprite;
	}	
	
	public void OnDestroy()
	{
		instance = null;
	}

	
	// static stuff
	static GameObject myGO;
	static InAppGUIHelper instance;
	
	public static InAppGUIHelper GetInstance()
	{
		if (instance == null)
		{
			// instance of this class doesn't exist, create it.
			myGO = new GameObject();
			myGO.name = "GUIHelper";
			instance = myGO.AddComponent<InAppGUIHelper>();
		}
		
		return instance;
	}
	
	
	public void BlendOver(float fadeIn, float fadeOut)
	{
		StartCoroutine(BlendOverCo( fadeIn, fadeOut ));
	}
	
	public void BlendOver(float seconds)
	{
		StartCoroutine(BlendOverCo( seconds ));
	}
	
	IEnumerator BlendOverCo(float seconds)
	{
		// Each half gets seconds/2. Example: 2 seconds fades in over 1, waits 1, then fades out
		// over 1.
		FadeIn(seconds/2);
		
		// wait for that fade to in complete
		yield return new WaitForSeconds(seconds/2);
			
		FadeOut(seconds/2);
	}
	
	IEnumerator BlendOverCo(float fadeIn, float fadeOut)
	{
		FadeIn(fadeIn);
		
		// wait for that fade to in complete
		yield return new WaitForSeconds(fadeIn);
			
		FadeOut(fadeOut);
	}
	
	public void FadeOut(float seconds)
	{
		FadeOut(seconds, FindSprite());
	}
	
	public void FadeOut(float seconds, UISprite sprite)
	{
		StartCoroutine(DecreaseAlpha(sprite, seconds));
	}

	public void FadeIn(float seconds)
	{
		FadeIn(seconds, FindSprite());
	}
	
	public void FadeIn(float seconds, UISprite sprite)
	{
		StartCoroutine(IncreaseAlpha(sprite, seconds));
	}
	
	IEnumerator IncreaseAlpha( UISprite sprite, float seconds )
	{
		if( sprite != null )
		{		
			sprite.alpha = 0;
			float timePassed = 0.0f;
			while( timePassed < seconds )
			{
				timePassed += Time.deltaTime;
				// Alpha grows by the frame's share of the duration. Example: seconds 1 with frames
				// of 0.25 gives 0.25, 0.5, 0.75, 1. With seconds 0 the loop never runs and the
				// sprite stays at 0.
				sprite.alpha = timePassed / seconds;
				yield return new WaitForEndOfFrame();			
			}
		}
	}	
	
	IEnumerator DecreaseAlpha( UISprite sprite, float seconds )	
	{
		if( sprite != null )
		{
			sprite.alpha = 1;
			float timePassed = 0.0f;
			while( timePassed < seconds )
			{
				timePassed += Time.deltaTime;
				// This mirrors IncreaseAlpha, counting down from 1. With seconds 0 the sprite
				// stays fully opaque.
				sprite.alpha = 1.0f - (timePassed / seconds);
				yield return new WaitForEndOfFrame();			
			}
		}
	}	
}
