/*
 * Billboards this marker toward WbDivingController.mCamera every frame, adding 90 degrees of
 * pitch, or with yBillboard fixing pitch at 90 and roll at 0. SetMarkerPos moves whichever
 * instance last ran Start.
 */
using UnityEngine;

public class MarkerControl : MonoBehaviour {
	
	public bool yBillboard;
	public static MarkerControl mInst;
	
	public void Start(){
		mInst = this;
	}
	
	public void Update () {
		transform.LookAt(WbDivingController.mCamera.transform);
		
		if(yBillboard)
			transform.localEulerAngles = new Vector3(90,transform.localEulerAngles.y,0);
		else
			transform.localEulerAngles = new Vector3(transform.localEulerAngles.x + 90,transform.localEulerAngles.y,transform.localEulerAngles.z);
	}
	
	public static void SetMarkerPos(Vector3 pos){
		mInst.transform.position = pos;
	}
}
