using UnityEngine;

/// <summary>
/// Resets the shared Overview instance and init flag whenever the diving scene starts.
/// </summary>
public class Diving : Overview {
	
	// Use this for initialization
	void Start() {
		Debug.Log("*** DIVING START ***");
        // Later Overview calls then use this instance.
        mInst = this;
        mInit = false;
	}
	
	// Update is called once per frame
	void Update() {
		
	}
}
