/*
 * Holds game data records built from server BSON nodes or SimpleJSON nodes, most of them also
 * reading a localized text table keyed first by id and then by field name ("name", "description1",
 * "description2"): guest quests, guest lines, guests, in-app shop entries in two formats, in-game
 * shop items, interior levels and intro scenes. Many numeric fields are stored as byte arrays
 * through MemEnc.SetInt or MemEnc.SetFloat and decoded on each property read with MemEnc.GetInt or
 * MemEnc.GetFloat. After construction, state changes only through GuestQuestStruct.AddCount,
 * ForceSetCount and Clear, GuestMentStruct.Set, GuestStruct.AppendMent and InGameItemV3.Buy.
 * Several ToString overrides put selected fields into a JSON object string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Kernys.Bson;
using SimpleJSON;


/*#========================================================#*/
/*#
/*#	Struct
/*#
/*#========================================================#*/
public class GuestQuestStruct
{
	/// <summary>
	/// Counts and rewards are kept as MemEnc byte arrays and exposed as ints through the properties
	/// below.
	/// </summary>
	GuestQuestItems m_id;
	byte[] m_MaxCount;
	byte[] m_Count;
	GuestQuestStatus m_Status;
	byte[] m_Gem;
	byte[] m_Coin;
	byte[] m_Ticket;
	string m_Name;
	string m_Description;
	string m_Ment;

	/// <summary>
	/// Starts every quest at count 0 with status None; the reward and target values come from the
	/// node.
	/// </summary>
	public GuestQuestStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		// Enum.Parse throws if the id string is not a GuestQuestItems name, and the text lookups
		// below throw KeyNotFoundException if the id or field is missing from the table.
		m_id = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), node["id"].stringValue);
		m_Count = MemEnc.SetInt(0);
		m_MaxCount = MemEnc.SetInt(node["count"].int32Value);
		m_Status = GuestQuestStatus.None;
		m_Gem = MemEnc.SetInt(node["gem"].int32Value);
		m_Coin = MemEnc.SetInt(node["coin"].int32Value);
		m_Ticket = MemEnc.SetInt(node["ticket"].int32Value);
		m_Name = text[node["id"].stringValue]["name"];
		m_Description = text[node["id"].stringValue]["description1"];
		m_Ment = text[node["id"].stringValue]["description2"];
	}

	/// <summary>
	/// Resets only progress and status; target, rewards and texts stay as loaded.
	/// </summary>
	public void Clear()
	{
		m_Count = MemEnc.SetInt(0);
		m_Status = GuestQuestStatus.None;
	}

	public GuestQuestItems ID{get{return m_id;}}
	public int Count{get{return MemEnc.GetInt(m_Count);}}
	public int MaxCount{get{return MemEnc.GetInt(m_MaxCount);}}
	public GuestQuestStatus Status{get{return m_Status;}}
	public int RewardGem{get{return MemEnc.GetInt(m_Gem);}}
	public int RewardCoin{get{return MemEnc.GetInt(m_Coin);}}
	public int RewardTicket{get{return MemEnc.GetInt(m_Ticket);}}
	public string Name{get{return m_Name;}}
	public string Description{get{return m_Description;}}
	public string Ment{get{return m_Ment;}}

	/// <summary>
	/// Counts only while the status is NotEnought; in any other status the call returns the current
	/// status unchanged. Within this class, only ForceSetCount can set NotEnought. The count is
	/// capped at MaxCount on completion: with MaxCount 5 and Count 3, AddCount(4) gives 7, which is
	/// at least 5, so Count becomes 5 and the status becomes Complete.
	/// </summary>
	public GuestQuestStatus AddCount(int count)
	{
		if(m_Status != GuestQuestStatus.NotEnought)
			return m_Status;

		m_Count = MemEnc.SetInt(MemEnc.GetInt(m_Count) + count);
		if(Count >= MaxCount)
		{
			m_Count = m_MaxCount;
			m_Status = GuestQuestStatus.Complete;
		}
		return m_Status;
	}

	/// <summary>
	/// Overwrites count and status with no range check, and casts the raw int to GuestQuestStatus.
	/// Its argument order matches the count and status entries of LocalData, so a saved array can
	/// restore a quest.
	/// </summary>
	public void ForceSetCount(int count, int status)
	{
		m_Count = MemEnc.SetInt(count);
		m_Status = (GuestQuestStatus)status;
	}


	/// <summary>
	/// Builds a fresh three-entry array each time: the id name, the count and the status as an int,
	/// all as strings. For example, a quest at count 2 whose status value is 1 gives [id, "2",
	/// "1"].
	/// </summary>
	public JSONNode LocalData
	{
		get
		{
			return new JSONArray()
			{
				[0] = ID.ToString(),
				[1] = Count.ToString(),
				[2] = ((int)Status).ToString(),
			};
		}
	}

	/// <summary>
	/// Writes the id and status names separated by a pipe, e.g. "SomeQuest|Complete".
	/// </summary>
	public override string ToString()
	{
		return ID + "|" + Status;
	}
}


