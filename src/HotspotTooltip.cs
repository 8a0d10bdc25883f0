/*
 * Exposes hotSpotName as the text of the UILabel on HotspotTooltipGO, reading and writing that
 * label on every access.
 */
using UnityEngine;

using Logger = WbTools.Logger;

public class HotspotTooltip : MonoBehaviour
{
    // ---------------
    // protected variables and functions
    // ---------------
    protected GameObject HotspotTooltipGO;
    
    // ---------------
    // interface
    // ---------------

    public string hotSpotName
    {
        get
        {            
            UILabel      lblpOIS       = _GetHotSpotName();       
            return lblpOIS.text;
        }

        set
        {
            UILabel lblpOIS = _GetHotSpotName();
            lblpOIS.text = value;
        }
    }

    protected UILabel _GetHotSpotName()
    {
        // HotspotTooltipGO is not assigned in this class, so it must be set from outside before
        // hotSpotName is used; GetComponent runs on each call.
        return HotspotTooltipGO.GetComponent<UILabel>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
