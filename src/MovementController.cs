/*
 * Turns mouse, keyboard and touch input into camera yaw and pitch (rotationX, rotationY) and three
 * swim speeds, all held in public fields. Update runs once per frame; when movements are enabled
 * it builds a Lerp factor from WbDivingController.mDT and Speed. In overview mode it does nothing
 * until SetupInputController has stored an InputController; after that it hands the pointer to the
 * tour-editing handler, which tracks the left button across frames in mTouchStatePC. Outside
 * overview mode it runs the desktop handler. The mobile handlers smooth touch input through rotVec
 * and accelVec and share the same output fields.
 */
using UnityEngine;
using System;

public class MovementController
{
    public float Speed = 1.0f;
    public float swimSpeed = 1.0f;
    public float rotationSpeed = 1.0f;
    /// <summary>
    /// Yaw and pitch in degrees, built up from input. Every handler that adds to them passes the
    /// result through clampAngle.
    /// </summary>
    public float rotationX = 0F;
    public float rotationY = 0F;

    /// <summary>
    /// Screen position where the current left press began; any later pointer position that differs
    /// from it turns the press into a drag.
    /// </summary>
    private Vector3 positionPan = Vector3.zero;


    /// <summary>
    /// Forward speed, eased toward a target with Mathf.Lerp. The side and up/down speeds below are
    /// set directly from input.
    /// </summary>
    public float currentSwimSpeed = 0.0f;
    public float swimSpeedSide = 0.0f;
    public float swimSpeedUpDn = 0.0f;

    /// <summary>
    /// Accelerometer reading after low-pass filtering: each call keeps 90% of the old value and
    /// adds 10% of the new one.
    /// </summary>
    private Vector3 accelVec = Vector2.zero;
    /// <summary>
    /// Smoothed touch vector. What each component drives differs between the two mobile handlers.
    /// </summary>
    private Vector4 rotVec = Vector4 .zero;
    private float   mDeltaZoomLerp = 0.0F;

    /// <summary>
    /// Used only by the older mobile handler. When true, device tilt turns the camera and touches
    /// in the middle band only strafe.
    /// </summary>
    public static bool mUseAccel = true;

	private float mSidebarWidth = 0.0F;
	private float mSidebarX     = 0.0F;
	private GameObject mSidebar = null;

    public bool   mIsMobile = false;

    //----------------------------------------------
    private Transform cameraTransform;
    //----------------------------------------------
    private float sensitivityX = 5F;
    private float sensitivityY = 5F;
    private float sensitivityPanX = 20F;
    private float sensitivityPanY = 20F;
    /// <summary>
    /// The yaw limits of ±360 combine with the wrap in clampAngle, so yaw never really stops
    /// turning; pitch is held within ±60 degrees.
    /// </summary>
    private float minimumX = -360F;
    private float maximumX = 360F;
    private float minimumY = -60F;
    private float maximumY = 60F;
    //----------------------------------------------

    private bool  mEnabled = true;

    /// <summary>
    /// Stays null until SetupInputController runs, and Update skips overview handling while it is
    /// null.
    /// </summary>
    private InputController m_ipController = null;

    //----------------------------------------------
    private TouchStatesMobile mTouchStateOverview;
    private TouchStatesPC mTouchStatePC;
    private enum TouchStatesMobile
    {
        None = 0,
        Klick = 1,
        Pan = 2,
        Dual = 3,
        Rotate = 4,
        Tilt = 5,
        Zoom = 6
    }
    /// <summary>
    /// The left button goes None → PressLeft on click down, PressLeft → DragLeft once the pointer
    /// moves while held, and back to None on release or when no button is down.
    /// </summary>
    private enum TouchStatesPC
    {
        None = 0,
        PressLeft = 1,
        PressRight = 2,
        DragLeft = 3,
    }

    //-----------------------------------------------
    private Vector2 mTouchOverviewP0;
    private Vector2 mTouchOverviewP1;

    /// <summary>
    /// Pan offset for the current frame; the mobile overview handler resets it to zero at the start
    /// of each call.
    /// </summary>
    private Vector3 mDeltaPosLerp = Vector3.zero;
    private Vector3 mDeltaPos     = Vector3.zero;

    /// <summary>
    /// How far ahead of the camera the orbit pivot is placed for two-finger rotation.
    /// </summary>
    private const float lookDist     = 25.0F;
    private const float lookY        = -30.0F;