/// <summary>
/// Holds a pool of line strings and the balloon style they are shown in.
/// </summary>
public class GuestMentStruct
{
	List<string> m_ment;
	MentType m_balloon;

	public GuestMentStruct()
	{
		m_ment = new List<string>();
		m_balloon = MentType.None;
	}

	/// <summary>
	/// Appends to the existing list rather than replacing it, so calling Set twice merges both
	/// arrays. The balloon value is replaced by the last call.
	/// </summary>
	public void Set(BSONArray ment, int balloon)
	{
		for(int i=0; i<ment.Count; ++i)
			m_ment.Add( ment[i].stringValue );
		m_balloon = (MentType)balloon;
	}

	/// <summary>
	/// Returns an empty string when no lines were set; otherwise UnityEngine.Random.Range with int
	/// bounds excludes the upper bound, so it picks an index from 0 to Count - 1. Each read may
	/// return a different line.
	/// </summary>
	public string Ment
	{
		get
		{
			if(m_ment.Count == 0)
				return string.Empty;
			else
				return m_ment[ UnityEngine.Random.Range(0, m_ment.Count) ];
		}
	}
	public MentType Balloon{get{return m_balloon;}}

	/// <summary>
	/// Reads Ment, so the line written here is a fresh random pick.
	/// </summary>
	public override string ToString()
	{
		JSONClass temp = new JSONClass();
		temp.Add("Ment", Ment.ToString());
		temp.Add("Balloon", Balloon.ToString());
		return temp.ToString();
	}
}

/// <summary>
/// A guest is either a scenario guest, built from an id alone, or a regular guest built from a BSON
/// node with its own line pools.
/// </summary>
public class GuestStruct
{
	GuestItems m_id;
	byte[] m_gender;
	byte[] m_feature;
	GuestMentStruct m_order;
	GuestMentStruct m_leave;
	GuestMentStruct m_angry;
	GuestMentStruct m_alert;
	string m_name;
	string m_description1;
	string m_description2;

	bool _isScenario;

	/// <summary>
	/// Scenario guests have gender and feature 0 and null line holders, so callers must check
	/// IsScenario before using OrderMent, HappyMent, AngryMent or AletMent.
	/// </summary>
	public GuestStruct(GuestItems id, Dictionary<string, Dictionary<string, string>> text)
	{
		_isScenario = true;

		m_id = id;
		m_gender = MemEnc.SetInt(0);
		m_feature = MemEnc.SetInt(0);
		m_order = null;
		m_leave = null;
		m_angry = null;
		m_alert = null;
		// Unlike GuestQuestStruct, a missing text entry falls back to empty strings. A present id
		// still needs all three fields.
		if(text.ContainsKey(m_id.ToString()))
		{
			m_name = text[m_id.ToString()]["name"];
			m_description1 = text[m_id.ToString()]["description1"];
			m_description2 = text[m_id.ToString()]["description2"];
		}
		else
		{
			m_name = string.Empty;
			m_description1 = string.Empty;
			m_description2 = string.Empty;
		}
	}

