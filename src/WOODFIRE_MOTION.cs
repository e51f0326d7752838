/// <summary>
/// Woodfire motion states NONE, PLAY, READY and FIRE, numbered 0 to 3.
/// </summary>
public enum WOODFIRE_MOTION
{
	NONE,
	PLAY,
	READY,
	FIRE
}
