/*
 * Moves its plane to the static planeDepth and fades a red overlay in as the diver's height nears
 * that depth.
 */
using UnityEngine;

public class WbDeepWaterPlane : MonoBehaviour
{
	public static float planeDepth = -30f;
	
	public float blendDistance = 5f;
	public float maxAlpha = 0.5f;
	
	public void Start ()
	{
		transform.position = new Vector3(transform.position.x,WbDeepWaterPlane.planeDepth,transform.position.z);
	}
	
	public void Update ()
	{
		float dist = Mathf.Abs(planeDepth - WbDivingController.currentPosition.y);
		renderer.enabled = dist < blendDistance;
		// Example: blendDistance 5 and maxAlpha 0.5 at 2 units away give (1-0.4)*0.5=0.3; at 5 or
		// more units the renderer is off.
		renderer.sharedMaterial.color = new Color(1, 0, 0, (1 - dist/blendDistance) * maxAlpha); 
	}
}
