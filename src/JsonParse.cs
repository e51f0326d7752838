/*
 * Loads the game's static data tables at startup and serves them through typed lookup methods.
 * InitJsonParse first unpacks a zip of base64-encoded BSON files into memory. A self-restarting
 * coroutine then runs fourteen loaders, one per step, each reading its file through Read (zip
 * entry first, else a file on disk) and often falling back to a Resources copy through
 * ReadBSONData. Loaders fill private dictionaries that later loaders and the getters read, so step
 * order matters: the language step's text feeds items, guests, shops and quests, and its messages
 * feed the scenario step. Stage data is loaded lazily per area on first request, and LoadShop and
 * LoadStages are public and sit outside the coroutine sequence. A loader that finds an empty file
 * calls LoadFail, which shows a popup that quits the app and clears IsDone.
 */
using UnityEngine;
using System;
using System.Linq;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Kernys.Bson;
using ICSharpCode.SharpZipLib.Zip;


public class JsonParse: MonoBehaviour
{
	/// <summary>
	/// Cached by Instance, but that getter overwrites it with a fresh scene search on every access.
	/// </summary>
	private static JsonParse _instance = null;
	/// <summary>
	/// Starts true and is only ever set to false, by LoadFail; nothing in this class sets it back.
	/// </summary>
	private bool m_IsDone = true;
	public string m_TubeUrl;
	public string m_YoukuUrl;
	/// <summary>
	/// Index of the next loader step for LoadStaticFile; starts at 0 and rises by one per finished
	/// step until it reaches 14.
	/// </summary>
	int m_FileCnt;

	/// <summary>
	/// Item index entries keyed by their item_index BSON key. The GetItemInfo overloads for bowls,
	/// machines, stuff, tables and interiors look them up by enum name, so those keys must match
	/// the enum names.
	/// </summary>
	private Dictionary<string, ItemStruct> _m_item = new Dictionary<string, ItemStruct>();
	/// <summary>
	/// Localized text by id, each holding "name", "description1" and "description2". It is passed
	/// into many struct constructors, so it must be filled before those loaders run.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> m_text = new Dictionary<string, Dictionary<string, string>>();
	private Dictionary<AreaItems, AreaStructV2> m_areav2 = new Dictionary<AreaItems, AreaStructV2>();
	private Dictionary<GuestItems, GuestStruct> m_guest = new Dictionary<GuestItems, GuestStruct>();
	/// <summary>
	/// The six upgrade tables share one shape: item id, then level, then entry. InitDictionary
	/// picks which table an entry lands in from its function id.
	/// </summary>
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Operation = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Slot = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Price = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Playtime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Waittime = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<string, Dictionary<int, UpgradeStruct>> m_upgrade_Bonus = new Dictionary<string, Dictionary<int, UpgradeStruct>>();
	private Dictionary<ProductItems, ProductStruct> m_bowlimage = new Dictionary<ProductItems, ProductStruct>();
	/// <summary>
	/// Products grouped by bowl. LoadBowlImage gives every BowlItems value a list, so GetRecipe
	/// never misses here.
	/// </summary>
	private Dictionary<BowlItems, List<ProductStruct>> m_makebowlimage = new Dictionary<BowlItems, List<ProductStruct>>();
	private Dictionary<GoodsItems, GoodsStruct> m_goods = new Dictionary<GoodsItems, GoodsStruct>();
	/// <summary>
	/// Goods grouped by the bowl they name, with BowlItems.None when they name none. Only bowls
	/// that some goods entry names get a list.
	/// </summary>
	private Dictionary<BowlItems, List<GoodsStruct>> m_makegoods = new Dictionary<BowlItems, List<GoodsStruct>>();
	private Dictionary<MachineItems, List<MachineTable>> m_machinetable = new Dictionary<MachineItems, List<MachineTable>>();

	/// <summary>
	/// Areas whose stage data LoadStageLevel has already tried to load, whether or not the load
	/// succeeded.
	/// </summary>
	private List<AreaItems> m_LoadedStageLevel = new List<AreaItems>();
	/// <summary>
	/// Normal-mode stages by area, then stage number. The per-area tables here and in the three
	/// fields below are created by LoadStages; LoadStage only fills them.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<int, StageStruct>> m_stages = new Dictionary<AreaItems, Dictionary<int, StageStruct>>();
	private Dictionary<AreaItems, Dictionary<int, StageStruct>> m_masters = new Dictionary<AreaItems, Dictionary<int, StageStruct>>();
	private Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>> m_orders = new Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>>();
	private Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>> m_masterorders = new Dictionary<AreaItems, Dictionary<int, List<OrderStruct>>>();
	private Dictionary<MachineItems, NamingRule> m_naming = new Dictionary<MachineItems, NamingRule>();
	private Dictionary<int, DailyBonusStruct> m_dailyBonus = new Dictionary<int, DailyBonusStruct>();

	private Dictionary<AreaItems, Dictionary<int, InGameItemV3>> m_ingamev3_unlimit = new Dictionary<AreaItems, Dictionary<int, InGameItemV3>>();
	private Dictionary<AreaItems, Dictionary<int, InGameItemV3>> m_ingamev3_normal = new Dictionary<AreaItems, Dictionary<int, InGameItemV3>>();
	private Dictionary<AreaItems, Dictionary<int, InGameItemV3>> m_ingamev3_master = new Dictionary<AreaItems, Dictionary<int, InGameItemV3>>();
	private Dictionary<AreaItems, Dictionary<int, InGameItemV3>> m_ingamev3_ranking = new Dictionary<AreaItems, Dictionary<int, InGameItemV3>>();
	/// <summary>
	/// Every in-game item from the four per-mode tables, grouped by SP_ItemID so that a sale change
	/// reaches every copy.
	/// </summary>
	private Dictionary<InGameItems, List<InGameItemV3>> m_ingamev3_ItemAll = new Dictionary<InGameItems, List<InGameItemV3>>();

	private Dictionary<AreaItems, List<PictureBook>> m_picturebook = new Dictionary<AreaItems, List<PictureBook>>();
	private Dictionary<GoodsItems, List<TutorialStruct>> m_tutorial = new Dictionary<GoodsItems, List<TutorialStruct>>();
	private Dictionary<string, List<TutorialStruct>> m_ui_tutorial = new Dictionary<string, List<TutorialStruct>>();
	private Dictionary<string, string> m_MopubKeyDic = new Dictionary<string, string>();

	private Dictionary<LocalMailID, LocalMailStruct> m_LocalMail = new Dictionary<LocalMailID, LocalMailStruct>();
	/// <summary>
	/// Local mails grouped by the SHA1 hash of Case, Area and Trigger concatenated, which is the
	/// same string FindLocalMail builds.
	/// </summary>
	private Dictionary<string, List<LocalMailStruct>> m_LocalMailHash = new Dictionary<string, List<LocalMailStruct>>();
	private Dictionary<string, MailStruct> m_NoticeMail = new Dictionary<string, MailStruct>();
	/// <summary>
	/// Message texts by id. A key holds either one string or several alternatives that GetMessage
	/// picks from at random.
	/// </summary>
	private Dictionary<string, List<string>> m_Message = new Dictionary<string, List<string>>();

	private Dictionary<PowerBallItems, int> m_PowerBallV2Price = new Dictionary<PowerBallItems, int>();
	private Dictionary<PowerBallItems, KeyValuePair<MoneyTypes, int>> m_PowerBallV2Reward = new Dictionary<PowerBallItems, KeyValuePair<MoneyTypes, int>>();

	private Dictionary<int, InappShopV3> m_GemShopV3 = new Dictionary<int, InappShopV3>();
	private Dictionary<int, InappShopV3> m_CoinShopV3 = new Dictionary<int, InappShopV3>();
	private Dictionary<int, InappShopV3> m_TiaraShopV3 = new Dictionary<int, InappShopV3>();
	private Dictionary<int, InappShopV3> m_PackageShopV3 = new Dictionary<int, InappShopV3>();
	private Dictionary<int, InappShopV3> m_EventShopV3 = new Dictionary<int, InappShopV3>();
	private Dictionary<AreaItems, InappShopV3> m_StartPackageV3 = new Dictionary<AreaItems, InappShopV3>();
	private ConditionInappShopV3 m_SeasonShopV3 = new ConditionInappShopV3();
	private ConditionInappShopV3 m_WelcomeShopv3 = new ConditionInappShopV3();
	private ConditionInappShopV3 m_ComeBackShopv3 = new ConditionInappShopV3();

	private Dictionary<int, EnergyShop> m_EnergyShopV2 = new Dictionary<int, EnergyShop>();
	private Dictionary<int, ProductShop> m_ProductShopV2 = new Dictionary<int, ProductShop>();

	private Dictionary<SettingType, int> m_Setting = new Dictionary<SettingType, int>();
	private List<SystemLanguageEx> m_SupportLanguages = new List<SystemLanguageEx>();
	/// <summary>
	/// Device model strings from noti_phone, stored as both key and value; only the key is checked.
	/// </summary>
	private Dictionary<string, string> m_NotiPhoneDic = new Dictionary<string, string>();
	private Dictionary<AreaItems, CollaboEvent> m_CollaboDic = new Dictionary<AreaItems, CollaboEvent>();

	private Dictionary<GuestItems, int> m_QuestTriggerMaxCount = new Dictionary<GuestItems, int>();
	private Dictionary<GuestItems, List<GuestQuestItems>> m_QuestTrigger = new Dictionary<GuestItems, List<GuestQuestItems>>();
	private Dictionary<GuestQuestItems, GuestQuestStruct> m_QuestStruct = new Dictionary<GuestQuestItems, GuestQuestStruct>();

	private Dictionary<string, List<IntroScene>> m_IntroScene = new Dictionary<string, List<IntroScene>>();
	private Dictionary<AreaItems, List<int>> m_ShowFaceBookShareStage = new Dictionary<AreaItems, List<int>>();
	private Dictionary<AreaItems, List<string>> m_SpecialGuest = new Dictionary<AreaItems, List<string>>();
	/// <summary>
	/// Multipliers by platform (as int) and area. A platform absent from platform_correction gets 1
	/// for every area.
	/// </summary>
	private Dictionary<int, Dictionary<AreaItems, double>> m_PlatformPlayTimeCorrection = new Dictionary<int, Dictionary<AreaItems, double>>();
	private Dictionary<int, Dictionary<AreaItems, double>> m_PlatformWaitTimeCorrection = new Dictionary<int, Dictionary<AreaItems, double>>();

	private Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>> m_CostumeV2 = new Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>>();
	private Dictionary<CostumeParts, Dictionary<int, CostumeDisplayV2>> m_CostumeDisplayV2 = new Dictionary<CostumeParts, Dictionary<int, CostumeDisplayV2>>();
	private Dictionary<string, CostumeDisplayV2> m_CostumeDisplayID = new Dictionary<string, CostumeDisplayV2>();
	private Dictionary<EpisodeTypes, EpisodeStruct> m_EpisodeStruct = new Dictionary<EpisodeTypes, EpisodeStruct>();
	private Dictionary<StoryTypes, StoryStruct> m_StoryStruct = new Dictionary<StoryTypes, StoryStruct>();
	private Dictionary<StoryTypes, Dictionary<int, StoryScript>> m_StoryScript = new Dictionary<StoryTypes, Dictionary<int, StoryScript>>();

	private Dictionary<string, string> m_PrivacyPolicy = new Dictionary<string, string>();
	private List<KeyValuePair<string, string>> m_PrivacyPolicyLinks = new List<KeyValuePair<string, string>>();

	/// <summary>
	/// Raw bytes of each zip entry by entry name, filled by UnzipFile and checked by Read before it
	/// tries the disk.
	/// </summary>
	private Dictionary<string, byte[]> staticfilecontent = new Dictionary<string, byte[]>();

	/// <summary>
	/// Prefix put before every file name. Nothing in this class changes it from empty.
	/// </summary>
	private string m_FilePath = string.Empty;
	public JsonParse()
	{
	}
	private Dictionary<string, ItemStruct> m_item
	{
		get
		{
			return _m_item;
		}
		set
		{
			_m_item = value;
		}
	}

	/// <summary>
	/// Runs FindObjectOfType on every access, so each call searches the scene. When no JsonParse
	/// exists it creates a GameObject named "JsonParse", marks it DontDestroyOnLoad and adds the
	/// component. An instance found in the scene is not marked persistent here.
	/// </summary>
	public static JsonParse Instance
	{
		get
		{
			_instance = FindObjectOfType(typeof(JsonParse)) as JsonParse;
			if (_instance == null)
			{
				GameObject obj = new GameObject("JsonParse");
				DontDestroyOnLoad(obj);
				_instance = obj.AddComponent(typeof(JsonParse)) as JsonParse;
			}
			return _instance;
		}
	}

	public Dictionary<string, Dictionary<string, string>> GetLanguageText()
	{
		return m_text;
	}

	/// <summary>
	/// Must run once per instance. UnzipFile fills staticfilecontent before any loader calls Read,
	/// and a second run would hit Dictionary.Add on keys already present and throw.
	/// </summary>
	public void InitJsonParse()
	{
		UnzipFile();
		StartCoroutine("LoadStaticFile");
	}

