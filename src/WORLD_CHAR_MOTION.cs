/// <summary>
/// World character motions; MAX is 7, the number of members before it.
/// </summary>
public enum WORLD_CHAR_MOTION
{
	NONE,
	GOOD,
	HAPPY,
	MOVE,
	WAIT_0,
	WAIT_1,
	WAIT_2,
	MAX
}
