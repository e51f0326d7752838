using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Spine.Unity;

/// <summary>
/// Base of the 21 restaurant scenes (the *Shop classes). It holds one round: the dragged object
/// and its drop target, the play flags, the coins and the per-guest results. It builds the trash
/// can and the ingredient buttons the shops ask for, and when the round ends it sends the stage
/// result to the server and opens the result popup.
/// </summary>
public abstract class GameManager : MonoBehaviour
{
	public static GameManager Instance = null;

	// The master check bar runs from 0 to MAX_CHECK_SCORE. Neither its size nor its fall rate is in
	// the code or the data, so it starts full and loses one point a second.
	const float MAX_CHECK_SCORE = 100.0f;
	const float CHECK_SCORE_DOWN_PER_SEC = 1.0f;

	public bool m_bGameOver;
	public bool m_bTimeOver;
	public bool m_bPlayGame;
	public bool m_bPause;
	protected bool m_bDown;
	protected bool m_bUp;

	public GameObject m_SelectObj;
	public GameObject m_CollisionObj;

	protected ModelManager m_Model;
	public InfoManager m_Info;
	public GameInterface m_GameUI;

	public int m_TotalCoin;
	public int m_TotalVitamin;
	public int m_TimeBonus;
	public bool m_UseTrashCan;

	Vector3 m_SelectPos;
	bool m_bSelectNew;
	// Bottles the loaders set out before the round: dragging one never uses it up.
	List<GameObject> m_SauceSource = new List<GameObject>();
	Trash m_Trash;
	BarbecueTrash m_BarbecueTrash;
	Dictionary<GuestItems, StageResultData> m_ResultData = new Dictionary<GuestItems, StageResultData>();
	float m_CheckScore;
	int m_CoinBeforeBonus;
	bool m_bTimeOverStarted;
	bool m_bResultSent;
	int m_OldStar;
	int m_OldScore;
	int m_Star;

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// First call of every InitXxxShop. Until the opening has played (OpenAnimation), the round is
	/// held by m_bPause, so the clock, the guests and the machines wait.
	/// </summary>
	protected void LoadOpen()
	{
		Instance = this;
		m_Model = ModelManager.Instance;
		m_bPause = true;
	}

	/// <summary>
	/// Sets up what the loaders read: the guests of the stage, the stage's item infos, the stage
	/// log and the HUD. The order is fixed: GameInterface reads the guest list.
	/// </summary>
	protected void InitGame()
	{
		m_Model = ModelManager.Instance;
		GameExtern ext = GameExtern.Instance;
		AreaItems area = ext.AreaItem;
		int stage = ext.GetStage();

		// This also loads the area's stage data.
		CustomerManager.Instance.InitCustomerManager();

		StageStruct stageInfo = GetStageStruct(area, stage);
		m_Info = new InfoManager();
		m_Info.FindStage(stageInfo);

		StageLog.Instance.Init(ext.m_GameMode, area, stage, JsonParse.Instance.GetItemInfo(area).TipBonus);

		GameObject ui = Instantiate(Resources.Load("Over100/GameUI/GameInterface")) as GameObject;
		m_GameUI = ui.AddComponent<GameInterface>();
		m_GameUI.InitGameInterface(m_Model);

		switch (ext.m_GameMode)
		{
		case GameMode.NORMAL:
			// The first play of a stage teaches the goods it opens, when the data has a tutorial.
			if (m_Model.GetStageModel().GetNoramlStage(stage, area).STAR == 0)
			{
				foreach (GoodsItems goods in stageInfo.OpenGoods)
				{
					if (TutorialManager.Instance.InitTutorialManager(goods))
						break;
				}
			}
			break;
		case GameMode.MASTER:
			m_CheckScore = MAX_CHECK_SCORE;
			Master.Instance.Init();
			break;
		case GameMode.RANKING:
			Referee.Instance.Init();
			break;
		}
	}

	/// <summary>
	/// A ranking round has no stage of its own in the data, so it uses the area's last normal
	/// stage, where every item is open (ranking mode treats every item as enabled).
	/// </summary>
	StageStruct GetStageStruct(AreaItems area, int stage)
	{
		switch (GameExtern.Instance.m_GameMode)
		{
		case GameMode.MASTER:
			return JsonParse.Instance.GetMasterStageSetting(area, stage);
		case GameMode.RANKING:
			List<int> stages = JsonParse.Instance.GetStage(area);
			stages.Sort();
			return JsonParse.Instance.GetNormalStageSetting(area, stages[stages.Count - 1]);
		default:
			return JsonParse.Instance.GetNormalStageSetting(area, stage);
		}
	}

