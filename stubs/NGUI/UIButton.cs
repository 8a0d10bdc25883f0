// Stand-in for NGUI's UIButton: runs its onClick delegates on the OnClick message and swaps its sprite with the state.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string normalSprite;
    public string hoverSprite;

    /// <summary>Enabled, and its collider (if it has one) enabled; setting it switches the collider, or the button when there is none.</summary>
    public override bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value) return;
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
                SetState(value ? State.Normal : State.Disabled, false);
            }
            else enabled = value;
        }
    }

    protected override void OnEnable()
    {
        if (isEnabled) base.OnEnable();
        else SetState(State.Disabled, true);
    }

    protected virtual void OnClick()
    {
        if (current != null || !isEnabled) return;
        current = this;
        try { EventDelegate.Execute(onClick); } finally { current = null; }
    }

    public override void SetState(State state, bool instant)
    {
        base.SetState(state, instant);
        UISprite sprite = tweenTarget != null ? tweenTarget.GetComponent<UISprite>() : null;
        string name = state == State.Hover && !string.IsNullOrEmpty(hoverSprite) ? hoverSprite : normalSprite;
        if (sprite != null && !string.IsNullOrEmpty(name)) sprite.spriteName = name;
    }
}
