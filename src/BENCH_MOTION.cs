/// <summary>
/// Motions of the world map's daily reward bench (FacebookBench).
/// </summary>
public enum BENCH_MOTION
{
	NONE,
	WAIT,
	TOUCH,
}
