/// <summary>
/// Three states spelled in lower case, with wait as the zero value.
/// </summary>
public enum ENERGY_MOTION
{
	wait,
	play,
	touch,
}
