/*
 * Maps the input controller's speed level onto a slider value from 0 to 1. It subscribes to speed
 * changes at Start and shows the current level at once.
 */
using UnityEngine;

public class SpeedIndicator_PC : MonoBehaviour
{
	public InputController inputController;
	public UISlider slider;

	private int minSpeedLevel;
	private int maxSpeedLevel;
	private int nrOfSteps;

	// Use this for initialization
	void Start ()
	{
		minSpeedLevel = -inputController.MaxSpeedStepsBackward_PC;
		maxSpeedLevel = inputController.MaxSpeedStepsForward_PC;
		nrOfSteps = maxSpeedLevel - minSpeedLevel;
		inputController.OnSpeedLevelChanged_PC += OnSpeedChanged;
		if (slider == null) {
			slider = this.GetComponent<UISlider>();
		}
		OnSpeedChanged(inputController.SpeedLevel);
	}
	
	private void OnSpeedChanged(int speedLevel) {
		if (speedLevel > 0) {
			speedLevel = speedLevel / inputController.SpeedForwardStepSize;
		} else if (speedLevel < 0) {
			speedLevel = speedLevel / inputController.SpeedBackwardStepSize;
		}
		// Levels are first divided by the step size for their direction. For example, with 2
		// backward and 4 forward steps, the range -2..4 spans 6, so 2 forward steps give (2+2)/6 ≈
		// 0.67.
		slider.value = ((float)speedLevel-minSpeedLevel)/nrOfSteps;
	}
}
