/// <summary>
/// An ingredient at one price level; the upgrade row's Value is its price.
/// </summary>
public class StuffStruct
{
	StuffItems m_id;
	byte[] m_lv;
	byte[] m_price;

	public StuffStruct(StuffItems id, UpgradeStruct info)
	{
		m_id	= id;
		m_lv	= MemEnc.SetInt(info.Lv);
		m_price	= MemEnc.SetInt(info.Value);
	}

	public StuffItems ID { get { return m_id; } }
	public int Lv { get { return MemEnc.GetInt(m_lv); } }
	public int Price { get { return MemEnc.GetInt(m_price); } }
}
