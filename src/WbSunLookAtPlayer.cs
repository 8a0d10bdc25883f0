/*
 * While showAll is set, each late update places this object 10 units above the diving controller,
 * aims it at the controller and tells every listed sun ray to show. Otherwise it tells them all to
 * hide.
 */
using UnityEngine;

public class WbSunLookAtPlayer : MonoBehaviour
{
	public Transform divingController;
	public Transform rayObject;
	
	public WbSunrayRotater [] rays;
	
	
	public bool showAll = true;
	static WbSunLookAtPlayer mInst;
	
	/// <summary>
	/// Goes through the instance stored in Start, so Start must have run first.
	/// </summary>
	public static void setEnabled(bool val)
	{
		mInst.showAll = val;		
	}
	public void Start ()
	{
		mInst = this;	
	}
	
	public void LateUpdate ()
	{
		if(showAll)
		{
			// always looks above your person
			transform.localPosition = divingController.position + Vector3.up * 10;
			
			transform.LookAt(divingController.position);
			foreach (WbSunrayRotater r in rays)
			{
				r.showSunrays = true;
			}			
		}
		else
		{
			foreach (WbSunrayRotater r in rays)
			{
				r.showSunrays = false;
			}		
		}
	}
	

}
