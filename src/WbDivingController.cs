/*
 * Drives the dive camera each frame: it refreshes a shared frame delta, moves through the
 * MovementController, tracks depth and a four-state surface crossing, switches culling, lights,
 * sky and fog between above- and below-water setups, and drains a simulated air tank in real time.
 * Most state is static so other scripts read it directly, and mInst points at the last started
 * instance. Start wires listeners for reef bundle loads, season changes and profile edits, which
 * OnDestroy removes. Season changes blend the underwater clip and fog distance over one second
 * through ChangeFog.
 */
using UnityEngine;
using System.Collections;


public class WbDivingController : MonoBehaviour {
	/// <summary>
	/// Layer toggled together with the beneath-sea and fish layers when switching underwater
	/// culling.
	/// </summary>
	private const int InstancesLayer_ID = 18;

	/// <summary>
	/// Seconds between this controller's Updates, from Time.time; other scripts scale their
	/// animation by it.
	/// </summary>
	static public float		mDT = 0.0f;
	static public float 	mLastTime;
	
	static public bool          divingPaused    = false;
	static public float         divingDepth     = 0.0f;
	static public float         divingTime      = 0.0f; // in milliseconds
	static public int           timeScale       = 1;
	
	static public float         airPressure                  = 1.0f;
	static public int           initialAirTankVolume         = 12;   // in L
	static public int           initialAirTankPressure       = 180;  // in bar
	public float waveHeightValue;
	public WbImageProcessing imageProcessing;
	private Quaternion originalRotation = Quaternion.identity;
	private CameraController mCamController = null;
	public CameraController camController
	{
		get { return mCamController; }
		private set { mCamController = value; }
	}
	/// <summary>
	/// Reads through mInst, so it only works after some instance has run Start.
	/// </summary>
	static public CameraController CamController()
	{
		return mInst.camController;
	}

	static public int               minuteVolume = 15;
	
	static public float             airTankCapacity;         // initialAirTankPressure * initialAirTankVolume;
	static public float             airTankLevel;
	
	static public Vector3       currentPosition     = Vector3.zero;
	static public Vector3       currentRotation     = Vector3.zero;
	static public Vector3      currentDirection     = Vector3.zero;

	static public bool          editingProfileSettings = false;
	static public bool          fetchFish       = false;
	static public bool          followFish  = false;
	static public Vector3   lookAt          = Vector3.zero;

	static public float		mMoveTime = 0.0f;

	static public bool		mNavigationMovement = false;

	public CharacterController 	controller;
	private ReefBundle			reefBundle;

	public Color fogColorHigh;
	public Color fogColorLow;

	public GameObject upperWaterPlane;
	public GameObject lowerWaterPlane;
	
	static public float underwaterFarClipDistanceSqr; // Squared used for distance checks
	
	private Light[]		 		overwaterLights;
	private Light[]		 		underwaterLights;
	public float[]				fogDistance;
	
//=======================
	private WbDivingState currentDivingState;
	private MovementController moveController = new MovementController();
	
	public float 		rotationSpeed = 1.0f;
	public float		minDepth = 0.5f;
	public GameObject 	mSkyTOD		= null;
	public GameObject 	Marker		= null;
	
	public static Vector3 	mMovePoint = Vector3.zero;
	public static Vector3 	mMovePointLast = Vector3.zero;

	public static bool 		mOverviewEnabled = false;

	public static Camera	mCamera			= null;
	static public WbDivingController	mInst			= null;

	public int mWindowWidth = 1;
	public int mWindowHeight = 1;
	
	private System.DateTime lastFrameDivingTime = new System.DateTime(0);
	private bool underWater = true;
	
	public float lowFogThreshold = -50.0f;
	public float underwaterFarClipDistance = 100.0f;
	public float overwaterFarClipDistance = 5000.0f;
	/// <summary>
	/// One cull distance per Unity layer, all 32 filled in Start.
	/// </summary>
	private float[] underWaterFarCulling = new float[32];
	private float[] overWaterFarCulling = new float[32];
	public float[] fogDepth = {0.75f, 1.0f, 0.7f, 0.5f}; // overview, summer, fall, winter
	private float waterPlaneFog = 0.95f; // distance of the water in regards to the overall fog far clip plane

	private float gravitySimulationTimeSinceFallStart = 0.0f;
	private bool doSimulateGravity = false;

