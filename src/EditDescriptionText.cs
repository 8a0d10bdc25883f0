using UnityEngine;
using Logger = WbTools.Logger;

/// <summary>
/// This component has no behaviour yet; Start and Update are empty.
/// </summary>
public class EditDescriptionText : MonoBehaviour {

    // Use this for initialization
    void Start () {
    
    }
    
    // Update is called once per frame
    void Update () {
    
    }
}
