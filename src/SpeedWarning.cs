using UnityEngine;

/// <summary>
/// Each frame, shows the container with the swim speed rounded to one decimal while that speed
/// exceeds InputController.MaxDiverSpeed, and sets the container's alpha to 0 otherwise.
/// </summary>
public class SpeedWarning : MonoBehaviour {
	public CameraController cameraController;
	public GameObject container;
	public UILabel label;
	private int minSpeedLevel;
	private int maxSpeedLevel;
	// Use this for initialization
	void Start () {
		if (label == null) {
			label = this.GetComponent<UILabel>();
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(cameraController.currentSwimSpeed > InputController.MaxDiverSpeed){
			container.GetComponent<UIWidget>().alpha = 1;
			label.text = "speed "+System.Math.Round(cameraController.currentSwimSpeed, 1)+"m/s";
		}else{
			container.GetComponent<UIWidget>().alpha = 0;
		}
	}
}
