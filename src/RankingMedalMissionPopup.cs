/*
 * Shows the medal mission popup as a single instance under the NGUI root: the player's medal
 * count, the goal of each of the seven reward slots and a complete mark for every step already
 * reached. Setup happens at creation: GetClass loads and instantiates the prefab, and Awake
 * registers with PopupUIManager and fills the labels. When the popup opens in the game scene with
 * a newly reached step, that step's mark is hidden at first, then after a second it bounces in and
 * plays its reward effect; closing the popup then returns to the ranking lobby.
 */
using UnityEngine;
using System.Collections.Generic;
using Arr = GameDefine.Arrange;

public class RankingMedalMissionPopup : MonoBehaviour
{
	private UIButton m_btnExit;
	private UILabel m_labelNowMedalCount;
	private UILabel m_labelInfo;

	private UILabel[] m_labelRewards = new UILabel[7];
	private UISprite[] m_sprCompleteIcons = new UISprite[7];

	/// <summary>
	/// Zero-based slot of the newly reached step, or -1 when there is none, in which case
	/// StartCompleteEffect does nothing.
	/// </summary>
	private int m_nNowRewardStep = -1;

	private static RankingMedalMissionPopup _instance = null;

	private CommonMoneyFxCtrl m_MoneyFx;
	
	/// <summary>
	/// Creates the popup on first use; Awake also sets _instance, and OnDestroy clears it so the
	/// next call builds a fresh one.
	/// </summary>
	public static RankingMedalMissionPopup GetClass()
	{
		if (_instance == null)
		{
			GameObject callbell = MyAssetBundle.LoadPrefab("ranking", "RankingMedalMissionPopup");
			GameObject go = (GameObject)Instantiate(callbell);
			_instance = go.GetComponent<RankingMedalMissionPopup>();
			
			GameObject uiRoot = GameObject.Find("UI Root");
			go.transform.parent = uiRoot.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(1,1,1);
		}
		
		return _instance;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void Awake()
	{
		_instance = this;

		InitData();
	}

	void InitData()
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		m_labelNowMedalCount = transform.Find("BasePanel/Label_nowMedal").gameObject.GetComponent<UILabel>();
		if( RankingEvent.Instance.m_myLeaderBoardInfo != null )
		{
			m_labelNowMedalCount.text = UtilityEx.SetCountComma(RankingEvent.Instance.m_myLeaderBoardInfo.m_nMedalCount);
		}
		else
		{
			m_labelNowMedalCount.text = "0";
		}

		m_labelInfo = transform.Find("BasePanel/Label_info").gameObject.GetComponent<UILabel>();
		m_labelInfo.trueTypeFont = Config.Instance.FONT;
		m_labelInfo.text = Extern.GetMsg("MEDALMISSION_INFO_MENT1");

		UILabel label_popup = transform.Find("BasePanel/Label_title").GetComponent<UILabel>();
		label_popup.trueTypeFont = Config.Instance.FONT;
		label_popup.text = Extern.GetMsg("RANKING_TEXT5");

		// The list needs at least seven entries, one per slot, or the indexing below throws.
		List<RankingMedalReward> rewardlist = RankingEvent.Instance.RankingMedalReward();
		for(int i=0; i<m_labelRewards.Length; i++)
		{
			m_labelRewards[i] = transform.Find("BasePanel/Sprite_Slot_" + i.ToString() + "/Label_reward_0").gameObject.GetComponent<UILabel>();
			m_labelRewards[i].text = rewardlist[i].Goal.ToString();
		}

		m_btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));

		for(int i=0; i<m_sprCompleteIcons.Length; i++)
		{
			m_sprCompleteIcons[i] = transform.Find("BasePanel/Sprite_Slot_" + i.ToString() + "/Sprite_Complete_0").gameObject.GetComponent<UISprite>();
			m_sprCompleteIcons[i].gameObject.SetActive(false);
		}

		// Marks the first Count slots as complete, assuming steps are reached in order; more than
		// seven entries would run past the array.
		for(int i=0; i<RankingEvent.Instance.m_listMedalMissionStepInfo.Count; i++)
		{
			m_sprCompleteIcons[i].gameObject.SetActive(true);
		}


		if( Extern.m_CurScene == SCENE.GAME && RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0 )
		{
			// Step numbers are one-based, so a reported step 3 becomes slot index 2. Its mark is
			// hidden here so StartCompleteEffect can reveal it, and Invoke finds that method by
			// name.
			m_nNowRewardStep = RankingEvent.Instance.m_listNowMedalMissionStepInfo[0] - 1;
			m_sprCompleteIcons[m_nNowRewardStep].gameObject.SetActive(false);
			Invoke("StartCompleteEffect", 1f);
		}

		PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject, null);
	}

	public void ClickClose()
	{
		Release();

		// Same condition as in InitData: after a new step is shown from the game scene, closing
		// moves to the ranking lobby.
		if( Extern.m_CurScene == SCENE.GAME && RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0 )
		{
			Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
		}
	}

	void Release()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		Sound.Play(SND.SELECT_BT_SND);

		Object.Destroy(this.gameObject);
	}

	void StartCompleteEffect()
	{
		if( m_nNowRewardStep == -1 ) return;

		UISprite spr = m_sprCompleteIcons[m_nNowRewardStep];
		spr.gameObject.SetActive(true);

		// When the tween ends it calls CreateRewardEffect by name on this object, so renaming that
		// method breaks the chain.
		TweenScale tw = spr.gameObject.AddComponent<TweenScale>();
		tw.from = new Vector3(2.5f, 2.5f, 1f);
		tw.to = new Vector3(1f, 1f, 1f);
		tw.duration = 0.5f;
		tw.method = UITweener.Method.BounceIn;
		tw.callWhenFinished = "CreateRewardEffect";
		tw.eventReceiver = this.gameObject;
	}

	void CreateRewardEffect()
	{
		// Rewards are looked up by one-based step. The effect component is added once to the
		// completed slot's icon and then reused, and each reward is queued on it before it runs.
		RankingMedalReward reward = RankingEvent.Instance.RankingMedalReward(m_nNowRewardStep + 1);
		if( reward != null )
		{
			if( m_MoneyFx == null )
			{
				UISprite spr = m_sprCompleteIcons[m_nNowRewardStep];
				m_MoneyFx = spr.gameObject.AddComponent<CommonMoneyFxCtrl>();
			}

			for(int i=0; i<reward.Reward.Count; i++)
			{
				m_MoneyFx.SetReward(reward.Reward[i].Type, reward.Reward[i].Value);
			}

			m_MoneyFx.RunRewardEffect();
		}
	}
}
