/*
 * Turns the InputController's input events into click, release, pan, zoom, deselect and hover
 * callbacks for this object. Start finds a camera and an InputController by scene object name,
 * ensures a BoxCollider exists, adds it to BCs and subscribes OnInput; OnDestroy unsubscribes.
 * Click and release cast a ray from the screen position and test the hit point against the
 * colliders in BCs. m_isSelected is set by a click that lands inside them or by ForceSelection,
 * cleared by a click that lands elsewhere, and gates onPan. Hover comes from Unity's mouse
 * callbacks and is held back while CheckNGUICollision returns true.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InputButton : ElnorioBehaviour 
{
	/// <summary>
	/// Squared-length threshold, so pan vectors shorter than about 0.00316 do not fire onPan.
	/// </summary>
	private const float PAN_TOLERANCE = 1e-05f;
	
	public UnityEngine.Camera mainCamera;
	
	/// <summary>
	/// Colliders that all count as this button; Start appends the object's own collider to any
	/// assigned in the inspector.
	/// </summary>
	public List<BoxCollider> BCs;
	BoxCollider m_bc;
	
	InputController m_ipc;
	
	public EventDelegate onClick = new EventDelegate();
	public EventDelegate onClickUp = new EventDelegate();
	public EventDelegate onDeselect = new EventDelegate();
	public EventDelegate onHover = new EventDelegate();
	public EventDelegate onHoverExit = new EventDelegate();
	public EventDelegate onPan = new EventDelegate();
	public EventDelegate onZoom = new EventDelegate();
	
	InputEvent m_ie;
	
	bool m_isSelected;
	
	void Awake() 
	{
		// Awake runs before Start, so the list exists before Start adds to it.
		if (BCs == null) {
			BCs = new List<BoxCollider>();
		}
	}
	
	void Start() 
	{
		if (mainCamera == null) {
			GameObject cam = GameObject.Find("Region Camera");
			if (cam == null) {
				cam = GameObject.Find ("DivingController");
			}
			mainCamera = cam.GetComponent<UnityEngine.Camera>();
		}
		
		m_bc = GetComponent<BoxCollider>();
		if (m_bc == null) {
			m_bc = gameObject.AddComponent<BoxCollider>();
		}
		BCs.Add (m_bc);
		
		m_isSelected = false;
		GameObject par = GameObject.Find("Region Map Controller");
		if (par == null) {
			par = GameObject.Find("Guidance Tool");
		}
		m_ipc = par.GetComponent<InputController>();
		
		// Subscribe dereferences the controller, so one of the two named objects must exist and
		// carry an InputController.
		Subscribe(m_ipc);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnDestroy() 
	{
		Unsubscribe(m_ipc);
	}
	
	void OnMouseOver() 
	{
		OnHover(Vector3.zero);
	}
	
	void OnMouseExit() 
	{
		OnHoverExit(Vector3.zero);
	}
	
	public void Subscribe(InputController ic) 
	{
		// The delegate is kept so Unsubscribe can remove the same instance.
		m_ie = new InputEvent(OnInput);
		ic.On_Input += m_ie;
	}
	
	public void Unsubscribe(InputController ic) 
	{
		if (ic != null) {
			ic.On_Input -= m_ie;
		}
	}
	
	/// <summary>
	/// Selecting without a click lets onPan fire, and a later click elsewhere then fires
	/// onDeselect.
	/// </summary>
	public void ForceSelection(bool isSelected) 
	{
		m_isSelected = isSelected;
	}
	
	void CheckBoxCollider() 
	{
		if (m_bc == null) {
			m_bc = GetComponent<BoxCollider>();
			if (m_bc == null) {
				m_bc = gameObject.AddComponent<BoxCollider>();
			}
		}
	}
	
	void OnInput(object origin, InputEventArgs args) 
	{
		// Actions other than these four are ignored.
		switch(args.action) 
		{
		case TAG_ACTION.CLICKTOUCH:
			OnClick(args.pos);
			break;
		case TAG_ACTION.PAN:
			OnPan(args.pos);
			break;
		case TAG_ACTION.ZOOM:
			OnZoom(args.pos);
			break;
		case TAG_ACTION.CANCEL_CLICKTOUCH:
			OnClickUp(args.pos);
			break;
		}
	}
	
	void OnClick(Vector3 pos) 
	{
		Ray r = mainCamera.ScreenPointToRay(pos);
		RaycastHit hit;
		// A click whose ray hits no collider does nothing, not even a deselect.
		if (Physics.Raycast(r, out hit)) {
			Vector3 hitPt = hit.point;
			// Moves the point 0.0025 units further along the ray so a hit on a box's face lands
			// inside its bounds.
			hitPt = hitPt + r.direction * 0.0025f;
			
			CheckBoxCollider();
			
			// Only the first collider containing the point fires onClick, so one click raises
			// onClick at most once.
			bool hasFoundCollision = false;
			foreach (BoxCollider bc in BCs) {
				if (bc.bounds.Contains(hitPt) && !hasFoundCollision) {
					
					if (UnityEngine.Debug.isDebugBuild) {
						Debug.Log("InputButton OnCLick found collision");
					}
					
					onClick.Execute();
					m_isSelected = true;
					hasFoundCollision = true;
				}
			}
			
			//if the point is outside, trigger onDeselect
			if (!hasFoundCollision && m_isSelected) {
				OnDeselect(hitPt);
				m_isSelected = false;
			}
		}
	}
	
	void OnClickUp(Vector3 pos) 
	{
		Ray r = mainCamera.ScreenPointToRay(pos);
		RaycastHit hit;
		// Unlike OnClick there is no offset, and each containing collider fires onClickUp, so
		// overlapping colliders fire it more than once.
		if (Physics.Raycast(r, out hit)) {
			Vector3 hitPt = hit.point;
			
			CheckBoxCollider();
			
			foreach (BoxCollider bc in BCs) {
				if (bc.bounds.Contains(hitPt)) {
					onClickUp.Execute();
				}
			}
		}
	}
	
	bool CheckChildSelection(Vector3 pos) {
		Ray r = mainCamera.ScreenPointToRay(pos);
		RaycastHit hit;
		if (Physics.Raycast(r, out hit)) {
			BoxCollider[] childBCs = GetComponentsInChildren<BoxCollider>();
			
			foreach (BoxCollider bc in childBCs) {
				if (bc.bounds.Contains(pos)) {
					return true;
				}
			}
		}
		return false;
	}
	
	void OnPan(Vector3 pos) 
	{
		if (m_isSelected && pos.sqrMagnitude > PAN_TOLERANCE) {
			onPan.Execute();
		}
	}
	
	void OnZoom(Vector3 pos) 
	{
		onZoom.Execute();
	}
	
	void OnDeselect(Vector3 pos) 
	{
		onDeselect.Execute();
	}
	
	void OnHover(Vector3 pos) 
	{
		// Hover is not reported while the NGUI check returns true.
		if (!m_ipc.CheckNGUICollision(Vector3.zero, true)) {
			onHover.Execute();
		}
	}
	
	void OnHoverExit(Vector3 pos) 
	{
		TryExitHover();
	}
	
	void TryExitHover() 
	{
		if (!m_ipc.CheckNGUICollision(Vector3.zero, true)) {
			onHoverExit.Execute();
		} else {
			// Retries every 0.5 seconds by method name until the NGUI check returns false, so the
			// exit is delayed rather than dropped.
			Invoke("TryExitHover", 0.5f);
		}
	}
}
