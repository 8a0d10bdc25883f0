/*
 * Orbits this object by left-button mouse drag, easing yaw, pitch and position toward targets with
 * WbDivingController.mDT as the time step.
 */
using UnityEngine;

public class WbOrbitInspectionController : MonoBehaviour {
	private float rotationX;
	private float rotationY;
	private float targetRotationX;
	private float targetRotationY;
	public float sensitivityX = 15;
	public float sensitivityY = 15;
	
	public float dampValue = 5f;
	public float dampPositionValue = 5f;
	
	public Vector3 targetPosition = new Vector3(0,0,0);
	
	private float minYRotation = -85f;
	private float maxYRotation = -3f;
	private Quaternion originalRotation;
	
	public void Start(){
		originalRotation = transform.localRotation;
		targetPosition = transform.position;
	}
	public void Update () {
		if(Input.GetAxis("Mouse X") != 0 && Input.GetMouseButton(0)){
			// Targets build on the current eased angle, so each drag frame adds its mouse delta to
			// where the view is now.
			targetRotationX = rotationX + Input.GetAxis("Mouse X") * sensitivityX;
		}
		
		if(Input.GetAxis("Mouse Y") != 0 && Input.GetMouseButton(0)){
			targetRotationY = rotationY + Input.GetAxis("Mouse Y") * sensitivityY;
		}
		
		
		// Each frame closes a fraction of the gap equal to mDT times damping, e.g. 0.02 times 5
		// moves 10% of the way.
		transform.position = Vector3.Lerp(transform.position,targetPosition,WbDivingController.mDT * dampPositionValue);
	    rotationX = Mathf.Lerp(rotationX, targetRotationX, WbDivingController.mDT * dampValue); 
		rotationY = Mathf.Lerp(rotationY, targetRotationY, WbDivingController.mDT * dampValue); 
		
        // Only the eased pitch is clamped, to between -85 and -3 degrees about Vector3.left.
        rotationY = Mathf.Clamp (rotationY, minYRotation, maxYRotation);
		
        Quaternion xQuaternion = Quaternion.AngleAxis (rotationX, Vector3.up);
        Quaternion yQuaternion = Quaternion.AngleAxis (rotationY, Vector3.left);

        transform.localRotation = originalRotation * xQuaternion * yQuaternion;	
	}
}