	/// <summary>
	/// Regular guests get four empty line holders, filled later by AppendMent.
	/// </summary>
	public GuestStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
	{
		_isScenario = false;

		m_id = (GuestItems)System.Enum.Parse(typeof(GuestItems), node["id"].stringValue);
		m_gender = MemEnc.SetInt(node["gender"].int32Value);
		// The node key "hurdle" feeds the Feature property.
		m_feature = MemEnc.SetInt(node["hurdle"].int32Value);
		m_order = new GuestMentStruct();
		m_leave = new GuestMentStruct();
		m_angry = new GuestMentStruct();
		m_alert = new GuestMentStruct();
		if(text.ContainsKey(node["id"].stringValue))
		{
			m_name = text[node["id"].stringValue]["name"];
			m_description1 = text[node["id"].stringValue]["description1"];
			m_description2 = text[node["id"].stringValue]["description2"];
		}
		else
		{
			m_name = string.Empty;
			m_description1 = string.Empty;
			m_description2 = string.Empty;
		}
	}

	public bool IsScenario{get{return _isScenario;}}

	/// <summary>
	/// Each pool is filled only when its line key is present, and then the matching balloon key is
	/// read too. The "missment" lines go to the alert holder read through AletMent. Because
	/// GuestMentStruct.Set appends, calling this with several nodes merges their lines.
	/// </summary>
	public void AppendMent(BSONObject node)
	{
		if(node.ContainsKey("orderment"))
			m_order.Set(node["orderment"] as BSONArray, node["orderballoon"].int32Value);
		if(node.ContainsKey("goodbyement"))
			m_leave.Set(node["goodbyement"] as BSONArray, node["goodbyeballoon"].int32Value);
		if(node.ContainsKey("angryment"))
			m_angry.Set(node["angryment"] as BSONArray, node["angryballoon"].int32Value);
		if(node.ContainsKey("missment"))
			m_alert.Set(node["missment"] as BSONArray, node["alertballoon"].int32Value);
	}

	public GuestItems ID{get{return m_id;}}
	public int Gender{get{return MemEnc.GetInt(m_gender);}}
	public int Feature{get{return MemEnc.GetInt(m_feature);}}
	public string Name{get{return m_name;}}
	public string Description1{get{return m_description1;}}
	public string Description2{get{return m_description2;}}

	public GuestMentStruct OrderMent{get{return m_order;}}
	public GuestMentStruct HappyMent{get{return m_leave;}}
	public GuestMentStruct AngryMent{get{return m_angry;}}
	public GuestMentStruct AletMent{get{return m_alert;}}

	/// <summary>
	/// Each nested ment ToString picks a random line, so two calls can produce different strings.
	/// </summary>
	public override string ToString()
	{
		JSONClass temp = new JSONClass();
		temp.Add("ID", ID.ToString());
		temp.Add("Gender", Gender.ToString());
		temp.Add("Hurdle", Feature.ToString());
		temp.Add("Name", Name.ToString());
		temp.Add("Description1", Description1.ToString());
		temp.Add("Description2", Description2.ToString());
		temp.Add("Order", OrderMent.ToString());
		temp.Add("Leave", HappyMent.ToString());
		temp.Add("Angry", AngryMent.ToString());
		return temp.ToString();
	}
}


/**
 * 인앱 상점 구조체 V2
*/
public class InappShopV2
{
	byte[] m_Seq;
	string m_ProductId;
	string m_Version;
	string m_Name;
	string m_Description;
	byte[] m_GemCount;
	byte[] m_ConyCount;
	byte[] m_TiaraCount;
	byte[] m_Price;
	byte[] m_EnergyFreeTime;
	byte[] m_SalesType;
	string m_Icon;
	string m_PlayStore;
	string m_AppStore;
	string m_FacebookStore;