	/// <summary>
	/// Invoked by name one second after InitXxxShop: the round starts.
	/// </summary>
	void OpenAnimation()
	{
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
			Sound.Play(SND.RANKING_PLAY_START_SND, false, true);
		else
			Sound.Play(SND.GAME_START_SND);

		m_bPause = false;
		m_bPlayGame = true;

		// The first play of a normal stage shows the shop's picture tutorial, on the stages its ShowImageShot picks.
		GameExtern ext = GameExtern.Instance;
		if (ext.m_GameMode == GameMode.NORMAL && m_Model.GetStageModel().GetNoramlStage(ext.NormalStage, ext.AreaItem).STAR == 0)
			gameObject.SendMessage("ShowImageShot", null, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PauseGame()
	{
	}

	public virtual void ResumeGame()
	{
	}

	public virtual void PauseSound(SOUND_TYPE type)
	{
	}

	public virtual void ResumeSound(SOUND_TYPE type)
	{
	}

	#region Touch and drag

	protected void CheckTouch()
	{
		m_bDown = Input.GetMouseButtonDown(0);
		m_bUp = Input.GetMouseButtonUp(0);
	}

	/// <summary>
	/// Starts a drag: the object follows the pointer until the release, and its maker hears
	/// "catch".
	/// </summary>
	public void SelectObject(GameObject obj)
	{
		if (obj == null)
			return;

		m_SelectObj = obj;
		m_SelectPos = obj.transform.position;
		m_bSelectNew = IsMadeForDrag(obj);
		ActionCallBack(obj, "catch");

		// An item may rest with its collider off (a cooker's rice, taken from its basket); held,
		// it must meet its targets. Its maker turns it off again when it goes back (DeleteRice).
		foreach (BoxCollider2D col in obj.GetComponents<BoxCollider2D>())
			col.enabled = true;
	}

	/// <summary>
	/// An item whose Stuff was set up in this very frame was made for this drag (a dispenser
	/// button or a machine handed it out), so nothing is left where it came from.
	/// </summary>
	bool IsMadeForDrag(GameObject obj)
	{
		if (!obj.name.Contains("S_"))
			return false;

		Stuff[] stuff = obj.GetComponents<Stuff>();
		return stuff.Length > 0 && stuff[0].m_InitFrame == Time.frameCount;
	}

	protected void MoveSelectObj()
	{
		if (m_SelectObj == null || !Input.GetMouseButton(0))
			return;

		// The object is held 50 units above the finger and keeps its own depth.
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		pos.y += 50.0f;
		pos.z = m_SelectObj.transform.position.z;
		m_SelectObj.transform.position = pos;
	}

	/// <summary>
	/// Ends a drag that nobody took: the maker hears "free" (and may take the object back itself);
	/// otherwise an item made for the drag goes away and anything else returns to where it was
	/// picked up.
	/// </summary>
	protected void RemoveSelectObj()
	{
		if (m_SelectObj != null)
		{
			GameObject obj = m_SelectObj;
			ActionCallBack(obj, "free");

			if (m_SelectObj == obj)
			{
				if (m_bSelectNew)
					Destroy(obj);
				else
					obj.transform.position = m_SelectPos;
			}
			m_SelectObj = null;
		}
		ClearCollisionObj();
	}

	/// <summary>
	/// A target took the dragged object: its maker hears str and the object goes, except a bottle
	/// set out at load, which returns to its place.
	/// </summary>
	public void DeleteSelectObj(string str)
	{
		if (m_SelectObj != null)
		{
			GameObject obj = m_SelectObj;
			ActionCallBack(obj, str);

			if (m_SelectObj == obj)
			{
				if (m_SauceSource.Contains(obj))
					obj.transform.position = m_SelectPos;
				else
					Destroy(obj);
			}
			m_SelectObj = null;
		}
		ClearCollisionObj();
	}

	// GetComponents, not GetComponent: asking for a missing component must not add one, or a
	// callback its maker adds after the drag began would never be heard.
	void ActionCallBack(GameObject obj, string str)
	{
		foreach (MyCallBack callback in obj.GetComponents<MyCallBack>())
			callback.ActionCallBack(str);
	}

	/// <summary>
	/// Called by a drop target whose trigger met an object it would take. Only the dragged object
	/// counts; the target is highlighted (Selected) until it is left or the drag ends.
	/// </summary>
	public void TriggerEnter(GameObject obj, GameObject target)
	{
		if (m_SelectObj == null || obj != m_SelectObj || target == m_CollisionObj)
			return;

		ClearCollisionObj();
		m_CollisionObj = target;
		target.SendMessage("Selected");
	}

	public void TriggerExit(GameObject target)
	{
		if (m_CollisionObj != null && target == m_CollisionObj)
			ClearCollisionObj();
	}

	void ClearCollisionObj()
	{
		if (m_CollisionObj != null)
			m_CollisionObj.SendMessage("UnSelected");
		m_CollisionObj = null;
	}

	/// <summary>
	/// A press on empty space picks up the nearest bowl within 100 units, optionally only bowls of
	/// the given name (the appetizer bowls, "B_ITEM").
	/// </summary>
	protected void FindNearObject(List<Bowl> list, string name = "")
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		Bowl near = null;
		int nearDistance = 100;

		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null)
				continue;
			if (name.Length > 0 && !list[i].gameObject.name.Equals(name))
				continue;

			int distance = (int)Vector2.Distance(pos, list[i].transform.position);
			if (distance < nearDistance)
			{
				nearDistance = distance;
				near = list[i];
			}
		}

