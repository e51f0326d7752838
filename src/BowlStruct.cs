/*
 * Holds one bowl's ID, level, value and coin and gem costs. The numbers are stored as byte arrays
 * through MemEnc.SetInt and decoded with MemEnc.GetInt on every read. The default constructor
 * gives an empty bowl at level 1; the other copies from an UpgradeStruct. ToString serializes the
 * decoded values as a JSON object.
 */
using SimpleJSON;

public class BowlStruct
{
	BowlItems m_id;
	byte[] m_lv;
	byte[] m_price;
	byte[] m_cost1;
	byte[] m_cost2;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BowlStruct()
	{
		m_id				= BowlItems.None;
		// An empty bowl starts at level 1 rather than 0, with zero value and costs.
		m_lv				= MemEnc.SetInt(1);
		m_price				= MemEnc.SetInt(0);
		m_cost1				= MemEnc.SetInt(0);
		m_cost2				= MemEnc.SetInt(0);
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BowlStruct( BowlItems id, UpgradeStruct info )
	{
		m_id				= id;
		m_lv				= MemEnc.SetInt(info.Lv);
		m_price				= MemEnc.SetInt(info.Value);
		m_cost1				= MemEnc.SetInt(info.Coin);
		m_cost2				= MemEnc.SetInt(info.Gem);
	}

	public BowlItems ID
	{
		get { return m_id; }
	}

	public int Lv
	{
		get { return MemEnc.GetInt(m_lv); }
	}

	public int Price
	{
		get { return MemEnc.GetInt(m_price); }
	}

	public int Coin
	{
		get { return MemEnc.GetInt(m_cost1); }
	}

	public int Gem
	{
		get { return MemEnc.GetInt(m_cost2); }
	}

	#region "Implementation of ToString"
	
	public override string ToString()
	{
		var json = new JSONClass();
		json.Add("ID", this.ID.ToString());
		json.Add("Lv", this.Lv.ToString());
		json.Add("Price", this.Price.ToString());
		// The JSON keys Cost1 and Cost2 carry the Coin and Gem values.
		json.Add("Cost1", this.Coin.ToString());
		json.Add("Cost2", this.Gem.ToString());
		
		return json.ToString();
	}
	
	#endregion
}