	/// <summary>
	/// The event id stays empty for BSON-built entries and comes from "event_id" in the JSON-built
	/// ones.
	/// </summary>
	string _EventID;
	string _UsdPrice;

	/*#----------------------------------------------#*/
	/*#	Game shop text default
	/*#----------------------------------------------#*/
	public InappShopV2 (BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		// Seq comes from the caller and not from the node.
		m_Seq = MemEnc.SetInt (seq);
		m_ProductId = node ["product_id"].stringValue;
		m_Version = node ["version"].stringValue;
		m_Name = text [m_ProductId] ["name"];
		m_Description = text [m_ProductId] ["description1"];
		m_GemCount = MemEnc.SetInt (node ["gemcount"].int32Value);
		m_ConyCount = MemEnc.SetInt (node ["conycount"].int32Value);
		m_TiaraCount = MemEnc.SetInt (node ["tiaracount"].int32Value);
		// The price arrives as a dot-decimal string and is parsed the same in every culture.
		m_Price = MemEnc.SetFloat (Convert.ToSingle (node ["price"].stringValue, CultureInfo.InvariantCulture));
		_UsdPrice = node ["usd"].stringValue;
		m_EnergyFreeTime = MemEnc.SetInt (node ["energytime"].int32Value);
		m_SalesType = MemEnc.SetInt (node ["saletype"].int32Value);
		m_Icon = node ["icon"].stringValue;
		m_PlayStore = node ["playstore"].stringValue;
		m_AppStore = node ["appstore"].stringValue;

		// When the key is absent, FacebookStore stays null.
		if (node.ContainsKey ("facebookstore"))
		{
			m_FacebookStore = node["facebookstore"].stringValue;	
		}

		// Event id is not read from BSON, so EventID is always empty for this constructor.
		_EventID = string.Empty;
	}

	/*#----------------------------------------------#*/
	/*#	Game shop text JSON
	/*#----------------------------------------------#*/
	public InappShopV2(JSONNode node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		m_Seq = MemEnc.SetInt(seq);
		m_ProductId = node ["product_id"].Value;
		m_Version = node ["version"].Value;
		m_Name = text [m_ProductId] ["name"];
		m_Description = text [m_ProductId] ["description1"];
		m_GemCount = MemEnc.SetInt (node ["gemcount"].AsInt);
		m_ConyCount = MemEnc.SetInt (node ["conycount"].AsInt);
		m_TiaraCount = MemEnc.SetInt (node ["tiaracount"].AsInt);
		m_Price = MemEnc.SetFloat (Convert.ToSingle (node ["price"].Value, CultureInfo.InvariantCulture));
		_UsdPrice = node ["usd"].Value;
		m_EnergyFreeTime = MemEnc.SetInt (node ["energytime"].AsInt);
		m_SalesType = MemEnc.SetInt (node ["saletype"].AsInt);
		m_Icon = node ["icon"].Value;
		m_PlayStore = node ["playstore"].Value;
		m_AppStore = node ["appstore"].Value;

		// Only a node whose runtime type is named JSONData is taken as a value; for any other node
		// m_FacebookStore stays null.
		if (node ["facebookstore"].GetType ().Name.Equals ("JSONData")) 
		{
			m_FacebookStore = node["facebookstore"].Value;	
		}

		_EventID = node ["event_id"].Value;
	}

