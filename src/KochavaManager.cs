/*
 * Sends analytics events to the Kochava tracker through one shared component that the Instance
 * property finds in the scene or creates. Init must run first: it picks the app GUID and log level
 * from the build's compile mode, then starts the tracker. SendEvent adds the player's currencies,
 * friend count and worn costume IDs to the caller's dictionary before serializing it to JSON,
 * while SendRetention and SendPurchase send their data without those fields. The name helpers
 * build the label strings that go into these events.
 */
using System.Collections.Generic;
using UnityEngine;

internal enum MAIL_TAP_KIND
{
	Mail,
	Message,
	Max
}
public class KochavaManager : MonoBehaviour
{
	private static KochavaManager _Instance = null;

	public int UseCoin;

	public int UseTiara;

	public string UseVitamin = string.Empty;

	public static KochavaManager Instance
	{
		get
		{
			// Unity's overloaded bool check means a destroyed instance also counts as missing, so
			// it is looked up again.
			if (!_Instance)
			{
				_Instance = Object.FindObjectOfType(typeof(KochavaManager)) as KochavaManager;
				if (!_Instance)
				{
					GameObject gameObject = new GameObject("KochavaManager");
					_Instance = (gameObject.AddComponent(typeof(KochavaManager)) as KochavaManager);
					// Only a component created here is kept across scene loads; one found in the
					// scene keeps its own lifetime.
					Object.DontDestroyOnLoad(gameObject);
				}
			}
			return _Instance;
		}
	}

	public void Init()
	{
		string aPPGUIDWithGlobal = GetAPPGUIDWithGlobal();
		// Both branches set the same GUID, which GetAPPGUIDWithGlobal already chose by compile
		// mode; only the log level differs.
		if (Network.Instance.GetCompile() == COMPILE.PRODUCT)
		{
			Kochava.Tracker.Config.SetAppGuid(aPPGUIDWithGlobal);
			Kochava.Tracker.Config.SetLogLevel(Kochava.DebugLogLevel.none);
		}
		else
		{
			Kochava.Tracker.Config.SetAppGuid(aPPGUIDWithGlobal);
			Kochava.Tracker.Config.SetLogLevel(Kochava.DebugLogLevel.info);
		}
		// Runs after the Config calls so that the tracker starts with that GUID and log level.
		Kochava.Tracker.Initialize();
	}

	private string GetAPPGUIDWithGlobal()
	{
		string result = string.Empty;
		if (Network.Instance.GetCompile() == COMPILE.PRODUCT)
		{
			result = "YOUR_KOCHAVA_APP_GUID_GLOBAL";
		}
		else
		{
			result = "YOUR_KOCHAVA_APP_GUID_GLOBAL_TEST";
		}
		return result;
	}

	private string GetAPPGUIDWithKakao()
	{
		string result = string.Empty;
		if (Network.Instance.GetCompile() == COMPILE.PRODUCT)
		{
			result = "YOUR_KOCHAVA_APP_GUID_KAKAO";
		}
		else
		{
			result = "YOUR_KOCHAVA_APP_GUID_KAKAO_TEST";
		}
		return result;
	}

	public void SendEvent(string EventName, Dictionary<string, object> dicLog)
	{
		try
		{
			dicLog.Add("LOGTM", Extern.GetCurTime());
			dicLog.Add("GAMEID", ModelManager.Instance.GetUserData().UserID);
			dicLog.Add("FB", FacebookSDKManager.Instance.Login);
			dicLog.Add("Freind_CNT", FacebookSDKManager.Instance.myFriendDic.Count);
			dicLog.Add("Coin", ModelManager.Instance.GetUserData().Coin);
			dicLog.Add("Gem", ModelManager.Instance.GetUserData().Gem);
			dicLog.Add("Ticket", ModelManager.Instance.GetUserData().Ticket);
			dicLog.Add("Vitamin", ModelManager.Instance.GetUserData().Energy);
			dicLog.Add("Tiara", ModelManager.Instance.GetUserData().Tiara);
			dicLog.Add("Hair", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID);
			dicLog.Add("Eye", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID);
			dicLog.Add("Body", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID);
			dicLog.Add("Shoulder", ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID);
			string json = JsonFx.Json.JsonWriter.Serialize(dicLog);
			Kochava.Tracker.SendEvent(EventName, json);
		}
		catch
		{
		}
	}

