/// <summary>
/// Two action kinds; START_TIME is 0, so an unset field reads as START_TIME.
/// </summary>
public enum ACTION_TYPE
{
	START_TIME,
	END_TIME,
}
