/*
 * Smooths frame time with a moving average and reports its reciprocal as frames per second.
 */
using UnityEngine;

public class FPS : MonoBehaviour {
	float deltaTime=0;
	
	public static FPS instance{get{return SingletonBehaviour<FPS>.instance;}}
	
	// Update is called once per frame
	void Update () {
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	
	public static float Framerate
	{
		get{return 1.0f / instance.deltaTime;}	
	}
}
