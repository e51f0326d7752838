using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// The player's settings and account, kept encrypted in setting.dat, and what the notice file
/// tells about this app version (SetNotice): updates, review, shops, daily bonus, ads.
/// </summary>
public class GameSetting : MonoBehaviour {

	public const string VERSION = "4.5.0";

	public static GameSetting Instance
	{
		get {
			if( _instance == null ) {
				_instance = FindObjectOfType( typeof(GameSetting) ) as GameSetting;
			}

			if( _instance == null ) {
				GameObject sobj = new GameObject( "GameSetting" );
				_instance = sobj.AddComponent( typeof(GameSetting) ) as GameSetting;
				DontDestroyOnLoad(sobj);
				_instance.LoadSetting();
			}

			return _instance;
		}
	}
	private static GameSetting _instance = null;

	/// <summary>
	/// "4.5.0" gives 40500.
	/// </summary>
	public static int GetVersion()
	{
		string[] v = VERSION.Split('.');
		return int.Parse(v[0]) * 10000 + int.Parse(v[1]) * 100 + int.Parse(v[2]);
	}

	public static string GetOSVersion()
	{
		return Environment.OSVersion.VersionString;
	}

	//*-------------------------------------------------------------
	// Saved in setting.dat

	public LOGIN_PLATFORMS m_LoginPlatforms = LOGIN_PLATFORMS.NONE;
	public string UserID { get; private set; }
	public string PlatformID { get; private set; }
	public string Email { get; set; }
	public bool GuestLogin { get; set; }
	public bool LogOut { get; set; }
	public bool MissMatchEmail { get; set; }
	public bool TermsLogin { get; set; }
	public bool CheckTerms { get; set; }
	public bool CheckPrivacy { get; set; }
	public bool ShowPermission { get; set; }
	public bool ShowSecondIntro { get; set; }
	public bool ShowFirstTutorial { get; set; }
	public bool ShowSecondTutorial { get; set; }
	public bool AlertMsgOfSecondWorld { get; set; }
	public WORLD CurWorld { get; private set; }
	public string Token { get; private set; }
	public bool Push { get; set; }
	public bool NightPush { get; set; }
	public int Music { get; set; }
	public int Sound { get; set; }
	// Game notices hidden, each with the day it was hidden on (yyyy-MM-dd).
	private Dictionary<string, string> m_GameNoticeIDs = new Dictionary<string, string>();

	//*-------------------------------------------------------------
	// This run only

	public bool IsNew { get; private set; }
	public string GoogleAccount { get; set; }
	public string ADID { get; set; }
	public bool BlackList { get; private set; }
	public bool UnLink { get; private set; }
	public DateTime UnlinkTime { get; private set; }

	//	From the notice file
	public bool Review { get; private set; }
	public bool TestServer { get; private set; }
	public string StoreUrl { get; private set; } = string.Empty;
	public bool EventShop { get; private set; }
	public DateTime EventStartDate { get; private set; }
	public DateTime EventEndDate { get; private set; }
	public Dictionary<int, JSONNode> EventShopDic = new Dictionary<int, JSONNode>();
	public JSONNode SeasonShop { get; private set; }
	public JSONNode WelcomeShop { get; private set; }
	public JSONNode ComeBackShop { get; private set; }
	private JSONNode m_Notice = new JSONClass();

	/// <summary>
	/// The LOGO scene also starts Config; later scenes start a new sign-in, so the server's
	/// answers of the last one are forgotten.
	/// </summary>
	public void Init(SCENE scene)
	{
		if (scene == SCENE.LOGO)
			Config.Instance.Init();
		BlackList = false;
		UnLink = false;
	}

	/// <summary>
	/// Keys of the notice file: latest_version and required_version (GetVersion numbers),
	/// store_url, review, test_server, ads_module, event_shop (a list of {start_date, end_date,
	/// products}), season_shop, welcome_shop, comeback_shop and daily_bonus (a list of
	/// {money_type, money_amount}, one a day).
	/// </summary>
	public void SetNotice(JSONNode notice)
	{
		m_Notice = notice ?? new JSONClass();
		Review = m_Notice["review"].AsBool;
		TestServer = m_Notice["test_server"].AsBool;
		StoreUrl = m_Notice["store_url"].Value;
		SeasonShop = ObjectOrNull(m_Notice["season_shop"]);
		WelcomeShop = ObjectOrNull(m_Notice["welcome_shop"]);
		ComeBackShop = ObjectOrNull(m_Notice["comeback_shop"]);
	}

