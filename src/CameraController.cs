/*
 * Drives a scene camera whose behaviour depends on the loaded level. In the region map view the
 * camera sits a zoom-scaled distance behind a focus point. The overview orbits that focus point
 * and clamps it to a box, and the dive view is steered through a CharacterController. Input events
 * from an InputController change only target values for focus, rotation and zoom. Each unpaused
 * Update eases the current values toward those targets, applies movement, enforces the view-zone
 * bounds and records the frame's deltas, which later let a released drag or zoom continue as a
 * glide. Start wires all of this up: it picks the input controller, loads settings, subscribes to
 * input and allocates the history arrays that Update indexes into.
 */
using UnityEngine;

public delegate void CamUpdateEvent(object source, CamUpdateEventArgs caEA);
public class CameraController : ElnorioBehaviour {
	/// <summary>
	/// Level index whose settings are already applied; LoadCameraSettings returns early when it
	/// equals Application.loadedLevel, and -1 matches no level.
	/// </summary>
	public int initializedLevel = -1;
	
	public static int speedMulti = 1;

	public static CameraController instance
	{
		get {
			return SingletonBehaviour<CameraController>.instance;
		}
	}

	// Enums ---------------------------------------------------------------------------------------------
	public enum Viewmode
	{
		/// <summary>
		/// Chosen per level index by LoadInputController and OnLevelWasLoaded; REGION places the
		/// camera directly from the focus point, while every other mode moves it through the
		/// CharacterController in UpdateCamPos.
		/// </summary>
		INVALID=0,
		NONE,
		REGION,
		OVERVIEW,
		DIVE
	}
	
	public enum CameraMode
	{
		/// <summary>
		/// Selects the easing speed through the CamMode setter: EXPAND eases ten times faster than
		/// NONE or FOCUS_MARKER.
		/// </summary>
		INVALID = 0,
		NONE,				// Base
		EXPAND,				// When released from drag, which does nothing, "expand" on target
		FOCUS_MARKER,		// When clicked on a pin, go to pin
	}
	
	// Camera Settings --------------------------------------------------------------------
	public float ROT_X_MAX;
	/// <summary>
	/// Pitch limits: RotateAround clamps the target pitch between -90+ROT_X_MIN and ROT_X_MAX, and
	/// Rotate refuses to pitch past 90-ROT_X_MIN downward or 360-ROT_X_MAX upward in Euler degrees.
	/// </summary>
	public float ROT_X_MIN;
	public float CAM_FLOOR_DIST;
	/// <summary>
	/// Camera-to-focus distance per unit of zoom; the camera is placed CAM_ROTPOINT_DIST *
	/// m_zoomFactor behind the focus point.
	/// </summary>
	public float CAM_ROTPOINT_DIST;
	public float CAM_MAX_ZOOM;
	public float CAM_MIN_ZOOM;
	public float CAM_PANSPEED;
	public float CAM_ROTSPEED;
	/// <summary>
	/// Box used by CheckCamViewZonePos: a centre plus full width, height and depth, so each bound
	/// lies half a dimension from the centre.
	/// </summary>
	public Vector3 CAM_VIEWZONE_CENTER;
	public Vector3 CAM_VIEWZONE_DIMENSIONS;

	SceneCameraSettings m_camSettings = new SceneCameraSettings();

	// Variables ----------------------------------------------------------
	public bool gravityOn = true;
	/// <summary>
	/// Accumulated vertical displacement while above y = 0.1; reset to zero whenever gravity
	/// switches on or off.
	/// </summary>
	public float gravityForce = 0;

	/// <summary>
	/// While true, Update and LateUpdate do nothing, freezing easing, bounds checks and history.
	/// </summary>
	public bool paused = false;

	/// <summary>
	/// Current zoom; it scales the camera-to-focus distance, the REGION pan speed and the near clip
	/// plane.
	/// </summary>
	public float m_zoomFactor;
	/// <summary>
	/// When false, UpdateCamPos jumps straight to the targets instead of easing.
	/// </summary>
	public bool useCameraSmoothing;

	// Miscs
	MovementHistory _moveHist;
	Viewmode m_viewMode;
	CameraMode _camMode;
	/// <summary>
	/// Screen position of the last CLICKTOUCH, used as the raycast origin by the FocusOnMapMarker
	/// overload without a marker.
	/// </summary>
	Vector3 m_lastClickTouchPos;
	
	// Variables to smooth ------------------------------------------------
	Vector3 _deltaPos;
	// ------------------------------------------------
	
	// Components ---------------------------------------------------------
	public CharacterController m_cController;
	private Camera m_camera;

	// Logic Variables ---------------------------			
	Vector3 m_prevRotPoint;
	Vector3 m_focusPoint;		// current position
	Vector3 m_focusTarget;		// target position
	Vector3 m_rotTarget;		// target rotation
	Vector3 m_curRot;			// current rotation
	/// <summary>
	/// Copy of the focus target taken in LateUpdate on each unpaused frame.
	/// </summary>
	Vector3 m_prevFocusTarget;
	float	m_zoomTarget;		// target zoom
	float 	m_focusTransDist;	// the distance the focus was translated in a frame

	// Smoothing ------------------------
	float _smoothingFactor;
	/// <summary>
	/// Raised by CamPosUpdated only on frames where the transform moved, with position, zoom, Euler
	/// rotation and the frame's position and zoom deltas.
	/// </summary>
	public event CamUpdateEvent On_CamUpdate;
	/// <summary>
	/// Lerp factor used by the latest UpdateCamPos; stored in the history so the glide methods can
	/// recover how large a gap each step was closing.
	/// </summary>
	float _prevLerpFactor;
	/// <summary>
	/// Extra multiplier on the lerp factor; ExpandPan sets it so a glide starts at the speed of the
	/// last drag, and PAN input or setting CamMode to NONE, EXPAND or FOCUS_MARKER resets it to 1.
	/// </summary>
	float _smoothDistCompensat;

	// Others -------------------------
	float _deltaZoom;

	// Collision
	int m_collLayerM;
	bool m_hadCollision;

	/// <summary>
	/// Optional search input found by name in Start; disabled while zooming and re-enabled on
	/// CANCEL_ZOOM in REGION.
	/// </summary>
	UIInput autoCompleteSearch;
	
