using UnityEngine;

/// <summary>
/// The icon plane of TransformMarker that is laid under the picked object.
/// </summary>
public class IconPlane : MonoBehaviour
{
	/// <summary>
	/// Scales the plane evenly to the object's pick size.
	/// </summary>
	public void SetSize(float size)
	{
		transform.localScale = Vector3.one * size;
	}
}
