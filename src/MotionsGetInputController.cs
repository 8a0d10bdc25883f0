/*
 * At start, looks up an InputController on a scene object chosen by the loaded level index; for
 * levels other than 1, 2 and 3 the field stays null and nothing else happens.
 */
using UnityEngine;

public class MotionsGetInputController : MonoBehaviour {
	private InputController m_ipController;
	void Start () {
		switch (Application.loadedLevel) {
		case 1: 
			m_ipController = GameObject.Find("Region Map Controller").GetComponent<InputController>();
			break;
		case 2: 
			m_ipController = GameObject.Find("Guidance Tool").GetComponent<InputController>();
			break;
		case 3:
			m_ipController = GameObject.Find("Diving Tool").GetComponent<InputController>();
			break;
		default:
			break;
		}

	}
	
	void Update(){   
	}
}
