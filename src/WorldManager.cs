using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Root of the world map scenes (FIRST_WORLD, SECOND_WORLD). It puts up the currency bar and the
/// world menu, loads the bundles the map needs and has WorldObjectManager build it, then runs the
/// world's opening: the tutorial or the daily reward, and the mail, friends and ads data. World
/// clicks (m_bEnableClick) stay off until that opening is over, and while a restaurant is entered.
/// </summary>
public class WorldManager : MonoBehaviour
{
	private static WorldManager _instance = null;
	public static WorldManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(WorldManager)) as WorldManager;
				if (_instance == null)
				{
					GameObject obj = new GameObject("WorldManager");
					_instance = obj.AddComponent(typeof(WorldManager)) as WorldManager;
				}
			}
			return _instance;
		}
	}

	public static WorldManager GetPtr()
	{
		return Instance;
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public bool m_bEnableClick = false;

	// The player's chef standing on the map in the costume she wears.
	NormaSkinManager m_WorldNorma = null;
	AreaItems m_StageArea;

	void Start()
	{
		Extern.UIRootChange_WebGl();
		m_bEnableClick = false;

		UserMoneyUI.Instance.Init();
		WorldMenuUI.Instance.Init();

		// A ranking event that runs when the player arrives from the title is announced first; the
		// map is loaded when that popup is closed.
		if (Extern.m_OldScene == SCENE.TITLE && RankingEvent.Instance.State == RankingRunningState.PLAY)
			RankingOpenPopup.Instance.Init();
		else
			LoadAssetBundleData();
	}

	void Update()
	{
		ModelManager.Instance.GetAdvertisementInfo().CheckRefreshData();
	}

	/// <summary>
	/// The chef's costumes, then (second world) the "secondworld" bundle, then the map.
	/// </summary>
	public void LoadAssetBundleData()
	{
		LoadMyAssetBundle.Instance.Load("normaskin", delegate
		{
			if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
				LoadMyAssetBundle.Instance.Load("secondworld", LoadDoneWorld, true);
			else
				LoadDoneWorld();
		}, true);
	}

	private void LoadDoneWorld()
	{
		WorldObjectManager.Instance.InitWorldObjectManager();
		WorldObjectManager.Instance.LoadWorldChar();

		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
			WorldObjectManager.Instance.CreateDog();
		else
			WorldObjectManager.Instance.CreateWorldLooloo();

		// Santa sells the season's package while the notice's season shop is open.
		ConditionInappShopV3 season = JsonParse.Instance.GetSeasonShopV3();
		if (season.CheckActiveShopDate() && season.CheckStatus())
		{
			GameObject santa = Instantiate(Resources.Load("World/Santa")) as GameObject;
			santa.AddComponent<Santa>().InitSanta();
		}

		// The popups show the chef too (daily reward, beauty salon ...); she is made once and kept.
		if (GameExtern.Instance.m_Norma == null)
		{
			NormaSkinManager norma = new GameObject("Norma").AddComponent<NormaSkinManager>();
			norma.transform.parent = GameExtern.Instance.transform;
			norma.CreateSkin(Vector3.zero, DIR.LEFT, 0, norma.transform);
			GameExtern.Instance.m_Norma = norma;
		}
		SetChangeSkinWorldNorma();

		// The expiry timers of the event costumes she owns start checking once she is on the map.
		if (FindObjectOfType(typeof(EventCostumeExpireControl)) != null)
			EventCostumeExpireControl.Instance.CheckTimeBonus();

		// Coming from the second world's intro, the player is told the new world is open.
		if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD && GameSetting.Instance.AlertMsgOfSecondWorld)
		{
			GameSetting.Instance.AlertMsgOfSecondWorld = false;
			GameSetting.Instance.SaveSetting();
			DefaultToast.Instance.Init(Extern.GetMsg("WORLD2_INFO1"), 3.0f, 0, 0);
		}

		SendSocialPacket();
		ModelManager.Instance.GetAdvertisementInfo().SendAdvertisementInfo();

		if (WorldObjectManager.Instance.CheckTutorial())
			m_bEnableClick = true;
		else if (Extern.m_OldScene == SCENE.TITLE || Extern.m_OldScene == SCENE.FIRST_INTRO || Extern.m_OldScene == SCENE.SECOND_INTRO)
			SendDailyPacket();
		else
			m_bEnableClick = true;
	}

	/// <summary>
	/// The day's login bonus: when the server has a new one, its calendar opens by itself, and the
	/// world's opening ends when it is closed (SendTriggerPacket(true)).
	/// </summary>
	private void SendDailyPacket()
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error == Errors.OK && ModelManager.Instance.GetDailyData().GetTodayBonus().IsNew == 1)
				DailyRewardPopup.Instance.Init(false);
			else
				m_bEnableClick = true;
		};
		req.m_nCmd = Cmds.DAILY;
		VirtualServer.Instance.PushPacket(req);
	}

	/// <summary>
	/// The mailbox (the gifts' post list) and the friends' gift state.
	/// </summary>
	private void SendSocialPacket()
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error != Errors.OK)
				return;
			OperaterMailManager.Instance.Init(response["gift"]["post_list"] as JSONArray);
			FacebookSDKManager.Instance.SetFriendInfoFromServer(response);
			WorldMenuUI.Instance.CheckNewMail();
		};
		req.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(req);
	}

	/// <summary>
	/// The quest progress collected (QUEST_UPDATE). Quests the answer completes show it on their
	/// guest; with showPopup their popups open at once as well.
	/// </summary>
	public void SendQuestPacket(bool showPopup)
	{
		string quest = ModelManager.Instance.GetGuestQuestManager().GetQuestString();
		if (quest.Length == 0)
			return;

		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(quest, "quest");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error != Errors.OK)
				return;

			List<GuestQuestItems> completeList = new List<GuestQuestItems>();
			for (int i = 0; i < response["quest"].Count; ++i)
			{
				if (response["quest"][i]["status"].AsInt != (int)GuestQuestStatus.Complete)
					continue;
				GuestQuestItems id = (GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value);
				WorldObjectManager.Instance.CompleteQuestIcon(JsonParse.Instance.GetGuestByQuestID(id));
				completeList.Add(id);
			}
			WorldMenuUI.Instance.UpdateQuestBtn();

			if (showPopup && completeList.Count > 0)
				QuestPopupManager.Instance.InitQuestManager(completeList, GuestQuestStatus.Complete);
		};
		req.m_nCmd = Cmds.QUEST_UPDATE;
		VirtualServer.Instance.PushPacket(req);
	}

	/// <summary>
	/// The triggers collected (WorldObjectManager sends them). endOpening is true from the daily
	/// reward the world opened by itself: closing it ends the world's opening.
	/// </summary>
	public void SendTriggerPacket(bool endOpening)
	{
		WorldObjectManager.Instance.SendTriggerPacket();
		if (endOpening)
			m_bEnableClick = true;
	}

	/// <summary>
	/// A world object was tapped: a restaurant (WorldShop) opens its stage map, or the unlock popup
	/// while it is locked. During the tutorial only the restaurant its step names may be entered.
	/// </summary>
	public void CollisionObject(GameObject obj)
	{
		if (!obj.name.StartsWith("Shop_") || !UITutorialManager.Instance.IsButtonDown(obj.name))
		{
			m_bEnableClick = true;
			return;
		}

		AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), obj.name.Replace("Shop_", string.Empty));
		if (ModelManager.Instance.GetStageModel().GetAreaStars(area) < 0)
		{
			OpenThemaPopup.Instance.Init(GameExtern.Instance.GetPreviousThemeID(area), area);
			m_bEnableClick = true;
			return;
		}

		Sound.Play(SND.RESTAURANT_BT_SND, false, false);
		StartStage(area);
	}

	/// <summary>
	/// Enters the area's stage map in normal mode: its bundle, its stages (STAGE_INFO) and, when the
	/// server's hash differs from the kept one, its item levels (ITEM_INFO).
	/// </summary>
	public void StartStage(AreaItems area)
	{
		m_bEnableClick = false;
		m_StageArea = area;
		GameExtern.Instance.AreaItem = area;
		GameExtern.Instance.m_GameMode = GameMode.NORMAL;

		LoadMyAssetBundle.Instance.Load(area.ToString(), SendStageInfoPacket, true);
	}

	private void SendStageInfoPacket()
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_StageArea.ToString(), "area_id");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error != Errors.OK)
			{
				m_bEnableClick = true;
				return;
			}

			if (LocalData.Instance.CompareHash(m_StageArea, HashItems.ITEMS))
				GoCircleStage();
			else
				SendItemInfoPacket();
		};
		req.m_nCmd = Cmds.STAGE_INFO;
		VirtualServer.Instance.PushPacket(req);
	}

	private void SendItemInfoPacket()
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(m_StageArea.ToString(), "area_id");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error != Errors.OK)
			{
				m_bEnableClick = true;
				return;
			}
			GoCircleStage();
		};
		req.m_nCmd = Cmds.ITEM_INFO;
		VirtualServer.Instance.PushPacket(req);
	}

	private void GoCircleStage()
	{
		Extern.GoScene(SCENE.CIRCLE_STAGE, Extern.m_CurScene);
	}

	/// <summary>
	/// The ranking lobby, while the event runs or gives its rewards (RankingBoard, the menu's
	/// ranking button), with the player's part in it (RANKING_INFO) that the lobby shows.
	/// </summary>
	public void GoRankingLobby()
	{
		RankingRunningState state = RankingEvent.Instance.State;
		if (state != RankingRunningState.PLAY && state != RankingRunningState.REWARD)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"));
			return;
		}

		m_bEnableClick = false;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error == Errors.RANKING_CLOSE)
				GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), delegate { NoticeManager.Instance.InitForOnlyRankingEvent(null); });
			if (error != Errors.OK)
			{
				m_bEnableClick = true;
				return;
			}
			LoadMyAssetBundle.Instance.Load("ranking", delegate
			{
				Extern.GoScene(SCENE.RANKING_LOBBY, Extern.m_CurScene);
			}, true);
		};
		req.m_nCmd = Cmds.RANKING_INFO;
		VirtualServer.Instance.PushPacket(req);
	}

	/// <summary>
	/// Puts the chef on the map again in what she wears now.
	/// </summary>
	public void SetChangeSkinWorldNorma()
	{
		if (m_WorldNorma != null)
			m_WorldNorma.DeleteNorma();

		m_WorldNorma = new GameObject("WorldNorma").AddComponent<NormaSkinManager>();
		m_WorldNorma.transform.parent = transform;
		m_WorldNorma.CreateSkin(Vector3.zero, DIR.LEFT, 0, transform);
		m_WorldNorma.ShowWorldNorma(new Vector3(1150f, 120f, -30f), new Vector3(0.33f, 0.33f, 1f), DIR.LEFT, 0, transform);
		m_WorldNorma.SetNormaMotion(NORMA_MOTION.IDLE, true);
	}

	public void SendCostumeEquip()
	{
		ModelManager.Instance.GetCostumeData().SendCostumeEquip();
	}
}
