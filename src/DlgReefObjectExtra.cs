/*
 * Dialog for extra reef-object information. Its label, title and content text are read and written
 * through UILabels found in a fixed child hierarchy. _Initialize walks "Main", then its Header,
 * PicturesPanel and ContentPanel children, and caches the objects it finds. Each getter and Start
 * run it once if needed.
 */
using UnityEngine;

public class DlgReefObjectExtra : MonoBehaviour
{
	public string referenceId;
	protected bool _initialized = false;
	protected GameObject _labelObject;
	protected GameObject _titleObject;
	protected GameObject _pictureListObject;
	protected GameObject _contentObject;

	public string labelText
	{
		get{
			UILabel label = _GetLabel();
			return label.text;
		}
		set{
			UILabel label = _GetLabel();
			label.text = value;
		}
	}
	
	public string titleText
	{
		get{
			UILabel title = _GetTitle();
			return title.text;
		}
		set{
			UILabel title = _GetTitle();
			title.text = value;
		}
	}
	
	public string contentText
	{
		get{
			UILabel content = _GetContent();
			return content.text;
		}
		set{
			UILabel content = _GetContent();
			content.text = value;
		}
	}
	
	protected virtual void _Initialize()
	{
		// Expects a direct child named "Main"; if it is missing, main is null and the next lookup
		// throws.
		GameObject main = _FindChildByName(gameObject, "Main");

		GameObject header = _FindChildByName(main, "Header");
		if(header != null)
		{
			// Keeps only the children named "Label" or "Title"; if several share a name, the last
			// one wins.
			foreach(Transform type in header.transform)
			{
				switch(type.gameObject.name)
				{
				case "Label":
					_labelObject = type.gameObject;
					break;
				case "Title":
					_titleObject = type.gameObject;
					break;
				}
			}
		}
		
		// find pictures panel
		GameObject picturesPanel = _FindChildByName(main, "PicturesPanel");
		// A missing panel leaves its cached object null, and the matching getter then throws.
		if (picturesPanel != null) {
			_pictureListObject = _FindChildByName(picturesPanel, "Pictures");
		}

		// find content panel
		GameObject contentPanel = _FindChildByName(main, "ContentPanel");
		if (contentPanel != null) {
			_contentObject = _FindChildByName(contentPanel, "Content");
		}
		
		_initialized = true;
	}
	
	protected UILabel _GetLabel()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _labelObject.GetComponent<UILabel>();
	}
	
	protected UILabel _GetTitle()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _titleObject.GetComponent<UILabel>();
	}
	
	protected UILabel _GetContent()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _contentObject.GetComponent<UILabel>();
	}
	
	protected GameObject _FindChildByName(GameObject parentObject, string childName)
	{
		foreach(Transform child in parentObject.transform)
		{
			if(child.gameObject.name == childName)
			{
				return child.gameObject;
			}
		}
		
		return null;
	}
	
	private void Start()
	{
		if ( !_initialized ){
			_Initialize();
		}
	}
}
