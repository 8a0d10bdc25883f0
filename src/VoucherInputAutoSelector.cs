/*
 * Keeps the UIInput on this object focused while this component is enabled, and removes the focus
 * when it is disabled.
 */
using UnityEngine;

public class VoucherInputAutoSelector : MonoBehaviour {
	
	//**************************************************
	// private members
	//**************************************************
	
	private UIInput		m_uiInput = null;
	
	void Awake()
	{
		// Awake runs before OnEnable, so the reference is set before the first OnEnable uses it.
		this.m_uiInput = this.transform.GetComponent<UIInput>();
	}
	
	void OnEnable()
	{
		this.m_uiInput.isSelected = true;
	}
	
	void OnDisable()
	{
		this.m_uiInput.isSelected = false;
	}
	
	// Use this for initialization
	void Start () {
	
	}
}
