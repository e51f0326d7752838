/// <summary>
/// Names are the shop methods reached by SendMessage(name.ToString()).
/// </summary>
public enum SHOP_CALLBACK
{
	AddBowlList,
}
