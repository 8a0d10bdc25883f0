/*
 * Each frame, shows depth only while the slider is above zero, finds "Riff" if unset, and writes
 * the slider value to _visibility on the second material of child renderers.
 */
using UnityEngine;

public class InfluenceShader : MonoBehaviour
{

	public GameObject goReef;

	public GameObject depth;

	public UISlider slider; 
	
	
	public void Update()
	{
		if (slider.value > 0)
			depth.SetActive(true);
		else
			depth.SetActive(false);
		if (goReef == null)
		{
			GameObject reefObject = GameObject.Find("Riff");
			goReef = reefObject;
		}
		else
		{
			Renderer[] renderers = goReef.GetComponentsInChildren<Renderer>();
			foreach (Renderer r in renderers)
			{
				if (r.materials.Length >= 2)
				r.materials[1].SetFloat("_visibility", slider.value);
			}
		}
	}
	
}
