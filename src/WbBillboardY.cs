/*
 * At start, collects the transforms under "Info" that match the level naming rule, turns off their
 * shadows and sets their render queue. Each frame it turns them to face away along the camera's
 * view and tilts them 90 degrees on X.
 */
using UnityEngine;
using System.Collections.Generic ;
public class WbBillboardY : MonoBehaviour
{	
	public GameObject billboardParent;
	List<Transform> billboardObjects = new List<Transform>();
	public bool showInReefMap = false;
		
	public void Start (){

		GameObject obj = GameObject.Find("Info");
		if(obj != null)
		{
			foreach (Transform t in obj.transform.GetComponentsInChildren<Transform>())
			{
				// ToLower makes the "level" match case-insensitive, but the parent name must be
				// exactly "Level".
				if(t.name.ToLower().Contains("level") && t.parent.name == "Level")
				{
					billboardObjects.Add(t);
					if(t.gameObject.renderer)
					{
					}
				}
			}
		}
		foreach(Transform t in billboardObjects)
		{
			foreach(Renderer renderer in ((Transform)t).GetComponentsInChildren<Renderer>())
			{
				renderer.castShadows = false;
				renderer.receiveShadows = false;
				// Queue 2999 draws just before Unity's default transparent queue (3000). Because
				// the change is on sharedMaterial, it also affects other users of that material.
				renderer.sharedMaterial.renderQueue = 2999;
			}
		}
	}
	
	public void Update(){
		if(billboardObjects != null)
		{
			Transform cameraTransform = WbDivingController.mCamera.transform;
			foreach (Transform t in billboardObjects) {
				// Aiming at a point 1000 units behind the camera gives every billboard nearly the
				// reversed view direction, rather than pointing each one at the camera.
				t.LookAt(cameraTransform.position - cameraTransform.forward*1000);
				t.localEulerAngles = new Vector3(t.localEulerAngles.x+90,t.localEulerAngles.y,t.localEulerAngles.z);
			}
		}
	}

	
	
}
