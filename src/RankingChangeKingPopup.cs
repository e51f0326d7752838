/*
 * Shows the animated change of the ranking area king and then hands out the area clear rewards.
 * InitData fills the face slots from the server's winner history, queues the rewards and opens the
 * popup; one second later RunStartFx moves the new king's slot in along a curve and, when there is
 * a previous king, moves the old one out along a second curve. Only after the last move sets
 * m_bCompleteChangeKing can the reward button start RunRewardEffect. That method spawns one money
 * effect per reward on timers and finally calls Release, which opens RankingEndScorePopup and
 * destroys this popup.
 */
using EventData;
using Facebook.MiniJSON;
using SimpleJSON;
using Spine.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingChangeKingPopup : MonoBehaviour
{
	/// <summary>
	/// Count of money effects spawned so far; each one shifts the next effect 100 units to the
	/// right.
	/// </summary>
	private int m_nEffectCount;

	private UIButton m_btnGetReward;

	private RankingKingFaceSlot m_faceSlotNew;

	private RankingKingFaceSlot m_faceSlotOld;

	private RankingWinnerHistory m_kingInfoNew;

	private RankingWinnerHistory m_kingInfoOld;

	/// <summary>
	/// Set once the reward effects start, so repeated clicks cannot start a second chain.
	/// </summary>
	private bool m_bRunReward;

	/// <summary>
	/// Guards Release so the end score popup is opened and this object destroyed only once.
	/// </summary>
	private bool m_bDestory;

	private static RankingChangeKingPopup _instance = null;

	/// <summary>
	/// Rewards waiting to be shown, consumed from the front by RunRewardEffect.
	/// </summary>
	private List<KeyValuePair<MoneyTypes, int>> m_RewardList = new List<KeyValuePair<MoneyTypes, int>>();

	/// <summary>
	/// Curve anchors: points 0 to 2 carry the new king in and points 2 to 4 carry the old king out,
	/// so point 2 is shared.
	/// </summary>
	private GameObject[] m_objPosInfos = new GameObject[5];

	/// <summary>
	/// Gate for both the reward button and Release; CompleteChangeKing sets it at the end of the
	/// last slot move.
	/// </summary>
	private bool m_bCompleteChangeKing;

	/// <summary>
	/// Curve progress per second for the new king, so 2 gives a 0.5 second move; m_fSpeed_2 of 1
	/// gives the old king a 1 second move.
	/// </summary>
	private float m_fSpeed_1 = 2f;

	private float m_fSpeed_2 = 1f;

	private float m_fOldDelay = 0.4f;

	private NcRotation m_rotationForOldKing;

	private SkeletonAnimation m_Ani;

	private int m_nGetMedal;

	public static RankingChangeKingPopup GetClass()
	{
		// Lazily builds one instance from the ranking asset bundle and parents it under UI Root at
		// unit scale; OnDestroy clears the reference, so the next call builds a fresh popup.
		if (_instance == null)
		{
			GameObject original = MyAssetBundle.LoadPrefab("ranking", "RankingChangeKingPopup");
			GameObject gameObject = UnityEngine.Object.Instantiate(original);
			_instance = gameObject.GetComponent<RankingChangeKingPopup>();
			GameObject uiRoot = GameObject.Find("UI Root");
			gameObject.transform.parent = uiRoot.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return _instance;
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Awake()
	{
		_instance = this;
		m_faceSlotOld = base.transform.Find("PanelUserSlot/RankingKingFaceSlot_Old").gameObject.GetComponent<RankingKingFaceSlot>();
		m_faceSlotNew = base.transform.Find("PanelUserSlot/RankingKingFaceSlot_New").gameObject.GetComponent<RankingKingFaceSlot>();
		m_rotationForOldKing = m_faceSlotOld.gameObject.GetComponent<NcRotation>();
		// The old king's slot starts spinning only when its exit move begins in ProcChangeKingOld.
		m_rotationForOldKing.enabled = false;
		m_btnGetReward = base.transform.Find("BasePanel/btn_Get_Reward").gameObject.GetComponent<UIButton>();
		m_btnGetReward.onClick.Add(new EventDelegate(OnBtnGetReward));
		UILabel labelInfo = base.transform.Find("BasePanel/Label_info").gameObject.GetComponent<UILabel>();
		labelInfo.trueTypeFont = Config.Instance.FONT;
		labelInfo.text = Extern.GetMsg("RANKING_ETCPOPUP_MENT1");
		m_objPosInfos[0] = base.transform.Find("PanelUserSlot/posInfo_0").gameObject;
		m_objPosInfos[1] = base.transform.Find("PanelUserSlot/posInfo_1").gameObject;
		m_objPosInfos[2] = base.transform.Find("PanelUserSlot/posInfo_2").gameObject;
		m_objPosInfos[3] = base.transform.Find("PanelUserSlot/posInfo_3").gameObject;
		m_objPosInfos[4] = base.transform.Find("PanelUserSlot/posInfo_4").gameObject;
	}

	/// <summary>
	/// Complete handler for the crown animation; it switches track 0 to the looping wait animation
	/// once the start animation finishes.
	/// </summary>
	private void EndAni(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		m_Ani.state.SetAnimation(0, "3_king_wait", true);
	}

	public void InitData(JSONNode response, int nMedalCount)
	{
		m_nGetMedal = nMedalCount;
		m_Ani = base.transform.Find("ChampionshipOpen").gameObject.GetComponent<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(m_Ani.gameObject);
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_Ani.state.SetAnimation(0, "3_king_start", false);
		m_Ani.state.Complete += EndAni;
		// The current area's history holds the new king at index 0 and, if present, the previous
		// king at index 1. With a single entry the old slot is hidden and m_kingInfoOld stays
		// null, which later decides whether ProcChangeKingOld runs.
		if (response["winner_history"][GameExtern.Instance.AreaItem.ToString()].Count == 1)
		{
			JSONArray winnerHistory = (JSONArray)(response["winner_history"][GameExtern.Instance.AreaItem.ToString()] as JSONArray);
			m_kingInfoNew = new RankingWinnerHistory(winnerHistory[0]);
			m_faceSlotOld.gameObject.SetActive(value: false);
			m_faceSlotNew.SetFaceData(m_kingInfoNew.m_nProfileIndex, m_kingInfoNew.m_strNickName);
		}
		else
		{
			JSONArray winnerHistories = (JSONArray)(response["winner_history"][GameExtern.Instance.AreaItem.ToString()] as JSONArray);
			m_kingInfoNew = new RankingWinnerHistory(winnerHistories[0]);
			m_kingInfoOld = new RankingWinnerHistory(winnerHistories[1]);
			m_faceSlotNew.SetFaceData(m_kingInfoNew.m_nProfileIndex, m_kingInfoNew.m_strNickName);
			m_faceSlotOld.SetFaceData(m_kingInfoOld.m_nProfileIndex, m_kingInfoOld.m_strNickName);
		}
		SetRewardInfo(response);
		SendRewardLog(response);
		PopupUIManager.Instance.AddPopup(base.gameObject);
		PopupUIManager.Instance.StartOpenShow_GrowEdge(base.gameObject, base.gameObject, null);
		// The one second delay lets the open animation play before the slots start moving.
		Invoke("RunStartFx", 1f);
	}

	private void Update()
	{
	}

	/// <summary>
	/// Reads the selected area's clear reward for each money type; SetReward drops zero amounts.
	/// </summary>
	private void SetRewardInfo(JSONNode response)
	{
		int gemReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Gem);
		int coinReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Coin);
		int tiaraReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Tiara);
		int ticketReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Ticket);
		int energyReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Energy);
		int freeEnergyReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.FreeEngrgy);
		SetReward(MoneyTypes.Gem, gemReward);
		SetReward(MoneyTypes.Coin, coinReward);
		SetReward(MoneyTypes.Tiara, tiaraReward);
		SetReward(MoneyTypes.Ticket, ticketReward);
		SetReward(MoneyTypes.Energy, energyReward);
		SetReward(MoneyTypes.FreeEngrgy, freeEnergyReward);
	}

	public void SetReward(MoneyTypes type, int cnt)
	{
		// Zero or negative amounts are neither queued nor logged.
		if (cnt <= 0)
		{
			return;
		}
		m_RewardList.Add(new KeyValuePair<MoneyTypes, int>(type, cnt));
		// Sends an analytics entry for the five listed money types; any other type is queued but
		// not logged here.
		switch (type)
		{
		case MoneyTypes.Gem:
			GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame", "Gems", cnt);
			break;
		case MoneyTypes.Coin:
			GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame", "Conys", cnt);
			break;
		case MoneyTypes.Tiara:
			GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame", "Tiara", cnt);
			break;
		case MoneyTypes.Ticket:
			GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame", "Ticket", cnt);
			break;
		case MoneyTypes.Energy:
			GameAnalyticsManager.Instance.GAMoenyGetLog("level gifts", "RankingGame", "Vitamins", cnt);
			break;
		}
	}

	/// <summary>
	/// Reschedules itself: each call shows the first queued reward and removes it. With two
	/// rewards, one effect appears at x 270, another at x 370 0.3 s later, and 0.7 s after that the
	/// list is empty and Release runs.
	/// </summary>
	private void RunRewardEffect()
	{
		if (m_RewardList == null)
		{
			return;
		}
		if (m_RewardList.Count <= 0)
		{
			Release();
			m_nEffectCount = 0;
			return;
		}
		// The effect's x position is 270 plus 100 for each earlier effect, placed relative to the
		// reward button.
		GameExtern.Instance.CreateInGameMoneyEffect(m_RewardList[0].Key, m_RewardList[0].Value, new Vector3(270 + m_nEffectCount * 100, -20f, 0f), m_btnGetReward.transform);
		m_RewardList.RemoveAt(0);
		if (m_RewardList.Count == 0)
		{
			Invoke("RunRewardEffect", 0.7f);
		}
		else
		{
			Invoke("RunRewardEffect", 0.3f);
		}
		m_nEffectCount++;
	}

	private void OnBtnGetReward()
	{
		// Ignored until the king change finishes, and after the first accepted click.
		if (m_bCompleteChangeKing && !m_bRunReward)
		{
			m_bRunReward = true;
			RunRewardEffect();
		}
	}

	/// <summary>
	/// Routes a close request into the reward flow, so the popup cannot close before the rewards
	/// are shown.
	/// </summary>
	public void ClickClose()
	{
		if (m_bCompleteChangeKing && !m_bRunReward)
		{
			OnBtnGetReward();
		}
	}

	private void Release()
	{
		// Requires the king change to be finished; the flag stops a second call from opening
		// another end score popup.
		if (m_bCompleteChangeKing && !m_bDestory)
		{
			m_bDestory = true;
			RankingEndScorePopup.GetClass();
			PopupUIManager.Instance.RemoveObject(base.gameObject);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// The two coroutines run at the same time. The old king's starts after m_fOldDelay, so with
	/// the default values it finishes about 1.4 s after this call, later than the new king's 0.5 s.
	/// </summary>
	private void RunStartFx()
	{
		if (m_kingInfoOld == null)
		{
			StartCoroutine(ProcChangeKingNew());
			return;
		}
		StartCoroutine(ProcChangeKingNew());
		StartCoroutine(ProcChangeKingOld());
	}

	public IEnumerator ProcChangeKingNew()
	{
		Sound.Play(SND.GET_CROWN_SND, false, true);
		float fStep = 0f;
		while (true)
		{
			// Anchors are read every frame, so the curve follows them if they move.
			Vector3 v0 = m_objPosInfos[0].transform.localPosition;
			Vector3 v1 = m_objPosInfos[1].transform.localPosition;
			Vector3 v2 = m_objPosInfos[2].transform.localPosition;
			fStep += Time.deltaTime * m_fSpeed_1;
			// Clamping makes the final frame land exactly on point 2 before the loop exits.
			if (fStep >= 1f)
			{
				fStep = 1f;
			}
			Vector3 vector = UtilityEx.GetVector3Bezier3Curve(v0, v1, v2, fStep);
			m_faceSlotNew.transform.localPosition = vector;
			if (fStep >= 1f)
			{
				break;
			}
			yield return null;
		}
		GameObject fx = base.transform.Find("ResultStarEffect").gameObject;
		MyAssetBundle.ChangeShader(fx);
		fx.SetActive(value: true);
		// With no old king this coroutine is the last move, so it marks completion here; otherwise
		// ProcChangeKingOld does.
		if (m_kingInfoOld == null)
		{
			CompleteChangeKing();
		}
		yield return null;
	}

	public IEnumerator ProcChangeKingOld()
	{
		yield return new WaitForSeconds(m_fOldDelay);
		float fStep = 0f;
		UIPanel panel = base.transform.Find("PanelUserSlot/RankingKingFaceSlot_Old").gameObject.GetComponent<UIPanel>();
		m_rotationForOldKing.enabled = true;
		while (true)
		{
			Vector3 v0 = m_objPosInfos[2].transform.localPosition;
			Vector3 v1 = m_objPosInfos[3].transform.localPosition;
			Vector3 v2 = m_objPosInfos[4].transform.localPosition;
			fStep += Time.deltaTime * m_fSpeed_2;
			if (fStep >= 1f)
			{
				fStep = 1f;
			}
			Vector3 vector = UtilityEx.GetVector3Bezier3Curve(v0, v1, v2, fStep);
			m_faceSlotOld.transform.localPosition = vector;
			if (fStep >= 1f)
			{
				break;
			}
			yield return null;
		}
		// Completion is marked only once the old king reaches point 4.
		CompleteChangeKing();
		yield return null;
	}

	private void CompleteChangeKing()
	{
		m_bCompleteChangeKing = true;
	}

	public void SendRewardLog(JSONNode response)
	{
		int gemReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Gem);
		int coinReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Coin);
		int tiaraReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Tiara);
		int ticketReward = RankingEvent.Instance.GetAreaClearRewardInfo(RankingEvent.Instance.m_nowSelectAreaItem, MoneyTypes.Ticket);
	}
}
