/*
 * Scrolls the clipped parent panel so that this clicked object moves to the panel's center, using
 * a spring motion.
 */
using UnityEngine;
using System.Reflection;

public class CenterOnClick : MonoBehaviour {
	
	public void OnClick ()
	{
		Debug.Log(GetType().Name+" - "+MethodInfo.GetCurrentMethod());
		UIPanel centerOnClickParentPanel = NGUITools.FindInParents<UIPanel>(gameObject);

		// Nothing happens when there is no parent panel or the panel does not clip.
		if (centerOnClickParentPanel != null && centerOnClickParentPanel.clipping != UIDrawCall.Clipping.None)
		{
			UIScrollView panelScrollView = centerOnClickParentPanel.GetComponent<UIScrollView>();
			// Figure out the difference between the chosen child and the panel's center in local coordinates
			Vector3 pos = -centerOnClickParentPanel.cachedTransform.InverseTransformPoint(transform.position);

			// On an axis the scroll view cannot move along, the target keeps the panel's current
			// local position, so only movable axes shift.
			if (!panelScrollView.canMoveHorizontally) pos.x = centerOnClickParentPanel.cachedTransform.localPosition.x;
			if (!panelScrollView.canMoveVertically) pos.y = centerOnClickParentPanel.cachedTransform.localPosition.y;

			SpringPanel.Begin(centerOnClickParentPanel.cachedGameObject, pos, 6f);
		}
	}
}