	// Properties ------------
	public CameraMode CamMode {
		get {
			return _camMode; }
		// Each listed mode resets the distance compensation to 1 and sets its smoothing factor;
		// INVALID only stores the value.
		private set {
			switch(value) {
			case CameraMode.NONE:
				_smoothDistCompensat = 1f;
				SmoothingFactor=1f;
				break;
			case CameraMode.EXPAND:
				_smoothDistCompensat = 1f;
				SmoothingFactor = 10f;
				break;
			case CameraMode.FOCUS_MARKER:
				_smoothDistCompensat = 1f;
				SmoothingFactor=1f;
				break;
			}
			_camMode = value;
		}
	}
	
	public float SmoothingFactor { 
		get{ return _smoothingFactor;} 
		private set { _smoothingFactor= value;}
	}
			
	public float DeltaZoom { 
		get {return _deltaZoom;}
		private set { _deltaZoom = value;}
	}
	
	public Vector3 DeltaPosition {
		get {return _deltaPos;}
		private set { _deltaPos = value; }
	}

	// Input -----------------------------------------------------------
	public InputController m_ipController {get; private set;}
	
	/// <summary>
	/// Sets only the target, without clamping it to the zoom range; UpdateCamPos eases the current
	/// zoom toward it.
	/// </summary>
	public void SetZoomTarget(float zoomTarget) {
		m_zoomTarget = zoomTarget;
	}

	/// <summary>
	/// Reads and writes go through Euler angles, so the getter returns 0 to 360 and the setter
	/// rebuilds the rotation while keeping the other two angles.
	/// </summary>
	public float rotationX {
		get{
			return base.trans.rotation.eulerAngles.x;
		}
		set {
			base.trans.rotation = Quaternion.Euler(new Vector3(value, base.trans.rotation.eulerAngles.y, base.trans.rotation.eulerAngles.z));
		}
	}
	public float rotationY {
		get {
			return base.trans.rotation.eulerAngles.y;
		}
		set{
			base.trans.rotation = Quaternion.Euler(new Vector3(base.trans.rotation.eulerAngles.x, value , base.trans.rotation.eulerAngles.z));
		}
	}
	
	/// <summary>
	/// swimDir holds the last focus-target step negated, so its length times 100 gives the speed; a
	/// 0.1 step gives 10, times speedMulti.
	/// </summary>
	public float currentSwimSpeed  {
		get {
			return (swimDir * 100).magnitude * speedMulti;
		}
	}
	
	/// <summary>
	/// Length of the part of swimDir perpendicular to world up, that is its horizontal size, since
	/// |a×b| = |a||b|sinθ.
	/// </summary>
	public float swimSpeedSide { 
		get{ return Vector3.Cross(swimDir, Vector3.up).magnitude;		
		}
	}
	
	/// <summary>
	/// Likewise the part perpendicular to world right, its y and z components together.
	/// </summary>
	public float swimSpeedUpDn 	{ 		get{ return Vector3.Cross(swimDir, Vector3.right).magnitude;		
		}
	}
	
	public static bool scooterMode 	= false; 		
	
	public static bool speedToggle = false; 	
	
	/// <summary>
	/// Set by Move and Translate, then shrunk by 5% on each non-REGION frame until it is near zero.
	/// </summary>
	private Vector3 swimDir	 	= new Vector3(0,0,0); 
	/// <summary>
	/// Camera-relative direction set by Move; UpdateCamPos uses only its direction, and its length
	/// decays like swimDir.
	/// </summary>
	private Vector3 moveDir	 	= new Vector3(0,0,0); 

	// Use this for initialization
	public void Start () {
		// OnInput ignores all input while this object's register or login screen is active.
		m_register = FindObjectOfType<Register>();
		// Cleared before LoadInputController, which fetches it again through ChangeViewMode for
		// OVERVIEW and DIVE.
		m_cController = null;		
		LoadInputController();
		LoadCameraSettings();

		m_camera = GetComponent<Camera>();
		
		Subscribe(m_ipController);

		GameObject go = GameObject.Find("AutoCompleteSearchInput");
		if(go != null){
			autoCompleteSearch = go.GetComponent<UIInput>();
		}

		// Initialize variables --------------
		m_prevRotPoint = new Vector3(0,10000f,0);
		m_focusPoint = Vector3.zero;
		m_focusTarget = Vector3.zero;
		m_rotTarget = Vector3.zero;
		m_prevFocusTarget = Vector3.zero;
		m_curRot = Vector3.zero;
		
		DeltaPosition = Vector3.zero;
		
		m_collLayerM = 0;
		
		// ---------------------------------
		m_zoomTarget = m_zoomFactor;
		m_hadCollision = false;
		useCameraSmoothing = true;

		CalcLayerMask();

		m_lastClickTouchPos = Vector3.zero;
		_prevLerpFactor = 0;
		DeltaZoom=0;
		_smoothDistCompensat = 1;
		SmoothingFactor = 10f;
		// Goes through the setter, which sets smoothing 10 and compensation 1 again.
		CamMode = CameraMode.EXPAND;
		
		_moveHist = new MovementHistory();
		// The arrays must exist before the first Update, because UpdateMoveHistory indexes them
		// whenever size is at least 1.
		_moveHist.size = PAN_HISTORY_SIZE;
		
		_moveHist.deltaPositions = new Vector3[_moveHist.size];
		_moveHist.lerpFactors = new float[_moveHist.size];
		_moveHist.deltaZooms = new float[_moveHist.size];
	}
	
	/// <summary>
	/// Parallel fixed-size arrays, one entry per frame, with the newest at the highest index.
	/// </summary>
	public struct MovementHistory {
		public int size;
		public Vector3[] deltaPositions;
		public float[] deltaZooms;
		public float[] lerpFactors;
		
		/// <summary>
		/// Replaces the arrays with new zeroed ones of the same size, so the glide methods find no
		/// past movement.
		/// </summary>
		public void Clear() {
			deltaPositions = new Vector3[size];
			deltaZooms = new float[size];
			lerpFactors = new float[size];
		}
	}
	
	public const float SMOOTH_DIST_COMP = 1; 		
	public const float SMOOTH_COMP_DESKTOP = 1;
	public const float SMOOTH_COMP_MOBILE = 10;
	public const float SMOOTH_FACTOR = 10;
	/// <summary>
	/// ExpandPan aims the focus target this many times the last frame's pan delta ahead.
	/// </summary>
	public const float EXPAND_PAN_DIST_DESKTOP = 15f;
	public const float EXPAND_PAN_DIST_MOBILE = 12.5f;
	public const int PAN_HISTORY_SIZE = 10;
	
