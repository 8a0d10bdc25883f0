/*
 * Turns clicks on reef map markers into map actions. Awake builds a Clickable3D that raycasts on
 * the Default layer and fires on press, and OnEnable and OnDisable register and unregister both it
 * and onClicked. onClicked accepts only a hit named BigIcon whose parent holds a Reef MapMarker,
 * then dispatches on that marker's state to the bottom bar or the region map controller.
 */
using UnityEngine;

public class ClickableReefLabels : MonoBehaviour
{
    Clickable3D m_clickable3D;
    RegionMapController m_regionMapController;
    BottomBar m_bottomBar;

    void OnEnable()
    {
        m_clickable3D.registerToInputController();
        m_clickable3D.register(onClicked);
    }

    void OnDisable()
    {
        m_clickable3D.unregisterToInputController();
        m_clickable3D.unregister(onClicked);
    }

    void Awake()
    {
        // Awake runs before OnEnable, so the Clickable3D exists by the time it is registered; the
        // mask 1 << layer selects only the Default layer.
        m_clickable3D = new Clickable3D(GameObject.FindObjectOfType<InputController>(), (1 << LayerMask.NameToLayer("Default")), Clickable3D.ClickAction.ON_DOWN); ;
        m_regionMapController = GetComponent<RegionMapController>();
        m_bottomBar = GameObject.FindObjectOfType<BottomBar>();
    }

    // Use this for initialization
    void Start()
    {

    }

    private void onClicked(RaycastHit hit)
    {
        if(hit.transform.name == "BigIcon")
        {
            Transform parent = hit.transform.parent;
            if(parent != null)
            {
                MapMarker mapMarker = parent.GetComponent<MapMarker>();
                if(mapMarker != null && mapMarker.type == "Reef")
                {
                    // BottomBar is looked up again here in case the Awake lookup found none.
                    if(m_bottomBar == null)
                        m_bottomBar = GameObject.FindObjectOfType<BottomBar>();

                    switch (mapMarker.MarkerState)
                    {
                        case MapMarker.State.BUYABLE:                       
                            Debug.Log("Activate");
                            m_bottomBar.OnActivateClick();
                            break;
                        case MapMarker.State.DOWNLOADED:
                            Debug.Log("Dive");
                            m_regionMapController.OnDiveInClick();
                            break;
                        case MapMarker.State.ToDOWNLOAD:
                            Debug.Log("Download");
                            m_bottomBar.OnDownloadClick();
                            break;
                    }
                }
            }
        }
    }
}
