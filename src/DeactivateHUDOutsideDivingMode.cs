using UnityEngine;

public class DeactivateHUDOutsideDivingMode : MonoBehaviour {
	// Use this for initialization
	void Start () {
		// The HUD only stays on in the scene with build index 3.
		if(Application.loadedLevel != 3){
			this.gameObject.SetActive(false);
		}
	}
}
