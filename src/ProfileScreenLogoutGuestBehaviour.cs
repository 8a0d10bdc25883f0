/*
 * Swaps the localization key of the ReefLocalize on the same object each time the object is
 * enabled. Guests and trial admins get the "logIn" text, and every other role gets the key set in
 * the inspector, which Awake captures once.
 */
using UnityEngine;

public class ProfileScreenLogoutGuestBehaviour : MonoBehaviour {

	private string m_localizationStringForUser;   
    private string m_localizationStringForGuest  = "logIn";
	private ReefLocalize m_reefLocalize;

    void Awake()
    {
		m_reefLocalize = this.GetComponent<ReefLocalize>();
		// Captured before the first OnEnable can overwrite localizationKey; otherwise the user key
		// would be lost.
		m_localizationStringForUser = m_reefLocalize.localizationKey;
        
    }
    void OnEnable()
    {
         if (AppConfig.instance.userRole == AppConfig.LoginStatus.GUEST || AppConfig.instance.userRole==AppConfig.LoginStatus.TRIALADMIN) {
      m_reefLocalize.localizationKey = m_localizationStringForGuest;
    
       } else {
       m_reefLocalize.localizationKey = m_localizationStringForUser;
       }
	
	m_reefLocalize.SetText();
    }

	// Use this for initialization
	void Start () {
	
	}
	
}