	/// <summary>
	/// ExpandZoom extends the zoom by 5 times the last frame's zoom change; StaticZoom zooms in by
	/// 7.5 times the normalised zoom, at least 2.
	/// </summary>
	public const float EXPAND_ZOOM_DIST = 5f;
	public const float STATIC_ZOOM = 7.5f;
	
	/// <summary>
	/// Writes this frame's deltas into the last slot and shifts everything down one place, so the
	/// oldest entry drops from index 0 and the newest fills both of the last two slots: [a..j] plus
	/// n becomes [b..j,n,n].
	/// </summary>
	void UpdateMoveHistory() {
		if(_moveHist.size >= 1) {
			_moveHist.deltaPositions[_moveHist.size-1] = DeltaPosition;
			_moveHist.lerpFactors[_moveHist.size - 1] = _prevLerpFactor;
			_moveHist.deltaZooms[_moveHist.size - 1] = DeltaZoom;

			// Shift items in arrays
			for(int i = 0; i < _moveHist.size-1;i++) {
				_moveHist.deltaPositions[i] = _moveHist.deltaPositions[i+1];
				_moveHist.lerpFactors[i] = _moveHist.lerpFactors[i+1];
				_moveHist.deltaZooms[i] = _moveHist.deltaZooms[i+1];
			}
		}
	}

	// Update is called once per frame
	void Update () {
		// Order matters: the bounds check corrects the position UpdateCamPos just computed, and
		// the history records that same frame's deltas.
		if(!paused){
			UpdateCamPos(Time.deltaTime);
			CheckCamViewZonePos();
			
			UpdateMoveHistory();
		}
	}
	
	void LateUpdate() {
		// Resetting values
		if(!paused){
			// Runs after all Update calls, so these values refer to the frame just finished.
			m_focusTransDist=0;
			m_prevFocusTarget = m_focusTarget;
		}
	}
	
	void UpdateCamPos(float deltaTime) {
		Vector3 newPos = Vector3.zero;
		Vector3 newRot = Vector3.zero;
		float newZoom = 0;

		// With this factor of 5, the lerp factor is deltaTime*5*SmoothingFactor*compensation; at
		// 60 fps with smoothing 10 that is about 0.83 of the remaining gap per frame, and with
		// smoothing 1 about 0.083.
		deltaTime *= 5;
		
		// Checking whether to lerp into position or base on time
		if(useCameraSmoothing) {			
			_prevLerpFactor = deltaTime * SmoothingFactor * _smoothDistCompensat;
			
			// Lerp clamps its factor to 0 to 1, so any factor above 1 lands exactly on the target.
			newPos = Vector3.Lerp(m_focusPoint, m_focusTarget, _prevLerpFactor);
			newRot = Vector3.Lerp(m_curRot, m_rotTarget, _prevLerpFactor);
			newZoom = Mathf.Lerp(m_zoomFactor, m_zoomTarget, _prevLerpFactor);
		}
		else {
			newPos = m_focusTarget;
			newRot = m_rotTarget;
			newZoom = m_zoomTarget;
		}
		
		// Cache previous values
		Vector3 prevPos = trans.position;
		
		// Setting factors
		newRot -= m_curRot;
		
		// TryRotate receives only this frame's rotation step and acts only in OVERVIEW.
		TryRotate(newRot);
		
		// Deltas are taken before the current values are overwritten; they feed the update event
		// and the movement history.
		DeltaZoom = newZoom - m_zoomFactor;
		m_zoomFactor = newZoom;
		
		DeltaPosition = newPos - m_focusPoint;
		m_focusPoint = newPos;
		
		if(m_viewMode != Viewmode.REGION) {
			// Speed comes from swimDir's length and direction from moveDir, so Translate changes
			// only the speed here, not the direction.
			Vector3 _moveDir = (float)currentSwimSpeed * Time.deltaTime * moveDir.normalized;
			
			// Gravity is on above y = 0.1 and off at or below it; each switch resets gravityForce,
			// so a fall starts from rest.
			if ( transform.position.y > .1f){
				if (!gravityOn) {
					gravityForce = 0;
					gravityOn = true;
				}
			} else 
				if (gravityOn){
					gravityOn = false;	
					gravityForce = 0;
				}
			
			if (gravityOn){

				
				// Grows by 0.05 per second of frame time and is added to the y of this frame's
				// displacement.
				gravityForce += Time.deltaTime * -0.05f;
				_moveDir = _moveDir + new Vector3(0f, gravityForce, 0f);
			}
			// Without a CharacterController nothing is moved here, but the decay below still runs.
			if (m_cController)
				m_cController.Move(_moveDir);
			
			// Exponential decay: after 20 frames about 0.95^20 ≈ 0.36 of the value remains, and
			// tiny remainders are snapped to zero.
			moveDir = moveDir * 0.95f;
			
			if(moveDir.magnitude < 0.00001f) {
				moveDir = Vector3.zero;
			}
			swimDir = swimDir * 0.95f;
			
			if(swimDir.magnitude < 0.0001f) {
				swimDir = Vector3.zero;
			}
		}
		else 
		{
			// REGION keeps the camera a zoom-scaled distance behind the focus point along its view
			// direction; CAM_ROTPOINT_DIST 10 and zoom 2 put it 20 units back.
			newPos = m_focusPoint - trans.forward * CAM_ROTPOINT_DIST * m_zoomFactor;
			trans.position = newPos;
		}
		
		// Lengths
		m_camCenterDist = trans.position.magnitude;

		// Setting other values based on calculated results
		if(m_camera) {
			// The near plane grows with zoom; zoom 5 gives 0.01 + 0.05 = 0.06.
			m_camera.nearClipPlane = 0.01f + (m_zoomFactor / 100f); 
		}
		
		// The update event fires only when the transform actually moved this frame.
		if(prevPos != trans.position) {
			CamPosUpdated();
		}
		
		// Once zoom and focus exactly equal their targets, the mode returns to EXPAND, which
		// restores the faster smoothing.
		if(m_zoomFactor == m_zoomTarget
		   && m_focusPoint == m_focusTarget
		   && CamMode != CameraMode.EXPAND) {
			CamMode = CameraMode.EXPAND;
		}
	}
	
	void CamPosUpdated() {
		if(On_CamUpdate != null) {
 			On_CamUpdate(this, new CamUpdateEventArgs(trans.position, m_zoomFactor, trans.rotation.eulerAngles, DeltaPosition, DeltaZoom)); 
		}
	}
	