	static JSONNode ObjectOrNull(JSONNode node)
	{
		return (node is JSONClass) ? node : null;
	}

	public UPDATE_STATE CheckUpdate()
	{
		if (m_Notice["required_version"].AsInt > GetVersion())
			return UPDATE_STATE.UPDATE_SHOP;
		if (m_Notice["latest_version"].AsInt > GetVersion())
			return UPDATE_STATE.PLAY_GAME;
		return UPDATE_STATE.NONE;
	}

	public bool CheckAdsModule()
	{
		return m_Notice["ads_module"].AsBool;
	}

	/// <summary>
	/// Takes the first event shop of the notice that is open now.
	/// </summary>
	public void SelectEventShop()
	{
		EventShop = false;
		EventShopDic.Clear();
		JSONArray shops = m_Notice["event_shop"] as JSONArray;
		if (shops == null)
			return;

		DateTime now = Extern.GetCurTime();
		for (int i = 0; i < shops.Count; i++)
		{
			DateTime start = DateTime.Parse(shops[i]["start_date"].Value);
			DateTime end = DateTime.Parse(shops[i]["end_date"].Value);
			if (now < start || end < now)
				continue;

			EventShop = true;
			EventStartDate = start;
			EventEndDate = end;
			JSONArray products = shops[i]["products"].AsArray;
			for (int j = 0; products != null && j < products.Count; j++)
			{
				EventShopDic[j + 1] = products[j];
			}
			return;
		}
	}

	/// <summary>
	/// A day the notice gives no bonus for gets none (amount 0).
	/// </summary>
	public DailyBonusStruct GetBonus(int day)
	{
		JSONArray bonus = m_Notice["daily_bonus"] as JSONArray;
		if (bonus != null && day < bonus.Count)
			return new DailyBonusStruct(day, bonus[day]);
		return new DailyBonusStruct(day, new JSONClass());
	}

	//*-------------------------------------------------------------
	// Account

	/// <summary>
	/// Kept with every '-' as '0', the form the server's id is compared in.
	/// </summary>
	public void SetUserID(string id)
	{
		UserID = id.Replace('-', '0');
		SaveSetting();
	}

	public void ClearUserID()
	{
		UserID = string.Empty;
		SaveSetting();
	}

	public void SetPlatformID(string id)
	{
		PlatformID = id;
		SaveSetting();
	}

	public void SetLoginPlatform(LOGIN_PLATFORMS platform)
	{
		m_LoginPlatforms = platform;
		SaveSetting();
	}

	public void SetCurWorld(WORLD world)
	{
		CurWorld = world;
		SaveSetting();
	}

	/// <summary>
	/// true once the title has signed in (a mismatch is then settled); false makes the next
	/// title ask for the sign-in again.
	/// </summary>
	public void ReleaseCheck(bool release)
	{
		LogOut = !release;
		if (release)
			MissMatchEmail = false;
		SaveSetting();
	}

	public void SetBlackList(JSONNode node)
	{
		BlackList = true;
	}

	public void SetUnLink(JSONNode node)
	{
		UnLink = true;
		DateTime time;
		UnlinkTime = DateTime.TryParse(node["unlink_time"].Value, out time) ? time : Extern.GetCurTime();
	}

	public void CancelUnLink()
	{
		UnLink = false;
		// The sign-in the server refused is made again from the title.
		Extern.GoTitleScene();
	}

	//*-------------------------------------------------------------
	// Push

	public void SetToken(string token)
	{
		Token = token;
		SaveSetting();
	}

	/// <summary>
	/// The server's push choices, "Y" or "N" as the push registration sends them.
	/// </summary>
	public void SetPush(JSONNode push)
	{
		Push = push["allowPush"].Value.Equals("Y");
		NightPush = push["allowNight"].Value.Equals("Y");
	}

	//*-------------------------------------------------------------
	// Game notices the player chose not to see again that day