	/// <summary>
	/// Runs loader number m_FileCnt, then starts a new copy of itself for the next step.
	/// </summary>
	IEnumerator LoadStaticFile()
	{
		bool ret = false;
		DateTime ss = DateTime.Now;

		// Order matters. Setting runs first because it hands the supported languages to Config
		// before the language step reads Config.Instance.LANGUAGE. Language runs second because it
		// fills m_text and m_Message, which later loaders read.
		switch (m_FileCnt)
		{
			case 0: ret = LoadSetting();        break;
			case 1: ret = LoadLangauge();       break;
			case 2: ret = LoadItem();           break;
			case 3: ret = LoadUpgradeTable();   break;
			case 4: ret = LoadMachineTable();   break;
			case 5: ret = LoadGoods();          break;
			case 6: ret = LoadBowlImage();      break;
			case 7: ret = LoadInGameItems();    break;
			case 8: ret = LoadPowerBall();      break;
			case 9: ret = LoadQuest();          break;
			case 10: ret = LoadCostume();       break;
			case 11: ret = LoadCostumeDisplay();break;
			case 12: ret = LoadScenario();		break;
			case 13: ret = LoadPolicy();		break;
			default: break;
		}

		// Yields at least one frame per step. A loader that returned false keeps this loop
		// yielding every frame, so the sequence stops at that step while LoadFail's popup is
		// shown.
		do
		{
			yield return null;
		}
		while (!ret);


		int max_file = 0;
		max_file = 14;

		// Steps run 0 to 13, and progress is the integer percent of finished steps. After step 0,
		// m_FileCnt is 1 and 1*100/14 gives 7; after step 12 it is 13 and gives 92. Once it
		// reaches 14, no percent is sent and DoneLoadStaticFile is called instead.
		if (++m_FileCnt <= max_file - 1)
		{
			GlobalTitleManager.Instance.UpdateFileLoadPercent(m_FileCnt * 100 / max_file);
			StartCoroutine("LoadStaticFile");
		}
		else
		{
			GlobalTitleManager.Instance.DoneLoadStaticFile();
		}
	}

	/// <summary>
	/// Stays true unless some loader has called LoadFail.
	/// </summary>
	public bool IsDone
	{
		get
		{
			return m_IsDone;
		}
	}

    /// <summary>
    /// Reads every named zip entry fully into memory, 516 bytes at a time, and stores it under its
    /// entry name. Setting DefaultCodePage to UTF-8 makes entry names decode as UTF-8 so they match
    /// the names Read builds. A duplicate entry name makes Add throw, and any failure, including a
    /// missing zip, is rethrown wrapped as "Error unzipping file".
    /// </summary>
    private void UnzipFile()
    {
		ZipConstants.DefaultCodePage = System.Text.Encoding.UTF8.CodePage;

		string localFileName = ("MySource_StaticFiles.zip");
        string strFilePath = Extern.GetFilePath(m_FilePath+localFileName);
        try
        {
            Stream s = File.OpenRead(strFilePath);

            using (ZipInputStream zipStream = new ZipInputStream(s))
            {
                ZipEntry theEntry;

                while ((theEntry = zipStream.GetNextEntry()) != null)
                {
                    string directoryName = theEntry.Name;

                    if (directoryName != string.Empty)
                    {
                        int size = 516;
                        byte[] data = new byte[516];
                        using (MemoryStream memory=new MemoryStream())
                        {
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends this
                                // copy loop.
                                size = zipStream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    memory.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }


                            staticfilecontent.Add(directoryName, memory.ToArray());
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            throw new Exception("Error unzipping file", e);
        }
    }
	/// <summary>
	/// Appends ".txt" and prefers the in-memory zip entry with that exact name; otherwise it loads
	/// the file from disk through Extern. Both sources hold base64 text that is decoded to bytes
	/// and parsed as BSON. Callers treat a result with no keys as failure and then fall back or
	/// call LoadFail.
	/// </summary>
	private BSONObject Read(string filePath)
	{
		filePath += ".txt";
        BSONObject obj = new BSONObject();
        if (staticfilecontent.ContainsKey(filePath))
        {
            byte[] bson_data = staticfilecontent[filePath];
            string str = System.Text.Encoding.UTF8.GetString(bson_data);
            byte[] decoded = Convert.FromBase64String(str);
            obj = SimpleBSON.Load(decoded);
        }
        else
        {
            filePath = Extern.GetFilePath(filePath);
            string bson = Extern.LoadFile(filePath);
            byte[] decoded = Convert.FromBase64String(bson);
            obj = SimpleBSON.Load(decoded);
        }
        return obj;
	}

	/// <summary>
	/// Fallback source: a base64 BSON TextAsset under Resources/Data with the given name and no
	/// extension.
	/// </summary>
	private BSONObject ReadBSONData(string fileName)
	{
		TextAsset asset = Resources.Load("Data/" + fileName) as TextAsset;
		byte[] bson = Convert.FromBase64String(asset.ToString());
		return SimpleBSON.Load(bson);
	}

	public void QuitApp()
	{
		Application.Quit();
	}
	/// <summary>
	/// Shows a localized OK box whose callback, QuitApp, closes the application, and clears IsDone.
	/// It does not throw, so callers return right after it.
	/// </summary>
	private void LoadFail()
	{
		GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), new PopupCallBackFunc(QuitApp));
		m_IsDone = false;
	}

	/// <summary>
	/// Step 0. Reads the setting file with no Resources fallback and fills the settings, ad keys,
	/// collabo events, video links, supported languages, notice phones, share stages, special
	/// guests and platform time corrections.
	/// </summary>
	private bool LoadSetting()
	{
		string localFileName = ("MySource_setting");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if (file.Count <= 0)
		{
			LoadFail();
			return false;
		}

		m_Setting.Add(SettingType.Database, file["database"].int32Value);
		m_Setting.Add(SettingType.FaceBookSendCoolTime, file["facebookgiftcool"].int32Value);
		m_Setting.Add(SettingType.FaceBookSendCount, file["facebookgiftcount"].int32Value);
		m_Setting.Add(SettingType.MaxEnergy, file["max_energy"].int32Value);
		m_Setting.Add(SettingType.EnergyChargingTime, file["energy_charing_time"].int32Value);
		m_Setting.Add(SettingType.MasterPerfectScore, file["master_perfect_score"].int32Value);
		m_Setting.Add(SettingType.MasterGoodScore, file["master_good_score"].int32Value);
		m_Setting.Add(SettingType.AdsCoolTime, file["ads_cool_time"].int32Value);
		m_Setting.Add(SettingType.SleepTime, file["honey_sleep_time"].int32Value);
		m_Setting.Add(SettingType.AdsOnOff, file["ads_onoff"].int32Value);

		// Only the "global" sub-object of "mopub" is read; its string values are stored by key for
		// GetMopubKey.
		BSONObject mopub = (file["mopub"]["global"] as BSONObject);

		foreach (string key in mopub.Keys)
		{
			m_MopubKeyDic.Add(key, (string)mopub[key]);
		}

		// 이벤트 정보
		BSONArray collabodata = (file["collabo"] as BSONArray);
		// When two collabo entries share an area, the first one is kept.
		for (int i = 0; i < collabodata.Count; i++)
		{
			CollaboEvent collab = new CollaboEvent((collabodata[i] as BSONObject));
			if (!m_CollaboDic.ContainsKey(collab.Area))
			{
				m_CollaboDic.Add(collab.Area, collab);
			}
		}

		m_YoukuUrl = file["video_url"].stringValue;
		m_TubeUrl = file["tube_url"].stringValue;

		BSONObject lang = (file["language"] as BSONObject);

		// Only the keys of "language" are used. Each must be a SystemLanguageEx name, or
		// Enum.Parse throws.
		foreach (string key in lang.Keys)
		{
			SystemLanguageEx ll = (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), key);
			m_SupportLanguages.Add(ll);
		}

		BSONArray noti_phone = (file["noti_phone"] as BSONArray);
		for (int i = 0; i < noti_phone.Count; i++)
		{
			m_NotiPhoneDic.Add(noti_phone[i].stringValue, noti_phone[i].stringValue);
		}

		//언어 설정
		Config.Instance.ApplySupportLanguage(m_SupportLanguages);

		// 페이스북 공유스테이지
		BSONObject s_share = (file["facebook_share"] as BSONObject);

		// Area keys not defined in AreaItems are skipped. Each value is an array of stage numbers
		// for IsShowFacebookShare.
		foreach (string key in s_share.Keys)
		{
			if (!Enum.IsDefined(typeof(AreaItems), key))
				continue;
			AreaItems eKey = (AreaItems)Enum.Parse(typeof(AreaItems), key);
			m_ShowFaceBookShareStage.Add(eKey, new List<int>());

			BSONArray data = (s_share[key] as BSONArray);
			for (int i = 0; i < data.Count; i++)
			{
				m_ShowFaceBookShareStage[eKey].Add((int)data[i]);
			}
		}

		BSONObject s_guest = (file["special_guest"] as BSONObject);

		foreach (string key in s_guest.Keys)
		{
			if (!Enum.IsDefined(typeof(AreaItems), key))
				continue;
			AreaItems eKey = (AreaItems)Enum.Parse(typeof(AreaItems), key);
			m_SpecialGuest.Add(eKey, new List<string>());

			BSONArray data = (s_guest[key] as BSONArray);
			for (int i = 0; i < data.Count; i++)
			{
				m_SpecialGuest[eKey].Add((string)data[i]);
			}
		}

		m_PlatformPlayTimeCorrection.Clear();

		BSONObject s_platform = (file["platform_correction"] as BSONObject);
		// Builds a full table: every Platforms value crossed with every AreaItems value except 0.
		// Each area's array holds the play-time factor at index DateType.PLAYTIME and the
		// wait-time factor at DateType.WAITTIME. Values are rounded to two decimals, so 1.234
		// becomes 1.23.
		foreach ( Platforms plat in Enum.GetValues(typeof(Platforms)) )
		{
			m_PlatformPlayTimeCorrection[(int)plat] = new Dictionary<AreaItems, double>();
			m_PlatformWaitTimeCorrection[(int)plat] = new Dictionary<AreaItems, double>();
			foreach ( AreaItems area in Enum.GetValues(typeof(AreaItems)) )
			{
				if ( (int)area == 0 )
					continue;

				if(s_platform.ContainsKey(plat.ToString()))
				{
					BSONArray data = (s_platform[plat.ToString()][area.ToString()] as BSONArray);
					m_PlatformPlayTimeCorrection[(int)plat].Add( area, Math.Round(data[(int)DateType.PLAYTIME].doubleValue,2) );
					m_PlatformWaitTimeCorrection[(int)plat].Add( area, Math.Round(data[(int)DateType.WAITTIME].doubleValue,2) );
				}
				else
				{
					// A factor of 1 leaves times unchanged in PlayTimeCorrection and
					// WaitTimeCorrection, since ceiling of 1 times an int is that int.
					m_PlatformPlayTimeCorrection[(int)plat].Add( area, 1 );
					m_PlatformWaitTimeCorrection[(int)plat].Add( area, 1 );
				}
				
			}

		}

		return true;
	}

	/// <summary>
	/// Step 1. Picks the file by the lowercased current language name and falls back to the english
	/// file when GetFileExists reports the localized file missing on disk. One file feeds many
	/// tables.
	/// </summary>
	private bool LoadLangauge()
	{
		string langStr = Config.Instance.LANGUAGE.ToString().ToLower();
		string localFileName = "MySource_Language_" + langStr;
		string filePath = m_FilePath + localFileName;
		if (!Extern.GetFileExists(Extern.GetFilePath(filePath + ".txt")))
		{
			filePath = m_FilePath + "MySource_Language_english";
		}

		BSONObject file = Read(filePath);

		if (file.Count <= 0)
		{
			LoadFail();
			return false;
		}

		// Order is required: LoadText fills m_text before LoadArea and LoadGuest build structs
		// from it, and LoadGuest adds the "ment" lines only after it has built m_guest.
		LoadText(file["text"] as BSONObject);
		// LoadArea and LoadGuest read their own files. A failure there only calls LoadFail and
		// does not change this method's return value.
		LoadArea();
		LoadPictureBook(file["picturebook"] as BSONObject);

		LoadTutotalForBson(file["tuto"] as BSONObject);
		LoadUITutotalForBson(file["ui_tuto"] as BSONObject);
		LoadIntro(file["intro"] as BSONObject);
		LoadMailContents(file["mail"] as BSONObject);
		LoadMessage( file["msg"] as BSONObject );
		LoadGuest(file["ment"] as BSONObject);
		LoadScenario(file["scenario"] as BSONObject);

		return true;
	}

