/*
 * Holds clips assigned in the inspector, which AudioController finds by the object name
 * "AudioFiles" and registers under one or more names each. Start keeps the object across scene
 * loads.
 */
using UnityEngine;

public class AudioFiles : MonoBehaviour 
{
	//System element information
	public AudioClip background;
	public AudioClip background2;
	public AudioClip click;
	public AudioClip enter;
	public AudioClip menu_out2;
	public AudioClip menu_out3;
	public AudioClip selection_out;
	public AudioClip stop;
	
	//Animals
	public AudioClip delphin;
	public AudioClip huebsch;
	public AudioClip komisch;
	public AudioClip majestetisch;
	public AudioClip paddeln;
	public AudioClip shimmer_of_light;
	public AudioClip small_swarm;
	public AudioClip steilwandschwaerme;
	
	
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
}
