/*
 * A button that mirrors its own hover state onto child objects named icon, background or label,
 * each expected to carry a ReefButtonIconSlave. Start resets every such slave to Normal, and
 * OnEnable reruns Start so a reactivated button begins unhovered. OnHover then tweens the slaves
 * between Hover and Normal using this button's duration.
 */
using UnityEngine;

public class ReefButtonIcon : UIButton {

    /// <summary>
    /// Button states.
    /// </summary>

    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled,
    }

	// Use this for initialization
	void Start () {

		// GetComponentsInChildren also returns this object's own transform, so a root object with
		// one of the three names would be matched as well.
		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) {

			if(t != null){

				if(t.name.Equals("icon") || t.name.Equals("background") || t.name.Equals("label")){

					ReefButtonIconSlave rbis = t.GetComponent<ReefButtonIconSlave>();

					rbis.enable();

				}
				
			}
			
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Start();
	}


	// Update is called once per frame
	void Update () {
	
	}


	protected override void OnHover(bool isOver)
	{

		foreach (Transform t in transform.GetComponentsInChildren<Transform>()) {

			if(t != null){

				if(t.name.Equals("icon") || t.name.Equals("background") || t.name.Equals("label")){

					ReefButtonIconSlave rbis = t.GetComponent<ReefButtonIconSlave>();
					
					// A disabled button leaves slave colors as they are when hovered.
					if (isEnabled)
					{
						rbis.ChangeState(isOver ? ReefButtonIconSlave.State.Hover : ReefButtonIconSlave.State.Normal, false, duration);

					}
					
				}
				
			}

		}


	}
	
}
