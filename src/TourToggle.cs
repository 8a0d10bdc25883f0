/*
 * Shows or hides the guided tour from the bottom bar. Showing looks up the bottom bar's current
 * tour id in the reef bundle and opens that tour; hiding closes the current tour. Both log a click
 * event and swap the active and inactive visuals.
 */
using UnityEngine;
using System.Reflection;

public class TourToggle : MonoBehaviour {
	
	public GameObject goActive;
	public GameObject goInactive;
	
	public BottomBarGuidanceTool bottomBar;
	private GameObject appConfigObject;
	private ReefBundle reefBundle;

	private void Awake(){
		appConfigObject = GameObject.Find("App Config");
		reefBundle = appConfigObject.GetComponent<ReefBundle>();
	}
	
	public void OnShowTourClick()
	{
		Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod());
		FlurryEvents.UserClicked("GuidanceTool_ShowTour");
		ReefConfig.Tour tour = reefBundle.FindReefTour(bottomBar.GetCurrentTourId(), false);
		// If no tour is found, nothing opens, but the visuals still switch to active.
		if(tour != null)
		{
			Debug.Log("OPEN TOUR: " + tour);
			Overview.OpenTour(tour, false);
		}
		goActive.SetActive(true);
		goInactive.SetActive(false);
	}
	
	public void OnHideTourClick()
	{
		Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod());
		FlurryEvents.UserClicked("GuidanceTool_HideTour");
		Overview.CloseCurrentTour();
		goInactive.SetActive(true);
		goActive.SetActive(false);
	}
	
}