	// Load camera settings
	void LoadCameraSettings() {
		// Skips reloading when settings were already applied for the current level index.
		if(initializedLevel == Application.loadedLevel)
		{
			return;
		}

		// Load settings
		CAM_ROTPOINT_DIST = m_camSettings.CamToRotPointDist;
		CAM_FLOOR_DIST = m_camSettings.CamToFloorDist;
		CAM_MIN_ZOOM = m_camSettings.MinZoom;
		
		CAM_MAX_ZOOM = m_camSettings.MaxZoom;
		CAM_VIEWZONE_CENTER = new Vector3(m_camSettings.ViewZoneCenterX, m_camSettings.ViewZoneCenterY, m_camSettings.ViewZoneCenterZ);
		CAM_VIEWZONE_DIMENSIONS = new Vector3(m_camSettings.ViewZoneWidth, m_camSettings.ViewZoneHeight, m_camSettings.ViewZoneDepth);
		
		ROT_X_MIN = m_camSettings.MinRotationX;
		ROT_X_MAX = m_camSettings.MaxRotationX;
		// Current and target zoom both start at StartZoom, so nothing eases on load.
		m_zoomFactor = m_camSettings.StartZoom;
		
		// Initialize zoom target
		m_zoomTarget = m_zoomFactor;
		
		CAM_PANSPEED = m_camSettings.PanSpeed;
		CAM_ROTSPEED = m_camSettings.RotSpeed;
	}
	
	/// <summary>
	/// Restores only the minimum zoom limit; the current zoom and its target are left unchanged.
	/// </summary>
	public void ResetZoom()
	{
		// Read default settings from camera
		CAM_MIN_ZOOM = m_camSettings.MinZoom;
	}
	
	/// <summary>
	/// Level 3 and any other index only log in debug builds and keep the current view mode.
	/// </summary>
	void OnLevelWasLoaded(int level) {		
		switch(level) {
		case 0:
			// Custom viewmode set, used if needed
			ChangeViewMode(Viewmode.NONE);
			break;
		case 1:
			ChangeViewMode(Viewmode.REGION);
			break;
		case 2:
			ChangeViewMode(Viewmode.OVERVIEW); 
			break;
		default:
			if(Debug.isDebugBuild) Debug.Log("CameraController.cs:: OnLevelWasLoaded(int): Unknown level id = " + level + " was loaded.");
			return;
		}
	}
	
	void ChangeViewMode(Viewmode vm) {
		// Without an input controller the mode is not changed; the level-0 branch of
		// LoadInputController assigns none before calling here.
		if(m_ipController == null) return;
		
		switch(vm) {
		case Viewmode.NONE:
			m_ipController.ChangeJoystickState(InputController.JoystickState.NONE);
			break;
		case Viewmode.REGION:
			m_ipController.ChangeJoystickState(InputController.JoystickState.NONE);
			break;
		case Viewmode.OVERVIEW:
			m_ipController.ChangeJoystickState(InputController.JoystickState.NONE);
			// OVERVIEW and DIVE need the CharacterController: UpdateCamPos moves through it and
			// TryRotate reads its radius.
			m_cController = GetComponent<CharacterController>();
			break;
		case Viewmode.DIVE:
			m_cController = GetComponent<CharacterController>();
			break;
		default:
			Debug.Log("Invalid viewmode to change to."); 
			return;
		}
		m_viewMode = vm;
	}
	
	void LoadInputController() {
		// Each level index maps to a named scene object holding the InputController, plus a view
		// mode.
		switch(Application.loadedLevel) {
		case 0:
			ChangeViewMode(Viewmode.NONE);
			break;
		case 1:
			m_ipController = GameObject.Find("Region Map Controller").GetComponent<InputController>();
			ChangeViewMode(Viewmode.REGION);
			break;
		case 2:
			m_ipController = GameObject.Find("Guidance Tool").GetComponent<InputController>();
			ChangeViewMode(Viewmode.OVERVIEW);
			break;
		case 3:
			m_ipController = GameObject.Find("Diving Tool").GetComponent<InputController>();
			ChangeViewMode(Viewmode.DIVE);
			break;
		default:
			Debug.Log("Unknown level id was loaded."); 
			return;
		}
	}
	
	/// <summary>
	/// Setting the target equal to the current zoom makes the jump to minimum zoom immediate, with
	/// no easing.
	/// </summary>
	public void FocusTourSpot() {
		m_zoomFactor = CAM_MIN_ZOOM;
		m_zoomTarget = m_zoomFactor;
	}
	
