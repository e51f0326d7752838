/// <summary>
/// The Input.GetMouseButton number of the button.
/// </summary>
public enum MOUSE_BUTTON
{
	MIDDLE = 2,
}
