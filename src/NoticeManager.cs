using UnityEngine;
using System;
using System.Collections;
using SimpleJSON;

/// <summary>
/// Reads notice.txt from the notice server at the start of the title: the server addresses
/// (Network.SetIP reads them from the top level), "system_notice" (SystemNotice), "game_notice"
/// (an array for GameNotice), "event_costume" (the event costumes on display, EventCostume), what
/// GameSetting reads of this app version, and "ranking_event" (RankingEvent; missing or {} means no event).
/// The ranking-only form refreshes just the ranking event. After three failed tries a box offers
/// to go back to the title.
/// </summary>
public class NoticeManager : MonoBehaviour
{
	private static NoticeManager _instance = null;
	private Action m_Func;
	private bool m_OnlyRankingEvent;

	public static NoticeManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(NoticeManager)) as NoticeManager;
				if (!_instance)
				{
					GameObject container = new GameObject("NoticeManager");
					_instance = container.AddComponent(typeof(NoticeManager)) as NoticeManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void Init(Action func)
	{
		m_Func = func;
		m_OnlyRankingEvent = false;
		StartCoroutine("LoadNotice");
	}

	public void InitForOnlyRankingEvent(Action func)
	{
		m_Func = func;
		m_OnlyRankingEvent = true;
		StartCoroutine("LoadNotice");
	}

	IEnumerator LoadNotice()
	{
		for (int errorCnt = 0; errorCnt < 3; errorCnt++)
		{
			WWW www = new WWW(Network.Instance.GetNoticeUrl() + "notice.txt");
			do
			{
				yield return null;
			}
			while (!www.isDone);

			string error = www.error;
			string text = www.text;
			www.Dispose();

			if (string.IsNullOrEmpty(error))
			{
				SetNotice(JSON.Parse(text));
				yield break;
			}
		}

		GameExtern.OkBox(Extern.GetMsgFromLocal("REQUIRE_INTERNET"), GoTitle);
	}

	void SetNotice(JSONNode json)
	{
		if (m_OnlyRankingEvent == false)
		{
			Network.Instance.SetIP(json);
			GameSetting.Instance.SetNotice(json);
			SystemNotice.Instance.SetNotice(json["system_notice"]);
			JSONArray gameNotice = json["game_notice"] as JSONArray;
			if (gameNotice != null)
				GameNotice.Instance.SetNotice(gameNotice);
			EventCostume.Instance.Init(json["event_costume"] as JSONArray ?? new JSONArray());
		}
		RankingEvent.Instance.Init(json["ranking_event"]);

		if (m_Func != null)
			m_Func();
	}

	void GoTitle()
	{
		Extern.GoTitleScene();
	}
}