	/// <summary>
	/// Builds an entry without a text table: Seq is 0, the name comes straight from the node, and
	/// Description stays null.
	/// </summary>
	public InappShopV2(JSONNode node)
	{
		m_Seq = MemEnc.SetInt(0);
		m_ProductId = node ["product_id"].Value;
		m_Version = node ["version"].Value;
		m_Name = node ["name"].Value;
		m_GemCount = MemEnc.SetInt (node ["gemcount"].AsInt);
		m_ConyCount = MemEnc.SetInt (node ["conycount"].AsInt);
		m_TiaraCount = MemEnc.SetInt (node ["tiaracount"].AsInt);
		m_Price = MemEnc.SetFloat (Convert.ToSingle (node ["price"].Value, CultureInfo.InvariantCulture));
		_UsdPrice = node ["usd"].Value;
		m_EnergyFreeTime = MemEnc.SetInt (node ["energytime"].AsInt);
		m_SalesType = MemEnc.SetInt (node ["saletype"].AsInt);
		m_Icon = node ["icon"].Value;
		m_PlayStore = node ["playstore"].Value;
		m_AppStore = node ["appstore"].Value;

		if (node ["facebookstore"].GetType ().Name.Equals ("JSONData")) 
		{
			m_FacebookStore = node["facebookstore"].Value;	
		}

		_EventID = node ["event_id"].Value;
	}

	public int Seq{get{return MemEnc.GetInt(m_Seq);}}
	public string ProductId{get{return m_ProductId;}}
	public string Version{get{return m_Version;}}
	public string Name{get{return m_Name;}}
	public string Description{get{return m_Description;}}
	public int GemCount{get{return MemEnc.GetInt(m_GemCount);}}
	public int ConyCount{get{return MemEnc.GetInt(m_ConyCount);}}
	public int TiaraCount{get{return MemEnc.GetInt(m_TiaraCount);}}
	public float Price{get{return MemEnc.GetFloat(m_Price);}}
	public int EnergyFreeTime{get{return MemEnc.GetInt(m_EnergyFreeTime);}}
	public int SalesType{get{return MemEnc.GetInt(m_SalesType);}}
	public string Icon{get{return m_Icon;}}
	public string PlayStore{get{return m_PlayStore;}}
	public string AppStore{get{return m_AppStore;}}
	public string FacebookStore{get{return m_FacebookStore;}}

	/// <summary>
	/// Parses the stored USD string with the invariant culture and formats it with two decimals in
	/// the current culture, e.g. "1" becomes "1.00" and "0.5" becomes "0.50". The parse throws if
	/// the string is empty or not a number.
	/// </summary>
	public string UsdPrice()
	{
		string s = string.Format ("{0:F2}", float.Parse (_UsdPrice, CultureInfo.InvariantCulture));
		return s;
	}

	public string EventID{
		get{ return _EventID; }
	}

	/// <summary>
	/// Only sequence, product id and version go into the JSON string.
	/// </summary>
	public override string ToString()
	{
		JSONClass temp = new JSONClass();
		temp.Add("Seq", Seq.ToString());
		temp.Add("ProductId", ProductId.ToString());
		temp.Add("Version", Version.ToString());
		return temp.ToString();
	}
}


/**
 * 인앱 상점 구조체 V3
*/
public class InappShopV3
{
	/// <summary>
	/// Unlike V2, these values are plain auto-properties set once in a constructor.
	/// </summary>
	public int Seq{get; private set;}
	public AreaItems AreaID{get; private set;}
	public string Product_id{get; private set;}
	public string Name{get; private set;}
	public string Description1{get; private set;}
	public string Description2{get; private set;}
	public string Icon{get; private set;}
	public LBadgeCode LBadge{get; private set;}
	public RBadgeCode RBadge{get; private set;}
	public BackgroundBadgeCode Background{get; private set;}
	public string saletype{get; private set;}

	public InappShopV3_Product Android{get; private set;}
	public InappShopV3_Product IOS{get; private set;}
	public InappShopV3_Product FACEBOOK{get; private set;}
	public InappShopV3_Product WECHAT{get; private set;}
	public string EventID{get; private set;}