	private bool isHighResShown = true;
	private bool isMedResShown = false;

	private int AboveSeaLevelLayer_ID;
	private int BeneathSeaLevelLayer_ID;
	private int FishLayer_ID;

	public void Start() {
		// The array still holds zeros here, which Unity treats as using the far clip plane; it is
		// filled below and reassigned every frame by updateDivingProcess.
		camera.layerCullDistances = overWaterFarCulling;
		mCamera = camera;
		mInst = this;

		camController = GetComponent<CameraController>();
		if(camController != null) {
			camController.Start();
		}

		mLastTime = Time.time;
		if(Debug.isDebugBuild) Debug.Log("wb diving controller start");

		GameObject appConfigGo = GameObject.Find(Overview.STR_APP_CONFIG);
		if (appConfigGo != null) {
			reefBundle = appConfigGo.GetComponent<ReefBundle>();
		}
		reefBundle.AddLoadBundleCompleteListener(bundleLoadedListener);

		SeasonsToggle.AddOnSeasonChangeListener(OnSeasonChange);

		ProfileInfoScreen._onProfileEdit += OnUserProfileChange;
		// Applies the user's air consumption and tank size before initializeAirTank reads them
		// below.
		OnUserProfileChange(AppConfig.instance.user);

		// Start counts as above water; Update recomputes this from depth.
		underWater = false;
		
		originalRotation = transform.localRotation;
		controller = GetComponent(typeof(CharacterController)) as CharacterController;
		if(controller != null) {
			controller.radius = 0.3f;
			controller.height = 0.1f;
		}
		
		currentPosition = transform.position;
		currentRotation = transform.rotation.eulerAngles;
		currentDirection = transform.forward;
		
		// Runs after the profile is applied; pressure is forced to 200 bar, so a 12 L tank gives a
		// capacity of 2400.
		initializeAirTank();
		
		for(int i = 0; i < 32; i++) {
			underWaterFarCulling[i] = underwaterFarClipDistance;
			overWaterFarCulling[i] = overwaterFarClipDistance;
		}

		// The sky layer keeps the long overwater cull distance even underwater.
		underWaterFarCulling[LayerMask.NameToLayer(Overview.STR_LAYER_SKY_LAYER)] = overwaterFarClipDistance;


		moveController.Start();
		if(camController != null) {
			moveController.SetupInputController(camController.m_ipController);
		}

		AboveSeaLevelLayer_ID = LayerMask.NameToLayer(Overview.STR_LAYER_ABOVE_SEA_LEVEL_LAYER);
		BeneathSeaLevelLayer_ID = LayerMask.NameToLayer(Overview.STR_LAYER_BENEATH_SEA_LEVEL_LAYER);
		FishLayer_ID = LayerMask.NameToLayer(Overview.STR_LAYER_FISH_LAYER);

		overwaterLights = UnityClassExtensions.FindObjectsOfTypeOnLayer<Light>(this, AboveSeaLevelLayer_ID);
		underwaterLights = UnityClassExtensions.FindObjectsOfTypeOnLayer<Light>(this, BeneathSeaLevelLayer_ID);

		if (Application.loadedLevel == 3) {
			// Only want to play background2 music in diving mode
			if (Debug.isDebugBuild) Debug.Log("Start looping background music! (RegionCamera.cs::_Initialize()");
			AudioController.GetInstance().PlayMusic("background2");
		}
		if (Application.loadedLevel == 2) {
			if (Debug.isDebugBuild) Debug.Log("Stop looping background music! (RegionCamera.cs::_Initialize()");
			AudioController.GetInstance().MuteMusic(false);
		}
	}
	
	private void OnUserProfileChange(AppConfig.User user) {
		// amv is parsed as an integer; a non-numeric value makes int.Parse throw.
		minuteVolume = int.Parse(user.amv);
		// The tank's volume in litres; the capacity is worked out from it every frame.
		initialAirTankVolume = (int)user.TankCapacity;

		if(Debug.isDebugBuild) {
			Debug.Log("Received User data - AMV: "+minuteVolume+", Tank: "+initialAirTankVolume);
		}
	}

