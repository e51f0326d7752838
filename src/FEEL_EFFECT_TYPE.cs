/// <summary>
/// Three kinds of effect; NONE is the first and default value.
/// </summary>
public enum FEEL_EFFECT_TYPE
{
	NONE,
	SCARE,
	SONG,
}
