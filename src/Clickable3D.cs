/*
 * Turns screen-position input events from an InputController into physics raycasts from the main
 * camera, and passes the hit on the chosen layer mask to registered callbacks. The owner adds
 * callbacks with register and must call registerToInputController before any input reaches
 * onInput. The click action decides which input event starts the raycast.
 */
using UnityEngine;

public class Clickable3D
{
	public enum ClickAction { ON_DOWN, ON_UP };
	
	public delegate void OnClicked(RaycastHit hit);
	
	InputController		m_inputController	= null;
	LayerMask				m_layerMask			= new LayerMask();
	ClickAction			m_clickAction		= ClickAction.ON_UP;
	OnClicked				m_onClicked			= null;
	
	public Clickable3D(InputController inputController, LayerMask layerMask, ClickAction clickAction = ClickAction.ON_UP)
	{
		m_inputController = inputController;
		m_layerMask = layerMask;
		m_clickAction = clickAction;
	}
	
	/// <summary>
	/// commnad pattern
	/// </summary>
	/// <param name="method"></param>
	public void register(OnClicked method)
	{
		m_onClicked += method;
	}
	
	/// <summary>
	/// commnad pattern
	/// </summary>
	/// <param name="method"></param>
	public void unregister(OnClicked method)
	{
		m_onClicked -= method;
	}
	
	public void registerToInputController()
	{
		this.m_inputController.On_Input += new InputEvent(onInput);
	}
	
	public void unregisterToInputController()
	{
		// Removing a freshly built delegate works because delegate removal compares target and
		// method, so this detaches the one added by registerToInputController.
		this.m_inputController.On_Input -= new InputEvent(onInput);
	}
	
	public void onInput(object source, InputEventArgs args)
	{
		// ON_UP reacts only to CANCEL_CLICKTOUCH and ON_DOWN only to CLICKTOUCH; every other
		// action is ignored.
		switch (args.action)
		{
		case TAG_ACTION.CANCEL_CLICKTOUCH:
			if (this.m_clickAction == ClickAction.ON_UP)
			{
				this.onClicked(args.pos);
			}
			break;
		case TAG_ACTION.CLICKTOUCH:
			if (this.m_clickAction == ClickAction.ON_DOWN)
			{
				this.onClicked(args.pos);
			}
			break;
		default:
			break;
		}
	}
	
	public void onClicked(Vector3 pos)
	{
		// With no callback registered the raycast is skipped entirely.
		if (this.m_onClicked != null)
		{
			Ray mouseRay = Camera.main.ScreenPointToRay(pos);
			RaycastHit hit;
			
			// Check if the mouseRay hit the collider in the m_layerMask or any collider in that layer.
			if (Physics.Raycast(mouseRay, out hit, Mathf.Infinity, this.m_layerMask)) {
				this.m_onClicked(hit);
			}
		}
	}
}