	/// <summary>
	/// In REGION, projects the midpoints of the zone's left, right, top and bottom edges into the
	/// viewport; if an edge appears inside the screen, the camera shifts by the world-space gap so
	/// that edge meets the screen edge. In OVERVIEW, clamps the focus point into the box instead.
	/// </summary>
	void CheckCamViewZonePos() {
		Vector3 newPos = Vector3.zero;
		if(m_viewMode == Viewmode.REGION)
		{
			newPos = trans.position;
			
			Vector3 multX, multY;
			multX = new Vector3(CAM_VIEWZONE_CENTER.x - CAM_VIEWZONE_DIMENSIONS.x * 0.5f, CAM_VIEWZONE_CENTER.y, CAM_VIEWZONE_CENTER.z);
			multY = new Vector3(CAM_VIEWZONE_CENTER.x + CAM_VIEWZONE_DIMENSIONS.x * 0.5f, CAM_VIEWZONE_CENTER.y, CAM_VIEWZONE_CENTER.z);
			
			Vector3 vertX, vertY;
			vertX = new Vector3(CAM_VIEWZONE_CENTER.x, CAM_VIEWZONE_CENTER.y + CAM_VIEWZONE_DIMENSIONS.y * 0.5f, CAM_VIEWZONE_CENTER.z);
			vertY = new Vector3(CAM_VIEWZONE_CENTER.x, CAM_VIEWZONE_CENTER.y - CAM_VIEWZONE_DIMENSIONS.y * 0.5f, CAM_VIEWZONE_CENTER.z);
			
			Vector3 minPosX = m_camera.WorldToViewportPoint(multX);
			Vector3 maxPosX = m_camera.WorldToViewportPoint(multY);
			Vector3 horizPos = m_camera.WorldToViewportPoint(vertX);
			Vector3 lowPos = m_camera.WorldToViewportPoint(vertY);
			
			// A left edge inside the view (viewport x > 0) is pushed to x = 0; the right edge is
			// checked only when the left edge is not visible, so a zone narrower than the view
			// lines up on the left.
			if(minPosX.x > 0) {
				float boundPosX = m_camera.ViewportToWorldPoint(new Vector3(0, 0.5f, minPosX.z)).x - m_camera.ViewportToWorldPoint(minPosX).x;				
				newPos.x -= boundPosX; 
				
			} else if(maxPosX.x < 1) {
				float boundPosY = m_camera.ViewportToWorldPoint(new Vector3(1, 0.5f, maxPosX.z)).x - m_camera.ViewportToWorldPoint(maxPosX).x;
				newPos.x -= boundPosY;
			}
						
			if(lowPos.y > 0.1f) {	// account for UI in bottom screen area
				
				// The bottom edge is held at 0.1 of the viewport height rather than 0; the top
				// edge is checked only when the bottom edge needs no correction.
				float boundLow = m_camera.ViewportToWorldPoint(new Vector3(0.5f, 0.1f, lowPos.z)).y - m_camera.ViewportToWorldPoint(lowPos).y;				
				newPos.y -= boundLow; 
				
			} else if(horizPos.y < 1) {
				float boundHigh = m_camera.ViewportToWorldPoint(new Vector3(0.5f, 1, horizPos.z)).y - m_camera.ViewportToWorldPoint(horizPos).y;				
				newPos.y -= boundHigh;
			}
			
			if(trans.position != newPos) {				
				trans.position = newPos;
				// The double negative puts the focus point in front of the camera, matching
				// REGION's placement in UpdateCamPos; the matching target keeps easing from
				// undoing the correction.
				m_focusPoint = trans.position - -trans.forward * m_zoomFactor * CAM_ROTPOINT_DIST;
				m_focusTarget = m_focusPoint;
				
			}
		}
		else if(m_viewMode == Viewmode.OVERVIEW) {
			
			newPos = m_focusPoint;
			
			// Each axis is clamped to the centre ± half the dimension.
			newPos.x = Mathf.Clamp(newPos.x, CAM_VIEWZONE_CENTER.x - CAM_VIEWZONE_DIMENSIONS.x * 0.5f, CAM_VIEWZONE_CENTER.x + CAM_VIEWZONE_DIMENSIONS.x * 0.5f);
			newPos.y = Mathf.Clamp(newPos.y, CAM_VIEWZONE_CENTER.y - CAM_VIEWZONE_DIMENSIONS.y * 0.5f, CAM_VIEWZONE_CENTER.y + CAM_VIEWZONE_DIMENSIONS.y * 0.5f);
			newPos.z = Mathf.Clamp(newPos.z, CAM_VIEWZONE_CENTER.z - CAM_VIEWZONE_DIMENSIONS.z * 0.5f, CAM_VIEWZONE_CENTER.z + CAM_VIEWZONE_DIMENSIONS.z * 0.5f);
			
			if(m_focusPoint != newPos) {
				m_focusPoint = newPos;
				// The camera is placed back behind the clamped focus point, and matching the
				// target stops easing.
				trans.position = m_focusPoint - trans.forward * m_zoomFactor * CAM_ROTPOINT_DIST;
				m_focusTarget = m_focusPoint;
			}
		}
	}

	public void Subscribe(InputController ic) {
		if(ic == null) return;
		// A null controller, which the level-0 case leaves, is ignored.
		ic.On_Input += new InputEvent(OnInput);
	}
	
	private Register m_register;
	
	/// <summary>
	/// Drops all input while the register or login screen is shown, then dispatches by action and
	/// view mode; actions that do not fit the current mode are ignored.
	/// </summary>
	void OnInput(object source, InputEventArgs ieA) {
		
		if (m_register != null && m_register.goRegisterScreen != null && m_register.goRegisterScreen.activeSelf)
		{
			return;	
		}

		if (m_register != null && m_register.goLoginScreen != null && m_register.goLoginScreen.activeSelf)
		{
			return;	
		}

		switch(ieA.action) {
		case TAG_ACTION.ZOOM:
			if(m_viewMode == Viewmode.OVERVIEW || m_viewMode == Viewmode.REGION) {
				if(autoCompleteSearch != null)
				    autoCompleteSearch.enabled = false;
				// ieA.pos is the screen point and ieA.val.x the zoom amount.
				Zoom(new Vector3(ieA.pos.x, ieA.pos.y, ieA.val.x));
			}
			break;
		case TAG_ACTION.CANCEL_ZOOM:
			if(m_viewMode == Viewmode.REGION) {
				if(autoCompleteSearch != null)
				    autoCompleteSearch.enabled = true;
			}
			break;
		case TAG_ACTION.PAN:
			if(m_viewMode == Viewmode.OVERVIEW || m_viewMode == Viewmode.REGION) {
				Pan(new Vector2(ieA.val.x, ieA.val.y));
			}
			// Reset on every PAN event in any view mode, so dragging cancels the glide
			// compensation set by ExpandPan.
			_smoothDistCompensat = 1;
			break;
		case TAG_ACTION.ROTATE:
			if(m_viewMode == Viewmode.DIVE) {
				Rotate (ieA.val);
			}
			break;
		case TAG_ACTION.MOVE:
			if(m_viewMode == Viewmode.DIVE) {
				// Dive movement is scaled to a tenth before Move converts it to camera axes.
				Move(ieA.val * 0.1f);					
			}
			break;
		case TAG_ACTION.CANCEL_DOUBLE_CLICKTOUCH:
			if(m_viewMode == Viewmode.OVERVIEW || m_viewMode == Viewmode.REGION) {
				// Forgets the touch-rotation pivot so the next TouchRotate raycasts a new one,
				// then starts the zoom and pan glides.
				m_prevRotPoint = new Vector3(0, 10000f, 0);
				ExpandZoom();
				ExpandPan();
			}
			break;
		case TAG_ACTION.CLICKTOUCH:
			if(m_viewMode == Viewmode.OVERVIEW || m_viewMode == Viewmode.REGION) {
				// Stored for FocusOnMapMarker; stopping movement and switching to EXPAND ends any
				// glide in progress.
				m_lastClickTouchPos = ieA.pos;
				StopMovement();
				
				CamMode = CameraMode.EXPAND;
			}
			break;
		case TAG_ACTION.CANCEL_CLICKTOUCH:
			if(m_viewMode == Viewmode.REGION) {
				
				ExpandPan();
			}
			break;
		case TAG_ACTION.DOUBLE_CLICKTOUCH:
			if(m_viewMode == Viewmode.REGION) {
				StaticZoom(ieA.pos);
			}
			break;
		case TAG_ACTION.INVALID:
		default:
			return;
		}
	}
		
