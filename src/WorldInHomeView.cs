/// <summary>
/// WORLD_DOG_MOTION and WORLD_LOOLOO_MOTION states, each starting at NONE and ending with FREE.
/// </summary>
public enum WORLD_DOG_MOTION
{
	NONE,
	WAIT_0,
	WAIT_1,
	FREE
}
public enum WORLD_LOOLOO_MOTION
{
	NONE,
	WAIT_0,
	WAIT_1,
	WAIT_2,
	FREE
}
