/// <summary>
/// Three ball box motions; WAIT is 0, the value of an unset field.
/// </summary>
public enum BALLBOX_MOTION
{
	WAIT,
	IN,
	OUT,
}
