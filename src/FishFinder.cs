/*
 * Keeps a shared static list of registered WbFishName objects and picks the one nearest the
 * diver's current position. Callers fill the list with AddFishName and reset it with
 * ClearFishNames. fetchNearestFishInternal stores the winner's transform and name on this
 * component and keeps the old values when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishFinder : MonoBehaviour {

	#region static_members
	public static List<WbFishName> mFishList = new List<WbFishName>();
	#endregion static_members
	
	#region static_functions
	public static void ClearFishNames(){
		mFishList.Clear();
	}
	
	public static void AddFishName(WbFishName name){
		mFishList.Add(name);
	}
	#endregion static_functions	
	#region data_members
	public GUIText mGuiTex;
	private Transform GoFish = null;
	private string FishName = string.Empty;
	#endregion data_members
	
	// Use this for initialization
	void Start () {
		
	}
	
	#region private_functions
	private void fetchNearestFishInternal (){
		WbFishName fish = findNearest();		
		if ( fish != null ) {
			GoFish = fish.transform;
			FishName = fish.getName();
		}
		
	}
	
	private WbFishName findNearest() {
		WbFishName ret = null;
		Vector3 position = WbDivingController.currentPosition;
		// Starting at infinity lets the first fish always win. Squared distances keep the same
		// ordering without a square root.
		float distance = float.PositiveInfinity;
		foreach (WbFishName name in mFishList) {
			Vector3 diff = name.transform.position - position;
			float curDistance = diff.sqrMagnitude;
			// Strict less-than means that on a tie the earlier fish in the list is kept.
			if (curDistance < distance) {
				ret = name;
				distance = curDistance;
			}
		}
		return ret;
	}
	#endregion private_functions
}
