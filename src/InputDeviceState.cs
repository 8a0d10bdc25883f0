/*
 * Tracks pointers and hover for a touch or mouse input layer in a fixed pool: sixteen TouchState
 * slots and one HoverState, created in Awake. AddTouch claims the first slot whose touchType is
 * None, RemoveTouch returns it to None, and FindTouch looks slots up by type and finger id; the
 * hover slot works the same way. ITouchTarget is the contract for anything a pointer can hit, and
 * AbstractTouchTarget supplies storage and no-op defaults. time is copied from the real-time clock
 * in Start and each Update and is stamped onto new touches and hovers. Awake sets the tooltip
 * delay, drag delay and drag distance, replacing any inspector values.
 */
using UnityEngine;

public class InputDeviceState : MonoBehaviour {
	
	/// <summary>
	/// Callbacks for hover, tooltip, touch, click, drag and scroll phases, plus queries a caller
	/// can use to decide which phases apply.
	/// </summary>
	public interface ITouchTarget {
		TargetType GetTargetType();
		bool IsEmpty();
		bool IsEqual(ITouchTarget target);
		GameObject GetObject();
		
		void SetHitPoint(Vector3 targetHit_);
		Vector3 GetHitPoint();
		
		bool IsToolTipAvailable();
		
		bool IsDragable();
		bool IsSelfDraggingEnabled();
		
		void OnHoverStart();
		void OnHoverEnd();
		
		void OnToolTipStart();
		void OnToolTipEnd();
		
		void OnTouchStart();
		void OnTouchEnd();
		
		void OnClick();
		
		void OnDragStart();
		//Auto-Dragging Actions
		void OnDrag(GameObject dragOverObject, Vector3 delta);
		void OnDragEnd();
		//DragTo Target Actions
		void OnDragTouchStart(GameObject dragObject);
		void OnDragTouchEnd();
		
		void OnScroll(float delta);
	}
	
	public abstract class AbstractTouchTarget : ITouchTarget {
		protected TargetType type;
		protected GameObject targetObject;
		protected Vector3 targetHit;
		
		protected AbstractTouchTarget(TargetType type_, GameObject targetObject_, Vector3 targetHit_) {
			type = type_;
			targetObject = targetObject_;
			targetHit = targetHit_;
		}
		
		public TargetType GetTargetType() {
			return type;
		}
		
		/// <summary>
		/// A target with no type or no object counts as empty.
		/// </summary>
		public bool IsEmpty() {
			return type == TargetType.None || targetObject == null;
		}
		
		/// <summary>
		/// Matches on both object and type; against null it is true only when this target is itself
		/// empty.
		/// </summary>
		public bool IsEqual(ITouchTarget target) {
			if (target != null) {
				return targetObject == target.GetObject() && type == target.GetTargetType();
			} else {
				return IsEmpty ();
			}
		}
		
		public GameObject GetObject() {
			return targetObject;
		}
		
		public void SetHitPoint(Vector3 targetHit_) {
			targetHit = targetHit_;
		}
		
		public Vector3 GetHitPoint() {
			return targetHit;
		}
		
		public virtual bool IsToolTipAvailable() {
			return false;
		}
		
		public virtual bool IsDragable() {
			return false;
		}
		
		public virtual bool IsSelfDraggingEnabled() {
			return false;
		}
		
		public virtual void OnHoverStart() {}
		public virtual void OnHoverEnd() {}
		
		public virtual void OnToolTipStart() {}
		public virtual void OnToolTipEnd() {}
		
		public virtual void OnTouchStart() {}
		public virtual void OnTouchEnd() {}

		public virtual void OnClick() {}
		
		public virtual void OnDragStart() {}
		public virtual void OnDrag(GameObject dragOverObject, Vector3 delta) {}
		public virtual void OnDragEnd() {}
		
		public virtual void OnDragTouchStart(GameObject dragObject) {}
		public virtual void OnDragTouchEnd() {}
		
		public virtual void OnScroll(float delta) {}
	}
	
	public enum TargetType {
		None,
		UIX,
		NGUI,
		Generic
	}
	
	public enum TouchType {
		None,
		Mouse,
		Touch
	}
	
	/// <summary>
	/// One pointer slot; touchType None marks it free and fingerId -1 goes with that.
	/// </summary>
	public class TouchState {
		public TouchType touchType;
		public int fingerId;
		public ITouchTarget target;
		public ITouchTarget behindTarget;
		public ITouchTarget currentTarget;
		public Camera touchCamera;
		public Vector3 touchScreenPos;
		public float touchTime;
		public bool dragState;
		public float dragDistance;
		public ITouchTarget dragOverTarget;
		
		public TouchState() {
			
		}
		
		/// <summary>
		/// Compares squared distances in screen x and y only: with dragDistance 3, a move of (2,2)
		/// gives 9 &lt;= 8, false, while (3,0) gives 9 &lt;= 9, true.
		/// </summary>
		public bool CheckDragDistance(Vector3 currentPos_) {
			float dx = currentPos_.x - touchScreenPos.x;
			float dy = currentPos_.y - touchScreenPos.y;
			return (dragDistance * dragDistance <= dx * dx + dy * dy);
		}
		
		/// <summary>
		/// With no target stored, equality holds only for null or an empty target.
		/// </summary>
		public bool IsTargetEqual(ITouchTarget compare) {
			if (target != null) {
				return target.IsEqual (compare);
			} else {
				return compare == null || compare.IsEmpty ();
			}
		}
		
