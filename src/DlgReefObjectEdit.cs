/*
 * Base for reef-object edit dialogs. It keeps save and cancel listener chains, which the click
 * handlers invoke, and exposes title and content text through cached label objects. Every getter
 * runs _Initialize on first use, so access works before Start, and Start runs it too if needed.
 * The base _Initialize only sets the flag and leaves the object fields unset; subclass overrides
 * assign the ones they need.
 */
using UnityEngine;

public class DlgReefObjectEdit : MonoBehaviour
{
	public delegate void OnSaveListener();

	public delegate void OnCancelListener(); 
	
	public string referenceId;
	protected bool _initialized = false;
	protected GameObject _titleObject;
	protected GameObject _contentObject;
	protected GameObject _reefAttributeBar;
	protected OnSaveListener _onSave;
	protected OnCancelListener _onCancel;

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

	public void AddSaveListener(OnSaveListener listener)
	{
		// This is a multicast add, so a listener added twice runs twice per save.
		_onSave += listener;
	}

	public void RemoveSaveListener(OnSaveListener listener)
	{
		_onSave -= listener;
	}

	public void OnClickSave()
	{
		// With no listeners registered, the click does nothing.
		if (_onSave != null) {
			_onSave();
		}
	}

	public void AddCancelListener(OnCancelListener listener)
	{
		_onCancel += listener;
	}
	
	public void RemoveCancelListener(OnCancelListener listener)
	{
		_onCancel -= listener;
	}
	
	public void OnClickCancel()
	{
		if (_onCancel != null) {
			_onCancel();
		}
	}
	
	protected virtual void _Initialize()
	{
		_initialized = true;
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
	
	/// <summary>
	/// The six attribute getters all return the UIWidget of the same _reefAttributeBar object.
	/// </summary>
	protected UIWidget _GetSmallFish()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}
	
	protected UIWidget _GetNightdiving()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}
	
	protected UIWidget _GetBigfish()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}
	
	protected UIWidget _GetCoral()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}
	
	protected UIWidget _GetCavern()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}
	
	protected UIWidget _GetWreck()
	{
		if (!_initialized) {
			_Initialize();
		}
		return _reefAttributeBar.GetComponent<UIWidget>();
	}

	/// <summary>
	/// Searches only direct children. It returns the first child with a matching name, or null if
	/// none matches.
	/// </summary>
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
		// Skips initialization when a getter has already run it.
		if ( !_initialized ){
			_Initialize();
		}
	}
}
