/*
 * Keeps an NGUI widget matched to an EasyJoystick's area, turns it with the right joystick when
 * enabled, and shows the camera's swim speed. Update looks the joystick up by name every tenth
 * frame until found, and OnScreenResize re-measures it.
 */
using UnityEngine;

public class JoystickExtensionPlacer : MonoBehaviour {
	
	private GameObject joyStick;
	public EasyJoystick ezJoy;
	private int frame;
	public UILabel speedLabel;
	public bool rotateWithJoystick;
	public string nameOfJoystick;
	
	public CameraController camController;
	
	
	void Start()
	{
		// The object deactivates itself at once, so Update runs only after something reactivates
		// it.
		gameObject.SetActive(false);
	}
	
	public void OnDestroy()
	{
		UICamera.onScreenResize -= OnScreenResize;
		EasyJoystick.On_JoystickMove -= OnJoystickMove;
	}
	
	public void OnJoystickMove(MovingJoystick move)
	{
		if (rotateWithJoystick && move.joystickName == "RightJoystick") {
			// Both axes are negated before the angle is read.
			move.joystickAxis.x = -move.joystickAxis.x;
			move.joystickAxis.y = -move.joystickAxis.y;
			transform.localRotation = Quaternion.Euler(0, 0, move.Axis2Angle(true));
		}
	}
	
	public void OnScreenResize()
	{
		if (Debug.isDebugBuild) {
			Debug.Log ("onscreenresize");
		}
		if (ezJoy == null) {
			InitJoystick(); 
		}
		if (ezJoy != null) {
			Rect rect = GetNGUIRect(ezJoy.areaRect);
			GetComponent<UIWidget>().SetRect(rect.x,rect.y,rect.width,rect.height);
		}
	}
	
	public void InitJoystick()
	{
		joyStick =  GameObject.Find(nameOfJoystick);
		if (joyStick != null) {
			ezJoy = joyStick.GetComponent<EasyJoystick>();
			if (ezJoy != null) {
				Rect rect = GetNGUIRect(ezJoy.areaRect);
				GetComponent<UIWidget>().SetRect(rect.x,rect.y,rect.width,rect.height);
			}
		}
	}
	
	public void ResetJoystickPosition()
	{
		ezJoy.ResetPosition();
	}
	
	void Update()
	{
		frame ++;
		if (joyStick == null && (frame % 10 == 0)) {
			InitJoystick();
		}
		
		if (speedLabel != null && camController != null)
		{
			// Multiplier rounded to whole numbers, e.g. 2.6 times MaxDiverSpeed shows 3x; speed
			// shows two decimals, 1.234 as 1.23.
			int speedN = Mathf.RoundToInt(camController.currentSwimSpeed / InputController.MaxDiverSpeed);
			speedLabel.text = "" + (Mathf.Round(camController.currentSwimSpeed*100f)/100f) + " m/s   "+speedN+"x";
		}
	}	
	//Use to calculated Rect like NGUI's.
	public Rect GetNGUIRect(Rect rect) {
		// Centre-origin, y-up coordinates: on a 1000 by 600 screen, rect (10,20,100,50) gives x
		// -490 and y 230.
		float x = -VirtualScreen.width*0.5f + rect.x;
		float y = VirtualScreen.height*0.5f - (rect.y + rect.height);
		return new Rect(x,y,rect.width,rect.height);
	}
}
