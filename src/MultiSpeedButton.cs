/*
 * Doubles the static CameraController.speedMulti on each button click or "SpeedToggle" press,
 * wrapping back to 1, and shows the multiplier and the camera's current swim speed in two labels.
 */
using UnityEngine;

public class MultiSpeedButton : MonoBehaviour {

    public UILabel multiLabel;
    public UILabel speedLabel;

    public CameraController camController;
    public int maxMulti;

	// Use this for initialization
	void Start () {
        SetMultiLabel();
	}
	
	// Update is called once per frame
	void Update () {
        if (Input.GetButtonDown("SpeedToggle"))
            OnMultiClicked();

        // Example of the rounding: 1.2345 becomes 123.45, then 123, then 1.23.
        if (speedLabel != null && camController != null)
        {
            // round to two decimal place
            speedLabel.text = "" + Mathf.Round(camController.currentSwimSpeed * 100) / 100f + " m/s   ";
        }

	}

    void SetMultiLabel()
    {
        multiLabel.text = "" + CameraController.speedMulti + "X";
    }

    public void OnMultiClicked()
    {
        // With maxMulti 8 the cycle is 1, 2, 4, 8, 1. With maxMulti 6 it goes 4, 8, 1, because 4
        // is still below 6.
        if (CameraController.speedMulti >= maxMulti)
        {
            CameraController.speedMulti = 1;
        }
        else
        {
            CameraController.speedMulti = CameraController.speedMulti*2;
        }

        SetMultiLabel();
    }
}
