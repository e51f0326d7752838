/// <summary>
/// RewardStruct casts the number to MoneyTypes.
/// </summary>
public enum RewardTypes
{
	Fragment = (int)MoneyTypes.PARTICIPATION_TICKET,
}