	private  void bundleLoadedListener(ReefBundle.ReefBundleTypes reefBundleType, ReefConfig.Reef reef, string reefId) {
		if(Debug.isDebugBuild) Debug.Log("bundleLoadedListener - bundle type = " + reefBundleType);
		if (reefBundleType == ReefBundle.ReefBundleTypes.HighResReefBundle) {
			SetFogValues(reef);
			// A newly loaded high-res reef rebuilds the fog table, then blends toward the spring
			// distance.
			OnSeasonChange(Overview.SeasonState.spring);
		}
	}

	public static void updateDeltaTime () {

		float time = Time.time;
		// On the first frame the delta is measured from mLastTime set in Start.
		mDT = time - mLastTime;
		mLastTime = time;

	}
	
	public void OnDestroy()
	{
		SeasonsToggle.RemoveOnSeasonChangeListener(OnSeasonChange);
		if (reefBundle) {
			reefBundle.RemoveLoadBundleCompleteListener(bundleLoadedListener);
		}
		ProfileInfoScreen._onProfileEdit -= OnUserProfileChange;
	}

	public static MovementController getMovementController() {
		return mInst.moveController;
	}
	public static void setOverviewEnabled(bool enable) {
		mOverviewEnabled = enable;
	}

	protected void UpdateViewport() {
		if (mWindowHeight != Screen.height || mWindowWidth != Screen.width) {
			mWindowWidth = Screen.width;
			mWindowHeight = Screen.height;
		}
	}

	public static float getAirTankLevel() {
		// Fill fraction from 0 to 1; a level of 1200 out of 2400 gives 0.5.
		return airTankLevel / airTankCapacity;
	}
	
	private void initializeAirTank() {
		initialAirTankPressure = 200;
		airTankCapacity = initialAirTankPressure * initialAirTankVolume;
		
		airTankLevel = airTankCapacity;
		
	}
	
	private void reInitializeAirTank() {
		// Keeps the fill fraction when the tank volume changes: at 0.5, going from 12 L to 15 L
		// moves the level from 1200 of 2400 to 1500 of 3000.
		float prevAirTankLevel = getAirTankLevel();
		
		airTankCapacity = initialAirTankPressure * initialAirTankVolume;
		
		airTankLevel = airTankCapacity * prevAirTankLevel;
	}
	
	private void updateAirTankLevel() {
		if(currentDivingState == WbDivingState.BeneathSeaLevel) {
			// Pressure in bar from depth: at y = -20 it is 3, tripling consumption.
			airPressure = (Mathf.Abs(divingDepth) / 10.0f)+1;
		} else {
			airPressure = 1.0f;
		}
		
		// Elapsed real milliseconds times timeScale, turned into minutes, times pressure and
		// minute volume: 500 ms at pressure 3 with minuteVolume 15 uses 500/60000 × 3 × 15 =
		// 0.375.
		airTankLevel -= (((float)(System.DateTime.Now - lastFrameDivingTime).TotalMilliseconds * (timeScale) ) / 1000.0f / 60.0f) * airPressure
			* minuteVolume;
		
		airTankLevel = Mathf.Clamp(airTankLevel, 0, airTankCapacity);
	}

	public void Update() {
		updateDeltaTime();
		moveController.Update();
		currentPosition = transform.position;
		currentDirection = transform.forward;
		
		if ( !divingPaused && !editingProfileSettings ) {

			// Zero ticks mean no earlier timestamp, so the first counted frame adds no diving
			// time.
			if (lastFrameDivingTime.Ticks == 0) {
				lastFrameDivingTime = System.DateTime.Now;
			}
			divingTime += (float)(System.DateTime.Now - lastFrameDivingTime).TotalMilliseconds * (timeScale);
			
			// Capacity is refreshed before consumption so a profile change since the last frame
			// applies at once.
			reInitializeAirTank();
			updateAirTankLevel();
			
			// Taken after both uses, so the next frame measures from here.
			lastFrameDivingTime = System.DateTime.Now;
		}
		
		// Level 2 keeps depth and visuals updating even while paused.
		if ( !divingPaused || Application.loadedLevel == 2) {
			
			divingDepth = transform.position.y;
	
			if ( mOverviewEnabled ) {
				underWater = false;
			}
			else {
				// underWater depends only on y below zero, while the state machine in
				// updateDivingProcess uses the 0.1 and 0.25 bands.
				underWater = divingDepth < 0.0f;
			}
				
			updateDivingProcess();
			
			if ( !mOverviewEnabled &&  Application.loadedLevel != 2 ) {
				updateFog();
			}
		}
	}

