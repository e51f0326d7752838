/// <summary>
/// Motion states for a winning table, a wok and a wok gas stove; NONE is 0 in each.
/// </summary>
public enum WINNING_TABLE_MOTION
{
	NONE,
	HI_1,
	HI_2,
	WAIT,
	ZERO,
	ONE,
	TWO,
	THREE,
	FOUR
}
public enum WOK_MOTION
{
	NONE,
	WAIT,
	READY,
	START,
	COOK_1,
	COOK_2,
	CATCH,
	FIRE_1,
	FIRE_2,
	DANGER,
	FAIL_START,
	FAIL
}
public enum WOK_GASSTOVE_MOTION
{
	NONE,
	OFF,
	ON
}
