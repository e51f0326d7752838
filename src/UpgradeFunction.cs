/// <summary>
/// Function numbers of the upgrade table; numbered as UpgradeAttribute, like the costume function ids.
/// </summary>
public enum UpgradeFunction
{
	OPERATION = 0,
	SLOT = 1,
	PRICE = 2,
	PLAYTIME = 3,
	WAITTIME = 4,
	BONUS = 5,
}
