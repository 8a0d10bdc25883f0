/*
 * Routes pointer input to UIXWidget objects. Each check raycasts from the main camera at the
 * screen position and sorts the hits by distance. The nearest object carrying a UIXWidget becomes
 * the touch target, and the next such object behind it becomes the drag-over candidate.
 * Per-pointer records live in a sibling InputDeviceState component. This code creates, updates and
 * removes those touch and hover records as the pressed flag changes, and fires start, end, click,
 * drag and tooltip callbacks through TouchUIXTarget wrappers. Start must run first, because it
 * finds the scene's InputController and the cameras.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIXController : MonoBehaviour
{
	public Camera mainCamera;
	/// <summary>
	/// Start fills this with every camera that has a UICamera component; it is left unchanged when
	/// Camera.GetAllCameras reports none.
	/// </summary>
	public Camera[] nguiCameras;

	#region Member

	/// <summary>
	/// Holds the touch and hover records, keyed by touch type and finger id; Start fetches it from
	/// the same GameObject.
	/// </summary>
	protected InputDeviceState _inputState;

	/// <summary>
	/// Start chooses this by scene; it stays null for scenes other than the three handled, and
	/// _CheckMouseInput reads it.
	/// </summary>
	private InputController m_ipController = null;

	#endregion

	#region Event Handling

	/// <summary>
	/// Returns the index of the first hit whose collider's GameObject has a UIXWidget, or -1 when
	/// none has one or the array is empty. Callers sort by distance first, so this picks the
	/// nearest widget.
	/// </summary>
	protected static int _FindFirstTouchAbleRaycastHitIndex (RaycastHit[] hits)
	{
		int touchAbleRaycastHitIndex = -1;

		for (int i = 0; i < hits.Length; ++i) {
			RaycastHit hit = hits [i];
			GameObject hitObject = hit.collider.gameObject;
			UIXWidget uixWidget = hitObject.GetComponent<UIXWidget> ();
			if (uixWidget != null) {
				touchAbleRaycastHitIndex = i;
				break;
			}
		}

		return touchAbleRaycastHitIndex;
	}

	/// <summary>
	/// Scans past currentHitIndex for the next hit with a UIXWidget; a negative currentHitIndex
	/// returns -1 without scanning. Example: widgets at indices 1 and 3 with currentHitIndex 1 give
	/// 3.
	/// </summary>
	protected static int _FindNextTouchAbleRaycastHit (RaycastHit[] hits, int currentHitIndex)
	{
		int nextIndex = -1;

		if (currentHitIndex >= 0) {
			for (int i = currentHitIndex + 1; i < hits.Length; ++i) {
				RaycastHit hit = hits [i];
				GameObject hitObject = hit.collider.gameObject;
				UIXWidget uixWidget = hitObject.GetComponent<UIXWidget> ();
				if (uixWidget != null) {
					nextIndex = i;
					break;
				}
			}
		}

		return nextIndex;
	}

	#endregion

	#region Mouse Event

	/// <summary>
	/// Bounds are half-open: a point on xMin or yMin counts as inside, one on xMax or yMax does
	/// not. Example: a rect 0 to 800 wide accepts x 0 but rejects x 800.
	/// </summary>
	protected static bool _CheckScreenPosInsideCameraRect (Camera camera, Vector3 screenPos)
	{
		Rect cameraSreenRect = camera.pixelRect;

		return (cameraSreenRect.xMax > screenPos.x) && (cameraSreenRect.xMin <= screenPos.x) && (cameraSreenRect.yMax > screenPos.y) && (cameraSreenRect.yMin <= screenPos.y);
	}

	/// <summary>
	/// Runs one step of the state machine for one pointer; touched says whether it is pressed now.
	/// Order matters: an existing press is updated or released first, hover is ended or started
	/// next, and a new touch record is created last, so a press that begins in this call gets its
	/// record after the hover has been cleared.
	/// </summary>
	protected void _CheckTouchInput (InputDeviceState.TouchType touchType, int fingerId, Vector3 touchScreenPos, bool touched)
	{
		InputDeviceState.ITouchTarget touchTarget = null;

		if ((nguiCameras != null) && (nguiCameras.Length > 0)) {
			for (int i = 0; i < nguiCameras.Length; ++i) {
				Camera nguiCamera = nguiCameras [i];
				if (_CheckScreenPosInsideCameraRect (nguiCamera, touchScreenPos)) {
					UICamera uiCamera = nguiCamera.GetComponent<UICamera> ();
					int mask = nguiCamera.cullingMask & (int)uiCamera.eventReceiverMask;
					float radius = (uiCamera.rangeDistance > 0.0f) ? uiCamera.rangeDistance : (nguiCamera.farClipPlane - nguiCamera.nearClipPlane);
					Vector3 nguiViewPortPoint = nguiCamera.ScreenToViewportPoint (touchScreenPos);
					Ray nguiRay = nguiCamera.ViewportPointToRay (nguiViewPortPoint);
					RaycastHit[] nguiRayHits = Physics.RaycastAll (nguiRay, radius, mask);
					int nguiRayHitLength = nguiRayHits.Length;
					if ((nguiRayHitLength > 0) && (uiCamera.eventType == UICamera.EventType.UI_3D)) {
					}
				}
			}
		}

		// Every layer except the Ignore Raycast one.
		int uixLayerMask = ~Physics.IgnoreRaycastLayer;

		Camera camera = mainCamera;
		Vector3 cameraViewPortPoint = camera.ScreenToViewportPoint (touchScreenPos);
		Ray ray = camera.ViewportPointToRay (cameraViewPortPoint);
		// RaycastAll returns hits in no guaranteed order, hence the distance sort below when there
		// are two or more.
		RaycastHit[] rayHits = Physics.RaycastAll (ray, float.PositiveInfinity, uixLayerMask);
		int rayHitLength = rayHits.Length;
		if (rayHitLength >= 2) {
			Array.Sort (rayHits, delegate(RaycastHit hit1, RaycastHit hit2) {
				if (hit1.distance < hit2.distance) {
					return -1;
				} else if (hit2.distance < hit1.distance) {
					return 1;
				} else {
					return 0;
				}
			});
		}
		// touchTarget stays null when no hit carries a UIXWidget, and every later branch that
		// needs a target then skips.
		int hitIndex1 = _FindFirstTouchAbleRaycastHitIndex (rayHits);
		if (hitIndex1 >= 0) {
			touchTarget = new TouchUIXTarget ((rayHits [hitIndex1].collider.gameObject), rayHits [hitIndex1].point);
		}

		// Defaults to the front widget and is replaced by the next widget behind it when one
		// exists. A new touch stores it as behindTarget, and it is used when the dragged widget
		// cannot be its own drop surface.
		InputDeviceState.ITouchTarget dragOverTarget = touchTarget;

		if ((hitIndex1 >= 0) && (rayHitLength >= 2)) {
			int hitIndex2 = _FindNextTouchAbleRaycastHit (rayHits, hitIndex1);
			if (hitIndex2 >= 0) {
				dragOverTarget = new TouchUIXTarget ((rayHits [hitIndex2].collider.gameObject), rayHits [hitIndex2].point);
			}
		}

		InputDeviceState.TouchState touchState = _inputState.FindTouch (touchType, fingerId);

		//handle state
		if ((touchState != null) && (touched)) {
			// While the pointer is held, the widget under it may change: touch ends on the old
			// current target and starts on the new one. touchState.target keeps the widget the
			// press began on.
			if (!touchState.IsCurrentTargetEqual (touchTarget)) {
				if (!touchState.IsCurrentTargetEmpty ()) {
					touchState.currentTarget.OnTouchEnd ();
					touchState.currentTarget = null;
				}
				if (touchTarget != null) {
					touchState.currentTarget = touchTarget;
					touchState.currentTarget.OnTouchStart ();
				}
			}
			// A drag begins once the pressed widget is dragable and CheckDragDistance reports
			// enough movement. Without self dragging, the first drag-over target is the widget
			// that was behind it at press time.
			if ((!touchState.dragState) && (touchState.target.IsDragable ())) {
				if (touchState.CheckDragDistance (touchScreenPos)) {
					InputDeviceState.ITouchTarget dragOverTarget2 = touchState.target;
					if (!touchState.target.IsSelfDraggingEnabled ()) {
						dragOverTarget2 = touchState.behindTarget;
					}
					touchState.dragState = true;
					touchState.target.OnDragStart ();
					touchState.dragOverTarget = dragOverTarget2;
					if ((dragOverTarget2 != null) && (!dragOverTarget2.IsEmpty ())) {
						dragOverTarget2.OnDragTouchStart (touchState.target.GetObject ());
					}
				}
			}
			if (touchState.dragState) {
				InputDeviceState.ITouchTarget dragOverTarget2 = touchTarget;
				// If self dragging is off and the pointer is still over the dragged widget, the
				// widget behind it is used instead, so movement is measured on what lies
				// underneath.
				if (!touchState.target.IsSelfDraggingEnabled () && touchState.IsTargetEqual (dragOverTarget2)) {
					dragOverTarget2 = dragOverTarget;
				}
				//check drag touch start
				Vector3 dragOverTargetHitPoint = (touchState.dragOverTarget != null) ? touchState.dragOverTarget.GetHitPoint () : ((dragOverTarget2 != null) ? dragOverTarget2.GetHitPoint () : Vector3.zero);
				// Changing the drag-over target ends drag-touch on the old one and starts it on
				// the new one, passing the dragged object.
				if (!touchState.IsDragOverTargetEqual(dragOverTarget2)) {
					if (!touchState.IsDragOverTargetEmpty ()) {
						touchState.dragOverTarget.OnDragTouchEnd ();
						touchState.dragOverTarget = null;
					}
					if ((dragOverTarget2 != null) && (!dragOverTarget2.IsEmpty ())) {
						touchState.dragOverTarget = dragOverTarget2;
						touchState.dragOverTarget.OnDragTouchStart (touchState.target.GetObject ());
					}
				}
				//process dragging
				if ((dragOverTarget2 != null) && (!dragOverTarget2.IsEmpty ())) {
					Vector3 dragOverTargetRealHitPoint = dragOverTarget2.GetHitPoint ();
					// Example: a stored point of (1,0,0) and a new hit at (1.5,0,0) give a delta
					// of (0.5,0,0). That delta goes to OnDrag, and (1.5,0,0) is stored for the
					// next step.
					Vector3 deltaVector = dragOverTargetRealHitPoint - dragOverTargetHitPoint;
					if (deltaVector.sqrMagnitude > 0.0f) {
						dragOverTargetHitPoint += deltaVector;
						touchState.target.OnDrag (dragOverTarget2.GetObject (), deltaVector);
						touchState.dragOverTarget.SetHitPoint (dragOverTargetHitPoint);
					}
				}
			}
		}
		//touch none
		if ((touchState != null) && (!touched)) {
			// A click fires on release only if the pointer is still over the widget it pressed and
			// no drag started.
			if ((touchState.IsTargetEqual (touchState.currentTarget)) && (!touchState.dragState)) {
				touchState.target.OnClick ();
			}
			//check drag touch end
			if (touchState.dragState) {
				if (!touchState.IsDragOverTargetEmpty ()) {
					touchState.dragOverTarget.OnDragTouchEnd ();
					touchState.dragOverTarget = null;
				}
				touchState.target.OnDragEnd ();
				touchState.dragState = false;
			}
			if (!touchState.IsCurrentTargetEmpty ()) {
				touchState.currentTarget.OnTouchEnd ();
			}
			// Removing the record means the next press starts with a fresh one.
			_inputState.RemoveTouch (touchType, fingerId);
			touchState = null;
		}

		InputDeviceState.HoverState hoverState = _inputState.FindHover (touchType);
		//check hover end
		if ((hoverState != null) && (!touched) && (!hoverState.IsTargetEqual (touchTarget))) {
			if (hoverState.toolTipState) {
				hoverState.target.OnToolTipEnd ();
				hoverState.toolTipState = false;
			}
			hoverState.target.OnHoverEnd ();
			_inputState.RemoveHover (touchType);
			hoverState = null;
		}

		// Hover is tracked only for the mouse and only while it is not pressed.
		if ((hoverState == null) && (!touched) && (touchTarget != null) && (touchType == InputDeviceState.TouchType.Mouse)) {
			hoverState = _inputState.AddHover (touchType, touchTarget);
			hoverState.hoverCamera = camera;
			hoverState.hoverScreenPos = touchScreenPos;
			hoverState.target.OnHoverStart ();
		}
		// Pressing ends any hover, closing its tooltip first.
		if ((hoverState != null) && (touched)) {
			if (hoverState.toolTipState) {
				hoverState.target.OnToolTipEnd ();
				hoverState.toolTipState = false;
			}
			hoverState.target.OnHoverEnd ();
			_inputState.RemoveHover (touchType);
			hoverState = null;
		}

		//create touch state
		if ((touchState == null) && (touched) && (touchTarget != null)) {
			touchState = _inputState.AddTouch (touchType, fingerId, touchTarget);
			touchState.behindTarget = dragOverTarget;
			touchState.touchCamera = camera;
			touchState.touchScreenPos = touchScreenPos;
			touchState.target.OnTouchStart ();
		}
	}

	/// <summary>
	/// Feeds the primary mouse button and position through the state machine as finger 0. It then
	/// opens a tooltip when the hovered widget has one, the button is up, and _inputState.time has
	/// reached the hover's toolTipTime.
	/// </summary>
	protected void _CheckMouseInput ()
	{
		bool click = this.m_ipController.GetClick (0);
		Vector3 mousePos = this.m_ipController.Position ();

		_CheckTouchInput (InputDeviceState.TouchType.Mouse, 0, mousePos, click);

		InputDeviceState.HoverState mouseHoverState = _inputState.FindHover (InputDeviceState.TouchType.Mouse);
		if (mouseHoverState != null) {
			if (!click && !mouseHoverState.toolTipState && mouseHoverState.target.IsToolTipAvailable () && (mouseHoverState.toolTipTime <= _inputState.time)) {
				mouseHoverState.toolTipState = true;
				mouseHoverState.target.OnToolTipStart ();
			}
		}
	}

	protected void _CheckTouchDeviceInput ()
	{
	}

	void Start ()
	{
		this._inputState = this.GetComponent<InputDeviceState> ();
		// Each case looks up a scene-specific object by name to get its InputController.
		switch (Application.loadedLevel) {
		case (int)SceneID.REGION_MAP:
			this.m_ipController = GameObject.Find ("Region Map Controller").GetComponent<InputController> ();
			break;
		case (int)SceneID.GUIDANCE_TOOL:
			this.m_ipController = GameObject.Find ("Guidance Tool").GetComponent<InputController> ();
			break;
			
		case (int)SceneID.DIVING_TOOL:
			this.m_ipController = GameObject.Find ("Diving Tool").GetComponent<InputController> ();
			break;
		}
		
		mainCamera = Camera.main;
		List<Camera> tmpCameras = new List<Camera> ();
		// The array is sized by Camera.allCamerasCount and filled by GetAllCameras; only cameras
		// with a UICamera are kept.
		Camera[] allCameras = new Camera[Camera.allCamerasCount];
		int count = Camera.GetAllCameras (allCameras);
		if (count != 0) {
			for (int i = 0; i < allCameras.Length; i++) {
				Camera camera = allCameras [i];
				UICamera uiCamera = camera.GetComponent<UICamera>();
				if(uiCamera != null) {
					tmpCameras.Add(camera);
				}
			}
			nguiCameras = tmpCameras.ToArray();
		}
	}

	void Update ()
	{
	}
	#endregion

	#region Inner Class

	/// <summary>
	/// Wraps a raycast-hit GameObject and forwards each callback to its UIXWidget. An empty target
	/// ignores calls and answers false to queries.
	/// </summary>
	public class TouchUIXTarget : InputDeviceState.AbstractTouchTarget
	{
		public TouchUIXTarget (GameObject targetObject_, Vector3 targetHit_) : base(InputDeviceState.TargetType.UIX, targetObject_, targetHit_)
		{
		}

		/// <summary>
		/// Relies on the object having a UIXWidget, which holds for targets built from hits chosen
		/// by the two index finders.
		/// </summary>
		public override bool IsToolTipAvailable ()
		{
			if (IsEmpty ()) {
				return false;
			}
			
			UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
			
			return uiWidget.hasToolTip;
		}
		
		public override bool IsDragable ()
		{
			if (IsEmpty ()) {
				return false;
			}
			
			UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
			
			return uiWidget.dragable;
		}

		public override bool IsSelfDraggingEnabled ()
		{
			if (IsEmpty ()) {
				return false;
			}
			
			UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
			
			return uiWidget.dragSelfEnabled;
		}

		public override void OnHoverStart ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnHoverStart ();
			}
		}

		public override void OnHoverEnd ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnHoverEnd ();
			}
		}

		public override void OnToolTipStart ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnToolTipStart ();
			}
		}

		public override void OnToolTipEnd ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnToolTipEnd ();
			}
		}

		public override void OnTouchStart ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnTouchStart ();
			}
		}

		public override void OnTouchEnd ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnTouchEnd ();
			}
		}

		public override void OnClick ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnClick ();
			}
		}

		public override void OnDragStart ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnDragStart ();
			}
		}

		public override void OnDrag (GameObject dragOverObject, Vector3 delta)
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnDrag (dragOverObject, delta);
			}
		}

		public override void OnDragEnd ()
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnDragEnd ();
			}
		}

		/// <summary>
		/// Drop-zone callbacks are optional: a target without a UIXDropzone does nothing here.
		/// </summary>
		public override void OnDragTouchStart (GameObject dragObject)
		{
			if (!IsEmpty ()) {
				UIXDropzone uiDropZone = targetObject.GetComponent<UIXDropzone> ();
				if (uiDropZone != null) {
					uiDropZone.OnDragTouchStart (dragObject);
				}
			}
		}

		public override void OnDragTouchEnd ()
		{
			if (!IsEmpty ()) {
				UIXDropzone uiDropZone = targetObject.GetComponent<UIXDropzone> ();
				if (uiDropZone != null) {
					uiDropZone.OnDragTouchEnd ();
				}
			}
		}

		public override void OnScroll (float delta)
		{
			if (!IsEmpty ()) {
				UIXWidget uiWidget = targetObject.GetComponent<UIXWidget> ();
				uiWidget.OnScroll (delta);
			}
		}
	}

	/// <summary>
	/// Tags its target as NGUI and adds no overrides.
	/// </summary>
	public class TouchUITarget : InputDeviceState.AbstractTouchTarget
	{
		public TouchUITarget (GameObject targetObject_, Vector3 targetHit_) : base(InputDeviceState.TargetType.NGUI, targetObject_, targetHit_)
		{
		}
	}

	#endregion
}
