/*
 * Cycles through the UITexture children that have a texture, showing one at a time. Update polls
 * the RegionMapController's current reef and rebuilds the list through init when it changes. The
 * new reef is recorded only once at least one picture is found, so a reef with none is retried
 * every frame. Update also notes whether a press began over NGUI and resets swipeOff on release;
 * the next and previous callbacks wrap around the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Logger = WbTools.Logger;

public class ImageContainer : MonoBehaviour {

    private List<GameObject> m_pictureObjects = new List<GameObject>(); //All Textures or Pictures that will be shown
    private int              m_currentActiveTextureIdx;                 //Index of the currently viewed Picture or Video
	private RegionMapController m_regionMapController;
	private int m_lastReefIdx;
	private bool m_firstTouchOnScene;
	private bool swipeOff;
	private Camera m_nguiCamera;
	
	
	void Start()
    {
		m_regionMapController = FindObjectOfType<RegionMapController>();
		m_nguiCamera = GameObject.Find("UI Camera").GetComponent<Camera>();
	}
	
	
    void Update()
    {
		// m_lastReefIdx starts at 0, so a current reef of 0 does not trigger init until the reef
		// changes.
		if( m_lastReefIdx != m_regionMapController._currentReef )
		{
			bool b = false;
			b = init();
			if(b)
				m_lastReefIdx = m_regionMapController._currentReef;
		}
		
		if (Input.GetMouseButtonDown(0))
		{
			// m_firstTouchOnScene is true only when the press did not hit an NGUI collider.
			if(UtilityHelper.checkNGUICollision(m_nguiCamera, Input.mousePosition))
			{
				m_firstTouchOnScene = false;
			}
			else
			{
				m_firstTouchOnScene = true;
			}
		}
		
		if (Input.GetMouseButtonUp (0))
		{
			swipeOff = false;
		}
		
	}

	/// <summary>
	/// Prepare all textures and attached videos
	/// </summary>
	private bool init()
	{
		m_pictureObjects.Clear();
        m_currentActiveTextureIdx = 0;

        for (int i = 0; i < transform.childCount; i++)
        {
            UITexture UITex = transform.GetChild(i).GetComponent<UITexture>();
            if (UITex != null && UITex.mainTexture != null)
            {
                m_pictureObjects.Add(UITex.gameObject);
            }
        }

        if (m_pictureObjects.Count > 0)
        {
            // Setting the index to Count makes the next call wrap it to 0: with 3 pictures, 3
            // becomes 4, which is at least 3, so 0 is shown.
            m_currentActiveTextureIdx = m_pictureObjects.Count;
			onNextImageCallback();
			return true;
        }
		return false;
	}

    public void onNextImageCallback()
    {
        m_currentActiveTextureIdx++;

        // Wraps past the end to the start, e.g. index 2 of 3 pictures goes to 3 and then 0.
        if (m_currentActiveTextureIdx >= m_pictureObjects.Count)
        {
            m_currentActiveTextureIdx = 0;
        }

        foreach (GameObject go in m_pictureObjects)
        {
            // Every picture is hidden before the chosen one is shown, so exactly one is active.
            go.SetActive(false);
        }

        m_pictureObjects[m_currentActiveTextureIdx].SetActive(true);
    }

    public void onPrevImageCallback()
    {
        m_currentActiveTextureIdx--;

        if (m_currentActiveTextureIdx < 0)
        {
            // Going back from 0 wraps to the last picture, Count - 1.
            m_currentActiveTextureIdx = m_pictureObjects.Count - 1;
        }

        foreach (GameObject go in m_pictureObjects)
        {
            go.SetActive(false);
        }

        m_pictureObjects[m_currentActiveTextureIdx].SetActive(true);
    }


    public void onSwipe()
    {

    }
}
