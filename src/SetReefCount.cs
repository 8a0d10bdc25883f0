/*
 * Every frame, copies the user's credit count from the AppConfig on the App Config object into
 * this object's label, but only while the user role is USER or USER_OFFLINE.
 */
using UnityEngine;

public class SetReefCount : MonoBehaviour {

	public GameObject AppConfigObject;
	private AppConfig appConfig;
	private UILabel reefCount;
	private float _currentState;

	// Use this for initialization
	void Start () {
		AppConfigObject = GameObject.Find("App Config").gameObject;
		appConfig = AppConfigObject.GetComponent<AppConfig>();
		reefCount = this.gameObject.GetComponent<UILabel>();
		_currentState = appConfig.userCredits;
	}
	
	// Update is called once per frame
	void Update () {
		if(appConfig != null) {
			_currentState = appConfig.userCredits;
		}
		if(appConfig.userRole == AppConfig.LoginStatus.USER ||
			appConfig.userRole == AppConfig.LoginStatus.USER_OFFLINE) {
			reefCount.text = _currentState.ToString();
		}
	}

	public float getCurrentState() {
		return _currentState;
	}

	/// <summary>
	/// A value set here lasts only until the next Update copies userCredits over it.
	/// </summary>
	public void setCurrentState(float currentState) {
		this._currentState = currentState;
	}
}
