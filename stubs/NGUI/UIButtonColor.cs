// Stand-in for NGUI's UIButtonColor: colours its tween target for the Normal, Hover, Pressed and Disabled states.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Hover, Pressed, Disabled }

    public GameObject tweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = Color.grey;
    public float duration = 0.2f;

    protected Color mStartingColor;
    protected Color mDefaultColor;
    protected bool mInitDone;
    protected State mState = State.Normal;

    public virtual bool isEnabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    void Awake() { if (!mInitDone) OnInit(); }

    /// <summary>Takes the tween target (this object by default) and its widget's colour as the default colour.</summary>
    protected virtual void OnInit()
    {
        mInitDone = true;
        if (tweenTarget == null) tweenTarget = gameObject;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        // Only a UIWidget colour is read, else white; NGUI also tries a renderer's material colour
        // and a light's colour.
        mDefaultColor = w != null ? w.color : Color.white;
        mStartingColor = mDefaultColor;
    }

    protected virtual void OnEnable()
    {
        if (mInitDone) OnHover(UICamera.hoveredObject == gameObject);
    }

    protected virtual void OnHover(bool isOver)
    {
        if (!isEnabled) return;
        if (!mInitDone) OnInit();
        if (tweenTarget != null) SetState(isOver ? State.Hover : State.Normal, false);
    }

    protected virtual void OnPress(bool isPressed)
    {
        if (!isEnabled) return;
        if (!mInitDone) OnInit();
        if (tweenTarget != null) SetState(isPressed ? State.Pressed : (UICamera.hoveredObject == gameObject ? State.Hover : State.Normal), false);
    }

    public virtual void SetState(State state, bool instant)
    {
        if (!mInitDone) OnInit();
        if (mState == state) return;
        mState = state;
        UpdateColor(instant);
    }

    /// <summary>Sets the tween target to the colour of the current state.</summary>
    public void UpdateColor(bool instant)
    {
        if (!mInitDone) OnInit();
        Color c = mState == State.Hover ? hover : mState == State.Pressed ? pressed
                : mState == State.Disabled ? disabledColor : mDefaultColor;
        // The colour is set at once, so instant and duration change nothing visible here, unlike
        // NGUI's fade.
        TweenColor tc = TweenColor.Begin(tweenTarget, duration, c);
        if (instant && tc != null) { tc.value = tc.to; tc.enabled = false; }
    }
}
