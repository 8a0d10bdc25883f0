/*
 * Cycles a light's cookie through the caustic textures while enable is set, or while level index 3
 * is loaded with the camera below y=0. Otherwise it shows nullTexture.
 */
using UnityEngine;

public class WbCaustics : MonoBehaviour {
	
	public Texture nullTexture;
	public Texture[] causticTextures; 
	public float speed = 10.0f;
	private float counter;
	
	public bool enable = false;
	public void Start (){}
	
	public void Update (){
		bool shouldActiveInUnderWater = (Application.loadedLevel == 3 && WbDivingController.mCamera.transform.position.y < 0f);
		if (enable ||  shouldActiveInUnderWater)
		{
			counter += Time.deltaTime * speed;		
			// counter grows by speed per second, and the int cast with modulo wraps it, e.g. speed
			// 10 with 4 textures shows each texture for 0.1 s.
			light.cookie = causticTextures[(int)counter % causticTextures.Length];
			
			
		}
		else
		{			
			light.cookie= nullTexture;
		}
			
	}	
}
