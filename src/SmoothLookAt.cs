/*
 * Turns this object to face a target each frame, using an object named CameraFocus when no target
 * is set.
 */
using UnityEngine;

public class SmoothLookAt : MonoBehaviour {

	public	Transform			target;
	public	bool				useSmoothing;
	public	float				dampening;

	void Awake()
	{
		if ( target == null )
		{
			// inspector が ローカル設定を利用するように
			GameObject go	= GameObject.Find( "CameraFocus" ) as GameObject;
			if ( go != null )
			{
				target = go.transform;
			}
		}
	}

	void Start () 
	{
	}
	
	void Update ()
	{
	}

	// 常に目視ターゲットを捉えさせる
	void LateUpdate ()
	{
		if ( !target )
			return;
		
		if ( useSmoothing )
		{
			// Each frame covers deltaTime × dampening of the remaining turn; at 60 fps with
			// dampening 6, that is 10%.
			Quaternion	rotGoal	= Quaternion.LookRotation( target.position - transform.position );
			transform.rotation	= Quaternion.Slerp( transform.rotation,	rotGoal, Time.deltaTime * dampening );
		}
		else
		{
			transform.LookAt( target );
		}
	}
}
