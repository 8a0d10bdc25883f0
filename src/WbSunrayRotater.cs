using UnityEngine;

public class WbSunrayRotater : MonoBehaviour
{
		
	private float sunrayAlpha = 0;
	public float rotateSpeed = 0.5f;
	//the sun disc is so bright that too many sun rays make it white and blown out
	public float maxAlpha = 0.7f;
	public bool showSunrays = true;
	
	public void Update ()
	{
		// Fades toward maxAlpha or 0 with mDT as the blend factor, so it does not snap.
		sunrayAlpha = Mathf.Lerp(sunrayAlpha,showSunrays?maxAlpha:0,WbDivingController.mDT);
		
		if(WbDivingController.divingDepth > -20)
		{	
			// turns on transparency as you go into shallower waters
			float a = -WbDivingController.divingDepth/20;
			a = a*(1-a)*4;
			renderer.transform.Rotate( Vector3.up  * rotateSpeed * WbDivingController.mDT);
			renderer.sharedMaterial.color = new Color(0, 0, 0,a*sunrayAlpha);
			renderer.enabled = true;
		}
		else
		{
			renderer.enabled = false;
		}
	}
}