	/// <summary>
	/// The text lookups throw if the product id or one of the three fields is missing from the
	/// table.
	/// </summary>
	public InappShopV3(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		EventID = string.Empty;
		Seq = seq;
		AreaID = AreaItems.None;
		// Enum.IsDefined with a string matches an exact name, so an unknown or empty area string
		// leaves AreaID as None instead of throwing.
		if(System.Enum.IsDefined(typeof(AreaItems), node["area"].stringValue))
			AreaID = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].stringValue);
		Product_id = node["product_id"].stringValue;
		Name = text[node["product_id"].stringValue]["name"];
		Description1 = text[node["product_id"].stringValue]["description1"];
		Description2 = text[node["product_id"].stringValue]["description2"];
		Icon = node["icon"].stringValue;
		LBadge = (LBadgeCode)node["l_badge"].int32Value;
		RBadge = (RBadgeCode)node["r_badge"].int32Value;
		Background = (BackgroundBadgeCode)node["background"].int32Value;
		saletype = node["background"].stringValue;

		// Each platform product is built only when its key exists; otherwise that property stays
		// null.
		if(node.ContainsKey("Android"))
			Android = new InappShopV3_Product(node["Android"] as BSONObject);
		if(node.ContainsKey("IOS"))
			IOS = new InappShopV3_Product(node["IOS"] as BSONObject);
		if(node.ContainsKey("FACEBOOK"))
			FACEBOOK = new InappShopV3_Product(node ["FACEBOOK"] as BSONObject);
		if (node.ContainsKey ("WECHAT"))
			WECHAT = new InappShopV3_Product (node ["WECHAT"] as BSONObject);
	}

	/// <summary>
	/// Mirrors the BSON constructor but also reads "event_id" from the node.
	/// </summary>
	public InappShopV3(JSONNode node, int seq, Dictionary<string, Dictionary<string, string>> text)
	{
		EventID = string.Empty;
		Seq = seq;
		AreaID = AreaItems.None;
		if(System.Enum.IsDefined(typeof(AreaItems), node["area"].Value))
			AreaID = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].Value);
		Product_id = node["product_id"].Value;
		EventID = node["event_id"].Value;
		Name = text[node["product_id"].Value]["name"];
		Description1 = text[node["product_id"].Value]["description1"];
		Description2 = text[node["product_id"].Value]["description2"];
		Icon = node["icon"].Value;
		LBadge = (LBadgeCode)node["l_badge"].AsInt;
		RBadge = (RBadgeCode)node["r_badge"].AsInt;
		Background = (BackgroundBadgeCode)node["background"].AsInt;
		saletype = node["background"].Value;

		// A platform block is read only when its node's runtime type is named JSONClass, so a
		// missing block leaves the property null.
		if(node["Android"].GetType().Name == "JSONClass")
			Android = new InappShopV3_Product(node["Android"]);
		if(node["IOS"].GetType().Name == "JSONClass")
			IOS = new InappShopV3_Product(node["IOS"]);
		if(node["FACEBOOK"].GetType().Name == "JSONClass")
			FACEBOOK = new InappShopV3_Product(node ["FACEBOOK"]);
		if (node ["WECHAT"].GetType ().Name == "JSONClass")
			WECHAT = new InappShopV3_Product (node ["WECHAT"]);
	}

	/// <summary>
	/// Chooses WECHAT when the Android payment type is WECHAT and Android otherwise; IOS and
	/// FACEBOOK are never returned here. The result is null if the chosen block was absent.
	/// </summary>
	public InappShopV3_Product GetProduct()
	{
		InappShopV3_Product product = null;

		if (Network.Instance.GetAndroidPaymentType () == ANDROID_PAYMENT_TYPE.WECHAT) 
		{
			product = WECHAT;
		} 
		else 
		{
			product = Android;
		}

		return product;
	}
}

public class InappShopV3_Product
{
	public string PID{get; private set;}
	public int GemCount{get; private set;}
	public int ConyCount{get; private set;}
	public int TiaraCount{get; private set;}
	public int EnergyTime{get; private set;}
	public string DisplayPrice{get; private set;}
	public float PayPrice{get; private set;} // 결제 할 화폐단위
	public float Price{get; private set;} // 유알 전송용 화폐단위
	public string PaymentCode{get; private set;}

