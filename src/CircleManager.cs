using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Root of the CIRCLE_STAGE scene: the stage wheel of the current area, whose stages and upgrades
/// the world fetched before the scene (WorldManager.StartStage) or the round just updated. It builds
/// the wheel of the current mode: 12 CircleSlot at 15, 45 ... 345 degrees under "UI Root", of which
/// the 10 strictly between 30 and 330 degrees carry a NormalStageObj or MasterStageObj ("Stage_N").
/// A tap on a stage opens StartPopup; a sideways drag turns the wheel by slots. After the build it
/// runs the entry chain: level-up, quest triggers, cheer-up shop, then the upgrade or start popup
/// that a result asked for.
/// </summary>
public class CircleManager : MonoBehaviour
{
	const float SLOT_GAP = 30f;				// degrees between two slots
	const float SLOT_OFFSET = 15f;			// angle of the first slot
	const int SLOT_COUNT = 12;
	const float HIDE_ANGLE = 30f;			// CircleSlot's hidden arc: up to 30 degrees either side of 0
	const float FIRST_VISIBLE = 45f;		// first, middle and last slot angle that carries a stage
	const float MIDDLE_VISIBLE = 165f;
	const float LAST_VISIBLE = 315f;
	const float RADIUS = 400f;
	const float STAGE_SIZE = 150f;			// tap area of a stage icon
	const float TAP_DISTANCE = 20f;			// a press and release further apart is a drag
	const float DRAG_STEP = 200f;			// drag length that turns the wheel by one slot

	private static CircleManager _instance = null;

