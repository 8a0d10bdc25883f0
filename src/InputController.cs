/*
 * Turns mouse, keyboard, gamepad and touch-gesture input into InputEventArgs raised through
 * On_Input, each tagged with a TAG_ACTION and a Vector3 payload. Start finds the AppController,
 * adds and configures an EasyTouch component and sets NGUI camera flags. Each Update then reports
 * app-state changes, refreshes the screen rectangle and calls PollMouseAndKeyInput, which reads
 * axes and buttons and sends them to per-button handlers whose effect depends on
 * AppController.appState. The touch handlers share _oldMousePos, _deltaMousePos and the fingerDown
 * array with the mouse path. Every action goes through a helper that tests it against the
 * enabledActions bit mask before TriggerEvent raises it.
 */
using UnityEngine;
using System;

/// <summary>
/// This class abstracts input. It triggers a "InputEvent" event when input
/// has taken place. Not a singleton object, because more diving Mmodes (BOSS,SOS,...)
/// want to subscribe their own copy of the class to avoid having all the code in one class.
/// For debugging, just add a subscriber for InputEvent and write the print out
/// whatever you want.
/// </summary>

public class InputController : MonoBehaviour
{
    // values for pc control
    private const float PC_PAN_SCALE = 0.0085f;
    private const float PC_ROTATE_SCALE = 0.005f;
    private const float PC_ZOOM_SCALE = 2.5f;
    private const float PC_MWHEEL_SCALE = 1.75f;
    /// <summary>
    /// Applied with Vector3.Scale to the move direction in PollMouseAndKeyInput, and the zero y
    /// keeps moves flat: a direction of (1,0,1) becomes (0.07,0,0.07).
    /// </summary>
    private readonly Vector3 PC_MOVE_SCALE = new Vector3(0.07f, 0f, 0.07f);
    private readonly Vector3 PC_SPRINT_SCALE = new Vector3(0.28f, 0f, 0.28f);

    // values for touch control
    private const float TOUCH_PAN_SCALE = 0.0025f; 
    /// <summary>
    /// Multiplies the pinch delta in On_PinchIn and On_PinchOut, and GuidanceTool multiplies it by
    /// a further 10: a deltaPinch of 5 gives 0.15, or 1.5 in GuidanceTool.
    /// </summary>
    private const float TOUCH_ZOOM_SCALE = 0.03f;
    private const float TOUCH_ROTATE_SCALE = 0.0025f;
    /// <summary>
    /// Twist angles are multiplied by this in all three app states, so a 4 degree twist is sent as
    /// 10.
    /// </summary>
    private const float TOUCH_TWIST_SCALE = 2.5f;
    private readonly Vector3 TOUCH_MOVE_SCALE = new Vector3(1f, 1f, 0.5f);

    private readonly Vector3 TOUCH_MOVE_SCALE_DIVING = new Vector3(0.1f, 0f, 0.1f);

    /// <summary>
    /// Used for two things: as EasyTouch's minPinchLength, and as the value at which the emulated
    /// right trigger counts as pressed in PollMouseAndKeyInput.
    /// </summary>
    private const float TOUCH_MIN_ZOOM = 0.2f;
    /// <summary>
    /// Compared with LastInputTime in OnLeftClickDown, so two viewport left presses no more than
    /// 0.3 s apart raise DOUBLE_CLICKTOUCH.
    /// </summary>
    private const float DOUBLE_CLICK_TIME = 0.3f;
    /// <summary>
    /// Length of fingerDown. Gesture finger indices are used directly as indices into that array,
    /// so they must be in the range 0 to 4.
    /// </summary>
    private const int MAX_SUPPORT_TOUCH = 5;
    
    public GameObject leftJoystickPrefab;
    public GameObject rightJoystickPrefab;
    /// <summary>
    /// CheckNGUICollision returns false when this is null, but Start dereferences it without a
    /// check, so it must be assigned before Start runs.
    /// </summary>
    public Camera NGUI_Camera;
    /// <summary>
    /// Created in CreateEasyTouch. Update reads it every frame, so Update depends on Start having
    /// run first.
    /// </summary>
    private EasyTouch _et;
   
    public bool doSprint;

    private bool isTouchDown;
    private bool isTouchUp;
    private bool isTouch;
    private bool tDownDelay;
    private float touchAxisX;
    private float touchAxisY;
    private Vector2 touchPos;
    private float deltaPinch;
    /// <summary>
    /// Seconds since the last viewport left press. LateUpdate adds to it and OnLeftClickDown resets
    /// it.
    /// </summary>
    private float _lastInputTime;
    private bool hadClick;
    private bool hadClickDown;
    private bool hadClickUp;
    /// <summary>
    /// Working value shared by the mouse and touch handlers. PollMouseAndKeyInput recomputes it
    /// from the mouse axes each frame, and each handler scales it in place, so after a handler runs
    /// it holds the scaled value, not the raw one.
    /// </summary>
    private Vector2 _deltaMousePos;

    //fingerDownArray contains booleans to check which fingers are pressed currently and which are not
    //needed to determine if the first finger is lifted
    bool[] fingerDown;

    /// <summary>
    /// Full-screen rectangle kept current by UpdateScreenRect. It is used to reject mouse positions
    /// and touches that fall outside the screen.
    /// </summary>
    private Rect _screenRect;

    /// <summary>
    /// Raised by TriggerEvent with this instance as the sender and an InputEventArgs carrying the
    /// action, the payload and the current mouse position.
    /// </summary>
    public event InputEvent On_Input;

    /// <summary>
    /// Found by the object name "App Controller" in Start. Its appState chooses the branch taken in
    /// the mouse and touch handlers.
    /// </summary>
    private AppController _appctrl;

    /// <summary>
    /// Bit mask that each action helper ANDs with its LAYER value. Start sets it to -1, which turns
    /// on all bits and so enables every action until it is changed.
    /// </summary>
    public LayerMask enabledActions;

    /// <summary>
    /// Toggled by viewport left presses in DivingMode. While it is true, the cursor is hidden and
    /// locked and mouse motion is sent as Rotate.
    /// </summary>
    private bool mouseIsInNavigationMode;
    /// <summary>
    /// Invoked by SetMouseNavigationMode with the new state.
    /// </summary>
    public Action<bool> OnMouseInNavigationMode_PC;
    /// <summary>
    /// Invoked at the end of every OnSpeedAction with the resulting speedLevel. It also fires when
    /// the level was already at a limit and did not change.
    /// </summary>
    public Action<int> OnSpeedLevelChanged_PC;
    /// <summary>
    /// Set in Start when any name from Input.GetJoystickNames is non-empty. It gates every gamepad
    /// axis read in PollMouseAndKeyInput.
    /// </summary>
    public bool JoystickPresent;

