	/*
	 * Sets the shared material's render queue to 2998, just before Unity's transparent queue 3000.
	 */
	using UnityEngine;

public class DepthPlaneCtrl : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		if (gameObject.renderer) {
			Debug.Log ("DEPTH PLANE!!!");
			gameObject.renderer.sharedMaterial.renderQueue = 2998;
		}
	}
}
