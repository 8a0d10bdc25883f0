/*
 * Runs a map marker group that moves the region camera when focused and later collapses its marker
 * content on a timer. Focusing sets a shared countdown (m_currTimeDelay) and restarts the
 * DelayedCollapseContent coroutine, which counts down until CollapseContent runs. Hovering any
 * child MapMarker resets that countdown, so collapse is held off while the pointer stays on the
 * group's content. Unfocusing tries to collapse at once and keeps retrying every half second while
 * a child is still hovered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapMarkerGroup : MonoBehaviour 
{
	public int groupSize;
	public float radialOffset = 0.055f;
	private CameraController m_camController;
	private List<GameObject> m_markerContent = new List<GameObject>();
	/// <summary>
	/// Holds the content's saved positions by index, paired with m_markerContent, so
	/// CollapseContent can put each item back.
	/// </summary>
	private List<Vector3> m_prevPositions = new List<Vector3>();
	private float m_currTimeDelay;
	private float m_timeOffset = 5.0f;
	private bool m_isExpanded;
	private BoxCollider m_bc;
	private GameObject m_child;

	void Start()
	{
		m_camController = GameObject.Find("Region Camera").GetComponent<CameraController>();
		m_currTimeDelay = 0;
		m_bc = GetComponent<BoxCollider>();
		m_child = transform.GetChild (0).gameObject;
	}

	void OnDestroy()
	{
		CollapseContent();
	}

	public void FocusMapMarkerGroup()
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log ("FocusMapMarkerGroup");
		}
		// Near minimum zoom (within 0.2), the camera focuses without zooming; otherwise it focuses
		// with zoom allowed.
		if (m_camController.m_zoomFactor <= m_camController.CAM_MIN_ZOOM + .2f) 
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log ("FocusMapMarkerGroup if");
			}
			FocusCamera (0, false); 

		} 
		else 
		{
			if(Debug.isDebugBuild)
			{
				Debug.Log ("FocusMapMarkerGroup else");
			}
			FocusCamera (.1f, true); 
		}
		m_currTimeDelay = m_timeOffset;
		// Stopping by name before starting keeps a single countdown running, so repeated focus
		// calls don't stack coroutines.
		StopCoroutine ("DelayedCollapseContent");
		StartCoroutine ("DelayedCollapseContent");

	}

	public void UnFocusMapMarkerGroup()
	{
		if (!TryCollapseContent ())
			Invoke("TryCollapseContent", .5f);
	}

	public void ForceCollapseContent()
	{
		CollapseContent ();
	}

	public void ResetCollapseDelay()
	{
		m_currTimeDelay = m_timeOffset;
	}

	IEnumerator DelayedCollapseContent()
	{
		// Counts down in 0.25 s steps, so the default 5.0 s offset takes 20 steps unless a hovered
		// child resets it.
		while(m_currTimeDelay > 0)
		{
			float waitTime = .25f;
			m_currTimeDelay -= waitTime;
			yield return new WaitForSeconds(waitTime);
			CheckChildHovers();
		}
		CollapseContent ();
		yield break;
	}

	bool TryCollapseContent()
	{
		bool needsTimeToCollapse = CheckChildHovers ();
		if (!needsTimeToCollapse) 
			CollapseContent();
		else 
			Invoke("TryCollapseContent", .5f);

		return !needsTimeToCollapse;
	}

	void CollapseContent()
	{
		// A guard that makes collapsing a no-op unless the group is expanded, so OnDestroy and
		// repeated calls are harmless.
		if (!m_isExpanded)
			return;
		for(int i = 0; i < m_markerContent.Count; i ++)
		{
			m_markerContent[i].transform.position = m_prevPositions[i];
			m_markerContent[i].SetActive(false);
		}
		transform.position += new Vector3(0,0,.025f);
		m_child.SetActive (false);
		m_bc.size = new Vector3(1.5f, 1.5f, .1f);
		m_isExpanded = false;
	}

	void PositionMarkerContent()
	{

		Vector3 newPos = Vector3.zero;
		int i = 0;
		float angle = 0;
		foreach(GameObject content in m_markerContent)
		{
			// With 4 items the angles are 0, 90, 180 and 270 degrees, on a circle of radius
			// radialOffset times the camera zoom factor.
			angle = 360f / m_markerContent.Count * i;
			angle *= Mathf.Deg2Rad;
			newPos.x = Mathf.Sin(angle) * radialOffset * m_camController.m_zoomFactor;
			newPos.y = Mathf.Cos(angle) * radialOffset * m_camController.m_zoomFactor;
			// Added to transform.position, this puts every item at world z of -0.5, whatever the
			// group's own depth is.
			newPos.z = -transform.position.z - .5f;
			content.transform.position = transform.position + newPos;
			content.SetActive(true);
			i ++;
		}
	}

	bool CheckChildHovers()
	{
		foreach(GameObject content in m_markerContent)
		{
			MapMarker mapMarker = content.GetComponent<MapMarker>();
			if (mapMarker.isHovered) 
			{
				m_currTimeDelay = m_timeOffset;
				return true;
			}
		}
		return false;
	}

	bool CheckChildSelects()
	{
		foreach(GameObject content in m_markerContent)
		{
			MapMarker mapMarker = content.GetComponent<MapMarker>();
			if (mapMarker.IsSelected) 
			{
				m_currTimeDelay = m_timeOffset;
				return true;
			}
		}
		return false;
	}

	void FocusCamera(float zoomFactor, bool allowZoom = true)
	{
		if(Debug.isDebugBuild)
		{
			Debug.Log ("FocusCamera MapMarkerGroup");
		}
		m_camController.FocusOnMapMarker(zoomFactor, allowZoom);
	}
}
