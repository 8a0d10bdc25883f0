/*
 * Blanks a label while it is selected and puts back its localization key or text on deselect,
 * unless replaceLabel holds text.
 */
using UnityEngine;
 
public class SetLabelZero : MonoBehaviour {

	private string oldValue;	
	private UILabel myLabel;
	private ReefLocalize localizer;
	
	public UILabel replaceLabel;
		
	public void Start(){
		oldValue = string.Empty;
		myLabel = gameObject.GetComponent<UILabel>();
		localizer = gameObject.GetComponent<ReefLocalize>();
	}
	
	public void OnSelect(){
		// The value is saved only while oldValue is empty, so a second select before deselect
		// keeps the first saved value.
		if(localizer != null && oldValue.Equals(string.Empty)){
			oldValue = localizer.localizationKey;
			localizer.localizationKey = string.Empty;
			myLabel.text = string.Empty;		
		}else if(oldValue.Equals(string.Empty)){
			oldValue = myLabel.text;
			myLabel.text = string.Empty;
		}		
	}
	
	public void OnDeselect(){
		if(replaceLabel == null || string.IsNullOrEmpty(replaceLabel.text)){
			if(localizer != null){
				localizer.localizationKey = oldValue;
				// SetText re-applies the restored key to the label.
				localizer.SetText();
				oldValue = string.Empty;
			}else{
					myLabel.text = oldValue;
					oldValue = string.Empty;
			}	
		}	
	}
}
