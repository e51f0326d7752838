using Kernys.Bson;

/// <summary>
/// One level of an item's upgrade table for one function: {lv, value, cost1, cost2}. value is what
/// the function sets at that level (slots, operation time, price ...); cost1 is the coin price and
/// cost2 the gem price.
/// </summary>
public class UpgradeStruct
{
	byte[] m_lv;
	byte[] m_value;
	byte[] m_cost1;
	byte[] m_cost2;

	public UpgradeStruct(BSONObject node)
	{
		m_lv	= MemEnc.SetInt(node["lv"].int32Value);
		m_value	= MemEnc.SetInt(node["value"].int32Value);
		m_cost1	= MemEnc.SetInt(node["cost1"].int32Value);
		m_cost2	= MemEnc.SetInt(node["cost2"].int32Value);
	}

	public int Lv { get { return MemEnc.GetInt(m_lv); } }
	public int Value { get { return MemEnc.GetInt(m_value); } }
	public int Coin { get { return MemEnc.GetInt(m_cost1); } }
	public int Gem { get { return MemEnc.GetInt(m_cost2); } }
}
