/*
 * Structure:
 * 
 * - TabWidget (this script)              
 *      - Main (activ)
 *      - Secondary (not activ)
 *      - Tertiary (not activ)
 *      
 * - Slider (only changes visibility, so never change the hierarchy or scale and such)
 *      - One Widget per Main/Secondary/Tertiary (will be moved with button clicks accordingly)
 *      - Background (anchored to widgets)
 *      - Button (anchores to active widget)
 * 
 * 
 * use case: 
 * 
 * - TabWidget.moveToTab( currentTab ); eg: moveToTab(Main)
 *   This function sets all tabs not active, and the selected one active.
 * 
 */



using UnityEngine;

/// <summary>
/// m_widgets and this object's children are paired by index: child i is hidden while widget i is
/// shown, so both must be in the same order.
/// </summary>
public class TabWidget : MonoBehaviour {

    public Transform[] m_widgets;
    int m_currentActiveTabIdx = 0;
    Transform[] m_children;


	// Use this for initialization
	void Start () {
        // Throws if m_widgets is empty; the first widget is the default tab.
        m_widgets[0].gameObject.SetActive(true);

        for (int i = 1; i < m_widgets.Length; i++)
        {
            m_widgets[i].gameObject.SetActive(false);
        }

        m_children = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            m_children[i] = transform.GetChild(i);
            
        }
        // Throws if this object has no children; the first child matches the initially shown
        // widget.
        m_children[0].gameObject.SetActive(false);

        for (int i = 1; i < m_children.Length; i++)
        {
            m_children[i].gameObject.SetActive(true);
        }

	}

    /// <summary>
    /// If tab is not among m_widgets the index stays at the last active tab, so that tab is shown
    /// again.
    /// </summary>
    public void moveToTab(GameObject tab)
    {
        foreach (Transform transform in m_widgets)
        {
            transform.gameObject.SetActive(false);
        }

        foreach (Transform transform in m_children)
        {
            transform.gameObject.SetActive(true);
        }

        for (int i = 0; i < m_widgets.Length; i++)
        {
            if (m_widgets[i].gameObject == tab)
            {
                m_currentActiveTabIdx = i;
                break;
            }
        }

        m_widgets[m_currentActiveTabIdx].gameObject.SetActive(true);
        // Throws if there are fewer children than widgets.
        m_children[m_currentActiveTabIdx].gameObject.SetActive(false);

    }
}
