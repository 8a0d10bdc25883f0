/*
 * Sets up the overview camera once the app is in its GuidanceTool state or overrideSceneLock is
 * set. A few frames after Start, Init finds the app controller, input controller and camera, then
 * picks the reef mesh under the medium-resolution parent and gives it a locked kinematic rigidbody
 * and a mesh collider. It then builds a new CameraRig object with a free, heavily damped rigidbody
 * and a sphere collider, copies its settings and scene references into an OverviewCameraRig on
 * that rig, and adds a SmoothCamera to the camera that follows the rig. SmoothCamera moves only
 * when other code calls its TriggeredUpdate each frame, and overrideSceneLock is the only setting
 * forwarded to the rig after setup.
 */
using UnityEngine;
using System.Collections;
using System;

public class OverviewCameraSettings : MonoBehaviour
{
	[Header("Debugging Only")]
	public bool DebugMode = false;

	/// <summary>
	/// InstallTargetScript copies these into the rig's pan, zoom and twist thresholds; they have no
	/// default, so they are 0 unless set in the inspector.
	/// </summary>
	public float StandalonePanThreshold;
	public float StandaloneZoomThreshold;
	public float StandaloneTwistThreshold;
	
	
	[Header("Filled In At Runtime")]
	public GameObject Reef;
	public MeshCollider ReefCollider;
	public Camera MyCam;

    /// <summary>
    /// Init creates this as a new object named CameraRig; FindMainCamera scans the tagged cameras
    /// only while it is still null.
    /// </summary>
    public GameObject MyCamRig;
	public InputController MyInputController;
	public AppController MyAppController;

	private bool isInitialized = false;
	private SmoothCamera smoothCam;

	[Header("Override - allows the component to be used in ANY scene")]
	public bool overrideSceneLock = false;

	/// <summary>
	/// InstallTargetScript sets this, and Update forwards overrideSceneLock to it each frame, so
	/// toggling the flag at runtime still reaches the rig.
	/// </summary>
	private	OverviewCameraRig	overviewCameraRig;

	public float CamDampTime = 25.0f;
	public float MaxCamSpeed = 1000.0f;

	[Header("Mobile")]
	public float CamZoomFactor = 0.01f;
	public float CamPanFactor = 0.07f;
	public float CamRotateFactor = 0.09f;
	public float CamTwistFactor = 0.2f;
	public float PanThreshold = 30.0f;
	public float ZoomThreshold = 2.0f;
	public float TwistThreshold = 30.0f;
	
	[Header("Standalone")]
	public float StandaloneCamZoomFactor = 0.2f;
	public float StandaloneCamPanFactor = 20.0f;
	public float StandaloneCamRotateFactor = 40.0f;
	public float StandaloneCamTwistFactor = 1.0f;
	
	[Header("Initial Cam Position")]
	[Range(1.0f, 3.0f)]
	public float CamCenterSizeFactor = 0.7f;

	[Range(-8.0f, 0.0f)]
	public float CamCenterUpShiftRatio = -1.5f;

	[Tooltip("affect camera initial position regardless of reef dimensions")]
	public Vector3 CamCenterViewOoffsets = new Vector3(0f,-0.6f, 0.1f);

