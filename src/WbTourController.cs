/*
 * Manages tour routes, each a parent object whose child transforms are waypoints; starting a route
 * activates only its parent and puts the diving controller at its first waypoint, facing the next.
 * Start assigns the waypoint material, caches the waypoints and calls route 0, which hides every
 * tour.
 */
using UnityEngine;

public class WbTourController : MonoBehaviour {
	
	public WbDivingController divingController;
	
	public Material waypointMaterial;
	
	public GameObject[] tourParents;
	private Transform[][] tourWaypoints;
	
	private static WbTourController instance = null;
	public void Start () {
		instance = this;
		tourWaypoints = new Transform[tourParents.Length][];
		for(int i = 0; i < tourParents.Length; i++) {
			setWaypointMaterial(tourParents[i]);
			tourWaypoints[i] = tourParents[i].GetComponentsInChildren<Transform>();
		}
		
		startRoute(0);
		
	}

	public static void startTour(int id) {
		instance.startRoute(id);
	}

	public void startRoute(int id) {
		// Route ids are 1-based; any id outside 1..tourParents.Length, such as 0, hides every
		// tour.
		int routeIndex = id - 1;
		if (0 > routeIndex || routeIndex >= tourParents.Length) {
			// Turn of all the tours
			for(int i = 0; i < tourParents.Length; i++) {
				tourParents[i].SetActive(false);
			}
		} else {

			// Activate just one.
			for(int i = 0; i < tourParents.Length; i++) {
				if(i == routeIndex) {
					tourParents[i].SetActive(true);
				} else {
					tourParents[i].SetActive(false);
				}
			}
			// GetComponentsInChildren includes the parent's own transform, so indices 1 and 2 are
			// taken as the route's first two waypoints, and a route needs at least that many
			// entries.
			WbDivingController.currentPosition = tourWaypoints[routeIndex][1].position;
			divingController.transform.position = WbDivingController.currentPosition;
			divingController.transform.LookAt(tourWaypoints[routeIndex][2].transform.position);
		}
	}

	private void setWaypointMaterial(GameObject parentObject) {
		Renderer[] waypointRenderers = parentObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer rend in waypointRenderers) {
			rend.sharedMaterial = waypointMaterial;
		}
	}

}
