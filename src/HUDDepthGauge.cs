/*
 * Each frame tilts this gauge by the diving depth while the diving scene is loaded, and writes the
 * depth to an optional label.
 */
using UnityEngine;

public class HUDDepthGauge : MonoBehaviour {

    [Range(0.0f, 73.0f)]
    public float ZRotation = 0.0f;
    public float maxDepth = 90.0f;

    public UILabel DepthLabel;

    private AppConfig appConfig;

    // Use this for initialization
    void Start () {

    }	

    // Update is called once per frame
    void Update()
    {
        if (Application.loadedLevel == (int)EnumAppState.DIVING)
        {
            // Maps depth linearly onto 0 to 73 degrees: a depth of 45 with maxDepth 90 gives 36.5,
            // applied as a negative z rotation.
            ZRotation = (WbDivingController.divingDepth / maxDepth) * 73.0f;
            gameObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, -ZRotation);
        }

        if (DepthLabel)
        {
            // Shows the negated depth rounded up, e.g. -12.3 becomes 13.
            DepthLabel.text = Mathf.CeilToInt(-WbDivingController.divingDepth).ToString();
        }
    }
}
