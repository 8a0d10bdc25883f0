using UnityEngine;
using WbTools;

/// <summary>
/// HUD Rotating Compass.
/// Actually, this class should be called ...Arrow because that is what it updates.
/// I didn't want to get confused with the HUDSwimmingCompass though... 
/// so YES, CALL IT HUDROTATINGCOMPASSARROW ON YOUR OWN TIME :D
/// </summary>
public class HUDRotatingCompass : MonoBehaviour 
{
	public float ZRotation = 0.0f;

	// My-HUD-Compass-Definitions
	private Camera  divingCam;

	// references to the true north indicator of the loaded bundle
	private GameObject TrueNorthParent;
	private GameObject TrueNorthArrow;
	
	void Start () 
	{
		divingCam = Camera.main; 
	}
	
	// Update is called once per frame
    void Update ()
    {
        // This only runs in scene index 3; any other loaded scene leaves the arrow untouched.
        if (Application.loadedLevel == 3)
        {
            // permanent check for trueNorth Indicator
            if (Time.frameCount % 100 == 0 && !TrueNorthArrow)
            {
                TrueNorthParent = GameObject.Find("truenorth");
                if (TrueNorthParent)
                {
                    TrueNorthArrow = GOTools.getChildGameObjectByName(TrueNorthParent, "arrow");
                    if (Debug.isDebugBuild)
                    {
                        Debug.Log("CompassController.cs:: Update: Found True North Indicator!");
                    }
                }
                else
                {
                    // This branch actually runs when no "truenorth" object exists at all, despite
                    // what the message says.
                    if (Debug.isDebugBuild)
                    {
                        Debug.LogWarning(
                            "CompassController.cs:: Update: Found truenorth object but no arrow object - check the fbx in the bundle -- this should not happen!");
                    } // Debug
                }
            }

            // The 180 degree offset plus the camera heading turns the arrow; when a true north
            // arrow exists, its local z rotation is subtracted to correct for the bundle's north.
            if (TrueNorthArrow)
                ZRotation = 180.0f + divingCam.transform.eulerAngles.y - TrueNorthArrow.transform.localRotation.eulerAngles.z;
            else
                ZRotation = 180.0f + divingCam.transform.eulerAngles.y;

            gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, ZRotation);
        }
    }
}
