/// <summary>
/// Mouse button numbers as Input.GetMouseButton takes them.
/// </summary>
public static class MouseButton
{
	public const int LEFT_MOUSE = 0;
}
