/// <summary>
/// A work table at one slot level; the upgrade row's Value is its slot count.
/// </summary>
public class TableStruct
{
	TableItems m_id;
	byte[] m_lv;
	byte[] m_slot;

	public TableStruct(TableItems id, UpgradeStruct info)
	{
		m_id	= id;
		m_lv	= MemEnc.SetInt(info.Lv);
		m_slot	= MemEnc.SetInt(info.Value);
	}

	public TableItems ID { get { return m_id; } }
	public int Lv { get { return MemEnc.GetInt(m_lv); } }
	public int Slot { get { return MemEnc.GetInt(m_slot); } }
}
