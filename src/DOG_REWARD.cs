/// <summary>
/// Five values: EMPTY, the zero value, then GEM, HEART, TIARA, TICKET.
/// </summary>
public enum DOG_REWARD
{
	EMPTY,
	GEM,
	HEART,
	TIARA,
	TICKET,
}
