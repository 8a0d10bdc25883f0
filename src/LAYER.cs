/// <summary>
/// Bits of InputController.enabledActions: an action is raised only while its bit is set.
/// PAN is 2, the right-mouse drag that TransformMarker switches off with ~2.
/// </summary>
[System.Flags]
public enum LAYER
{
	ZOOM				= 1 << 0,
	PAN					= 1 << 1,
	TWIST				= 1 << 2,
	ROTATE				= 1 << 3,
	MOVE				= 1 << 4,
	CANCEL				= 1 << 5,
	CLICKTOUCH			= 1 << 6,
	CANCEL_CLICKTOUCH	= 1 << 7,
	DOUBLECLICK			= 1 << 8,
	CANCEL_DOUBLECLICK	= 1 << 9
}