	// ------------------------------------------------------------------------
	// Try to avoid the Awake function as many scripts take place at our functionality.  Might cause unpredictable results.
	// use instead the "LateAwake" Function, this way we guarantee everything has been set up before
	// accessing script in GameObject
	// ------------------------------------------------------------------------
	private void LateAwake ()
	{
		// Init calls this after three yielded frames. Both branches of the gate need the app
		// controller found by object name; only then are the InputController on this same object
		// and the camera fetched, and the camera published in the static
		// WbDivingController.mCamera.
		if (Debug.isDebugBuild) 
			Debug.Log (((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ":( LEVEL = " + Application.loadedLevelName + ")  Frame = " + Time.frameCount));

		GameObject appControllerGameObject = GameObject.Find ("App Controller");
		
		if(	appControllerGameObject != null){
			MyAppController = appControllerGameObject.GetComponent<AppController> ();
		}
		if ((MyAppController != null && MyAppController.appState == AppController.AppState.GuidanceTool) ||
		    (MyAppController != null && overrideSceneLock) ) {
			
			if (gameObject) {
				MyInputController = gameObject.GetComponent<InputController> ();
			}
			// Retrieve the main camera
			FindMainCamera ();
			WbDivingController.mCamera = MyCam;

		}
	}

	private void Update () 
	{
		if(overviewCameraRig){
			overviewCameraRig.overrideSceneLock = overrideSceneLock;
		}
	}


	private void FindMainCamera(){

		// Camera.main is the first guess; while no rig exists, the loop overwrites it with each
		// camera tagged MainCamera, so with several tagged cameras the last one in allCameras
		// wins.
		MyCam = Camera.main;
		
		if (MyCamRig == null) {
			
			// there were multiple cameras, so find the one that is tagged accordingly
			for (int i=0; i<Camera.allCamerasCount; i++) {
				if (Camera.allCameras [i].tag.Equals ("MainCamera")) {
					MyCam	= Camera.allCameras[i];
				}
			}
		}
	}
	
	// Use this for initialization
	private void Start () 
	{
		if (Debug.isDebugBuild) 
			Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ":( LEVEL = " + Application.loadedLevelName + ")  - Frame = " + Time.frameCount)));

		// Setup runs in a coroutine so it can wait frames before searching the scene.
		StartCoroutine(Init());
	}


	// ------------------------------------------------------------------------
	// InstallTargetScript
	// ------------------------------------------------------------------------
	private void InstallTargetScript (GameObject target)
	{
		if (target != null) {

			// An existing rig component is reused, so a second call does not stack duplicates. The
			// values below are copied once, so later changes here do not reach the rig, except
			// overrideSceneLock, which Update forwards.
			OverviewCameraRig OCRig = target.GetComponent<OverviewCameraRig> ();
			if (OCRig == null) {
				OCRig = target.AddComponent<OverviewCameraRig> ();
				if (Debug.isDebugBuild) 
					Debug.Log (((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Added OverviewCameraRig Component to object = " + target.name + "  - Frame=" + Time.frameCount));
				
			}
			overviewCameraRig = OCRig;

			OCRig.DebugMode			= DebugMode;
			OCRig.CamDampTime		= CamDampTime;
			OCRig.MaxCamSpeed		= MaxCamSpeed;

			OCRig.CamZoomFactor 	= StandaloneCamZoomFactor;
			OCRig.CamPanFactor   	= StandaloneCamPanFactor;
			OCRig.CamRotateFactor	= StandaloneCamRotateFactor;
			OCRig.CamTwistFactor 	= StandaloneCamTwistFactor;
			OCRig.PanThreshold   	= StandalonePanThreshold;
			OCRig.ZoomThreshold		= StandaloneZoomThreshold;
			OCRig.TwistThreshold	= StandaloneTwistThreshold;

			OCRig.CamCenterSizeFactor 	= CamCenterSizeFactor;
			OCRig.CamCenterUpShiftRatio	= CamCenterUpShiftRatio;
			OCRig.CamCenterViewOoffsets	= CamCenterViewOoffsets;

			// The scene references must be final before this call, which is why Init calls it only
			// after Reef, ReefCollider and MyCam are resolved.
			OCRig.Reef = Reef;
			OCRig.ReefCollider	= ReefCollider;
			OCRig.MyCam			= MyCam;
			OCRig.MyInputController	= MyInputController;
			OCRig.MyAppController	= MyAppController;

		} else if (Debug.isDebugBuild) {
			Debug.LogWarning ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": target was null")));
		}
	}

	// ------------------------------------------------------------------------
	// InstallRigidBody
	// ------------------------------------------------------------------------
	private void InstallRigidBody (GameObject target, float _mass, bool _doLockContraints, bool _isKinematic)
	{
		if (target != null) {
			
			Rigidbody rBody = target.GetComponent<Rigidbody> ();
			if (rBody == null) {
				rBody = target.AddComponent<Rigidbody> ();
			}
			rBody.mass 			= _mass;
			rBody.isKinematic 	= _isKinematic;
			
			// Gravity is always off. With _doLockContraints every position and rotation axis is
			// frozen; otherwise the body is free.
			rBody.useGravity 	= false;
			
			if (_doLockContraints) {
				rBody.constraints = RigidbodyConstraints.FreezePosition |
					RigidbodyConstraints.FreezeRotation;
			} else {
				rBody.constraints = RigidbodyConstraints.None;
			}
			rBody.interpolation = RigidbodyInterpolation.Interpolate;
			
			// High linear and angular drag make a free body, such as the camera rig, come to rest
			// quickly once forces stop.
			rBody.drag 			= 20.0f;
			rBody.angularDrag 	= 20.0f;
		} else if (Debug.isDebugBuild) {
			Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": target was null")));
		}
	}


	// ------------------------------------------------------------------------
	// AddSphereCollider
	// ------------------------------------------------------------------------
	private void AddSphereCollider (GameObject target, float radius)
	{
		if (target != null) {
			SphereCollider sc;
			// An existing collider is kept only if it is already a SphereCollider. Any other type
			// makes the cast throw, and that collider is destroyed and replaced. Destroy is
			// deferred to the end of the frame, so both colliders briefly coexist.
			Collider col = target.GetComponent<Collider>();
			if(col == null){
				sc	= target.AddComponent<SphereCollider>();
			}else{
				try{
					sc = (SphereCollider)col;
				}catch(System.InvalidCastException ex){
					if(ex.Data != null){
						Destroy(col);
						sc	= target.AddComponent<SphereCollider>();
					}else
						throw;
				}
			}

			sc.radius = radius;

		} else if (Debug.isDebugBuild) {
			Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": target was null")));
		}
	}

	private IEnumerator Init() {
		// Each zero-second wait resumes on a later frame, so LateAwake runs at least three frames
		// after Start, after other scripts have run their own Start.
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		yield return new WaitForSeconds(0f);
		
		
		LateAwake ();
		
		if (Debug.isDebugBuild) 
			Debug.Log (((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Added _onReefBundleLoaded Listener.  - Frame=" + Time.frameCount));
		
		if (Debug.isDebugBuild) 
			Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": - Frame = " + Time.frameCount)));
		
		if (Debug.isDebugBuild) 
			Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Start looking for Reef GameObject - Frame = " + Time.frameCount)));


		if ((MyAppController != null && MyAppController.appState == AppController.AppState.GuidanceTool) ||
			(MyAppController != null && overrideSceneLock)) {
			
			// ok, let's add the right scripts on the reef and our camera
			
			MyInputController.ChangeJoystickState(InputController.JoystickState.NONE);
			
			
			GameObject reefGameObjectParent = GameObject.Find	(Overview.STR_MAIN_MEDRES);
			if (reefGameObjectParent != null) {
				
				if (Debug.isDebugBuild) 
					Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Found Reef Parent. - Frame = " + Time.frameCount)));
				
				// appConfig may be null; the reef id test below checks it first.
				AppConfig appConfig = MyAppController.appConfigObject.GetComponent<AppConfig> ();
				
				// The array begins with the parent's own Transform, so a parent whose name
				// contains mr001 can match too.
				Transform[] tList	= reefGameObjectParent.transform.GetComponentsInChildren<Transform>();

				if(tList.Length > 0){
					if (Debug.isDebugBuild) 
						Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Reef Parent has " + tList.Length + " children- Frame = " + Time.frameCount)));

					foreach(Transform t in tList){
						
						// The loop takes the first transform whose name contains mr001 and stops.
						// For reef EG_MPN001 only its MeshCollider is captured and Reef is not
						// assigned, so Reef later falls back to the parent. Otherwise the match
						// gets a locked kinematic body of mass 100000, a new MeshCollider if it
						// lacks one, and becomes Reef.
						if(t.gameObject.gameObject.name.Contains ("mr001")){
							
							ReefCollider	= t.gameObject.GetComponent<MeshCollider> ();
							
							if(appConfig && appConfig.reefId == "EG_MPN001"){
								break;
							}else{
								InstallRigidBody (t.gameObject, 100000.0f, true, true);
								
								if(!ReefCollider){
									ReefCollider = t.gameObject.AddComponent<MeshCollider>();
									if (Debug.isDebugBuild) 
										Debug.LogWarning ("Had to add Collider to " + t.name +  "for reef " + appConfig.reefId + ". Make sure the mesh collider exists in the bundle");
								}
								
								Reef = t.gameObject;
								break;
							}
						}
					}
				}else if (Debug.isDebugBuild) {
					Debug.LogWarning ("The MedRes Mesh in the bundle " + reefGameObjectParent.name + " had no children. Something is wrong with the bundle.");
				}
				
				if(Reef != null){
					
					// This guarantees the chosen reef has a MeshCollider and a locked kinematic
					// body. Repeating InstallRigidBody on a child already set up just reapplies
					// the same values.
					MeshCollider mColl = Reef.GetComponent<MeshCollider>();
					if(mColl == null){
						mColl = Reef.AddComponent<MeshCollider>();
					}

					InstallRigidBody(mColl.gameObject, 100000.0f, true, true);
					
					ReefCollider	= mColl;
					
				} else if (Debug.isDebugBuild) {
					Debug.Log ("Could not find Reef 1/001* in " + reefGameObjectParent);
				}
				
				// if still the reef gameobject is null use the gameobject given
				
				
				if (Reef == null) {
					if (Debug.isDebugBuild) 
						Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Reef not found within children of ReefParent(" + reefGameObjectParent.name + ")")));
					
					// The fallback parent gets no collider or rigidbody here, and ReefCollider
					// keeps whatever the loop captured, possibly null.
					Reef	= reefGameObjectParent;
				}
				
				
				// ------------------------------------------------------------------------
				// Doing the setup here for main camera and related targets
				// ------------------------------------------------------------------------
				
				// ------------------------------------------------------------------------
				// Install SmoothCamera script on object Camera				
				SmoothCamera smoothCam = MyCam.gameObject.AddComponent<SmoothCamera>();
				
				
				// ------------------------------------------------------------------------
				// Install Target Script and Rigid Body
				MyCamRig = new GameObject("CameraRig");
				
				if (Debug.isDebugBuild) 
					Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Installed Target Script on " + MyCamRig.name + " - Frame = " + Time.frameCount)));
				
				// The rig is mass 10, unconstrained and non-kinematic, so physics moves it while
				// the drag of 20 slows it. The sphere of radius 8 gives it a volume to collide
				// with the reef's locked body.
				InstallRigidBody (MyCamRig, 10.0f, false, false);
				AddSphereCollider (MyCamRig, 8.0f);
				
				if (Debug.isDebugBuild) 
					Debug.Log ((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Added SmoothCam script on " + MyCam.gameObject.name + " - Frame = " + Time.frameCount)));
				
				WbDivingController.mCamera = MyCam;
				InstallTargetScript(MyCamRig);
				smoothCam.Target = MyCamRig;
				
				smoothCam.dampeningTime = 0.1f;
				smoothCam.angularDampening = 12.0f;	
				// ResetPosition snaps the camera onto the rig and zeroes its velocity before the
				// rig's own Init runs, so smoothing starts from rest.
				smoothCam.ResetPosition();
				
				// The rig's Init comes last, after every field it was given has been set.
				MyCamRig.GetComponent<OverviewCameraRig>().Init();
				
			} else {
				// Unlike the other logs, this error is written in every build.
				Debug.LogError((((this.GetType().Name) + " - " + System.Reflection.MethodBase.GetCurrentMethod () + ": Reef GameObject not Found!!!")));	
			}
		}
		yield return null;
	}
}




public class SmoothCamera : MonoBehaviour
{
    /// <summary>
    /// The transform of this object is eased toward Target; with no Target, TriggeredUpdate does
    /// nothing.
    /// </summary>
    public GameObject Target;
    Vector3 linearVelocity = Vector3.zero;
	private float angularVelocity;
	
    public bool useSmoothing = true;
    public float dampeningTime = 0.7f;
	public float angularDampening = 0.3f;
	
	private float lastFrameTime = Time.time;
	
	void Start()
	{
		// Refreshing the timestamp here makes the first rotation step measure from when the
		// component starts.
		lastFrameTime = Time.time;	
	}
	
	/// <summary>
	/// resets everything on cameras / targets to instant no movement states
	/// </summary>
	public void ResetPosition()
	{
		linearVelocity 	= Vector3.zero;
		lastFrameTime 	= Time.time;	
		
		if(Target){
			
			transform.position = Target.transform.position;
			transform.rotation = Target.transform.rotation;
		}
	}
	
	
    // trigger this once a frame
    public void TriggeredUpdate()
    {           
  
		// The component has no Update of its own, so other code must call this once per frame. The
		// rotation step depends on the time since the previous call.
		if (!Target)
        	return;
		
		if (useSmoothing) {
			// linearVelocity carries over between calls. dampeningTime is roughly the time needed
			// to reach the target; OverviewCameraSettings sets it to 0.1 s.
			transform.position = Vector3.SmoothDamp(transform.position, Target.transform.position, ref linearVelocity, dampeningTime);                
			// With angularDampening 12 and a 1/60 s frame, t = 0.2, so each call closes a fifth of
			// the remaining angle. Slerp clamps t at 1, so any gap over 1/12 s snaps the rotation.
			transform.rotation = Quaternion.Slerp(transform.rotation, Target.transform.rotation, angularDampening * (Time.time - lastFrameTime));
			
		} else {
			transform.position = Target.transform.position;
			transform.rotation = Target.transform.rotation;
		}
		
		
		// The stamp is stored after moving, so a long pause between calls yields a large t on the
		// next call and the rotation jumps straight to the target.
		lastFrameTime = Time.time;
    }
}