    /// <summary>
    /// Reference point for drag deltas, which are computed as old minus new. Both the mouse poll
    /// and the touch handlers write it.
    /// </summary>
    private Vector2 _oldMousePos;
    /// <summary>
    /// The last app state Update has seen. While AppController reports a different state, Update
    /// raises OnAppStateChanged once and then stores the new state.
    /// </summary>
    private AppController.AppState currentAppState;
    public Action<AppController.AppState> OnAppStateChanged;



    /// <summary>
    /// Set once by the first Start. It keeps a later Start call, made through ChangeJoystickState,
    /// from running the one-time setup again.
    /// </summary>
    public bool IsInit
    {
        get;
        private set;
    }

    public float LastInputTime
    {
        get { return _lastInputTime; }
        private set { _lastInputTime = value; }
    }


    /// <summary>
    /// Signed speed step count: positive means forward and negative means backward. OnSpeedAction
    /// keeps it between -4 and 5.
    /// </summary>
    private int speedLevel;
    private float inputAxisVertical;
    private float inputAxisHorizontal;
    /// <summary>
    /// Takes the values -1, 0 or 1, set from the speed level or from the rounded left-stick
    /// vertical axis. It becomes the z of the move direction in every poll, so a nonzero value
    /// keeps producing Move events with no key held.
    /// </summary>
    private int forwardBaseVector;
    private bool mouseIsOverViewport;

    /// <summary>
    /// Records where the current left press began. DOWN_NGUI makes the rest of the poll skip
    /// release, middle-button and wheel handling until that button is released.
    /// </summary>
    private MouseStatus mouseLeftStatus;
    private MouseStatus mouseRightStatus;


    /// <summary>
    /// Pressed keeps the trigger's held state across frames. Down is true only on the first frame
    /// the trigger passes its threshold, which gives one speed step per pull.
    /// </summary>
    private bool JoystickTriggerLeftPressed;
    private bool JoystickTriggerLeftDown;                         
    
    public JoystickState _jsState
    {
        get;
        private set;
    }

    public enum JoystickState
    {
        INVALID,
        NONE,
        BOTH,
        ONLY_RIGHT,
        ONYLY_LEFT
    }


    public static readonly float MaxDiverSpeed = 0.7f;

    public float maxBackwardSpeed_mps = 4f;
    public float maxForwardSpeed_mps = 14f;

    private bool RemoveSecondFingerSimulationTexture = true;

    /// <summary>
    /// Together with the step sizes below, these set the range: forward stops at 5, and backward
    /// stops at -(2 * 2) = -4.
    /// </summary>
    private int maxSpeedStepsForward_PC = 5;
    private int maxSpeedStepsBackward_PC = 2;

    /// <summary>
    /// Backward steps are 2 wide and forward steps are 1 wide. Starting from -4, forward presses go
    /// -2, 0, 1, 2 and so on up to 5.
    /// </summary>
    private int speedForwardStepSize = 1;
    private int speedBackwardStepSize = 2;

    #region Public


    /// <summary>
    /// GetClickDown, GetClickUp and GetClick wrap the Unity mouse-button queries directly. Button 0
    /// is left, 1 is right and 2 is middle.
    /// </summary>
    public bool GetClickDown(int button)
    {
        bool value = false;

        value = Input.GetMouseButtonDown(button);

        return value;
    }


    public bool GetClickUp(int button)
    {
        bool value = false;

        value = Input.GetMouseButtonUp(button);

        return value;
    }


    public bool GetClick(int button)
    {
        bool value = false;

        value = Input.GetMouseButton(button);

        return value;
    }

    /// <summary>
    /// The axis name must be defined in Unity's Input Manager, otherwise Input.GetAxis throws an
    /// ArgumentException.
    /// </summary>
    public float GetAxis(string axis)
    {
        float val = 0f;

        val = Input.GetAxis(axis);

        return val;
    }

    /// <summary>
    /// Returns the mouse position in screen pixels, with z equal to 0.
    /// </summary>
    public Vector3 Position()
    {
        Vector3 val = Vector3.zero;

        val = Input.mousePosition;

        return val;
    }

    #endregion

    void OnEnable()
    {
    }

    void OnDisable()
    {
        UnsubscribeEvent();
    }

    /// <summary>
    /// Also turns navigation mode off, so the cursor is shown and unlocked again when this
    /// component goes away.
    /// </summary>
    void OnDestroy()
    {
        UnsubscribeEvent();
        SetMouseNavigationMode(false);
    }

    void UnsubscribeEvent()
    {
    }

    #region MonoBehaviour

    /// <summary>
    /// Can run twice, once from Unity and once through ChangeJoystickState. Only the IsInit block
    /// is guarded; joystick detection below repeats on every call.
    /// </summary>
    void Start()
    {
        if (!IsInit)
        {
            // GameObject.Find returns null when no object has that name, and GetComponent would
            // then throw.
            _appctrl = GameObject.Find("App Controller").GetComponent<AppController>();
            _jsState = JoystickState.NONE;

            // Seeds the drag reference point so the first computed delta is measured from the
            // mouse position at startup.
            _oldMousePos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);

            CreateEasyTouch();

            IsInit = true;
            isTouchDown = false;
            isTouchUp = false;
            isTouch = false;
            tDownDelay = false;
            touchPos = Vector3.zero;
            deltaPinch = 0f;
            LastInputTime = 0f;
            hadClick = false;
            hadClickDown = false;
            hadClickUp = false;

            // One flag per supported finger, all false. On_TouchStart sets a flag and On_TouchUp
            // clears it.
            fingerDown = new bool[MAX_SUPPORT_TOUCH];
            for (int i = 0; i < MAX_SUPPORT_TOUCH; i++)
            {
                fingerDown[i] = false;
            }

            // -1 sets every bit, so every action starts out enabled.
            enabledActions = -1;
            _screenRect = new Rect(0, 0, Screen.width, Screen.height);
            NGUI_Camera.GetComponent<UICamera>().useController = false;
            // UICamera.fallThrough makes NGUI send events that no widget catches to this object.
            // That is how OnPress and OnHover below receive them.
            UICamera.fallThrough = gameObject;
            NGUI_Camera.GetComponent<UICamera>().useTouch = false;
        }

