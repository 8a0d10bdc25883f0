/*
 * Looks up the hotspots object by name one second after Start. Each toggle flips its active state,
 * and the toggle looks the object up again if it has not been found yet.
 */
using System.Collections;
using UnityEngine;

public class HotspotsToggle : MonoBehaviour
{
	public string hotspotsGameObjectName = "hotspots";

	private GameObject go_Hotspots;
	private int secondsToWaitForAssetBundles = 1;

	// Use this for initialization
	void Start ()
	{
		StartCoroutine(FindHotspotsLater());
	}

	IEnumerator FindHotspotsLater()
	{
		yield return new WaitForSeconds(secondsToWaitForAssetBundles);
		FindHotspotsGameObject();
	}

	public void ToggleHotspotsVisibility()
	{
		if (go_Hotspots != null)
		{
			go_Hotspots.SetActive(!go_Hotspots.activeSelf);
		}
		else
		{
			FindHotspotsGameObject();
			go_Hotspots.SetActive(!go_Hotspots.activeSelf);
		}
	}

	public void FindHotspotsGameObject()
	{
		// GameObject.Find returns only active objects, so a lookup made while the hotspots are
		// hidden yields null.
		go_Hotspots = GameObject.Find(hotspotsGameObjectName);
	}
}
