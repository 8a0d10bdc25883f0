/*
 * Dialog with title and hotspot description labels. Each time it is enabled, it overwrites the
 * description with the current reef's description in the GUI language, taken from the "App Config"
 * object's ReefBundle.
 */
using UnityEngine;

public class DlgHotSpotExtraDialog : MonoBehaviour
{

	public UILabel Title;
	public UILabel HotspotDescriptionText;

	void Start () {
	}
	
	public void SetTitle(string title){
		Title.text = title;
	}
	
	public void SetDescriptionText(string description){
		HotspotDescriptionText.text = description;
	}
	
	void OnEnable(){
		GameObject appConfig = GameObject.Find("App Config");
		ReefBundle reefBundle = appConfig.GetComponent<ReefBundle>();
		
		ReefConfig.Reef currentReef = reefBundle.reef;
		
		// With no reef loaded, the description keeps its previous text.
		if(currentReef != null){
			UnityEngine.Debug.Log("DlgHotSpotExtraDialog  HERE!!!!");
			ReefConfig.LanguageContent languageContent = ReefConfig.GetLanguageContent(currentReef.languages, GUIConfig.LangID);
			
			HotspotDescriptionText.text = languageContent.description;
		}
	}

}
