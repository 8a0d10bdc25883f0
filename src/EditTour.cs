using UnityEngine;
using Logger = WbTools.Logger;

public class EditTour : MonoBehaviour {

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }

    /// <summary>
    /// Only logs the click so far; no tour editing is started.
    /// </summary>
    public void OnClickEditTour()
    {
        Debug.Log("On EditTour Click pressed");
    }
}
