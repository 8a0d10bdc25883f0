/*
 * Hides this object's children while the login or registration container is shown, and shows them
 * when neither is. State changes arrive as EventManager events named onEnabledLoginScreenContainer
 * and onEnableRegistrationScreenContainer. Awake finds both containers by name and Start sets the
 * first state. The two public callbacks switch the whole object on or off.
 */
using UnityEngine;

public class AutoCompleteSearch_UI_Behaviour : MonoBehaviour 
{
	private GameObject m_loginScreenContainer;
	private GameObject m_registerScreenContainer;

	#region Event Handling

	/// <summary>
	/// Listening follows enable state, so while this object is disabled its children keep whatever
	/// state they had.
	/// </summary>
	void OnEnable ()
	{	
		EventManager.instance.register<bool>("onEnabledLoginScreenContainer", onEnabledLoginScreenContainer);
		EventManager.instance.register<bool>("onEnableRegistrationScreenContainer", onEnableRegistrationScreenContainer);
	}
	
	void OnDisable ()
	{
		EventManager.instance.unregister<bool>("onEnabledLoginScreenContainer", onEnabledLoginScreenContainer);
		EventManager.instance.unregister<bool>("onEnableRegistrationScreenContainer", onEnableRegistrationScreenContainer);
	}

	#endregion

	#region Event Handler

	/// <summary>
	/// If the registration container is still active, the children stay hidden whatever flag
	/// arrives. The registration handler mirrors this with the login container.
	/// </summary>
	private void onEnabledLoginScreenContainer(bool enabled) {
		
		if (m_registerScreenContainer.activeSelf == true) {
			enabled = true;
		}
		
		for (int i = 0; i < transform.childCount; ++i) {			
			transform.GetChild (i).gameObject.SetActive (enabled == false);			
		}
	}

	private void onEnableRegistrationScreenContainer(bool enabled) {
		if (m_loginScreenContainer.activeSelf == true) {
			enabled = true;
		}
		
		for (int i = 0; i < transform.childCount; ++i) {			
			transform.GetChild (i).gameObject.SetActive (enabled == false);			
		}
	}

	#endregion

	void Awake ()
	{
		// GameObject.Find only finds active objects, so both screens must be active and have these
		// children when Awake runs, or this line throws.
		m_loginScreenContainer = GameObject.Find ("LoginScreen").transform.Find ("Container").gameObject;
		m_registerScreenContainer = GameObject.Find ("RegisterScreen").transform.Find ("ContainerRegister").gameObject;
	}

	void Start ()
	{
		for (int i = 0; i < transform.childCount; ++i) {
			transform.GetChild (i).gameObject.SetActive (m_loginScreenContainer.activeSelf == false && m_registerScreenContainer.activeSelf == false);			
		}
	}

	#region CallBack

	public void onEnableCallback ()
	{
		gameObject.SetActive (true);
	}

	public void onDisableCallback ()
	{
		gameObject.SetActive (false);
	}

	#endregion
}