	/// <summary>
	/// Set by both FocusOnMapMarker overloads and consumed by the next ExpandPan, which then skips
	/// its glide once.
	/// </summary>
	bool m_isFocusingOnMapMarker = false;

	// Focus on the marker at the last click position
	public void FocusOnMapMarker(float zoomFactor, bool allowZoom=true) {
		m_isFocusingOnMapMarker = true;
		
		if(Debug.isDebugBuild) Debug.Log("FocusOnMapMarker , last known click position");
		
		CamMode = CameraMode.FOCUS_MARKER;
		StopMovement();
		
		Ray r = m_camera.ScreenPointToRay(m_lastClickTouchPos);
		RaycastHit hit;
		Vector3 newPos = Vector3.zero;
		// If the ray hits nothing, only the mode change and the movement stop take effect.
		if( Physics.Raycast(r, out hit, Mathf.Infinity) ) {
			if(allowZoom) {
				Zoom(new Vector3(-1, -1, (CAM_MAX_ZOOM-CAM_MIN_ZOOM) * zoomFactor - m_zoomTarget));
			}
			
			Transform t = hit.collider.gameObject.transform;
			
			// The marker may be on the hit object or its direct parent; otherwise the method ends
			// after any zoom, without moving the focus.
			if(t.GetComponent<MapMarker>() == null) {
				t = t.parent;
				if(t == null) return;
			}

			newPos = t.position;
			// Only x and y follow the marker; z keeps the current focus depth.
			newPos.z = m_focusTarget.z;
			m_focusTarget = newPos;
		}
	}

	// Focus on the marker position 
	public void FocusOnMapMarker(MapMarker marker, float zoomFactor, bool allowZoom=true) {
		m_isFocusingOnMapMarker = true;
		CamMode = CameraMode.FOCUS_MARKER;
		StopMovement();
		
		Vector3 newPos = Vector3.zero;
		
		if(allowZoom) {
			Zoom(new Vector3(-1, -1, (CAM_MAX_ZOOM-CAM_MIN_ZOOM) * zoomFactor - m_zoomTarget));
		}
		
		// OrigPos is used instead of a raycast, and z again keeps the current focus depth.
		newPos = marker.OrigPos;

		newPos.z = m_focusTarget.z;
		m_focusTarget = newPos;
	}
	
	public void Zoom(Vector3 amount) {
		// Scales the step by current zoom over maximum zoom, so zooming is slower when close:
		// amount 1 at zoom 5 with max 10 gives 0.5.
		float zoomDelta = amount.z * m_zoomFactor / CAM_MAX_ZOOM;

		// Fix for zooming only happening after target is reached
		if(CamMode == CameraMode.FOCUS_MARKER) {
			zoomDelta = amount.z; 
		}
		
		// Leaving EXPAND drops smoothing from 10 to 1 while zoom input is active.
		if(CamMode == CameraMode.EXPAND) {
			CamMode = CameraMode.NONE;
		}
		
		// Clamps against the target, not the current zoom; in OVERVIEW the unclamped step is also
		// applied as a move along the view direction before clamping.
		if(m_zoomTarget + zoomDelta > CAM_MAX_ZOOM) {
			if(m_viewMode == Viewmode.OVERVIEW) {
				Translate(-trans.forward * zoomDelta * CAM_ROTPOINT_DIST);	// move camera to keep zoompoint, as it uses forward direction
			}
			zoomDelta = CAM_MAX_ZOOM - m_zoomTarget;
		}
		else if(m_zoomTarget + zoomDelta < CAM_MIN_ZOOM) {
			if(m_viewMode == Viewmode.OVERVIEW) {
				Translate(-trans.forward * zoomDelta * CAM_ROTPOINT_DIST);
			}
			zoomDelta = CAM_MIN_ZOOM - m_zoomTarget;
		}

		// At a limit, returning early also skips the focus shift.
		if(zoomDelta == 0)
			return;
		
		// Negative coordinates mean no screen point. Otherwise the camera-to-point offset is
		// scaled by the zoom change over the current zoom, and in REGION the focus target moves by
		// its x and y.
		if(amount.x >= 0 && amount.y >= 0) {
			Vector3 screen = m_camera.ScreenToWorldPoint(new Vector3(amount.x, amount.y, trans.position.z));
			Vector3 delta = screen - trans.position;
			delta *= zoomDelta / m_zoomFactor;
			
			// Override x and y depending on controller
			if(m_viewMode == Viewmode.REGION){
				delta.z = 0;
				Translate(delta);
			}
		}
		
		// Only the target changes; UpdateCamPos eases toward it.
		m_zoomTarget += zoomDelta;
	}

	public void StaticZoom(Vector2 pos) {
		CamMode = CameraMode.FOCUS_MARKER;
		StopMovement();

		// The zoom-in step is proportional to how far the zoom is above its minimum, and at least
		// 2: min 1, max 11 and zoom 6 give -7.5*0.5 = -3.75, while zoom 1 gives -2, which the
		// clamp below cuts to the distance left to the minimum.
		float zoomDelta = -STATIC_ZOOM * ((m_zoomFactor - CAM_MIN_ZOOM) / (CAM_MAX_ZOOM-CAM_MIN_ZOOM));
		
		zoomDelta = Mathf.Min(zoomDelta, -2f);

		if(CamMode == CameraMode.EXPAND) {
			CamMode = CameraMode.NONE;
		}
		
		if(m_zoomTarget + zoomDelta > CAM_MAX_ZOOM) {
			if(m_viewMode == Viewmode.OVERVIEW) {
				Translate(-trans.forward * zoomDelta * CAM_ROTPOINT_DIST);	// move camera to keep zoompoint, as it uses forward direction
			}
			zoomDelta = CAM_MAX_ZOOM - m_zoomTarget;
		}
		else if(m_zoomTarget + zoomDelta < CAM_MIN_ZOOM) {
			if(m_viewMode == Viewmode.OVERVIEW) {
				Translate(-trans.forward * zoomDelta * CAM_ROTPOINT_DIST);
			}
			zoomDelta = CAM_MIN_ZOOM - m_zoomTarget;
		}
		
		if(zoomDelta == 0)
			return;
		
		// Same screen-point shift as in Zoom, applied only in REGION.
		if(pos.x >= 0 && pos.y >= 0) {
			Vector3 screen = m_camera.ScreenToWorldPoint(new Vector3(pos.x, pos.y, trans.position.z));
			Vector3 delta = screen - trans.position;
			delta *= zoomDelta / m_zoomFactor;
			
			// Override x and y depending on controller
			if(m_viewMode == Viewmode.REGION) {			
				delta.z = 0;
				Translate(delta);
			}
		}
		
		m_zoomTarget += zoomDelta;
	}

