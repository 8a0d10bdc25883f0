/// <summary>
/// The event InputController raises for each input action (InputController.On_Input).
/// </summary>
public delegate void InputEvent(object source, InputEventArgs e);
