using UnityEngine;

/// <summary>
/// Click handler that only logs; EditDescriptionText is not read here.
/// </summary>
public class TourNewOrEdit : MonoBehaviour
{
		public GameObject EditDescriptionText;

		// Use this for initialization
		void Start ()
		{
		}
	
		// Update is called once per frame
		void Update ()
		{
		}
		
		public void OnClick ()
		{
				Debug.Log ("TourNewOrEdit CLICK");
		}

}