	/// <summary>
	/// Horizontal input always moves along the camera's right axis; the vertical axis and the scale
	/// depend on the mode.
	/// </summary>
	public void Pan(Vector2 dir) {
		Vector3 newDir = new Vector3 ();
		newDir += trans.right * dir.x;
		
		if(m_viewMode == Viewmode.REGION) {
			
			newDir += Vector3.up * dir.y;
			// REGION pans along world up, scaled by zoom: zoom 4 and CAM_PANSPEED 2 give 4*0.25*2
			// = 2.
			newDir *= m_zoomFactor * 0.25f * CAM_PANSPEED;
		}
		else if(m_viewMode == Viewmode.OVERVIEW) {	// using XZ Plane instead of XY
			
			newDir += trans.up * dir.y;
			// The scale is distance from the origin times 0.1 plus 0.25*CAM_PANSPEED: distance 50
			// and speed 2 give 5 + 0.5 = 5.5. Other modes pan on x only, unscaled.
			newDir *= m_camCenterDist * 0.1f + 0.25f * CAM_PANSPEED;
		}

		Translate(newDir);
	}
	
	/// <summary>
	/// Only the rotation target changes, and OVERVIEW's TryRotate applies it over later frames;
	/// pitch is clamped to ROT_X_MAX at the top and -90+ROT_X_MIN at the bottom.
	/// </summary>
	public void RotateAround(Vector3 dir, bool testCollision=true) {
		m_rotTarget += dir;
		if(m_rotTarget.x >= ROT_X_MAX && m_rotTarget.x >= 0) {	// floor lock
			m_rotTarget.x = ROT_X_MAX;
		}
		if(m_rotTarget.x <= -90+ROT_X_MIN && m_rotTarget.x <= 0) {	// ground lock
			m_rotTarget.x = -90+ROT_X_MIN;
		}
	}
	
	/// <summary>
	/// Rotates the transform directly, yawing around world up and pitching around the camera's own
	/// right axis, which keeps roll at zero.
	/// </summary>
	public void Rotate(Vector3 dir) {	// Dive mode based
		dir *= CAM_ROTSPEED;
		dir.z = 0;
		
		
		// Add flip detection
		if(trans.eulerAngles.x >= 90f - ROT_X_MIN    &&   (trans.eulerAngles.x <= 180 && dir.x > 0)
		   ||
		   trans.eulerAngles.x <= 360f - ROT_X_MAX  &&   (trans.eulerAngles.x >= 180 && dir.x < 0)) {
			// Euler x runs 0 to 360, and below 180 the camera looks down; a step further down past
			// 90-ROT_X_MIN, or further up past 360-ROT_X_MAX, is refused entirely, yaw included.
			return;
		}
		
		trans.Rotate(0, dir.y, 0, Space.World);
		trans.Rotate(dir.x, 0, 0, Space.Self);
		
		// Matching the target to the current rotation stops UpdateCamPos easing the rotation back.
		m_rotTarget = m_curRot;// fixed by overridding target to cur
		
		// The focus point is placed in front of the camera at the zoom distance and the target is
		// matched, so no pan easing follows.
		m_focusPoint = trans.position + trans.forward * m_zoomFactor * CAM_ROTPOINT_DIST;
		m_focusTarget = m_focusPoint; 
	}
	
	public void TouchRotate(Vector3 dir) {	// touch Rotation handled different to rotate method
		// dir.x and dir.y are a screen position and dir.z is the yaw angle; touches in the top
		// quarter are ignored.
		if(dir.y > Screen.height * 3.0f / 4.0f) {	// Over the legenda button test
			return;
		}
		Vector3 rotPoint = Vector3.zero;
		// Reuses the pivot from earlier in the gesture, otherwise raycasts from the touch; a miss
		// leaves the pivot at the world origin.
		if(m_prevRotPoint.y < 9000) {
			rotPoint = m_prevRotPoint;
		} else {
			Ray r = m_camera.ScreenPointToRay(new Vector3(dir.x, dir.y, 0));
			RaycastHit hit;
			
			// Finding Rot point
			if(Physics.Raycast(r, out hit, Mathf.Infinity)) {
				// A hit within 10 units (squared 100) turns the rotation target instead of
				// orbiting so close a pivot.
				if((trans.position - hit.point).sqrMagnitude < 100f) {
					RotateAround(new Vector3(0, dir.z, 0));
					return;
				}
				
				rotPoint = hit.point;
				m_prevRotPoint = hit.point;	//store rotpoint for comparing
			}
		}
		
		trans.RotateAround(rotPoint, Vector3.up, dir.z);
				
		m_focusPoint = trans.position + trans.forward * m_zoomFactor * CAM_ROTPOINT_DIST;
		m_focusTarget = m_focusPoint;				
	}

	/// <summary>
	/// Converts dir to camera axes and moves the focus target by it, leaving swimDir as minus that
	/// step; UpdateCamPos turns swimDir's length into speed and moveDir into direction.
	/// </summary>
	public void Move(Vector3 dir) {	// This is to move camera relative to it's bounds (forwards, backwards, etc..)
		moveDir = new Vector3();
		moveDir += trans.right * dir.x;
		moveDir += trans.up * dir.y;
		moveDir += trans.forward * dir.z;
		
		swimDir = m_focusTarget;			
		m_focusTarget += moveDir;
		
		swimDir -= m_focusTarget; 
	}
	
	/// <summary>
	/// Moves only the focus target; swimDir becomes -dir, so the speed in UpdateCamPos reflects the
	/// size of this translation.
	/// </summary>
	public void Translate(Vector3 dir) {
		
		swimDir = m_focusTarget;
		m_focusTarget += dir;	
		swimDir -= m_focusTarget; 		
	}