	public void SendRetention(string EventName, Dictionary<string, object> dicLog)
	{
		// Unlike SendEvent, no player fields are added and exceptions reach the caller.
		string json = JsonFx.Json.JsonWriter.Serialize(dicLog);
		Kochava.Tracker.SendEvent(EventName, json);
	}

	public void SendPurchase(string PID, string ProductName, double Price)
	{
		Kochava.Event eventToSend = new Kochava.Event(Kochava.EventType.Purchase);
		eventToSend.orderId = PID;
		eventToSend.name = ProductName;
		eventToSend.price = Price;
		// The currency is always USD, whatever price scale the caller passes.
		eventToSend.currency = "USD";
		Kochava.Tracker.SendEvent(eventToSend);
	}

	public string GetContentName(AreaItems CurAreaItem)
	{
		string text = string.Empty;
		switch (CurAreaItem)
		{
		case AreaItems.A_0003:
			text = "STEAK";
			break;
		case AreaItems.A_0004:
			text = "SUSHI";
			break;
		case AreaItems.A_0001:
			text = "COFFEE";
			break;
		case AreaItems.A_0002:
			text = "PASTA";
			break;
		case AreaItems.A_0005:
			text = "DONUT";
			break;
		case AreaItems.A_0006:
			text = "CHINESE";
			break;
		case AreaItems.A_0007:
			text = "INDIAN";
			break;
		case AreaItems.A_0008:
			text = "TACO";
			break;
		case AreaItems.A_0009:
			text = "RAMEN";
			break;
		case AreaItems.A_0010:
			text = "KOREAN";
			break;
		case AreaItems.A_0011:
			text = "ICECREAM";
			break;
		case AreaItems.A_0012:
			text = "HAMBURGER";
			break;
		case AreaItems.A_0013:
			text = "SPANISH";
			break;
		case AreaItems.A_0014:
			text = "SEAFOOD";
			break;
		case AreaItems.A_0015:
			text = "VIETNAM";
			break;
		case AreaItems.A_0016:
			text = "BAKERY";
			break;
		case AreaItems.A_0017:
			text = "PIZZA";
			break;
		case AreaItems.A_0018:
			text = "PANCAKE";
			break;
		case AreaItems.A_0019:
			text = "BARBECUE";
			break;
		}
		// Master mode wins over ranking; for example, A_0003 in ranking mode gives "CHEF,STEAK".
		if (GameExtern.Instance.IsMasterMode)
		{
			text = "M_" + text;
		}
		else if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			text = "CHEF," + text;
		}
		return text;
	}

	public string GetSpecialStoreItemName(int Icon)
	{
		string text = string.Empty;
		// Icon 4 gives a remainder of 1 and so "F_T ". A negative Icon gives a negative remainder,
		// matches no case and returns an empty string.
		switch (Icon % 3)
		{
		case 1:
			text = "F_T ";
			break;
		case 2:
			text = "F_A ";
			break;
		case 0:
			text = "F_H ";
			break;
		}
		return text;
	}

	public string GetStartItemName(int ID)
	{
		string text = string.Empty;
		// Uses the same mod-3 mapping as the store names, but without the "F_" prefix, and also
		// keeps the trailing space.
		switch (ID % 3)
		{
		case 1:
			text = "T ";
			break;
		case 2:
			text = "A ";
			break;
		case 0:
			text = "H ";
			break;
		}
		return text;
	}
}
