// Stand-in for NGUI's UIToggle: an on/off state that flips on click, runs onChange and switches off the others of its group.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The toggle whose delegates are running.</summary>
    public static UIToggle current;

    static readonly List<UIToggle> sList = new List<UIToggle>();

    /// <summary>Toggles sharing a non-zero group are radio buttons: one of them is on.</summary>
    public int group = 0;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    bool mStartsActive;
    bool mIsActive;
    bool mStarted;

    /// <summary>Before Start a set value only becomes the starting state; after it, a radio button is not switched off directly.</summary>
    public bool value
    {
        get { return mStarted ? mIsActive : mStartsActive; }
        set
        {
            if (!mStarted) mStartsActive = value;
            else if (group == 0 || value) Set(value);
        }
    }

    /// <summary>The active toggle of the group, if any.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in sList)
            if (t != null && t.group == group && t.mIsActive) return t;
        return null;
    }

    void OnEnable() { sList.Add(this); }
    void OnDisable() { sList.Remove(this); }

    void Start()
    {
        if (mStarted) return;
        mIsActive = !mStartsActive;
        mStarted = true;
        Set(mStartsActive);
    }

    void OnClick()
    {
        if (enabled) value = !value;
    }

    void Set(bool state)
    {
        if (!mStarted) { mIsActive = state; mStartsActive = state; return; }
        if (mIsActive == state) return;
        if (group != 0 && state)
            foreach (UIToggle t in sList.ToArray())
                if (t != this && t.group == group) t.Set(false);
        mIsActive = state;
        if (current == null)
        {
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = null; }
        }
    }
}
