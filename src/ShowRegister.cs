/*
 * On click, closes the popup and switches from the login screen to the registration screen. All
 * three object fields must be assigned.
 */
using UnityEngine;

public class ShowRegister : MonoBehaviour {
	public GameObject goRegisterScreen;
	public GameObject goLoginScreen;
	public GameObject goPopUp;
	
	public void OnRegisterClick()
	{
		Debug.Log(GetType().Name + " - " + System.Reflection.MethodBase.GetCurrentMethod());
		goPopUp.SetActive(false);
		goRegisterScreen.SetActive(true);
		goLoginScreen.SetActive(false);
	}
}
