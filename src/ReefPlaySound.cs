/*
 * Plays a named sound effect through AudioController when the event chosen by trigger reaches this
 * object. It mirrors the sound-mute setting onto its volume field. The hover and press handlers
 * store the last state in mIsOver, so a repeated state does not replay the sound. Start applies
 * AppSettings.sound and subscribes to mute changes, and OnDestroy unsubscribes.
 */
using UnityEngine;
using System;

/// <summary>
/// Attaching this script to an object allows you to play a sound when something happens to it.
/// The sound is looked up by name through the AudioController.
/// </summary>

public class ReefPlaySound : MonoBehaviour
{	
	#region PUBLIC_ATTRIBUTES
	
	public Trigger	trigger;
	[Range(0f, 1f)]
	public float	volume = 1.0f;
	public String	soundName;
	
	#endregion
	
	#region PRIVATE_ATTRIBUTES
	
	private float	oldVolume;
	private	bool	muted;
	private bool 	mIsOver = false;
	
	#endregion

	#region PUBLIC_INTEFACE

	public enum  Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom,
		OnEnable,
		OnDisable,
	}
	
	#endregion

	/// <summary>
	/// Determine whether sound can actually play
	/// </summary>
	bool canPlay
	{
		// False when this component is disabled, or when a UIButton on the same object is not
		// enabled.
		get
		{
			if (!enabled) return false;
			UIButton btn = GetComponent<UIButton>();
			return (btn == null || btn.isEnabled);
		}
	}

	#region UNITY_INTERFACE
	
	void Start ()
	{
		oldVolume = volume;
		muted = false;
		
		MuteSound(AppSettings.GetInstance().sound);
		
		AudioController.AddOnMuteSoundChangeListener(this.MuteSound);
	}
	
	private void	OnDestroy ()
	{
		AudioController.RemoveOnMuteSoundChangeListener(this.MuteSound);
	}
	
	#endregion
				
	/// <summary>
	/// True restores the volume saved at mute time, and false saves and zeroes it only once, e.g.
	/// 0.8 becomes 0 and later returns to 0.8.
	/// </summary>
	public void	MuteSound(bool on)
	{
		if (on)
		{
			if (muted)
			{
				volume = oldVolume;
				muted = false;
			}
		}
		else if (!muted)
		{
			oldVolume = volume;
			volume = 0f;
			muted = true;
		}
	}
	
	void OnEnable () { if (trigger == Trigger.OnEnable) AudioController.GetInstance().PlaySoundEffect(soundName);}

	void OnDisable () { if (trigger == Trigger.OnDisable) AudioController.GetInstance().PlaySoundEffect(soundName); }

	void OnHover (bool isOver)
	{
		if (trigger == Trigger.OnMouseOver)
		{
			// A repeated hover state returns early, so only a change from out to over plays.
			if (mIsOver == isOver)
				return;
			mIsOver = isOver;
		}
			
		if (canPlay && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) AudioController.GetInstance().PlaySoundEffect(soundName);
	}

	void OnPress (bool isPressed)
	{
		if (trigger == Trigger.OnPress)
		{
			if (mIsOver == isPressed) 
				return;
			mIsOver = isPressed;
		}
			
		if (canPlay && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)))	AudioController.GetInstance().PlaySoundEffect(soundName);
	}

	void OnClick () { if (canPlay && trigger == Trigger.OnClick)AudioController.GetInstance().PlaySoundEffect(soundName); }
	/// <summary>
	/// A deselection is always forwarded to OnHover. A selection is forwarded only under the
	/// controller scheme, where it acts as hovering.
	/// </summary>
	void OnSelect (bool isSelected) { if (canPlay && (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)) OnHover(isSelected); }

	
	/// <summary>
	/// Play the sound.
	/// </summary>

	public void Play () { AudioController.GetInstance().PlaySoundEffect(soundName); }
}
