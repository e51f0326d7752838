/// <summary>
/// Two worlds: FIRST_WORLD is 0 and SECOND_WORLD is 1.
/// </summary>
public enum WORLD
{
	FIRST_WORLD,
	SECOND_WORLD
}