	/// <summary>
	/// Puts one currency sign before the formatted DisplayPrice when the payment type is WECHAT and
	/// "$ " otherwise.
	/// </summary>
	public string GetDisplayPrice()
	{
		string str = string.Empty;

		if (Network.Instance.GetAndroidPaymentType () == ANDROID_PAYMENT_TYPE.WECHAT) 
		{
			str = "Ұ " + DisplayPrice;
		} 
		else 
		{
			str = "$ " + DisplayPrice;
		}

		return str;
	}

	/// <summary>
	/// The display price string is read three times: once for DisplayPrice and once for PayPrice,
	/// while Price comes from "usd_price". Each parse throws on a non-numeric string.
	/// </summary>
	public InappShopV3_Product(BSONObject node)
	{
		PID = node["product_id"].stringValue;
		GemCount = node["gemcount"].int32Value;
		ConyCount = node["conycount"].int32Value;
		TiaraCount = node["tiaracount"].int32Value;
		EnergyTime = node["energytime"].int32Value;
		string display_price = node ["display_price"].stringValue;
		// The "0.##" format drops trailing zeros and keeps at most two decimals, so "4.990"
		// becomes "4.99", "5.00" becomes "5" and "1.5" stays "1.5". The separator follows the
		// current culture.
		DisplayPrice = string.Format ("{0:0.##}", float.Parse (display_price, CultureInfo.InvariantCulture));
		Price = Convert.ToSingle (node ["usd_price"].stringValue, CultureInfo.InvariantCulture);
		PayPrice = Convert.ToSingle (node ["display_price"].stringValue, CultureInfo.InvariantCulture);
		PaymentCode = node ["paymentcode"].stringValue;
	}

	public InappShopV3_Product(JSONNode node)
	{
		PID = node["product_id"].Value;
		GemCount = node["gemcount"].AsInt;
		ConyCount = node["conycount"].AsInt;
		TiaraCount = node["tiaracount"].AsInt;
		EnergyTime = node["energytime"].AsInt;
		string display_price = node ["display_price"].Value;
		double price = Convert.ToDouble (display_price, CultureInfo.InvariantCulture);
		DisplayPrice = string.Format ("{0:0.##}", price);
		PayPrice = Convert.ToSingle(node["display_price"].AsDouble);
		Price = Convert.ToSingle(node["usd_price"].AsDouble);
		PaymentCode = node ["paymentcode"].Value;
	}
}

/**
 * 인게임 상점 구조체 V3
 */
public class InGameItemV3
{
	public int OpenStage{get; private set;}
	public AreaItems AreaID{get; private set;}
	public InGameItems ItemID{get; private set;}
	public string Version{get; private set;}
	public string Icon{get; private set;}
	public string Name{get; private set;}
	public string Description1{get; private set;}
	public string Description2{get; private set;}
	public ShopItemEffectType ItemType{get; private set;}
	public InGameItems SP_ItemID{get; private set;}
	public RewardStruct Price{get; private set;}

	public bool IsBuy{get;private set;}
	/// <summary>
	/// Combines the item id name and the version with a colon, e.g. item Shield with version "2"
	/// gives "Shield:2".
	/// </summary>
	public string BuyID{get{return ItemID.ToString()+":"+Version;}}

	/// <summary>
	/// The open stage comes from the caller. Undefined area, item or sp_item names fall back to
	/// None.
	/// </summary>
	public InGameItemV3(BSONObject node, int open, Dictionary<string, Dictionary<string, string>> text)
	{
		OpenStage = open;
		AreaID = AreaItems.None;
		if(System.Enum.IsDefined(typeof(AreaItems), node["area_id"].stringValue))
			AreaID = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area_id"].stringValue);
		ItemID = InGameItems.None;
		if(System.Enum.IsDefined(typeof(InGameItems), node["item_id"].stringValue))
			ItemID = (InGameItems)System.Enum.Parse(typeof(InGameItems), node["item_id"].stringValue);
		Version = node["version"].stringValue;
		Icon = node["icon"].stringValue;
		// The text lookups use the raw "item_id" string, so they throw if that string is missing
		// from the table even when ItemID fell back to None.
		Name = text[node["item_id"].stringValue]["name"];
		Description1 = text[node["item_id"].stringValue]["description1"];
		Description2 = text[node["item_id"].stringValue]["description2"];
		ItemType = (ShopItemEffectType)node["item_type"].int32Value;
		SP_ItemID = InGameItems.None;
		if(System.Enum.IsDefined(typeof(InGameItems), node["sp_item"].stringValue))
			SP_ItemID = (InGameItems)System.Enum.Parse(typeof(InGameItems), node["sp_item"].stringValue);
		// RewardStruct receives the money type and the amount, in that order.
		Price = new RewardStruct(node["moneytype"].int32Value, node["price"].int32Value);
		IsBuy = false;
	}

