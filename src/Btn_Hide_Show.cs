/*
 * Opens and closes an info area by shifting the image container, the info text panel and the hide
 * button by m_moveOffet on their vertical anchors, and by re-pinning the right edges of two
 * background widgets. hide subtracts the offset and show adds it back, and each call swaps which
 * of the hide and show buttons is active.
 */
using UnityEngine;

public class Btn_Hide_Show : MonoBehaviour
{
    public UIWidget m_imageContainerWidget;
    public UIPanel m_infoTextContainerPanel;

    public UIWidget m_background_0;
    public UIWidget m_background_1;
    public UIWidget m_infoContainerTarget;

    public UIWidget m_hide;
    public UIWidget m_show;

    //hardcoded values
    int m_moveOffet = 210;
    int m_rightAnchorAbsoluteOffset = -40;

	// Use this for initialization
	void Start() 
    {
	
	}

    public void hide() 
    {


        // Top and bottom offsets change by the same amount, so each widget moves by 210 without
        // changing height. Because the shift is relative, hide and show must alternate; two hides
        // in a row would shift by 420.
        m_imageContainerWidget.bottomAnchor.absolute -= m_moveOffet;
        m_imageContainerWidget.topAnchor.absolute -= m_moveOffet;
        m_infoTextContainerPanel.bottomAnchor.absolute -= m_moveOffet;
        m_infoTextContainerPanel.topAnchor.absolute -= m_moveOffet;
        m_hide.bottomAnchor.absolute -= m_moveOffet;
        m_hide.topAnchor.absolute -= m_moveOffet;
       

        // The right edges of both backgrounds are pinned to the info container's left-anchor
        // target, ending 40 units from it. ResetAndUpdateAnchors then makes the new target and
        // offset take effect.
        m_background_0.rightAnchor.target = m_infoContainerTarget.leftAnchor.target;
        m_background_0.rightAnchor.absolute = m_rightAnchorAbsoluteOffset;

        m_background_1.rightAnchor.target = m_infoContainerTarget.leftAnchor.target;
        m_background_1.rightAnchor.absolute = m_rightAnchorAbsoluteOffset;

        m_background_0.ResetAndUpdateAnchors();
        m_background_1.ResetAndUpdateAnchors();

        // Each button is toggled rather than set, so the pair stays consistent only while calls
        // alternate, starting with the hide button active.
        m_hide.gameObject.SetActive(!m_hide.gameObject.activeSelf);
        m_show.gameObject.SetActive(!m_show.gameObject.activeSelf);

    }

    public void show()
    {
        m_imageContainerWidget.bottomAnchor.absolute += m_moveOffet;
        m_imageContainerWidget.topAnchor.absolute += m_moveOffet;
        m_infoTextContainerPanel.bottomAnchor.absolute += m_moveOffet;
        m_infoTextContainerPanel.topAnchor.absolute += m_moveOffet;
        m_hide.bottomAnchor.absolute += m_moveOffet;
        m_hide.topAnchor.absolute += m_moveOffet;

        // Both right anchors return to m_background_0's left-anchor target with a zero offset.
        m_background_0.rightAnchor.target = m_background_0.leftAnchor.target;
        m_background_0.rightAnchor.absolute = 0;

        m_background_1.rightAnchor.target = m_background_0.leftAnchor.target;
        m_background_1.rightAnchor.absolute = 0;

        m_background_0.ResetAndUpdateAnchors();
        m_background_1.ResetAndUpdateAnchors();

        m_hide.gameObject.SetActive(!m_hide.gameObject.activeSelf);
        m_show.gameObject.SetActive(!m_show.gameObject.activeSelf);


    }
}
