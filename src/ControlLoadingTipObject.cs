/*
 * Keeps this object active only while the divingTips setting is on; an object named
 * "quickTipsIcon" also shows a loading-screen tip.
 */
using UnityEngine;

public class ControlLoadingTipObject : MonoBehaviour {
	// Use this for initialization
	void Awake () {
		if ( !AppSettings.GetInstance().divingTips )
		{
			this.gameObject.SetActive(false);
		}
		else
		{
			this.gameObject.SetActive(true);
			if(this.gameObject.name =="quickTipsIcon")
			{
				LoadingScreenTipManager.ShowLoadingScreenTip();
			}
		}
	}
}
