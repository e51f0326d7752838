/// <summary>
/// Four area buy kinds; each AREA_BUY_n has the underlying value n - 1.
/// </summary>
public enum AreaBuyTypes
{
	AREA_BUY_1,
	AREA_BUY_2,
	AREA_BUY_3,
	AREA_BUY_4,
}