	/// <summary>
	/// isExact puts the camera 0.1 units from the focus point instead of the zoom distance; current
	/// and target rotation both take LookAt's result, so no rotation easing follows.
	/// </summary>
	public void SetFocus(Vector3 posF, Vector3 lookDir, bool isExact=false) {
		m_focusPoint = posF;
		m_focusTarget = m_focusPoint;
		
		if(!isExact) {
			trans.position = m_focusPoint - (lookDir.normalized * m_zoomFactor * CAM_ROTPOINT_DIST);
		}
		else {
			trans.position = m_focusPoint - (lookDir.normalized * 0.1f);
			Debug.Log(">>>>>>>>>>>>>>>.Camera transform moved to: " + trans.position);
		}
		trans.LookAt(posF);
		
		m_rotTarget = trans.rotation.eulerAngles;
        m_curRot = m_rotTarget;
	}
	
	private float m_camCenterDist;
	
	/// <summary>
	/// If the name is not a defined layer, NameToLayer gives -1, which no GameObject layer equals.
	/// </summary>
	private void CalcLayerMask() {
		m_collLayerM = LayerMask.NameToLayer(Overview.STR_LAYER_OVERVIEW_MODE_LAYER);
	}
	
	/// <summary>
	/// Called during CharacterController.Move; on that layer it shifts the focus point by the
	/// vector from the camera to the hit point, pushed out along the surface normal by the
	/// controller radius.
	/// </summary>
	private void OnControllerColliderHit(ControllerColliderHit hit) {
		// m_collLayerM holds a layer index, not a bit mask, so the two layer numbers are compared.
		if(hit.gameObject.layer == m_collLayerM) {
			Vector3 delta = hit.point - trans.position;
			delta += hit.normal * m_cController.radius;
			
			m_focusPoint = trans.position + trans.forward * CAM_ROTPOINT_DIST * m_zoomFactor + delta;
			m_focusTarget = m_focusPoint; 
		}
	}
	
	/// <summary>
	/// Orbits the camera around the focus point by this frame's step, pitching about its right axis
	/// and yawing about its up axis, then rotating the z angle away to remove roll.
	/// </summary>
	private void TryRotate(Vector3 dir) {
		if(m_viewMode != Viewmode.OVERVIEW)
			return;
		
		// Cache pos and rot
		Vector3 prevRot = trans.rotation.eulerAngles;
		Vector3 prevPos = trans.position;
		
		Vector3 checkPos = trans.position;
		checkPos.y += m_cController.radius;
		
		trans.RotateAround(m_focusPoint, trans.right, dir.x);
		trans.RotateAround(m_focusPoint, trans.up, dir.y);
		trans.RotateAround(m_focusPoint, trans.forward, -trans.rotation.eulerAngles.z);
		
		Ray rayDown = new Ray(checkPos, Vector3.down);
		Ray rayA = new Ray(prevPos, trans.position - prevPos);
		
		// Sweeps a sphere of the controller radius from the old position to the new one on every
		// layer except layer 0 (mask ~1); any hit restores the old pose and sets the target to the
		// current rotation, cancelling the rest of the turn.
		RaycastHit[] hitSphere = Physics.SphereCastAll(rayA, m_cController.radius, (prevPos-trans.position).magnitude, ~1);
		
		foreach(RaycastHit hit in hitSphere) {
			// Reset pre rots and pos
			trans.rotation = Quaternion.Euler(prevRot);
			trans.position = prevPos;
			
			m_rotTarget = m_curRot;
			return;
		}
		
		// Update targ rot
		m_curRot += dir;
	}
	
	/// <summary>
	/// After a drag ends, aims the focus target past the current point along the last pan step, so
	/// easing carries it on as a glide.
	/// </summary>
	void ExpandPan() {
		if(m_isFocusingOnMapMarker){
			m_isFocusingOnMapMarker = false;
			return;
		}

		if(CamMode == CameraMode.FOCUS_MARKER)
			return;
		
		// find latest deltas
		Vector3 deltaPos = DeltaPosition;
		float lerpFact = _prevLerpFactor;
		// Starts with this frame's values and walks the history from newest to oldest until both a
		// non-zero position delta and a non-zero lerp factor are found.
		for(int i = _moveHist.size - 1; (deltaPos == Vector3.zero || lerpFact == 0) && i >= 0; --i) {
			deltaPos = _moveHist.deltaPositions[i];
			lerpFact = _moveHist.lerpFactors[i];
		}
		
		deltaPos.z = 0;
		
		// No movement, stop
		if(deltaPos == Vector3.zero || lerpFact == 0)
			return;
		
		// Add pan
		m_focusTarget = m_focusPoint;
		Vector3 toAdd = deltaPos * EXPAND_PAN_DIST_DESKTOP;
		m_focusTarget = m_focusPoint + toAdd;
		
		// deltaPos/lerpFact is the gap that step was closing, and dividing it by the new gap of
		// 15*deltaPos gives 1/(15*lerpFact); with unchanged frame time and smoothing, the first
		// glide step then equals the last drag step.
		Vector3 difPoints = deltaPos * (1 / lerpFact);
		Vector3 dif = m_focusTarget - m_focusPoint;
		_smoothDistCompensat = difPoints.magnitude / (dif.magnitude);
	}
	
	/// <summary>
	/// Searches the history for the latest zoom change as ExpandPan does, then sets the target 5
	/// times that change beyond the current zoom, clamped to the zoom range: a change of 0.2 at
	/// zoom 4 gives a target of 5.
	/// </summary>
	void ExpandZoom() {
		float lerpFact = _prevLerpFactor;
		
		float deltaZoo = DeltaZoom;
		for(int i = _moveHist.size - 1; (deltaZoo == 0 || lerpFact == 0) && i >= 0; --i) {
			deltaZoo = _moveHist.deltaZooms[i];
			lerpFact = _moveHist.lerpFactors[i];
		}
		
		// No movement, stop
		if(deltaZoo == 0 || lerpFact == 0)
			return;
		
		m_zoomTarget = m_zoomFactor;
		
		float toAdd = deltaZoo * EXPAND_ZOOM_DIST;
		if(m_zoomTarget + toAdd > CAM_MAX_ZOOM) {
			toAdd = CAM_MAX_ZOOM - m_zoomTarget;
		}
		else if(m_zoomTarget + toAdd < CAM_MIN_ZOOM) {
			toAdd = CAM_MIN_ZOOM - m_zoomTarget;
		}
		
		m_zoomTarget = m_zoomFactor + toAdd;
	}

	/// <summary>
	/// Cancels easing and glides by matching the targets to the current values and emptying the
	/// history.
	/// </summary>
	void StopMovement() {
		m_focusTarget = m_focusPoint;
		m_zoomTarget = m_zoomFactor;
		
		_moveHist.Clear();
	}
}
