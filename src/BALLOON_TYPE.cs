/// <summary>
/// Two balloon kinds; MENT is 0, so an unset field means MENT.
/// </summary>
public enum BALLOON_TYPE
{
	MENT,
	ORDER,
}
