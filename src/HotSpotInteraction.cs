/*
 * Turns clicks on hotspot markers into a scripted walk through the bottom guidance bar. It first
 * opens the hotspot tab, then selects the matching hotspot item, then opens the first visible
 * image. Awake finds the input controller and the guidance bar, and OnEnable and OnDisable wire
 * the click and step-finished callbacks. The bar signals the end of each step through a shared
 * flag that the coroutine waits on.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class HotSpotInteraction : MonoBehaviour {

    private BottomBarGuidanceTool m_bottomBarGuidanceTool;

	private Clickable3D m_clickable3D;

	/// <summary>
	/// Set by the bar's finished callback and cleared before each step, so a wait ends only when
	/// the current step has finished.
	/// </summary>
	private bool m_onHotspotClickedCoroutineFinished = false;

	void OnEnable() {
		m_clickable3D.registerToInputController ();
		m_clickable3D.register (onClicked);
	    m_bottomBarGuidanceTool.registerOnHotspotClickedCoroutineFinished(onHotspotClickedCoroutineFinished);
	}

	void OnDisable() {
		m_clickable3D.unregisterToInputController ();
		m_clickable3D.unregister (onClicked);
        m_bottomBarGuidanceTool.unregisterOnHotspotClickedCoroutineFinished(onHotspotClickedCoroutineFinished);
	}

	void Awake() {
		// Clicks count on release and only for colliders on "Hotspot Layer"; Awake runs before
		// OnEnable, which needs both fields set.
		m_clickable3D = new Clickable3D ((GameObject.FindObjectOfType(typeof(InputController)) as InputController), 1 << LayerMask.NameToLayer("Hotspot Layer"), Clickable3D.ClickAction.ON_UP);
        m_bottomBarGuidanceTool = (GameObject.FindObjectOfType(typeof(GuidanceToolController)) as GuidanceToolController).bottomBar;
	}

	void Start () {
	}

    void onHotspotClickedCoroutineFinished()
    {
        m_onHotspotClickedCoroutineFinished = true;
    }

	void onClicked(RaycastHit hit) {
		if (hit.transform.name.Contains ("MARKER_HOTSPOT")) {
            // Cleared before opening the tab, so a signal left over from an earlier click is not
            // taken as this step's completion.
            m_onHotspotClickedCoroutineFinished = false;
			m_bottomBarGuidanceTool.OnHotspotClick ();
		    StartCoroutine(showFirstImageFromHotspotsImageContainer(m_bottomBarGuidanceTool, hit.transform.name));
		}
	}

    IEnumerator showFirstImageFromHotspotsImageContainer(BottomBarGuidanceTool bbgt, string hotSpotmarkerName)
    {
        float pastedTime = 0f;
        // Waits up to about five seconds of frame time for the bar's signal, then continues
        // anyway.
        while (!m_onHotspotClickedCoroutineFinished)
        {
            yield return new WaitForEndOfFrame(); 
            pastedTime += Time.deltaTime;

            if (pastedTime > 5f)
            {
                break;
            }

        }

        m_onHotspotClickedCoroutineFinished = false;

        // A missing child here throws when .gameObject is read on the null result of FindChild,
        // which ends the coroutine.
        GameObject hotspotTab = m_bottomBarGuidanceTool.transform.FindChild("HotspotTab").gameObject;
        GameObject scrollViewHotspots = hotspotTab.transform.FindChild("Scroll View").gameObject;
        GameObject hotspotItemsContainer = scrollViewHotspots.transform.FindChild("hotspotItemsContainer").gameObject;

        string[] splittedHotspotMarkerName = hotSpotmarkerName.Split('_');
        // A reef hotspot's number is padded to three digits, e.g. "MARKER_HOTSPOT_7" gives "h007";
        // a user hotspot's marker ends in its id, e.g. "MARKER_HOTSPOT_user_ab12" gives "user_ab12".
        int hotSpotNumber;
        string hotSpotName = int.TryParse(splittedHotspotMarkerName[2], out hotSpotNumber) ? "h" + hotSpotNumber.ToString("D3")
            : string.Join("_", splittedHotspotMarkerName, 2, splittedHotspotMarkerName.Length - 2);

        GameObject hotSpotItem = hotspotItemsContainer.transform.FindChild(hotSpotName).gameObject;

        m_bottomBarGuidanceTool.OnHotspotItemClick(hotSpotItem);

        // Second wait covers the item click, under the same five-second cap.
        pastedTime = 0f;
        while (!m_onHotspotClickedCoroutineFinished)
        {
            yield return new WaitForEndOfFrame();
            pastedTime += Time.deltaTime;

            if (pastedTime > 5f)
            {
                break;
            }

        }

        m_onHotspotClickedCoroutineFinished = false;

        GameObject imageContainer = m_bottomBarGuidanceTool.transform.FindChild("ImageContainer").gameObject;
        GameObject scrollViewImages = imageContainer.transform.FindChild("Scroll View").gameObject;
        GameObject imageItemContainer = scrollViewImages.transform.FindChild("imageItemContainer").gameObject;

        // Opens only the first active image; inactive children are skipped, and nothing happens if
        // none are active.
        for (int i = 0; i < imageItemContainer.transform.childCount; i++)
        {
            Transform child = imageItemContainer.transform.GetChild(i);
            if (child.gameObject.activeSelf)
            {
                bbgt.OnReefImageClick(child.gameObject);
                break;
            }
        }
    }
}
