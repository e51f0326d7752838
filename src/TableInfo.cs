/// <summary>
/// Holds one table's ID together with its level and slot count, stored through MemEnc and decoded
/// on each read.
/// </summary>
public class TableInfo
{
	TableItems m_ID;
	byte[] m_Lv;
	byte[] m_slot;

	public TableInfo( TableStruct obj )
	{
		m_ID				= obj.ID;
		m_Lv				= MemEnc.SetInt(obj.Lv);
		m_slot				= MemEnc.SetInt(obj.Slot);
	}

	public TableItems ID
	{
		get { return m_ID; }
	}

	public int Lv
	{
		get { return MemEnc.GetInt(m_Lv); }
	}

	public int Slot
	{
		get { return MemEnc.GetInt(m_slot); }
	}
}
