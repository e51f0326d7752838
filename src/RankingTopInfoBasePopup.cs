using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Leaderboard of the ranking event (the lobby's leaderboard button; in the REWARD state the lobby
/// opens it until the rewards are collected): one RankingTopInfoRankingSlot per ranker of the last
/// RANKING_RANK and one for the player, one RankingRewardSlot per reward bracket. The rankings are
/// asked again (RANKING_RANK) when they are a minute old or a round has been played since
/// (RankingResultPopup clears m_fLeaderBoardRefreshTime), and the rows follow the answer. When the event is
/// over and rewards are pending, the reward button collects them one a click: the medal ranking
/// reward (RANKING_GET_REWARD), then each open area's score reward (RANKING_GET_REWARD_SCORE). The popup is
/// the "RankingTopInfoBasePopup" prefab of the "ranking" bundle, its rows the slot prefabs there.
/// </summary>
public class RankingTopInfoBasePopup : MonoBehaviour
{
	const float ROW_HEIGHT = 100f;
	const float REFRESH_TIME = 60f;

	private static RankingTopInfoBasePopup _instance = null;

	public static RankingTopInfoBasePopup GetClass()
	{
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingTopInfoBasePopup");
			GameObject go = Instantiate(prefab) as GameObject;
			_instance = go.GetComponent<RankingTopInfoBasePopup>();
			if (_instance == null)
				_instance = go.AddComponent<RankingTopInfoBasePopup>();
			go.transform.parent = GameObject.Find("UI Root").transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return _instance;
	}

	UIButton m_btnReward;
	CommonMoneyFxCtrl m_MoneyFx;
	bool m_bWaitServer = false;

	void Awake()
	{
		_instance = this;
		InitData();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void InitData()
	{
		PopupUIManager.Instance.AddPopup(gameObject);
		RankingEvent ranking = RankingEvent.Instance;

		UILabel title = transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
		title.trueTypeFont = Config.Instance.FONT;
		title.text = Extern.GetMsg("RANKING_TEXT1");

		SetRankingRows();
		if (ranking.m_myLeaderBoardInfo == null || ranking.m_fLeaderBoardRefreshTime <= 0f
			|| Time.time - ranking.m_fLeaderBoardRefreshTime >= REFRESH_TIME)
			SendRankPacket();

		// Brackets run from one past the previous bracket's last rank; the other reward is the rest.
		List<RankingReward> rewards = ranking.RankReward();
		if (rewards.Count > 0)
		{
			Transform rewardList = transform.Find("BasePanel/RewardList");
			GameObject rewardPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingRewardSlot");
			int min = 1;
			for (int i = 0; i < rewards.Count; i++)
			{
				SetRewardRow(MakeRow<RankingRewardSlot>(rewardPrefab, rewardList, i), min, rewards[i].Rank, rewards[i]);
				min = rewards[i].Rank + 1;
			}
			SetRewardRow(MakeRow<RankingRewardSlot>(rewardPrefab, rewardList, rewards.Count), min, 0, ranking.OtherReward());
		}

		m_btnReward = transform.Find("BasePanel/btn_reward").gameObject.GetComponent<UIButton>();
		m_btnReward.onClick.Add(new EventDelegate(ClickReward));
		UILabel rewardLabel = m_btnReward.transform.Find("Label").gameObject.GetComponent<UILabel>();
		rewardLabel.trueTypeFont = Config.Instance.FONT;
		rewardLabel.text = Extern.GetMsg("RANKING_TEXT6");
		m_MoneyFx = m_btnReward.gameObject.AddComponent<CommonMoneyFxCtrl>();
		RefreshRewardButton();

		UIButton btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		btnExit.onClick.Add(new EventDelegate(ClickClose));

		PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject, gameObject, null);
	}

	// The rankers of the last RANKING_RANK, and the player's own row.
	void SetRankingRows()
	{
		RankingEvent ranking = RankingEvent.Instance;
		Transform list = transform.Find("BasePanel/RankingList");
		Transform mine = transform.Find("BasePanel/MyRanking");
		foreach (Transform parent in new Transform[] { list, mine })
		{
			foreach (RankingTopInfoRankingSlot old in parent.GetComponentsInChildren<RankingTopInfoRankingSlot>(true))
				Destroy(old.gameObject);
		}

		GameObject rowPrefab = MyAssetBundle.LoadPrefab("ranking", "RankingTopInfoRankingSlot");
		for (int i = 0; i < ranking.m_listLeaderBoardInfo.Count; i++)
		{
			RankingLeaderBoardInfo info = ranking.m_listLeaderBoardInfo[i];
			RankingTopInfoRankingSlot slot = MakeRow<RankingTopInfoRankingSlot>(rowPrefab, list, i);
			slot.InitData(info.m_nProfileIndex, info.m_nRankNum, info.m_strNickName, info.m_nMedalCount,
				info.m_strID == ModelManager.Instance.GetUserData().UserID);
		}

		if (ranking.m_myLeaderBoardInfo != null)
		{
			RankingLeaderBoardInfo me = ranking.m_myLeaderBoardInfo;
			RankingTopInfoRankingSlot mySlot = MakeRow<RankingTopInfoRankingSlot>(rowPrefab, mine, 0);
			mySlot.InitData(ranking.m_nPhotoIndex, me.m_nRankNum, ranking.m_strNickName, me.m_nMedalCount, true);
		}
	}

	void SendRankPacket()
	{
		RankingEvent.Instance.m_fLeaderBoardRefreshTime = Time.time;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			if (error == Errors.OK && this != null)
				SetRankingRows();
		};
		req.m_nCmd = Cmds.RANKING_RANK;
		VirtualServer.Instance.PushPacket(req);
	}

	T MakeRow<T>(GameObject prefab, Transform parent, int index) where T : Component
	{
		GameObject row = Instantiate(prefab) as GameObject;
		row.transform.parent = parent;
		row.transform.localScale = Vector3.one;
		row.transform.localPosition = new Vector3(0f, -index * ROW_HEIGHT, 0f);
		return NGUITools.AddMissingComponent<T>(row);
	}

	static void SetRewardRow(RankingRewardSlot slot, int min, int max, RankingReward reward)
	{
		MoneyTypes type1 = MoneyTypes.None, type2 = MoneyTypes.None;
		int count1 = 0, count2 = 0;
		if (reward.Reward.Count > 0) { type1 = reward.Reward[0].Type; count1 = reward.Reward[0].Value; }
		if (reward.Reward.Count > 1) { type2 = reward.Reward[1].Type; count2 = reward.Reward[1].Value; }
		slot.InitData(min, max, type1, count1, type2, count2);
	}

	void RefreshRewardButton()
	{
		bool pending = RankingEvent.Instance.State == RankingRunningState.REWARD &&
			!RankingEvent.Instance.CheckRankingRewardCompleteTotal();
		m_btnReward.gameObject.SetActive(pending);
	}

	// Asks for the first reward still pending: the medal ranking one, then each area's.
	void ClickReward()
	{
		if (m_bWaitServer)
			return;
		Sound.Play(SND.SELECT_BT_SND);

		RankingEvent ranking = RankingEvent.Instance;
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(ranking.EventCode, "event_code");
		if (!ranking.CheckRankingRewardComplete(AreaItems.None))
		{
			req.m_nCmd = Cmds.RANKING_GET_REWARD;
		}
		else
		{
			AreaItems area = ranking.OpenAreaID.Find(a => !ranking.CheckRankingRewardComplete(a));
			req.JsonInsertString(area.ToString(), "area_id");
			req.m_nCmd = Cmds.RANKING_GET_REWARD_SCORE;
		}
		req.DoneFun = RecvRewardPacket;
		m_bWaitServer = true;
		VirtualServer.Instance.PushPacket(req);
	}

	void RecvRewardPacket(JSONNode response, Errors error)
	{
		m_bWaitServer = false;
		if (error != Errors.NO_ERROR)
			return;

		m_MoneyFx.SetRewardInfo(response);
		m_MoneyFx.RunRewardEffect();
		UserMoneyUI.Instance.UpdateUserMoney(true);

		RefreshRewardButton();
	}

	void ClickClose()
	{
		if (m_bWaitServer)
			return;
		Sound.Play(SND.SELECT_BT_SND);
		PopupUIManager.Instance.RemoveObject(gameObject);
		Destroy(gameObject);
	}
}
