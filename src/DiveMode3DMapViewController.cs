/*
 * Switches the diving scene between normal diving and a 3D overview map. Activate3DMap saves the
 * main camera's layer cull distances, background colour, clip planes and pose, pauses diving and
 * camera control, hides the water, moves the medium-res reef tiles to the map layer with a shared
 * material, and shows the diver object at the saved pose; Deactivate3DMap writes those saved
 * values back and removes temporary camera objects. The isActive flag makes a repeated call for
 * the current state return at once, so saved values are only overwritten on a real switch.
 * LoadReefObjects finds the reef tiles and caches their combined bounds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DiveMode3DMapViewController : MonoBehaviour {
	
	
	public GameObject DiverPrefab;
	
	
	/// <summary>
	/// Guards both switch methods, so a second Activate3DMap cannot overwrite the camera state
	/// saved by the first.
	/// </summary>
	private bool isActive = false;
	
	
	private GameObject mainReefObject;
	private GameObject medResObject;
	
	private List<GameObject> medresChildList = new List<GameObject>();
	
	private Material iceMaterial;
	private Material highResMaterial;
	
	private Material brightOrangeMaterial;
	
	/// <summary>
	/// Main camera clip planes saved by ClearFog and written back by RestoreFog.
	/// </summary>
	[SerializeField]
	private float farClip;
	[SerializeField]
	private float nearClip;
	
	
	private GameObject waterDown;
	private GameObject waterUp;
	
	private OverviewCameraSettings camSettingComponent;
	private WbDivingController divingController;
	
	/// <summary>
	/// Union of the renderer bounds of all medium-res tiles, built in LoadReefObjects.
	/// </summary>
	public Bounds medresBounds;
	
	/// <summary>
	/// Main camera pose when the map opened; Deactivate3DMap returns both the main camera and the
	/// diving controller to it.
	/// </summary>
	public Vector3 lastPlayerPosition = Vector3.zero;
	private Quaternion lastPlayerRotation = Quaternion.identity;
	
	public Color MapTint  = Color.white;
	public Color DiverTint = Color.white;
	
	private GameObject diverPrefab;
	
	private Color cameraBGColor;
	
    private Camera mainCam;
    private GameObject uiCamera;
	
	
	// Use this for initialization
	void Start () {
		
	}
	
	
	private void ClearFog()
	{
		RenderSettings.fog = false;
		nearClip = Camera.main.nearClipPlane;
		farClip = Camera.main.farClipPlane;
		
		// The zero-second wait applies the map clip planes at least one frame later, after the
		// diving values above have already been saved.
		StartCoroutine("SetClipPlanesLate");
		
	}
	
	private IEnumerator SetClipPlanesLate()
	{
		yield return new WaitForSeconds(0f);
		
		// Needs an object named "DivingController" that has a Camera component in the scene.
		GameObject tempCam = GameObject.Find("DivingController");
		var myCam  = tempCam.GetComponent<Camera>();
		myCam.nearClipPlane = 0.5f;
		myCam.farClipPlane = 5000f;
		
		Camera.main.nearClipPlane = 0.5f;
		Camera.main.farClipPlane = 5000f;
		
	}
	
	
	/// <summary>
	/// Must follow a ClearFog call, otherwise nearClip and farClip still hold their serialized
	/// values.
	/// </summary>
	private void RestoreFog()
	{
		RenderSettings.fog = true;
		Camera.main.nearClipPlane   = nearClip;
		Camera.main.farClipPlane    = farClip;
	}
	
	
	/// <summary>
	/// Replaced by the main camera's own array on activation and handed back on deactivation.
	/// </summary>
	private float[] previousFarCulling = new float[32];
	
	
	private void LoadReefObjects()
	{
		// Once medResObject has been found, later calls skip this block, so the tile list,
		// materials and bounds are built once; while it is missing, each call searches again.
		if (!medResObject)
		{
			medResObject = GameObject.Find(Overview.STR_MAIN_MEDRES);
			
			if (medResObject)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("Found Medium Res child named "+medResObject.name);
				}
								
				mainReefObject = medResObject.transform.parent.gameObject;
				// Collects children whose names match "mr" followed by three digits into the
				// cached tile list.
				GOTools.parseMatchingChildrenToList(medResObject, "mr\\d{3}", ref medresChildList);
			}
			else
			{
				Debug.LogWarning("No Med Res Object found under object "+(mainReefObject ? mainReefObject.name : "null"));
			}
			
			
			GameObject hr001 = GameObject.Find("hr001");
			if (hr001)
			{
				// Copies the high-res tile's main and bump textures onto iceMaterial and tiles the
				// bump map 50 times in each direction.
				highResMaterial = hr001.renderer.material;
				
				iceMaterial.SetTexture("_MainTex", highResMaterial.GetTexture("_MainTex"));
				iceMaterial.SetTexture("_BumpTex", highResMaterial.GetTexture("_BumpTex"));
				iceMaterial.SetTextureScale("_BumpTex", new Vector2(50,50));
			}
			
			
			// Starting from a zero-size box at the origin keeps the origin in the union: tiles
			// spanning x 100 to 200 give bounds from x 0 to 200.
			medresBounds = new Bounds(new Vector3(0, 0, 0), new Vector3(0, 0, 0));
			
			foreach(GameObject medres in medresChildList)
			{
				medresBounds.Encapsulate(medres.renderer.bounds);
			}
			
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	
	private void Activate3DMap()
	{
		if (isActive)
		{
			return;
		}
		
		Debug.Log ("Activating 3D Map view....");
		
		
		isActive = true;
		
		// Keeps the array the camera returned so it can be reassigned later, then gives all 32
		// layers a 5000-unit cull distance to match the 5000 far clip set in SetClipPlanesLate.
		previousFarCulling = Camera.main.layerCullDistances;
		float[] culling = new float[32];
		for (int i = 0; i < 32; i++)
		{
			culling[i] = 5000;
		}
		Camera.main.layerCullDistances = culling;
		
		
		// The diving background colour is saved here and written back near the end of
		// Deactivate3DMap.
		cameraBGColor = Camera.main.backgroundColor;
		Camera.main.backgroundColor = new Color(0.8828125f, 0.94921875f, 0.9375f, 0);
		
		
		
		GOTools.SetCameraCullingMaskForDiving3DMapMode(Overview.STR_TIMEOFDAY);
		
		LoadReefObjects();
		
		if (medResObject)
		{
			GOTools.setPropertyInChildren(medResObject, "mr\\d{3}", "visibility", "true");
			GOTools.setPropertyInChildren(medResObject, "mr\\d{3}", "layername", Overview.STR_LAYER_DIVING_3D_MAP_LAYER);
		}
		
		foreach(GameObject medres in medresChildList)
		{
			medres.renderer.material = iceMaterial;
		}
		
		WbDivingController.divingPaused = true;
		divingController.gameObject.GetComponent<CameraController>().paused = true;
		divingController.gameObject.GetComponent<TOD_Camera>().enabled = false;
		
		
		waterDown.SetActive(false);
		waterUp.SetActive(false);
		
		
		// ClearFog reads the current clip planes before the coroutine changes them, so RestoreFog
		// later brings back the diving values.
		ClearFog();
		
		
		// Both the diver object and the return pose on deactivation use this position and
		// rotation.
		lastPlayerPosition =Camera.main.transform.position;
		lastPlayerRotation = Camera.main.transform.rotation;
		
		diverPrefab.SetActive(true);
		
		diverPrefab.transform.position = lastPlayerPosition;
		diverPrefab.transform.rotation = lastPlayerRotation;
		
		
		GameObject tool = GameObject.Find("Diving Tool");
		if (tool)
		{
			// The reference is kept so Deactivate3DMap destroys exactly this added component.
			camSettingComponent = tool.AddComponent<OverviewCameraSettings>();
			camSettingComponent.overrideSceneLock = true;
		}
		
        if (uiCamera)
        {
            var c = uiCamera.GetComponent<Camera>();
            // Clears the NGUI layer bit: if NGUI were layer 8, the mask is ANDed with ~256;
            // Deactivate3DMap sets the bit again with OR.
            c.cullingMask &= ~(1 << LayerMask.NameToLayer("NGUI"));
        }
	}
	
	private void Deactivate3DMap()
	{
		if (!isActive)
		{
			return;
		}
		
		Debug.Log ("Removing 3D Map view....");
		
		isActive = false;
		
		// Ensures the cached tile objects exist even if activation found none.
		LoadReefObjects();
		
		
		Camera.main.layerCullDistances = previousFarCulling;
		
		RestoreFog();
		
		
		if (medResObject)
		{
			GOTools.setPropertyInChildren(medResObject, "mr\\d{3}", "visibility", "false");
			GOTools.setPropertyInChildren(medResObject, "mr\\d{3}", "layername", Overview.STR_LAYER_OVERVIEW_MODE_LAYER);
		}
		
		// Diving Mode
		if (Application.loadedLevel == 3) 
		{
			GOTools.SetCameraCullingMaskForDivingMode(Overview.STR_TIMEOFDAY);
			WbDivingController.divingPaused = false;
		}

		
		
		waterDown.SetActive(true);
		waterUp.SetActive(true);
		
		
		// Camera and diving controller are put back at the saved pose before camera control is
		// resumed.
		Camera.main.transform.position = lastPlayerPosition;
		Camera.main.transform.rotation = lastPlayerRotation;
		
		Destroy(camSettingComponent);
		
		divingController.transform.position = lastPlayerPosition;
		divingController.transform.rotation = lastPlayerRotation;
		
		WbDivingController.divingPaused = false;
		divingController.gameObject.GetComponent<CameraController>().paused = false;
		divingController.gameObject.GetComponent<TOD_Camera>().enabled = true;
		
		// Removes the SmoothCamera component and the CameraRig and DesiredCameraLocation objects
		// if they exist.
		Destroy(divingController.gameObject.GetComponent<SmoothCamera>());

		
		GameObject cr = GameObject.Find("CameraRig");
		if (cr)
		{
			Destroy(cr);
		}
		
		GameObject temp = GameObject.Find("DesiredCameraLocation");
		if (temp)
		{
			Destroy(temp);
		}
		
		
		Camera.main.backgroundColor = cameraBGColor;
		
		
		
		diverPrefab.SetActive(false);
		
        if (uiCamera)
        {
            var c = uiCamera.GetComponent<Camera>();
            c.cullingMask |= 1 << LayerMask.NameToLayer("NGUI");
        }
	}
	
	
	
}
