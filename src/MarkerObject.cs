using UnityEngine;

/// <summary>
/// Tags a reef object in the scene (ship, hotspot, tour) with its type, model and id, so that
/// TransformMarker can find it again and write it back into a tour.
/// </summary>
public class MarkerObject : MonoBehaviour
{
	public string mType;
	public string mModel;
	public string mID;

	/// <summary>
	/// num is the marker's place within its tour (0 for the tour's first marker and for other
	/// objects); it is not kept.
	/// </summary>
	public void SetTypeID(string type, string model, string id, int num)
	{
		mType = type;
		mModel = model;
		mID = id;
	}
}
