using UnityEngine;
using Logger = WbTools.Logger;

public class EditHotspot : MonoBehaviour {

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// Only logs the click so far; no edit action is opened.
    /// </summary>
    public void OnClickEditHotspot()
    {
        Debug.Log("On EditHotspot Click pressed");
    }
}
