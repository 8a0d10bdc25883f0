/*
 * Scrolls a material's texture offset at animationSpeed units per second, only while the renderer
 * is enabled.
 */
using UnityEngine;

public class TextureUVAnimator : MonoBehaviour
{

	private int materialIndex = 0;
	public Vector2 animationSpeed = new Vector2(0,1);
	private string textureName = "_MainTex";
	
	private Vector2 uvOffset = Vector2.zero;
	
	void LateUpdate()
	{
		
		if( renderer.enabled ) {
			
			uvOffset += ( animationSpeed * Time.deltaTime );
			// Modulo keeps the offset small; with a negative speed it stays between -1 and 0.
			uvOffset.x = uvOffset.x %1.0f;
			uvOffset.y = uvOffset.y %1.0f;

			renderer.materials[materialIndex].SetTextureOffset(textureName, uvOffset);
		}
	}
}
