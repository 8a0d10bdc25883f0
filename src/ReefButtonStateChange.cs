/*
 * Keeps one integer, _currentState, that chooses which child named with the "ico_state_" prefix is
 * shown. The duration handlers reuse the same integer as a value and split it into three digit
 * labels. Start collects the icons and must run before any click handler or setCurrentState, since
 * updateStateDisplay walks _stateIcons.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReefButtonStateChange : MonoBehaviour {

	private int _currentState = 0;

	private List<GameObject> _stateIcons;

	public UILabel lbl_duration1;
	
	public UILabel lbl_duration10;
	
	public UILabel lbl_duration100;

	// Use this for initialization
	void Start () {

		_stateIcons = new List<GameObject>();

		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) {

			// Icon order, and so the index each state selects, follows the hierarchy order
			// returned by GetComponentsInChildren.
			if(t != null && t.name.StartsWith("ico_state_"))
				_stateIcons.Add(t.gameObject);

		}

		updateStateDisplay();


	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public int getCurrentState(){

		return _currentState;
	}

	public void setCurrentState(int currentState){

		_currentState = currentState;
		updateStateDisplay();
	}

	public void onClickIncreaseButton() {

		// Capped at the last icon index; the duration buttons below are capped at three digits.
		if (_currentState < _stateIcons.Count-1)
			_currentState++;
			
		updateStateDisplay();
	}

	public int SplitDigits1(int number)

	{           
		
		// Fills digits from least significant upward, so 245 gives 5, 4, 2, and slots never
		// reached stay 0 (45 gives 5, 4, 0). Callers keep the value below 1000, so three slots
		// suffice.
		int[] digits = new int [3];
		
		int i = 0;
		
		do {
			digits [i++] = number % 10;
			
			int temp = number / 10;
			
			number = temp;
			
		} while (number > 0);
		
		// Ones digit; for 245 this is 5.
		return digits[0];
		
	} 
	
	public int SplitDigits10(int number)
		
	{           
		
		int[] digits = new int [3];
		
		int i = 0;
		
		do {
			digits [i++] = number % 10;
			
			int temp = number / 10;
			
			number = temp;
			
		} while (number > 0);
		
		// Tens digit; for 245 this is 4, for 5 it is 0.
		return digits[1];
		
	} 
	
	public int SplitDigits100(int number)
		
	{           
		
		int[] digits = new int [3];
		
		int i = 0;
		
		do {
			digits [i++] = number % 10;
			
			int temp = number / 10;
			
			number = temp;
			
		} while (number > 0);
		
		// Hundreds digit; for 245 this is 2.
		return digits[2];
		
	} 

	public void OnClickIncreaseDurationButton()
	{
		
		// Duration moves in steps of 5 up to 995, and the same value selects the visible icon, so
		// usually none matches.
		if (_currentState + 5 < 1000)
			_currentState = _currentState + 5;
		
		
		int digit1 = SplitDigits1(_currentState);
		lbl_duration1.text = digit1 + "";
		
		int digit10 = SplitDigits10(_currentState);
		lbl_duration10.text = digit10 + "";
		
		int digit100 = SplitDigits100(_currentState);
		lbl_duration100.text = digit100 + "";
		
		updateStateDisplay();
		
	}
	
	public void OnClickDecreaseDurationButton()
	{
		
		// Steps down by 5 while positive, so 5 goes to 0 and the labels then read 0, 0, 0.
		if(_currentState>0)
		{
			_currentState = _currentState - 5;
			
			
			int digit1 = SplitDigits1(_currentState);
			lbl_duration1.text = digit1 + "";
			
			int digit10 = SplitDigits10(_currentState);
			lbl_duration10.text = digit10 + "";
			
			int digit100 = SplitDigits100(_currentState);
			lbl_duration100.text = digit100 + "";
			
		}
		
		updateStateDisplay();
		
	}
	
	public void onClickDecreaseButton() {

		// The single-step counter floors at 0.
		if (_currentState > 0)
			_currentState--;
			
		updateStateDisplay();
	}

	private void updateStateDisplay() {

		int count = 0;
		
		// Exactly one icon is active when _currentState is a valid index; any other value hides
		// them all.
		foreach (GameObject go in _stateIcons) {
			
			if (count == _currentState)
				NGUITools.SetActive(go, true);
			else
				NGUITools.SetActive(go, false);
			
			count++;
			
		}
	}




}