        // Input.GetJoystickNames can contain empty strings for empty slots, so only a non-empty
        // name counts as a connected gamepad.
        JoystickPresent = false;
        foreach (string joystickName in Input.GetJoystickNames())
        {
            if (!string.IsNullOrEmpty(joystickName))
            {
                JoystickPresent = true;
                break;
            }
        }
    }

    private void SetCameraController(AppController.AppState appState)
    {
        switch (Application.platform)
        {
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
                break;
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                break;
        }
    }


    /// <summary>
    /// Scales the raw mouse axes before any per-state scale. In navigation mode, a Mouse X of 1
    /// gives -8, and -8 * 0.005 gives a yaw of 0.04.
    /// </summary>
    private float mouseTurnSpeed = 8f;

    void Update()
    {
        // Clears EasyTouch's simulated second-finger texture whenever it is set.
        if (_et.secondFingerTexture != null)
        {
            RemoveSecondFingerSimulationTexture = false;
            _et.secondFingerTexture = null;
            _et.showSecondFinger = false;
        }

        // Compares the state every frame, so listeners hear about a change on the first frame it
        // is visible here.
        if (_appctrl.appState != currentAppState)
        {
            if (OnAppStateChanged != null)
                OnAppStateChanged(_appctrl.appState);

            currentAppState = _appctrl.appState;

            SetCameraController(currentAppState);
        }

        UpdateScreenRect();

        PollMouseAndKeyInput();

        // The arrow keys zoom by a fixed 0.1 per frame while held, so the zoom speed depends on
        // the frame rate. Down sends a positive amount and Up a negative one.
        if (Input.GetKey(KeyCode.DownArrow))
        {
            Zoom(0.1f);
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            Zoom(-0.1f);
        }
    }

    /// <summary>
    /// Set to true by a keyboard vertical press and to false by gamepad input. When a gamepad is
    /// present and its left stick is idle, the keyboard and speed-level direction only moves while
    /// this is true.
    /// </summary>
    private bool MouseInUse = true;

    void LateUpdate()
    {
        // Measured here, after all Update calls, so a press in Update compares against time that
        // excludes the current frame.
        LastInputTime += Time.deltaTime;
    }

    #endregion

    #region Private

    /// <summary>
    /// The third InputEventArgs value is always Input.mousePosition, including for touch events,
    /// whose touch position travels in the payload instead.
    /// </summary>
    void TriggerEvent(TAG_ACTION ietype, Vector3 val)
    {
        if (On_Input != null)
        {
            On_Input(this, new InputEventArgs(ietype, val, Input.mousePosition));
        }
        else if (Debug.isDebugBuild)
        {
            UnityEngine.Debug.Log("InputController::TriggerEvent(): Event not initialized. Handle Missing.");
        }
    }

    /// <summary>
    /// Marks NGUI widgets on the layer named by Overview.STR_LAYER_NGUI. Clearing swipeKey and
    /// twistKey leaves those gestures with no keyboard key assigned.
    /// </summary>
    void CreateEasyTouch()
    {
        _et = gameObject.AddComponent<EasyTouch>();

        _et.enabledNGuiMode = true;
        _et.enableRemote = true;
        _et.nGUICameras.Add(NGUI_Camera);
        _et.nGUILayers.value = 1 << LayerMask.NameToLayer( Overview.STR_LAYER_NGUI );
        _et.swipeKey = KeyCode.None;
        _et.twistKey = KeyCode.None;
        _et.minPinchLength = TOUCH_MIN_ZOOM;
    }

    void LoadInputSettings()
    {
        InputSettings _cfgInput = InputSettings.Load();
    }

    #endregion

    #region Interface
    /// <summary>
    /// Calls Start when it has not run yet, so callers can use this before Unity has started the
    /// component.
    /// </summary>
    public void ChangeJoystickState(JoystickState jss)
    {
        if (!IsInit)
        {
            Start();
        }
    }


    /// <summary>
    /// With useCurrMousePos set, pos is replaced by the current mouse position. With no camera
    /// assigned, the result is false.
    /// </summary>
    public bool CheckNGUICollision(Vector2 pos,bool useCurrMousePos=false)
    {
        if (useCurrMousePos)
            pos = Input.mousePosition;

        if (NGUI_Camera != null)
        {
            return UtilityHelper.checkNGUICollision(NGUI_Camera, pos);
        }
        else
        {
            return false;
        }
    }

    #endregion

    /// <summary>
    /// Rebuilds the rectangle only when the screen size changes, so a window resize is picked up on
    /// the next frame.
    /// </summary>
    public void UpdateScreenRect()
    {
        if(Screen.width != _screenRect.width || Screen.height != _screenRect.height)
        _screenRect = new Rect(0, 0, Screen.width, Screen.height);
    }

    /// <summary>
    /// The payload carries the amount in x, and y and z are 0. The overload below puts a zoom
    /// centre in y and z.
    /// </summary>
    void Zoom(float amount)
    {
        // The event is raised only when the AND of the ZOOM bit and enabledActions is positive.
        // The helpers below follow the same test for their own bits.
        int en =  (int)LAYER.ZOOM & enabledActions.value;
        Vector3 v = new Vector3(amount, 0, 0);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.ZOOM, v);
        }
    }

    /// <summary>
    /// Payload is (amount, centreX, centreY) in screen pixels.
    /// </summary>
    void Zoom(float amount, float _centerX, float _centerY)
    {
        int en = (int)LAYER.ZOOM & enabledActions.value;
        Vector3 v = new Vector3(amount, _centerX, _centerY);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.ZOOM, v);
        }
    }

    void Twist(float angle)
    {
        int en = (int)LAYER.TWIST & enabledActions.value;
        Vector3 v = new Vector3(angle, 0, 0);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.TWIST, v);
        }
    }

    /// <summary>
    /// Payload is (angle, centreX, centreY), used by GuidanceTool twists.
    /// </summary>
    void Twist(float angle, float _centerX, float _centerY)
    {
        int en = (int)LAYER.TWIST & enabledActions.value;
        Vector3 v = new Vector3(angle, _centerX, _centerY);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.TWIST, v);
        }
    }

    /// <summary>
    /// The 2D pan direction goes into x and y, and z is 0.
    /// </summary>
    void Pan(Vector2 dir)
    {
        int en = (int)LAYER.PAN & enabledActions.value;
        Vector3 v = new Vector3(dir.x, dir.y, 0);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.PAN, v);
        }
    }

    void Rotate(Vector3 dir)
    {
        int en = (int)LAYER.ROTATE & enabledActions.value;
        Vector3 v = new Vector3(dir.x, dir.y, dir.z);
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.ROTATE, v);
        }
    }

    /// <summary>
    /// The direction is passed through unchanged, already scaled by the caller.
    /// </summary>
    void Move(Vector3 dir)
    {
        int en = (int)LAYER.MOVE & enabledActions.value;
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.MOVE, dir);
        }
    }

    /// <summary>
    /// touchCenterStartPos is reset to zero before it is sent, so this payload is always the zero
    /// vector. The next two-finger start sets the centre again.
    /// </summary>
    void Cancel2Fingers()
    {
        int en = (int)LAYER.CANCEL_DOUBLECLICK & enabledActions.value;

        if (en > 0)
        {
            touchCenterStartPos = Vector2.zero;
            Vector3 centerPosVector3 = touchCenterStartPos;
            TriggerEvent(TAG_ACTION.CANCEL_DOUBLE_CLICKTOUCH, centerPosVector3);
        }
    }

    // TouchStart
    void ClickTouch()
    {
        // The payload is touchStartPos from the last touch start, also when this is reached from a
        // mouse press. The mouse position still reaches listeners through the event args.
        int en = (int)LAYER.CLICKTOUCH & enabledActions.value;

        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.CLICKTOUCH, touchStartPos);
        }
    }

    void CancelClickTouch()
    {
        int en = (int)LAYER.CANCEL_CLICKTOUCH & enabledActions.value;

        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.CANCEL_CLICKTOUCH, touchStartPos);
        }
    }

    /// <summary>
    /// The payload is the start centre recorded by the last two-finger touch.
    /// </summary>
    void DoubleClickTouch()
    {
        int en = (int)LAYER.DOUBLECLICK & enabledActions.value;

        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.DOUBLE_CLICKTOUCH, touchCenterStartPos);
        }
    }

    #region Mouse and Keyboard

    // Press
    void OnLeftClickDown()
    {
        // Reached only for left presses that start over the viewport. The click is raised first,
        // then the double-click test, and the timer is reset last. For presses 0.2 s apart, the
        // second press sees 0.2 <= 0.3 and raises DOUBLE_CLICKTOUCH.
        hadClickDown = true;
        ClickTouch();
        if (LastInputTime <= DOUBLE_CLICK_TIME)
        {
            DoubleClickTouch();
        }
        LastInputTime = 0f;

        switch(_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                break;
            case AppController.AppState.GuidanceTool:
                break;
            case AppController.AppState.DivingMode:
                // In DivingMode each viewport left press flips navigation mode, so a press turns
                // mouse-look on and the next press turns it off.
                if (!mouseHoveringNGUI)
                {
                    SetMouseNavigationMode(!mouseIsInNavigationMode);
                }
                break;
        }
    }

    /// <summary>
    /// Uses the Screen.showCursor and Screen.lockCursor properties to hide and lock the cursor
    /// together with the flag, then notifies listeners.
    /// </summary>
    private void SetMouseNavigationMode(bool isOn)
    {
        mouseIsInNavigationMode = isOn;
        Screen.showCursor = !isOn;
        Screen.lockCursor = isOn;

        if (OnMouseInNavigationMode_PC != null)
            OnMouseInNavigationMode_PC(mouseIsInNavigationMode);
    }

    // Release
    void OnLeftClickUp()
    {
        // Runs on any left release unless a press on an NGUI element is still being tracked,
        // because PollMouseAndKeyInput returns before reaching this call in that case.
        hadClickUp = true;
        CancelClickTouch();

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                break;
            case AppController.AppState.GuidanceTool:
                break;
            case AppController.AppState.DivingMode:
                break;
        }
    }

    // Drag
    void OnLeftClick()
    {
        // Skips the first held frame: hadClick is false, so it is set and the method returns.
        // PollMouseAndKeyInput resets hadClick once the button is no longer held, so dragging
        // begins on the second frame.
        if (!hadClick)
        {
            hadClick = true;
            return;
        }

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:

                // With a Mouse X of 0.5, the raw delta is -4 and becomes a pan of -0.034 after
                // scaling.
                _deltaMousePos = _deltaMousePos * PC_PAN_SCALE;

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }

                break;

            case AppController.AppState.GuidanceTool:

                _deltaMousePos = _deltaMousePos * PC_ROTATE_SCALE;


                // Vertical mouse motion becomes pitch, and negated horizontal motion becomes yaw.
                Rotate(new Vector3(_deltaMousePos.y, -_deltaMousePos.x, 0));

                break;

            case AppController.AppState.DivingMode:

                break;
            default:
                break;
        }
    }

    // Press
    void OnRightClickDown()
    {
        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:

                break;

            case AppController.AppState.GuidanceTool:


                break;

            case AppController.AppState.DivingMode:
                break;
            default:
                break;
        }
    }


    // Release
    void OnRightClickUp()
    {
        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                break;

            case AppController.AppState.GuidanceTool:
                break;

            case AppController.AppState.DivingMode:
                break;
            default:
                break;
        }
    }

    // Drag
    void OnRightClick()
    {
        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:

                break;

            case AppController.AppState.GuidanceTool:


                // A right drag pans in GuidanceTool and in DivingMode, using the same scale as a
                // left-drag pan in RegionMap.
                _deltaMousePos = _deltaMousePos * PC_PAN_SCALE;

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }
                break;


            case AppController.AppState.DivingMode:

                _deltaMousePos = _deltaMousePos * PC_PAN_SCALE;

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }
                break;
            default:
                break;
        }
    }


    void OnMiddleClickDown()
    {
        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
             
                break;

            case AppController.AppState.GuidanceTool:

                break;
            default:
                break;
        }
    }

    void OnMiddleClickUp()
    {
        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
               
                break;

            case AppController.AppState.GuidanceTool:
                break;

            case AppController.AppState.DivingMode:
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called every frame the middle button is held, unless the NGUI gate returned earlier.
    /// Vertical mouse motion zooms in RegionMap and DivingMode: a delta of 0.04 zooms by 0.1.
    /// </summary>
    void OnMiddleClick()
    {
        float delta = 0f;

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:

                delta = _deltaMousePos.y;

                if (delta != 0)
                {
                    Zoom(delta * PC_ZOOM_SCALE);
                }
                break;
            case AppController.AppState.GuidanceTool:

                break;

            case AppController.AppState.DivingMode:

                delta = _deltaMousePos.y;

                if (delta != 0)
                {
                    Zoom(delta * PC_ZOOM_SCALE);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// fakeAxisValue is -1, 0 or +1, and the zoom is centred on the screen middle using integer
    /// division. A value of +1 becomes 1.75, which zooms by -0.56875 in GuidanceTool and by
    /// -2.31875 in RegionMap.
    /// </summary>
    void OnJoystickReplacingMouseWheel(float fakeAxisValue)
    {
        float delta = fakeAxisValue;
        delta *= PC_MWHEEL_SCALE;

        float currentMouseX = Screen.width / 2;
        float currentMouseY = Screen.height / 2;

        if (_appctrl.appState == AppController.AppState.GuidanceTool)
        {
            if (delta != 0)
            {
                Zoom(-delta * PC_ZOOM_SCALE * 0.13f, currentMouseX, currentMouseY);
            }
        }
        else if (_appctrl.appState == AppController.AppState.RegionMap)
        {
            if (delta != 0)
            {
                Zoom(-delta * PC_ZOOM_SCALE * 0.53f, currentMouseX, currentMouseY);
            }
        }
    }

    /// <summary>
    /// The sign is flipped, so a scroll of +0.1 becomes 0.175 and then a zoom of -0.4375. Only
    /// GuidanceTool passes the cursor as the zoom centre.
    /// </summary>
    void OnMouseWheel()
    {
        float delta = Input.GetAxis("Mouse ScrollWheel");
        delta *= PC_MWHEEL_SCALE;

        float currentMouseX = Input.mousePosition.x;
        float currentMouseY = Input.mousePosition.y;
             switch (_appctrl.appState)
             {
                 case AppController.AppState.RegionMap:
                     if (delta != 0)
                     {
                         Zoom(-delta * PC_ZOOM_SCALE);
                     }
                     break;

                 case AppController.AppState.GuidanceTool:
                     if (delta != 0)
                     {
                         Zoom(-delta * PC_ZOOM_SCALE, currentMouseX, currentMouseY);
                     }
                     break;

                 case AppController.AppState.DivingMode:
                     if (delta != 0)
                     {
                         Zoom(-delta * PC_ZOOM_SCALE);
                     }
                     break;
                 default:
                     break;
             }


  
    }

    public int SpeedLevel
    {
        get { return speedLevel; }
    }
    public int MaxSpeedStepsForward_PC
    {
        get { return maxSpeedStepsForward_PC; }
    }
    public int MaxSpeedStepsBackward_PC
    {
        get { return maxSpeedStepsBackward_PC; }
    }
    public int SpeedForwardStepSize
    {
        get { return speedForwardStepSize; }
    }
    public int SpeedBackwardStepSize
    {
        get { return speedBackwardStepSize; }
    }

    /// <summary>
    /// Moves one step per call in the direction of inputAxisVertical. Forward adds 2 while the
    /// level is negative, else adds 1, and stops at 5. Backward subtracts 2 while the level is at
    /// or below 0, else subtracts 1, and stops at -4. From 0, two backward presses give -2 and then
    /// -4.
    /// </summary>
    void OnSpeedAction()
    {

            if (inputAxisVertical > 0)
            {
                if (speedLevel < maxSpeedStepsForward_PC)
                {
                    if (speedLevel < 0)
                    {
                        speedLevel += speedBackwardStepSize;
                    }
                    else
                    {
                        speedLevel += speedForwardStepSize;
                    }
                }
            }
            else if (inputAxisVertical < 0)
            {
                if (speedLevel > -(maxSpeedStepsBackward_PC * speedBackwardStepSize))
                {
                    if (speedLevel <= 0)
                    {
                        speedLevel -= speedBackwardStepSize;
                    }
                    else
                    {
                        speedLevel -= speedForwardStepSize;
                    }
                }
            }

            // The multiplier doubles per step away from zero: level 3 gives 8 and level -4 gives
            // 16. The sign of the level sets the forward direction.
            if (speedLevel > 0)
            {
                CameraController.speedMulti = (int)Mathf.Pow(2, speedLevel);
                forwardBaseVector = 1;


            }
            else if (speedLevel < 0)
            {
                CameraController.speedMulti = (int)Mathf.Pow(2, -speedLevel);
                forwardBaseVector = -1;
            }
            else
            {
                CameraController.speedMulti = 1;
                forwardBaseVector = 0;
            }


            if (OnSpeedLevelChanged_PC != null)
                OnSpeedLevelChanged_PC(speedLevel);

    }

    /// <summary>
    /// Applied after a gamepad speed step, so a gamepad never leaves the level below 1. At level 1,
    /// a bumper press steps to 0, and listeners are told 0, before this sets the level back to 1.
    /// </summary>
    void OnSpeedActionJoystickOrGamePadOverride()
    {
        if (speedLevel < 1)
        {
            CameraController.speedMulti = 1;
            speedLevel = 1;
        }
    }


    #endregion
    float JoystickTriggerLeftValue;




    /// <summary>
    /// Runs once per frame from Update. It handles the gamepad, speed and movement first, then
    /// rotation, then mouse presses and drags, then releases, the middle button and zoom. The NGUI
    /// gate in between can end the method early.
    /// </summary>
    void PollMouseAndKeyInput()
    {
        float JoystickTriggerValue = 0f;

        float joystickLeftVertical = 0f;
        float joystickLeftHorizontal = 0f;
        float joystickRightVertical = 0f;
        float joystickRightHorizontal = 0f;

        if (this.JoystickPresent)
        {
            joystickLeftVertical = Input.GetAxis("VerticalLeftJoystick");
            joystickLeftHorizontal = Input.GetAxis("HorizontalLeftJoystick");

            joystickRightVertical = Input.GetAxis("VerticalRightJoystick");
            joystickRightHorizontal = Input.GetAxis("HorizontalRightJoystick");

            // The combined trigger axis is split with a 0.1 dead zone: -0.6 gives a left value of
            // 0.6 and a right value of 0, and values in between leave both at 0.
            float TriggerAxisVyal = Input.GetAxis("TriggerLeftRightJoystick"); 

            float TriggerRightEmulated = 0f;
            float TriggerLeftEmulated = 0f;

            if (TriggerAxisVyal < -0.1f)
            {
                TriggerLeftEmulated = Mathf.Abs(TriggerAxisVyal);
                TriggerRightEmulated = 0f;
            }
            else if (TriggerAxisVyal > 0.1f)
            {
                TriggerLeftEmulated = 0f;
                TriggerRightEmulated = TriggerAxisVyal;
            }

            // Edge detection for JoystickTriggerLeftDown, driven by TriggerRightEmulated. It is
            // true only on the frame that value first reaches 0.2, and it can fire again only
            // after the value drops below 0.2.
            JoystickTriggerLeftDown = false;

            if (TriggerRightEmulated < TOUCH_MIN_ZOOM) // if not pressed
            {
                if (JoystickTriggerLeftPressed)
                {
                    JoystickTriggerLeftPressed = false;
                    JoystickTriggerLeftDown = false;
                }
                else
                {
                    JoystickTriggerLeftDown = false;
                }
            }
            else
            {
                if (!JoystickTriggerLeftPressed)
                {
                    JoystickTriggerLeftPressed = true;
                    JoystickTriggerLeftDown = true;

                }
                else
                {
                    JoystickTriggerLeftDown = false;
                }
            }

            bool isBumperLeftPressed = Input.GetButtonDown("BumperLeftJoystick");

            // Ends as -1 for a bumper press, +1 for a trigger edge, or 0 when both or neither
            // happen in the same frame.
            JoystickTriggerValue = 0f;

            if (isBumperLeftPressed)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("isBumperLeftPressed");
                JoystickTriggerValue -= 1f;
            }

            if (JoystickTriggerLeftDown)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("JoystickTriggerLeftDown");
                JoystickTriggerValue += 1f;
            }

        }

        inputAxisVertical = Input.GetAxis("Vertical");

        if (JoystickPresent && Mathf.Abs(JoystickTriggerValue) > 0.1f)
        {
            // Adding the trigger value to the vertical axis lets OnSpeedAction treat a gamepad
            // step like a keyboard step.
            inputAxisVertical +=  JoystickTriggerValue;
        }

        inputAxisHorizontal = Input.GetAxis("Horizontal");

        mouseIsOverViewport = _screenRect.Contains(Input.mousePosition);

        // A keyboard vertical press steps the speed once per press; holding the key does not
        // repeat it.
        if (Input.GetButtonDown("Vertical"))
        {
            MouseInUse = true;
            OnSpeedAction();
        }
        else
        {
            if (JoystickPresent && Mathf.Abs(JoystickTriggerValue) > 0.1f)
            {
                MouseInUse = false;
                OnSpeedAction();
                OnSpeedActionJoystickOrGamePadOverride();
            }

            if (Mathf.Abs(joystickLeftVertical) > 0.1f)
            {
                // The left stick overrides the direction directly: 0.6 rounds to 1, -0.7 to -1,
                // and 0.4 to 0.
                forwardBaseVector = Mathf.RoundToInt(joystickLeftVertical);
                MouseInUse = false;
            }
           
        }

        float inputAxisHorizontal_Joystick = 0f;
        if (JoystickPresent && Mathf.Abs(joystickLeftHorizontal) > 0.1f)
        {
            inputAxisHorizontal_Joystick = joystickLeftHorizontal;

            MouseInUse = false;
        }

        // forwardBaseVector carries over between frames, so any nonzero speed level gives a
        // nonzero direction and a Move every frame.
        Vector3 direction = new Vector3(inputAxisHorizontal + inputAxisHorizontal_Joystick, 0, forwardBaseVector);

        if (direction.sqrMagnitude > 0.001f)
        {
            if (JoystickPresent)
            {
                if (Mathf.Abs(joystickLeftVertical) > 0.1f || Mathf.Abs(joystickLeftHorizontal) > 0.1f)
                {
                    direction.Scale(PC_MOVE_SCALE);
                    // In the MissionBriefing and Overview scenes the left stick pans at half
                    // scale: a direction of (1,0,1) becomes a pan of (0.035,0.035).
                    if (Application.loadedLevel == (int)SceneIndex.MissionBriefing ||
                        Application.loadedLevel == (int)SceneIndex.Overview)
                    {
                        Pan(new Vector2(direction.x, direction.z) * 0.5f);
                    }
                    else
                    {
                        Move(direction);  
                    }
                }
                else if (MouseInUse)
                {
                    
                    direction.Scale(PC_MOVE_SCALE);
                    Move(direction);
                }
            }
            else if (MouseInUse)
            {
                direction.Scale(PC_MOVE_SCALE);
                Move(direction);
            }
        }
        

        // Status is reset on the release frame before the NGUI gate below, so that button's
        // release is not blocked by its own earlier NGUI press.
        if (Input.GetMouseButtonUp(0))
        {
            mouseLeftStatus = MouseStatus.UP;
        }
        if (Input.GetMouseButtonUp(1))
        {
            mouseRightStatus = MouseStatus.UP;
        }
        
        // Both axes are negated and multiplied by mouseTurnSpeed before any per-state scaling.
        _deltaMousePos =  new Vector2( -Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y")) * mouseTurnSpeed;

        Vector2 joystickCalulated = new Vector2(0, 0);

        // joystickCalulated is still zero here, so the navigation-mode rotation contains only
        // mouse motion. The right stick rotates separately below.
        if (mouseIsInNavigationMode)
        {
            _deltaMousePos = _deltaMousePos * PC_ROTATE_SCALE;

            if (_deltaMousePos != Vector2.zero)
            {
                Rotate(new Vector3(_deltaMousePos.y + joystickCalulated.y, -_deltaMousePos.x - joystickCalulated.x, 0));
            }
        }

        if (JoystickPresent)
        {
            if (Mathf.Abs(joystickRightVertical) > 0.1f || Mathf.Abs(joystickRightHorizontal) > 0.1f)
            {
                // Each stick unit gives 7 * 0.005 = 0.035, reduced to 0.014 in the Overview scene.
                // Unlike the mouse, neither axis is negated.
                joystickCalulated = new Vector2(joystickRightHorizontal, joystickRightVertical) * 7f * PC_ROTATE_SCALE;

                if (Application.loadedLevel == (int)SceneIndex.Overview)
                {
                    joystickCalulated = joystickCalulated * 0.4f;
                    Rotate(new Vector3(joystickCalulated.y, joystickCalulated.x, 0));
                }
                else
                {
                    Rotate(new Vector3(joystickCalulated.y, joystickCalulated.x, 0));
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            // A left press counts as a viewport press only if OnPress reported a press outside
            // NGUI before this poll. The flag is then cleared, so each press needs its own report.
            if (mouseHoveringNGUI || !mouseLeftOnNonNgui)
            {
                mouseLeftStatus = MouseStatus.DOWN_NGUI;
            }

            else if (mouseIsOverViewport)
            {
                mouseLeftStatus = MouseStatus.DOWN_VIEWPORT;
                OnLeftClickDown();
            }

            mouseLeftOnNonNgui = false;
        }
        else
        {
            hadClickDown = false;
        }
        if (Input.GetMouseButtonDown(1))
        {
            if (mouseHoveringNGUI)
            {
                mouseRightStatus = MouseStatus.DOWN_NGUI;
            }
            else if (mouseIsOverViewport)
            {
                mouseRightStatus = MouseStatus.DOWN_VIEWPORT;
                OnRightClickDown();
            }
        }

        // Drags continue while the button is held after a viewport press. hadClick is cleared once
        // it is released, so the next drag again skips its first frame.
        if (mouseLeftStatus == MouseStatus.DOWN_VIEWPORT)
        {
            if (Input.GetMouseButton(0))
            {
                OnLeftClick();
            }
            else
            {
                hadClick = false;
            }
        }

        if (mouseRightStatus == MouseStatus.DOWN_VIEWPORT)
        {
            if (Input.GetMouseButton(1))
            {
                OnRightClick();
            }
        }

        // While either button's press started on NGUI, the releases, the middle button and zoom
        // below are skipped.
        if (mouseLeftStatus == MouseStatus.DOWN_NGUI || mouseRightStatus == MouseStatus.DOWN_NGUI)
        {
            return;
        }

        if (Input.GetMouseButtonUp(0))
        {
            OnLeftClickUp();
        }
        else
        {
            hadClickUp = false;
        }

        if (Input.GetMouseButtonUp(1))
        {
            OnRightClickUp();
        }

        // The held check comes first, so on the frame the middle button goes down, OnMiddleClick
        // runs before OnMiddleClickDown.
        if (Input.GetMouseButton(2))
        {
            OnMiddleClick();
        }
        if (Input.GetMouseButtonDown(2))
        {
            OnMiddleClickDown();
        }
        if (Input.GetMouseButtonUp(2))
        {
            OnMiddleClickUp();
        }

        // Wheel zoom and gamepad zoom apply only when the cursor is over the screen and not over
        // NGUI.
        if (!mouseHoveringNGUI && mouseIsOverViewport)
        {
            if (JoystickPresent && Mathf.Abs(JoystickTriggerValue) > 0.1f)
            {
                OnJoystickReplacingMouseWheel(JoystickTriggerValue);
            }

            if (Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                OnMouseWheel();
            }
        }
        // Mouse polling writes the same drag reference point that the touch handlers read.
        _oldMousePos = Input.mousePosition;
    }

    bool mouseHoveringNGUI = false;
    bool mouseLeftOnNonNgui = false;

    private enum MouseStatus
    {
        UP,
        DOWN_NGUI,
        DOWN_VIEWPORT
    }

    /// <summary>
    /// Records the press state that the next left-press check in PollMouseAndKeyInput reads.
    /// </summary>
    public void OnPress(bool isDown)
    {
        mouseLeftOnNonNgui = isDown;
    }

    /// <summary>
    /// Stores the inverse of isOver, so mouseHoveringNGUI is true whenever isOver is false.
    /// </summary>
    public void OnHover(bool isOver)
    {
        mouseHoveringNGUI = !isOver;
    }

    #region Touch

    Vector2 touchStartPos;
    private Vector2 touchCenterStartPos;

    // TouchStart
    private void On_TouchStart(Gesture gesture)
    {
        // A touch that starts on NGUI or off the screen is not recorded in fingerDown. The flag
        // makes On_TouchDown ignore the touch and On_TouchUp consume it.
        if (CheckNGUICollision(gesture.position) || !_screenRect.Contains(gesture.position))
        {
            m_firstTouchOnNGUIelement = true;
            return;
        }

        fingerDown[gesture.fingerIndex] = true;
        isTouchDown = true;
        isTouch = false;
        touchPos = gesture.position;

        touchStartPos = touchPos;
        ClickTouch();

        // Re-anchors the drag reference at the centre of the recorded fingers so the next delta
        // does not jump. Fingers at (100,200) and (300,400) give (200,300).
        Vector2 remainingFinger = GetRemainingFingerPosition();

        if (remainingFinger != Vector2.zero)
        {
            _oldMousePos = remainingFinger;
        }
    }

    // Press
    void On_TouchDown(Gesture gesture)
    {
        if (m_firstTouchOnNGUIelement)
        {
            return;
        }


        // Only single-finger drags are handled here. From an old position of (200,300) to a new
        // one of (210,300) the delta is (-10,0), which becomes a pan of (-0.025,0) in RegionMap or
        // a Rotate of (0,25,0) in GuidanceTool.
        if (gesture.touchCount == 1)
        {
            isTouchUp = false;
            isTouch = true;

            touchAxisX = gesture.deltaPosition.x;
            touchAxisY = gesture.deltaPosition.y;
            touchPos = gesture.position;

            _deltaMousePos =  _oldMousePos - gesture.position;

            switch (_appctrl.appState)
            {
                case AppController.AppState.RegionMap:

                    _deltaMousePos = _deltaMousePos * TOUCH_PAN_SCALE;

                    if (_deltaMousePos != Vector2.zero)
                    {
                        Pan(_deltaMousePos);
                    }

                    break;

                case AppController.AppState.GuidanceTool:

                    _deltaMousePos =  _deltaMousePos * 2.5f; // adjust x and y scale

                    Rotate(new Vector3(_deltaMousePos.y, -_deltaMousePos.x, 0));
                    break;

                case AppController.AppState.DivingMode:

                    _deltaMousePos = _deltaMousePos * TOUCH_PAN_SCALE;

                    if (_deltaMousePos != Vector2.zero)
                    {
                        Pan(_deltaMousePos);
                    }

                    break;
                default:
                    break;
            }

            _oldMousePos = gesture.position;


        }
    }

    // Release
    void On_TouchUp(Gesture gesture)
    {
        // The flag is a single bool shared by all fingers, so the first release after an
        // NGUI-started touch clears it, whichever finger that is.
        if (m_firstTouchOnNGUIelement)
        {
            m_firstTouchOnNGUIelement = false;
            return;
        }

        fingerDown[gesture.fingerIndex] = false;

        // Re-anchors on the fingers still down. When none remain the result is zero and the old
        // anchor is kept.
        Vector2 newPosition = GetRemainingFingerPosition();

        if (newPosition != Vector2.zero)
        {
            _oldMousePos = newPosition;
        }

        // A one-finger release cancels the click. A two- or three-finger release with no recorded
        // fingers left raises the two-finger cancel.
        if (gesture.touchCount == 1)
        {
            isTouchUp = true;
            isTouch = false;
            touchAxisX = 0f;
            touchAxisY = 0f;

            CancelClickTouch();
        }
        else if (gesture.touchCount == 2 || gesture.touchCount == 3)
        {
            if (GetRemainingFingers() == 0)
            {
                Cancel2Fingers();
            }
        }
    }

    // SwipeStart
    void On_SwipeStart(Gesture gesture)

    {
    }

    // Swipe
    void On_Swipe(Gesture gesture)
    {
    }

    // SwipeEnd
    void On_SwipeEnd(Gesture gesture)
    {
    }

    // PinchIn
    void On_PinchIn(Gesture gesture)
    {
        if (CheckNGUICollision(gesture.position) || !_screenRect.Contains(gesture.position))
        {
            return;
        }

        // Zooms around the gesture start position. On_PinchOut negates deltaPinch, so pinching out
        // zooms in the opposite direction to pinching in.
        float delta = gesture.deltaPinch;
        float centerX = gesture.startPosition.x;
        float centerY = gesture.startPosition.y;

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                Zoom(delta * TOUCH_ZOOM_SCALE,centerX,centerY);
                break;

            case AppController.AppState.GuidanceTool:
                Zoom(delta * TOUCH_ZOOM_SCALE * 10f, centerX, centerY);
                break;

            case AppController.AppState.DivingMode:
                Zoom(delta * TOUCH_ZOOM_SCALE, centerX, centerY);
                break;
            default:
                break;
        }
        deltaPinch = delta;
    }

    // PinchOut
    void On_PinchOut(Gesture gesture)
    {
        if (CheckNGUICollision(gesture.position) || !_screenRect.Contains(gesture.position))
        {
            return;
        }

        float delta = -gesture.deltaPinch;
        float centerX = gesture.startPosition.x;
        float centerY = gesture.startPosition.y;

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                Zoom(delta * TOUCH_ZOOM_SCALE, centerX, centerY);
                break;

            case AppController.AppState.GuidanceTool:
                Zoom(delta * TOUCH_ZOOM_SCALE * 10f, centerX, centerY);
                break;

            case AppController.AppState.DivingMode:
                Zoom(delta * TOUCH_ZOOM_SCALE, centerX, centerY);
                break;
            default:
                break;
        }
        deltaPinch = delta;
    }

    // Twist
    void On_Twist(Gesture gesture)
    {
       
        // Only NGUI hits are rejected here, not positions outside the screen. GuidanceTool rotates
        // around the centre stored by the last two-finger start.
        if (CheckNGUICollision(gesture.position))
        {
            return;
        }

        float angle = gesture.twistAngle;

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:
                Twist(angle * TOUCH_TWIST_SCALE);
                break;

            case AppController.AppState.GuidanceTool:
                Twist(angle * TOUCH_TWIST_SCALE, touchCenterStartPos.x, touchCenterStartPos.y);
                break;

            case AppController.AppState.DivingMode:
                Twist(angle * TOUCH_TWIST_SCALE);
                break;
            default:
                break;
        }
        deltaPinch = angle;
    }

    void On_TwistEnd(Gesture gesture)
    {
    }

    // start of cancel pan, zoom
    void On_TouchStart2Fingers(Gesture gesture)
    {
        // Sets the anchor used by On_TouchDown2Fingers and the centre used by double-tap and
        // GuidanceTool twist.
        _oldMousePos =  gesture.position; 
        touchCenterStartPos = gesture.startPosition;
    }

    // while cancel pan, zoom
    void On_TouchDown2Fingers(Gesture gesture)
    {
        // Scrolling only happens when the center of the two first finger touches is outside of a button area.
        if (CheckNGUICollision(gesture.position) || !_screenRect.Contains(gesture.position))
        {
            return;
        }


        // From a delta of (4,-2), the pan is (0.01,-0.005) in RegionMap and DivingMode, and
        // (10,-5) in GuidanceTool.
        _deltaMousePos = (_oldMousePos - gesture.position);

        //_oldMousePos: Last direction of gesture.position
        

        switch (_appctrl.appState)
        {
            case AppController.AppState.RegionMap:

                _deltaMousePos = _deltaMousePos * TOUCH_PAN_SCALE;

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }


                break;

            case AppController.AppState.GuidanceTool:

                _deltaMousePos = _deltaMousePos * 2.5f; // adjust x and y scale

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }

                break;

            case AppController.AppState.DivingMode:
                _deltaMousePos = _deltaMousePos * TOUCH_PAN_SCALE;

                if (_deltaMousePos != Vector2.zero)
                {
                    Pan(_deltaMousePos);
                }

                break;
            default:
                break;
        }


        // Moves the anchor forward so each call pans only by the movement since the last call.
        _oldMousePos = gesture.position;
    }

    // end of cancel pan, zoom
    void On_TouchUp2Fingers(Gesture gesture)
    {
    }

    void On_Cancel2Fingers(Gesture gesture)
    {

        // Checks the CANCEL bit but sends CANCEL_ZOOM with a zero payload.
        int en =  (int)LAYER.CANCEL & enabledActions.value;
        if (en > 0)
        {
            TriggerEvent(TAG_ACTION.CANCEL_ZOOM, Vector3.zero);
        }
    }

    // DoubleTap
    void On_DoubleTap(Gesture gesture)
    {
        // A double tap on NGUI is ignored. Otherwise it raises the same event as a mouse double
        // click, carrying the last two-finger start centre.
        if (CheckNGUICollision(gesture.position))
        {
            return;
        }
        DoubleClickTouch();
    }

    /// <summary>
    /// Set when a touch starts on NGUI or off the screen and cleared by the next touch release.
    /// </summary>
    private bool m_firstTouchOnNGUIelement;

    #endregion

    //Return the center position of all remaining fingers (max 5) that's currently down on the screen
    Vector2 GetRemainingFingerPosition()
    {
        // Averages the positions of the recorded fingers. Callers treat Vector2.zero as "no
        // fingers", so a centre exactly at the screen origin is ignored as well.
        int remainingFingers = 0;

        Vector2 result = Vector2.zero;

        for (int i = 0; i < MAX_SUPPORT_TOUCH; i++)
        {
            if (fingerDown[i])
            {
                remainingFingers++;

                result += EasyTouch.GetFingerPosition(i);
            }
        }

        if (remainingFingers > 0)
        {
            result /= (float)remainingFingers;
        }

        return result;
    }

    int GetRemainingFingers()
    {
        // Counts the fingerDown flags; On_TouchUp uses a count of zero to decide whether to raise
        // the two-finger cancel.
        int remainingFingers = 0;

        for (int i = 0; i < MAX_SUPPORT_TOUCH; i++)
        {
            if (fingerDown[i])
            {
                remainingFingers++;
            }
        }

        return remainingFingers;
    }
}
