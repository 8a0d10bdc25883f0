/*
 * Selects the attached UIInput two end-of-frame waits after SetFocusOnOK starts a coroutine.
 */
using UnityEngine;
using System.Collections;

public class InputSetFocus : MonoBehaviour {
	
	
	public InputSetFocus () {}

	public void SetFocusOnOK()
	{
		StartCoroutine(wait());
	}
	
	IEnumerator wait() {
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		gameObject.GetComponent<UIInput>().isSelected = true;
    }
}
