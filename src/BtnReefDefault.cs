using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/Interaction/Button")]
public class BtnReefDefault : MonoBehaviour
{
	//the states for the button
	public enum State
	{
		Normal = 0,
		Hover = 1
	}
	//current state
	private State state;
	//objects that need to be activated in the normal state
	public List<GameObject> containerNormal = new List<GameObject>();
	//objects that need to be activated in the hover state
	public List<GameObject> containerHover = new List<GameObject>();
	
	// Use this for initialization
	void Start ()
	{
		//set the default state to normal
		CurrentState = State.Normal;
	}
	
	//when the button is clicked
	public void OnClick()
	{
		
	}
	
	//when the mouse is hovering the button
	public void OnHover(bool isOver)
	{
		//set the state
		if (isOver) {
			CurrentState = State.Hover;
		} else {
			CurrentState = State.Normal;
		}
	}
	
	//the current state
	public State CurrentState
	{
		get
		{
			return state;
		}
		// Setting the state is what shows or hides the object lists, so assigning the same value
		// again still reapplies the visibility.
		set
		{
			state = value;
			
			//activate the objects that belongs to the normal state or deactivate them if the state is not normal anymore
			foreach (GameObject cont in containerNormal)
			{
				cont.SetActive(state == State.Normal);
			}
			
			//activate the objects that belongs to the hover state or deactivate them if the state is not hover anymore
			foreach (GameObject cont in containerHover)
			{
				cont.SetActive(state == State.Hover);
			}
		}
	}
	
	//on disable, set to normal
	public void OnDisable()
	{
		CurrentState = State.Normal;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
