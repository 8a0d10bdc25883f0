/*
 * Keeps an AudioSource silent while music is off. On Start it applies AppSettings.music, starts
 * the source if it plays on awake and is idle, then follows MuteMusic changes until it is
 * destroyed.
 */
using UnityEngine;

public class MuteWatcher : MonoBehaviour
{	
	private float	oldVolume;
	private	bool	muted;
	
	#region UNITY_INTERFACE
	
	private void	Start()
	{
		if (audio != null)
			oldVolume = audio.volume;
		
		muted = false;

		Mute(AppSettings.GetInstance().music);

		if (audio != null && audio.playOnAwake && !audio.isPlaying)
			audio.Play();		
		
		AudioController.AddOnMuteMusicChangeListener(this.Mute);
	}
	
	private void	OnDestroy()
	{
		AudioController.RemoveOnMuteMusicChangeListener(this.Mute);
	}
	
	#endregion
	
	/// <summary>
	/// Saves the volume once on mute and restores it on unmute, e.g. 0.6 becomes 0 and a second
	/// false keeps the saved 0.6, which true restores.
	/// </summary>
	public void	Mute(bool on)
	{
		if (audio != null)
		{
			if (on)
			{
				if (muted)
				{
					audio.volume = oldVolume;
					muted = false;
				}
			}
			else if (!muted)
			{
				oldVolume = audio.volume;
				audio.volume = 0f;
				muted = true;
			}
		}
	}
}