	public bool IsGameNoticeID(string id)
	{
		string day;
		return m_GameNoticeIDs.TryGetValue(id, out day) && day == Extern.GetCurTime().ToString("yyyy-MM-dd");
	}

	public void SaveGameNoticeID(string id)
	{
		m_GameNoticeIDs[id] = Extern.GetCurTime().ToString("yyyy-MM-dd");
		SaveSetting();
	}

	//*-------------------------------------------------------------
	// File

	/// <summary>
	/// Forgets the account and the settings, as on a new install.
	/// </summary>
	public void Clear()
	{
		Extern.DeleteFile(Extern.GetFilePath("setting.dat"));
		LoadSetting();
	}

	void LoadSetting()
	{
		string fpath = Extern.GetFilePath("setting.dat");
		IsNew = !Extern.GetFileExists(fpath);
		JSONNode j = new JSONClass();
		if (!IsNew)
		{
			try
			{
				j = JSONNode.Parse(Crypt.DecryptRJ256FromKey(Extern.LoadFile(fpath), Extern.SAVE_KEY, Extern.SAVE_IV));
			}
			catch
			{
				j = null;
			}
			if (!(j is JSONClass))
			{
				j = new JSONClass();
				IsNew = true;
			}
		}

		UserID = j["user_id"].Value;
		PlatformID = j["platform_id"].Value;
		Email = j["email"].Value;
		m_LoginPlatforms = IsNew ? LOGIN_PLATFORMS.NONE : (LOGIN_PLATFORMS)j["login_platform"].AsInt;
		GuestLogin = j["guest_login"].AsBool;
		LogOut = j["logout"].AsBool;
		MissMatchEmail = j["missmatch_email"].AsBool;
		TermsLogin = j["terms_login"].AsBool;
		CheckTerms = j["check_terms"].AsBool;
		CheckPrivacy = j["check_privacy"].AsBool;
		ShowPermission = j["show_permission"].AsBool;
		ShowSecondIntro = j["show_second_intro"].AsBool;
		ShowFirstTutorial = j["show_first_tutorial"].AsBool;
		ShowSecondTutorial = j["show_second_tutorial"].AsBool;
		AlertMsgOfSecondWorld = j["alert_second_world"].AsBool;
		CurWorld = (WORLD)j["world"].AsInt;
		Token = j["token"].Value;
		Push = IsNew || j["push"].AsBool;
		NightPush = IsNew || j["night_push"].AsBool;
		Music = IsNew ? 1 : j["music"].AsInt;
		Sound = IsNew ? 1 : j["sound"].AsInt;
		m_GameNoticeIDs.Clear();
		JSONNode ids = j["game_notice"];
		foreach (string id in ids.Keys)
		{
			m_GameNoticeIDs[id] = ids[id].Value;
		}
	}

	public void SaveSetting()
	{
		JSONClass json = new JSONClass();
		json["user_id"] = UserID;
		json["platform_id"] = PlatformID;
		json["email"] = Email;
		json["login_platform"] = ((int)m_LoginPlatforms).ToString();
		json["guest_login"] = GuestLogin.ToString();
		json["logout"] = LogOut.ToString();
		json["missmatch_email"] = MissMatchEmail.ToString();
		json["terms_login"] = TermsLogin.ToString();
		json["check_terms"] = CheckTerms.ToString();
		json["check_privacy"] = CheckPrivacy.ToString();
		json["show_permission"] = ShowPermission.ToString();
		json["show_second_intro"] = ShowSecondIntro.ToString();
		json["show_first_tutorial"] = ShowFirstTutorial.ToString();
		json["show_second_tutorial"] = ShowSecondTutorial.ToString();
		json["alert_second_world"] = AlertMsgOfSecondWorld.ToString();
		json["world"] = ((int)CurWorld).ToString();
		json["token"] = Token;
		json["push"] = Push.ToString();
		json["night_push"] = NightPush.ToString();
		json["music"] = Music.ToString();
		json["sound"] = Sound.ToString();
		JSONClass ids = new JSONClass();
		foreach (string id in m_GameNoticeIDs.Keys)
		{
			ids[id] = m_GameNoticeIDs[id];
		}
		json["game_notice"] = ids;

		Extern.SaveFile(Extern.GetFilePath("setting.dat"), Crypt.EncryptRJ256FromKey(json.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
	}
}
