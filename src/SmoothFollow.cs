/*
 * Stores a follow target, offset and smoothing settings; Distance reads and writes the private
 * offset.
 */
using UnityEngine;



public class SmoothFollow : MonoBehaviour
{
	public	Transform			target;
	private	Vector3				_distance;
	private	Vector3				_limitMin;
	private	Vector3				_limitMax;

	public	bool				useSmoothing;
	public	float				dampening;

	public Vector3 Distance
	{
		get
		{
			return _distance;
		}
		set
		{
			_distance = value;
		}
	}

}