	public static CircleManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = FindObjectOfType(typeof(CircleManager)) as CircleManager;
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		return _instance != null;
	}

	public Dictionary<int, StageOpen> m_StageOpenDic = new Dictionary<int, StageOpen>();
	public Dictionary<int, string> m_PictureDic = new Dictionary<int, string>();
	public Dictionary<int, StageGiftBox> m_MasterGiftBox = new Dictionary<int, StageGiftBox>();
	public List<MasterStageObj> m_MasterStageObjList = new List<MasterStageObj>();

	public GameObject m_OpenGoodsPrefab;
	public GameObject m_OpenEventPrefab;
	public GameObject m_StarPrefab;
	public GameObject m_NormalStageStarPrefab;
	public GameObject m_MasterStageStarPrefab;
	// Holder of the stage icons no slot carries; it stays inactive so they are hidden.
	public GameObject m_Point;

	List<NormalStageObj> m_NormalStageObjList = new List<NormalStageObj>();
	List<CircleSlot> m_SlotList = new List<CircleSlot>();
	GameObject m_SlotPrefab;
	bool m_bDown = false;
	Vector3 m_ClickPos;
	// The quest trigger was sent by the entry chain, which goes on when no quest comes back.
	bool m_bChainQuest = false;

	void Awake()
	{
		_instance = this;
		gameObject.AddComponent<CycleStageManager>();
		UserMoneyUI.Instance.Init();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Start()
	{
		Extern.UIRootChange_WebGl();

		if (GameExtern.Instance.m_GameMode != GameMode.MASTER)
			GameExtern.Instance.m_GameMode = GameMode.NORMAL;

		AreaItems area = GameExtern.Instance.AreaItem;
		// The stage model reads an area only after it is loaded (GetAreaStars) and selected.
		ModelManager.Instance.GetStageModel().GetAreaStars(area);
		ModelManager.Instance.GetStageModel().SelectArea(area);
		ModelManager.Instance.GetItemData().SetArea(area);
		// The items of the stage after the last one cleared open at level 1, as the world's
		// STAGE_INFO opened them; a round's clear may have made a new stage the next one.
		ModelManager.Instance.GetItemData().SetDefault(area, ModelManager.Instance.GetStageModel().GetClearStage());
		// The stage in focus, which the start popup and the menu read: the one last tapped, or the
		// next one after a result's Next (ResultPopup.SetAddStageInfo); at first the stage to try.
		int[] focus = Config.Instance.GetFocusStage(area);
		int masterCount = JsonParse.Instance.GetMasterStageCount(area);
		GameExtern.Instance.NormalStage = focus[0] >= 1 && focus[0] <= JsonParse.Instance.GetNormalStageCount(area)
			? focus[0] : ModelManager.Instance.GetStageModel().GetNormalTryStage();
		GameExtern.Instance.MasterStage = focus[1] >= 1 && focus[1] <= masterCount ? focus[1] : GetMasterCurStage(masterCount);

		m_Point = new GameObject("CirclePoint");
		m_Point.transform.parent = GameObject.Find("UI Root").transform;
		m_Point.SetActive(false);

		m_SlotPrefab = Resources.Load("Prefabs/CircleStage/CircleSlot") as GameObject;
		m_OpenGoodsPrefab = Resources.Load("Prefabs/CircleStage/OpenGoods") as GameObject;
		m_OpenEventPrefab = Resources.Load("Prefabs/CircleStage/OpenEvent") as GameObject;
		m_StarPrefab = Resources.Load("Prefabs/CircleStage/Star") as GameObject;
		m_NormalStageStarPrefab = Resources.Load("Prefabs/CircleStage/NormalStageStar") as GameObject;
		m_MasterStageStarPrefab = Resources.Load("Prefabs/CircleStage/MasterStageStar") as GameObject;

		InitCircle();
	}

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;

		if (PopupUIManager.Instance.IsShowPopup() || CycleStageManager.Instance.m_ModeChanging)
		{
			m_bDown = false;
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			m_bDown = true;
			m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
		}

		if (Input.GetMouseButtonUp(0) && m_bDown)
		{
			m_bDown = false;
			Vector3 upPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
			float dx = upPos.x - m_ClickPos.x;
			if (Vector3.Distance(m_ClickPos, upPos) > TAP_DISTANCE)
			{
				// A drag to the left brings the later stages in from the right.
				int steps = (int)(Mathf.Abs(dx) / DRAG_STEP + 0.5f);
				for (int i = 0; i < steps; i++)
					RotateWheel(dx < 0);
				return;
			}

			Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(new Vector2(wp.x, wp.y), Vector2.zero);
			if (hit.collider != null)
				ClickStage(hit.collider.gameObject);
		}
	}

	#region Quest trigger

	/// <summary>
	/// Sends the guest counts gathered since the last trigger (QUEST_TRIGGER); quests it completes
	/// open through QuestPopupManager, which calls CheckCheerUpPopup after the last one.
	/// </summary>
	public void SendTriggerPacket()
	{
		SendTrigger(false);
	}

	// False when there was nothing to send.
	bool SendTrigger(bool chain)
	{
		string trigger = ModelManager.Instance.GetGuestQuestManager().GetTriggerString();
		if (trigger.Length == 0)
			return false;

		m_bChainQuest = chain;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(trigger, "trigger");
		req.DoneFun = RecvTriggerPacket;
		req.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.Instance.PushPacket(req);
		return true;
	}

	void RecvTriggerPacket(JSONNode response, Errors error)
	{
		bool chain = m_bChainQuest;
		m_bChainQuest = false;

		if (error == Errors.NO_ERROR && response["quest"].Count > 0)
		{
			List<GuestQuestItems> questList = new List<GuestQuestItems>();
			for (int i = 0; i < response["quest"].Count; ++i)
				questList.Add((GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
			QuestPopupManager.Instance.InitQuestManager(questList, GuestQuestStatus.NotEnought);
			return;
		}

		if (chain)
			CheckCheerUpPopup();
	}

	#endregion

	#region Entry chain

	void InitCircle()
	{
		SetStageData();
		BuildWheel();
		StageMenuUI.Instance.Init();
		NextStep();
	}

	/// <summary>
	/// Next step of the entry chain (also after the daily reward popup): the level-up popup when the
	/// area's star total reached a new grade since it was last shown, else the quest step.
	/// </summary>
	public void NextStep()
	{
		AreaItems area = GameExtern.Instance.AreaItem;
		AreaStructV2 info = JsonParse.Instance.GetItemInfo(area);
		AreaStructReward now = info.GetSalesGroup(ModelManager.Instance.GetStageModel().GetAreaStars(area));
		AreaStructReward old = info.GetSalesGroup(GameExtern.Instance.GetThemeStar(area));
		if (now != null && (old == null || now.Grade > old.Grade))
		{
			LevelUpPopup.Instance.Init(false);
			return;
		}

		CheckShareAndQuestPopup();
	}

	/// <summary>
	/// Sends the quest triggers; with no quest to show it goes on to CheckCheerUpPopup.
	/// </summary>
	public void CheckShareAndQuestPopup()
	{
		if (!SendTrigger(true))
			CheckCheerUpPopup();
	}

	/// <summary>
	/// A special promotion the server offered opens the cheer-up shop, whose close calls
	/// CheckUpgradePopup; otherwise CheckUpgradePopup at once.
	/// </summary>
	public void CheckCheerUpPopup()
	{
		if (GameExtern.Instance.SpecialPromotion != null)
		{
			CheerUpShopPopup.Instance.Init(E_CONDITION_SHOP.CHEER_UP_AND_NICE);
			return;
		}

		CheckUpgradePopup();
	}

	/// <summary>
	/// Opens what the result popup asked for (Retry, Next): the upgrade popup, whose close reopens
	/// the start popup, or the start popup itself. Each flag is used once.
	/// </summary>
	public void CheckUpgradePopup()
	{
		if (GameExtern.Instance.m_IsUpgradeShop)
		{
			GameExtern.Instance.m_IsUpgradeShop = false;
			UpgradePopup.Instance.Init(0, false, ModelManager.Instance.GetStageModel().GetNormalTryStage());
		}
		else if (GameExtern.Instance.m_IsStartPopup)
		{
			GameExtern.Instance.m_IsStartPopup = false;
			StartPopup.Instance.Init();
		}
		else
		{
			CheckTutorial();
		}
	}

	/// <summary>
	/// The upgrade the result popup sent the player here for (ResultPopup.CheckTutorial keeps only
	/// its OK then): in the steak grill before stage 2 while the worktable has one slot, and before
	/// stage 4 while sauce S_3007 is not open, the "Upgrade" tutorial points at the kitchen button;
	/// the upgrade popup then goes on with its own tutorial, whose upgrade is free.
	/// </summary>
	void CheckTutorial()
	{
		if (GameExtern.Instance.m_GameMode != GameMode.NORMAL || GameExtern.Instance.AreaItem != AreaItems.A_0003)
			return;

		int stage = ModelManager.Instance.GetStageModel().GetNormalTryStage();
		ItemModel items = ModelManager.Instance.GetItemData();
		if ((stage == 2 && items.GetSlotLv("T_3001") == 1) || (stage == 4 && items.GetPriceLv("S_3007") == 0))
			UITutorialManager.Instance.InitUITutorialManager("Upgrade", false);
	}

	public void ShowStageHand()
	{
		foreach (NormalStageObj obj in m_NormalStageObjList)
			obj.ShowPointHand();
	}

	#endregion

	#region Wheel

	// What the stage icons show: the first new guest, gift box or ingredient of each later stage,
	// a friend's photo at the stage the friend reached, and the master stages' gift boxes.
	void SetStageData()
	{
		AreaItems area = GameExtern.Instance.AreaItem;

		m_StageOpenDic.Clear();
		int count = JsonParse.Instance.GetNormalStageCount(area);
		for (int stage = 2; stage <= count; stage++)
		{
			StageStruct ss = JsonParse.Instance.GetNormalStageSetting(area, stage);
			if (ss.OpenGuest.Count > 0)
				m_StageOpenDic[stage] = new StageOpen(STAGE_OPEN_TYPE.CUSTOMER, ss.OpenGuest[0].ToString());
			else if (ss.EventType != StageGiftBox.GB_0000)
				m_StageOpenDic[stage] = new StageOpen(STAGE_OPEN_TYPE.EVENT, ss.EventType.ToString());
			else if (ss.OpenStuff.Count > 0)
				m_StageOpenDic[stage] = new StageOpen(STAGE_OPEN_TYPE.STUFF, ss.OpenStuff[0].ToString());
		}

		m_PictureDic.Clear();
		if (GameExtern.Instance.m_FaceBookFriend != null)
		{
			foreach (KeyValuePair<int, List<FacebookFriend>> pair in GameExtern.Instance.m_FaceBookFriend.GetFriendMap(area))
			{
				foreach (FacebookFriend friend in pair.Value)
				{
					if (friend.ME)
						continue;
					m_PictureDic[pair.Key] = friend.PictureUrl;
					break;
				}
			}
		}

		m_MasterGiftBox.Clear();
		int masterCount = JsonParse.Instance.GetMasterStageCount(area);
		for (int stage = 1; stage <= masterCount; stage++)
			m_MasterGiftBox[stage] = JsonParse.Instance.GetMasterStageSetting(area, stage).EventType;
	}

	/// <summary>
	/// Builds the wheel of the current mode, with the current stage near the top and no empty slot
	/// before the first or after the last stage where the stages allow.
	/// </summary>
	public void BuildWheel()
	{
		ClearWheel();

		AreaItems area = GameExtern.Instance.AreaItem;
		GameMode mode = GameExtern.Instance.m_GameMode;
		StageModel model = ModelManager.Instance.GetStageModel();
		bool master = mode == GameMode.MASTER;
		int count = master ? JsonParse.Instance.GetMasterStageCount(area) : JsonParse.Instance.GetNormalStageCount(area);
		int cur = master ? GetMasterCurStage(count) : model.GetNormalTryStage();

		float first = MIDDLE_VISIBLE - SLOT_GAP * (cur - 1);
		if (first < LAST_VISIBLE - SLOT_GAP * (count - 1))
			first = LAST_VISIBLE - SLOT_GAP * (count - 1);
		if (first > FIRST_VISIBLE)
			first = FIRST_VISIBLE;

		GameObject prefab = Resources.Load(master ? "Prefabs/CircleStage/MasterStage" : "Prefabs/CircleStage/NormalStage") as GameObject;
		for (int i = 0; i < count; i++)
		{
			GameObject obj = Instantiate(prefab) as GameObject;
			obj.transform.parent = m_Point.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			BoxCollider2D col = obj.AddComponent<BoxCollider2D>();
			col.size = new Vector2(STAGE_SIZE, STAGE_SIZE);

			float angle = first + SLOT_GAP * i;
			if (master)
			{
				MasterStageObj stage = obj.AddComponent<MasterStageObj>();
				stage.InitMasterStageObj(i, angle, cur);
				m_MasterStageObjList.Add(stage);
			}
			else
			{
				NormalStageObj stage = obj.AddComponent<NormalStageObj>();
				stage.InitNormalStageObj(i, angle, cur);
				m_NormalStageObjList.Add(stage);
			}
		}

		Transform root = GameObject.Find("UI Root").transform;
		for (int i = 0; i < SLOT_COUNT; i++)
		{
			float angle = SLOT_OFFSET + SLOT_GAP * i;
			CircleSlot slot = new CircleSlot(i, angle, m_SlotPrefab, GetSlotPos(angle), mode);
			slot.m_Obj.transform.parent = root;
			slot.SetScale(Vector3.one);
			m_SlotList.Add(slot);
		}
	}

	void ClearWheel()
	{
		foreach (CircleSlot slot in m_SlotList)
			Destroy(slot.m_Obj);
		m_SlotList.Clear();
		foreach (NormalStageObj obj in m_NormalStageObjList)
			Destroy(obj.gameObject);
		m_NormalStageObjList.Clear();
		foreach (MasterStageObj obj in m_MasterStageObjList)
			Destroy(obj.gameObject);
		m_MasterStageObjList.Clear();
	}

	// The first master stage without stars, or the last one.
	int GetMasterCurStage(int count)
	{
		for (int stage = 1; stage <= count; stage++)
		{
			if (ModelManager.Instance.GetStageModel().GetMasterStage(stage).STAR == 0)
				return stage;
		}
		return count;
	}

	// Angle 0 is at the bottom of the circle, 90 on the left, 180 at the top, 270 on the right.
	Vector3 GetSlotPos(float angle)
	{
		float rad = angle * Mathf.Deg2Rad;
		return new Vector3(-Mathf.Sin(rad) * RADIUS, -Mathf.Cos(rad) * RADIUS, 0f);
	}

	/// <summary>
	/// The stage icon of the current mode at that angle, or null; none in the hidden arc.
	/// </summary>
	public GameObject GetObject(float angle, GameMode mode)
	{
		if (angle <= HIDE_ANGLE || angle >= 360f - HIDE_ANGLE)
			return null;
		if (mode == GameMode.MASTER)
		{
			foreach (MasterStageObj obj in m_MasterStageObjList)
				if (Mathf.Abs(obj.m_Angle - angle) < 0.5f)
					return obj.gameObject;
		}
		else
		{
			foreach (NormalStageObj obj in m_NormalStageObjList)
				if (Mathf.Abs(obj.m_Angle - angle) < 0.5f)
					return obj.gameObject;
		}
		return null;
	}

	// Turns the wheel one slot; it stops when the last (left) or first (right) stage is in view.
	void RotateWheel(bool left)
	{
		List<float> angles = new List<float>();
		foreach (NormalStageObj obj in m_NormalStageObjList) angles.Add(obj.m_Angle);
		foreach (MasterStageObj obj in m_MasterStageObjList) angles.Add(obj.m_Angle);
		if (angles.Count == 0)
			return;
		if (left && angles[angles.Count - 1] <= LAST_VISIBLE)
			return;
		if (!left && angles[0] >= FIRST_VISIBLE)
			return;

		// The icons turn first: a slot entering the view takes the icon at its new angle.
		foreach (NormalStageObj obj in m_NormalStageObjList) obj.Rotation(SLOT_GAP, left);
		foreach (MasterStageObj obj in m_MasterStageObjList) obj.Rotation(SLOT_GAP, left);
		foreach (CircleSlot slot in m_SlotList)
		{
			slot.Rotation(SLOT_GAP, left);
			slot.SetPos(GetSlotPos(slot.m_Angle));
			slot.SetScale(Vector3.one);
		}
	}

	// A normal stage up to the one to try next, or a master stage open to try, opens the start popup.
	void ClickStage(GameObject obj)
	{
		StageModel model = ModelManager.Instance.GetStageModel();
		foreach (NormalStageObj stage in m_NormalStageObjList)
		{
			// A stage's new guest stands on its icon as a child, with its own collider.
			if (stage.gameObject != obj && stage.transform != obj.transform.parent)
				continue;
			if (stage.m_StageID > model.GetNormalTryStage())
				return;
			Sound.Play(SND.STAGE_BT_SND);
			stage.DeletePointHand();
			GameExtern.Instance.NormalStage = stage.m_StageID;
			Config.Instance.SetNormalFocusStage(GameExtern.Instance.AreaItem, stage.m_StageID);
			StartPopup.Instance.Init();
			return;
		}

		foreach (MasterStageObj stage in m_MasterStageObjList)
		{
			if (stage.gameObject != obj)
				continue;
			Dictionary<int, bool> tryStages = model.GetMasterTryStage();
			if (!tryStages.ContainsKey(stage.m_StageID) || !tryStages[stage.m_StageID])
				return;
			Sound.Play(SND.STAGE_BT_SND);
			GameExtern.Instance.MasterStage = stage.m_StageID;
			Config.Instance.SetMasterFocusStage(GameExtern.Instance.AreaItem, stage.m_StageID);
			StartPopup.Instance.Init();
			return;
		}
	}

	#endregion
}