    /// <summary>
    /// Half-height of the middle screen band in the older mobile handler: a touch counts as middle
    /// when |y| &lt; 0.15.
    /// </summary>
    private const float BR           = 0.15F;
    private const float BU           = 0.15F;
    private const float BD           = 0.2F;

    private const float TOUR_FLOOR_DIST = 2.0F;
    private const float CAM_FLOOR_DIST  = 5.0F;
    /// <summary>
    /// Besides its name, this also serves as a gain: CAM_UP_MAX * 0.1 = 5 scales joystick input in
    /// controlMovementMobile.
    /// </summary>
    private const float CAM_UP_MAX      = 50.0F;
    //-----------------------------------------------

	//--------------------------------------------
	public void Start()
	{
        mIsMobile = (Application.platform == RuntimePlatform.Android ||
           Application.platform == RuntimePlatform.IPhonePlayer ||
           Application.platform == RuntimePlatform.BlackBerryPlayer);

        Debug.Log("MovementCtrl: isMobile: " + mIsMobile);

        // Cached once here; the mobile overview handler rotates this transform directly.
        cameraTransform = WbDivingController.mCamera.transform;
        // Clears any controller, so SetupInputController must be called after Start or overview
        // input is ignored.
        m_ipController = null;
	}

    public void Update ()
    {
        if(mEnabled)
        {
            // Used as a Lerp factor, so it sets the fraction of the gap closed per frame. Example:
            // mDT 0.02 with Speed 1 closes 2% of the gap toward the target speed.
            float speed = WbDivingController.mDT * Speed;
            InputDeviceState ids = TransformMarker.GetInputDeviceState();

            // While overview is on, the desktop free-movement handler is skipped entirely, so
            // speeds and rotations keep their last values.
            if (WbDivingController.mOverviewEnabled)
            {
                if (m_ipController != null)
                    controlMovementPCOverview(ids, speed);
            }
            else
                controlMovementPC(speed);
        }
    }

    //--------------------------------------------
    //InputController integration: 
    public void SetupInputController(InputController ip)
    {
        m_ipController = ip;

        // With no static instance yet, the component is found through a scene GameObject named
        // "TransformMarker". That object must exist at this point for the lookup to work.
        if(TransformMarker.mInst == null)
        {
            UnityEngine.GameObject transformMarker = UnityEngine.GameObject.Find("TransformMarker");
            TransformMarker o = transformMarker.GetComponent<TransformMarker>();
            o.SetupInputControllerInst(m_ipController);
        }
        else
        {
            TransformMarker.SetupInputController(m_ipController);
        }
    }
    //--------------------------------------------


    public void EnableMovements(bool value)
    {
        // Disabling stops all input handling in Update but leaves the speed and rotation fields
        // untouched.
        mEnabled = value;
    }

    //--------------------------------------------

    private Vector2 getRectDist(ref Rect rect, ref Vector2 mpos)
    {
        // Maps a point inside the rect to -0.5..0.5 on each axis, with y flipped so the top edge
        // gives +0.5. Example: with x from 100 to 200 and y from 300 to 400, the point (175, 300)
        // gives (0.25, 0.5).
        float x  = (mpos.x - rect.xMin ) / (rect.xMax - rect.xMin) - 0.5F;
        float y  = -(mpos.y - rect.yMax) / (rect.yMax - rect.yMin) - 0.5F;

        return new Vector2(x, y);
    }

	//--------------------------------------------

