/*
 * Hotspot edit dialog built on DlgReefObjectEdit. Its properties read and write the title,
 * description and photo-number labels. Its _Initialize finds the "Content" labels under the
 * children named "Title" and "Description". The save, written-text and photo handlers only log.
 */
using UnityEngine;

public class DlgHotspotEdit : DlgReefObjectEdit
{
	protected enum State
	{
		Normal,
		Disabled
	}


	public UILabel goPhotoNr;
	public GameObject goTitle;
	public GameObject goDescription;
	protected State _state;
	protected GameObject _iconObject;

	public string tourName
	{
		get{
			// Runs _Initialize on first access so goTitle is found even before Start has run.
			if(!_initialized){ _Initialize(); }
			return goTitle.GetComponent<UILabel>().text;
		}
		set{
			if(!_initialized){ _Initialize(); }
			goTitle.GetComponent<UILabel>().text = value;
		}
	}
	
	public string tourText
	{
		get{
			// Unlike tourName, this does not run _Initialize first, so it relies on goDescription
			// already being set.
			if(goDescription.GetComponent<UILabel>() != null){
				return goDescription.GetComponent<UILabel>().text;
			}else{
				return string.Empty;
			}
		}
		set{
			goDescription.GetComponent<UILabel>().text = value;
		}
	}
	
	public string tourPhotoNr
	{
		get{
			return goPhotoNr.text;
		}
		set{
			goPhotoNr.text = value;
		}
	}
	
	public void OnSaveButClick()
	{
		Debug.Log("DlgTourEdit Save Button pressed");
	}
	
	public void OnSaveWrittenText()
	{
		Debug.Log("Written Text saved");
	}
	
	public void OnAddPhoto()
	{
		Debug.Log ("Add Photo Button");
	}
	
	protected void _ToggleSpriteActiveState(GameObject spriteObject, bool active)
	{
		if(spriteObject.activeSelf != active)
		{
			spriteObject.SetActive(active);
		}
	}
	
	protected virtual void _SetState(State state)
	{
		// Acts only on a change of state. Normal reactivates the icon; Disabled changes nothing
		// but the stored state.
		if(_state != state)
		{
			GUIConfig guiConfig = GUIConfig.instance;
			switch(state)
			{
			case State.Normal:
				_ToggleSpriteActiveState(_iconObject, true);
				break;
			}
			
			_state = state;
		}
	}

	protected override void _Initialize()
	{
		foreach(Transform child in transform)
		{
			switch(child.gameObject.name)
			{
			case "Title":
				goTitle = _FindChildByName(child.gameObject, "Content");
				break;
			case "Description":
				goDescription = _FindChildByName(child.gameObject, "Content");
				break;
			}
		}
		
		_initialized = true;
	}
}
