/*
 * Opens the shared pop-up as a quit-application question. It sets the pop-up type, fills and
 * resizes the question label from the static dialog text, and shows the pop-up.
 */
using UnityEngine;
using System.Reflection;

public class ButtonOnOff : MonoBehaviour {
	public GameObject goPopUpQuestion;
	public UILabel popUpQuestionText;
	
	public static string dialogQuitApplication;
	
	public void OnButtonCancel()
	{
		Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod());
		PopUpManager.popUpType = PopUpManager.PopUpType.QuitApplication;
		popUpQuestionText.text = dialogQuitApplication;
		popUpQuestionText.ResizeCollider();
		// Raises the question panel's depth to 1001 and rebuilds its draw calls so the new depth
		// takes effect.
		popUpQuestionText.transform.parent.gameObject.GetComponent<UIPanel>().depth = 1001;
		popUpQuestionText.transform.parent.gameObject.GetComponent<UIPanel>().RebuildAllDrawCalls();
		goPopUpQuestion.GetComponent<PopUpManager>().Show();
	}
}
