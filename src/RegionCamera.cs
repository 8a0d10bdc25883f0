/*
 * Works out screen scale factors from the camera's field of view and aspect ratio. Initialization
 * happens lazily on first use and also starts the background music.
 */
using UnityEngine; 


#pragma warning disable 0219
public class RegionCamera : MonoBehaviour 
{ 
	protected bool _initialized;
	protected float _viewAspectX; 
	protected float _viewAspectY; 
	
	public float CalculateScreenScaleX(float distance)
	{
		if (!_initialized)
			_Initialize();
		// Equals 1/(tan(fov/2)·aspect·distance); for example, a 90° view gives tan 45° = 1, so at
		// distance 2 the Y scale is 0.5.
		return 1 / (_viewAspectX * distance);
	}

	public float CalculateScreenScaleY(float distance)
	{
		if (!_initialized)
			_Initialize();
		return 1 / (_viewAspectY * distance); 
	}

	protected virtual void _Initialize()
	{
		_viewAspectY = Mathf.Tan(camera.fieldOfView * Mathf.PI / 360f);
		_viewAspectX = _viewAspectY * camera.aspect; 
		_initialized = true;
		if(Debug.isDebugBuild)
		{
			Debug.Log("Start looping background music! (RegionCamera.cs::_Initialize()");
		}
		// Because of the _initialized guard, music starts only on the first initialization of each
		// instance.
		AudioController.GetInstance().PlayMusic("background2");
	}
	
	void Start()
	{
		if (!_initialized)
			_Initialize();
	}
} 