	/// <summary>
	/// The two flags record which culling mask was applied last, so masks change only on a
	/// transition. isHighResShown starts true, so an early ShowHighRes(true) changes nothing.
	/// </summary>
	private void ShowHighRes ( bool doShow ) {
		if ( doShow ) {
			if (!isHighResShown) {
				isHighResShown = true;
				isMedResShown = false;
				GOTools.SetCameraCullingMaskForDivingMode( Overview.STR_TIMEOFDAY );
			}
		}
		else {
			if (!isMedResShown) {
				isHighResShown = false;
				isMedResShown = true;
				GOTools.SetCameraCullingMaskForOverviewMode( Overview.STR_TIMEOFDAY );
				if (!mOverviewEnabled) {
					GOTools.setLayerVisibility(Overview.STR_LAYER_DIVE_MODE_CLICKABLE_LAYER, true);
				}
			}
		}
	}

	/// <summary>
	/// The state machine moves AboveSeaLevel to DiveDown below y 0.1 and to BeneathSeaLevel below
	/// -0.25; going back up, it enters DiveUp above -0.1 and AboveSeaLevel above 0.25, so small
	/// bobbing near 0 does not flip states. Only BeneathSeaLevel raises air pressure.
	/// </summary>
	private void updateDivingProcess () {
		Vector3 tempEulerAngle = transform.position;

		if( ( currentDivingState == WbDivingState.BeneathSeaLevel || 
			currentDivingState == WbDivingState.DiveUp )  &&
			tempEulerAngle.y > -0.1f ) {

				currentDivingState = WbDivingState.DiveUp;

		}

		else if ( ( currentDivingState == WbDivingState.AboveSeaLevel ||
			currentDivingState == WbDivingState.DiveDown )  &&
			tempEulerAngle.y < 0.1f ) {
			
			Vector3 newPos = Vector3.Lerp( tempEulerAngle, new Vector3( tempEulerAngle.x, 0.3f, tempEulerAngle.z ), mDT * 2 );

			currentDivingState = WbDivingState.DiveDown;
		}

		if (currentDivingState == WbDivingState.DiveDown && 
			tempEulerAngle.y < -0.25) {

			currentDivingState = WbDivingState.BeneathSeaLevel;

		}

		else if ( currentDivingState == WbDivingState.DiveUp && 
			tempEulerAngle.y > 0.25 ) {

			currentDivingState = WbDivingState.AboveSeaLevel;

		}

		camera.layerCullDistances = underWater ? underWaterFarCulling : overWaterFarCulling;
		camera.farClipPlane = underWater ? underwaterFarClipDistance : overwaterFarClipDistance;
		// Underwater, the beneath-sea, fish and layer 18 bits are added to the mask; above water
		// they are cleared. The next line does the opposite for the above-sea layer.
		camera.cullingMask = underWater ? (camera.cullingMask |  1 << BeneathSeaLevelLayer_ID | 1 << FishLayer_ID | 1 << InstancesLayer_ID) : (camera.cullingMask & ~(1 << BeneathSeaLevelLayer_ID) & ~(1 << FishLayer_ID) & ~(1 << InstancesLayer_ID));
		camera.cullingMask = underWater ? (camera.cullingMask & ~(1 << AboveSeaLevelLayer_ID)) : (camera.cullingMask |  1 << AboveSeaLevelLayer_ID);


		// Only the light set for the current side of the surface stays enabled.
		if (underWater) {
			UnityClassExtensions.SetComponentsActive(underwaterLights, true);
			UnityClassExtensions.SetComponentsActive(overwaterLights, false);
		} else {
			UnityClassExtensions.SetComponentsActive(underwaterLights, false);
			UnityClassExtensions.SetComponentsActive(overwaterLights, true);
		}
		
		if ( mOverviewEnabled ) {
			
			// Overview shows the skybox; diving clears to a solid color, which updateFog sets to
			// the fog color.
			camera.clearFlags = CameraClearFlags.Skybox;

			if (null != Overview.mInst) {
				ShowHighRes(false);
			}

		}
		else {
			// Setup the sky for diving in Dive Mode only
			if (Application.loadedLevel == 3) {
				if (underWater) {
					// activeSelf is checked first so SetActive runs only when the sky state
					// changes.
					if(mSkyTOD.activeSelf) {
						mSkyTOD.SetActive(false);
					}
				}
				else {
					if(!mSkyTOD.activeSelf) {
						mSkyTOD.SetActive(true);
					}
				}
			}

			camera.clearFlags = CameraClearFlags.Color;
		}
		
		if (imageProcessing != null) {
			// Strength rises with depth: 0.1 at the surface, 0.6 at y = -15, full from y = -27
			// down, and 0 from y = 3 up.
			imageProcessing.multiplicationTextureStrength = Mathf.Clamp01((-divingDepth / 30) + 0.1f);
		}
	}
	
