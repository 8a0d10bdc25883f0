/*
 * Sets the text of a UILabel on the same object, or of its TextMesh when there is no label, from
 * localizationKey through ReefLocalization.GetDialog. The text is optionally upper-cased and is
 * set in Awake and again after every language change.
 */
using UnityEngine;
using System;

public class ReefLocalize : MonoBehaviour
{
    public string localizationKey;
	public bool toUpperCases;

    void Awake()
    {		
		
		// Reads the static cache in Awake, so ReefLocalization must already have loaded it.
		SetText ();

		GUIConfig.AddOnLanguageChangeListener (new GUIConfig.OnLanguageChangeListener (OnLanguageChange));
		
    }

	private void OnDestroy() {

		GUIConfig.RemoveOnLanguageChangeListener (new GUIConfig.OnLanguageChangeListener (OnLanguageChange));

	}
    
	public void SetText() {

		// The TextMesh branch is taken whenever no UILabel is present.
		if (gameObject.GetComponent<UILabel>() != null) {
	
			gameObject.GetComponent<UILabel>().text = ReefLocalization.GetDialog (localizationKey);
		
			if(toUpperCases) {
		
				gameObject.GetComponent<UILabel>().text = gameObject.GetComponent<UILabel>().text.ToUpper();
		
			}
		
		} else {
			
			gameObject.GetComponent<TextMesh>().text = ReefLocalization.GetDialog(localizationKey);
			
			if(toUpperCases) {
				
				gameObject.GetComponent<TextMesh>().text = gameObject.GetComponent<TextMesh>().text.ToUpper();
				
			}
			
		}

	}
	
	private void OnLanguageChange() {
		
		SetText ();
		
	}
}