		public bool IsCurrentTargetEmpty() {
			return currentTarget == null || currentTarget.IsEmpty ();
		}
		
		
		public bool IsCurrentTargetEqual(ITouchTarget compare) {
			if (currentTarget != null) {
				return currentTarget.IsEqual (compare);
			} else {
				return compare == null || compare.IsEmpty ();
			}
		}
		
		public bool IsDragOverTargetEmpty() {
			return dragOverTarget == null || dragOverTarget.IsEmpty ();
		}
		
		public bool IsDragOverTargetEqual(ITouchTarget compare) {
			if (dragOverTarget != null) {
				return dragOverTarget.IsEqual (compare);
			} else {
				return compare == null || compare.IsEmpty ();
			}
		}
	}
	
	public class HoverState {
		public TouchType touchType;
		public ITouchTarget target;
		public Camera hoverCamera;
		public Vector3 hoverScreenPos;
		public float hoverTime;
		public bool toolTipState;
		public float toolTipDelay;
		public bool toolTipHovered;
		
		public HoverState() {
			
		}
		
		/// <summary>
		/// Moment the tooltip becomes due, e.g. hoverTime 10.0 plus delay 0.25 gives 10.25.
		/// </summary>
		public float toolTipTime { get { return hoverTime + toolTipDelay; } }
		
		public bool IsTargetEqual(ITouchTarget compare) {
			if (target != null) {
				return target.IsEqual (compare);
			} else {
				return compare == null || compare.IsEmpty ();
			}
		}
	}
	
	public TouchState[] touches;
	public HoverState hover;
	
	public float toolTipDelay;
	public float dragDelay;
	public float dragDistance;
	
	float _time;
	public float time { get { return _time; } }
	
	/// <summary>
	/// Passing None counts the free slots.
	/// </summary>
	public int GetTouchTypeCount(TouchType touchType) {
		int count = 0;
		foreach (TouchState touch in touches) {
			if (touch.touchType == touchType) {
				++count;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Searching for (None, -1) returns the first free slot.
	/// </summary>
	public TouchState FindTouch(TouchType touchType, int fingerId) {
		foreach (TouchState touch in touches) {
			if (touch.fingerId == fingerId && touch.touchType == touchType) {
				return touch;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns null when all sixteen slots are busy. Existing slots are not checked for the same
	/// finger, so a repeat claims a second slot and FindTouch keeps returning the earlier one.
	/// </summary>
	public TouchState AddTouch(TouchType touchType, int fingerId, ITouchTarget target) {
		foreach (TouchState touch in touches) {
			if (touch.touchType == TouchType.None) {
				touch.touchType = touchType;
				touch.fingerId = fingerId;
				touch.target = target;
				touch.behindTarget = target;
				touch.currentTarget = target;
				touch.touchTime = time;
				touch.dragState = false;
				// Each touch copies the component's current dragDistance, so later changes affect
				// only new touches.
				touch.dragDistance = dragDistance;
				touch.dragOverTarget = null;
				return touch;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Only type, id and targets are cleared; drag fields are reset when AddTouch reuses the slot.
	/// </summary>
	public void RemoveTouch(TouchType touchType, int fingerId) {
		TouchState touch = FindTouch(touchType, fingerId);
		if (touch != null) {
			touch.touchType = TouchType.None;
			touch.fingerId = -1;
			touch.target = null;
			touch.behindTarget = null;
			touch.currentTarget = null;
			touch.dragOverTarget = null;
		}
	}
	
	/// <summary>
	/// There is a single hover slot, so at most one hover of any type exists.
	/// </summary>
	public HoverState FindHover(TouchType touchType) {
		if (hover.touchType == touchType) {
			return hover;
		}
		return null;
	}
	
	public HoverState FindHoverWithToolTip() {
		if (hover.touchType != TouchType.None && hover.toolTipState) {
			return hover;
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// Returns null while the slot is occupied; RemoveHover must run before another hover can
	/// start.
	/// </summary>
	public HoverState AddHover(TouchType touchType, ITouchTarget target) {
		if (hover.touchType == TouchType.None) {
			hover.touchType = touchType;
			hover.target = target;
			hover.hoverTime = time;
			hover.toolTipState = false;
			hover.toolTipDelay = toolTipDelay;
			hover.toolTipHovered = false;
			return hover;
		}
		return null;
	}
	
	public void RemoveHover(TouchType touchType) {
		// This local shadows the field but refers to the same object.
		HoverState hover = FindHover(touchType);
		if (hover != null) {
			hover.touchType = TouchType.None;
			hover.target = null;
		}
	}
	
	void Awake() {
		touches = new TouchState[16];
		for (int i=0; i<touches.Length; ++i) {
			TouchState touch = new TouchState();
			touch.touchType = TouchType.None;
			touch.fingerId = -1;
			touches[i] = touch;
		}
		hover = new HoverState();
		toolTipDelay = 0.25f;
		dragDelay = 1f;
		dragDistance = 3.0f;
	}
	
	void Start() {
		// Real time since startup is not scaled by Time.timeScale, so delays run at wall-clock
		// speed.
		_time = Time.realtimeSinceStartup;
	}
	
	void Update() {
		float curTime = Time.realtimeSinceStartup;
		_time = curTime;
	}
}
