/*
 * Receives pointer events from TouchUIXTarget and publishes them to subscribers through one
 * delegate per event kind. Hover, tooltip, touch, drag start and drag end first update their
 * matching flag and then invoke listeners, so a listener reading the flags sees the new state.
 * Click, scroll and drag moves carry no flag. UIXController reads dragable, dragSelfEnabled and
 * hasToolTip to decide whether drags and tooltips happen.
 */
using UnityEngine;

public class UIXWidget : MonoBehaviour
{
	#region Event Listener Member

	/// <summary>
	/// One listener type serves hover, touch and tooltip: it receives true on start and false on
	/// end.
	/// </summary>
	public delegate void OnStateChangedListener (UIXWidget widget, bool state);

	public delegate void OnClickListener (UIXWidget widget);

	public delegate void OnScrollListener (UIXWidget widget, float scroll);

	public delegate void OnDragStartListener (UIXWidget widget);

	public delegate void OnDragListener (UIXWidget widget, GameObject dragOverObject, Vector3 delta);

	public delegate void OnDragEndListener (UIXWidget widget);

	#endregion

	#region Member

	protected OnClickListener _onClick;

	protected OnScrollListener _onScroll;

	protected OnStateChangedListener _onHoverState;

	protected OnStateChangedListener _onTouchState;

	protected OnStateChangedListener _onToolTipState;

	protected OnDragStartListener _onDragStart;

	protected OnDragListener _onDrag;

	protected OnDragEndListener _onDragEnd;

	public bool disabled;

	/// <summary>
	/// When false, the controller never starts a drag from this widget.
	/// </summary>
	public bool dragable;

	/// <summary>
	/// When false, movement while over this widget itself is measured on the widget behind it
	/// instead.
	/// </summary>
	public bool dragSelfEnabled;

	/// <summary>
	/// Lets the controller open a tooltip after the mouse has hovered long enough.
	/// </summary>
	public bool hasToolTip;

	private bool _hovered;
	public bool hovered {
		get { return this._hovered; }
	}

	private bool _toolTipped;
	public bool toolTipped {
		get { return this._toolTipped; }
	}

	private bool _touched;
	public bool touched {
		get { return this._touched; }
	}

	private bool _dragged;
	public bool dragged {
		get { return this._dragged; }
	}

	#endregion


	#region Event Add/Remove/Trigger

	/// <summary>
	/// Adding the same listener twice makes it run twice; removing it takes off one copy.
	/// </summary>
	public void AddHoverStateListener (OnStateChangedListener listener)
	{
		this._onHoverState += listener;
	}

	public void RemoveHoverStateListener (OnStateChangedListener listener)
	{
		this._onHoverState -= listener;
	}

	public void OnHoverStart ()
	{
		this._hovered = true;
		if (this._onHoverState != null) {
			this._onHoverState.Invoke (this, true);
		}
	}

	public void OnHoverEnd ()
	{
		this._hovered = false;
		if (this._onHoverState != null) {
			this._onHoverState.Invoke (this, false);
		}
	}




	public void AddToolTipStateListener (OnStateChangedListener listener)
	{
		this._onToolTipState += listener;
	}

	public void RemoveToolTipStateListener (OnStateChangedListener listener)
	{
		this._onToolTipState -= listener;
	}

	public void OnToolTipStart ()
	{
		this._toolTipped = true;
		if (this._onToolTipState != null) {
			this._onToolTipState.Invoke (this, true);
			
		}
	}

	public void OnToolTipEnd ()
	{
		this._toolTipped = false;
		if (this._onToolTipState != null) {
			this._onToolTipState.Invoke (this, false);
		}
	}




	public void AddTouchStateListener (OnStateChangedListener listener)
	{
		this._onTouchState += listener;
	}

	public void RemoveTouchStateListener (OnStateChangedListener listener)
	{
		this._onTouchState -= listener;
	}

	public void OnTouchStart ()
	{
		this._touched = true;
		if (this._onTouchState != null) {
			this._onTouchState.Invoke (this, true);
		}
	}

	public void OnTouchEnd ()
	{
		this._touched = false;
		if (this._onTouchState != null) {
			this._onTouchState.Invoke (this, false);
		}
	}




	public void AddClickListener (OnClickListener listener)
	{
		this._onClick += listener;
	}

	public void RemoveClickListener (OnClickListener listener)
	{
		this._onClick -= listener;
	}

	public void OnClick ()
	{
		if (this._onClick != null) {
			this._onClick.Invoke (this);
		}
	}




	public void AddScrollListener (OnScrollListener listener)
	{
		this._onScroll += listener;
	}

	public void RemoveScrollListener (OnScrollListener listener)
	{
		this._onScroll -= listener;
	}

	public void OnScroll (float scroll)
	{
		if (this._onScroll != null) {
			this._onScroll.Invoke (this, scroll);
		}
	}




	public void AddDragStartListener (OnDragStartListener listener)
	{
		this._onDragStart += listener;
	}

	public void RemoveDragStartListener (OnDragStartListener listener)
	{
		this._onDragStart -= listener;
	}

	public void OnDragStart ()
	{
		this._dragged = true;
		if (this._onDragStart != null) {
			this._onDragStart.Invoke (this);
		}
	}




	public void AddDragListener (OnDragListener listener)
	{
		this._onDrag += listener;
	}

	public void RemoveDragListener (OnDragListener listener)
	{
		this._onDrag -= listener;
	}

	/// <summary>
	/// delta is the world-space movement of the hit point on dragOverObject since the previous drag
	/// step, not a screen offset.
	/// </summary>
	public void OnDrag (GameObject dragOverObject, Vector3 delta)
	{
		if (this._onDrag != null) {
			this._onDrag.Invoke (this, dragOverObject, delta);
		}
	}




	public void AddDragEndListener (OnDragEndListener listener)
	{
		this._onDragEnd += listener;
	}

	public void RemoveDragEndListener (OnDragEndListener listener)
	{
		this._onDragEnd -= listener;
	}

	public void OnDragEnd ()
	{
		this._dragged = false;
		if (this._onDragEnd != null) {
			this._onDragEnd.Invoke (this);
		}
	}

	#endregion

	/// <summary>
	/// Clears all four state flags when the component loads.
	/// </summary>
	void Awake ()
	{
		this._hovered = false;
		this._toolTipped = false;
		this._touched = false;
		this._dragged = false;
	}
}
