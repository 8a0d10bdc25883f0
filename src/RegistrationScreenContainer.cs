// ReSharper disable once RedundantUsingDirective
using UnityEngine;
using Logger = WbTools.Logger;

public class RegistrationScreenContainer : MonoBehaviour
{

    /// <summary>
    /// Same pattern as the login container: the event fires true on enable and false on disable
    /// under its own event name.
    /// </summary>
    private void OnEnable()
    {
        // ReSharper disable once InvokeAsExtensionMethod
        EventManager.instance.fire("onEnableRegistrationScreenContainer", true);

        // Reported to analytics every time this screen becomes active.
        FlurryEvents.OnEnterRegistrationScreen();
    }

    private void OnDisable()
    {
        // ReSharper disable once InvokeAsExtensionMethod
        EventManager.instance.fire("onEnableRegistrationScreenContainer", false);
    }

	// Use this for initialization
	void Start () {

	}
}
