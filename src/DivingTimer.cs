/*
 * Shows the time elapsed since StartTimer on a label, refreshed each frame while running.
 * StopTimer clears the label and halts updates, and Start calls it so the label begins empty.
 */
using UnityEngine;
using System;

public class DivingTimer : MonoBehaviour {
	public UILabel timeLabel;
	private DateTime startTime;
	private DateTime stopTime;
	private bool timerRunning;
	private TimeSpan currentDuration;

	// Use this for initialization
	void Start () {
		if (timeLabel == null) {
			timeLabel = this.GetComponent<UILabel>();
		}
		
		StopTimer();
	}

	public void StartTimer() {
		startTime = DateTime.Now;
		timerRunning = true;
	}
	
	public void StopTimer() {
		stopTime = DateTime.Now;
		timeLabel.text = string.Empty;
		timerRunning = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (timerRunning) {
			currentDuration = DateTime.Now - startTime;
			// Hours wraps at 24 because TimeSpan.Hours excludes whole days; for example, 1 h 5 min
			// 9 s shows as 01:05:09.
			timeLabel.text = String.Format("{0:D2}:{1:D2}:{2:D2}", currentDuration.Hours, currentDuration.Minutes, currentDuration.Seconds);
		}
	}
}
