/// <summary>
/// Kinds of item; SELL, valued 0, is the only kind and the default.
/// </summary>
public enum ITEM_TYPE
{
	SELL = 0,
}
