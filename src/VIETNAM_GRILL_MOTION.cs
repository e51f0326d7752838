/// <summary>
/// Vietnam grill motion states, numbered 0 (NONE) to 7 (FAIL).
/// </summary>
public enum VIETNAM_GRILL_MOTION
{
	NONE,
	START,
	PLAY_1,
	ROTATE,
	DANGER,
	PLAY_2,
	FAIL_START,
	FAIL
}
