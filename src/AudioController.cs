/*
 * Maps string names to audio clips and plays them either as one-shot sound effects or as
 * configured music sources. It also passes mute toggles to subscribers through two static
 * delegates. The first GetInstance call builds the single instance and fills the name table from
 * the AudioFiles component, so the table reflects only what existed at that moment. Play requests
 * go from a name through GetClipByName to a private clip method. Sound effects check
 * AppSettings.sound each time they play, while music sources get a MuteWatcher that applies
 * AppSettings.music and follows later MuteMusic calls.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AudioController
{
	private static AudioController instance;	
	private AudioFiles audioFiles;
	
	/// <summary>
	/// Filled once by LoadAudioFiles. It stays empty when no AudioFiles component was found, and
	/// every lookup then returns null.
	/// </summary>
	private Dictionary<string, AudioClip> audioClips ; 
	
	private List<AudioSource>	soundEffectSources;
	private List<AudioSource>	musicSources;
	
	/// <summary>
	/// Cached by PlayMusicClip on first use; music objects created without a target are parented
	/// under this listener's GameObject.
	/// </summary>
	private AudioListener mListener;
	
	public 	delegate	void	OnMuteSoundChangeListener(bool on);
	/// <summary>
	/// Static, so each subscriber must remove itself, as MuteWatcher and ReefPlaySound do in
	/// OnDestroy; otherwise the delegate keeps calling the removed object.
	/// </summary>
	public 	 static OnMuteSoundChangeListener _onMuteSoundChange;
	
	public delegate void OnMuteMusicChangeListener(bool on);
	public static OnMuteMusicChangeListener _onMuteMusicChange;

    private AudioController()
	{
		audioClips = new Dictionary<string, AudioClip>();
	}
	
	public static void AddOnMuteMusicChangeListener(OnMuteMusicChangeListener m)
	{
		_onMuteMusicChange += m;
	}
	
	public static void RemoveOnMuteMusicChangeListener(OnMuteMusicChangeListener m)
	{
		_onMuteMusicChange -= m;
	}
	
	public static void AddOnMuteSoundChangeListener(OnMuteSoundChangeListener m)
	{
		_onMuteSoundChange += m;
	}
	
	public static void RemoveOnMuteSoundChangeListener(OnMuteSoundChangeListener m)
	{
		_onMuteSoundChange -= m;
	}
	
	 /// <summary>
	 /// Returns the first AudioListener that NGUITools.GetActive reports active. With none, it adds
	 /// a listener to Camera.main, or else to any camera found, and returns null only when there is
	 /// no camera.
	 /// </summary>
	 private AudioListener GetListener()
	{
		AudioListener[]	activeAudioListener = (UnityEngine.Object.FindObjectsOfType(typeof(AudioListener)) as AudioListener[]);
		if (activeAudioListener != null)
		{
			for (int i = 0; i < activeAudioListener.Length; ++i)
			{
				if (NGUITools.GetActive(activeAudioListener[i]))
				{
					return	activeAudioListener[i];
				}
			}
		}
		
		Camera cam = Camera.main;
		if (cam == null)
			cam = (Camera)UnityEngine.Object.FindObjectOfType(typeof(Camera));
		if (cam != null)
			return	cam.gameObject.AddComponent<AudioListener>();
		return null;
	}
	
	/// <summary>
	/// Creates the shared instance lazily. The clip table is loaded only on this first call, so an
	/// AudioFiles object that appears later is never read.
	/// </summary>
	public static AudioController GetInstance()
	{
		if(instance != null )
		{
			return instance; 
		}
		
		instance = new AudioController();
		
		LoadAudioFiles(instance);
		
		return instance; 
	}
	
	private static void LoadAudioFiles(AudioController a)
	{
		GameObject g = null;
		 // Found by GameObject name, so the object carrying AudioFiles must be named exactly
		 // "AudioFiles".
		 g = GameObject.Find("AudioFiles");
		
		if( g != null)
			a.audioFiles = g.GetComponent<AudioFiles> (); 
		
		if( a.audioFiles != null)
		{
			// Keys are case-sensitive and several names share one clip, e.g. "barrakuda",
			// "barracuda", "kaiserfisch" and "majestetisch" all give the majestetisch clip.
			a.audioClips.Add("barrakuda",a.audioFiles.majestetisch);
			a.audioClips.Add("barracuda",a.audioFiles.majestetisch);
			a.audioClips.Add("dolphin",a.audioFiles.delphin);
			a.audioClips.Add("delphin",a.audioFiles.delphin);
			a.audioClips.Add("delfin",a.audioFiles.delphin);
			
			a.audioClips.Add("glasfisch",a.audioFiles.small_swarm);
			a.audioClips.Add("small_swarm",a.audioFiles.small_swarm);
			
			a.audioClips.Add("floetenfisch",a.audioFiles.steilwandschwaerme);
			a.audioClips.Add("steilwandschwaerme",a.audioFiles.steilwandschwaerme);
			a.audioClips.Add("kaiserfisch",a.audioFiles.majestetisch);
			a.audioClips.Add("majestetisch",a.audioFiles.majestetisch);
			
			a.audioClips.Add("background",a.audioFiles.background);
			a.audioClips.Add("background2",a.audioFiles.background2);
			a.audioClips.Add("click",a.audioFiles.click);
			a.audioClips.Add("menu_out2",a.audioFiles.menu_out2);
			a.audioClips.Add("menu_out3",a.audioFiles.menu_out3);
			a.audioClips.Add("stop",a.audioFiles.stop);
			a.audioClips.Add("selection_out",a.audioFiles.selection_out);
			a.audioClips.Add("shimmer_of_light",a.audioFiles.shimmer_of_light);
			a.audioClips.Add("paddeln",a.audioFiles.paddeln);
			a.audioClips.Add("huebsch",a.audioFiles.huebsch);
			a.audioClips.Add("komisch",a.audioFiles.komisch);
			
			
			a.audioClips.Add("enter",a.audioFiles.enter);
			

			
		}
	}
	
	/// <summary>
	/// Returns null for an unknown name, and the play methods pass that null on.
	/// </summary>
	public AudioClip GetClipByName( string name)
	{
		AudioClip clip = null;
		if( audioClips.TryGetValue(name, out clip ))
			return clip;
		 
		if(Debug.isDebugBuild)
			Debug.Log("clip not found"+name);
		 
		return null; 
	}
	
	/// <summary>
	/// The flag is forwarded unchanged; MuteWatcher treats true as music allowed and false as
	/// silence.
	/// </summary>
	public void MuteMusic( bool on)
	{
		if(_onMuteMusicChange != null)
		{
			if(Debug.isDebugBuild)
				Debug.Log("_onMuteMusicChange called");
			_onMuteMusicChange(on);
		}
		else
		{
			if(Debug.isDebugBuild)
				Debug.Log("nobody to inform mutemusicchange");
		}
	}
	
	public void MuteSound( bool on)
	{
		if(_onMuteSoundChange != null)
		{
			if(Debug.isDebugBuild)
				Debug.Log("_onMuteSoundChange called");
			_onMuteSoundChange(on);
		}
		else
		{
			if(Debug.isDebugBuild)
				Debug.Log("nobody to inform sound");
		}
		
	}
	
	/// <summary>
	/// These overloads default to volume 1.0 and no target object; without a target, the sound
	/// plays through NGUITools.PlaySound.
	/// </summary>
	public void PlaySoundEffect(string name)
	{
		PlaySoundEffectClip(GetClipByName(name), null, 1.0f);
	}
	
	public void PlaySoundEffect(string name, float volume)
	{
		PlaySoundEffectClip(GetClipByName(name), null, volume);
	}
	
	public void PlaySoundEffect(string name, GameObject g)
	{
		PlaySoundEffectClip(GetClipByName(name), g, 1.0f);
	}
	
	public void PlaySoundEffect(string name, GameObject g, float volume)
	{
		PlaySoundEffectClip(GetClipByName(name), g, volume);
	}
	
	/// <summary>
	/// These overloads default to looped true, volume 1.0 and no target, e.g.
	/// PlayMusic("background") sets up a looping full-volume background clip under the listener.
	/// </summary>
	public void PlayMusic(string name)
	{
		PlayMusicClip(GetClipByName(name), true, null, 1.0f);
	}
	
	public void PlayMusic(string name, float volume)
	{
		PlayMusicClip(GetClipByName(name), true, null, volume);
	}
	
	public void PlayMusic(string name, float volume, bool looped)
	{
		PlayMusicClip(GetClipByName(name), looped, null, volume);
	}
	
	public void PlayMusic(string name, bool looped,  GameObject go)
	{
		PlayMusicClip(GetClipByName(name), looped, go, 1.0f);
	}
	
	public void PlayMusic(string name, bool looped,  GameObject go, float volume)
	{
		PlayMusicClip(GetClipByName(name), looped, go, volume);
	}
	
	/// <summary>
	/// AppSettings.sound is read on every call, so a change to that setting applies to the next
	/// effect without any listener.
	/// </summary>
	private void PlaySoundEffectClip(AudioClip clip, GameObject g, float volume)
	{
		if (g == null)
		{			
			if (AppSettings.GetInstance().sound)
				NGUITools.PlaySound(clip, volume);
		}
		else
		{
			AudioSource a = g.audio;
			
			// An AudioSource is added when missing even if sound is off, so later calls on that
			// object reuse it.
			if (a == null)
				a = g.AddComponent<AudioSource>();
			
			if (AppSettings.GetInstance().sound)
				a.PlayOneShot(clip, volume);		
		}
	}
	
	/// <summary>
	/// Sets up a source without calling Play; the MuteWatcher added at the end applies the music
	/// setting in its Start and starts playback when playOnAwake is set and the source is idle.
	/// </summary>
	private void PlayMusicClip(AudioClip clip, bool looped,  GameObject g, float volume)
	{
		if(Debug.isDebugBuild)
			Debug.Log("Play musicclip"+clip + " g: "+g + " vol" + volume);
		
		if( clip!=null)
		{
			if ( g == null) 
			{
				if(mListener == null)
					mListener = GetListener();
				
				if (mListener != null && mListener.enabled && NGUITools.GetActive(mListener.gameObject)) 
				{
					// Creates a child of the listener at the listener's position, so the music
					// follows it; its name is "Audio" plus the clip name, e.g. "Audiobackground".
					g = new GameObject();
					g.transform.position = mListener.gameObject.transform.position;
					g.transform.parent = mListener.gameObject.transform;
					g.name = "Audio" + clip.name;
				}
			}
			
			AudioSource a = null; 
			a = g.GetComponent<AudioSource>();
			if(a == null)
			{
				a = g.AddComponent<AudioSource>();
			}
			
			// Stopping first lets a repeat call on the same object switch to the new clip instead
			// of playing over it.
			a.Stop();
			a.clip = clip;
			a.loop = looped;
			a.volume = volume;
			
			g.AddComponent<MuteWatcher>();
			
		}
	}
	
}