		if (near != null)
			SelectObject(near.gameObject);
	}

	/// <summary>
	/// Offers the dragged object to the bowl it was dropped on. Returns what the bowl took, or
	/// None.
	/// </summary>
	protected StuffItems CheckCollisionBowl(List<Bowl> list)
	{
		return CheckCollision(list, bowl => bowl.Collision(m_SelectObj));
	}

	/// <summary>
	/// PizzaShop's dough bowls, the same way as CheckCollisionBowl.
	/// </summary>
	protected StuffItems CheckCollisionDoughBowl(List<DoughBowl> list)
	{
		return CheckCollision(list, bowl => bowl.Collision(m_SelectObj));
	}

	StuffItems CheckCollision<T>(List<T> list, System.Func<T, StuffItems> collide) where T : Component
	{
		if (m_SelectObj == null || m_CollisionObj == null)
			return StuffItems.None;

		for (int i = 0; i < list.Count; i++)
		{
			if (list[i] == null || list[i].gameObject != m_CollisionObj)
				continue;

			StuffItems item = collide(list[i]);
			if (item != StuffItems.None)
				DeleteSelectObj("success");
			return item;
		}
		return StuffItems.None;
	}

	/// <summary>
	/// PizzaShop: a dough bowl dropped on a free dough table stays there (from the oven, whose
	/// slot hears "success", or from another table, which is freed).
	/// </summary>
	protected void CollisionDoughTable(List<DoughTable> list)
	{
		if (m_SelectObj == null || m_CollisionObj == null || !m_SelectObj.name.Contains(BowlItems.B_17001.ToString()))
			return;

		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].gameObject != m_CollisionObj)
				continue;

			DoughBowl bowl = m_SelectObj.GetComponent<DoughBowl>();
			if (bowl != null && list[i].GetEmpty())
			{
				ActionCallBack(m_SelectObj, "success");
				bowl.ClearDoughTable();
				ThemeManager.Instance.m_PizzaShop.SetFullDoughTable(i, bowl);
				m_SelectObj = null;
				ClearCollisionObj();
			}
			return;
		}
	}

	protected void CheckCollisionTrash()
	{
		if (m_SelectObj == null || m_CollisionObj == null)
			return;

		bool taken = false;
		if (m_Trash != null && m_Trash.gameObject == m_CollisionObj)
			taken = m_Trash.Collision(m_SelectObj);
		else if (m_BarbecueTrash != null && m_BarbecueTrash.gameObject == m_CollisionObj)
			taken = m_BarbecueTrash.Collision(m_SelectObj);

		// "success" lets a machine whose waste was thrown away start again.
		if (taken)
			DeleteSelectObj("success");
	}

	#endregion

	#region Scene objects

	/// <summary>
	/// The bin takes no touches; Trash places itself for the area. Area A_0019 has its own bin,
	/// placed where Trash would stand there.
	/// </summary>
	protected void CreateTrash()
	{
		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Trash")) as GameObject;
		if (GameExtern.Instance.AreaItem == AreaItems.A_0019)
		{
			m_BarbecueTrash = obj.AddComponent<BarbecueTrash>();
			m_BarbecueTrash.InitBarbecueTrash(new Vector3(481, -515, -110));
		}
		else
		{
			m_Trash = obj.AddComponent<Trash>();
		}
	}

	/// <summary>
	/// A draggable ingredient named after its id. Those made before the round starts are the
	/// bottles the shops set out, which are never used up.
	/// </summary>
	protected GameObject CreateSauce(StuffInfo info)
	{
		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString())) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.AddComponent<Stuff>().InitStuff(info);

		if (!m_bPlayGame)
			m_SauceSource.Add(obj);
		return obj;
	}

	/// <summary>
	/// Builds the dispenser button "UI_&lt;id&gt;" when the stage opens the item, and says whether
	/// it did. The last argument's meaning isn't recoverable from the callers; it changes nothing
	/// here.
	/// </summary>
	protected bool LoadSauceUI(AreaItems area, int stage, StuffItems item, bool option = false)
	{
		if (!JsonParse.Instance.IsEnableItem(area, stage, item))
			return false;

		CreateSauceUI(area, "UI_" + item);
		return true;
	}

	protected bool LoadSauceUI(AreaItems area, int stage, BowlItems item, bool option = false)
	{
		if (!JsonParse.Instance.IsEnableItem(area, stage, item))
			return false;

		CreateSauceUI(area, "UI_" + item);
		return true;
	}

	/// <summary>
	/// The same button shown by a Spine figure, dressed for the item's price level like the
	/// other item figures (skin "1" below level 1).
	/// </summary>
	protected void LoadSauceUIFromSpine(AreaItems area, int stage, StuffItems item)
	{
		if (!JsonParse.Instance.IsEnableItem(area, stage, item))
			return;

		GameObject obj = CreateSauceUI(area, "UI_" + item);
		int lv = ModelManager.Instance.GetItemData().GetPriceLv(item.ToString());
		obj.GetComponentInChildren<SkeletonAnimation>().skeleton.SetSkin(lv <= 0 ? "1" : lv.ToString());
	}

	GameObject CreateSauceUI(AreaItems area, string name)
	{
		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(area.ToString(), name)) as GameObject;
		// The shops parse the id back out of the name.
		obj.name = name;
		MyAssetBundle.ChangeShader(obj);
		return obj;
	}

	/// <summary>
	/// Plays an item effect (animation name) at a UI position and returns how long it lasts.
	/// </summary>
	public float ShowItemEffect(Vector3 pos, string name)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/Effect/ItemEffect")) as GameObject;
		obj.transform.parent = GameObject.Find("UI Root").transform;
		obj.transform.localScale = new Vector3(1, 1, 1);
		obj.transform.localPosition = pos;

		SkeletonAnimation ani = obj.GetComponentInChildren<SkeletonAnimation>();
		ani.state.SetAnimation(0, name, false);
		Spine.Animation animation = ani.Skeleton.Data.FindAnimation(name);
		float time = animation != null ? animation.Duration : 0.0f;

		Destroy(obj, time);
		return time;
	}

	#endregion

	#region Round

	/// <summary>
	/// Sum of the area's interior upgrades for one attribute at their current levels.
	/// </summary>
	public int GetInteirorValue(UpgradeAttribute attr)
	{
		int value = 0;
		ItemModel items = ModelManager.Instance.GetItemData();
		foreach (ItemStruct item in JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I"))
		{
			UpgradeStruct upgrade = null;
			switch (attr)
			{
			case UpgradeAttribute.PlayTime:
				upgrade = JsonParse.Instance.GetUpgradePlaytime(item.ID, items.GetPlaytimeLv(item.ID));
				break;
			case UpgradeAttribute.WaitTime:
				upgrade = JsonParse.Instance.GetUpgradeWaittime(item.ID, items.GetWaittimeLv(item.ID));
				break;
			case UpgradeAttribute.Bonus:
				upgrade = JsonParse.Instance.GetUpgradeBonus(item.ID, items.GetBonusLv(item.ID));
				break;
			}
			if (upgrade != null)
				value += upgrade.Value;
		}
		return value;
	}

	/// <summary>
	/// One line per guest that left: served or not, and what they paid.
	/// </summary>
	public void AppendResultData(GuestItems id, bool service, int price)
	{
		if (!m_ResultData.ContainsKey(id))
			m_ResultData.Add(id, new StageResultData(id));
		m_ResultData[id].SetData(service, price);
	}

	public void AddPlayTime(int sec)
	{
		m_GameUI.AddPlayTime(sec);
	}

	public void UpdateUI()
	{
		m_GameUI.UpdateCoin();
	}

	public void ZeroTimeBonus()
	{
		m_GameUI.ZeroTimeBonus();
	}

	/// <summary>
	/// Master mode: a served guest adds to the check bar (chair_id only says who).
	/// </summary>
	public void SetCheckScore(int score, int chair_id)
	{
		m_CheckScore = Mathf.Min(MAX_CHECK_SCORE, m_CheckScore + score);
	}

	public float GetCheckScorePercent()
	{
		return m_CheckScore / MAX_CHECK_SCORE;
	}

	protected void UpdateReduceMasterScore()
	{
		if (GameExtern.Instance.m_GameMode != GameMode.MASTER)
			return;

		m_CheckScore = Mathf.Max(0.0f, m_CheckScore - CHECK_SCORE_DOWN_PER_SEC * Time.deltaTime);
	}

	/// <summary>
	/// Called every frame once the clock has run out (or the ranking referee stopped the round):
	/// the drag ends, the waiting guests give up, and when the last guest has left the coins on
	/// the chairs are taken and the round is over.
	/// </summary>
	public void TimeOver()
	{
		if (m_bGameOver)
			return;

		if (!m_bTimeOverStarted)
		{
			m_bTimeOverStarted = true;
			// The referee shows its own effect when it ends the round.
			if (!m_bTimeOver)
			{
				GameObject obj = Instantiate(Resources.Load("Prefabs/Effect/TimeOver")) as GameObject;
				obj.AddComponent<GameOverEffect>().InitGameOverEffect(GAME_OVER_EFFECT.TIME_OVER);
			}
			m_bTimeOver = true;
			RemoveSelectObj();
			m_GameUI.DeleteWarning();
			CustomerManager.Instance.GetOutAllCustomer();
		}

		if (CustomerManager.Instance.m_CustomerList.Count > 0)
			return;

		ChairManager.Instance.AutoTipClick();
		GameOver();
	}

	/// <summary>
	/// The round is over. GameInterface then turns each second left into time-bonus coins and
	/// calls EndTimeBonusEffect; with no time left that happens at once.
	/// </summary>
	public void GameOver()
	{
		if (m_bGameOver)
			return;

		m_bGameOver = true;
		RemoveSelectObj();
		m_CoinBeforeBonus = m_TotalCoin;

		if (m_GameUI.m_PlayTime >= m_GameUI.m_MaxPlayTime)
			EndTimeBonusEffect();
	}

	public void EndTimeBonusEffect()
	{
		if (m_bResultSent)
			return;

		m_bResultSent = true;
		m_TimeBonus = m_TotalCoin - m_CoinBeforeBonus;
		SendStageResult();
	}

	/// <summary>
	/// Stars (medals in ranking mode): one per goal the score reaches.
	/// </summary>
	List<int> GetStarScores()
	{
		GameExtern ext = GameExtern.Instance;
		switch (ext.m_GameMode)
		{
		case GameMode.MASTER:
			return JsonParse.Instance.GetMasterStageSetting(ext.AreaItem, ext.MasterStage).Stars;
		case GameMode.RANKING:
			return RankingEvent.Instance.GetCurrentRankingStage().GoalScore;
		default:
			return JsonParse.Instance.GetNormalStageSetting(ext.AreaItem, ext.NormalStage).Stars;
		}
	}

	/// <summary>
	/// NORMAL_STAGE_CLEAR, MASTER_STAGE_CLEAR or RANKING_STAGE_END with what the round produced.
	/// </summary>
	void SendStageResult()
	{
		GameExtern ext = GameExtern.Instance;
		AreaItems area = ext.AreaItem;
		int stage = ext.GetStage();

		m_Star = 0;
		foreach (int score in GetStarScores())
		{
			if (m_TotalCoin >= score)
				m_Star++;
		}

		// The answer replaces the stage record, so the old one is read first.
		StageModel stageModel = ModelManager.Instance.GetStageModel();
		if (ext.m_GameMode == GameMode.NORMAL)
		{
			StageData data = stageModel.GetNoramlStage(stage, area);
			m_OldStar = data.STAR;
			m_OldScore = data.SCORE;
		}
		else if (ext.m_GameMode == GameMode.MASTER)
		{
			StageData data = stageModel.GetMasterStage(stage, area);
			m_OldStar = data.STAR;
			m_OldScore = data.SCORE;
		}

		JSONClass result = new JSONClass();
		foreach (KeyValuePair<GuestItems, StageResultData> pair in m_ResultData)
			result[pair.Key.ToString()] = pair.Value.GetData();

		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		if (ext.m_GameMode == GameMode.RANKING)
			request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.JsonInsertString(area.ToString(), "area_id");
		request.JsonInsertInt(stage, "stage");
		request.JsonInsertInt(m_TotalCoin, "score");
		// What the round earned: receipts, tips and time bonus.
		request.JsonInsertInt(m_TotalCoin, "coin");
		request.JsonInsertInt(m_Star, "star");
		request.JsonInsertInt(m_TotalVitamin, "energy");
		request.JsonInsertString(ext.SignKey, "signed_key");
		request.JsonInsertString(StageLog.Instance.Result(), "playdata");
		request.JsonInsertString(result.ToString(), "result");

		switch (ext.m_GameMode)
		{
		case GameMode.MASTER:
			request.m_nCmd = Cmds.MASTER_STAGE_CLEAR;
			request.DoneFun = RecvStageClear;
			break;
		case GameMode.RANKING:
			request.m_nCmd = Cmds.RANKING_STAGE_END;
			request.DoneFun = RecvRankingStageEnd;
			break;
		default:
			request.m_nCmd = Cmds.NORMAL_STAGE_CLEAR;
			request.DoneFun = RecvStageClear;
			break;
		}
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// The result popup shows the round whatever the answer; the server's part is the tiara it
	/// gave. The stage's gift box comes with its first clear.
	/// </summary>
	void RecvStageClear(JSONNode output, Errors error)
	{
		GameExtern ext = GameExtern.Instance;
		StageStruct stageInfo = ext.m_GameMode == GameMode.MASTER
			? JsonParse.Instance.GetMasterStageSetting(ext.AreaItem, ext.MasterStage)
			: JsonParse.Instance.GetNormalStageSetting(ext.AreaItem, ext.NormalStage);

		int eventGem = 0;
		int eventCoin = 0;
		int eventTiara = 0;
		if (m_OldStar == 0 && m_Star > 0)
		{
			switch (stageInfo.EventType)
			{
			case StageGiftBox.GB_0001: eventGem = stageInfo.EventValue; break;
			case StageGiftBox.GB_0002: eventCoin = stageInfo.EventValue; break;
			case StageGiftBox.GB_0005: eventTiara = stageInfo.EventValue; break;
			}
		}

		// Once the area's master mode is cleared, a master stage is won once a day (till a reset).
		if (ext.m_GameMode == GameMode.MASTER && error == Errors.NO_ERROR && m_Star > 0 && ModelManager.Instance.GetStageModel().GetMasterClear(ext.AreaItem))
			ModelManager.Instance.GetStageModel().SetClearMasterChallengeStage(ext.MasterStage);

		int tiara = output != null ? output["user"]["add_tiara"].AsInt : 0;
		ChairManager chair = ChairManager.Instance;
		ResultPopup.Instance.Init(chair.m_Receipts, chair.m_Tip, m_TimeBonus, tiara, m_OldStar, m_OldScore,
			eventGem, eventCoin, eventTiara, CustomerManager.Instance.IsNotService(), m_TotalVitamin);
	}

	void RecvRankingStageEnd(JSONNode output, Errors error)
	{
		ChairManager chair = ChairManager.Instance;
		RankingResultPopup.GetClass().InitData(output != null ? output : new JSONClass(), m_Star > 0, m_TotalCoin,
			chair.m_Receipts, chair.m_Tip, m_Star);
	}

	#endregion
}
