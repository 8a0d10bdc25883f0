// Stand-in for NGUI's UIInput: holds the typed value, shows it on its label, runs onChange on change and onSubmit on Return or Submit().
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum InputType { Standard, AutoCorrect, Password }

    /// <summary>The input whose delegates are running.</summary>
    public static UIInput current;

    public UILabel label;
    public InputType inputType = InputType.Standard;
    public bool selectAllTextOnFocus = true;
    public Color activeTextColor = Color.white;
    public Color caretColor = new Color(1f, 1f, 1f, 0.8f);
    public Color selectionColor = new Color(1f, 223f / 255f, 141f / 255f, 0.5f);
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();

    static UIInput sSelection;
    string mValue = "";
    string mDefaultText;
    int mSelectionStart;
    int mSelectionEnd;

    public string value
    {
        get { return mValue; }
        set
        {
            if (value == null) value = "";
            if (mValue == value) return;
            mValue = value;
            UpdateLabel();
            if (EventDelegate.IsValid(onChange))
            {
                UIInput old = current;
                current = this;
                try { EventDelegate.Execute(onChange); } finally { current = old; }
            }
        }
    }

    /// <summary>Whether this input has the keyboard focus (is UICamera's selected object).</summary>
    public bool isSelected
    {
        get { return sSelection == this; }
        set
        {
            if (value) UICamera.selectedObject = gameObject;
            else if (isSelected) UICamera.selectedObject = null;
        }
    }

    public int selectionStart
    {
        get { return isSelected ? mSelectionStart : mValue.Length; }
        set { mSelectionStart = System.Math.Clamp(value, 0, mValue.Length); }
    }

    public int selectionEnd
    {
        get { return isSelected ? mSelectionEnd : mValue.Length; }
        set { mSelectionEnd = System.Math.Clamp(value, 0, mValue.Length); }
    }

    void OnSelect(bool selected)
    {
        if (selected)
        {
            sSelection = this;
            mSelectionStart = selectAllTextOnFocus ? 0 : mValue.Length;
            mSelectionEnd = mValue.Length;
        }
        else if (sSelection == this) sSelection = null;
        UpdateLabel();
    }

    void OnDisable() { if (isSelected) UICamera.selectedObject = null; }

    void Update()
    {
        if (isSelected && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))) Submit();
    }

    /// <summary>Runs the onSubmit delegates, with current set to this input.</summary>
    public void Submit()
    {
        if (!NGUITools.GetActive(this) || current != null) return;
        current = this;
        try { EventDelegate.Execute(onSubmit); } finally { current = null; }
    }

    /// <summary>Shows the value on the label: stars for a password, the label's first text while empty and unselected.</summary>
    public void UpdateLabel()
    {
        if (label == null) return;
        if (mDefaultText == null) mDefaultText = label.text;
        if (mValue.Length == 0 && !isSelected) label.text = mDefaultText;
        else label.text = inputType == InputType.Password ? new string('*', mValue.Length) : mValue;
    }
}
