/*
 * Reports whether a screen position hits an object on the layer named by Overview.STR_LAYER_NGUI,
 * treating drag-scroll-view colliders as see-through.
 */
using UnityEngine;


public static class UtilityHelper
{
	public static bool checkNGUICollision(Camera cam, Vector2 pos)
	{
		Ray ray = cam.ScreenPointToRay(pos);
		RaycastHit hit;
		if(Physics.Raycast(ray.origin, ray.direction, out hit, float.PositiveInfinity, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_NGUI)))
		{
			UIDragScrollView dragScrollView = hit.collider.transform.GetComponent<UIDragScrollView>();
			
			// When the nearest hit is a drag scroll view, any hit along the ray without one
			// counts; if every hit has one, the result is false.
			if(dragScrollView != null)
			{
				RaycastHit[] ol = Physics.RaycastAll(ray.origin, ray.direction, float.PositiveInfinity, 1 << LayerMask.NameToLayer(Overview.STR_LAYER_NGUI));
				foreach(RaycastHit hitInfo in ol )
				{
					dragScrollView = hitInfo.collider.transform.GetComponent<UIDragScrollView>();
					if(dragScrollView == null)
						return true;
				}
				return false;
			}
			
			
			return true;
		}
		
		return false;
	}
}
