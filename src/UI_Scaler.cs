using UnityEngine;

public class UI_Scaler : MonoBehaviour
{
    Transform m_loginScreenContainer;
    Transform m_registerScreenContainer;

    void Awake()
    {
       m_loginScreenContainer = GameObject.Find("LoginScreen").transform.Find("Container");
       m_registerScreenContainer = GameObject.Find("RegisterScreen").transform.Find("ContainerRegister");

       
       bool isTablet = false;

#if (UNITY_ANDROID)
       isTablet = true;
#endif
       float heightWidthRatio = 1.0f * Screen.width / Screen.height * 1.0f;

       if (heightWidthRatio < 1.6f || isTablet == true)
       {
           m_loginScreenContainer.localScale *= 0.7f;
           m_registerScreenContainer.localScale *= 0.7f;

           UIWidget containerWidget = m_loginScreenContainer.GetComponent<UIWidget>();
           containerWidget.leftAnchor.absolute = 352;
           containerWidget.topAnchor.absolute = 88;
       }
    }

	// Use this for initialization
	void Start () 
    {
	    
	}
}
