using UnityEngine;
using Logger = WbTools.Logger;

public class LoginScreenContainer : MonoBehaviour {

    /// <summary>
    /// Listeners get true on enable and false on disable, so they can follow whether the login
    /// screen is visible.
    /// </summary>
    private void OnEnable()
    {
        // ReSharper disable once InvokeAsExtensionMethod
        EventManager.instance.fire("onEnabledLoginScreenContainer", true);

        // The analytics event is sent on every enable, not just the first one.
        FlurryEvents.OnEnterLoginScreen();
    }

    private void OnDisable()
    {
        // ReSharper disable once InvokeAsExtensionMethod
        EventManager.instance.fire("onEnabledLoginScreenContainer", false);
    }

	// Use this for initialization
	void Start () {
	
	}
}
