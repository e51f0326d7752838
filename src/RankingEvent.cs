/*
 * Holds the client's state for a timed ranking event in a singleton MonoBehaviour that is created
 * on first use and kept across scene loads. Init parses the event configuration: the schedule, the
 * open areas, five stages per area, area clear rewards, rank rewards and seven medal goals. The
 * Set methods take server responses and fill in user progress, leaderboards, best scores and
 * winner history. Update rechecks the LOCK/PLAY/REWARD state every three seconds and, outside the
 * title, logo and game scenes, may poll winner history every 120 seconds. Request callbacks write
 * back into the same dictionaries that the getters read, so OpenAreaID, _Theme_Stage, _ScoreReward
 * and rankingMedalReward must be set by a non-empty Init first.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Per-area status parsed by name from the server's "bonus_status" string, so member names must
/// match those strings exactly; FINSH is the status the winner checks look for.
/// </summary>
public enum E_RANKING_AREA_STATUS
{
	PLAY,
	UNLOCK,
	CLEAR,
	FINSH,
}
/// <summary>
/// One stage result: the medal count comes from "star" and the score from "score".
/// </summary>
public class RankingUserInfoStage
{
	public int m_nMedalCount;
	public int m_nScore;
		
	public RankingUserInfoStage(SimpleJSON.JSONNode node)
	{
		m_nMedalCount = node["star"].AsInt;
		m_nScore = node["score"].AsInt;
    }
}

/// <summary>
/// A user's progress in one area, built from that area's object in the ranking-stage response.
/// </summary>
public class RankingUserInfoArea
{
	public E_RANKING_AREA_STATUS		m_rankingAreaStatus;
	public int							m_nNowStageIndex;

	public Dictionary<int, RankingUserInfoStage> 		m_dicRankingIserInfoStage		= new Dictionary<int, RankingUserInfoStage>();
	
	public RankingUserInfoArea(SimpleJSON.JSONNode node)
	{
		// Enum.Parse throws if "bonus_status" names no member, which aborts the
		// SetUserInfoRankingStage call that built this object.
		m_rankingAreaStatus = (E_RANKING_AREA_STATUS)Enum.Parse(typeof(E_RANKING_AREA_STATUS), node["bonus_status"].Value);

		m_nNowStageIndex = node["finsh"].AsInt;

		// Keys of "current" are stage numbers as text: a child under "3" is stored at index 3.
		// Plain values (JSONData) are skipped, so only object children are parsed, and int.Parse
		// throws on a non-numeric key among them.
		List<string> keys = node["current"].Keys.ToList<string>();
		for(int i=0; i<keys.Count; ++i)
		{
			if(node["current"][keys[i]].GetType().Name.Equals("JSONData"))
				continue;
			RankingUserInfoStage userInfoStage = new RankingUserInfoStage(node["current"][keys[i]]);
			int nIndex = int.Parse(keys[i]);
			// If two keys parse to the same index, for example "3" and "03", the first one is
			// kept.
			if(m_dicRankingIserInfoStage.ContainsKey(nIndex) == false)
				m_dicRankingIserInfoStage[nIndex] = userInfoStage;
        }
		m_nNowStageIndex = node["finsh"].AsInt;
    }
}

public class RankingEvent : MonoBehaviour
{
	/// <summary>
	/// Accumulates frame time for the three-second state check in Update.
	/// </summary>
	private float		m_Time;
	
	private static RankingEvent  _Instance = null;
	/// <summary>
	/// Starts as LOCK until CheckState finds the current time inside the event window.
	/// </summary>
	private RankingRunningState	_state = RankingRunningState.LOCK;
	private string				_EventCode;
	private DateTime			_StartTime;
	/// <summary>
	/// Together with _StartTime and _RewardTime this defines the schedule: PLAY in [start, finish),
	/// REWARD in [finish, reward), and LOCK otherwise.
	/// </summary>
	private DateTime			_FinshTime;
	private DateTime			_RewardTime;
	/// <summary>
	/// Areas from the config "theme" array that name an AreaItems member, in config order.
	/// SetUserInfoRankingStage uses the first three positions to match reward-complete keys.
	/// </summary>
	private List<AreaItems>		_OpenAreaID;
	/// <summary>
	/// For each open area, stages 1 to 5 keyed by stage number.
	/// </summary>
	private  Dictionary<AreaItems, Dictionary<int, RankingStageInfo>> _Theme_Stage;
	/// <summary>
	/// Cleared-stage count per open area, from SetClearStage. CheckAreaOpen compares it with the
	/// area's normal stage count.
	/// </summary>
	private Dictionary<AreaItems, int> _ClearStage = new Dictionary<AreaItems, int>();
	public RankingLeaderBoardInfo		m_myLeaderBoardInfo;

	public bool m_bRegistered;
	public int m_nPhotoIndex;
	public string m_strNickName = string.Empty;

	/// <summary>
	/// Filled by SetUserInfoRankingStage, and only for keys that equal an open area name.
	/// </summary>
	private Dictionary<AreaItems, RankingUserInfoArea> 	m_dicUserInfoArea = new Dictionary<AreaItems, RankingUserInfoArea>();

	public float m_fLeaderBoardRefreshTime;
	/// <summary>
	/// Time.time of the last winner-history refresh. ProcWinnerHistoryPool waits 120 seconds after
	/// it before it may poll again.
	/// </summary>
	public float m_fWinnerHistoryRefreshTime;

	/// <summary>
	/// One winner entry per open area. Every check skips entries whose m_strUserID is null.
	/// </summary>
	private Dictionary<AreaItems, RankingWinnerHistory> m_dicWinnerHistory = new Dictionary<AreaItems, RankingWinnerHistory>();

	public List<RankingLeaderBoardInfo> m_listLeaderBoardInfo = new List<RankingLeaderBoardInfo>();

	public Dictionary<AreaItems, List<RankingLeaderBoardInfo> > m_dicScoreLeaderBoardInfo = new Dictionary<AreaItems, List<RankingLeaderBoardInfo>>();
	/// <summary>
	/// Keys in the response that match no open area are stored under AreaItems.None.
	/// </summary>
	public Dictionary<AreaItems, RankingLeaderBoardInfo> m_dicMyScoreLeaderBoardInfo = new Dictionary<AreaItems, RankingLeaderBoardInfo>();

	public Dictionary<AreaItems, List<RankingUserInfoStage>> m_dicBestScoreInfo = new Dictionary<AreaItems, List<RankingUserInfoStage>>();

	public AreaItems			m_nowSelectAreaItem;

	/// <summary>
	/// AreaItems.None holds the overall "reward_complete" flag. Per-area keys are only ever set to
	/// true.
	/// </summary>
	public Dictionary<AreaItems, bool>	m_dicRankingRewardComplete		= new Dictionary<AreaItems, bool>();


	public List<int>	m_listMedalMissionStepInfo		= new List<int>();
	public List<int>	m_listNowMedalMissionStepInfo	= new List<int>();

	/// <summary>
	/// For each open area, six currency amounts read from that area's "reward" object.
	/// </summary>
	public Dictionary<AreaItems, Dictionary<MoneyTypes, int>>	m_dicAreaClearRewardInfo	= new Dictionary<AreaItems, Dictionary<MoneyTypes, int>>();

	private RankingRewardTable				_Reward;
	/// <summary>
	/// Per-area rank reward tables built from each area's "score-reward". _Reward above holds the
	/// global "rank_reward_result".
	/// </summary>
	private Dictionary<AreaItems, RankingRewardTable> _ScoreReward;

	/// <summary>
	/// Unity's bool conversion on UnityEngine.Object is false for destroyed objects too, so a
	/// destroyed instance is looked up again or recreated. Only an instance created here is marked
	/// DontDestroyOnLoad.
	/// </summary>
	public static RankingEvent Instance
	{
		get
		{
			if ( false == _Instance )
			{
				_Instance = (RankingEvent)FindObjectOfType(typeof(RankingEvent));
	
				if ( false == _Instance )
				{
					GameObject go = new GameObject();
					go.name = "RankingEvent";
					_Instance = (RankingEvent)go.AddComponent(typeof(RankingEvent));
					DontDestroyOnLoad( go );
				}
			}

			return _Instance;
		}
	}

	/// <summary>
	/// Medal goal rewards keyed 1 to 7 by Init.
	/// </summary>
	private Dictionary<int, RankingMedalReward> rankingMedalReward;
	
	/// <summary>
	/// At 60 frames per second the state check runs about every 180 frames. m_Time is reset to zero
	/// rather than reduced by 3, so time beyond three seconds is dropped.
	/// </summary>
	private void Update()
	{
		m_Time += Time.deltaTime;

		if ( m_Time >= 3.0f )
		{
			m_Time = 0.0f;
			CheckState();
		}

		// Runs every frame and has its own 120-second gate.
		ProcWinnerHistoryPool();
	}

	/// <summary>
	/// In PLAY it polls if the user is the winner of any area. In REWARD it polls only if the user
	/// is the winner of an area whose own status is FINSH.
	/// </summary>
	private void ProcWinnerHistoryPool()
	{
		if(Extern.m_CurScene == SCENE.TITLE || Extern.m_CurScene == SCENE.LOGO || Extern.m_CurScene == SCENE.GAME)
			return;
		float fGap = Time.time - m_fWinnerHistoryRefreshTime;

		// If no poll is sent, the refresh time is not reset, so once the gap passes 120 this check
		// runs again on every frame until a send stamps the time.
		if(fGap >= 120f)
		{
			bool bKing = false;

			if(State == RankingRunningState.PLAY)
			{
				if(CheckKing(GameSetting.Instance.UserID) > 0)
					bKing = true;
			}
			else if(State == RankingRunningState.REWARD)
			{
				foreach(KeyValuePair<AreaItems, RankingWinnerHistory> item in m_dicWinnerHistory)
				{
					if(item.Value.m_strUserID == null)
						continue;
					if(item.Value.m_strUserID.CompareTo(ModelManager.Instance.GetUserData().UserID) == 0)
					{
						RankingUserInfoArea rankingUserInfoArea = GeRankingUserInfoArea(item.Key);

						if(rankingUserInfoArea != null && rankingUserInfoArea.m_rankingAreaStatus == E_RANKING_AREA_STATUS.FINSH)
						{
							bKing = true;
							break;
						}
					}
				}
			}

			if(bKing)
				SendWinnerHistoryPacket();
		}
	}

	/// <summary>
	/// Counts the areas whose winner ID compares equal to strUserID. For example, if the user is
	/// the winner in two of three areas it returns 2.
	/// </summary>
	public int CheckKing(string strUserID)
	{
		int nCount = 0;
		foreach(KeyValuePair<AreaItems, RankingWinnerHistory> item in m_dicWinnerHistory)
		{
			if(item.Value.m_strUserID == null)
				continue;
			if(item.Value.m_strUserID.CompareTo(strUserID) == 0)
				++nCount;
		}
		return nCount;
	}

	/// <summary>
	/// Only the entry whose key equals type is checked, and its winner ID must compare equal to
	/// strUserID.
	/// </summary>
	public bool CheckKingArea(AreaItems type, string strUserID)
	{
		bool bKing = false;
		
		foreach(KeyValuePair<AreaItems, RankingWinnerHistory> item in m_dicWinnerHistory)
		{
			if(type == item.Key)
			{
				if(item.Value.m_strUserID == null)
					continue;
				if(item.Value.m_strUserID.CompareTo(strUserID) == 0)
				{
					bKing = true;
					break;
				}
			}
		}

		return bKing;
	}
	
	/// <summary>
	/// Example: with start 10:00, finish 12:00 and reward 13:00, the state is PLAY at 11:59, REWARD
	/// at exactly 12:00 and LOCK from 13:00. After an empty Init all three times are
	/// DateTime.MinValue, so neither range can hold and the state is LOCK.
	/// </summary>
	public void CheckState()
	{
		var old_state = _state;

		if ( Extern.GetCurTime() >= _StartTime && Extern.GetCurTime() < _FinshTime )
		{
			_state = RankingRunningState.PLAY;
		}
		else if(Extern.GetCurTime() >= _FinshTime && Extern.GetCurTime() < _RewardTime )
		{
			_state = RankingRunningState.REWARD;
			// The lobby is re-initialised only when the state first enters REWARD, not on every
			// check.
			if(old_state != RankingRunningState.REWARD)
			{
				if(RankingLobbyManager.GetClass() != null)
					RankingLobbyManager.GetClass().InitDataForBase();
			}
		}
		else
		{
			_state = RankingRunningState.LOCK;
		}

		// The world board is refreshed on any transition. A ranking info request is sent only when
		// entering PLAY outside the logo and title scenes.
		if(old_state != _state)
		{
			if(WorldObjectManager.IsCreatedInstance())
				WorldObjectManager.Instance.UpdateRankingBoard();

			if(_state == RankingRunningState.PLAY)
			{
				if(Extern.m_CurScene != SCENE.LOGO && Extern.m_CurScene != SCENE.TITLE)
					SendRankingInfoPacket();
			}
		}
	}

	/// <summary>
	/// Clears the area clear rewards first. An empty node then resets to LOCK with minimum times
	/// and returns, leaving the other tables as they were.
	/// </summary>
	public void Init( SimpleJSON.JSONNode node )
	{
		m_dicAreaClearRewardInfo.Clear();

		SimpleJSON.JSONArray RankingReward_Area;
		SimpleJSON.JSONNode RankingReward_Theme;

		SimpleJSON.JSONClass RankingReward_Theme_Reward;
		SimpleJSON.JSONNode Score_Reward, RankingReward;
		
		if(node.Count == 0)
		{
			_state = RankingRunningState.LOCK;
			_EventCode = String.Empty;
			_StartTime = new DateTime();
			_FinshTime = new DateTime();
			_RewardTime = new DateTime();
			return;
		}

		_EventCode = node["event_code"].Value;
		// DateTime.Parse uses the current culture and throws on text it cannot read.
		_StartTime = DateTime.Parse(node["start_time"].Value);
		_FinshTime = DateTime.Parse(node["finsh_time"].Value);
		_RewardTime = DateTime.Parse(node["reward_time"].Value);
		_OpenAreaID = new List<AreaItems>();

		// The explicit SimpleJSON casts here and below throw InvalidCastException if "theme" is
		// not an array or an area's "reward" is not an object.
		RankingReward_Area = (SimpleJSON.JSONArray)node["theme"];
		for ( int i = 0; i<RankingReward_Area.Count; i++ )
		{
			// Enum.IsDefined with a string is case-sensitive, so theme names that differ in case
			// from AreaItems members are dropped.
			if(!Enum.IsDefined(typeof(AreaItems), RankingReward_Area[i].Value))
				continue;

			AreaItems Area_Seq;
			Area_Seq = (AreaItems)Enum.Parse(typeof(AreaItems), RankingReward_Area[i].Value);

			_OpenAreaID.Add(Area_Seq);
		}

		_Theme_Stage = new Dictionary<AreaItems, Dictionary<int, RankingStageInfo>>();

		_Reward = new RankingRewardTable();
		_Reward.Clear();

		_ScoreReward = new Dictionary<AreaItems, RankingRewardTable>();////랭킹 보상 관련
		_ScoreReward.Clear();

		Score_Reward = node["rank_reward_result"];////랭킹 보상 관련
		SetReward(_Reward, Score_Reward);
		
		AreaItems Theme_Seq;

		for ( int i = 0; i<_OpenAreaID.Count; i++ )
		{
			// A theme listed twice reuses the same dictionary, and the Add of stages 1 to 5 then
			// throws ArgumentException on the second pass.
			if(!_Theme_Stage.ContainsKey(_OpenAreaID [i]))
				_Theme_Stage[_OpenAreaID[i]]= new Dictionary<int, RankingStageInfo>();
			Theme_Seq = _OpenAreaID[i];

			// Each area's configuration lives under a key equal to the area's enum name.
			RankingReward_Theme = node[Theme_Seq.ToString()]["reward"];
			RankingReward_Theme_Reward = (SimpleJSON.JSONClass)RankingReward_Theme;
			m_dicAreaClearRewardInfo[Theme_Seq] = new Dictionary<MoneyTypes, int>();
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.Energy] = RankingReward_Theme_Reward["energy"].AsInt;
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.FreeEngrgy] = RankingReward_Theme_Reward["energy_free"].AsInt;
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.Ticket] = RankingReward_Theme_Reward["ticket"].AsInt;
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.Coin] = RankingReward_Theme_Reward["coin"].AsInt;
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.Tiara] = RankingReward_Theme_Reward["tiara"].AsInt;
			m_dicAreaClearRewardInfo[Theme_Seq][MoneyTypes.Gem] = RankingReward_Theme_Reward["gem"].AsInt;


			// Stage configurations are read from the keys "1" to "5" of the area object.
			for ( int j = 1; j <= 5; ++j )
			{
				RankingStageInfo StageInfo = new RankingStageInfo(node[Theme_Seq.ToString()][j.ToString()]);
				_Theme_Stage[Theme_Seq].Add( j, StageInfo );
			}

			Score_Reward = node[Theme_Seq.ToString()]["score-reward"];////랭킹 보상 관련
			_ScoreReward[Theme_Seq] = new RankingRewardTable();
			SetReward(_ScoreReward[Theme_Seq], Score_Reward);
		}

		// Goals goal1 to goal7 pair with reward1 to reward7 and are keyed 1 to 7;
		// RankingMedalReward() returns them in that order.
		RankingReward = node["medal_reward_result"];
		rankingMedalReward = new Dictionary<int, RankingMedalReward> ();
		rankingMedalReward.Add(1, new RankingMedalReward(1, RankingReward["goal1"].AsInt , RankingReward["reward1"]));
		rankingMedalReward.Add(2, new RankingMedalReward(2, RankingReward["goal2"].AsInt , RankingReward["reward2"]));
		rankingMedalReward.Add(3, new RankingMedalReward(3, RankingReward["goal3"].AsInt , RankingReward["reward3"]));
		rankingMedalReward.Add(4, new RankingMedalReward(4, RankingReward["goal4"].AsInt , RankingReward["reward4"]));
		rankingMedalReward.Add(5, new RankingMedalReward(5, RankingReward["goal5"].AsInt , RankingReward["reward5"]));
		rankingMedalReward.Add(6, new RankingMedalReward(6, RankingReward["goal6"].AsInt , RankingReward["reward6"]));
		rankingMedalReward.Add(7, new RankingMedalReward(7, RankingReward["goal7"].AsInt , RankingReward["reward7"]));

		// Computes the state at once, so State is correct before the first three-second tick.
		CheckState();
	}

	public RankingRunningState State
	{
		get { return _state; }
	}

	public string EventCode
	{
		get { return _EventCode; }
	}

	public DateTime StartTime
	{
		get { return _StartTime; }
	}

	public DateTime FinshTime
	{
		get { return _FinshTime; }
	}

	public DateTime RewardTime
	{
		get { return _RewardTime; }
	}

	public List<AreaItems> OpenAreaID
	{
		get { return _OpenAreaID; }
	}
	/// <summary>
	/// Returns null when the area or stage number is not configured.
	/// </summary>
	public RankingStageInfo GetRankingStage(AreaItems area, int stage)
	{
		if(!_Theme_Stage.ContainsKey(area))
			return null;
		if(!_Theme_Stage[area].ContainsKey(stage))
			return null;

		return _Theme_Stage[area][stage];
	}

	/// <summary>
	/// Clears user area data and reward flags, then sorts each top-level key into registration,
	/// profile, reward flags or area progress.
	/// </summary>
	public void SetUserInfoRankingStage(SimpleJSON.JSONNode node)
	{
		m_dicUserInfoArea.Clear();
		m_dicRankingRewardComplete.Clear();

		List<string> itemKeys = node.Keys.ToList<string>();
		for(int i=0; i<itemKeys.Count; ++i)
		{
			if(itemKeys[i].CompareTo("Registered") == 0)
			{
				// Any non-zero value counts as registered.
				if(node[itemKeys[i]].AsInt == 0)
					m_bRegistered = false;
				else
					m_bRegistered = true;
			}
			else if(itemKeys[i].CompareTo("nickname") == 0)
			{
				m_strNickName = node[itemKeys[i]].Value;
			}
			else if(itemKeys[i].CompareTo("photo") == 0)
			{
				m_nPhotoIndex = node[itemKeys[i]].AsInt;
			}
			else if(itemKeys[i].CompareTo("reward_complete") == 0)
			{
				if(node[itemKeys[i]].AsInt == 0)
					m_dicRankingRewardComplete[AreaItems.None] = false;
				else
					m_dicRankingRewardComplete[AreaItems.None] = true;
			}
			else if(OpenAreaID.Count > 0 && itemKeys[i].CompareTo("reward_" + OpenAreaID[0].ToString() + "_complete") == 0)
			{
				m_dicRankingRewardComplete[OpenAreaID[0]] = true;
			}
			else if(OpenAreaID.Count > 1 && itemKeys[i].CompareTo("reward_" + OpenAreaID[1].ToString() + "_complete") == 0)
			{
				m_dicRankingRewardComplete[OpenAreaID[1]] = true;
			}
			else if(OpenAreaID.Count > 2 && itemKeys[i].CompareTo("reward_" + OpenAreaID[2].ToString() + "_complete") == 0)
			{
				m_dicRankingRewardComplete[OpenAreaID[2]] = true;
			}			
			else 
			{
				// A key equal to an open area name is parsed into that area's progress object.
				for(int j=0; j<OpenAreaID.Count; ++j)
				{
					if(itemKeys[i].CompareTo(OpenAreaID[j].ToString()) == 0)
					{
						RankingUserInfoArea rankUserInfo = new RankingUserInfoArea(node[itemKeys[i]]);

						if(Enum.IsDefined(typeof(AreaItems), itemKeys[i]))
						{
							AreaItems containsAreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), itemKeys[i]);
							m_dicUserInfoArea.Add(containsAreaItem, rankUserInfo);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stores one cleared-stage count per open area from the key named after the area.
	/// </summary>
	public void SetClearStage( SimpleJSON.JSONNode node)
	{
		_ClearStage.Clear();
		for ( int i = 0; i < OpenAreaID.Count; ++i )
			_ClearStage.Add(OpenAreaID[i], node[OpenAreaID[i].ToString()].AsInt);
	}

	public void SetWinnerHistory(SimpleJSON.JSONNode node, bool bCheckChangeKing = false)
	{
		m_fWinnerHistoryRefreshTime = Time.time;
		// The old winner count is taken before the history is cleared, so a change can be detected
		// afterwards.
		int nOldOwnerKingCount = CheckKing(ModelManager.Instance.GetUserData().UserID);
		m_dicWinnerHistory.Clear();
		for(int i=0; i<OpenAreaID.Count; ++i)
		{
			// Only the first element of each area's array is kept as that area's winner.
			RankingWinnerHistory winnerHistory = new RankingWinnerHistory(node[OpenAreaID[i].ToString()][0]);
			m_dicWinnerHistory.Add(OpenAreaID[i], winnerHistory);
		}

		if(bCheckChangeKing)
		{
			bool bKing = false;
			// In PLAY, any change in the count triggers the notice, whether the user gained or
			// lost a win. For example, going from 1 to 2 triggers it, and so does going from 1 to
			// 0.
			if(State == RankingRunningState.PLAY)
			{
				if(CheckKing(ModelManager.Instance.GetUserData().UserID) != nOldOwnerKingCount)
				{
					bKing = true;
				}
			}
			else if(State == RankingRunningState.REWARD)
			{
				foreach(KeyValuePair<AreaItems, RankingWinnerHistory> item in m_dicWinnerHistory)
				{
					if(item.Value.m_strUserID == null)
						continue;
					if(item.Value.m_strUserID.CompareTo(ModelManager.Instance.GetUserData().UserID) == 0)
					{
						RankingUserInfoArea rankingUserInfoArea = GeRankingUserInfoArea(item.Key);

						if(rankingUserInfoArea != null && rankingUserInfoArea.m_rankingAreaStatus == E_RANKING_AREA_STATUS.FINSH)
						{
							bKing = true;
							break;
						}
					}
				}
			}

			// Shows a four-second toast whose message depends on the state, then refreshes mail
			// and ranking info.
			if(bKing)
			{
				if(State == RankingRunningState.PLAY)
					DefaultToast.Instance.Init(Extern.GetMsg("RANKING_FIELD_MENT2"), 4f);
				else if(State == RankingRunningState.REWARD)
					DefaultToast.Instance.Init(Extern.GetMsg("RANKING_FIELD_MENT3"), 4f);

				SendSocialPacket();
				// Uses the lobby manager's own sender when a lobby exists, otherwise this class's
				// sender.
				if(RankingLobbyManager.GetClass() != null)
					RankingLobbyManager.GetClass().SendRankingInfoPacket();
				else
					SendRankingInfoPacket();
			}
		}
	}

	/// <summary>
	/// Replaces the list with one entry per array element, in array order.
	/// </summary>
	public void  SetRankingLeaderBoardInfo(SimpleJSON.JSONNode node)
	{
		m_listLeaderBoardInfo.Clear();
		for(int i=0; i<node.Count; ++i)
		{
			RankingLeaderBoardInfo leaderBoardInfo = new RankingLeaderBoardInfo(node[i]);
			m_listLeaderBoardInfo.Add(leaderBoardInfo);
		}
	}

	public void  SetRankingScoreLeaderBoardInfo(SimpleJSON.JSONNode node)
	{
		m_dicScoreLeaderBoardInfo.Clear();
		for(int i=0; i<OpenAreaID.Count; ++i)
		{
			string key = OpenAreaID[i].ToString();
			// Areas whose value is not a JSONArray get no entry, so
			// GetRankingScoreLeaderBoardInfoList returns null for them.
			if(node[key].GetType().Name == "JSONArray")
			{
				m_dicScoreLeaderBoardInfo[OpenAreaID[i]] = new List<RankingLeaderBoardInfo>();
				for(int j=0; j<node[key].Count; ++j)
				{
					RankingLeaderBoardInfo leaderBoardInfo = new RankingLeaderBoardInfo(node[key][j]);
					m_dicScoreLeaderBoardInfo[OpenAreaID[i]].Add(leaderBoardInfo);
				}
			}
		}
	}

	public List<RankingLeaderBoardInfo> GetRankingScoreLeaderBoardInfoList(AreaItems type)
	{
		if(m_dicScoreLeaderBoardInfo == null)
			return null;
		if(!m_dicScoreLeaderBoardInfo.ContainsKey(type))
			return null;
		return m_dicScoreLeaderBoardInfo[type];
	}

	public void SetMyRankingLeaderBoardInfo(SimpleJSON.JSONNode node)
	{
		m_myLeaderBoardInfo = new RankingLeaderBoardInfo(node);
	}

	public void SetMyRankingScoreLeaderBoardInfo(SimpleJSON.JSONNode node)
	{
		m_dicMyScoreLeaderBoardInfo.Clear();
		// Keys that match no open area all go under AreaItems.None, and later ones overwrite
		// earlier ones.
		foreach(string key in node.Keys)
		{
			RankingLeaderBoardInfo scoreInfo = new RankingLeaderBoardInfo(node[key]);

			AreaItems tempArea = AreaItems.None;
			for(int i=0; i<OpenAreaID.Count; ++i)
			{
				if(OpenAreaID[i].ToString().CompareTo(key) == 0)
				{
					tempArea = OpenAreaID[i];
					break;
				}
			}
			m_dicMyScoreLeaderBoardInfo[tempArea] = scoreInfo;
		}
	}

	public RankingLeaderBoardInfo GetMyScoreRankingLeaderBoardInfo(AreaItems type)
	{
		if(m_dicMyScoreLeaderBoardInfo == null)
			return null;
		if(!m_dicMyScoreLeaderBoardInfo.ContainsKey(type))
			return null;
		return m_dicMyScoreLeaderBoardInfo[type];
	}

	/// <summary>
	/// For each open area key, collects the object children as stage results. Stage numbers are not
	/// stored, so the list follows JSON key order.
	/// </summary>
	public void  SetBestScoreInfo(SimpleJSON.JSONNode node)
	{
		m_dicBestScoreInfo.Clear();

		List<string> itemKeys = node.Keys.ToList<string>();
		for(int i=0; i<itemKeys.Count; ++i)
		{
			for(int j=0; j<OpenAreaID.Count; ++j)
			{
				if(itemKeys[i].CompareTo(OpenAreaID[j].ToString()) == 0  && Enum.IsDefined(typeof(AreaItems), itemKeys[i]))
				{
					AreaItems containsAreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), itemKeys[i]);
					m_dicBestScoreInfo[containsAreaItem] = new List<RankingUserInfoStage>();

					List<string> stageKeys = node[itemKeys[i]].Keys.ToList<string>();
					for(int k=0; k<stageKeys.Count; ++k)
					{
						if(node[itemKeys[i]][stageKeys[k]].GetType().Name.Equals("JSONData"))
							continue;
						RankingUserInfoStage bestScoreInfo = new RankingUserInfoStage(node[itemKeys[i]][stageKeys[k]]);
						int nIndex = int.Parse(stageKeys[k]);
						m_dicBestScoreInfo[containsAreaItem].Add(bestScoreInfo);
					}
				}
			}
		}
	}

	/// <summary>
	/// Sums the stored best scores: scores 100, 250 and 0 give 350. Returns 0 for None or an area
	/// with no data.
	/// </summary>
	public int GetBestTotalScore(AreaItems type)
	{
		int nBestTotalScore = 0;

		if(type == AreaItems.None)
			return nBestTotalScore;
		if(!m_dicBestScoreInfo.ContainsKey(type))
			return nBestTotalScore;

		for(int i=0; i<m_dicBestScoreInfo[type].Count; ++i)
		{
			nBestTotalScore += m_dicBestScoreInfo[type][i].m_nScore;
		}

		return nBestTotalScore;
	}

	/// <summary>
	/// Looks up the area and stage currently selected in GameExtern, returning null when either is
	/// not configured.
	/// </summary>
	public RankingStageInfo GetCurrentRankingStage()
	{
		if ( !_Theme_Stage.ContainsKey(GameExtern.Instance.AreaItem) )
			return null;
		if ( !_Theme_Stage[GameExtern.Instance.AreaItem].ContainsKey(GameExtern.Instance.GetStage()) )
			return null;
	
		return _Theme_Stage[GameExtern.Instance.AreaItem][GameExtern.Instance.GetStage()];
	}

	public RankingUserInfoArea GeRankingUserInfoArea(AreaItems type)
	{
		if(m_dicUserInfoArea.ContainsKey(type))
		{
			return m_dicUserInfoArea[type];
		}
		return null;
	}

	/// <summary>
	/// Returns 0 for an area that SetClearStage did not record.
	/// </summary>
	public int GetRankingAreaStageClearInfo(AreaItems type)
	{
		if(_ClearStage.ContainsKey(type))
			return _ClearStage[type];
		return 0;
	}

	public RankingWinnerHistory GetRankingWinnerHistory(AreaItems type)
	{
		if(m_dicWinnerHistory.ContainsKey(type))
			return m_dicWinnerHistory[type];
		return null;
	}

	public List<RankingReward> RankReward()
	{
		return _Reward.RankReward();
	}

	public RankingReward OtherReward()
	{
		return _Reward.OtherReward();
	}

	public RankingReward MyReward(int rank)
	{
		return _Reward.MyReward(rank);
	}

	/// <summary>
	/// The refresh time is stamped before sending, so the 120-second wait restarts even if the
	/// reply fails.
	/// </summary>
	private void SendWinnerHistoryPacket()
	{
		m_fWinnerHistoryRefreshTime = Time.time;
		Request request	= new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key" );
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvWinnerHistoryPacket;
		request.m_nCmd = Cmds.RANKING_POOL;

		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Winner history is applied before user info, so the REWARD FINSH check inside
	/// SetWinnerHistory sees the previous area statuses. RANKING_CLOSE shows the ranking notice,
	/// and other errors are ignored.
	/// </summary>
	private void RecvWinnerHistoryPacket(SimpleJSON.JSONNode response, Errors error)
	{
		switch(error)
		{
			case Errors.NO_ERROR:
				SetWinnerHistory(response["winner_history"], true);
				SetUserInfoRankingStage(response["ranking_stage"]);
				break;
			case Errors.RANKING_CLOSE:
				NoticeManager.Instance.InitForOnlyRankingEvent(null);
				break;
			default:
				break;
		}
	}

	private void GoTitleScene()
	{
		Extern.GoTitleScene();
	}

	/// <summary>
	/// Sends the session key and Facebook ID, and the reply refreshes the operator mailbox.
	/// </summary>
	private void SendSocialPacket()
	{
		ModelManager ModelManager;

		ModelManager	= ModelManager.Instance;

		Request request	= new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.GetSessionKey(), "session_key" );
		request.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
		request.DoneFun = RecvSocialPacket;
		request.m_nCmd = Cmds.SOCIAL;
		
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error)
	{
		switch(error)
		{
			case Errors.NO_ERROR:
				OperaterMailManager.Instance.Init(response["gift"]["post_list"] as SimpleJSON.JSONArray);
				// The new-mail indicator is updated only in the two world scenes.
				if(Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
				{
					if(WorldMenuUI.IsCreatedInstance())
						WorldMenuUI.Instance.CheckNewMail();
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Does nothing while LOCK. A successful reply changes no state here.
	/// </summary>
	public void SendRankingInfoPacket()
	{
		if(RankingEvent.Instance.State == RankingRunningState.LOCK)
		{
			return;
		}

		Request request	= new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key" );
		request.JsonInsertString(RankingEvent.Instance.EventCode, "event_code");
		request.DoneFun = RecvRankingInfo;
		request.m_nCmd = Cmds.RANKING_INFO;

		VirtualServer.Instance.PushPacket(request);
	}
	private void RecvRankingInfo(SimpleJSON.JSONNode response, Errors error)
	{
		switch(error)
		{
			case Errors.NO_ERROR:
				break;
			case Errors.RANKING_CLOSE:
				NoticeManager.Instance.InitForOnlyRankingEvent(null);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// True only when the cleared count equals the normal stage count exactly: 20 of 20 gives true,
	/// and 19 of 20 gives false.
	/// </summary>
	public bool CheckAreaOpen(AreaItems type)
	{
		int clearStageCount = RankingEvent.Instance.GetRankingAreaStageClearInfo(type);
		int normalStageCount = JsonParse.Instance.GetNormalStageCount(type);
		if(clearStageCount == normalStageCount)
			return true;
		return false;
	}

	/// <summary>
	/// Keys of "bonus_reward" are ranks converted with Convert.ToInt32, which throws
	/// FormatException on non-numeric text; "other_reward" is stored under rank -1.
	/// </summary>
	private void SetReward(RankingRewardTable table, SimpleJSON.JSONNode rank_reward)
	{
		foreach ( string key in rank_reward["bonus_reward"].Keys )
			table.AppendReward(Convert.ToInt32(key), rank_reward["bonus_reward"][key]);
		
		table.AppendReward(-1, rank_reward["other_reward"]);
	}
	/// <summary>
	/// Throws a plain Exception for an area that Init did not give a score reward table, so callers
	/// must pass an open area.
	/// </summary>
	public List<RankingReward> RankReward(AreaItems area)
	{
		if ( _ScoreReward.ContainsKey(area) )
			return _ScoreReward[area].RankReward();
		else
			throw new Exception();
	}

	public RankingReward OtherReward(AreaItems area)
	{
		if ( _ScoreReward.ContainsKey(area) )
			return _ScoreReward[area].OtherReward();
		else
			throw new Exception();	
	}

	public RankingReward MyReward(AreaItems area, int rank)
	{
		if ( _ScoreReward.ContainsKey(area) )
			return _ScoreReward[area].MyReward(rank);
		else
			throw new Exception();	
	}

	/// <summary>
	/// Reads keys 1 to 7 in order and needs Init to have built the table.
	/// </summary>
	public List<RankingMedalReward> RankingMedalReward()
	{
		List<RankingMedalReward> rankingMedalRewardList = new List<RankingMedalReward>();
		for(int i=1; i<=7; ++i)
		{
			rankingMedalRewardList.Add(rankingMedalReward[i]);
		}
		return rankingMedalRewardList;
	}

	/// <summary>
	/// Returns null for any seq outside the keys Init added.
	/// </summary>
	public RankingMedalReward RankingMedalReward(int seq)
	{
		if(rankingMedalReward.ContainsKey(seq))
			return rankingMedalReward[seq];
		return null;
	}

	private static Comparison<int>	rf;


	public void SetMedalMissionStepInfo(SimpleJSON.JSONArray node)
	{
		m_listMedalMissionStepInfo.Clear();
		for(int i=0; i<node.Count; ++i)
		{
			m_listMedalMissionStepInfo.Add(node[i].AsInt);
		}

		// Sorts ascending. The "now" list below keeps server order.
		m_listMedalMissionStepInfo.Sort(delegate(int x, int y) { return	x.CompareTo(y); });
	}

	public void SetNowMedalMissionStepInfo(SimpleJSON.JSONArray node)
	{
		m_listNowMedalMissionStepInfo.Clear();
		for(int i=0; i<node.Count; ++i)
		{
			m_listNowMedalMissionStepInfo.Add(node[i].AsInt);
		}
	}

	public bool CheckRankingRewardComplete(AreaItems type)
	{
		if(m_dicRankingRewardComplete == null)
			return false;
		if(m_dicRankingRewardComplete.ContainsKey(type))
			return m_dicRankingRewardComplete[type];
		return false;
	}

	/// <summary>
	/// Requires the overall flag under AreaItems.None and the flag of every open area to be true.
	/// With two open areas that is three checks, and any missing flag gives false.
	/// </summary>
	public bool CheckRankingRewardCompleteTotal()
	{
		if(m_dicRankingRewardComplete == null)
			return false;

		List<AreaItems> listAreaItem = new List<AreaItems>();
		listAreaItem.Add(AreaItems.None);
		listAreaItem.AddRange(OpenAreaID);
		for(int i=0; i<listAreaItem.Count; ++i)
		{
			if(!CheckRankingRewardComplete(listAreaItem[i]))
				return false;
		}

		return true;
	}

	/// <summary>
	/// Adds up the medal counts of every stored stage across all areas.
	/// </summary>
	public int GetNowUserMedal()
	{
		int nCount = 0;

		foreach(KeyValuePair<AreaItems, RankingUserInfoArea> item in m_dicUserInfoArea)
		{
			foreach(KeyValuePair<int, RankingUserInfoStage> item2 in item.Value.m_dicRankingIserInfoStage)
			{
				nCount += item2.Value.m_nMedalCount;
			}
		}

		return nCount;
	}

	/// <summary>
	/// Returns 0 when the area or the currency has no entry.
	/// </summary>
	public int GetAreaClearRewardInfo(AreaItems area, MoneyTypes money)
	{
		int nInfo = 0;

		if(m_dicAreaClearRewardInfo.ContainsKey(area))
		{
			if(m_dicAreaClearRewardInfo[area].ContainsKey(money))
				nInfo = m_dicAreaClearRewardInfo[area][money];
		}

		return nInfo;
	}
}
