/*
 * Shows the header menu button only while neither the login container nor the registration
 * container is active. Awake sets the starting state from the two containers, and two event
 * handlers registered in OnEnable keep it in step whenever either screen is switched.
 */
using UnityEngine;

public class HeaderMenu_UI_Behaviour : MonoBehaviour 
{
    GameObject m_loginScreenContainer;
    GameObject m_registerScreenContainer;
    GameObject m_headerMenu;

    void OnEnable()
    {
        EventManager.instance.register<bool>("onEnabledLoginScreenContainer", APP_EnabledLoginScreenContainer);
        EventManager.instance.register<bool>("onEnableRegistrationScreenContainer", APP_EnableRegistrationScreenContainer);
    }
    void OnDisable()
    {
        EventManager.instance.unregister<bool>("onEnabledLoginScreenContainer", APP_EnabledLoginScreenContainer);
        EventManager.instance.unregister<bool>("onEnableRegistrationScreenContainer", APP_EnableRegistrationScreenContainer);
    }

    void Awake()
    {
        // Outside scene index 1 the component disables itself and skips the lookups below, which
        // expect the LoginScreen and RegisterScreen objects to exist.
        if (Application.loadedLevel != 1)
        {
            this.enabled = false;
            return;
        }
        m_loginScreenContainer = GameObject.Find("LoginScreen").transform.Find("Container").gameObject;
        m_registerScreenContainer = GameObject.Find("RegisterScreen").transform.Find("ContainerRegister").gameObject;
        m_headerMenu = this.transform.Find("btn_mm").gameObject;

        // Starting state: the menu is visible only when both containers are hidden.
        if (m_loginScreenContainer.activeSelf || m_registerScreenContainer.activeSelf)
        {
            m_headerMenu.SetActive(false);
        }
        else
        {
            m_headerMenu.SetActive(true);
        }
    }

	// Use this for initialization
	void Start () 
    {
	
	}

    /// <summary>
    /// Hiding one screen shows the menu only if the other screen is also hidden. For example, if
    /// login closes (false) while the registration container is still active, the menu stays off.
    /// </summary>
    void APP_EnabledLoginScreenContainer(bool enabled)
    {
        if (enabled)
        {
            m_headerMenu.SetActive(false);
        }
        else
        {
            if (m_registerScreenContainer.activeSelf)
            {
                m_headerMenu.SetActive(false);
            }
            else
            {
                m_headerMenu.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Works like the login handler with the two containers' roles swapped.
    /// </summary>
    void APP_EnableRegistrationScreenContainer(bool enabled)
    {
        if (enabled)
        {
            m_headerMenu.SetActive(false);
        }
        else
        {
            if (m_loginScreenContainer.activeSelf)
            {
                m_headerMenu.SetActive(false);
            }
            else
            {
                m_headerMenu.SetActive(true);
            }
        }
    }
	
}
