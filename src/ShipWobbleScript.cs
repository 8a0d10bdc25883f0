/*
 * Rocks a ship around a stored base rotation with two sine waves while the tour state is select or
 * none; in any other tour state it records the current rotation as the new base, so changes made
 * then become the rest pose.
 */
using UnityEngine;

public class ShipWobbleScript : MonoBehaviour {

	public float SpeedWobbleX = 2.0f;
	public float SpeedWobbleZ = 1.5f;
	public float SpeedUpDown = 3.0f;
	
	private float wobbleX = 0;
	private float wobbleZ = 0;

	private float updown = 0;
	
	private Vector3 shipEuler;
	private Vector3 shipPos;

	void Start () {
		Reset();
		// Small per-instance speed jitter keeps several ships from rocking in step.
		SpeedWobbleX += Random.Range(-0.2f, 0.2f);
		SpeedWobbleZ += Random.Range(-0.2f, 0.2f);
		SpeedUpDown += Random.Range(-0.2f, 0.2f);

	}
	
	void Update () {
		if ( Overview.GetTourState () == Overview.Touredit_type.Touredit_SELECT || Overview.GetTourState () == Overview.Touredit_type.Touredit_NONE ) {
			wobbleX += WbDivingController.mDT * SpeedWobbleX;
			wobbleZ += WbDivingController.mDT * SpeedWobbleZ;
			
			updown += WbDivingController.mDT * SpeedUpDown;
			
			float x = Mathf.Sin(wobbleX) * 1.0f;
			float z = Mathf.Sin(wobbleZ) * 1.0f;
			
			Vector3 newrot = shipEuler + new Vector3 ( x, z, 0 );
			transform.localEulerAngles = newrot;
		}
		else {
			shipEuler = transform.localEulerAngles;
		}
	}
	
	public void Reset () {
		shipEuler = transform.localEulerAngles;
	}
}
