/*
 * A UIButton subclass driven by ReefButtonIcon rather than by its own input. enable resets it to
 * Normal, and ChangeState tweens tweenTarget toward the color for a State value, remembering that
 * value in myState.
 */
using UnityEngine;

public class ReefButtonIconSlave : UIButton {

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

	public State myState;




	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void enable(){

		SetState(UIButtonColor.State.Normal, true);
		enabled = true;

	}

	public void ChangeState(State state, bool instant, float tweenDuration)
	{

		// A repeat of the current state is ignored, so steady hover events don't restart the
		// tween.
		if (myState != state) {

			myState = state;

			TweenColor tc;

			switch (myState)
			{
			case State.Hover:
				
				tc = TweenColor.Begin(tweenTarget, tweenDuration, hover);
				break;

			case State.Pressed:
				
				tc = TweenColor.Begin(tweenTarget, tweenDuration, pressed);
				break;

			case State.Disabled:
				tc = TweenColor.Begin(tweenTarget, tweenDuration, disabledColor);
				break;

			// Normal, and any value not listed above, tweens back to mDefaultColor.
			default:
				tc = TweenColor.Begin(tweenTarget, tweenDuration, mDefaultColor);
				break;
			}
			
			// Instant mode jumps straight to the target color and stops the tween.
			if (instant && tc != null)
			{
				tc.value = tc.to;
				tc.enabled = false;
			}

		}

	}

}
