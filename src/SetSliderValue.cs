using UnityEngine;

public class SetSliderValue : MonoBehaviour {

	public UISlider slider;

	/// <summary>
	/// Fixed slider presets on a 0 to 1 scale: sunrise 0.23, sunset 0.74, plus the two ends.
	/// </summary>
	public void OnSliderValueSunrise (UISlider slider)
	{
		slider.value =0.23f;
	}

	public void OnSliderValueSunset (UISlider slider)
	{
		slider.value = 0.74f;
	}
	public void OnSliderValueMin (UISlider slider)
	{
		slider.value = 0.0f;
	}

	public void OnSliderValueMax (UISlider slider)
	{
		slider.value = 1.0f;
	}
	
	public void OnCollisionEnter( Collision col ) {
			Vector3 v =gameObject.transform.position- col.transform.position;
			// The x component of a normalised vector lies in -1 to 1, so it is mapped onto the
			// slider's 0 to 1 range.
			float tmp = Vector3.Normalize(v).x * 0.5f + 0.5f;
			Debug.Log("VALUE: "+tmp);
			slider.value = tmp;
	}
}
