/*
 * Marks an object as a place dragged widgets can move onto, and relays drag-over events to
 * listeners. UIXController calls OnDragTouchStart when a drag moves onto it, and OnDragTouchEnd
 * when the drag leaves or ends. OnDragTouchDrop is public for callers that report a drop.
 * dragTouched tells whether a drag is currently over it.
 */
using UnityEngine;

public class UIXDropzone : MonoBehaviour
{
	#region Event Listener Member

	public delegate void OnDragTouchStartListener (UIXDropzone dropzone, GameObject dragObject);

	public delegate void OnDragTouchDropListener (UIXDropzone dropzone, GameObject dragObject);

	public delegate void OnDragTouchEndListener (UIXDropzone dropzone);

	#endregion

	#region Member

	protected OnDragTouchStartListener _onDragTouchStart;

	protected OnDragTouchDropListener _onDragTouchDrop;

	protected OnDragTouchEndListener _onDragTouchEnd;

	/// <summary>
	/// Set true by OnDragTouchStart and false by drop or end; Awake resets it.
	/// </summary>
	private bool _dragTouched;
	public bool dragTouched {
		get { return this._dragTouched; }
	}

	#endregion

	#region Event Add/Remove/Trigger

	public void AddDragTouchStartListener(OnDragTouchStartListener listener) {
		this._onDragTouchStart += listener;
	}
	
	public void RemoveDragTouchStartListener(OnDragTouchStartListener listener) {
		this._onDragTouchStart -= listener;
	}
	
	/// <summary>
	/// The flag is set before listeners run, so they see the new state.
	/// </summary>
	public void OnDragTouchStart (GameObject dragObject)
	{
		this._dragTouched = true;
		if (this._onDragTouchStart != null) {
			this._onDragTouchStart.Invoke (this, dragObject);
		}
	}


	public void AddDragTouchDropListener(OnDragTouchDropListener listener) {
		this._onDragTouchDrop += listener;
	}
	
	public void RemoveDragTouchDropListener(OnDragTouchDropListener listener) {
		this._onDragTouchDrop -= listener;
	}

	public void OnDragTouchDrop (GameObject dragObject)
	{
		this._dragTouched = false;
		if (this._onDragTouchDrop != null) {
			this._onDragTouchDrop.Invoke (this, dragObject);
		}
	}


	public void AddDragTouchEndListener(OnDragTouchEndListener listener) {
		this._onDragTouchEnd += listener;
	}
	
	public void RemoveDragTouchEndListener(OnDragTouchEndListener listener) {
		this._onDragTouchEnd -= listener;
	}

	public void OnDragTouchEnd ()
	{
		this._dragTouched = false;
		if (this._onDragTouchEnd != null) {
			this._onDragTouchEnd.Invoke (this);
		}
	}
	#endregion

	void Awake ()
	{
		this._dragTouched = false;
	}
}
