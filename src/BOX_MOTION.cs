/// <summary>
/// Three box motions; WAIT is 0, the value an unset field holds.
/// </summary>
public enum BOX_MOTION
{
	WAIT,
	OPEN,
	REWARD,
}
