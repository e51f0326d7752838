/*
 * Shows the player's per stage and total scores for the selected ranking area. GetClass
 * instantiates the prefab, and its Awake runs InitData during instantiation. InitData registers
 * with PopupUIManager, localizes the titles, fills one label per stage and compares the total with
 * the stored best; on a match it plays a new record animation. Closing opens the medal mission
 * popup when mission steps are pending, and otherwise returns to the ranking lobby.
 */
using EventData;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class RankingEndScorePopup : MonoBehaviour
{
	private static RankingEndScorePopup _instance = null;

	private UILabel m_labelNowTotalScore;

	private UILabel m_labelBestTotalScore;

	private UILabel m_labelInfo;

	private UIButton m_btnExit;

	/// <summary>
	/// Five labels, Label_score_1 to Label_score_5, stored at indexes 0 to 4.
	/// </summary>
	private UILabel[] m_labelScores = new UILabel[5];

	private SkeletonAnimation m_newRecordEffect;

	/// <summary>
	/// Lazy single instance; Awake has already set _instance by the time GetComponent runs.
	/// </summary>
	public static RankingEndScorePopup GetClass()
	{
		if (_instance == null)
		{
			GameObject original = MyAssetBundle.LoadPrefab("ranking", "RankingEndScorePopup");
			GameObject gameObject = Object.Instantiate(original);
			_instance = gameObject.GetComponent<RankingEndScorePopup>();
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
		InitData();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void InitData()
	{
		PopupUIManager.Instance.AddPopup(base.gameObject);
		m_labelInfo = base.transform.Find("BasePanel/Label_info").gameObject.GetComponent<UILabel>();
		m_labelInfo.trueTypeFont = Config.Instance.FONT;
		m_labelInfo.text = Extern.GetMsg("SCORE_RANKING_INFO_MENT1");
		for (int i = 0; i < m_labelScores.Length; i++)
		{
			string name = "BasePanel/Label_score_" + (i + 1);
			m_labelScores[i] = base.transform.Find(name).gameObject.GetComponent<UILabel>();
		}
		UILabel label = null;
		label = base.transform.Find("BasePanel/Label_now_total_t").gameObject.GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Extern.GetMsg("RANKING_TEXT9");
		label = base.transform.Find("BasePanel/Label_best_total_t").gameObject.GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Extern.GetMsg("RANKING_TEXT8");
		m_labelNowTotalScore = base.transform.Find("BasePanel/Label_now_total_t/Label_now_total_n").gameObject.GetComponent<UILabel>();
		m_labelBestTotalScore = base.transform.Find("BasePanel/Label_best_total_t/Label_best_total_n").gameObject.GetComponent<UILabel>();
		m_btnExit = base.transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));
		PopupUIManager.Instance.StartOpenShow_GrowEdge(base.gameObject, base.gameObject, null);
		int totalScore = 0;
		RankingUserInfoArea rankingUserInfoArea = RankingEvent.Instance.GeRankingUserInfoArea(RankingEvent.Instance.m_nowSelectAreaItem);
		// Dictionary keys are 1-based stage numbers, so key 3 fills m_labelScores[2]; a key
		// outside 1 to 5 would index past the array. For example, stage scores of 1200 and 800
		// give a total of 2000.
		foreach (KeyValuePair<int, RankingUserInfoStage> item in rankingUserInfoArea.m_dicRankingIserInfoStage)
		{
			m_labelScores[item.Key - 1].text = Extern.GetByTheThousands(item.Value.m_nScore);
			totalScore += item.Value.m_nScore;
		}
		m_labelNowTotalScore.text = Extern.GetByTheThousands(totalScore);
		m_labelBestTotalScore.text = Extern.GetByTheThousands(RankingEvent.Instance.GetBestTotalScore(RankingEvent.Instance.m_nowSelectAreaItem));
		m_newRecordEffect = base.transform.Find("NewRecordEffect").gameObject.GetComponent<SkeletonAnimation>();
		m_newRecordEffect.gameObject.SetActive(value: false);
		MyAssetBundle.ChangeShader(m_newRecordEffect.gameObject);
		// The test is equality, not greater than, so a total that matches the stored best, such as
		// 2000 against a best of 2000, plays the effect.
		if (totalScore == RankingEvent.Instance.GetBestTotalScore(RankingEvent.Instance.m_nowSelectAreaItem))
		{
			Invoke("RunNewRecordFx", 0.5f);
		}
	}

	/// <summary>
	/// Plays start once and queues the looping wait animation right after it on the same track.
	/// </summary>
	private void RunNewRecordFx()
	{
		m_newRecordEffect.gameObject.SetActive(value: true);
		m_newRecordEffect.skeleton.SetToSetupPose();
		m_newRecordEffect.state.SetAnimation(0, "start", loop: false);
		m_newRecordEffect.state.AddAnimation(0, "wait", loop: true, 0f);
	}

	public void ClickClose()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);
		// Release runs before the next popup opens, so this popup leaves PopupUIManager first.
		Release();
		if (RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0)
		{
			RankingMedalMissionPopup.GetClass();
		}
		else
		{
			Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
		}
	}

	private void Release()
	{
		PopupUIManager.Instance.RemoveObject(base.gameObject);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
