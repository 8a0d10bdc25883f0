using UnityEngine;

/// <summary>
/// The tour edit panel of TransformMarker: shown or hidden as a whole.
/// </summary>
public class EditTourCtrl : MonoBehaviour
{
	public bool IsVisible()
	{
		return gameObject.activeSelf;
	}

	public void SetVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