	/// <summary>
	/// Only sets the flag; every item starts with IsBuy false.
	/// </summary>
	public void Buy(bool b)
	{
		IsBuy = b;
	}
}

/// <summary>
/// Holds one interior level row. Its numbers are kept as MemEnc byte arrays, and cost1 and cost2
/// are exposed as Coin and Gem.
/// </summary>
public class InteriorStruct
{
	InteriorItems m_id;
	byte[] m_lv;
	byte[] m_playtime;
	byte[] m_waittime;
	byte[] m_tipbonus;
	byte[] cost1;
	byte[] cost2;

	public InteriorStruct(BSONObject node)
	{
		// Enum.Parse throws if the id is not an InteriorItems name.
		m_id = (InteriorItems)System.Enum.Parse (typeof(InteriorItems), node["id"].stringValue);
		m_lv = MemEnc.SetInt(node["lv"].int32Value);
		m_playtime = MemEnc.SetInt(node["play_time"].int32Value);
		m_waittime = MemEnc.SetInt(node["wait_time"].int32Value);
		m_tipbonus = MemEnc.SetInt(node["tip_bonus"].int32Value);
		cost1 = MemEnc.SetInt(node["cost1"].int32Value);
		cost2 = MemEnc.SetInt(node["cost2"].int32Value);
	}

	public InteriorItems ID{get{return m_id;}}
	public int Lv{get{return MemEnc.GetInt(m_lv);}}
	public int PlayTime{get{return MemEnc.GetInt(m_playtime);}}
	public int WaitTime{get{return MemEnc.GetInt(m_waittime);}}
	public int TipBonus{get{return MemEnc.GetInt(m_tipbonus);}}
	public int Coin{get{return MemEnc.GetInt(cost1);}}
	public int Gem{get{return MemEnc.GetInt(cost2);}}

	public override string ToString()
	{
		JSONClass temp = new JSONClass();
		temp.Add("ID", ID.ToString());
		temp.Add("Lv", Lv.ToString());
		temp.Add("PlayTime", PlayTime.ToString());
		temp.Add("WaitTime", WaitTime.ToString());
		temp.Add("TipBonus", TipBonus.ToString());
		temp.Add("Cost1", Coin.ToString());
		temp.Add("Cost2", Gem.ToString());
		return temp.ToString();
	}
}

/// <summary>
/// Holds one intro scene step: its number, type, effect and an optional line of text.
/// </summary>
public class IntroScene
{
	byte[] m_ID;
	byte[] m_Type;
	string m_Text;
	byte[] m_Effect;

	public IntroScene(BSONObject node)
	{
		m_ID = MemEnc.SetInt(node["no"].int32Value);
		m_Type = MemEnc.SetInt(node["type"].int32Value);
		m_Effect = MemEnc.SetInt(node["effect"].int32Value);

		// Scenes without a "text" key get an empty string rather than null.
		if(node.ContainsKey("text"))
			m_Text = node["text"].stringValue;
		else
			m_Text = string.Empty;
	}

	public int ID{get{return MemEnc.GetInt(m_ID);}}
	public int Type{get{return MemEnc.GetInt(m_Type);}}
	public string Text{get{return m_Text;}}
	public int Effect{get{return MemEnc.GetInt(m_Effect);}}
}