	/// <summary>
	/// Keys text by each entry's "id" field, not by its BSON key. Missing descriptions become empty
	/// strings, and a later entry with the same id replaces the earlier one.
	/// </summary>
	private void LoadText(BSONObject bson)
	{
		foreach (string key in bson.Keys)
		{
			BSONObject data = (bson[key] as BSONObject);
			string id = data["id"].stringValue;
			string name = data["name"].stringValue;
			string desc1 = string.Empty;
			string desc2 = string.Empty;

			if (data.ContainsKey("description1"))
				desc1 = data["description1"].stringValue;
			if (data.ContainsKey("description2"))
				desc2 = data["description2"].stringValue;

			m_text[id] = new Dictionary<string, string>();
			m_text[id]["name"] = name;
			m_text[id]["description1"] = desc1;
			m_text[id]["description2"] = desc2;
		}
	}

	
	/// <summary>
	/// Builds an AreaStructV2 for every AreaItems value except 0 from the entry named after that
	/// enum value, so the file needs one entry per area.
	/// </summary>
	private void LoadArea()
	{
		string localFileName = ("MySource_area");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read( filePath );

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_area");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return;
		}

		foreach ( AreaItems area in Enum.GetValues(typeof(AreaItems)) )
		{
			if ( (int)area == 0 )
				continue;

			string id = (area).ToString();
			BSONObject data	 = (file[id] as BSONObject);
			AreaStructV2 item = new AreaStructV2(area, data, m_text);
			m_areav2.Add(area, item);
		}
	}


	/// <summary>
	/// Creates a GuestStruct for every GuestItems value except 0. An entry found under the enum
	/// name is stored under its own "id" field. A guest with no entry gets a default struct built
	/// from the enum value alone.
	/// </summary>
	private void LoadGuest(BSONObject ment_bson)
	{
		string localFileName = ("MySource_guest");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if (file.Count <= 0)
		{
			file = ReadBSONData("MySource_guest");
		}

		if (file.Count <= 0)
		{
			LoadFail();
			return;
		}

		foreach (GuestItems guest in Enum.GetValues(typeof(GuestItems)))
		{
			if ((int)guest == 0)
				continue;

			string id = (guest).ToString();
			if(file.ContainsKey(id))
			{
				BSONObject data = (file[id] as BSONObject);
				GuestItems guestid = (GuestItems)Enum.Parse(typeof(GuestItems), data["id"].stringValue);
				GuestStruct item = new GuestStruct(data, m_text);
				m_guest.Add(guestid, item);
			}
			else
			{
				GuestStruct item = new GuestStruct(guest, m_text);
				m_guest.Add(guest, item);
			}
		}

		// Appends ment lines to guests already built. Ids not in GuestItems are skipped, and an id
		// that is defined in the enum but absent from m_guest makes the indexer throw.
		foreach (string key in ment_bson.Keys)
		{
			BSONObject data = (ment_bson[key] as BSONObject);
			if (!Enum.IsDefined(typeof(GuestItems), data["id"].stringValue))
				continue;
			GuestItems guestid = (GuestItems)Enum.Parse(typeof(GuestItems), data["id"].stringValue);
			m_guest[guestid].AppendMent(data);
		}
	}

	/// <summary>
	/// Fills story scripts for every StoryTypes value except 0 and ST_0000, keyed by the numeric
	/// line key, so "3" becomes 3. Convert.ToInt32 throws on a non-numeric key, and Add throws on a
	/// duplicate.
	/// </summary>
	private void LoadScenario(BSONObject bson)
	{
		foreach ( StoryTypes ST in Enum.GetValues(typeof(StoryTypes)) )
		{
			if ( (int)ST == 0 )
				continue;
			if ( ST == StoryTypes.ST_0000 )
				continue;
			m_StoryScript[ST] = new Dictionary<int, StoryScript>();
			string id = (ST).ToString();
			BSONObject data = (bson[id] as BSONObject);
			List<string> keylist = data.Keys.ToList();
			for (int i = 0; i < keylist.Count; i++)
			{
				string key = keylist[i];
				StoryScript script = new StoryScript(ST, (data[key] as BSONObject));
				m_StoryScript[ST].Add(Convert.ToInt32(key), script);
			}
		}
	}

	/// <summary>
	/// Step 2. Keeps only entries whose "area" names an AreaItems value and stores them under their
	/// BSON key. It needs m_text from step 1.
	/// </summary>
	private bool LoadItem()
	{
		string localFileName = ("MySource_item_index");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_item_index");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( string key in file.Keys )
		{
			BSONObject data = (file[key] as BSONObject);
			if ( !Enum.IsDefined(typeof(AreaItems), data["area"].stringValue) )
				continue;
			ItemStruct item = new ItemStruct(data, m_text);
			m_item.Add(key, item);
		}

		return true;
	}

	/// <summary>
	/// Step 5. Reads one entry per GoodsItems value except 0. The same GoodsStruct goes into
	/// m_goods and into its bowl's list in m_makegoods, so GetItemInfo and GetRecipe return shared
	/// instances.
	/// </summary>
	private bool LoadGoods()
	{
		string localFileName = ("MySource_goods");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_goods");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( GoodsItems goods in Enum.GetValues(typeof(GoodsItems)) )
		{
			if ( (int)goods == 0 )
				continue;

			string id = (goods).ToString();
			BSONObject data = (file[id] as BSONObject);
			
			// Goods without a "bowl" field are grouped under BowlItems.None.
			BowlItems bowl = BowlItems.None;
			if ( data.ContainsKey("bowl") )
				bowl = (BowlItems)Enum.Parse(typeof(BowlItems), data["bowl"].stringValue);

			if ( !m_makegoods.ContainsKey(bowl) )
				m_makegoods[bowl] = new List<GoodsStruct>();
			GoodsStruct item = new GoodsStruct(data, m_text);
			m_makegoods[bowl].Add(item);
			m_goods.Add(goods, item);
		}

		return true;
	}

	/// <summary>
	/// Step 6. Every ProductItems value except 0 needs an entry whose "bowl" parses as BowlItems.
	/// The product is indexed on its own and also inside its bowl's list.
	/// </summary>
	private bool LoadBowlImage()
	{
		string localFileName = ("MySource_bowl_image");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_bowl_image");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		// Pre-creating a list for every bowl, including value 0, lets the loop below and GetRecipe
		// index m_makebowlimage without a key check.
		foreach ( BowlItems bowl in Enum.GetValues(typeof(BowlItems)) )
		{
			m_makebowlimage[bowl] = new List<ProductStruct>();
		}

		foreach ( ProductItems product in Enum.GetValues(typeof(ProductItems)) )
		{
			if ( (int)product == 0 )
				continue;

			string id = (product).ToString();
			BSONObject data = (file[id] as BSONObject);
			BowlItems bowl = (BowlItems)Enum.Parse(typeof(BowlItems), data["bowl"].stringValue);
			ProductStruct item = new ProductStruct(data);
			m_makebowlimage[bowl].Add(item);
			m_bowlimage.Add(product, item);
		}
		return true;
	}

	/// <summary>
	/// Step 4. "image" holds naming rules per machine and "table" holds function rows per machine;
	/// keys that are not MachineItems names are skipped in both. Rows keep the sub-object's key
	/// order.
	/// </summary>
	private bool LoadMachineTable()
	{
		string localFileName = ("MySource_machine_table");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_machine_table");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		BSONObject mtable = (file["table"] as BSONObject);
		BSONObject mname = (file["image"] as BSONObject);

		foreach (string key in mname.Keys)
		{
			if (!Enum.IsDefined(typeof(MachineItems), key))
				continue;
			MachineItems parsed = (MachineItems)Enum.Parse(typeof(MachineItems), key);
			NamingRule ec = new NamingRule(mname[key] as BSONObject);
			m_naming.Add(parsed, ec);
		}

		foreach ( string key in mtable.Keys )
		{
			if (!Enum.IsDefined(typeof(MachineItems), key))
				continue;
			MachineItems parsed = (MachineItems)Enum.Parse(typeof(MachineItems), key);
			m_machinetable[parsed] = new List<MachineTable>();

			BSONObject data = (mtable[key] as BSONObject);
			foreach ( string key2 in data.Keys )
			{
				MachineTable item = new MachineTable(data[key2] as BSONObject);
				m_machinetable[parsed].Add(item);
			}
		}

		return true;
	}

	/// <summary>
	/// Step 3. Walks three levels: item key, function id, level. For example, an entry at
	/// file["A"][f]["3"], with f equal to (int)UpgradeFunction.SLOT, ends up at
	/// m_upgrade_Slot["A"][3].
	/// </summary>
	private bool LoadUpgradeTable()
	{
		string localFileName = ("MySource_upgrade_table");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_upgrade_table");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( string key in file.Keys )
		{
			BSONObject data = (file[key] as BSONObject);
			foreach ( string key2 in data.Keys )
			{
				BSONObject upgrade = (data[key2] as BSONObject);
				foreach ( string key3 in upgrade.Keys )
				{
					UpgradeStruct item = new UpgradeStruct(upgrade[key3] as BSONObject);
					InitDictionary(key2, key, key3, item);
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Parses the function id and the level as integers, throwing FormatException otherwise. It
	/// creates the item's level table on first use and sets the entry, so a repeated item and level
	/// overwrites the earlier one. Function ids matching no case are dropped.
	/// </summary>
	private void InitDictionary(string func_id, string key, string lv, UpgradeStruct item)
	{
		int iLv = Convert.ToInt32(lv);
		switch ( Convert.ToInt32(func_id) )
		{
			case (int)UpgradeFunction.OPERATION :
				if ( !m_upgrade_Operation.ContainsKey(key) )
					m_upgrade_Operation[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Operation[key][iLv] = item;
				break;
			case (int)UpgradeFunction.SLOT :
				if ( !m_upgrade_Slot.ContainsKey(key) )
					m_upgrade_Slot[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Slot[key][iLv] = item;
				break;
			case (int)UpgradeFunction.PRICE :
				if ( !m_upgrade_Price.ContainsKey(key) )
					m_upgrade_Price[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Price[key][iLv] = item;
				break;
			case (int)UpgradeFunction.PLAYTIME :
				if ( !m_upgrade_Playtime.ContainsKey(key) )
					m_upgrade_Playtime[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Playtime[key][iLv] = item;
				break;
			case (int)UpgradeFunction.WAITTIME :
				if ( !m_upgrade_Waittime.ContainsKey(key) )
					m_upgrade_Waittime[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Waittime[key][iLv] = item;
				break;
			case (int)UpgradeFunction.BONUS :
				if ( !m_upgrade_Bonus.ContainsKey(key) )
					m_upgrade_Bonus[key] = new Dictionary<int, UpgradeStruct>();
				m_upgrade_Bonus[key][iLv] = item;
				break;
		}
	}

	/// <summary>
	/// Creates empty stage and order tables for every area in m_areav2. It has to run after step 1
	/// builds the areas and before any lazy stage load, because LoadStage writes into these tables
	/// without creating them. Tables that already exist are kept.
	/// </summary>
	public void LoadStages()
	{
		string localFileName = string.Empty;
		string filePath = string.Empty;
		List<AreaStructV2> areas = m_areav2.Values.ToList();

		foreach ( AreaStructV2 area in areas )
		{
			localFileName = ("MySource_" + area.ID);
			filePath = m_FilePath + localFileName;

			if ( !m_stages.ContainsKey(area.ID) )
				m_stages[area.ID] = new Dictionary<int, StageStruct>();

			if ( !m_orders.ContainsKey(area.ID) )
				m_orders[area.ID] = new Dictionary<int, List<OrderStruct>>();

			if ( !m_masters.ContainsKey(area.ID) )
				m_masters[area.ID] = new Dictionary<int, StageStruct>();

			if ( !m_masterorders.ContainsKey(area.ID) )
				m_masterorders[area.ID] = new Dictionary<int, List<OrderStruct>>();
		}
	}

	/// <summary>
	/// Loads one area's stages on first demand. It uses JSON text from the "stagedata" asset bundle
	/// when that is non-empty, and otherwise the area's BSON file. The area is marked loaded
	/// afterwards even when loading failed, so it is not retried.
	/// </summary>
	private void LoadStageLevel(AreaItems area)
	{
		string textBson = MyAssetBundle.LoadText("stagedata", area.ToString());
		if ( textBson.Equals(String.Empty) )
		{
			string strFilePath = m_FilePath + ("MySource_" + area.ToString());
			LoadStage(area, strFilePath);
		}
		else
		{
			SimpleJSON.JSONNode node = SimpleJSON.JSONNode.Parse(textBson);
			LoadStage(area, node);
		}
		m_LoadedStageLevel.Add(area);
	}

	/// <summary>
	/// Fills the normal stages, then the master stages, for one area. Six open-item lists are
	/// shared across the whole call and only grow, and the same list objects are passed to every
	/// StageStruct through SetOpendItem.
	/// </summary>
	private void LoadStage(AreaItems area, SimpleJSON.JSONNode node)
	{
		if (node.Count <= 0)
		{
			LoadFail();
			return;
		}

		List<string> openbowl = new List<string>();
		List<string> opengood = new List<string>();
		List<string> openguest = new List<string>();
		List<string> openmachine = new List<string>();
		List<string> openstuff = new List<string>();
		List<string> openworktable = new List<string>();

		SimpleJSON.JSONNode getNode = node["normal"];
		SimpleJSON.JSONNode getNodeM = node["master"];

		// 최종 스테이지 개방 상태
		int len_stage = 0;
		// daily ends up as the "open" block of the highest stage number above 0, found by keeping
		// a running maximum. Every master stage uses it as its open block.
		SimpleJSON.JSONNode daily = new SimpleJSON.JSONNode();

		foreach (string key in getNode.Keys)
		{
			int stage = Convert.ToInt32(key);

			SimpleJSON.JSONNode open = getNode[key]["open"];
			SimpleJSON.JSONNode setting = getNode[key]["setting"];

			if (len_stage < stage)
			{
				len_stage = stage;
				daily = open;
			}

			openbowl.AddRange(LoadOpenItem(open["bowl"] as SimpleJSON.JSONArray));
			opengood.AddRange(LoadOpenItem(open["goods"] as SimpleJSON.JSONArray));
			openguest.AddRange(LoadOpenItem(open["guest"] as SimpleJSON.JSONArray));
			openmachine.AddRange(LoadOpenItem(open["machine"] as SimpleJSON.JSONArray));
			openstuff.AddRange(LoadOpenItem(open["stuff"] as SimpleJSON.JSONArray));
			openworktable.AddRange(LoadOpenItem(open["worktable"] as SimpleJSON.JSONArray));

			// A stage whose "orders" is not an object gets no StageStruct and no order list,
			// although its open items have already been added to the lists.
			if (getNode[key]["orders"].GetType().Name != "JSONClass")
				continue;

			SimpleJSON.JSONNode order = getNode[key]["orders"];
			m_orders[area][stage] = new List<OrderStruct>();

			// ordercnt counts the order entries, and order_by_stage_cnt sums their OrderCount;
			// three orders with counts 2, 1 and 3 give 3 and 6.
			int ordercnt = order.Count;
			int order_by_stage_cnt = 0;
			foreach (string key2 in order.Keys)
			{
				OrderStruct data = new OrderStruct(order[key2]);
				order_by_stage_cnt += data.OrderCount;
				m_orders[area][stage].Add(data);
			}
			StageStruct item = new StageStruct(stage, open, setting, ordercnt, order_by_stage_cnt);
			item.SetOpendItem(openbowl, opengood, openguest, openmachine, openstuff, openworktable);
			m_stages[area].Add(stage, item);
		}

		foreach (string key in getNodeM.Keys)
		{
			int stage = Convert.ToInt32(key);

			SimpleJSON.JSONNode setting = getNodeM[key]["setting"];

			// daily's items are appended to the shared lists again on every master-stage
			// iteration.
			openbowl.AddRange(LoadOpenItem(daily["bowl"] as SimpleJSON.JSONArray));
			opengood.AddRange(LoadOpenItem(daily["goods"] as SimpleJSON.JSONArray));
			openguest.AddRange(LoadOpenItem(daily["guest"] as SimpleJSON.JSONArray));
			openmachine.AddRange(LoadOpenItem(daily["machine"] as SimpleJSON.JSONArray));
			openstuff.AddRange(LoadOpenItem(daily["stuff"] as SimpleJSON.JSONArray));
			openworktable.AddRange(LoadOpenItem(daily["worktable"] as SimpleJSON.JSONArray));

			if (getNodeM[key]["orders"].GetType().Name != "JSONClass")
				continue;

			SimpleJSON.JSONNode order = getNodeM[key]["orders"];
			m_masterorders[area][stage] = new List<OrderStruct>();

			int ordercnt = order.Count;
			int order_by_stage_cnt = 0;
			foreach (string key2 in order.Keys)
			{
				OrderStruct data = new OrderStruct(order[key2]);
				order_by_stage_cnt += data.OrderCount;
				m_masterorders[area][stage].Add(data);
			}

			StageStruct item = new StageStruct(stage, daily, setting, ordercnt, order_by_stage_cnt);
			item.SetOpendItem(openbowl, opengood, openguest, openmachine, openstuff, openworktable);
			m_masters[area].Add(stage, item);
		}
	}

	/// <summary>
	/// Follows the same flow as the JSON overload but reads the area's BSON file through Read. Here
	/// a stage is skipped when its object has no "orders" key.
	/// </summary>
	private void LoadStage(AreaItems area, string filePath)
	{
		// bson에서 데이터 로드
		BSONObject file = Read(filePath);

		if (file.Count <= 0)
		{
			LoadFail();
			return;
		}

		List<string> openbowl = new List<string>();
		List<string> opengood = new List<string>();
		List<string> openguest = new List<string>();
		List<string> openmachine = new List<string>();
		List<string> openstuff = new List<string>();
		List<string> openworktable = new List<string>();

		BSONObject getNode = (file["normal"] as BSONObject);
		BSONObject getNodeM = (file["master"] as BSONObject);

		// 최종 스테이지 개방 상태
		int len_stage = 0;
		BSONObject daily = new BSONObject();

		foreach (string key in getNode.Keys)
		{
			int stage = Convert.ToInt32(key);

			BSONObject open = (getNode[key]["open"] as BSONObject);
			BSONObject setting = (getNode[key]["setting"] as BSONObject);

			if (len_stage < stage)
			{
				len_stage = stage;
				daily = open;
			}

			openbowl.AddRange(LoadOpenItem(open["bowl"] as BSONArray));
			opengood.AddRange(LoadOpenItem(open["goods"] as BSONArray));
			openguest.AddRange(LoadOpenItem(open["guest"] as BSONArray));
			openmachine.AddRange(LoadOpenItem(open["machine"] as BSONArray));
			openstuff.AddRange(LoadOpenItem(open["stuff"] as BSONArray));
			openworktable.AddRange(LoadOpenItem(open["worktable"] as BSONArray));

			if ( !getNode[key].ContainsKey("orders") )
				continue;

			BSONObject order = (getNode[key]["orders"] as BSONObject);
			m_orders[area][stage] = new List<OrderStruct>();

			int ordercnt = order.Count;
			int order_by_stage_cnt = 0;
			foreach ( string key2 in order.Keys )
			{
				OrderStruct data = new OrderStruct(order[key2] as BSONObject);
				order_by_stage_cnt += data.OrderCount;
				m_orders[area][stage].Add(data);
			}

			StageStruct item = new StageStruct(stage, open, setting, ordercnt, order_by_stage_cnt);
			item.SetOpendItem(openbowl, opengood, openguest, openmachine, openstuff, openworktable);
			m_stages[area].Add(stage, item);
		}

		foreach ( string key in getNodeM.Keys )
		{
			int iKey = Convert.ToInt32(key);
            BSONObject setting = getNodeM[key]["setting"] as BSONObject;

			openbowl.AddRange(LoadOpenItem(daily["bowl"] as BSONArray));
			opengood.AddRange(LoadOpenItem(daily["goods"] as BSONArray));
			openguest.AddRange(LoadOpenItem(daily["guest"] as BSONArray));
			openmachine.AddRange(LoadOpenItem(daily["machine"] as BSONArray));
			openstuff.AddRange(LoadOpenItem(daily["stuff"] as BSONArray));
			openworktable.AddRange(LoadOpenItem(daily["worktable"] as BSONArray));

			if ( !getNodeM[key].ContainsKey("orders") )
				continue;

			BSONObject order = (getNodeM[key]["orders"] as BSONObject);
			m_masterorders[area][iKey] = new List<OrderStruct>();

			int ordercnt = order.Count;
			int order_by_stage_cnt = 0;
			foreach ( string key2 in order.Keys )
			{
                OrderStruct data = new OrderStruct(order[key2] as BSONObject);
				order_by_stage_cnt += data.OrderCount;
				m_masterorders[area][iKey].Add(data);
			}

			StageStruct item = new StageStruct(iKey, daily, setting, ordercnt, order_by_stage_cnt);
			item.SetOpendItem(openbowl, opengood, openguest, openmachine, openstuff, openworktable);
			m_masters[area].Add(iKey, item);
		}
	}

	/// <summary>
	/// Copies the string values of an open-item array. Each open category must be present as an
	/// array, because a null input fails at Count.
	/// </summary>
	private List<string> LoadOpenItem(BSONArray items)
	{
		List<string> result = new List<string>();
		for ( int i = 0; i < items.Count; i++ )
		{
			result.Add(items[i].stringValue);
		}
		return result;
	}
	/// <summary>
	/// JSON counterpart of the BSON version, taking each node's Value.
	/// </summary>
	private List<string> LoadOpenItem(SimpleJSON.JSONArray items)
	{
		List<string> result = new List<string>();
		for (int i = 0; i < items.Count; i++)
		{
			result.Add(items[i].Value);
		}
		return result;
	}

	/// <summary>
	/// Step 7. For each area key, builds three slots (0 to 2) for each of four modes. Every mode
	/// takes its open values from open0 to open2, which sit beside the unlimit entries.
	/// </summary>
	private bool LoadInGameItems()
	{
		string localFileName = ("MySource_item_shop");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_item_shop");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( string key in file.Keys )
		{
			if ( !Enum.IsDefined(typeof(AreaItems), key) )
				continue;
			AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), key);
			int unlimit0_open = file[key]["open0"].int32Value;
			int unlimit1_open = file[key]["open1"].int32Value;
			int unlimit2_open = file[key]["open2"].int32Value;
			BSONObject unlimit0 = (file[key]["unlimit0"] as BSONObject);
			BSONObject unlimit1 = (file[key]["unlimit1"] as BSONObject);
			BSONObject unlimit2 = (file[key]["unlimit2"] as BSONObject);
			BSONObject normal0 = (file[key]["normal0"] as BSONObject);
			BSONObject normal1 = (file[key]["normal1"] as BSONObject);
			BSONObject normal2 = (file[key]["normal2"] as BSONObject);
			BSONObject master0 = (file[key]["master0"] as BSONObject);
			BSONObject master1 = (file[key]["master1"] as BSONObject);
			BSONObject master2 = (file[key]["master2"] as BSONObject);
			BSONObject ranking0 = (file[key]["ranking0"] as BSONObject);
			BSONObject ranking1 = (file[key]["ranking1"] as BSONObject);
			BSONObject ranking2 = (file[key]["ranking2"] as BSONObject);

			m_ingamev3_unlimit.Add(area, new Dictionary<int, InGameItemV3>());
			m_ingamev3_unlimit[area].Add(0, new InGameItemV3(unlimit0, unlimit0_open, m_text));
			m_ingamev3_unlimit[area].Add(1, new InGameItemV3(unlimit1, unlimit1_open, m_text));
			m_ingamev3_unlimit[area].Add(2, new InGameItemV3(unlimit2, unlimit2_open, m_text));

			m_ingamev3_normal.Add(area, new Dictionary<int, InGameItemV3>());
			m_ingamev3_normal[area].Add(0, new InGameItemV3(normal0, unlimit0_open, m_text));
			m_ingamev3_normal[area].Add(1, new InGameItemV3(normal1, unlimit1_open, m_text));
			m_ingamev3_normal[area].Add(2, new InGameItemV3(normal2, unlimit2_open, m_text));

			m_ingamev3_master.Add(area, new Dictionary<int, InGameItemV3>());
			m_ingamev3_master[area].Add(0, new InGameItemV3(master0, unlimit0_open, m_text));
			m_ingamev3_master[area].Add(1, new InGameItemV3(master1, unlimit1_open, m_text));
			m_ingamev3_master[area].Add(2, new InGameItemV3(master2, unlimit2_open, m_text));

			m_ingamev3_ranking.Add(area, new Dictionary<int, InGameItemV3>());
			m_ingamev3_ranking[area].Add(0, new InGameItemV3(ranking0, unlimit0_open, m_text));
			m_ingamev3_ranking[area].Add(1, new InGameItemV3(ranking1, unlimit1_open, m_text));
			m_ingamev3_ranking[area].Add(2, new InGameItemV3(ranking2, unlimit2_open, m_text));
		}

		// Must come after the four tables above are filled, since the grouping reads them.
		MakeIngamev3ItemAllData();

		return true;
	}

	/// <summary>
	/// Rebuilds the SP_ItemID grouping from scratch across the unlimit, normal, master and ranking
	/// tables. If one item id sits in slot 1 of the unlimit and normal tables of two areas, its
	/// list holds four entries.
	/// </summary>
	private void MakeIngamev3ItemAllData()
	{
		m_ingamev3_ItemAll.Clear();
		foreach(KeyValuePair<AreaItems, Dictionary<int, InGameItemV3>> listdata in m_ingamev3_unlimit)
		{
			foreach(KeyValuePair<int, InGameItemV3> item in listdata.Value)
			{
				if(!m_ingamev3_ItemAll.ContainsKey(item.Value.SP_ItemID))
				{
					m_ingamev3_ItemAll[item.Value.SP_ItemID] = new List<InGameItemV3>();
				}
				m_ingamev3_ItemAll[item.Value.SP_ItemID].Add(item.Value);
			}
		}
		foreach (KeyValuePair<AreaItems, Dictionary<int, InGameItemV3>> listdata in m_ingamev3_normal)
		{
			foreach (KeyValuePair<int, InGameItemV3> item in listdata.Value)
			{
				if (!m_ingamev3_ItemAll.ContainsKey(item.Value.SP_ItemID))
				{
					m_ingamev3_ItemAll[item.Value.SP_ItemID] = new List<InGameItemV3>();
				}
				m_ingamev3_ItemAll[item.Value.SP_ItemID].Add(item.Value);
			}
		}
		foreach (KeyValuePair<AreaItems, Dictionary<int, InGameItemV3>> listdata in m_ingamev3_master)
		{
			foreach (KeyValuePair<int, InGameItemV3> item in listdata.Value)
			{
				if (!m_ingamev3_ItemAll.ContainsKey(item.Value.SP_ItemID))
				{
					m_ingamev3_ItemAll[item.Value.SP_ItemID] = new List<InGameItemV3>();
				}
				m_ingamev3_ItemAll[item.Value.SP_ItemID].Add(item.Value);
			}
		}
		foreach (KeyValuePair<AreaItems, Dictionary<int, InGameItemV3>> listdata in m_ingamev3_ranking)
		{
			foreach (KeyValuePair<int, InGameItemV3> item in listdata.Value)
			{
				if (!m_ingamev3_ItemAll.ContainsKey(item.Value.SP_ItemID))
				{
					m_ingamev3_ItemAll[item.Value.SP_ItemID] = new List<InGameItemV3>();
				}
				m_ingamev3_ItemAll[item.Value.SP_ItemID].Add(item.Value);
			}
		}
	}

	/// <summary>
	/// Gives every AreaItems value an empty list, then files each entry under the area its
	/// PictureBook reports, skipping entries whose "area" is not an enum name. Each list is then
	/// sorted by Open, ascending. List.Sort is not stable, so entries with equal Open may come out
	/// in any order.
	/// </summary>
	public void LoadPictureBook(BSONObject bson)
	{
		foreach ( AreaItems area in Enum.GetValues(typeof(AreaItems)) )
		{
			m_picturebook[area] = new List<PictureBook>();
		}

		foreach ( string key in bson.Keys )
		{
			if (!Enum.IsDefined(typeof (AreaItems), bson[key]["area"].stringValue))
				continue;
			
			PictureBook item = new PictureBook(bson[key] as BSONObject);
			m_picturebook[item.Area].Add(item);
		}

		foreach ( AreaItems area in Enum.GetValues(typeof (AreaItems)) )
		{
			m_picturebook[area].Sort((PictureBook p1, PictureBook p2) =>
			{
				return p1.Open.CompareTo(p2.Open);
			});
		}
	}

	/// <summary>
	/// Sub-keys are parsed as integers and sorted numerically, so "10" follows "9", which a string
	/// sort would not do. A non-numeric sub-key makes int.Parse throw. Keys that are not GoodsItems
	/// names are skipped.
	/// </summary>
	public void LoadTutotalForBson(BSONObject bson)
	{
		foreach (string key in bson.Keys)
		{
			if ( !Enum.IsDefined(typeof(GoodsItems), key) )
				continue;

			GoodsItems goods = (GoodsItems)Enum.Parse(typeof(GoodsItems), key);
			m_tutorial[goods] = new List<TutorialStruct>();

			BSONObject tutorialGoods = (bson[key] as BSONObject);

			List<int> keys = tutorialGoods.Keys.Select<string, int>(int.Parse).ToList();
			keys.Sort();

			foreach ( int subKey in keys )
			{
				TutorialStruct item = new TutorialStruct(bson[key][subKey.ToString()] as BSONObject);
				m_tutorial[goods].Add(item);
			}
		}
	}

	/// <summary>
	/// Uses the same numeric ordering as the goods tutorials, but accepts any top-level key.
	/// </summary>
	public void LoadUITutotalForBson(BSONObject bson)
	{
		foreach ( string key in bson.Keys )
		{
			m_ui_tutorial[key] = new List<TutorialStruct>();
			BSONObject tutorialKeys = (bson[key] as BSONObject);

			List<int> keys = tutorialKeys.Keys.Select<string, int>(int.Parse).ToList();
			keys.Sort();
			foreach ( int subKey in keys )
			{
				TutorialStruct item = new TutorialStruct(bson[key][subKey.ToString()] as BSONObject);
				m_ui_tutorial[key].Add(item);
			}
		}
	}

	/// <summary>
	/// Expects exactly the keys scene1 to scene5. Each scene keeps its entries in the sub-object's
	/// key order.
	/// </summary>
	private void LoadIntro(BSONObject bson)
	{
		BSONObject scene1 = (bson["scene1"] as BSONObject);
		BSONObject scene2 = (bson["scene2"] as BSONObject);
		BSONObject scene3 = (bson["scene3"] as BSONObject);
		BSONObject scene4 = (bson["scene4"] as BSONObject);
		BSONObject scene5 = (bson["scene5"] as BSONObject);

		m_IntroScene["scene1"] = new List<IntroScene>();
		m_IntroScene["scene2"] = new List<IntroScene>();
		m_IntroScene["scene3"] = new List<IntroScene>();
		m_IntroScene["scene4"] = new List<IntroScene>();
		m_IntroScene["scene5"] = new List<IntroScene>();

		foreach ( string key in scene1.Keys )
		{
			IntroScene item = new IntroScene(scene1[key] as BSONObject);
			m_IntroScene["scene1"].Add(item);
		}
		foreach ( string key in scene2.Keys )
		{
			IntroScene item = new IntroScene(scene2[key] as BSONObject);
			m_IntroScene["scene2"].Add(item);
		}
		foreach ( string key in scene3.Keys )
		{
			IntroScene item = new IntroScene(scene3[key] as BSONObject);
			m_IntroScene["scene3"].Add(item);
		}
		foreach ( string key in scene4.Keys )
		{
			IntroScene item = new IntroScene(scene4[key] as BSONObject);
			m_IntroScene["scene4"].Add(item);
		}
		foreach ( string key in scene5.Keys )
		{
			IntroScene item = new IntroScene(scene5[key] as BSONObject);
			m_IntroScene["scene5"].Add(item);
		}
	}

	/// <summary>
	/// Stores each mail by ID, using Add, so IDs must be unique. It also indexes the mail by the
	/// SHA1 of Case, Area and Trigger as strings joined with no separator, which is the form
	/// FindLocalMail hashes.
	/// </summary>
	public void LoadMailContents(BSONObject bson)
	{
		foreach ( string key in bson.Keys )
		{
			LocalMailStruct item = new LocalMailStruct(bson[key] as BSONObject);
			m_LocalMail.Add(item.ID, item);

			string value = (item.Case.ToString()+item.Area.ToString()+item.Trigger.ToString());
			string hash = Crypt.SHA1_HASH(value);

			if ( !m_LocalMailHash.ContainsKey(hash) )
				m_LocalMailHash[hash] = new List<LocalMailStruct>();
			m_LocalMailHash[hash].Add(item);
		}
	}

	/// <summary>
	/// Reads the notice file with no Resources fallback and keys the mails by ID. It is not one of
	/// the coroutine steps.
	/// </summary>
	private bool LoadNoticeContents()
	{
		string localFileName = ("MySource_notice_depoly");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( string key in file.Keys )
		{
			MailStruct item = new MailStruct(file[key] as BSONObject);
			m_NoticeMail.Add(item.ID, item);
		}

		return true;
	}

	/// <summary>
	/// Entries without "text" are skipped. A string becomes a one-item list, an array gives one
	/// item per element, and any other type leaves an empty list for that key.
	/// </summary>
	void LoadMessage( BSONObject bson )
	{
		foreach ( string key in bson.Keys )
		{
			if ( !bson[key].ContainsKey("text") )
				continue;
			
				m_Message[key] = new List<string>();
				if (bson[key]["text"].valueType == BSONValue.ValueType.String)
				{
					m_Message[key].Add(bson[key]["text"].stringValue);
				}
				else if (bson[key]["text"].valueType == BSONValue.ValueType.Array)
				{
					BSONArray array_msg = bson[key]["text"] as BSONArray;
					for (int i = 0; i < array_msg.Count; i++)
					{
						m_Message[key].Add(array_msg[i].stringValue);
					}
				}

		}
	}

	/// <summary>
	/// Reads shop display sections by fixed keys: "0" gem, "1" coin, "2" tiara, "3" package, "4"
	/// area start packages, "10" energy and "11" product. The event shop and the three condition
	/// shops come from GameSetting.Instance, which must be filled before this call. It uses Add, so
	/// a second call throws.
	/// </summary>
	public bool LoadShop()
	{
		string localFileName = ("MySource_shop_display");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		BSONObject gem_v3 = (file["0"] as BSONObject);
		BSONObject coin_v3 = (file["1"] as BSONObject);
		BSONObject tiara_v3 = (file["2"] as BSONObject);
		BSONObject package_v3 = (file["3"] as BSONObject);
		BSONObject start_v3 = (file["4"] as BSONObject);

		BSONObject energy_v2 = (file["10"] as BSONObject);
		BSONObject product_v2 = (file["11"] as BSONObject);

		foreach ( string key in gem_v3.Keys )
		{
			int iKey = int.Parse(key);
			InappShopV3 item = new InappShopV3(gem_v3[key] as BSONObject, iKey, m_text);
			m_GemShopV3.Add(iKey, item);
		}

		int nSlot = 0;
		foreach ( string key in coin_v3.Keys )
		{
			int iKey = int.Parse(key);
			InappShopV3 item = new InappShopV3(coin_v3[key] as BSONObject, iKey, m_text);
			m_CoinShopV3.Add(iKey, item);
		}

		nSlot = 0;
		foreach ( string key in tiara_v3.Keys )
		{
			int iKey = int.Parse(key);
			InappShopV3 item = new InappShopV3(tiara_v3[key] as BSONObject, iKey, m_text);
			m_TiaraShopV3.Add(iKey, item);
		}

		nSlot = 0;
		foreach ( string key in package_v3.Keys )
		{
			int iKey = int.Parse(key);
			InappShopV3 item = new InappShopV3(package_v3[key] as BSONObject, iKey, m_text);
			m_PackageShopV3.Add(iKey, item);
		}

		nSlot = 0;
		foreach ( string key in start_v3.Keys )
		{
			// Start packages are keyed by area and always built with slot 0; keys that are not
			// area names are skipped.
			if (!Enum.IsDefined(typeof(AreaItems), key))
				continue;

			AreaItems eKey = (AreaItems)Enum.Parse(typeof (AreaItems), key);
			InappShopV3 item = new InappShopV3(start_v3[key] as BSONObject, 0, m_text);
			m_StartPackageV3.Add(eKey, item);
		}

		nSlot = 0;
		foreach(int key in GameSetting.Instance.EventShopDic.Keys)
		{
			InappShopV3 item = new InappShopV3(GameSetting.Instance.EventShopDic[key], key, m_text);
			m_EventShopV3.Add(key, item);
		}

		foreach ( string key in energy_v2.Keys )
		{
			int iKey = int.Parse(key);
			EnergyShop item = new EnergyShop(energy_v2[key] as BSONObject, iKey, m_text);
			m_EnergyShopV2.Add(iKey, item);
		}

		nSlot = 0;
		foreach ( string key in product_v2.Keys )
		{
			int iKey = int.Parse(key);
			ProductShop item = new ProductShop(product_v2[key] as BSONObject, iKey, m_text);
			m_ProductShopV2.Add(iKey, item);
		}

		nSlot = 0;
		// Each condition shop is set only when GameSetting provides it; otherwise it stays the
		// empty instance made when the field was initialized.
		if(GameSetting.Instance.SeasonShop != null)
		{
			m_SeasonShopV3.SetConditionInappShopV3(GameSetting.Instance.SeasonShop, m_text);
		}

		if(GameSetting.Instance.WelcomeShop != null)
		{
			m_WelcomeShopv3.SetConditionInappShopV3(GameSetting.Instance.WelcomeShop, m_text);
		}

		if(GameSetting.Instance.ComeBackShop != null)
		{
			m_ComeBackShopv3.SetConditionInappShopV3(GameSetting.Instance.ComeBackShop, m_text);
		}

		return true;
	}

	/// <summary>
	/// Step 8. Loads three spin prices and four match rewards. Each reward pairs a money type
	/// parsed from "type" with an amount from "value", and every one of these keys must exist.
	/// </summary>
	private bool LoadPowerBall()
	{
		string localFileName = ("MySource_power_ball");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_power_ball");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		m_PowerBallV2Price.Add(PowerBallItems.SPIN_COIN, file["SPIN_COIN"]["value"].int32Value);
		m_PowerBallV2Price.Add(PowerBallItems.SPIN_FREE, file["SPIN_FREE"]["value"].int32Value);
		m_PowerBallV2Price.Add(PowerBallItems.SPIN_TICKET, file["SPIN_TICKET"]["value"].int32Value);

		m_PowerBallV2Reward.Add(PowerBallItems.MATCH_1, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), file["MATCH_1"]["type"].stringValue), file["MATCH_1"]["value"].int32Value));
		m_PowerBallV2Reward.Add(PowerBallItems.MATCH_2, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), file["MATCH_2"]["type"].stringValue), file["MATCH_2"]["value"].int32Value));
		m_PowerBallV2Reward.Add(PowerBallItems.MATCH_3, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), file["MATCH_3"]["type"].stringValue), file["MATCH_3"]["value"].int32Value));
		m_PowerBallV2Reward.Add(PowerBallItems.MATCH_4, new KeyValuePair<MoneyTypes, int>((MoneyTypes)Enum.Parse(typeof(MoneyTypes), file["MATCH_4"]["type"].stringValue), file["MATCH_4"]["value"].int32Value));

		return true;
	}


	/// <summary>
	/// Step 9. For each guest with a trigger entry, stores its max count and the quests named by
	/// quest1 to quest5 in that order, skipping absent ones, so a guest holds at most five. It then
	/// builds a quest struct for every GuestQuestItems name present in "quest".
	/// </summary>
	private bool LoadQuest()
	{
		string localFileName = ("MySource_quest");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_quest");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		BSONObject quest = (file["quest"] as BSONObject);
		BSONObject trigger = (file["trigger"] as BSONObject);

		m_QuestTriggerMaxCount.Clear();
		foreach ( GuestItems guest in Enum.GetValues(typeof(GuestItems)) )
		{
			string key = guest.ToString();
			if (!trigger.ContainsKey(key))
				continue;

			m_QuestTriggerMaxCount.Add(guest, trigger[key]["count"].int32Value);
			m_QuestTrigger[guest] = new List<GuestQuestItems>();

			if ( trigger[key].ContainsKey("quest1") )
			{
				GuestQuestItems t1 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest1"].stringValue);
				m_QuestTrigger[guest].Add(t1);
			}
			if ( trigger[key].ContainsKey("quest2") )
			{
				GuestQuestItems t2 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest2"].stringValue);
				m_QuestTrigger[guest].Add(t2);
			}
			if ( trigger[key].ContainsKey("quest3") )
			{
				GuestQuestItems t3 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest3"].stringValue);
				m_QuestTrigger[guest].Add(t3);
			}
			if ( trigger[key].ContainsKey("quest4") )
			{
				GuestQuestItems t4 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest4"].stringValue);
				m_QuestTrigger[guest].Add(t4);
			}
			if ( trigger[key].ContainsKey("quest5") )
			{
				GuestQuestItems t5 = (GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), trigger[key]["quest5"].stringValue);
				m_QuestTrigger[guest].Add(t5);
			}
		}

		foreach ( GuestQuestItems guest in Enum.GetValues(typeof(GuestQuestItems)) )
		{
			string key = guest.ToString();
			if (!quest.ContainsKey(key))
				continue;

			GuestQuestStruct item = new GuestQuestStruct(quest[key] as BSONObject, m_text);
			m_QuestStruct.Add(guest, item);
		}

		return true;
	}

	/// <summary>
	/// Step 10. Gives every part an empty table, then files each entry under the part its struct
	/// reports, stored by the struct's ID. An entry is skipped when its BSON key is already present
	/// in that part's table.
	/// </summary>
	private bool LoadCostume()
	{
		string localFileName = ("MySource_costume");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_costume");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}
		foreach ( CostumeParts part in Enum.GetValues(typeof(CostumeParts)) )
		{
			m_CostumeV2[part] = new Dictionary<string, CostumeStructV2>();
		}

		foreach ( string key in file.Keys )
		{
			CostumeStructV2 item = new CostumeStructV2(file[key] as BSONObject, m_text);
			if ( m_CostumeV2[item.Parts].ContainsKey(key) )
				continue;
			m_CostumeV2[item.Parts].Add(item.ID, item);
		}

		return true;
	}

	/// <summary>
	/// Step 11. Four fixed sections map to parts, with "face" going to EYE. Each item is stored by
	/// its integer key within its part and by its Product string across all parts, so a Product
	/// repeated in any section makes Add throw.
	/// </summary>
	private bool LoadCostumeDisplay()
	{
		string localFileName = ("MySource_costume_display");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}

		foreach ( CostumeParts part in Enum.GetValues(typeof(CostumeParts)) )
		{
			m_CostumeDisplayV2[part] = new Dictionary<int, CostumeDisplayV2>();
		}

		BSONObject dress = (file["dress"] as BSONObject);
		BSONObject hair = (file["hair"] as BSONObject);
		BSONObject eye = (file["face"] as BSONObject);
		BSONObject doll = (file["doll"] as BSONObject);

		foreach ( string key in dress.Keys )
		{
			CostumeDisplayV2 item = new CostumeDisplayV2(dress[key] as BSONObject);
			m_CostumeDisplayV2[CostumeParts.DRESS].Add(Convert.ToInt32(key), item);
			m_CostumeDisplayID.Add(item.Product, item);
		}

		foreach ( string key in hair.Keys )
		{
			CostumeDisplayV2 item = new CostumeDisplayV2(hair[key] as BSONObject);
			m_CostumeDisplayV2[CostumeParts.HAIR].Add(Convert.ToInt32(key), item);
			m_CostumeDisplayID.Add(item.Product, item);
		}

		foreach ( string key in eye.Keys )
		{
			CostumeDisplayV2 item = new CostumeDisplayV2(eye[key] as BSONObject);
			m_CostumeDisplayV2[CostumeParts.EYE].Add(Convert.ToInt32(key), item);
			m_CostumeDisplayID.Add(item.Product, item);
		}

		foreach ( string key in doll.Keys )
		{
			CostumeDisplayV2 item = new CostumeDisplayV2(doll[key] as BSONObject);
			m_CostumeDisplayV2[CostumeParts.DOLL].Add(Convert.ToInt32(key), item);
			m_CostumeDisplayID.Add(item.Product, item);
		}

		return true;
	}

	/// <summary>
	/// Step 12. Builds episode and story headers using m_Message from step 1. It skips enum value 0
	/// and ST_0000 just as the script loader does, so the same story keys exist in both tables.
	/// </summary>
	private bool LoadScenario()
	{
		string localFileName = ("MySource_scenario");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			file = ReadBSONData("MySource_scenario");
		}

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}
		BSONObject episode = (file["episode"] as BSONObject);
		BSONObject story = (file["story"] as BSONObject);

		foreach ( EpisodeTypes ET in Enum.GetValues(typeof(EpisodeTypes)) )
		{
			if ( (int)ET == 0 )
				continue;
			m_EpisodeStruct[ET] = new EpisodeStruct((episode[ET.ToString()] as BSONObject), m_Message);
		}
		foreach ( StoryTypes ST in Enum.GetValues(typeof(StoryTypes)) )
		{
			if ( (int)ST == 0 )
				continue;
			if ( ST == StoryTypes.ST_0000 )
				continue;
			m_StoryStruct[ST] = new StoryStruct((story[ST.ToString()] as BSONObject), m_Message);
		}

		return true;
	}

	public string GetFilePath()
	{
		return m_FilePath;
	}

	/// <summary>
	/// Step 13, the last. Stores the version, faq and policy strings, and the list of (NAME, link)
	/// pairs in file order.
	/// </summary>
	private bool LoadPolicy()
	{
		string localFileName = ("MySource_policy");
		string filePath = m_FilePath + localFileName;
		BSONObject file = Read(filePath);

		if ( file.Count <= 0 )
		{
			LoadFail();
			return false;
		}
		BSONObject GRAMPUS = (file["GRAMPUS"] as BSONObject);
		BSONArray PRIVACY = (file["PRIVACY"] as BSONArray);

		m_PrivacyPolicy.Add("version", GRAMPUS["version"].stringValue);
		m_PrivacyPolicy.Add("faq", GRAMPUS["faq"].stringValue);
		m_PrivacyPolicy.Add("policy", GRAMPUS["policy"].stringValue);

		for(int i=0;i<PRIVACY.Count;i++)
		{
			KeyValuePair<string, string> item = new KeyValuePair<string, string>(PRIVACY[i]["NAME"].stringValue, PRIVACY[i]["link"].stringValue);
			m_PrivacyPolicyLinks.Add(item);
		}
		return true;
	}

	// Text
	public Dictionary<string, string> GetText(string key)
	{
		// Returns the stored inner dictionary, so a caller's change affects every later lookup. An
		// unknown id throws DataNotFoundException.
		if ( !m_text.ContainsKey(key) ) throw new DataNotFoundException("Not Find Key: " + key);
		return m_text[key];
	}

	// Unit
	public AreaStructV2 GetItemInfo(AreaItems item)
	{
		if ( !m_areav2.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_areav2[item];
	}

	// Guest Unit
	public GuestStruct GetItemInfo(GuestItems item)
	{
		if ( !m_guest.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_guest[item];
	}

	// ItemList
	public List<ItemStruct> GetItemList(AreaItems item, string type)
	{
		// Scans every item and keeps those whose area and type both match. It returns a new list,
		// which is empty when nothing matches.
		List<ItemStruct> list = m_item.Values.ToList();
		List<ItemStruct> result = list.FindAll(i => i.Area == item && type == i.Type);
		return result;
	}

	// Bowl
	public ItemStruct GetItemInfo(BowlItems item)
	{
		string key = item.ToString();
		if ( !m_item.ContainsKey(key) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_item[key];
	}
	/// <summary>
	/// Value 0 returns a default BowlStruct without any lookup. Other bowls need a PRICE upgrade
	/// row at that level, or DataNotFoundException is thrown.
	/// </summary>
	public BowlStruct GetItemInfo(BowlItems item, int lv)
	{
		if ( (int)item == 0 )
			return new BowlStruct();

		UpgradeStruct price_lv = GetUpgradePrice(item.ToString(), lv);
		if ( price_lv == null )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		return new BowlStruct(item, price_lv);
	}

	// Machine
	public ItemStruct GetItemInfo(MachineItems item)
	{
		string key = item.ToString();
		if ( !m_item.ContainsKey(key) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_item[key];
	}
	/// <summary>
	/// Needs both an operation row and a slot row at the given levels. The naming rule is optional
	/// and passed as null when the image table had none for this machine.
	/// </summary>
	public MachineStruct GetItemInfo(MachineItems item, int operation_lv, int slot_lv)
	{
		UpgradeStruct op_lv = GetUpgradeOperationTime(item.ToString(), operation_lv);
		UpgradeStruct slot_lv_ = GetUpgradeSlot(item.ToString(), slot_lv);

		if ( op_lv == null )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		if ( slot_lv_ == null )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		if ( m_naming.ContainsKey(item) )
			return new MachineStruct(item, op_lv, slot_lv_, m_naming[item]);
		else
			return new MachineStruct(item, op_lv, slot_lv_, null);
	}

	// Stuff
	public ItemStruct GetItemInfo(StuffItems item)
	{
		string key = item.ToString();
		if ( !m_item.ContainsKey(key) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_item[key];
	}
	public StuffStruct GetItemInfo(StuffItems item, int lv)
	{
		// Stuff needs a PRICE upgrade row at the level.
		UpgradeStruct price_lv = GetUpgradePrice(item.ToString(), lv);
		if ( price_lv == null )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		return new StuffStruct(item, price_lv);
	}

	// Table
	public ItemStruct GetItemInfo(TableItems item)
	{
		string key = item.ToString();
		if ( !m_item.ContainsKey(key) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_item[key];
	}
	public TableStruct GetItemInfo(TableItems item, int lv)
	{
		// Tables need a SLOT upgrade row at the level.
		UpgradeStruct slot_lv = GetUpgradeSlot(item.ToString(), lv);
		if ( slot_lv == null )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		return new TableStruct(item, slot_lv);
	}

	// Interior
	public ItemStruct GetItemInfo(InteriorItems item)
	{
		string key = item.ToString();
		if ( !m_item.ContainsKey(key) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_item[key];
	}
	public InteriorStruct GetItemInfo(InteriorItems item, int lv)
	{
		return null;
	}

	// 일반, 마스터 공용메소드
	public List<int> GetStage(AreaItems item)
	{
		// Loads the area's stages on first request. The key list includes only stages that had an
		// orders object.
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}
		if ( !m_stages.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		return m_stages[item].Keys.ToList();
	}
	public int GetNormalStageCount(AreaItems item)
	{
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}
		return GetStage(item).Count;
	}
	/// <summary>
	/// Does not lazy-load, so the area must already be loaded by GetStage, GetStageOrder or another
	/// loading getter; otherwise this throws DataNotFoundException.
	/// </summary>
	public StageStruct GetNormalStageSetting(AreaItems item, int stage)
	{
		if ( !m_stages.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Area: " + item.ToString());

		if ( !m_stages[item].ContainsKey(stage) )
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());

		return m_stages[item][stage];
	}
	public List<OrderStruct> GetStageOrder(AreaItems item, int stage)
	{
		// Lazy-loads the area; a stage that had no orders object throws "Not Found Stage".
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}
		if ( !m_orders.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Area: " + item.ToString());
		if ( !m_orders[item].ContainsKey(stage) )
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());

		return m_orders[item][stage];
	}

	/// <summary>
	/// In all six IsEnableItem overloads, only normal mode consults the stage's opened set, and
	/// every other mode allows every item. They go through GetNormalStageSetting, so the area must
	/// already be loaded.
	/// </summary>
	public bool IsEnableItem(AreaItems area, int stage_no, BowlItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedBowl.Contains(item) )
				return true;
			else
				return false;
		}

		return true;
	}
	public bool IsEnableItem(AreaItems area, int stage_no, GoodsItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedGoods.Contains(item) )
				return true;
			else
				return false;
		}
		return true;
	}
	public bool IsEnableItem(AreaItems area, int stage_no, GuestItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedGuest.Contains(item) )
				return true;
			else
				return false;
		}
		return true;
	}
	public bool IsEnableItem(AreaItems area, int stage_no, MachineItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedMachine.Contains(item) )
				return true;
			else
				return false;
		}
		return true;
	}
	public bool IsEnableItem(AreaItems area, int stage_no, StuffItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedStuff.Contains(item) )
				return true;
			else
				return false;
		}
		return true;
	}
	public bool IsEnableItem(AreaItems area, int stage_no, TableItems item)
	{
		if ( GameExtern.Instance.IsNormalMode )
		{
			StageStruct stage_param = GetNormalStageSetting(area, stage_no);
			if ( stage_param.OpenedWorktable.Contains(item) )
				return true;
			else
				return false;
		}
		return true;
	}

	// 첫 오픈 스테이지를 구함
	public int GetItemOpenStage(AreaItems area, BowlItems item)
	{
		// Returns the first stage, in the dictionary's enumeration order, whose IsOpen matches. No
		// lazy load happens here. The typed overloads throw when no stage opens the item.
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	public int GetItemOpenStage(AreaItems area, GoodsItems item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	public int GetItemOpenStage(AreaItems area, GuestItems item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	public int GetItemOpenStage(AreaItems area, MachineItems item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	public int GetItemOpenStage(AreaItems area, StuffItems item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	public int GetItemOpenStage(AreaItems area, TableItems item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + ", Item=" + item.ToString() + "]");
	}
	/// <summary>
	/// Unlike the typed overloads, this one returns 0 when no stage opens the item.
	/// </summary>
	public int GetItemOpenStage(AreaItems area, string item)
	{
		if ( !m_stages.ContainsKey(area) )
			throw new DataNotFoundException("Not Found Stage [key=" + area.ToString() + "]");

		foreach ( KeyValuePair<int, StageStruct> stage in m_stages[area] )
		{
			if ( stage.Value.IsOpen(item) )
				return stage.Key;
		}

		return 0;
	}

	// MachineFunction
	public List<MachineTable> GetMachineFunc(MachineItems item)
	{
		// Throws DataNotFoundException for a machine that had no entry in the "table" section.
		if ( !m_machinetable.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_machinetable[item];
	}

	// Goods
	public GoodsStruct GetItemInfo(GoodsItems item)
	{
		if ( !m_goods.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_goods[item];
	}
	public ProductStruct GetItemInfo(ProductItems item)
	{
		if ( !m_bowlimage.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());
		return m_bowlimage[item];
	}
	public int GetGoodsTimeBonus(GoodsItems id)
	{
		if ( m_goods.ContainsKey(id) )
		{
			return m_goods[id].TimeBonus;
		}
		else
		{
			throw new DataNotFoundException("Not Found Goods [key=" + id.ToString() + "]");
		}
	}
	/// <summary>
	/// Sums each listed goods' WaitTime, so wait times 5 and 8 give 13 and an empty list gives 0.
	/// Unknown goods throw through GetItemInfo.
	/// </summary>
	public int GetGoodsDefaultWaitTime(List<GoodsItems> goods)
	{
		int sumWaitTime = 0;
		foreach ( GoodsItems item in goods )
		{
			sumWaitTime += GetItemInfo(item).WaitTime;
		}
		return sumWaitTime;
	}
	/// <summary>
	/// Indexes m_makegoods directly, so a bowl that no goods entry names raises
	/// KeyNotFoundException; m_makebowlimage always has the bowl.
	/// </summary>
	public GoodsRecipe GetRecipe(BowlInfo bowl)
	{
		return new GoodsRecipe(bowl, m_makegoods[bowl.ID], m_makebowlimage[bowl.ID]);
	}

	/// <summary>
	/// The six upgrade getters return null for an unknown item or level rather than throwing. The
	/// struct builders above turn that null into DataNotFoundException.
	/// </summary>
	public UpgradeStruct GetUpgradeOperationTime(string key, int lv)
	{
		if ( !m_upgrade_Operation.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Operation[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Operation[key][lv];
	}

	public UpgradeStruct GetUpgradeSlot(string key, int lv)
	{
		if ( !m_upgrade_Slot.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Slot[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Slot[key][lv];
	}

	public UpgradeStruct GetUpgradePrice(string key, int lv)
	{
		if ( !m_upgrade_Price.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Price[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Price[key][lv];
	}

	public UpgradeStruct GetUpgradePlaytime(string key, int lv)
	{
		if ( !m_upgrade_Playtime.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Playtime[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Playtime[key][lv];
	}

	public UpgradeStruct GetUpgradeWaittime(string key, int lv)
	{
		if ( !m_upgrade_Waittime.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Waittime[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Waittime[key][lv];
	}

	public UpgradeStruct GetUpgradeBonus(string key, int lv)
	{
		if ( !m_upgrade_Bonus.ContainsKey(key) )
			return null;
		if ( !m_upgrade_Bonus[key].ContainsKey(lv) )
			return null;
		return m_upgrade_Bonus[key][lv];
	}

	// indame Item List
	public List<InGameItemV3> GetUnlimitIngameItem(AreaItems area)
	{
		// Returns null for an unknown area; otherwise returns a new list of that area's slot
		// items.
		if ( !m_ingamev3_unlimit.ContainsKey(area) )
			return null;
		return m_ingamev3_unlimit[area].Values.ToList();
	}
	/// <summary>
	/// Returns null for an unknown area or a slot outside 0 to 2.
	/// </summary>
	public InGameItemV3 GetUnlimitIngameItem(AreaItems area, int slot)
	{
		if ( !m_ingamev3_unlimit.ContainsKey(area) )
			return null;
		if ( !m_ingamev3_unlimit[area].ContainsKey(slot) )
			return null;
		return m_ingamev3_unlimit[area][slot];
	}

	public List<InGameItemV3> GetNormalIngameItem(AreaItems area)
	{
		if ( !m_ingamev3_normal.ContainsKey(area) )
			return null;
		return m_ingamev3_normal[area].Values.ToList();
	}
	public InGameItemV3 GetNormalIngameItem(AreaItems area, int slot)
	{
		if ( !m_ingamev3_normal.ContainsKey(area) )
			return null;
		if ( !m_ingamev3_normal[area].ContainsKey(slot) )
			return null;
		return m_ingamev3_normal[area][slot];
	}

	public List<InGameItemV3> GetMasterIngameItem(AreaItems area)
	{
		if ( !m_ingamev3_master.ContainsKey(area) )
			return null;
		return m_ingamev3_master[area].Values.ToList();
	}
	public InGameItemV3 GetMasterIngameItem(AreaItems area, int slot)
	{
		if ( !m_ingamev3_master.ContainsKey(area) )
			return null;
		if ( !m_ingamev3_master[area].ContainsKey(slot) )
			return null;
		return m_ingamev3_master[area][slot];
	}

	public List<InGameItemV3> GetRankingIngameItem(AreaItems area)
	{
		if ( !m_ingamev3_ranking.ContainsKey(area) )
			return null;
		return m_ingamev3_ranking[area].Values.ToList();
	}
	public InGameItemV3 GetRankingIngameItem(AreaItems area, int slot)
	{
		if ( !m_ingamev3_ranking.ContainsKey(area) )
			return null;
		if ( !m_ingamev3_ranking[area].ContainsKey(slot) )
			return null;
		return m_ingamev3_ranking[area][slot];
	}

	/// <summary>
	/// For each key that names an InGameItems value with grouped entries, reads "sale" and calls
	/// Buy(true) on every grouped copy when it is 2 and Buy(false) for any other value.
	/// </summary>
	public void SetIngameItemSale(SimpleJSON.JSONNode node)
	{
		foreach(string key in node.Keys)
		{
			if(!Enum.IsDefined(typeof(InGameItems), key))
				continue;

			InGameItems eKey = (InGameItems)Enum.Parse(typeof(InGameItems), key);
			if(m_ingamev3_ItemAll.ContainsKey(eKey))
			{
				for(int i=0; i < m_ingamev3_ItemAll[eKey].Count; i++)
				{
					int sale = node[key]["sale"].AsInt;
					// 2 : on, 3 : off
					if (sale == 2)
						m_ingamev3_ItemAll[eKey][i].Buy(true);
					else
						m_ingamev3_ItemAll[eKey][i].Buy(false);
				}
			}
		}
	}

	/// <summary>
	/// Applies the flag to every grouped copy; items with no grouped entries are ignored.
	/// </summary>
	public void SetIngameItemSale(InGameItems item, bool bSale)
	{
		if(m_ingamev3_ItemAll.ContainsKey(item))
		{
			for(int i=0; i<m_ingamev3_ItemAll[item].Count; i++)
			{
				m_ingamev3_ItemAll[item][i].Buy(bSale);
			}
		}
	}

	public List<PictureBook> GetPictureBook(AreaItems area)
	{
		// Returns the stored sorted list itself. LoadPictureBook gives every AreaItems value a
		// list, so this throws only before step 1 has run.
		if ( m_picturebook.ContainsKey(area) )
			return m_picturebook[area];
		else
			throw new DataNotFoundException("Not Fount PictureBook AreaItems: " + area);
	}

	public List<TutorialStruct> GetTutorialList(GoodsItems goods)
	{
		// Returns a new list holding the same tutorial objects, so a caller may reorder or remove
		// entries without touching the stored list. Returns null when the goods has no tutorial.
		if ( !m_tutorial.ContainsKey(goods) )
			return null;
		return new List<TutorialStruct>(m_tutorial[goods]); //복사할당
	}
	public List<TutorialStruct> GetTutorialList(string key)
	{
		if ( !m_ui_tutorial.ContainsKey(key) )
			return null;
		return new List<TutorialStruct>(m_ui_tutorial[key]);
	}

	public List<IntroScene> GetIntroScene(string scenename)
	{
		// Returns the stored list itself; only scene1 to scene5 exist.
		if ( !m_IntroScene.ContainsKey(scenename) )
			throw new DataNotFoundException("Not Fount TutotalStruct m_IntroScene: " + scenename);
		return m_IntroScene[scenename];
	}

	public LocalMailStruct GetLocalMail(LocalMailID id)
	{
		if ( !m_LocalMail.ContainsKey(id) )
			return null;
		return m_LocalMail[id];
	}

	public List<LocalMailID> FindLocalMail(AreaItems area, AchivementItems trigger)
	{
		// Hashes the ACHIVES case name, the area name and the trigger name in the same
		// concatenation LoadMailContents used, so only mails whose Case converts to that same name
		// match. Returns the IDs in stored order, or an empty list.
		string value = (LocalMailSendCase.ACHIVES.ToString() + area.ToString() + trigger.ToString());
		string hash = Crypt.SHA1_HASH(value);

		List<LocalMailID> result = new List<LocalMailID>();
		if ( m_LocalMailHash.ContainsKey(hash) )
		{
			foreach ( LocalMailStruct item in m_LocalMailHash[hash] )
			{
				result.Add(item.ID);
			}
		}

		return result;
	}

	public List<LocalMailID> FindLocalMail(AreaItems area, int trigger)
	{
		// Stage variant: uses the STAGE case name with the stage number as decimal text, so stage
		// 5 contributes "5".
		string value = (LocalMailSendCase.STAGE.ToString() + area.ToString() + trigger.ToString());
		string hash = Crypt.SHA1_HASH(value);

		List<LocalMailID> result = new List<LocalMailID>();
		if ( m_LocalMailHash.ContainsKey(hash) )
		{
			foreach ( LocalMailStruct item in m_LocalMailHash[hash] )
			{
				result.Add(item.ID);
			}
		}

		return result;
	}

	public List<MailStruct> GetNoticeMail()
	{
		// Keeps mails whose StartDate is before and whose ExpireDate is after the current UTC
		// time, both strictly, and sorts them oldest CreatDate first.
		List<MailStruct> result = m_NoticeMail.Values.ToList().FindAll(i => i.StartDate < System.DateTime.UtcNow && i.ExpireDate > System.DateTime.UtcNow);
		result.Sort(delegate(MailStruct x, MailStruct y)
		{
			return x.CreatDate.CompareTo(y.CreatDate);
		});
		return result;
	}

	// Message
	public string GetMessage(string id)
	{
		// An unknown id yields a fixed English text for EXIT_QUESTION and otherwise the id
		// followed by ": Key Not Found!".
		if ( !m_Message.ContainsKey(id) )
		{
			if ( id.CompareTo("EXIT_QUESTION") == 0 )
			{
				return "Are you sure you want to exit the game?";
			}
			return id + ": Key Not Found!";
		}
		if ( m_Message[id].Count == 1 )
		{
			return m_Message[id][0];
		}

		int count = m_Message[id].Count;
		// Random.Range with int arguments excludes the upper bound, so with three alternatives
		// rand is 0, 1 or 2.
		int rand = UnityEngine.Random.Range(0, count);
		return m_Message[id][rand];
	}
	public string GetMessage(string id, int idx)
	{
		if ( !m_Message.ContainsKey(id) )
			return id + ": Key Not Found!";
		// A single-entry id returns that entry whatever idx is; otherwise idx indexes the list
		// directly, and an out-of-range idx throws.
		if ( m_Message[id].Count == 1 )
		{
			return m_Message[id][0];
		}

		int count = m_Message[id].Count;
		return m_Message[id][idx];
	}

	// Setting
	public int GetSettingValue(SettingType item)
	{
		// Throws KeyNotFoundException for a setting that LoadSetting did not add.
		return m_Setting[item];
	}

	public int GuestQuestTriggerMaxCount(GuestItems item)
	{
		// A guest with no trigger entry has a max count of 0.
		if(!m_QuestTriggerMaxCount.ContainsKey(item))
		{
			return 0;
		}
		return m_QuestTriggerMaxCount[item];
	}

	public List<GuestQuestItems> GetTriggerQuest(GuestItems item)
	{
		// Unknown guests get a new empty list; known guests get the stored list itself.
		if(!m_QuestTrigger.ContainsKey(item))
		{
			return new List<GuestQuestItems>();
		}
		return m_QuestTrigger[item];
	}

	public GuestItems GetGuestByQuestID(GuestQuestItems id) 
	{
		// Linear search that returns the first guest, in enumeration order, whose trigger list
		// contains the quest, or GuestItems.None when none does.
		foreach(KeyValuePair<GuestItems, List<GuestQuestItems>> pair in m_QuestTrigger)
		{
			if(pair.Value.Contains(id))
			{
				return pair.Key;
			}
		}
		return GuestItems.None;
	}

	public GuestQuestStruct GetGuestQuest(GuestQuestItems item)
	{
		// Throws KeyNotFoundException for a quest that was absent from the "quest" section.
		return m_QuestStruct[item];
	}

	public List<SystemLanguageEx> GetSupportLanguages()
	{
		return m_SupportLanguages;
	}

	public bool IsShowFacebookShare(AreaItems area, int stage)
	{
		if(!m_ShowFaceBookShareStage.ContainsKey(area))
		{
			return false;
		}
		if(!m_ShowFaceBookShareStage[area].Contains(stage))
		{
			return false;
		}
		return true;
	}

	public int PlayTimeCorrection(AreaItems area, int time)
	{
		// Scales by the factor for the current platform and area and rounds up, so a factor of
		// 1.23 and a time of 10 give 12.3, returned as 13. Area value 0 was never added, so it
		// throws KeyNotFoundException.
		double d = m_PlatformPlayTimeCorrection[Config.Instance.PLATFORM][area] * time;
		return (int)Math.Ceiling(d);
	}
	public int WaitTimeCorrection(AreaItems area, int time)
	{
		// Same scaling and rounding, using the wait-time factor.
		double d = m_PlatformWaitTimeCorrection[Config.Instance.PLATFORM][area] * time;
		return (int)Math.Ceiling(d);
	}

	#region 마스터
	public StageStruct GetMasterStageSetting(AreaItems item, int stage)
	{
		// The master getters lazy-load the area first, unlike GetNormalStageSetting.
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}

		if ( !m_masters.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Area: " + item.ToString());

		// Master stages exist only where the master section had an orders object.
		if ( !m_masters[item].ContainsKey(stage) )
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());

		return m_masters[item][stage];
	}
	public List<OrderStruct> GetMasterStageOrder(AreaItems item, int stage)
	{
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}

		if ( !m_masterorders.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Area: " + item.ToString());
		if ( !m_masterorders[item].ContainsKey(stage) )
			throw new DataNotFoundException("Not Found Stage: " + stage.ToString());

		return m_masterorders[item][stage];
	}

	public List<int> GetMasterStage(AreaItems item)
	{
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}

		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}
		if ( !m_masters.ContainsKey(item) )
			throw new DataNotFoundException("Not Found Key: " + item.ToString());

		return m_masters[item].Keys.ToList();
	}
	public int GetMasterStageCount(AreaItems item)
	{
		if ( !m_LoadedStageLevel.Contains(item) )
		{
			LoadStageLevel(item);
		}

		return GetMasterStage(item).Count;
	}
	#endregion

	#region 상점
	public List<ProductShop> GetProductShopDisplayV2()
	{
		// Returns a new list sorted by Seq, ascending; the other display-list getters below follow
		// the same pattern.
		List<ProductShop> datas = m_ProductShopV2.Values.ToList();
		datas.Sort(delegate(ProductShop x, ProductShop y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}
	public List<EnergyShop> GetEnergyShopDisplayV2()
	{
		List<EnergyShop> datas = m_EnergyShopV2.Values.ToList();
		datas.Sort(delegate(EnergyShop x, EnergyShop y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}

	public bool IsEventDate()
	{
		// True only when the event flag is set and the current time lies within the start and end
		// dates, both inclusive.
		if ( GameSetting.Instance.EventShop )
		{
			DateTime currentTime = Extern.GetCurTime();
			if ( currentTime < GameSetting.Instance.EventStartDate )
				return false;
			if ( currentTime > GameSetting.Instance.EventEndDate )
				return false;
			return true;
		}
		else
		{
			return false;
		}
	}
	public ProductShop GetProductShopDisplayV2(int seq)
	{
		// Looks up key seq + 1, so seq 0 returns product slot 1. The energy variant below uses seq
		// as given.
		if ( m_ProductShopV2.ContainsKey(seq + 1) )
			return m_ProductShopV2[seq + 1];

		throw new DataNotFoundException("Not Found Key: " + seq.ToString());
	}
	public EnergyShop GetEnergyShopDisplayV2(int seq)
	{
		if ( m_EnergyShopV2.ContainsKey(seq) )
			return m_EnergyShopV2[seq];

		throw new DataNotFoundException("Not Found Key: " + seq.ToString());
	}
	public List<InappShopV3> GetGemShopDisplayV3()
	{
		List<InappShopV3> datas = m_GemShopV3.Values.ToList();
		datas.Sort(delegate(InappShopV3 x, InappShopV3 y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}
	public InappShopV3 GetGemShopDisplayV3(int slot)
	{
		// The single-slot shop getters return null for an unknown slot instead of throwing.
		if ( m_GemShopV3.ContainsKey(slot) )
			return m_GemShopV3[slot];
		return null;
	}

	public List<InappShopV3> GetConyShopDisplayV3()
	{
		List<InappShopV3> datas = m_CoinShopV3.Values.ToList();
		datas.Sort(delegate(InappShopV3 x, InappShopV3 y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}
	public InappShopV3 GetConyShopDisplayV3(int slot)
	{
		if ( m_CoinShopV3.ContainsKey(slot) )
			return m_CoinShopV3[slot];
		return null;
	}

	public List<InappShopV3> GetTiaraShopDisplayV3()
	{
		List<InappShopV3> datas = m_TiaraShopV3.Values.ToList();
		datas.Sort(delegate(InappShopV3 x, InappShopV3 y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}
	public InappShopV3 GetTiaraShopDisplayV3(int slot)
	{
		if ( m_TiaraShopV3.ContainsKey(slot) )
			return m_TiaraShopV3[slot];
		return null;
	}

	public List<InappShopV3> GetPackageShopDisplayV3()
	{
		List<InappShopV3> datas = m_PackageShopV3.Values.ToList();
		datas.Sort(delegate(InappShopV3 x, InappShopV3 y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}
	public InappShopV3 GetSpcialShopDisplayV3(int slot)
	{
		if ( m_PackageShopV3.ContainsKey(slot) )
			return m_PackageShopV3[slot];
		return null;
	}

	public List<InappShopV3> GetEventShopDisplayV3()
	{
		List<InappShopV3> datas = m_EventShopV3.Values.ToList();
		datas.Sort(delegate (InappShopV3 x, InappShopV3 y)
		{
			return x.Seq.CompareTo(y.Seq);
		});
		return datas;
	}

	public InappShopV3 GetEventShopDisplayV3(int slot)
	{
		if(m_EventShopV3.ContainsKey(slot))
			return m_EventShopV3[slot];
		return null;
	}

	public InappShopV3 GetStarterShopDisplayV3(AreaItems areaid)
	{
		// Returns null for an area with no start package.
		if ( m_StartPackageV3.ContainsKey(areaid) )
			return m_StartPackageV3[areaid];
		return null;
	}

	public InappShopV3 GetSeasonShopInappShopV3(int nSlot = 1)
	{
		// Defaults to slot 1 and delegates to the condition shop; what it returns for a shop that
		// was never set is decided by ConditionInappShopV3.
		return m_SeasonShopV3.GetInappShopV3(nSlot);
	}
	public InappShopV3 GetWelcomeShopInappShopV3(int nSlot = 1)
	{
		return m_WelcomeShopv3.GetInappShopV3(nSlot);
	}
	public InappShopV3 GetComeBackInappShopV3(int nSlot = 1)
	{
		return m_ComeBackShopv3.GetInappShopV3(nSlot);
	}
	public ConditionInappShopV3 GetSeasonShopV3()
	{
		return m_SeasonShopV3;
	}
	public ConditionInappShopV3 GetWelcomeShopV3()
	{
		return m_WelcomeShopv3;
	}
	public ConditionInappShopV3 GetComeBackShopV3()
	{
		return m_ComeBackShopv3;
	}
	#endregion

	#region 개인화
	public List<CostumeStructV2> GetCostumeV2(CostumeParts part)
	{
		// Every part got a table in step 10, so this returns a new list for any CostumeParts
		// value.
		return m_CostumeV2[part].Values.ToList();
	}
	public CostumeStructV2 GetCostumeV2(CostumeParts part, string id)
	{
		// An unknown id falls back to a fixed default entry for hair, dress, eye and doll, and
		// those defaults must exist or the indexer throws. Any other part returns null.
		if(m_CostumeV2[part].ContainsKey(id))
			return m_CostumeV2[part][id];
		switch(part)
		{
			case CostumeParts.HAIR: return m_CostumeV2[part]["CUS_2000"];
			case CostumeParts.DRESS: return m_CostumeV2[part]["CUS_1000"];
			case CostumeParts.EYE: return m_CostumeV2[part]["CUS_3000"];
			case CostumeParts.DOLL: return m_CostumeV2[part]["CUS_5000"];
		}

		return null;
	}

	public List<CostumeDisplayV2> GetCostumeDisplayV2(CostumeParts part)
	{
		return m_CostumeDisplayV2[part].Values.ToList();
	}
	public CostumeDisplayV2 GetCostumeDisplayV2(CostumeParts part, int id)
	{
		// Looks up by the integer key within the part and returns null when it is absent.
		if ( m_CostumeDisplayV2[part].ContainsKey(id) )
			return m_CostumeDisplayV2[part][id];

		return null;
	}

	public CostumeDisplayV2 GetCostumeDisplayV2(string id)
	{
		// Looks up by Product string across all parts and returns null when it is absent.
		if ( m_CostumeDisplayID.ContainsKey(id) )
			return m_CostumeDisplayID[id];
		return null;
	}
	#endregion

	#region 파워볼
	public int GetPowerBallV2Price(PowerBallItems item)
	{
		// Throws DataNotFoundException for items other than the three spin prices.
		if ( m_PowerBallV2Price.ContainsKey(item) )
			return m_PowerBallV2Price[item];
		throw new DataNotFoundException("GetPowerBallPrice: " + item);
	}
	public KeyValuePair<MoneyTypes, int> GetPowerBallV2Reward(PowerBallItems item)
	{
		// Throws DataNotFoundException for items other than the four match rewards.
		if ( m_PowerBallV2Reward.ContainsKey(item) )
			return m_PowerBallV2Reward[item];
		throw new DataNotFoundException("Getm_PowerBallV2Reward: " + item);
	}
	#endregion

	public List<string> GetNotMoveGuest(AreaItems area)
	{
		// Returns the special_guest list for the area itself, or null when the area had none.
		if (m_SpecialGuest.ContainsKey(area))
			return m_SpecialGuest[area];

		return null;
	}

	public bool IsNotiPhone()
	{
		// True only when SystemInfo.deviceModel exactly matches a noti_phone entry.
		if (m_NotiPhoneDic.ContainsKey(SystemInfo.deviceModel))
			return true;
		return false;
	}
	
	public EpisodeStruct GetEpisodes(EpisodeTypes episode)
	{
		// Throws KeyNotFoundException for value 0 or an episode that step 12 did not load.
		return m_EpisodeStruct[episode];
	}

	public StoryStruct GetStories(StoryTypes story)
	{
		return m_StoryStruct[story];
	}

	public Dictionary<int, StoryScript> GetScenarioScripts(StoryTypes story)
	{
		// Returns the stored table itself; value 0 and ST_0000 have no entry and throw.
		return m_StoryScript[story];
	}

	public string GetPrivacyPolicyVersion()
	{
		// The policy getters throw KeyNotFoundException until step 13 has run.
		return m_PrivacyPolicy["version"];
	}
	public string GetPrivacyPolicyFaq()
	{
		return m_PrivacyPolicy["faq"];
	}
	public string GetPrivacyPolicyPolicy()
	{
		return m_PrivacyPolicy["policy"];
	}
	public List<KeyValuePair<string, string>> GetPrivacyPolicyLink()
	{
		return m_PrivacyPolicyLinks;
	}

	public CollaboEvent GetCollaboEvent(AreaItems area)
	{
		// Returns null for an area with no collabo event.
		if (m_CollaboDic.ContainsKey(area))
			return m_CollaboDic[area];
		return null;
	}

	public string GetMopubKey(string key)
	{
		// Returns an empty string when the key was not in the "global" ad key set.
		if (m_MopubKeyDic.ContainsKey(key))
			return m_MopubKeyDic[key];
		return string.Empty;
	}
}
