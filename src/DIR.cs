/// <summary>
/// Three directions: NONE, the zero value, then LEFT and RIGHT.
/// </summary>
public enum DIR
{
	NONE,
	LEFT,
	RIGHT,
}
