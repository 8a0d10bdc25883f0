/*
 * Each toggle switches between Exploration and Realtime speed modes, and the diving timer runs
 * only in Realtime. The component starts in Exploration with the timer stopped.
 */
using UnityEngine;

public class SpeedModeToggle : MonoBehaviour {
	public InputController inputController;
	private SpeedMode speedMode = SpeedMode.Exploration;
	public DivingTimer divingTimer;
	
	// Use this for initialization
	void Start () {
		divingTimer.StopTimer();
	}
	
	public void ToggleSpeedMode() {
		speedMode = speedMode == SpeedMode.Exploration ? SpeedMode.Realtime : SpeedMode.Exploration;
		switch (speedMode) {
		case SpeedMode.Exploration:
			divingTimer.StopTimer();
			break;
		case SpeedMode.Realtime:
			divingTimer.StartTimer();
			break;
		}
	}
}
