/*
 * Holds zoom speed, damping, zoom limits and a target position; Update tests for vertical mouse
 * motion with the right button held.
 */
using UnityEngine;

public class WbOrbitInspectionCam : MonoBehaviour {
	public float zoomSpeed = 100;
	public float dampValue = 5f;
	public float minZoom = -10000;
	public float maxZoom =  -4;
	public Vector3 targetPosition = new Vector3(0,0,-250);
	
	public void Update(){
		if(Input.GetAxis("Mouse Y") != 0 && Input.GetMouseButton(1)){
		}
	}
	
}
