/// <summary>
/// The guest data's "hurdle" number; 0 is a guest with no feature.
/// </summary>
public enum CUSTOMER_FEATURE
{
	AIRHEAD = 1,
	ALL_BUFF_AND_DEBUFF = 2,
	ALL_WAITTIME_BUFF = 3,
	ALL_WAITTIME_DEBUFF = 4,
	ALONE_WAITTIME_BUFF = 5,
	ALONE_WAITTIME_DEBUFF = 6,
	APPEAR = 7,
	APPETIZER = 8,
	ARIA_DEBUFF = 9,
	DEVLOPER = 10,
	GEEK = 11,
	INSERT_TRASH = 12,
	JOBLESS = 13,
	MAGICIAN = 14,
	NICE = 15,
	PLAYTIME_BUFF = 16,
	REPEATER = 17,
	SLEEPYHEAD = 18,
	TIP_2X = 19,
	TIP_FREE = 20,
}
