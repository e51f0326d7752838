using UnityEngine;
using UnityEngine.Advertisements;
using System;
using SimpleJSON;

/// <summary>
/// Rewarded video ads through Unity Ads. When an ad is watched to the end the server is told
/// (ADVERTISEMENT_VIEW for a compensation ad, WATCH_ADS for the free ticket) and its answer goes to
/// the reward callback; the end callback runs after every ad, watched or not.
/// </summary>
public class UnityAdsManager : MonoBehaviour
{
	const string GAME_ID = "UNITY_ADS_GAME_ID";
	const string PLACEMENT_ID = "rewardedVideo";

	private static UnityAdsManager _instance = null;

	bool m_bPlay = false;
	// Raised by StopAds, so the answer of an ad that was stopped is dropped.
	int m_nShowID = 0;

	public static void CreateClass()
	{
		if (IsCreatedInstance())
			return;

		GameObject obj = new GameObject("UnityAdsManager");
		_instance = obj.AddComponent<UnityAdsManager>();
		DontDestroyOnLoad(obj);
	}

	public static bool IsCreatedInstance()
	{
		return _instance != null;
	}

	public static UnityAdsManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(UnityAdsManager)) as UnityAdsManager;
				if (!_instance)
					CreateClass();
			}
			return _instance;
		}
	}

	void Awake()
	{
		Advertisement.Initialize(GAME_ID, false);
	}

	public bool IsPlay()
	{
		return m_bPlay;
	}

	/// <summary>
	/// Whether an ad button can start an ad now.
	/// </summary>
	public bool CheckShowAdForBtnCheck()
	{
		return !m_bPlay && Advertisement.IsReady(PLACEMENT_ID);
	}

	public void ShowRewardedAd(ADS_KIND kind)
	{
		Show(delegate (ShowResult result)
		{
			if (result != ShowResult.Finished)
				return;

			// ADS_KIND.FREE_TICKET: the ticket comes with the server's answer.
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			req.DoneFun = delegate (JSONNode response, Errors error)
			{
				if (error == Errors.NO_ERROR)
					UserMoneyUI.Instance.UpdateUserMoney(true);
			};
			req.m_nCmd = Cmds.WATCH_ADS;
			VirtualServer.Instance.PushPacket(req);
		});
	}

	public void ShowRewardedAdForCompensation(CompensationAdsType type, Action<JSONNode> onReward, Action onEnd)
	{
		Show(delegate (ShowResult result)
		{
			if (result != ShowResult.Finished)
			{
				if (onEnd != null)
					onEnd();
				return;
			}

			int showID = m_nShowID;
			Request req = new GameObject("Request").AddComponent<Request>();
			req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
			req.JsonInsertString(type.ToString(), "ad_id");
			req.DoneFun = delegate (JSONNode response, Errors error)
			{
				if (showID != m_nShowID)
					return;
				if (error == Errors.NO_ERROR && onReward != null)
					onReward(response);
				if (onEnd != null)
					onEnd();
			};
			req.m_nCmd = Cmds.ADVERTISEMENT_VIEW;
			VirtualServer.Instance.PushPacket(req);
		});
	}

	void Show(Action<ShowResult> onResult)
	{
		m_bPlay = true;
		int showID = ++m_nShowID;

		ShowOptions options = new ShowOptions();
		options.resultCallback = delegate (ShowResult result)
		{
			if (showID != m_nShowID)
				return;
			m_bPlay = false;
			onResult(result);
		};
		Advertisement.Show(PLACEMENT_ID, options);
	}

	/// <summary>
	/// The popup that asked for the ad is gone: its callbacks are not called any more.
	/// </summary>
	public void StopAds()
	{
		++m_nShowID;
		m_bPlay = false;
	}
}
