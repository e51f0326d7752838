/*
 * Runs the ranking-event lobby scene. Start spawns the background and walks a queue of open areas
 * one at a time, asking the server for item info only where the local hash differs, and then calls
 * InitData to build the menus, the three-slot shop carousel and the orbiting kitchen and interior
 * upgrade buttons. Choosing an area rotates three parallel lists (shops, dishes, king faces) that
 * share one position index, and then recomputes the upgrade percentages. Each server call is a
 * Request component pushed to VirtualServer with a callback, and m_bSendPacket stops info and
 * stage-start requests from overlapping. Update animates the ticket counter and the upgrade
 * buttons.
 */
#region

using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

#endregion

public class RankingLobbyManager : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so GetClass returns null before Awake and after the
	/// scene object is destroyed.
	/// </summary>
	private static RankingLobbyManager	s_instance;
	/// <summary>
	/// Set only by OnBtnExit. Every button handler returns early once it is set, so no popup opens
	/// while the scene change is pending.
	/// </summary>
	private	bool						m_bRunDestory = false;
	private	Sound						m_Sound = null;
	/// <summary>
	/// False while InitData runs, and set true only at the end of InitDataForBase.
	/// </summary>
	public	bool						m_bAllReady = false;
	/// <summary>
	/// Set while a RANKING_INFO or RANKING_STAGE_START request is in flight and cleared in their
	/// callbacks. GoRefreshRankingData sets it and never clears it, so no further info or start
	/// request goes out before leaving the scene.
	/// </summary>
	private	bool						m_bSendPacket = false;
	
	private GameObject					m_objMenuLeft = null;
	private GameObject					m_objMenuRight = null;
	private RankingStageSlotCtrl		m_stageSlotCtrl = null;
	private UILabel						m_labelRankingTick = null;
	private RankingKingFaceSlotCtrl		m_rankingKingFaceSlotCtrl = null;

	/// <summary>
	/// SetNowSelectShow uses one index i, bounded by this list's count, for shops, dishes and king
	/// faces. The other two lists therefore need at least as many entries as there are shops, and
	/// InitDataForShop adds three of each.
	/// </summary>
	private List<RankingLobbyShop>		m_listLobbyShop = new List<RankingLobbyShop>();
	private List<RankingLobbyDish>		m_listLobbyDish = new List<RankingLobbyDish>();
	private List<RankingKingFaceSlot>	m_listLobbyKingFace = new List<RankingKingFaceSlot>();

	/// <summary>
	/// Ticket count currently shown. ProcUI steps it one at a time toward the stored user value.
	/// </summary>
	private int							m_nNowRankingTicketCount = 0;
	/// <summary>
	/// Only ever increased by deltaTime. Once it passes 0.25 seconds, ProcUI steps the count on
	/// every frame in which the counts differ.
	/// </summary>
	private float						m_fNowCheckTimeForRankingTicket = 0.0f;

	/// <summary>
	/// Starts at -1 so the first SetNowSelectShow call, even with index 0, is not skipped by its
	/// same-index check.
	/// </summary>
	private int							m_nNowSelectShopIndex = -1;

	private GameObject					m_objCenterUIPrefab = null;
	private UIButton					m_btnKitchen = null;
	private UIButton					m_btnInterior = null;
	/// <summary>
	/// Captured in InitCenterUI. ProcUpgradeInfo computes each frame's orbit offset around these
	/// fixed centres rather than around the moving position.
	/// </summary>
	private Vector3						m_originInteriorPos;
	private Vector3						m_originKitchenPos;
	/// <summary>
	/// Height of the kitchen button's sprite. Half of it is taken off both connecting lines'
	/// widths.
	/// </summary>
	private int							m_nUpgradeButtonHeight = 0;
	private UILabel						m_labelKitchenPer;
	private UILabel						m_labelInteriorPer;
	private UISprite					m_sprKitchenLine;
	private UISprite					m_sprInteriorLine;
	/// <summary>
	/// Orbit angles in degrees. Interior starts at 180, so the two buttons begin on opposite sides
	/// of their ellipses.
	/// </summary>
	private float						m_kitchenMoveAngle = 0.0f;
	private float						m_interiorMoveAngle = 0.0f;
	
	/// <summary>
	/// Queue of areas still to check. SendItemInfoPacket removes entries from the front until it is
	/// empty.
	/// </summary>
	private List<AreaItems>				m_listLoadAreaUpgradeInfo = new List<AreaItems>();
	
	public static RankingLobbyManager GetClass()
	{
		return s_instance;
	}

	/// <summary>
	/// Sets the singleton early so other objects can reach it from their Start. The money UI is
	/// created hidden here and shown by InitDataForBase.
	/// </summary>
	void	Awake()
	{
        s_instance = this;
		UserMoneyUI.Instance.Init();
		UserMoneyUI.Instance.Hide();
	}
	
	/// <summary>
	/// Stops the looping background music started in Start, since that Sound object is held only by
	/// this component.
	/// </summary>
	void	OnDestroy()
	{
		s_instance = null;
		if (m_Sound)
		{
			m_Sound.Stop();
		}
	}
	
	void	Update()
	{
		ProcUI();
		ProcUpgradeInfo();		
	}
	
	// 시작할때 한번
	void	Start()
	{
		// InitData runs from inside SendItemInfoPacket. That happens immediately when no area
		// needs a request, or later from the Invoke chain, so the music and analytics below may
		// start before or after the lobby UI exists.
		Extern.UIRootChange_WebGl();

		GameObject objPrefab;
        objPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyBg");				
        GameObject objTmp = GameObject.Instantiate(objPrefab) as GameObject;
		objTmp.transform.localPosition = new Vector3(0, 0, -400);
		objTmp.transform.localScale = new Vector3(1, 1, 1);
		MyAssetBundle.ChangeShader(objTmp.gameObject);

		// This list is the queue that SendItemInfoPacket drains with RemoveAt(0). RankingEvent's
		// OpenAreaID is iterated again later by InitDataForShop and InitDataForBase.
		m_listLoadAreaUpgradeInfo = RankingEvent.Instance.OpenAreaID.DeepCopy() as List<AreaItems>;

		// 정보를 보내준다.
		SendItemInfoPacket();
		
		// 배경음악 틀기
		m_Sound = Sound.Play(SND.RANKING_TITLE_BGM_SND, true, true);

		GameAnalyticsManager.Instance.GAPopupLog ("4. world chef page show");
	}

	void	InitData()
	{
		// In NONE or LOCK state no UI is built. The player only sees the close message, and
		// GoWorldScene runs when it is confirmed.
		if (RankingEvent.Instance.State == RankingRunningState.NONE || RankingEvent.Instance.State == RankingRunningState.LOCK)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoWorldScene);
			return;
		}
		m_bAllReady = false;

		GameExtern.Instance.m_GameMode = GameMode.RANKING;
		// Order matters: InitDataForUI creates the king-face controller that InitDataForShop
		// searches for slots, and InitDataForBase later uses objects from all three calls.
		InitDataForUI();
		InitDataForShop();
        InitCenterUI();

		if (RankingEvent.Instance.State == RankingRunningState.PLAY)
		{
			// An unregistered player in PLAY state gets the profile popup instead of the base
			// setup. InitDataForBase is public so it can be called once registration is done.
			// Every other state builds the base directly.
			if (RankingEvent.Instance.m_bRegistered)
			{
				InitDataForBase();
			}
			else
			{
				RankingSelectProfilePopup.GetClass();
			}
		}
		else
		{
			InitDataForBase();
		}

		// The rank request goes out only when no leaderboard info is held yet.
		if (RankingEvent.Instance.m_myLeaderBoardInfo == null)
		{
			SendRankingRankPacket();
		}
	}

	public	void	InitDataForBase()
	{
		UserMoneyUI.Instance.Show();

		m_labelRankingTick.text = ModelManager.Instance.GetUserData().RankingTicket.GetByTheThousands();

		// With no area chosen, the first area in OpenAreaID order that CheckAreaOpen accepts is
		// selected. If none is accepted, the first entry is used, so OpenAreaID must not be empty
		// here.
		if (RankingEvent.Instance.m_nowSelectAreaItem == AreaItems.NONE)
		{
			List<AreaItems> listArea = RankingEvent.Instance.OpenAreaID;
			for (int i = 0; i < listArea.Count; ++i)
			{
				if (RankingEvent.Instance.CheckAreaOpen(listArea[i]))
				{
					RankingEvent.Instance.m_nowSelectAreaItem = listArea[i];
					break;
				}
			}
			if (RankingEvent.Instance.m_nowSelectAreaItem == AreaItems.NONE)
			{
				RankingEvent.Instance.m_nowSelectAreaItem = listArea[0];
			}
		}

		// GetLobbyShop(AreaItems) returns the shop's m_nDataListIndex, which SetNowSelectShow uses
		// as an index into m_listLobbyShop. The selected area therefore has to be one of the
		// spawned shops.
		int nSelectShop = GetLobbyShop(RankingEvent.Instance.m_nowSelectAreaItem);
		SetNowSelectShow(nSelectShop, true);

		m_rankingKingFaceSlotCtrl.gameObject.SetActive(true);
		m_objMenuLeft.gameObject.SetActive(true);	
		m_objMenuRight.gameObject.SetActive(true);	
		m_stageSlotCtrl.gameObject.SetActive(true);	

		for (int i = 0; i < m_listLobbyShop.Count; ++i)
		{
			m_listLobbyShop[i].RunCheckOpen();
		}

		m_rankingKingFaceSlotCtrl.InitData();
		
		m_stageSlotCtrl.InitData();

		// Syncing the animated count here stops ProcUI from counting up or down from an older
		// value when the base is rebuilt after a RANKING_INFO reply.
		m_nNowRankingTicketCount = ModelManager.Instance.GetUserData().RankingTicket;
		m_labelRankingTick.text = m_nNowRankingTicketCount.GetByTheThousands();

		// In REWARD state the leaderboard opens by itself until all rewards are complete. In PLAY
		// state the one-shot GameExtern flags are cleared as they are used, so each popup shows
		// once, and the upgrade popup wins over the start popup.
		if (RankingEvent.Instance.State == RankingRunningState.REWARD)
		{
			if (RankingEvent.Instance.CheckRankingRewardCompleteTotal() == false)
			{
				OnBtnShowLeaderBoard();
			}
		}
		else if (RankingEvent.Instance.State == RankingRunningState.PLAY)
		{
			if (GameExtern.Instance.m_IsUpgradeShop)
			{
                GameExtern.Instance.m_IsUpgradeShop = false;
                UpgradePopup.Instance.Init(0, false, 1);
			}
			else if (GameExtern.Instance.m_IsStartPopup)
			{
                GameExtern.Instance.m_IsStartPopup = false;
				RankingStartPopup.GetClass();
			}
		}
        m_bAllReady = true;
	}

	/// <summary>
	/// Stamps the refresh time before queuing RANKING_RANK. The callback takes no action for
	/// NO_ERROR, RANKING_CLOSE or any other code.
	/// </summary>
	void	SendRankingRankPacket()
	{
		RankingEvent.Instance.m_fLeaderBoardRefreshTime = Time.time;

		GameObject objReq = new GameObject("Request");
		Request	request = objReq.AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvRankingLeaderBoardPacket;
		request.m_nCmd = Cmds.RANKING_RANK;
		VirtualServer.Instance.PushPacket(request);
	}

	void RecvRankingLeaderBoardPacket(JSONNode response, Errors error)
	{
		switch(error)
		{
		case Errors.NO_ERROR:	
			break;
		case Errors.RANKING_CLOSE:			// 서버 이벤트 종료
			break;
		}
	}

	public	void	SendRankingInfoPacket()
	{
		// A request already in flight makes this return silently, so callers get no reply for a
		// dropped call.
		if (m_bSendPacket == true)
		{
			return;
		}

		GameObject objReq = new GameObject("Request");
        Request request = objReq.AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvRankingInfoPacket;
        request.m_nCmd = Cmds.RANKING_INFO;
        VirtualServer.Instance.PushPacket(request);

		m_bSendPacket = true;
	}

    void RecvRankingInfoPacket(JSONNode response, Errors error)
    {
		// Cleared before the switch, so the guard is released for every error code, including ones
		// that have no case.
		m_bSendPacket = false;

        switch(error)
        {
        case Errors.NO_ERROR:
				UserMoneyUI.Instance.UpdateUserMoney(true);
				// On success the whole base setup runs again: the area choice, the carousel snap,
				// the slot controllers and the ticket counter sync.
				InitDataForBase();
            break;
		case Errors.RANKING_CLOSE:			// 서버 이벤트 종료
				GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
				break;
        }
    }

	/// <summary>
	/// Leaves m_bSendPacket set, which blocks all later info and stage-start requests.
	/// NoticeManager's refresh then calls GoWorldScene when it finishes.
	/// </summary>
	void	GoRefreshRankingData()
	{
		m_bSendPacket = true;
		NoticeManager.Instance.InitForOnlyRankingEvent(GoWorldScene);
	}

	/// <summary>
	/// Returns to whichever world is current, passing RANKING_LOBBY as the second scene argument. A
	/// CurWorld that is neither world causes no scene change.
	/// </summary>
	void	GoWorldScene()
	{
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY);
		}
		else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY);
		}
	}

	public	void	SendRankingStageStartPackect()
	{
		if (m_bSendPacket == true)
		{
			return;
		}
		
		// The flag is set before the request is built, so a second tap during the same frame is
		// also rejected.
		m_bSendPacket = true;
		
		GameObject objReq = new GameObject("Request");
		Request	request = objReq.AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertInt(GameExtern.Instance.RankingStage, "stage");
        request.JsonInsertString(GameExtern.Instance.m_szUseOnceItem, "item_id");
        request.JsonInsertString(GameExtern.Instance.m_szUseFreeItem, "spcial_id");
		request.DoneFun = RecvRankingStageStartPackect;
		request.m_nCmd = Cmds.RANKING_STAGE_START;
		VirtualServer.Instance.PushPacket(request);
	}

	void RecvRankingStageStartPackect(JSONNode response, Errors error)
	{
		m_bSendPacket = false;

		switch(error)
		{
		case Errors.NO_ERROR:
			// Names in use_item that are not InGameItems members are skipped, so Enum.Parse never
			// sees an unknown name. Valid items are appended to m_UseItemList, which is not
			// cleared here.
			JSONNode arrUseItem = response["use_item"];
			for (int i = 0; i < arrUseItem.Count; ++i)
			{
				if (Enum.IsDefined(typeof(InGameItems), arrUseItem[i].Value) == false)
				{
					continue;
				}

				InGameItems inGameItem = (InGameItems)Enum.Parse(typeof(InGameItems), arrUseItem[i].Value);
				GameExtern.Instance.m_UseItemList.Add(inGameItem);
			}
			
			UserMoneyUI.Instance.UpdateUserMoney(true);

		    // StartRankingGame only starts an asset-bundle load, and the scene switch happens
		    // later in LoadStageDone. The logging below therefore runs while the lobby is still
		    // loaded.
		    StartRankingGame();		// 본게임으로 이동
			SendLogForStartRankingGame();
			SendLogForUseTicket();

            int coinValue = response["user"]["add_coin"].AsInt;
            int tiaraValue = response["user"]["add_tiara"].AsInt;
            GameAnalyticsManager.Instance.GAStageStartLog("ranking", GameExtern.Instance.AreaItem, GameExtern.Instance.RankingStage);
            GameAnalyticsManager.Instance.GAStageStartLog("master", GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage);

            // add_tiara and add_coin are signed changes, and only spending (a negative value) is
            // logged, as a positive amount. For example, add_coin of -300 logs 300 Conys.
            if (tiaraValue < 0)
                GameAnalyticsManager.Instance.GAMoenyUseLog("boosts before level start", "Booster", "Tiara", Math.Abs(tiaraValue));
            if (coinValue < 0)
                GameAnalyticsManager.Instance.GAMoenyUseLog("boosts before level start", "Booster", "Conys", Math.Abs(coinValue));

            // Start 로그
            Dictionary<string, string>   eventValues = new Dictionary<string, string>();
            eventValues.Add("Type", "Ranking Game");
            eventValues.Add("Theme ID", GameExtern.Instance.AreaItem.ToString());
            AppsFlyerManager.Instance.SendEventForGlobal("Stage Start", eventValues);
			break;
		case Errors.NOT_ENOUGHT_PARTICIPATION:
			// A participation shortage offers the ticket purchase popup through a confirm box. The
			// coin and item errors further down only show a message and keep the player in the
			// lobby, while the other listed errors lead out via GoRefreshRankingData.
			GameExtern.ConfirmBox(Extern.GetMsg("RANKING_SALEPOPUP_MENT3"), RunBuyRankingTicket, null);
			break;
		case Errors.RANKING_CLOSE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
			break;
		case Errors.RANKING_NOT_OPEN_AREA:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_OPEN_AREA"), GoRefreshRankingData);
			break;
		case Errors.RANKING_NOT_REGIST:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_REGIST"), GoRefreshRankingData);
			break;
		case Errors.RANKING_NOT_TRYING_MODE:
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_TRYING_MODE"), GoRefreshRankingData);
			break;
		case Errors.MISMATCH_TRY_STAGE:
			GameExtern.OkBox(Extern.GetMsg("MISMATCH_TRY_STAGE"), GoRefreshRankingData);
			break;
		case Errors.NOT_ENOUGHT_COIN:
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"), null);
			break;
        case Errors.NOT_EXIST_ITEM:
            GameExtern.OkBox(Extern.GetMsg("NOT_EXIST_ITEM"), null);
            break;
		case Errors.RANKING_FINSHED:
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT6"), GoRefreshRankingData);
			break;
        default:
            break;
		}
	}

	public	void	RunBuyRankingTicket()
	{
		RankingBuyTicketPopup.GetClass();
	}

	void	StartRankingGame()
	{
		// The bundle name is the area enum's string form. LoadStageDone switches to the game scene
		// once loading is done.
		LoadMyAssetBundle.Instance.Load(GameExtern.Instance.AreaItem.ToString(), LoadStageDone, true);
	}

	void	LoadStageDone()
	{
		Extern.GoScene(SCENE.GAME, SCENE.NONE);
	}

	void	SendLogForStartRankingGame()
	{
	}

	void	SendLogForUseTicket()
	{

	}



	void InitDataForShop()
	{
		// Spawns one shop per open area from that area's theme prefab, in OpenAreaID order.
		for (int i = 0; i < RankingEvent.Instance.OpenAreaID.Count; ++i)
		{
			AreaItems areaType = RankingEvent.Instance.OpenAreaID[i];
			GameObject objPrefab;
			objPrefab = GameExtern.Instance.GetThemeObject(areaType);				
			
			GameObject objTmp = GameObject.Instantiate(objPrefab) as GameObject;
			
			RankingLobbyShop LobbyShop = objTmp.AddComponent<RankingLobbyShop>();
			// Index i is passed as both of InitShop's last two arguments. GetLobbyShop(AreaItems)
			// later uses the shop's m_nDataListIndex as an index into this list, which works only
			// while that field equals the shop's list position.
			LobbyShop.InitShop(areaType, true, i, i);
			m_listLobbyShop.Add(LobbyShop);
		}

		GameObject objPrefab2 = null;
        objPrefab2 = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyDish");
		
		GameObject objTmp2 = GameObject.Instantiate(objPrefab2) as GameObject;
		// Dish backgrounds Bg_0 to Bg_2 start at carousel positions 0 to 2, the same starting
		// layout the shops get.
		m_listLobbyDish.Add(objTmp2.transform.Find("Bg_0").gameObject.GetComponent<RankingLobbyDish>());
		m_listLobbyDish.Add(objTmp2.transform.Find("Bg_1").gameObject.GetComponent<RankingLobbyDish>());
		m_listLobbyDish.Add(objTmp2.transform.Find("Bg_2").gameObject.GetComponent<RankingLobbyDish>());
		m_listLobbyDish[0].m_nPosIndex = 0;
		m_listLobbyDish[1].m_nPosIndex = 1;
		m_listLobbyDish[2].m_nPosIndex = 2;


		// These slots are children of the controller created in InitDataForUI, so InitDataForUI
		// must run before this method.
		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_0").gameObject.GetComponent<RankingKingFaceSlot>());
		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_1").gameObject.GetComponent<RankingKingFaceSlot>());
		m_listLobbyKingFace.Add(m_rankingKingFaceSlotCtrl.transform.Find("RankingKingFaceSlot_2").gameObject.GetComponent<RankingKingFaceSlot>());
		m_listLobbyKingFace[0].m_nPosIndex = 0;
		m_listLobbyKingFace[1].m_nPosIndex = 1;
		m_listLobbyKingFace[2].m_nPosIndex = 2;
	}


	public	void	SetNowSelectShow(int nIndex, bool bFirst = false)
	{
		// Choosing the current shop again does nothing, including no UpdateItemInfo call.
		if (nIndex == m_nNowSelectShopIndex)
		{
			return;
		}

		bool bMoving = false;
		// On the first call every shop, dish and king face is reset to its starting position
		// before the rotation below changes anything.
		if (bFirst == true)
		{
			for (int i = 0; i < m_listLobbyShop.Count; ++i)
			{
				m_listLobbyShop[i].ResetPos(bMoving, true);
				m_listLobbyDish[i].ResetPos(bMoving, true);
				m_listLobbyKingFace[i].ResetPos(bMoving, true);
			}
		}

		m_nNowSelectShopIndex = nIndex;
		
		GameExtern.Instance.AreaItem = m_listLobbyShop[m_nNowSelectShopIndex].m_Area;
		RankingEvent.Instance.m_nowSelectAreaItem = GameExtern.Instance.AreaItem;

		// With three shops, the chosen shop always ends at position 0. A shop at 1 shifts every
		// position down by one with wrap, and a shop at 2 shifts every position up by one with
		// wrap. For example, A0 B1 C2 with B chosen becomes B0 C1 A2, and with C chosen becomes C0
		// A1 B2.
		if (m_listLobbyShop[m_nNowSelectShopIndex].m_nPosIndex == 1)
		{		
			for (int i = 0; i < m_listLobbyShop.Count; ++i)
			{
				m_listLobbyShop[i].m_nPosIndex -= 1;
				if (m_listLobbyShop[i].m_nPosIndex < 0)
				{
					m_listLobbyShop[i].m_nPosIndex = m_listLobbyShop.Count - 1;
				}

				// Dishes and king faces copy the shop positions, so index i of all three lists
				// always shares one carousel slot.
				m_listLobbyDish[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
				m_listLobbyKingFace[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
			}

			bMoving = true;
		}
		else if (m_listLobbyShop[m_nNowSelectShopIndex].m_nPosIndex == 2)
		{
			for (int i = 0; i < m_listLobbyShop.Count; ++i)
			{
				m_listLobbyShop[i].m_nPosIndex += 1;
				if (m_listLobbyShop[i].m_nPosIndex >= m_listLobbyShop.Count)
				{
					m_listLobbyShop[i].m_nPosIndex = 0;
				}

				m_listLobbyDish[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
				m_listLobbyKingFace[i].m_nPosIndex = m_listLobbyShop[i].m_nPosIndex;
			}
		}

		for (int i = 0; i < m_listLobbyShop.Count; ++i)
		{
			m_listLobbyShop[i].ResetPos(bMoving, bFirst);
			m_listLobbyDish[i].ResetPos(bMoving, bFirst);
			m_listLobbyKingFace[i].ResetPos(bMoving, bFirst);
		}

		// Runs after the area globals above are updated, so the stage slots, king faces and
		// upgrade percentages reflect the newly chosen area.
		m_stageSlotCtrl.InitDataForMove();
		m_rankingKingFaceSlotCtrl.InitData();
		
		UpdateItemInfo();
	}

	public	RankingLobbyShop	GetLobbyShop(int nPosIndex)
	{
		// Returns the shop now at the given carousel position, or null if no shop has it.
		for(int i = 0; i < m_listLobbyShop.Count; ++i)
		{
			if (m_listLobbyShop[i].m_nPosIndex == nPosIndex)
			{
				return m_listLobbyShop[i];
			}
		}
		return null;
	}

	public	int	GetLobbyShop(AreaItems type)
	{
		// Returns the list index of the shop showing this area, or -1 if no shop shows it.
		for(int i = 0; i < m_listLobbyShop.Count; ++i)
		{
			if (m_listLobbyShop[i].m_Area == type)
			{
				return m_listLobbyShop[i].m_nDataListIndex;
			}
		}
		return -1;
	}

	void InitDataForUI()
	{
		// The two menus and the stage slot controller are parented to the scene's "UI Root", and
		// the king-face controller is created without a parent.
		GameObject UIRoot_2d = GameObject.Find("UI Root");				

		GameObject objPrefab;

        objPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyMenuLeft");				
        m_objMenuLeft = (GameObject)Instantiate(objPrefab, UIRoot_2d.gameObject.transform);
		m_objMenuLeft.transform.localPosition = Vector3.zero;
		m_objMenuLeft.transform.localScale = new Vector3(1, 1, 1);
		m_objMenuLeft.name = "RankingLobbyMenuLeft";
		
        objPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingLobbyMenuRight");				
        m_objMenuRight = (GameObject)Instantiate(objPrefab, UIRoot_2d.gameObject.transform);
		m_objMenuRight.transform.localPosition = Vector3.zero;
		m_objMenuRight.transform.localScale = new Vector3(1, 1, 1);
		m_objMenuRight.name = "RankingLobbyMenuRight";

        objPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingStageSlotCtrl");				
        GameObject objTmp = (GameObject)Instantiate(objPrefab, UIRoot_2d.gameObject.transform);
		objTmp.transform.localPosition = new Vector3(0, -444, 0);
		objTmp.transform.localScale = new Vector3(1, 1, 1);
		m_stageSlotCtrl = objTmp.GetComponent<RankingStageSlotCtrl>();
		m_stageSlotCtrl.gameObject.name = "RankingStageSlotCtrl";


		if (m_objMenuRight != null)
		{
			UIButton BtnExit = m_objMenuRight.transform.Find("Container/ExitBtn").gameObject.GetComponent<UIButton>();
			EventDelegate.Add(BtnExit.onClick, new EventDelegate.Callback(OnBtnExit));
			UIButton BtnInfoPopup = m_objMenuRight.transform.Find("Container/InfoBtn").gameObject.GetComponent<UIButton>();
			EventDelegate.Add(BtnInfoPopup.onClick, new EventDelegate.Callback(OnBtnShowInfoPopup));
			UIButton BtnMedalMissionPopup = m_objMenuRight.transform.Find("Container/MedalMissionBtn").gameObject.GetComponent<UIButton>();
			EventDelegate.Add(BtnMedalMissionPopup.onClick, new EventDelegate.Callback(OnBtnShowMedalMissionPopup));

			UILabel labelText = null;
			labelText = BtnInfoPopup.transform.Find("Label").gameObject.GetComponent<UILabel>();
			labelText.trueTypeFont = Config.Instance.FONT;
			labelText.text = Extern.GetMsg("STAGE_SCREEN_TEXT1");
			labelText = BtnExit.transform.Find("Label").gameObject.GetComponent<UILabel>();
			labelText.trueTypeFont = Config.Instance.FONT;
			labelText.text = Extern.GetMsg("PAUSE_EXIT");
			labelText = BtnMedalMissionPopup.transform.Find("Label").gameObject.GetComponent<UILabel>();
			labelText.trueTypeFont = Config.Instance.FONT;
			labelText.text = Extern.GetMsg("RANKING_TEXT5");
		}
		if (m_objMenuLeft != null)
		{
			// Once this label exists, ProcUI starts animating the ticket count each frame.
			m_labelRankingTick = m_objMenuLeft.transform.Find("Container/PanelTicket/RankingTicketBtn/LabelTicketNum").gameObject.GetComponent<UILabel>();
			UIButton BtnRankingTick = m_objMenuLeft.transform.Find("Container/PanelTicket/RankingTicketBtn").gameObject.GetComponent<UIButton>();
			EventDelegate.Add(BtnRankingTick.onClick, new EventDelegate.Callback(OnBtnBuyRankingTick));
			UIButton BtnLeaderBoard = m_objMenuLeft.transform.Find("Container/RankAngRewardBtn").gameObject.GetComponent<UIButton>();
			EventDelegate.Add(BtnLeaderBoard.onClick, new EventDelegate.Callback(OnBtnShowLeaderBoard));
			
			UILabel labelText = null;
			labelText = BtnLeaderBoard.transform.Find("Label").gameObject.GetComponent<UILabel>();
			labelText.trueTypeFont = Config.Instance.FONT;
			labelText.text = Extern.GetMsg("RANKING_TEXT6");
		}

        objPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingKingFaceSlotCtrl");				
        GameObject objKing = (GameObject)Instantiate(objPrefab);
		objKing.transform.localPosition = Vector3.zero;
		objKing.transform.localScale = new Vector3(1, 1, 1);
		objKing.gameObject.name = "RankingKingFaceSlotCtrl";
		m_rankingKingFaceSlotCtrl = objKing.GetComponent<RankingKingFaceSlotCtrl>();
		m_rankingKingFaceSlotCtrl.gameObject.SetActive(false);

		// Everything built here starts hidden. InitDataForBase activates it, so an unregistered
		// player sees only the profile popup.
		m_objMenuLeft.gameObject.SetActive(false);	
		m_objMenuRight.gameObject.SetActive(false);	
		m_stageSlotCtrl.gameObject.SetActive(false);	
    }

	void	OnBtnExit()
	{
		// The flag is set before the scene change, so repeated taps and the other buttons are
		// ignored from then on.
		if (m_bRunDestory) return;
		m_bRunDestory = true;

		Sound.Play(SND.SELECT_BT_SND);

		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.NONE);
		}
		else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.NONE);
		}
	}

	void	OnBtnShowInfoPopup()
	{
		if (m_bRunDestory) return;
		//랭킹 설명 팝업을 만든다.
		RankingInfoPopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND);
	}

	void	OnBtnBuyRankingTick()
	{
		if (m_bRunDestory) return;
		Sound.Play(SND.SELECT_BT_SND);

		// Tickets can be bought only while the event is in PLAY state. Any other state shows a
		// message instead.
		if (RankingEvent.Instance.State == RankingRunningState.PLAY)
		{
			//랭킹 구매팝업을 만든다.
			RankingBuyTicketPopup.GetClass();
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_ETCPOPUP_MENT9"), null);
		}
	}

	void	OnBtnShowLeaderBoard()
	{
		if (m_bRunDestory) return;

		// 리더보드
		RankingTopInfoBasePopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND);
	}

	void	OnBtnShowMedalMissionPopup()
	{
		if (m_bRunDestory) return;
		
		RankingMedalMissionPopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND);
	}

	void	ProcUI()
	{
		// 랭킹 티켓
		if (m_labelRankingTick != null)
		{
			m_fNowCheckTimeForRankingTicket += Time.deltaTime;
			int nServerRankingTicket = ModelManager.Instance.GetUserData().RankingTicket;
			// Example: shown 5 and stored 8 gives 6, 7, 8 on successive frames once the timer has
			// passed 0.25 seconds. The clamps keep the count from overshooting the stored value.
			if (m_nNowRankingTicketCount != nServerRankingTicket && m_fNowCheckTimeForRankingTicket >= 0.25f)
			{
				if (m_nNowRankingTicketCount < nServerRankingTicket)
				{
					m_nNowRankingTicketCount += 1;
					if (m_nNowRankingTicketCount >= nServerRankingTicket)
					{
						m_nNowRankingTicketCount = nServerRankingTicket;
					}
				}
				else
				{
					m_nNowRankingTicketCount -= 1;
					if (m_nNowRankingTicketCount <= nServerRankingTicket)
					{
						m_nNowRankingTicketCount = nServerRankingTicket;
					}
				}

				if (m_labelRankingTick != null)
				{
					m_labelRankingTick.text = m_nNowRankingTicketCount.GetByTheThousands();
				}
			}
		}
	}

	/// <summary>
	/// Adds up upgrade steps across item groups "M" (slot and operation levels), "T" (slot), "B"
	/// and "S" (price). Each attribute whose maximum is above 1 adds max-1 to the total and, when
	/// the level is at least 1, level-1 to the progress. For example, max 5 at level 3 counts as 2
	/// of 4 steps.
	/// </summary>
	void SetKitchenPercent(AreaItems areaItems)
	{
		int MaxCount = 0;
		int NowCount = 0;
		
		List<ItemStruct> listKitchenItem = JsonParse.Instance.GetItemList(areaItems, "M");
		foreach(ItemStruct item in listKitchenItem)
		{
			int nLevel;
			nLevel = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
			if (item.MaxSlotLevel > 1)
			{
				MaxCount += (item.MaxSlotLevel - 1);
				if (nLevel >= 1)
				{
					NowCount += (nLevel - 1);
				}
			}

			nLevel = ModelManager.Instance.GetItemData().GetOperationLv(item.ID);
			if (item.MaxOperationLevel > 1)
			{
				MaxCount += (item.MaxOperationLevel - 1);
				if (nLevel >= 1)
				{
					NowCount += (nLevel - 1);
				}
			}
		}

		List<ItemStruct> listTableItem = JsonParse.Instance.GetItemList(areaItems, "T");
		foreach(ItemStruct item in listTableItem)
		{
			int nLevel;
			nLevel = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
			if (item.MaxSlotLevel > 1)
			{
				MaxCount += (item.MaxSlotLevel - 1);
				if (nLevel >= 1)
				{
					NowCount += (nLevel - 1);
				}
			}
		}

		List<ItemStruct> listManagerItem = JsonParse.Instance.GetItemList(areaItems, "B");
		foreach(ItemStruct item in listManagerItem)
		{
			int nLevel;
			nLevel = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
			if (item.MaxPriceLevel > 1)
			{
				MaxCount += (item.MaxPriceLevel - 1);
				if (nLevel >= 1)
				{
					NowCount += (nLevel - 1);
				}
			}
		}

		List<ItemStruct> listWaitressItem = JsonParse.Instance.GetItemList(areaItems, "S");
		foreach(ItemStruct item in listWaitressItem)
		{
			int nLevel;
			nLevel = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
			if (item.MaxPriceLevel > 1)
			{
				MaxCount += (item.MaxPriceLevel - 1);
				if (nLevel >= 1)
				{
					NowCount += (nLevel - 1);
				}
			}
		}

		// The cast truncates, so 7 of 9 steps gives 77.7 and shows "77%".
		int Percent = (int)((NowCount * 100f) / MaxCount);
		m_labelKitchenPer.text = Percent.ToString() + "%";
	}

	/// <summary>
	/// Below 30 gives light red, 30 to 69 gives yellow, and 70 or more gives green.
	/// </summary>
	Color GetLabelColor(int Percent)
	{
		Color color;
		if (Percent < 30)
		{
			color = new Color(1f, 0.38f, 0.38f, 1f);
		}
		else if (Percent >= 30 && Percent < 70)
		{
			color = new Color(1f, 0.91f, 0f, 1f);
		}
		else
		{
			color = new Color(0f, 1f, 0.14f, 1f);
		}
		
		return color;
	}

	/// <summary>
	/// Same step counting as the kitchen figure, over "I" items' playtime, wait-time and bonus
	/// levels. Here level-1 is added without checking that the level is at least 1.
	/// </summary>
	void SetInteriorPercent(AreaItems areaItems)
	{
		int MaxCount = 0;
		int NowCount = 0;
		List<ItemStruct> listInteriorItem = JsonParse.Instance.GetItemList(areaItems, "I");
		foreach(ItemStruct item in listInteriorItem)
		{
			int nLevel;
			nLevel = ModelManager.Instance.GetItemData().GetPlaytimeLv(item.ID);
			if (item.MaxPlaytimeLevel > 1)
			{
				MaxCount += (item.MaxPlaytimeLevel - 1);
				NowCount += (nLevel - 1);
			}
			nLevel = ModelManager.Instance.GetItemData().GetWaittimeLv(item.ID);
			if (item.MaxWaittimeLevel > 1)
			{
				MaxCount += (item.MaxWaittimeLevel - 1);
				NowCount += (nLevel - 1);
			}
			nLevel = ModelManager.Instance.GetItemData().GetBonusLv(item.ID);
			if (item.MaxBonusLevel > 1)
			{
				MaxCount += (item.MaxBonusLevel - 1);
				NowCount += (nLevel - 1);
			}			
		}

		int Percent = (int)((NowCount * 100f) / MaxCount);
		m_labelInteriorPer.text = Percent.ToString() + "%";
	}

	void	InitCenterUI()
	{
		// Runs once per manager instance. A second call keeps the existing center UI and button
		// bindings.
		if (m_objCenterUIPrefab != null)
		{
			return;
		}

		m_objCenterUIPrefab = GameObject.Instantiate(Resources.Load("Over100/StageUI/StageMenuCenter")) as GameObject;
		GameObject UIRoot_2d = GameObject.Find("UI Root");		
		m_objCenterUIPrefab.transform.parent = UIRoot_2d.transform;
		m_objCenterUIPrefab.transform.localScale = new Vector3(1, 1, 1);

		UIButton[] btns = m_objCenterUIPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btns)
		{
			if (btn.name.Equals("KitchenBtn"))
			{
				btn.onClick.Add (new EventDelegate(ClickKitchen));
				m_btnKitchen = btn;

				m_originKitchenPos = m_btnKitchen.gameObject.transform.localPosition;
				// Only the kitchen button's height is read, and ProcUpgradeInfo uses it for both
				// lines.
				m_nUpgradeButtonHeight = m_btnKitchen.GetComponent<UISprite>().height;

				UILabel label = btn.transform.Find("Label_name").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("STAGE_SCREEN_TEXT5");
			}
			else if (btn.name.Equals("InteriorBtn"))
			{
				btn.onClick.Add (new EventDelegate(ClickInterior));
				m_btnInterior = btn;
				
				m_originInteriorPos = m_btnInterior.gameObject.transform.localPosition;

				UILabel label = btn.transform.Find("Label_name").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("STAGE_SCREEN_TEXT6");
			}
		}

		UILabel[] texts = m_objCenterUIPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel text in texts)
		{
			// Both percentage labels are blanked until UpdateItemInfo fills them in.
			if (text.name.Equals("KitchenPer"))
			{
				text.text = "";
				m_labelKitchenPer = text;
			}
			else if (text.name.Equals("InteriorPer"))
			{
				text.text = "";
				m_labelInteriorPer = text;
			}
		}

		GameObject objKitchenNewIcon = m_objCenterUIPrefab.transform.Find("Container/KitchenBtn/KitchenNewIcon").gameObject;
		objKitchenNewIcon.gameObject.SetActive(false);
		
		UISprite[] Line = m_objCenterUIPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite badge in Line)
		{
			if (badge.name.Equals("KitchenNewIcon"))
			{
				badge.gameObject.SetActive(false);
			}
			// ProcUpgradeInfo uses these line sprites whenever the matching button was found, so
			// the prefab has to contain both lines alongside the buttons.
			if (badge.name.Equals("KitchenLine"))
			{
				m_sprKitchenLine = badge;
			}
			if (badge.name.Equals("InteriorLine"))
			{
				m_sprInteriorLine = badge;
			}
		}

		m_kitchenMoveAngle = 0;
		m_interiorMoveAngle = 180;
	}
	
	void ClickKitchen()
	{
		// Loads the selected area's bundle first. The popup opens in the callback with first
		// argument 0, while the interior button passes 1.
		LoadMyAssetBundle.Instance.Load(RankingEvent.Instance.m_nowSelectAreaItem.ToString(), GoKitchenUpgrade, true);
	}
	
	void GoKitchenUpgrade()
	{
		int nStage = ModelManager.Instance.GetStageModel().GetNormalTryStage();
		UpgradePopup.Instance.Init(0, UITutorialManager.Instance.m_IsTutorial, nStage);
	}
	
	void ClickInterior()
	{
		LoadMyAssetBundle.Instance.Load(RankingEvent.Instance.m_nowSelectAreaItem.ToString(), GoInteriorUpgrade, true);
	}
	
	void GoInteriorUpgrade()
	{
		int nStage = ModelManager.Instance.GetStageModel().GetNormalTryStage();
		UpgradePopup.Instance.Init(1, UITutorialManager.Instance.m_IsTutorial, nStage);
	}

	/// <summary>
	/// Moves the position around an ellipse with radii 50 and 30, one lap every 13 seconds. Each
	/// call also advances the angle, so it must be called once per frame; at 60 fps that is 360 *
	/// 0.0167 / 13, about 0.46 degrees per frame. Past 360 the angle resets to 0 and drops the
	/// excess.
	/// </summary>
	Vector3 GetKitchenMovePos(Vector3 Pos)
	{
		Vector3 movePos = Pos;
		
		float CircleBarCosSize = 50f;
		float CircleBarSenSize = 30f;
		movePos.x += Mathf.Cos( Mathf.Deg2Rad * m_kitchenMoveAngle) * CircleBarCosSize;
		movePos.y += Mathf.Sin( Mathf.Deg2Rad * m_kitchenMoveAngle) * CircleBarSenSize;
		float plusAngle = 360.0f * Time.deltaTime / 13.0f;
		m_kitchenMoveAngle += plusAngle;
		if (m_kitchenMoveAngle > 360)
		{
			m_kitchenMoveAngle = 0;
		}
		
		return movePos;
	}

	/// <summary>
	/// Same motion as the kitchen orbit, with radii 60 and 10 and one lap every 15 seconds.
	/// </summary>
	Vector3 GetInteriorMovePos(Vector3 Pos)
	{
		Vector3 movePos = Pos;
		
		float CircleBarCosSize = 60f;
		float CircleBarSenSize = 10f;
		movePos.x += Mathf.Cos( Mathf.Deg2Rad * m_interiorMoveAngle) * CircleBarCosSize;
		movePos.y += Mathf.Sin( Mathf.Deg2Rad * m_interiorMoveAngle) * CircleBarSenSize;
		float plusAngle = 360.0f * Time.deltaTime / 15.0f;
		m_interiorMoveAngle += plusAngle;
		if (m_interiorMoveAngle > 360)
		{
			m_interiorMoveAngle = 0;
		}
		
		return movePos;
	}

	/// <summary>
	/// Angle in degrees from the first point to the second, from Atan2, so it lies between -180 and
	/// 180. 57.2957795 is 180/π. For example, (0,0) to (0,10) gives 90.
	/// </summary>
	public float GetAngle(float x1, float y1, float x2, float y2)
	{
		float dx = (x2 - x1);
		float dy = (y2 -  y1);
		float rad =  Mathf.Atan2(dy, dx);
		float ang = 57.2957795f * rad;
		return ang;
		
	}
	
	/// <summary>
	/// Straight-line distance, so (0,0) to (3,4) gives 5.
	/// </summary>
	public float GetDistance(float x1, float y1, float x2, float y2)
	{
		float dx = (x2 - x1);
		float dy = (y2 -  y1);
		return Mathf.Sqrt( Mathf.Pow(dx, 2) + Mathf.Pow(dy, 2) );
	}

	public	void	SendItemInfoPacket()
	{
		// Processes the queue from the front, one area at a time. An empty queue means every area
		// is ready, and InitData runs. Areas whose local hash matches are removed and the method
		// recurses immediately. A mismatch sends ITEM_INFO and waits for RecvItemInfoPacket. For
		// example, with [A, B, C] where only B differs, A is dropped at once, B is requested, and
		// C is dropped after the reply, followed by InitData.
		if (m_listLoadAreaUpgradeInfo == null)
		{
			m_listLoadAreaUpgradeInfo = new List<AreaItems>();
		}

		if (m_listLoadAreaUpgradeInfo.Count <= 0)
		{
			InitData();
			return;
		}
		AreaItems targetArea = m_listLoadAreaUpgradeInfo[0];
		// GameExtern.AreaItem is overwritten for each queued area. SetNowSelectShow later sets it
		// to the selected area.
		GameExtern.Instance.AreaItem = targetArea;
		
		bool bSame = LocalData.Instance.CompareHash(targetArea, HashItems.ITEMS);
		// 다를 경우, 업그레이드 정보를 요청한다.
		if (bSame == false)
		{		
			ModelManager model = ModelManager.Instance;
			GameObject objReq = new GameObject("Request");
			Request request = objReq.AddComponent<Request>();
			request.JsonInsertString(model.GetSessionKey(), "session_key");
			request.JsonInsertString(targetArea.ToString(), "area_id");
			request.DoneFun = RecvItemInfoPacket;
			request.m_nCmd = Cmds.ITEM_INFO;
			request.m_Force = true;
			VirtualServer.Instance.PushPacket(request);
		}
		else		// 같은 경우, 아이템 정보를 로드시킨다.
		{
			m_listLoadAreaUpgradeInfo.RemoveAt(0);
			SendItemInfoPacket();
		}
	}
	
	
	void	RecvItemInfoPacket(JSONNode response, Errors error)
	{
		// The area is dequeued whatever the error is. The next step goes through Invoke by method
		// name after 0.15 seconds, so renaming SendItemInfoPacket would break the chain.
		m_listLoadAreaUpgradeInfo.RemoveAt(0);
		Invoke("SendItemInfoPacket", 0.15f);
	}
		
	// 지역별로, 디폴트 정보를 에디터에서 갖고와서 로딩한다.
	public void	UpdateItemInfo()
	{
		AreaItems area = RankingEvent.Instance.m_nowSelectAreaItem;
		
		// The stage and item models are pointed at the area and given its defaults first, so the
		// two percentage calculations afterward read that area's levels.
		int nNormalStage = JsonParse.Instance.GetNormalStageCount(area);
		// 유저 모델 정보를 갱신시킨다.
		ModelManager.Instance.GetStageModel().SelectArea(area);
		// 업그레이드 정보를 갱신시킨다.
		ModelManager.Instance.GetItemData().SetArea(area);
		ModelManager.Instance.GetItemData().SetDefault(area, nNormalStage);
		
		SetKitchenPercent(area);
		SetInteriorPercent(area);
	}

	void	ProcUpgradeInfo()
	{
		if (m_btnKitchen != null)
		{
			// Each frame the button moves along its orbit, and the line sprite is turned from its
			// own position toward the button. The line's width is the distance minus half the
			// button height, so it stops at the button's edge. For example, a line at (0,0), a
			// button at (30,40) and a height of 60 give 53.13 degrees and width 50 - 30 = 20.
			Vector3 normalPos = GetKitchenMovePos(m_originKitchenPos);
			m_btnKitchen.gameObject.transform.localPosition = normalPos;
			float angle = GetAngle(m_sprKitchenLine.transform.localPosition.x, m_sprKitchenLine.transform.localPosition.y,
			                       normalPos.x, normalPos.y);
			m_sprKitchenLine.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			float lenght = GetDistance(m_sprKitchenLine.transform.localPosition.x, m_sprKitchenLine.transform.localPosition.y,
			                           normalPos.x, normalPos.y);			
			m_sprKitchenLine.width = (int)lenght - (m_nUpgradeButtonHeight / 2);
		}

		if (m_btnInterior != null)
		{
			Vector3 normalPos = GetInteriorMovePos(m_originInteriorPos);
			m_btnInterior.gameObject.transform.localPosition = normalPos;
			float angle = GetAngle(m_sprInteriorLine.transform.localPosition.x, m_sprInteriorLine.transform.localPosition.y,
			                       normalPos.x, normalPos.y);
			m_sprInteriorLine.transform.rotation = Quaternion.Euler(0f, 0f, angle);
			float lenght = GetDistance(m_sprInteriorLine.transform.localPosition.x, m_sprInteriorLine.transform.localPosition.y,
			                           normalPos.x, normalPos.y);			
			m_sprInteriorLine.width = (int)lenght - (m_nUpgradeButtonHeight / 2);
		}
	}
}
