/*
 * Drives an overview camera rig that orbits, pans and zooms around a reef mesh. Input events write
 * only to a separate target transform, desiredCameraLocation, and FixedUpdate then clamps that
 * target in height and distance, stops it short of passing through overview-layer geometry, and
 * moves the rigidbody toward it. A hidden, narrower camera copies the rigidbody pose for a frustum
 * test. When the reef bounds leave that frustum, recoverPosition is set, and the next step mirrors
 * the target back through the last good pose. Init must run before input or FixedUpdate, because
 * it creates the target object and the dummy camera and subscribes the listeners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

public class OverviewCameraRig : MonoBehaviour 
{
    /// <summary>
    /// Number of directions GetSphericalCastData casts per call, spread evenly over a sphere by
    /// GetSphereDirections.
    /// </summary>
    private const int sphericalCastRayCount = 64;
    /// <summary>
    /// Limit for the doubling search radius in GetMinDistancePointPair, which also seeds the
    /// closest-so-far distances there. Starting from 0.5, the loop casts with radii 1, 2, 4 … 1024
    /// and, because 1024 is still below this bound, one more time with 2048.
    /// </summary>
    private const int sphericalCastMaxRayRange = 1025;
    /// <summary>
    /// Distance TacticalFocus keeps between the camera target and the focus point, before the
    /// 4-unit lift is added.
    /// </summary>
    private const float tacticalFocusDistance = 40f;

    #region <Public Members>
	public bool DebugMode;
	
	public float CamDampTime;
	public float MaxCamSpeed; 
	
	/// <summary>
	/// Multiplies the zoom event's x value in OnZoom; the product is clamped to ±0.15 before use.
	/// </summary>
	public float CamZoomFactor;	
	/// <summary>
	/// Pan step multiplier in OnPan; it is further scaled by the target's distance to Reef divided
	/// by 150.
	/// </summary>
	public float CamPanFactor;			
	/// <summary>
	/// Multiplies one-finger rotate input into Euler degrees added to the target's angles in
	/// rotateAroundClampedX.
	/// </summary>
	public float CamRotateFactor; 
	/// <summary>
	/// Degrees of roll per unit of twist input in OnTwist.
	/// </summary>
	public float CamTwistFactor;
	
	/// <summary>
	/// Reef must be assigned whenever ReefCollider is not, because Init then adds a MeshCollider to
	/// it.
	/// </summary>
	public GameObject Reef;
	/// <summary>
	/// Its world bounds give ReefCenter, the height floor in FixedUpdate, the reset distance and
	/// the frustum test.
	/// </summary>
	public MeshCollider ReefCollider;
	public Camera MyCam;	
	public InputController MyInputController;	
	/// <summary>
	/// Input handling and FixedUpdate act only when this is set and either the app is in the
	/// GuidanceTool state or overrideSceneLock is true.
	/// </summary>
	public AppController MyAppController;

    #endregion

    #region --Class Members--
	
	/// <summary>
	/// Init freezes Z rotation on this body, and FixedUpdate moves it toward desiredCameraLocation.
	/// </summary>
	private Rigidbody myRigidBody;
	private GameObject DebugTarget001; //Touch raycast hit Point
	private GameObject DebugTarget002; //Rig Foot
	private GameObject DebugTarget003; //Camera Zoom Direction
	
	/// <summary>
	/// Target pose written by every input handler and followed by the rigidbody. It is created in
	/// Init, so handlers that run before Init have no target to write.
	/// </summary>
	private GameObject desiredCameraLocation;
	
	/// <summary>
	/// Screen position of the current single touch in pixels; it is zeroed when the touch is
	/// cancelled and is also the ray position used when a double touch starts.
	/// </summary>
	private Vector2 OriginalTouchLocation;
	private Vector2 OriginalDoubleTouchLocation;
	/// <summary>
	/// Orbit pivot, refreshed by UpdateRotationPivot from the screen-centre ray; a miss leaves the
	/// previous pivot in place.
	/// </summary>
	private Vector3 centerOfRotation;
	/// <summary>
	/// Pivot for twist; it is reset to ReefCenter when a double touch ends.
	/// </summary>
	private Vector3 centerOfTwistAndZoom;
		
	/// <summary>
	/// Home pose, recorded again on every SetReefPointToCenter.
	/// </summary>
	private Vector3 StartupPosition;
	private Quaternion StartupRotation;	
	
	/// <summary>
	/// SmoothCamera on MyCam; it is reset on each view reset and stepped every FixedUpdate while
	/// input is enabled.
	/// </summary>
	private SmoothCamera smoothCam;

    /// <summary>
    /// Hidden camera that copies the rig pose and serves only for the reef frustum test.
    /// </summary>
    private GameObject nonRenderingDummyCamObject;
    private Camera nonRenderingDummyCam;

	/// <summary>
	/// When true, input and movement work in any app state, provided MyAppController is set.
	/// </summary>
	public bool overrideSceneLock;
	
	private bool isDblTouchTriggered = false;
	/// <summary>
	/// Set when a single touch starts and cleared when it is cancelled.
	/// </summary>
	private bool isTouchTriggered = false;	
	
	/// <summary>
	/// Centre of the reef collider bounds, taken once in Init; until then it stays at the origin.
	/// </summary>
	private Vector3 ReefCenter = Vector3.zero;
	/// <summary>
	/// A pan event switches to pan mode when |x|+|y| exceeds this value; for example, (20, 15) sums
	/// to 35 and selects pan mode.
	/// </summary>
	public float PanThreshold = 30.0f;	
	/// <summary>
	/// A zoom event switches to zoom mode when |x| exceeds this value.
	/// </summary>
	public float ZoomThreshold = 2.0f;
	public float TwistThreshold = 30.0f;
	
	/// <summary>
	/// The active two-finger gesture, which holds until an event of another kind passes its own
	/// threshold; smaller events of the inactive kind are dropped.
	/// </summary>
	private enum DblTouchMode{
		ZoomMode,
		TwistMode,
		PanMode
	}
	
	/// <summary>
	/// Starting in pan mode means small pan events apply at once, while zoom needs one event above
	/// ZoomThreshold first.
	/// </summary>
	private DblTouchMode dblTouchMode = DblTouchMode.PanMode;
	
	private Vector3 velocity = Vector3.zero;
	/// <summary>
	/// Vector from the rig to the zoom pivot saved at touch start, or to the focus point in
	/// SetFocus; here it feeds only the debug marker placement.
	/// </summary>
	private Vector3 zoomDirection = Vector3.zero;
    #endregion
	
    /// <summary>
    /// Scales the reset distance computed in SetReefPointToCenter.
    /// </summary>
    public float CamCenterSizeFactor = 2.0f;
    /// <summary>
    /// The reset view looks at ReefCenter raised by this many times the reef's half-height.
    /// </summary>
    public float CamCenterUpShiftRatio = 1.0f;
    /// <summary>
    /// Added to the reset position after being scaled by the reset distance, so (0, -0.5, 0.1)
    /// moves it half that distance down and a tenth of it forward in world axes.
    /// </summary>
    public Vector3 CamCenterViewOoffsets = new Vector3(0.0f, -0.5f, 0.1f);

    /// <summary>
    /// Set when the reef leaves the dummy frustum. While set, zoom, pan and rotate input is
    /// ignored; the next FixedUpdate mirrors the target and clears it, and SetReefPointToCenter
    /// also clears it.
    /// </summary>
    private bool recoverPosition;
    /// <summary>
    /// Rigidbody pose captured each FixedUpdate before it moves; it is the mirror point for
    /// recovery and the start of the intersection ray.
    /// </summary>
    private Vector3 lastGoodPosition;
    private Quaternion lastGoodRotation;

    /// <summary>
    /// One hit from GetSphericalCastData: the hit point, its distance from the origin and its
    /// collider. The parameterless constructor leaves the collider null.
    /// </summary>
    public class SphericalRayCastResult
    {
        public SphericalRayCastResult()
        {
            point = new Vector3(0.0f, 0.0f, 0.0f);
            distance = 0.0f;
        }

        public SphericalRayCastResult(Vector3 _point, float _distance, Collider _collider)
        {
            point = _point;
            distance = _distance;
            collider = _collider;
        }

        public Vector3 point { set; get; }
        public float distance { set; get; }
        public Collider collider;
    }

    /// <summary>
    /// Wires the rig: it subscribes to input and the compass, makes sure the reef has a collider,
    /// creates the target object and the dummy camera, and schedules the first view reset.
    /// </summary>
    public void Init()
    {     
		MyInputController.On_Input += OnInput;
		myRigidBody = this.GetComponent<Rigidbody>();	
		
		// Freezing Z rotation keeps physics from rolling the camera.
		myRigidBody.constraints = RigidbodyConstraints.FreezeRotationZ;
		
		if(ReefCollider)
			ReefCenter = ReefCollider.bounds.center;
		else	
		{
            if(Debug.isDebugBuild)
                Debug.LogError(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": no collider set on MediumRes Mesh. Check if the bundle has been prepared properly.");

            myRigidBody.Sleep();
			// Reef must be non-null here, since the collider is added to it.
			ReefCollider = Reef.AddComponent<MeshCollider>();
		  
		    if(!ReefCollider)
            {
				if(Debug.isDebugBuild)
					Debug.LogError("Could not add collider at runtime!!!!");	
			}
            else if(Debug.isDebugBuild)
                    Debug.LogWarning("Had to add Mesh collider to MediumRes Reef Object at runtime!!! -> Bad for performance, please add it at bundling time.");
            
            myRigidBody.WakeUp();
			ReefCenter = ReefCollider.bounds.center;
		}		
		
		// Three coloured marker spheres show the touch hit, the rig foot and half the zoom vector.
		// Their colliders are destroyed so the markers take no part in physics.
		if(DebugMode)
        {   
            if(Debug.isDebugBuild)
                Debug.LogWarning(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": Debug Mode");
			
			DebugTarget001 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			DebugTarget001.name = "TouchTarget";
			DebugTarget001.transform.position = ReefCenter;	
			DebugTarget001.transform.localScale = new Vector3(10f,10f,10f);
			DebugTarget001.renderer.material.color = new Color(1,0,0,1);
			Destroy(DebugTarget001.collider);
			
			DebugTarget002 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			DebugTarget002.name = "RigTarget";
			DebugTarget002.transform.position = myRigidBody.position;
			DebugTarget002.transform.localScale = new Vector3(8f,10f,10f);
			DebugTarget002.renderer.material.color = new Color(0,0,1,1);
			Destroy(DebugTarget002.collider);
			DebugTarget002.renderer.castShadows = false;
			DebugTarget002.renderer.receiveShadows = false;
			
			DebugTarget003 = GameObject.CreatePrimitive(PrimitiveType.Sphere);
			DebugTarget003.name = "CheckPoint";
			DebugTarget003.transform.position = ReefCenter;
			DebugTarget003.transform.localScale = new Vector3(5f,5f,5f);
			DebugTarget003.renderer.material.color = new Color(0,1,0,1);
			Destroy(DebugTarget003.collider);
		} 
		
		// The target starts at the rig's own pose, so FixedUpdate sees no difference until input
		// or the delayed reset moves it.
		desiredCameraLocation = new GameObject();
		desiredCameraLocation.name = "DesiredCameraLocation";
		lastGoodPosition = this.transform.position;
		lastGoodRotation = this.transform.rotation;
		desiredCameraLocation.transform.position = this.transform.position;
		desiredCameraLocation.transform.rotation = this.transform.rotation;		
		
		// Clicking the compass north arrow resets the view to the default overview.
		CompassController.AddOnNorthArrowClickedListener(OnResetCameraPosition);
		
		// Low sleep thresholds keep the body awake during slow final approaches.
		myRigidBody.sleepAngularVelocity = 0.05f;
		myRigidBody.sleepVelocity = 0.05f;	
		myRigidBody.detectCollisions = true;
		
		smoothCam = MyCam.GetComponent<SmoothCamera>();
		if(!smoothCam)
        {
			if(Debug.isDebugBuild)
				Debug.LogError("SMOOTHCAM==NULL!");
		} 
        else
			smoothCam.ResetPosition();

        //Here we set-up the dummy camera, which has the same attributes as the real camera with a smaller FOV
        //we just use it for in-frustum testing
        nonRenderingDummyCamObject = new GameObject("nonRenderingDummyCamObject");
        nonRenderingDummyCam = nonRenderingDummyCamObject.AddComponent<Camera>();
        // Unity's fieldOfView is vertical; with the real camera at 60 degrees the dummy gets 48.
        // The narrower frustum loses the reef bounds before the rendered view does, so recovery
        // starts while the reef is still on screen.
        nonRenderingDummyCam.fieldOfView = MyCam.fieldOfView - 12; //Note FOV width x height!
        nonRenderingDummyCam.nearClipPlane = MyCam.nearClipPlane;
        nonRenderingDummyCam.farClipPlane = MyCam.farClipPlane;
        // int.MinValue sets only bit 31, so layer 31 is the only one in the mask.
        nonRenderingDummyCam.cullingMask = int.MinValue; //camera isn't needed to culle itme...
        nonRenderingDummyCam.clearFlags = CameraClearFlags.Nothing;  

        // The first reset waits a short delay, run as a coroutine so Init returns at once.
        StartCoroutine(DelayedViewReset());
	}
	
	/// <summary>
	/// Unsubscribes both listeners so no events reach a destroyed rig.
	/// </summary>
	public void OnDestroy()
	{
		if(MyInputController)
			MyInputController.On_Input -= OnInput;
		
		CompassController.RemoveOnNorthArrowClickedListener(OnResetCameraPosition);

        if(Debug.isDebugBuild)
            Debug.Log("Overview Camera rig --------------- DESTROYED!");
        
    }
	
	/// <summary>
	/// After 0.1 seconds the camera is placed at the default view and the loading screen is hidden.
	/// A GameObject named LoadingScreen with SetRandomFullscreenImage must exist.
	/// </summary>
	private IEnumerator DelayedViewReset()
    {
        yield return new WaitForSeconds(0.1f);
        
        if(Debug.isDebugBuild)
            Debug.Log("Reset view Angle.");

		SetReefPointToCenter(CamCenterViewOoffsets);
		
		GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Hide();
		yield return null;
	}
	
	/// <summary>
	/// Routes input events to the gesture handlers under the same app-state gate as FixedUpdate.
	/// Touch start and cancel events pass even during recovery, while zoom, pan and rotate are
	/// dropped then.
	/// </summary>
	private void OnInput(object source, InputEventArgs ieA)
	{
		if ((MyAppController != null 
		     && MyAppController.appState == AppController.AppState.GuidanceTool) 
		    || (MyAppController != null 
		    		&& overrideSceneLock))
		{
			switch(ieA.action)
			{
			case TAG_ACTION.ZOOM :
			{				
				if(!recoverPosition)
				{
					// For example, in pan mode a zoom value of 1.5 is ignored, while 2.5 switches
					// to zoom mode and is applied.
					if(Mathf.Abs(ieA.val.x) > ZoomThreshold )
							dblTouchMode = DblTouchMode.ZoomMode;			
							
					if(dblTouchMode == DblTouchMode.ZoomMode)
						OnZoom(ieA.val);
				}
			} break;			
			case TAG_ACTION.PAN :
			{				
				if(!recoverPosition)
				{
					if(Mathf.Abs(ieA.val.x) + Mathf.Abs(ieA.val.y)  > PanThreshold )
						dblTouchMode = DblTouchMode.PanMode;			
					
					if(dblTouchMode == DblTouchMode.PanMode)
						OnPan(ieA.val);
				}
			} break;			
			case TAG_ACTION.ROTATE :
			{
				// One-finger rotate does not depend on the two-finger mode.
				if(!recoverPosition)
					OnRotate(ieA.val,ieA.pos);
			} break;				
			case TAG_ACTION.MOVE :
			break;
			case TAG_ACTION.CLICKTOUCH :
				OnClickTouch(ieA.val);
			break;
			case TAG_ACTION.CANCEL_CLICKTOUCH :
				OnClickTouchCancel(ieA.val);
			break;			
			case TAG_ACTION.DOUBLE_CLICKTOUCH :
				OnDoubleClickTouch(ieA.val);
			break;
			case TAG_ACTION.CANCEL_DOUBLE_CLICKTOUCH :	
				OnCancelDoubleClickTouch(ieA.val);
			break;
			case TAG_ACTION.INVALID :
			break;
			default:
			break;
			}		
		}
	}
	
	/// <summary>
	/// Compass listener. If Reef is unassigned, Init is called first.
	/// </summary>
	public void OnResetCameraPosition()
	{
        if(!Reef)
            Init();

        SetReefPointToCenter(CamCenterViewOoffsets);
	}	
	
	/// <summary>
	/// Stores the vector from the rig to the zoom pivot, then refreshes the orbit pivot from the
	/// screen centre.
	/// </summary>
	private void SaveZoomVector()
	{
		zoomDirection = centerOfTwistAndZoom - this.transform.position;
		UpdateRotationPivot();
	}
	
	/// <summary>
	/// Picks the twist and zoom pivot by casting a ray at the stored single-touch position,
	/// converted to viewport coordinates; for example, (540, 960) on a 1080×1920 screen gives (0.5,
	/// 0.5). A miss falls back to ReefCenter.
	/// </summary>
	private void OnDoubleClickTouch(Vector2 _doubleTouchStartCenter)
	{
		OriginalDoubleTouchLocation = _doubleTouchStartCenter;
		
		if(DebugMode && Debug.isDebugBuild)
			Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": DBLTOUCH STARTED - POS = " + OriginalDoubleTouchLocation.ToString());			
		
		float distance = 0.0f;
		centerOfTwistAndZoom = HitPointOnReefFromScreen(OriginalTouchLocation.x/Screen.width, OriginalTouchLocation.y/Screen.height, out distance);
		if(distance == float.PositiveInfinity)
			centerOfTwistAndZoom = ReefCenter;
		
		SaveZoomVector();
	}
	
	/// <summary>
	/// Ends a double touch, returning the twist pivot to ReefCenter.
	/// </summary>
	private void OnCancelDoubleClickTouch(Vector2 _doubleTouchStartCenter)
	{
		OriginalDoubleTouchLocation = Vector2.zero;	
		centerOfTwistAndZoom = ReefCenter;
		
		if(DebugMode && Debug.isDebugBuild)
			Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": DBLTOUCH ENDED - POS = " + OriginalTouchLocation.ToString());			
		
		isDblTouchTriggered = false;
	}
	
	/// <summary>
	/// Starts a single touch: it stores its position, updates the orbit pivot and makes that pivot
	/// the twist and zoom centre too.
	/// </summary>
	private void OnClickTouch(Vector2 _startPos)
	{
		OriginalTouchLocation = _startPos;
		
		if(DebugMode && Debug.isDebugBuild)
			Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": TOUCH STARTED - POS = " + OriginalTouchLocation.ToString());	
		
		UpdateRotationPivot();
		// If the centre ray missed, this copies the previous orbit pivot.
		centerOfTwistAndZoom = centerOfRotation;
		
		SaveZoomVector();
		
		isTouchTriggered = true;
	}
	
	/// <summary>
	/// A return of Vector3.zero is treated as a miss and keeps the old pivot, so a real hit exactly
	/// at the origin is ignored as well.
	/// </summary>
	private void UpdateRotationPivot()
	{
		float distance = 0.0f;
		Vector3 pos = HitPointOnReefFromScreenCenter(out distance);
		if(pos != Vector3.zero)
			centerOfRotation = pos;
	}
	
	private void OnClickTouchCancel(Vector2 _startPos)
	{
		OriginalTouchLocation = Vector2.zero;
		
		if(DebugMode && Debug.isDebugBuild)
			Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": TOUCH ENDED - POS = " + OriginalTouchLocation.ToString());			
		
		isTouchTriggered = false;
	}
	
	/// <summary>
	/// Teleports the rig to a default view in front of and above the reef, scaled to its size, and
	/// resets the smoothing, the recovery state and the last good pose.
	/// </summary>
	private void SetReefPointToCenter(Vector3 offsets)
	{
        float sizeF_x  = 1000.0f;
        float sizeF_y  = 200.0f;
        float sizeF_z  = 1000.0f;

        if(!Reef)
            Init();

        if(Debug.isDebugBuild)
            Debug.Log( GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ":reset view to center position." );
        
        if(ReefCollider)
        {
            // Each extent is divided by its own constant and the largest result wins. For extents
            // (100, 33, 50) this gives 173.2, 100 and 86.6, and with CamCenterSizeFactor 2 the
            // multiplier becomes 2 × 1.6666 × 173.2 ≈ 577.3. Without a collider the 1000 default
            // gives 3333.2.
            sizeF_x  = ReefCollider.bounds.extents.x/0.5773f;
            sizeF_y  = ReefCollider.bounds.extents.y/0.33f;
            sizeF_z  = ReefCollider.bounds.extents.z/0.5773f;
        }
        float distanceMultiplier = CamCenterSizeFactor * 1.6666f * Mathf.Max(Mathf.Max(sizeF_x, sizeF_y), sizeF_z);
        if(DebugMode && Debug.isDebugBuild)
            Debug.Log( GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": -->  distanceMultiplier = " + distanceMultiplier.ToString() );

        // A missing reef is logged and reported as a system error, but the method goes on.
        if(!Reef)
        {
            if(Debug.isDebugBuild)
                Debug.LogError("OverviewCameraRig.cs::SetReefPointToCenter(): NO REEF!");
            
            FlurryEvents.SystemError("OverviewCameraRig", "Critical", "OverviewCameraRig.cs::SetReefPointToCenter(): NO REEF!");
        }

        if(!desiredCameraLocation && Debug.isDebugBuild)
                Debug.LogError("NO DesiredCameraLocation!");

        if(Reef || desiredCameraLocation)
        {
            // Subtracting camCenterOffset × up × 5 lifts the position by five times the collider
            // centre's height; a centre at y = 10 adds 50 along the reef's up axis.
            float camCenterOffset =  -ReefCollider.bounds.center.y;
            // With reef axes equal to world axes, d = 577.3, centre y = 10 and the default
            // offsets, y = 10 − 577.3 + 50 − 288.65 ≈ −806. The floor on the next line then lifts
            // it to 100.
            Vector3 adjustedCamCeneter3DPos = ReefCenter + distanceMultiplier * Reef.transform.forward
                                                         - distanceMultiplier * Reef.transform.up
                                                         - camCenterOffset * Reef.transform.up * 5f
                                                         + distanceMultiplier * offsets;
                                            
            // The reset position never sits below world height 100.
            adjustedCamCeneter3DPos.y = Mathf.Max(adjustedCamCeneter3DPos.y, 100f);
                                            
            desiredCameraLocation.transform.position = adjustedCamCeneter3DPos;
            desiredCameraLocation.transform.LookAt(ReefCenter + Vector3.up * CamCenterUpShiftRatio * ReefCollider.bounds.extents.y);
        }
        if(DebugMode && Debug.isDebugBuild)
            Debug.Log( GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": -->  " + desiredCameraLocation.transform.position.ToString() );

		// Clearing velocities and setting position and rotation directly makes the reset an
		// instant jump with no leftover motion.
		myRigidBody.velocity = Vector3.zero;
		myRigidBody.angularVelocity = Vector3.zero;			
		
		myRigidBody.position = desiredCameraLocation.transform.position;
		myRigidBody.rotation = desiredCameraLocation.transform.rotation ;

        // The dummy camera must match the new pose so the next frustum test uses it.
        this.nonRenderingDummyCam.transform.position = myRigidBody.position;
        this.nonRenderingDummyCam.transform.rotation = myRigidBody.rotation;

		if(smoothCam)
        {
			smoothCam.ResetPosition();
			smoothCam.TriggeredUpdate();
		}
        else if(Debug.isDebugBuild)
                Debug.Log( GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": smoothCam component was null!");

		
		// Recording these poses makes the next recovery step mirror about the reset pose instead
		// of an older one.
		StartupPosition = desiredCameraLocation.transform.position;
		lastGoodPosition = desiredCameraLocation.transform.position;
		lastGoodRotation = desiredCameraLocation.transform.rotation;
		StartupRotation = desiredCameraLocation.transform.rotation ;
		
		recoverPosition = false;

	}

    private float getDistanceFactorForPanning(Transform referenceObj)
    {
        Vector3 direction = referenceObj.forward; //init direction... can also be done in the for loop!
        int numberOfTestVectorsPerPlane = 4;
        float degreePerSegment = 360f / numberOfTestVectorsPerPlane;
        float anglePerSegmentRad = Mathf.Deg2Rad * degreePerSegment;
        Vector3[] testVectorArray = new Vector3[numberOfTestVectorsPerPlane * 3]; //three planes

        int cursor = 0;

        for(int i = 0; i < numberOfTestVectorsPerPlane; i++)
        {
            testVectorArray[(i) + (cursor * numberOfTestVectorsPerPlane)] = Quaternion.Euler(new Vector3(degreePerSegment * i, 0, 0)) * direction;
        }

        cursor = 1;

        for(int i = 0; i < numberOfTestVectorsPerPlane; i++)
        {
            testVectorArray[(i) + (cursor * numberOfTestVectorsPerPlane)] = Quaternion.Euler(new Vector3(0f, degreePerSegment * i, 0)) * direction;
        }

        cursor = 2;

        for(int i = 0; i < numberOfTestVectorsPerPlane; i++)
        {
            testVectorArray[(i) + (cursor * numberOfTestVectorsPerPlane)] = Quaternion.Euler(new Vector3(0f, 0f, degreePerSegment * i)) * direction;
        }

        //TESTDRAW
        cursor = 0;
        for(int i = 0; i < numberOfTestVectorsPerPlane; i++)
        {
           Debug.DrawLine(referenceObj.position, referenceObj.position + testVectorArray[(i) + (cursor * numberOfTestVectorsPerPlane)] * 20f);
            Debug.Log(testVectorArray[i]);
        }

        return 0.0f;
    }
	
	/// <summary>
	/// Moves the target along its own right and up axes, scaled by its distance to the Reef
	/// transform over 150. At 300 units the factor is 2, so arg (10, 0) with CamPanFactor 0.5 moves
	/// it 10 units right.
	/// </summary>
	private void OnPan(Vector3 arg)
	{
        float distanceNormalizationFactor = Vector3.Distance(desiredCameraLocation.transform.position, Reef.transform.position) / 150f;

		float xDistanceFactor = distanceNormalizationFactor ;
		float yDistanceFactor = distanceNormalizationFactor ;
	    desiredCameraLocation.transform.position += xDistanceFactor
	    											            * desiredCameraLocation.transform.right
			                                                    * CamPanFactor * arg.x
			                                                    + yDistanceFactor
			                                                    * desiredCameraLocation.transform.up 	
			                                                    * CamPanFactor *  arg.y;

		if(DebugMode && Debug.isDebugBuild)
            Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": PAN = " + arg.ToString());	
	}
	
	/// <summary>
	/// Casts from MyCam through viewport coordinates in 0..1 against the overview layer only. On a
	/// miss the distance is infinity and ReefCenter is returned.
	/// </summary>
	private Vector3 HitPointOnReefFromScreen(float _rayPosOnScreenX, float _rayPosOnScreenY, out float distance)
	{	
		RaycastHit hit;
		hit = new RaycastHit();
		Ray ray = MyCam.ViewportPointToRay(new Vector3(_rayPosOnScreenX, _rayPosOnScreenY, 0));
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER)))	
		{		
			distance = hit.distance;        
			
			if(DebugMode && Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": Calculated hit distance = " + distance);
			
			return hit.point;
		}
		distance = Mathf.Infinity;
		return ReefCenter;
	}
	
	/// <summary>
	/// Same cast through the viewport centre, but a miss returns Vector3.zero, which callers treat
	/// as "no hit".
	/// </summary>
	private Vector3 HitPointOnReefFromScreenCenter(out float distance)
	{
		RaycastHit hit;
		hit = new RaycastHit();		
		Ray ray = MyCam.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER)))	
		{		
			distance = hit.distance;        
			
			if(DebugMode && Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": Calculated hit distance = " + distance);
			
			return hit.point;
		}
		distance = Mathf.Infinity;
		return Vector3.zero;
	}
	
	/// <summary>
	/// Moves the target along its forward axis by a step scaled to the distance of the surface
	/// under the screen centre; a positive amount moves it backward. For an amount of 0.15 and a
	/// hit at 200, the step is min(max(192, 20), 800) × 0.15 = 28.8. A hit at 10 gives 3, and
	/// anything beyond 808 is capped at 120.
	/// </summary>
	private void OnZoom(Vector3 arg)
	{   
        // Base Zoom adjustment
		float camZoomAmount = CamZoomFactor * arg.x ;   

        // Zoom is made more conservative with this method.
		camZoomAmount = Mathf.Clamp(camZoomAmount, -0.15f, 0.15f);
		
        // Approximating the distance to hit-point after zoom.
		float distance = 1000.0f;
        // Only the distance is used here; on a miss it falls back to the target's distance from
        // ReefCenter.
        HitPointOnReefFromScreen(0.5f, 0.5f, out distance);
        if(distance == Mathf.Infinity)
        {
            distance = (desiredCameraLocation.transform.position - ReefCenter).magnitude;
        }
        
        // Multiplier to zoom factor on more zoomed in position. 
        desiredCameraLocation.transform.position -=  Mathf.Min(Mathf.Max(distance - 8.0f, 20.0f), 800.0f) * camZoomAmount * desiredCameraLocation.transform.forward;
		
		if(DebugMode)
        {
			if(Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": ZOOM: Amount = " + arg.x + "    ScreenPosX = " + arg.y + "   ScreenPosY = " + arg.z);	
			
			if(Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": HitLocation = " + centerOfTwistAndZoom + " HIT Distance = ");	
			
			DebugTarget001.transform.position = centerOfTwistAndZoom;		
			Debug.DrawLine(desiredCameraLocation.transform.position, centerOfTwistAndZoom, Color.red,45);
			
			if(Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": ZOOMOBJ: CurrentPos=" + this.transform.position.ToString() +  "    DesiredPos="  + desiredCameraLocation.transform.position.ToString()  +  "    MoveVector = " + zoomDirection.magnitude);			
		}
	}
	
	/// <summary>
	/// Rotates point about pivot by angle: the offset is rotated, then the pivot is added back.
	/// </summary>
	private Vector3 rotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle)
    {
		return angle * (point - pivot) + pivot;
	}
	
	/// <summary>
	/// Adds euler to the transform's angles with pitch held between 1 and 86 degrees, then orbits
	/// the old position about pivot by the change in forward direction. eulerAngles.x reads 0..360,
	/// so 80 + 10 = 90 becomes 86, while 5 − 10 = −5 or any value above 270 (pitched upward)
	/// becomes 1.
	/// </summary>
	private void rotateAroundClampedX(Transform trans, Vector3 pivot, Vector3 euler)
    {
        Vector3 oldPos = trans.position;                                      
        Vector3 direction = trans.forward;                                    
        Quaternion oldRot = trans.rotation;                                     
                                                                                
        trans.position = pivot;                                                 
        Vector3 tmpEuler = trans.eulerAngles;                                 
        tmpEuler += euler;                                                        
        float tmpX = tmpEuler.x;                                                  
                                                                                
        if (tmpX < 1 || tmpX > 270)
        {                        
            tmpX = 1;                                                           
        }
        else if (tmpX > 86 && tmpX <= 270)
        {                                                
            tmpX = 86;                                                          
        }                                                                       
                                                                                
        Vector3 newEuler = new Vector3(tmpX, tmpEuler.y, tmpEuler.z);         
        trans.eulerAngles = newEuler;                                         
                                                                                
        // FromToRotation takes the shortest arc between the old and new forward vectors, and the
        // position is swung about the pivot by that same arc.
        Quaternion q = Quaternion.FromToRotation(direction, trans.forward);   
        trans.position = rotatePointAroundPivot(oldPos, pivot, q);            
    }
	
	/// <summary>
	/// Orbits the target about centerOfRotation, then checks the path from the old position to the
	/// new one, extended by 8.5. If that path hits overview geometry, the orbit is redone from the
	/// saved pose, scaled by min((hitDistance − 8) × 0.01, 1). A hit at 58 halves the step, and
	/// below 8 the factor turns negative.
	/// </summary>
	private void OnRotate(Vector3 arg, Vector3 pos)
    {
        //Save last good Position, since it could be occluded
        Vector3 posSaved = desiredCameraLocation.transform.position;
        Quaternion rotSaved = desiredCameraLocation.transform.rotation;

        rotateAroundClampedX(desiredCameraLocation.transform, centerOfRotation, new Vector3(arg.x * CamRotateFactor , arg.y * CamRotateFactor, 0)); //orbit
        // Roll is zeroed after the orbit so the horizon stays level.
        desiredCameraLocation.transform.eulerAngles = new Vector3(desiredCameraLocation.transform.eulerAngles.x, desiredCameraLocation.transform.eulerAngles.y, 0);

        RaycastHit hit = new RaycastHit();
        Ray ray = new Ray(posSaved, (desiredCameraLocation.transform.position - posSaved).normalized);

        if (Physics.Raycast(ray, out hit, (desiredCameraLocation.transform.position - posSaved).magnitude + 8.5f, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER)))
        {
            desiredCameraLocation.transform.position = posSaved;
            desiredCameraLocation.transform.rotation = rotSaved;
            rotateAroundClampedX(desiredCameraLocation.transform, centerOfRotation, new Vector3(arg.x * CamRotateFactor * Mathf.Min((hit.distance - 8.0f) * 0.01f, 1.0f), arg.y * CamRotateFactor * Mathf.Min((hit.distance - 8.0f) * 0.01f, 1.0f), 0)); //orbit
            desiredCameraLocation.transform.eulerAngles = new Vector3(desiredCameraLocation.transform.eulerAngles.x, desiredCameraLocation.transform.eulerAngles.y, 0);
        }
		
		if(DebugMode)
        {
			if(Debug.isDebugBuild)
				Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": ROTATE(one finger) ARG = " + arg.ToString()  + "    POS = " +  pos.ToString());			
			
			DebugTarget001.transform.position = centerOfRotation;		

			Debug.DrawLine(desiredCameraLocation.transform.position, centerOfRotation, Color.red,5);

		}
	}
	
	/// <summary>
	/// Rolls the target about its own forward axis around the twist pivot.
	/// </summary>
	private void OnTwist(Vector3 arg)
    {
		desiredCameraLocation.transform.RotateAround(centerOfTwistAndZoom,desiredCameraLocation.transform.forward, -arg.x * CamTwistFactor);//orbit around
		
		if(DebugMode)
        {
			if(Debug.isDebugBuild)
                Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": TWIST: arg.x = "  + arg.x.ToString() + "    TwistFactor = " +  CamTwistFactor.ToString());			
			
			DebugTarget001.transform.position = centerOfTwistAndZoom;		

			Debug.DrawLine(desiredCameraLocation.transform.position, centerOfTwistAndZoom, Color.red,5);
		}
	}

    /// <summary>
    /// Builds unit vectors on a golden-angle spiral: y is spaced evenly from −1 + off/2 to 1 −
    /// off/2, r is the radius of that latitude circle, and each step turns by about 2.4 radians.
    /// For 64 directions, off = 0.03125 and the first y is −0.984375. Zero directions give an empty
    /// array.
    /// </summary>
    private Vector3[] GetSphereDirections(int numDirections)
    {
        Vector3[] dirs = new Vector3[numDirections];
        double inc = System.Math.PI * (3 - System.Math.Sqrt(5)); 
        float off = 2f / numDirections; 

        foreach (var k in Enumerable.Range(0, numDirections))
        {
            var y = k * off - 1 + off / 2;        
            var r = System.Math.Sqrt(1 - y * y);  
            var phi = k * inc;                    
            var x = (float)(System.Math.Cos(phi) * r);
            var z = (float)(System.Math.Sin(phi) * r);
            dirs[k] = new Vector3(x, y, z);
        }
        return dirs;
    }

    /// <summary>
    /// Casts one ray per sphere direction up to range against the layer mask lm and keeps only the
    /// hits, in direction order; rays that miss add nothing.
    /// </summary>
    public List<SphericalRayCastResult> GetSphericalCastData(Vector3 origin, float range, int lm)
    {
        List<SphericalRayCastResult> sphericalCastResult = new List<SphericalRayCastResult>();

        Vector3[] castDirections = GetSphereDirections(sphericalCastRayCount);

        foreach(Vector3 v3 in castDirections)
        {
            if(Debug.isDebugBuild)
                Debug.DrawRay(origin, v3, Color.yellow, 5000f);

            RaycastHit hit;
            if(Physics.Raycast(origin, v3,out hit,range, lm))
            {
                if(Debug.isDebugBuild)
                    Debug.Log("Add Hit to List - Collider = " + hit.collider.name);

                SphericalRayCastResult rayHit = new SphericalRayCastResult(hit.point, hit.distance, hit.collider);
                sphericalCastResult.Add(rayHit);
            }
        }

        return sphericalCastResult;
    }

    /// <summary>
    /// Doubles the search radius until any hit's collider name equals ReefCollider's, then returns
    /// the two nearest reef hits. Both outputs are zero when nothing is found, and point2 is zero
    /// when there is only one.
    /// </summary>
    private void GetMinDistancePointPair(Vector3 target, out Vector3 point1, out Vector3 point2)
    {
        bool gotVal = false;
        float range = 0.5f;
        List<SphericalRayCastResult> raycastResult = new List<SphericalRayCastResult>();
        
        // increase search radius until suitable collider was hit.
        while((range < sphericalCastMaxRayRange) && !gotVal)
        {
            // increase search radius
            range = range * 2;

            // get collider hit info of spherical ray casting in 64 directions
            raycastResult = GetSphericalCastData(target, range, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER) );

            if(raycastResult.Count > 0)
            {
                if(Debug.isDebugBuild)
                    Debug.Log("GOT HIT increased Radius = "  + range);

                foreach(SphericalRayCastResult ray in raycastResult)
                {
                    if(ray.collider.name == ReefCollider.name)
                    {
                        if(Debug.isDebugBuild)
                            Debug.Log("Hit on Collider " + ray.collider.name);

                        gotVal = true;
                        break;
                    }
                }
            }
        }

        //next up: find two closest hit points for next target focus location
        if(!gotVal)
        {
            Debug.Log("NO HIT!");
            point1 = Vector3.zero;
            point2 = Vector3.zero;
            return;
        }

        // A single result must be the reef hit, since gotVal was set only by a name match.
        if(raycastResult.Count == 1)
        {
            if(Debug.isDebugBuild)
                Debug.Log("ONE HIT!");
            point1 = raycastResult[0].point;
            point2 = Vector3.zero;
        }
        else
        {
            if(Debug.isDebugBuild)
                Debug.Log("Multiple HITs! Searching for closest two");
            // The insertion keeps dist1 ≤ dist2: distances 5, 3, 4 give (5, cap), then (3, 5),
            // then (3, 4). If only one reef hit is found among several, temp2 stays zero, which
            // TacticalFocus reads as a single hit.
            float dist1 = sphericalCastMaxRayRange;
            float dist2 = sphericalCastMaxRayRange;
            Vector3 temp1 = new Vector3(), temp2 = new Vector3();

            foreach(SphericalRayCastResult ray in raycastResult)
            {
                if(ray.collider.name == ReefCollider.name && ray.distance < dist2)
                {
                    if(ray.distance < dist1)
                    {
                        temp2 = temp1;
                        dist2 = dist1;
                        temp1 = ray.point;
                        dist1 = ray.distance;
                    }
                    else
                    {
                        temp2 = ray.point;
                        dist2 = ray.distance;
                    }
                }
            }
            point1 = temp1;
            point2 = temp2;
            if(Debug.isDebugBuild)
                Debug.Log("Two Closest Hits = " + point1.ToString() + "    " + point2.ToString());
        }
    }

    /**
     * Searches for the closest hit points on the reef around the point of focus and places the camera
     * at a fixed distance from the focus target, looking at it.
     */
    public void TacticalFocus(Vector3 focusTarget)
    {
        //search for a ray-hit on surface of collider that is within search radius (if non, increase radius and search again)
        Vector3 pointHit1 = new Vector3(0,0,0); 
        Vector3 pointHit2 = new Vector3(0,0,0);
        Vector3 targetPoint = new Vector3(0,0,0);

        GetMinDistancePointPair(focusTarget, out pointHit1, out pointHit2);

        if(pointHit2 == Vector3.zero)// if we only hit one place, that means that we are probably too close to the focus target on its surface
        {
            if(pointHit1 == Vector3.zero)// we got nothing
            {
                // Fallbacks: a ray from the rig toward the focus, then one straight down from 5000
                // above it. If both miss, targetPoint stays at the origin.
                Vector3 origin = myRigidBody.transform.position;
                Vector3 direction = (focusTarget - origin).normalized;
                RaycastHit hit = new RaycastHit();
                int lm = 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER);
                if(Physics.Raycast(origin, direction, out hit, 10000f, lm))
                {
                    targetPoint = hit.point;
                }

                else
                {
                    origin = focusTarget + Vector3.up * 5000;
                    direction = Vector3.down;
                    if(Physics.Raycast(origin, direction, out hit, 10000f, lm))
                    {
                        targetPoint = hit.point;
                    }

                    else
                    {
                        if(Debug.isDebugBuild)
                            Debug.LogWarning("NO RAYCAST HITS!!!!!");
                    }
                }
            }
            else
            {
                targetPoint = pointHit1;
            }
        }
        else
        {
            // The midpoint of the two nearest surface hits.
            targetPoint = (pointHit1 + pointHit2)/2;
        }

        // The camera goes 40 units from the focus on the side away from the surface point, plus 4
        // up. With the focus at the origin and the point at (0, −10, 0), the target becomes (0,
        // 44, 0) looking down. Only the target changes; FixedUpdate moves the rig.
        Vector3 vectorTargetToCenter = (targetPoint - focusTarget).normalized;
        Vector3 positionTarget = -(vectorTargetToCenter * tacticalFocusDistance) + focusTarget + Vector3.up *4; //Raised above ground to not clip with terrain

        Vector3 Dir = focusTarget - positionTarget;
        Quaternion rotTarget = Quaternion.LookRotation(Dir);

        desiredCameraLocation.transform.position = positionTarget;
        desiredCameraLocation.transform.rotation = rotTarget;
    }

    /// <summary>
    /// True when the reef bounds box touches the dummy frustum at all, so partial overlap counts as
    /// visible.
    /// </summary>
    private bool isReefInDummyCameraFrustum()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(nonRenderingDummyCam);
        return GeometryUtility.TestPlanesAABB(planes, ReefCollider.bounds);
    }

    /// <summary>
    /// Resets to the default view, then turns the target to look at posF without moving it.
    /// </summary>
    public void SetFocus(Vector3 posF)
    {
        if(!Reef)
            Init();
        
        OnResetCameraPosition();
        zoomDirection = posF - myRigidBody.transform.position;
        if(Debug.isDebugBuild)
            Debug.Log("Set Focus to : " + posF.ToString() );
        this.desiredCameraLocation.transform.LookAt(posF);
    }

	void FixedUpdate() 
	{
		bool new_pos = true;
        bool new_rot = true;
        
		if( (MyAppController 
		     && MyAppController.appState == AppController.AppState.GuidanceTool)
		   	 || (MyAppController
		    		&& overrideSceneLock))
		{
            // Holding either stick button resets the view on every physics step.
            if(Input.GetButton("ClickLeftStickJoystick") || Input.GetButton("ClickRightStickJoystick"))
            {
                SetReefPointToCenter(CamCenterViewOoffsets);
            }
            
            if(desiredCameraLocation)
            {
                // Movement runs only when the target is more than 0.02 units or 0.005 degrees
                // away, or recovery is pending. Without a target object, both flags stay true.
                new_pos = (desiredCameraLocation.transform.position - myRigidBody.transform.position).magnitude > 0.02f;
                new_rot = Quaternion.Angle(desiredCameraLocation.transform.rotation, myRigidBody.transform.rotation) > 0.005f;
            }

			
			if( new_pos || new_rot || recoverPosition )
			{	
				if(DebugMode && Debug.isDebugBuild)
					Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ":RUN 1");
				
				if(myRigidBody && ReefCollider)
                {
					if(DebugMode && Debug.isDebugBuild)
						Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ":RUN 2");



					if(recoverPosition)
					{
                        // Recovery mirrors the target through the last good pose, reversing the
                        // move that lost sight of the reef. The rotation change since the last
                        // good pose is reversed as well.
                        desiredCameraLocation.transform.position = lastGoodPosition + (lastGoodPosition - desiredCameraLocation.transform.position);
                        Quaternion differenceRotation = Quaternion.Inverse(lastGoodRotation) * desiredCameraLocation.transform.rotation;
                        desiredCameraLocation.transform.rotation = lastGoodRotation * Quaternion.Inverse(differenceRotation);
						recoverPosition = false;
						
						if(DebugMode && Debug.isDebugBuild)
							Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": Within  View Bounds -- accepting user input again.");
					}
					// Keeps the target between 8 units above the bottom of the reef bounds and
					// height 700; with centre y 10 and half-height 30 the floor is −12.
					float capPoint = Mathf.Clamp( desiredCameraLocation.transform.position.y, ReefCenter.y - ReefCollider.bounds.extents.y + 8f, 700.0f );
					
					desiredCameraLocation.transform.position = new Vector3( desiredCameraLocation.transform.position.x , capPoint, desiredCameraLocation.transform.position.z  );

                    // do not allow that the line between the last camera position and the next camera position goes 
                    // through the reef collider. that's ugly.
                    desiredCameraLocation.transform.position = correctIntersectionLastPosNextPos(lastGoodPosition, desiredCameraLocation.transform.position);

                    // Captured after the target is corrected but before MovePosition, so these
                    // hold the pose from before this step's move.
                    lastGoodPosition = myRigidBody.transform.position;
                    lastGoodRotation = myRigidBody.transform.rotation;

                    // distance limitation: get the norm of the vector between the reef position and the camera position.
                    // if this distance is greater than 1800m, then move the camera to be in that distance.
                    Vector3 camToReef = desiredCameraLocation.transform.position - Reef.transform.position;

                    if(camToReef.magnitude > 1800f)
                    {
                        desiredCameraLocation.transform.position = Reef.transform.position + camToReef.normalized * 1800f;
                    }

                    // MovePosition and MoveRotation let the physics step carry the rig to the
                    // target.
                    myRigidBody.MovePosition(desiredCameraLocation.transform.position);
					myRigidBody.MoveRotation(desiredCameraLocation.transform.rotation);

                    this.nonRenderingDummyCam.transform.position = myRigidBody.position;
                    this.nonRenderingDummyCam.transform.rotation = myRigidBody.rotation;

		            // A lost reef only sets the flag; the mirroring happens on the next physics
		            // step.
		            if(!this.isReefInDummyCameraFrustum())
                    {
						recoverPosition = true;
						
						if(DebugMode && Debug.isDebugBuild)
							Debug.Log(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": reef not visible, RECOVERY MODE!!!!!!");
					}
					
					if(DebugMode)
                    {
						DebugTarget002.transform.position = myRigidBody.position;	
						DebugTarget002.transform.rotation = myRigidBody.rotation;	
						DebugTarget001.transform.position = centerOfTwistAndZoom;
						DebugTarget003.transform.position = this.transform.position + zoomDirection/2f;		
					}
						
                }
                else if(DebugMode)
                    if(Debug.isDebugBuild)
                        Debug.LogError(GetType().Name + " - " + MethodInfo.GetCurrentMethod() + ": no RigidBody on Camera! Cannot Move.");
			}

			// Stepped on every physics step while input is enabled, even when the rig does not
			// move.
			if(smoothCam)
				smoothCam.TriggeredUpdate();	

		}
	}

    /// <summary>
    /// Casts from lastPos toward nextPos over that length plus 8 against the overview layer. On a
    /// hit, it returns the point 8 units short of the hit: last (0, 0, 0), next (0, 0, 50) and a
    /// hit at 30 give (0, 0, 22). A hit closer than 8 puts the result behind lastPos.
    /// </summary>
    Vector3 correctIntersectionLastPosNextPos(Vector3 lastPos, Vector3 nextPos)
    {
        Vector3 pos2posVector = nextPos - lastPos;

        Ray ray = new Ray(lastPos, pos2posVector.normalized);
        RaycastHit hit = new RaycastHit();

        if(Physics.Raycast(ray, out hit, pos2posVector.magnitude + 8.0f, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER)))
        {
            return lastPos + pos2posVector.normalized * (hit.distance - 8.0f);
        }
        else
        {
            return nextPos;
        }
    }
}