	private void controlMovementMobile(float curSpeed)
	{
        // Virtual twin-stick control. The left stick sets sidestep (w) and forward (z); the right
        // stick sets yaw (x) and pitch (y) and points the HUD arrow.
        Rect rectJoyL = HudControl.getJoystickLeftRect();
        Rect rectJoyR = HudControl.getJoystickRightRect();

        Vector4 touchVec = Vector4.zero;

        HudControl.getJoystickRightArrow().setAlpha(0.0F);

		Touch touch = new Touch();
        for(int i=0; i<Input.touchCount; i++)
        {
            touch = Input.GetTouch(i);
            // Touch y runs from the bottom, so it is flipped to top-origin coordinates to match
            // the HUD joystick rects.
            Vector2 mousePos = new Vector2(touch.position.x, Screen.height - touch.position.y);

            if(rectJoyL.Contains (mousePos))
            {
                Vector2 dist = getRectDist(ref rectJoyL, ref mousePos);
                touchVec.w = dist.x;
                touchVec.z = dist.y;
            }

            if(rectJoyR.Contains(mousePos))
            {
                Vector2 dist = getRectDist(ref rectJoyR, ref mousePos);
                touchVec.x = dist.x;
                touchVec.y = dist.y;

                // Vector2.Angle is unsigned (0..180), so the sign of x makes right-hand directions
                // positive. Example: dist (0.25, 0.25) gives 45; dist (-0.25, 0.25) gives -45.
                float a = Vector2.Angle(Vector2.up, dist);
                float s = (touchVec.x > 0.0F) ? 1.0F : -1.0F;
                Debug.Log("Angle: " + a*s);
                HudControl.getJoystickRightArrow().setAngle(a*s);
                HudControl.getJoystickRightArrow().setAlpha(1.0F);
            }
            else
            {
                HudControl.getJoystickRightArrow().setAlpha(0.0F);
            }
        }

        // Exponential smoothing: keeps 90% of the previous vector and adds input × curSpeed × 5.
        // Example: x = 0.5 at curSpeed 0.02 adds 0.05 per frame.
        rotVec = rotVec*0.9F + touchVec*curSpeed*CAM_UP_MAX*0.1F;

        rotationX += rotVec.x * 2.0F;
		rotationX = clampAngle (rotationX, minimumX, maximumX);
			
		rotationY += rotVec.y * 2.0F;
		rotationY = clampAngle (rotationY, minimumY, maximumY);

		swimSpeedSide = rotVec.w * 0.5F;
		// z tops out at 0.5, so the forward target reaches at most 1.5 × swimSpeed, or -1.5 ×
		// swimSpeed backwards.
		currentSwimSpeed = Mathf.Lerp (currentSwimSpeed, swimSpeed * touchVec.z * 3.0F, curSpeed);
    }

	/// <summary>
	/// Older layout based on screen zones. Coordinates are normalized to -0.5..0.5 with the origin
	/// at the bottom-left; the outer 15% on each side forms the left and right edges.
	/// </summary>
	private void controlMovementMobile_Old(float curSpeed)
	{
        Vector4 touchVec = Vector4.zero;

		Touch touch = new Touch();
		for (int i=0; i<Input.touchCount; i++)
		{
			touch = Input.GetTouch(i);
			bool isEnd = (touch.phase == TouchPhase.Ended);
			Vector3 pos = touch.position;
			float x = pos.x / Screen.width - 0.5F;
			float y = pos.y / Screen.height - 0.5F;
                
			bool isMiddle = Mathf.Abs(y) < BR;
			bool isRight  = x > 0.35F;
			bool isLeft   = x < -0.35F;

			if(isMiddle)
			{
                // With the accelerometer on, the whole middle band strafes. Without it, only the
                // inner part strafes and the outer edges turn the camera.
                if (mUseAccel)
                    touchVec.w = x;
                else if (Mathf.Abs(x) < 0.35f)
                    touchVec.w = x;
                else
                    touchVec.x = x;
			}

			// Outside the middle band, the right edge sets forward speed (y) and the left edge
			// sets vertical speed (z).
			if(isRight && !isMiddle)
                touchVec.y = y;
            
			if(isLeft  && !isMiddle)
                touchVec.z = y;

			// On release, a touch near the bottom centre (|x| < 0.15, y < -0.3) turns fish
			// following on; any other release turns it off. A release near the top centre zeroes
			// all speeds and returns before any smoothing or rotation update.
			if(isEnd)
			{
				bool follow = Mathf.Abs(x) < 0.15f && y < -0.30F;
				WbDivingController.followFish = follow;
				
				bool stop = Mathf.Abs(x) < 0.15f && y > 0.30F;
				if(stop)
				{
					currentSwimSpeed = 0;
					swimSpeedSide    = 0;
					swimSpeedUpDn    = 0;
					return;
				}
			}
		}

        rotVec   = rotVec*0.9F   + touchVec*curSpeed*100F*0.1F;
        // Same 90/10 low-pass filter as rotVec, applied to the raw accelerometer vector.
        accelVec = accelVec*0.9F + UnityEngine.Input.acceleration*0.1F;

        if (mUseAccel)
        {
            rotationX += accelVec.x * curSpeed * 150.0F;
            rotationX = clampAngle(rotationX, minimumX, maximumX);

            swimSpeedSide = rotVec.w * 0.7F;
        }
        else
        {
		    rotationX += rotVec.x * 2.0F;
		    rotationX = clampAngle (rotationX, minimumX, maximumX);

            swimSpeedSide = rotVec.w*1.0F;
        }

		// -45 = accelleration -0.5f. looks best
		rotationY = -accelVec.y * 90.0F - 45.0F;
		// Example: accelVec.y of -1 gives 45 degrees, inside the ±60 limit; accelVec.y of 0 gives
		// -45.
		rotationY = clampAngle (rotationY, minimumY, maximumY);

		swimSpeedUpDn = rotVec.z*1.0F;
		// y reaches at most 0.5, so the forward target peaks at 2 × swimSpeed.
		currentSwimSpeed = Mathf.Lerp (currentSwimSpeed, swimSpeed * touchVec.y * 4.0F, curSpeed);
	}

