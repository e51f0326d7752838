/*
 * Holds one interior item's ID, level, play time, wait time and tip bonus, taken from an
 * InteriorStruct; each number is stored through MemEnc.SetInt and decoded by MemEnc.GetInt on
 * every property read.
 */
using UnityEngine;

public class  InteriorInfo {

	InteriorItems m_ID;
	byte[] m_Lv;

	byte[] m_playtime;
	byte[] m_waittime;
	byte[] m_tipbonus;

	public InteriorInfo( InteriorStruct obj )
	{
		m_ID = obj.ID;

		m_Lv = MemEnc.SetInt( obj.Lv );
		m_playtime = MemEnc.SetInt( obj.PlayTime);
		m_waittime = MemEnc.SetInt( obj.WaitTime);
		m_tipbonus = MemEnc.SetInt( obj.TipBonus);
	}

	//============================================
	public InteriorItems ID{
		get { return m_ID; }
	}

	public int Lv{
		get { return MemEnc.GetInt( m_Lv ); }
	}

	public int PlayTime{
		get { return MemEnc.GetInt( m_playtime ); }
	}
	public int WaitTime{
		get { return MemEnc.GetInt( m_waittime ); }
	}
	public int TipBonus{
		get { return MemEnc.GetInt( m_tipbonus ); }
	}

}
