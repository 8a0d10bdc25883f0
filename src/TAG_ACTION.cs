/// <summary>
/// The input actions InputController raises (InputEventArgs.action); the names are also the
/// "action" values of the key bindings in InputSettings.
/// </summary>
public enum TAG_ACTION
{
	INVALID,
	ZOOM,
	CANCEL_ZOOM,
	TWIST,
	PAN,
	ROTATE,
	MOVE,
	CLICKTOUCH,
	CANCEL_CLICKTOUCH,
	DOUBLE_CLICKTOUCH,
	CANCEL_DOUBLE_CLICKTOUCH
}
