/*
 * Home button handler: if an "App Controller" object exists, it shows the loading screen, tells
 * the controller the app state has finished, and records in AppConfig that the user returned from
 * the current reef.
 */
using UnityEngine;
using System.Reflection;

public class ButtonExit : MonoBehaviour {
	
	//home button
	public void OnButtonHome()
	{
		if(Debug.isDebugBuild){ Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod()); }

		GameObject appController = GameObject.Find("App Controller");
		if(appController != null){
			
			// The rating event is logged only while scene index 3 is loaded.
			if(Application.loadedLevel == 3){
				UniRate.Instance.LogEvent(false);
			}else{
			}
			GameObject.Find("LoadingScreen").GetComponent<SetRandomFullscreenImage>().Show();
			appController.SendMessage("AppStateHasFinished", "Finished");
			GameObject ac = GameObject.Find("App Config");
			AppConfig appconfig = ac.GetComponent<AppConfig>();
			appconfig.returnedFromScene = true;
			appconfig.returnedFromReef = appconfig.GetComponent<AppConfig>().reefId;
		}
	}
}
