/*
 * Represents one ingredient or product, with its ID, level, price, sub-ingredient levels and an
 * optional naming rule. Items built from a price and sub-ingredients get level -1, and their image
 * name comes from the rule. Items built from a StuffStruct keep their own level, and their image
 * name is "_" plus that level. Level and price are stored through MemEnc and decoded on each read.
 */
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 素材の管理クラス
/// </summary>
public class StuffInfo
{
	StuffItems m_ID;						///< ID
	byte[] m_Lv;							///< Lv(素材レベル)
	byte[] m_Price;							///< 金額
	NamingRule m_rule;						///< 名前ルール
	Dictionary<StuffItems, int> m_SubStuff;				///< サブ素材

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StuffInfo( StuffItems item, int price, Dictionary<StuffItems, int> sub, NamingRule rule=null )
	{
		m_ID		= item;
		// -1 marks an item derived from sub-ingredients; Making and Image both branch on it.
		m_Lv		= MemEnc.SetInt(-1);
		m_Price		= MemEnc.SetInt(price);
		// The caller's dictionary is stored as is, not copied.
		m_SubStuff	= sub;
		// Each item gets its own clone of the rule, so setting its image name does not change the
		// machine's rule.
		m_rule		= rule != null ? (NamingRule)rule.Clone() : null;

		// 名前ルールに従う
		var list	= new List<StuffInfo>();
		StuffInfo sInfo = null;
		foreach ( var kv in sub )
		{
			// Each sub-ingredient is turned into a leveled StuffInfo so that the rule can compute
			// the image name from the full ingredient list.
			sInfo = new StuffInfo( JsonParse.Instance.GetItemInfo(kv.Key, kv.Value) );
			list.Add(sInfo);
		}
		if ( m_rule != null )
		{
			m_rule.GetImageName( list );
		}
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public StuffInfo( StuffStruct obj )
	{
		m_ID		= obj.ID;
		m_Lv		= MemEnc.SetInt(obj.Lv);
		m_Price		= MemEnc.SetInt(obj.Price);
		m_SubStuff	= new Dictionary<StuffItems, int>();
		// Items built this way have no rule and no sub-ingredients.
		m_rule		= null;				// リファレンスの情報を持っていないので解析不可
	}

	/// <summary>
	/// 素材IDを取得する。
	/// </summary>
	public StuffItems ID
	{
		get { return m_ID; }
	}

	/// <summary>
	/// レベルを取得する。
	/// </summary>
	public int Lv
	{
		get { return MemEnc.GetInt(m_Lv); }
	}

	/// <summary>
	/// 合計金額を取得する。
	/// </summary>
	public int Price
	{
		get { return MemEnc.GetInt(m_Price); }
	}

	/// <summary>
	/// 構成素材の取得
	/// </summary>
	public Dictionary<StuffItems, int> SubLevel
	{
		get { return m_SubStuff; }
	}

	public string Image
	{
		get
		{
			// 通常アイテム
			if ( Lv == -1 ) {
				return m_rule != null ? m_rule.GetImageName() : string.Empty;
			}
			// ボウル系アイテム
			else {
				// For example, Lv 3 gives "_3".
				return string.Format("_{0}", Lv);
			}
		}
	}

	#region "Implementation of ToString"

	public override string ToString()
	{
		var json = new JSONClass();
		json.Add("ID", m_ID.ToString());
		json.Add("m_Lv", MemEnc.GetInt(m_Lv).ToString());
		json.Add("m_Price", MemEnc.GetInt(m_Price).ToString());
		// SubLv is written only when a sub-ingredient map is present.
		if ( m_SubStuff != null ) {
			var subLv = new JSONClass();
			foreach ( var kv in m_SubStuff )
			{
				subLv.Add(kv.Key.ToString(), kv.Value.ToString());
			}
			json.Add("SubLv", subLv);
		}

		return json.ToString();
	}

	#endregion
}