    //-------------------------------------------------
	
	private void controlMovementPCOverview(InputDeviceState ids, float curSpeed)
	{
        // Tour editing. In NEW mode a press that has not become a drag ray-casts from the pointer
        // and puts the preview marker 2 units off the hit surface along its normal, unless the ray
        // hits the scene collider; dragging hides the marker.
        if (Overview.GetTourState() != Overview.Touredit_type.Touredit_NONE)
        {
            //new tour
            if (Overview.GetTourState() == Overview.Touredit_type.Touredit_NEW)
            {
                Ray ray = WbDivingController.mCamera.ScreenPointToRay(m_ipController.Position());

                if (mTouchStatePC == TouchStatesPC.DragLeft)
                {
                    GuidingTour.SetMarkerEnabled(false);
                }
                else if (mTouchStatePC == TouchStatesPC.PressLeft)
                {
                    RaycastHit hitInfo;
                    if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity))
                    {
                        if (hitInfo.collider != TransformMarker.mInst.SceneCollider)
                        {
                            GuidingTour.SetMarkerEnabled(true);
                            Vector3 pos = hitInfo.point + hitInfo.normal * 2.0F;
                            GuidingTour.SetMarkerPosition(pos);
                        }
                    }
                }
            }

            //Edit tour (sperate edit mode)
            if (Overview.GetTourState() == Overview.Touredit_type.Touredit_EDIT ||
                Overview.GetTourState() == Overview.Touredit_type.Touredit_SELECT)
            {
                Ray ray = WbDivingController.mCamera.ScreenPointToRay(m_ipController.Position());

                // A true result means TransformMarker consumed the input, so the click-state
                // update below is skipped for that frame.
                if (TransformMarker.MovementControl(ray, curSpeed))
                    return;
            }
        }

        // A release that ends a press without a drag, in NEW mode and not over NGUI, adds a marker
        // and then moves the preview marker to y = 10000.
        if (m_ipController.GetClickUp(0))
        {
            //new tour: add new point
            if (Overview.GetTourState() == Overview.Touredit_type.Touredit_NEW &&
                mTouchStatePC == TouchStatesPC.PressLeft)
            {
                //If no collision: add new marker
                if (!m_ipController.CheckNGUICollision(m_ipController.Position(), false))
                {
                    GuidingTour.AddMarker();
                    GuidingTour.SetMarkerPosition(new Vector3(0.0F, 10000.0F, 0.0F));
                }
            }

            mTouchStatePC = TouchStatesPC.None;
        }
        else if (m_ipController.GetClickDown(0))
        {
            // Only arms from None, so holding the button across frames does not restart the press
            // or move positionPan.
            if(mTouchStatePC == TouchStatesPC.None)
            {
                mTouchStatePC = TouchStatesPC.PressLeft;
                positionPan = m_ipController.Position();
            }
        }
        else if (m_ipController.GetClick(0))
        {
            if(mTouchStatePC==TouchStatesPC.PressLeft && m_ipController.Position() != positionPan)
            {
                mTouchStatePC = TouchStatesPC.DragLeft;
            }
        }
        else
        {
            mTouchStatePC = TouchStatesPC.None;
        }
	}

	//-------------------------------------------------

	private void controlMovementPC(float curSpeed)
	{
		if(Input.GetMouseButton (0))
		{
			// Rotation follows mouse axes only while the left button is held; each axis unit turns
			// the camera by 5 degrees.
			rotationX += Input.GetAxis ("Mouse X") * sensitivityX;
			rotationY += Input.GetAxis ("Mouse Y") * sensitivityY;
			
			rotationX = clampAngle (rotationX, minimumX, maximumX);
			rotationY = clampAngle (rotationY, minimumY, maximumY);

			Vector2 npos = getNormalizedPos (Input.mousePosition);
			
			// Only the press frame sets followFish, so a fresh press anywhere outside the
			// bottom-centre zone clears it.
			bool follow = Mathf.Abs(npos.x) < 0.15f && npos.y < -0.30F;
			
			if(Input.GetMouseButtonDown (0))
				WbDivingController.followFish = follow;

            Vector2 pos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}

		// Reset every frame so these speeds apply only while a key is held. If both opposing keys
		// are down, the later check wins (D over A, Y/PageDown over X/PageUp).
		swimSpeedSide = 0;
		if(Input.GetKey (KeyCode.A) || Input.GetKey (KeyCode.LeftArrow))
            swimSpeedSide = -0.5f;
		if(Input.GetKey (KeyCode.D) || Input.GetKey (KeyCode.RightArrow))
            swimSpeedSide = 0.5F;

		swimSpeedUpDn = 0;
		if(Input.GetKey (KeyCode.X) || Input.GetKey (KeyCode.PageUp))
            swimSpeedUpDn = 0.5f;
		if(Input.GetKey (KeyCode.Y) || Input.GetKey (KeyCode.PageDown))
            swimSpeedUpDn = -0.5f;

		if(Input.GetKey (KeyCode.E))
		{
			// E and Q change pitch by a fixed 5 degrees per frame; the change is not scaled by
			// frame time.
			rotationY -= sensitivityY;
			rotationY = clampAngle (rotationY, minimumY, maximumY);
		}
		if(Input.GetKey (KeyCode.Q))
		{
			rotationY += sensitivityY;
			rotationY = clampAngle (rotationY, minimumY, maximumY);
		}

		// Both speed checks run every frame; each eases toward 0 only while the opposite
		// direction key is not held.
		if(Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow))
		{
			currentSwimSpeed = Mathf.Lerp (currentSwimSpeed, swimSpeed, curSpeed);
		}
		else if(!(Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow)))
		{
			currentSwimSpeed = Mathf.Lerp (currentSwimSpeed, 0, curSpeed);
		}

		if(Input.GetKey (KeyCode.S) || Input.GetKey (KeyCode.DownArrow))
        {
            // Reverse targets a quarter of swimSpeed. Example: swimSpeed 1 gives -0.25. With W and
            // S both held, both Lerps run in the same frame, first toward 1 and then toward -0.25.
            currentSwimSpeed = Mathf.Lerp(currentSwimSpeed, -swimSpeed / 4, curSpeed);
        }
		else if(!(Input.GetKey (KeyCode.W) || Input.GetKey (KeyCode.UpArrow)))
		{
            currentSwimSpeed = Mathf.Lerp(currentSwimSpeed, 0, curSpeed);
        }
	}

    //-------------------------------------------------

    private float clampAngle(float angle, float min, float max)
	{
		// Wraps at most one turn and then clamps. Example: yaw 370 becomes 10; pitch 100 is
		// clamped to 60.
		if (angle < -360.0F)
			angle += 360.0F;
		if (angle > 360.0F)
			angle -= 360.0F;
		return Mathf.Clamp (angle, min, max);
	}

    private Vector2 getNormalizedPos (Vector2 pos)
    {
        // Centre maps to 0 and edges to ±0.5, with the origin at the bottom-left. Example: x =
        // 1440 on a 1920-wide screen gives 0.25.
        float x = pos.x / Screen.width  - 0.5F;
        float y = pos.y / Screen.height - 0.5F;

        return new Vector2(x, y);
    }
    //----------------------------------------------------
    
    private void controlMovementMobileOverview(InputDeviceState ids, float curSpeed)
    {
        Vector4 touchVec = Vector4.zero;

        mDeltaPos = Vector3.zero;
        float lerpZoom = 1.0F;

        if (Input.touchCount == 1)
        {
		    Touch touch0 = Input.GetTouch (0);
            bool isBegin = (touch0.phase == TouchPhase.Began);
            bool isEnd   = (touch0.phase == TouchPhase.Ended);
            bool isPan   = (touch0.phase == TouchPhase.Moved);
                
            if(isBegin)
            {
                mTouchStateOverview = TouchStatesMobile.Klick;
                mTouchOverviewP0 = new Vector2 (touch0.position.x, touch0.position.y);

                // Copies the camera's current orientation into the rotation fields: Euler x
                // becomes pitch and Euler y becomes yaw, so later rotation starts from the real
                // camera pose.
                WbDivingController.currentRotation = WbDivingController.mCamera.transform.forward;
                rotationY = WbDivingController.mCamera.transform.eulerAngles.x;
                rotationX = WbDivingController.mCamera.transform.eulerAngles.y;
                Debug.Log ("SingleTouch BEGIN");
            }

            if(isEnd)
            {
                mTouchStateOverview = TouchStatesMobile.None;
                Debug.Log ("SingleTouch END");
            }
            else
            if(isPan)
            {
                mTouchStateOverview = TouchStatesMobile.Pan;

                //pan around the camera pivot
                Vector2 delta = touch0.deltaPosition;
                
                Debug.Log("SingleTouch PAN: " + delta);
                Vector3 moveX   = WbDivingController.mCamera.transform.right;
                // Crossing world up with the camera's right vector gives a horizontal forward
                // direction, so panning stays level whatever the camera pitch.
                Vector3 moveY   = Vector3.Cross(Vector3.up, moveX);

                mDeltaPos = (moveY * delta.y + moveX * -delta.x) * 10.0F * curSpeed;
            }
                
        }
        else if(Input.touchCount == 2)
        {
		    Touch touch0 = Input.GetTouch(0);
            Touch touch1 = Input.GetTouch(1);
                        
            // Either finger beginning resets the baseline points, so adding a second finger
            // restarts the gesture.
            if(touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
            {
                mTouchStateOverview = TouchStatesMobile.Dual;
                mTouchOverviewP0    = getNormalizedPos (touch0.position);
                mTouchOverviewP1    = getNormalizedPos (touch1.position);
                Debug.Log ("DualTouch BEGIN");
            }
                
            // Only the first finger ending leaves Dual state; lifting the second finger alone does
            // not.
            if(touch0.phase == TouchPhase.Ended)
            {
                mTouchStateOverview = TouchStatesMobile.None;
                Debug.Log ("DualTouch END");
            }

            if(mTouchStateOverview == TouchStatesMobile.Dual)
            {
                if(touch0.phase == TouchPhase.Moved)
                {
                    Vector2 v0 = getNormalizedPos(touch0.position);
                    Vector2 v1 = getNormalizedPos(touch1.position);

                    Vector2 rV = v1-v0;
                    Vector2 lV = mTouchOverviewP1 - mTouchOverviewP0;

                    // The dot product with the perpendicular of the baseline gives the turn
                    // direction, and Vector2.Angle gives its size in degrees.
                    float sign     = Mathf.Sign( Vector2.Dot(rV, new Vector2(-lV.y, lV.x)) );
                    float angle    = Vector2.Angle(lV,rV)*sign;

                    // Vertical movement of each finger since the gesture began. Example: both
                    // fingers moved down by 0.1 gives ospread = spread = 0.1, so tilt = 18.
                    float ospread  = (mTouchOverviewP0 - v0).y;
                    float tilt     = 0.0F;
                    float spread   = (mTouchOverviewP1 - v1).y;
                    if(ospread-spread < 0.1)
                        tilt = (ospread + spread)*90.0F;

                    float sizer    = rV.magnitude;
                    float sizel    = lV.magnitude;

                    // Zoom is measured only when both finger spans exceed 0.25 of the screen;
                    // otherwise it stays at 1. Example: a span of 0.3 growing to 0.45 gives 1.5.
                    if(sizer>0.25F && sizel>0.25F)
                        lerpZoom = sizer/sizel;

                    Debug.Log ("DualTouch MOVE: a:" + angle + " t:" + tilt + " z:" + lerpZoom);

                    // The pivot lies lookDist ahead of the camera and is dropped to y = 0, so the
                    // camera orbits a point on the ground plane.
                    Vector3 pivot   = cameraTransform.position + cameraTransform.forward*lookDist;
                    pivot.y = 0.0F;
                    cameraTransform.RotateAround(pivot, Vector3.up, angle*0.07F);
                    cameraTransform.RotateAround(pivot, cameraTransform.right, tilt*0.02F);

                    // add for outofboundscheck
                    Vector3 f0 = cameraTransform.forward;
                    // Clamping forward.y to -0.5..0 keeps the camera level or looking down, never
                    // up.
                    f0.y = Mathf.Clamp (f0.y, -0.5F, 0.0F);
                    cameraTransform.forward = f0;

                    // Eases the stored zoom toward this frame's ratio, using the frame time as the
                    // Lerp factor.
                    mDeltaZoomLerp = Mathf.Lerp (mDeltaZoomLerp, lerpZoom, WbDivingController.mDT);
                }
            }
        }
    }
}
