/// <summary>
/// Motion states for a taco gas stove and a tandoori; NONE is 0 in each.
/// </summary>
public enum TACO_GASSTOVE_MOTION
{
	NONE,
	OFF,
	ON
}
public enum TANDOORI_MOTION
{
	NONE,
	WAIT,
	START,
	PLAY,
	DANGER_START,
	DANGER,
	FAIL_START,
	FAIL,
	LOCK
}
