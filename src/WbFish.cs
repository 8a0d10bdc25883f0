/*
 * Moves a fish inside a sphere of radius around its parent along linked quadratic Bezier curves
 * with random control points. The fish advances only while its renderer is visible.
 */
using UnityEngine;

public class WbFish : MonoBehaviour
{
	
	private float process = 0;
	public float radius = 2f;
	private Vector3 startPoint = Vector3.zero; 
	private Vector3 midPoint = Vector3.zero; 
	private Vector3 endPoint = Vector3.zero; 
	
	public float speed = 1;
	public bool lookAt = true;
	
	private float yRotation;
	public void Start ()
	{
		gameObject.layer = LayerMask.NameToLayer(Overview.STR_LAYER_FISH_LAYER);
		
		renderer.receiveShadows = false;
		renderer.castShadows = true;
		transform.localPosition = Random.insideUnitSphere*radius;
		
		startPoint = Random.insideUnitSphere*radius;
		midPoint = Random.insideUnitSphere*radius;
		endPoint = Random.insideUnitSphere*radius;

		// Each fish gets 75–100% of its original scale.
		transform.localScale *= Random.Range(0.75f,1f);
		yRotation = Random.Range(-40f,40f);
		
		
	}
	
	public void Update ()
	{
		if( renderer.isVisible) 
		{
			// Progress is divided by the control-polygon length, an estimate of curve length, so
			// speed is roughly in units per second.
			process += WbDivingController.mDT*speed/(Vector3.Distance(startPoint ,midPoint)+Vector3.Distance(midPoint, endPoint));
			
			// The overshoot is carried into the next curve. The new middle point mirrors the old
			// one through endPoint (2*end - mid) so the curves join with a smooth tangent. If that
			// point leaves the sphere, a 0.3-unit step in the same direction is used instead.
			if(process >= 1)
			{			
				process--;			
				startPoint = endPoint;
				Vector3 mp = -(midPoint-endPoint) +endPoint;
				if(mp.magnitude > radius)
				{
					mp = -((midPoint-endPoint).normalized*0.3f) +endPoint;
				}
				midPoint = mp;
				endPoint = Random.insideUnitSphere*(radius);								
			}
			// A lerp of two lerps is the quadratic Bezier point, and fwrd is the tangent direction
			// there.
			Vector3 t1 = Vector3.Lerp(startPoint,midPoint,process);
			Vector3 t2 = Vector3.Lerp(midPoint,endPoint,process);
			Vector3 fwrd = t2-t1;
			transform.localPosition = t1 + fwrd*process;
			
			if(lookAt){
				transform.LookAt(transform.parent.position+(t2 + fwrd));
				// Roll is zeroed so the fish stays level while facing along its path.
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x,transform.localEulerAngles.y,0);
			}else {
				// Without lookAt, the fish keeps the fixed yaw picked in Start, between -40 and 40
				// degrees.
				transform.localEulerAngles= new Vector3(0, yRotation, 0);
			}
		}
	}

	
}
