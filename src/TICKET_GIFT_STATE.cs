/// <summary>
/// Ticket gift states, from NONE at 0 through UNCHECK and CHECK to SEND.
/// </summary>
public enum TICKET_GIFT_STATE
{
	NONE,
	UNCHECK,
	CHECK,
	SEND
}
