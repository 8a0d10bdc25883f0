/*
 * Feeds the inspector values into ImageEffectBase's material each frame and blits through it; a
 * strength of 0.5 becomes 50 out of 100, and contrast is shifted to 0..200, so 0 becomes 100.
 */
using UnityEngine;

[ExecuteInEditMode]
public class WbImageProcessing : ImageEffectBase {

	public Texture multiplicationTexture;

	public float multiplicationTextureStrength = 0.5f;
	public float brightness;
	public float contrast;	

	public void OnRenderImage (RenderTexture source, RenderTexture destination) {
		
		material.SetTexture("_MulTex", multiplicationTexture);
		material.SetFloat("_MulTextStrength", Mathf.Clamp(multiplicationTextureStrength * 100,0,100));
		material.SetFloat("_Brightness",Mathf.Clamp(brightness,-100,100));
		material.SetFloat("_Contrast", Mathf.Clamp(contrast,-100,100) + 100);
		Graphics.Blit (source, destination, material);
	}
}