	private void setChildObjectVisibility(GameObject go, bool visible) {
		Renderer[] obstructors = go.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in obstructors) {
			renderer.enabled = visible;
		}
	}

	private void updateFog() {
		// 0 when looking straight down, 180 when looking straight up.
		float degrees = Vector3.Angle(Vector3.down, transform.forward);
		
		// Looking down gives the deep color and looking up the shallow one.
		Color actualHorizonColor = Color.Lerp(fogColorLow, fogColorHigh, degrees / 180.0f);
		
		// Depth pulls further toward the deep color: y = -25 with threshold -50 gives t = 0.5;
		// above water t is negative and Color.Lerp clamps it to 0.
		actualHorizonColor = Color.Lerp(actualHorizonColor, fogColorLow, divingDepth / lowFogThreshold);

		camera.backgroundColor = actualHorizonColor;
		RenderSettings.fogColor = actualHorizonColor;
		// Fog is enabled only underwater; its end follows the distance that ChangeFog animates.
		RenderSettings.fog = underWater;
		RenderSettings.fogEndDistance = underwaterFarClipDistance;

		underwaterFarClipDistanceSqr = underwaterFarClipDistance * underwaterFarClipDistance;

	}
	
	/// <summary>
	/// Shifts by 360 only once, so -400 becomes -40 before clamping to min..max.
	/// </summary>
	private float clampAngle(float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp(angle, min, max);
	}

	public void OnSeasonChange(Overview.SeasonState season) {
		if(Debug.isDebugBuild) Debug.Log("OnSeasonChange(" + season + ")");
		// The season value indexes fogDistance, whose four entries come from SetFogValues or the
		// inspector.
		StartCoroutine(ChangeFog(underwaterFarClipDistance, fogDistance[(int)season], 1.0f));
	}

	public void SetFogValues (ReefConfig.Reef reef) {
		if(Debug.isDebugBuild) Debug.Log("SetFogValues();");
		fogDistance = new float[4];
		// Each season's distance is the midpoint of the reef's visibility range for its quarter;
		// 10 to 20 gives 15.
		fogDistance[0] = ((float)reef.visibility.q1From + (float)reef.visibility.q1To) / 2.0f;
		fogDistance[1] = ((float)reef.visibility.q2From + (float)reef.visibility.q2To) / 2.0f;
		fogDistance[2] = ((float)reef.visibility.q3From + (float)reef.visibility.q3To) / 2.0f;
		fogDistance[3] = ((float)reef.visibility.q4From + (float)reef.visibility.q4To) / 2.0f;
		if (reef.watercolor != null) {
			// Black counts as unset, so the current colors are kept.
			if (reef.watercolor.shallow != Color.black) {
				fogColorHigh = reef.watercolor.shallow;
			}
			if(reef.watercolor.deep != Color.black) {
				fogColorLow = reef.watercolor.deep;
			}
		}
	}
	
	public IEnumerator ChangeFog(float from, float to, float time) {
		float timeElapsed = 0.0f;
		while(timeElapsed < time) {
			timeElapsed += Time.deltaTime;
			// timeElapsed is used directly as the Lerp factor, so the blend spans one second;
			// OnSeasonChange passes 1.
			underwaterFarClipDistance = Mathf.Lerp(from, to, timeElapsed);
			// The lower water plane's fog ends at 95% of the clip distance; 100 gives 95.
			lowerWaterPlane.renderer.sharedMaterial.SetFloat("_FogEnd", underwaterFarClipDistance * waterPlaneFog);
			yield return new WaitForEndOfFrame();
		}
	}


}
