/// <summary>
/// Update states; NONE is 0 and therefore the default value.
/// </summary>
public enum UPDATE_STATE
{
	NONE,
	PLAY_GAME,
	UPDATE_SHOP
}
