/*
 * Holds one in-app store product built from a BSON record plus localized text and exposes it
 * through read-only properties. Numeric fields are kept as byte arrays written by MemEnc.SetInt or
 * SetFloat. They are read back through MemEnc.GetInt or GetFloat on each property access, while
 * strings are stored as given.
 */
using System.Collections.Generic;
using SimpleJSON;
using Kernys.Bson;

public class InappShop {
	private byte[] m_Seq;
	private string m_ProductId;
	private string m_Version;
	private string m_Name;
	private string m_Description;
	private byte[] m_BasicCount;
	private byte[] m_BonusCount;
	private byte[] m_BonusRate;
	private byte[] m_Price;
	private byte[] m_SpcialPrice;
	private string m_PlayStore;
	private string m_AppStore;
	private string m_FacebookStore;
	private byte[] m_Badge;
	private byte[] m_Icon;
	private MoneyTypes m_Money = MoneyTypes.None;

	/// <summary>
	/// text must hold an entry for the product_id with name and description1 keys, otherwise the
	/// dictionary indexer throws KeyNotFoundException; price and spcial_price arrive as strings and
	/// go through float.Parse.
	/// </summary>
	public InappShop(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text) {
		m_Seq = MemEnc.SetInt (seq);
		m_ProductId = node ["product_id"].stringValue;
		m_Version = node ["version"].stringValue;
		m_Name = text [m_ProductId] ["name"];
		m_Description = text [m_ProductId] ["description1"];
		// item 0 selects Gem and 1 selects Coin; any other value leaves Money at None.
		if (node ["item"].int32Value == 0) {
			m_Money = MoneyTypes.Gem;
		}
		if (node ["item"].int32Value == 1) {
			m_Money = MoneyTypes.Coin;
		}
		m_BasicCount = MemEnc.SetInt (node ["basic_count"].int32Value);
		m_BonusCount = MemEnc.SetInt (node ["bonus_count"].int32Value);
		// This reads back the two counts just stored, so it must follow their assignments; a
		// basic_count of 100 and a bonus_count of 20 give (20 / 100f) * 100 = 20.
		m_BonusRate = MemEnc.SetFloat ((BonusCount / (float)BasicCount) * 100);
		m_Price = MemEnc.SetFloat (float.Parse (node ["price"].stringValue));
		m_SpcialPrice = MemEnc.SetFloat (float.Parse (node ["spcial_price"].stringValue));
		m_PlayStore = node ["playstore"].stringValue;
		m_AppStore = node ["appstore"].stringValue;
		m_FacebookStore = node ["facebookstore"].stringValue;
		m_Badge = MemEnc.SetInt (node ["badge"].int32Value);
		m_Icon = MemEnc.SetInt (node ["icon"].int32Value);
	}

	public int Seq {
		get {return MemEnc.GetInt (m_Seq);}
	}
	public string ProductId {
		get {return m_ProductId;}
	}
	public string Version {
		get {return m_Version;}
	}
	public string Name {
		get {return m_Name;}
	}
	public string Description {
		get {return m_Description;}
	}
	public MoneyTypes Money {
		get {return m_Money;}
	}
	public int BasicCount {
		get {return MemEnc.GetInt (m_BasicCount);}
	}
	public int BonusCount {
		get {return MemEnc.GetInt (m_BonusCount);}
	}
	public float BonusRate {
		get {return MemEnc.GetFloat (m_BonusRate);}
	}
	public float Price {
		get {return MemEnc.GetFloat (m_Price);}
	}
	public float SpcialPrice {
		get {return MemEnc.GetFloat (m_SpcialPrice);}
	}
	public string PlayStore {
		get {return m_PlayStore;}
	}
	public string AppStore {
		get {return m_AppStore;}
	}
	public string FacebookStore {
		get {return m_FacebookStore;}
	}
	public int Badge {
		get {return MemEnc.GetInt (m_Badge);}
	}
	public int Icon {
		get {return MemEnc.GetInt (m_Icon);}
	}

	/// <summary>
	/// Serializes only six fields (Seq, ProductId, Version, Name, Price, SpcialPrice) as a JSON
	/// object, with every value written as a string.
	/// </summary>
	public override string ToString() {
		JSONClass node = new JSONClass ();
		node.Add ("Seq", Seq.ToString());
		node.Add ("ProductId", ((object)ProductId).ToString());
		node.Add ("Version", ((object)Version).ToString());
		node.Add ("Name", ((object)Name).ToString());
		node.Add ("Price", Price.ToString ());
		node.Add ("SpcialPrice", SpcialPrice.ToString ());

		return ((object)node).ToString ();
	}
}
