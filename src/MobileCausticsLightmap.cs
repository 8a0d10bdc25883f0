/*
 * Animates caustics by cycling a floor material's texture through lightmap frames at the shared
 * diving frame delta; the static overview switch swaps shaders and stops the cycling.
 */
using UnityEngine;

public class MobileCausticsLightmap : MonoBehaviour {

	public float speed = 20.0f;
	public bool mCausticsEnabled = true;
	
	public Texture[] lightMapTextures;
	
	private float counter = 0.0f;

	public static MobileCausticsLightmap mInst = null;

	public void Start () {
		mInst = this;
	}

	public static void SetOverview ( bool enable ) {
		if ( mInst != null ) {
			mInst.mCausticsEnabled = !enable;

			// Set shader properties depending on overview mode...
			if ( enable ) {
				mInst.renderer.material.shader = Shader.Find ( "MobileWoidl/FloorOverview" );
			}
			else {
				mInst.renderer.material.shader = Shader.Find ( "MobileWoidl/FloorCaustics" );
			}
		}
	}

	public void Update () {
		counter += WbDivingController.mDT * speed;
		if ( mCausticsEnabled ) {
			// Truncating counter picks the frame: with speed 20 and counter 47.9, index 47 modulo
			// 16 frames gives frame 15.
			renderer.material.SetTexture("_MainTex1", lightMapTextures[(int)counter % lightMapTextures.Length]);
		}

	}
}
