/*
 * Drives one stage button of a ranking event screen and shows it as locked, playable or cleared.
 * InitData is the entry point and may run many times on the same slot. Each call first destroys
 * the gift box and referee made by the previous call, fills any widget references not yet found,
 * then picks one of three looks and wires the matching click handler. A playable slot spawns a
 * referee animation parked out of view, and Invoke then calls ShowReferee to place and activate
 * it. CreateGiftBox adds a looping reward animation, but only on stage 5.
 */
using UnityEngine;

public class RankingStageSlot : MonoBehaviour
{
	UISprite			m_sprIcon;
	UISprite			m_sprMedal;
	UISprite			m_sprScoreBg;
	UILabel				m_labelStageNum;
	UIButton			m_btnSelect;
	UILabel				m_labelScore;

	public void InitData(int nMedalCount, int nStageNum, bool bLock, int nScore)
	{
		// Objects spawned by an earlier InitData call are destroyed first, so a slot that is
		// refreshed several times never holds more than one gift box or referee.
		if(null != m_giftBox)
		{
			Destroy(m_giftBox.gameObject);
			m_giftBox = null;
		}
		
		if(null != m_skAniReferee)
		{
			Destroy(m_skAniReferee.gameObject);
			m_skAniReferee = null;
		}

		// References are looked up here as well as in Awake, so InitData still works if it runs
		// before this component's Awake; each lookup happens only while the field is still null.
		if(null == m_sprIcon)
		{
			m_sprIcon = transform.Find ("Sprite_Icon").gameObject.GetComponent<UISprite>();
		}

		if(null == m_sprMedal)
		{
			m_sprMedal = transform.Find ("Sprite_Medal").gameObject.GetComponent<UISprite>();
		}

		if(null == m_labelStageNum)
		{
			m_labelStageNum = transform.Find ("Label_Stage_Num").gameObject.GetComponent<UILabel>();
		}
		
		if(null == m_sprScoreBg)
		{
			m_sprScoreBg = transform.Find ("Sprite_Score_Bg").gameObject.GetComponent<UISprite>();
		}

		if(null == m_labelScore)
		{
			m_labelScore = transform.Find ("Sprite_Score_Bg/Label_Score").gameObject.GetComponent<UILabel>();
		}

		if(null == m_btnSelect)
		{
			m_btnSelect = gameObject.GetComponent<UIButton>();
		}

		if(null == m_giftBoxPrefab)
		{
			m_giftBoxPrefab = Resources.Load("Prefabs/CircleStage/GB_0001") as GameObject;
		}

		// Removes every handler, including the OnBtnSelect one that Awake adds, so each call ends
		// with only the single handler added by the branch below.
		m_btnSelect.onClick.Clear();

		m_bLock = bLock;
		m_nNowMedalCount = nMedalCount;
		m_nNowStageNum = nStageNum;

		m_labelStageNum.text = m_nNowStageNum.ToString();
		
		// Locked slot: stage_icon_0 icon with no medal or score. The gift box still appears while
		// the event is in PLAY, and clicks go to OnBtnSelectRankingEnd.
		if(true == bLock)
		{
			m_sprIcon.spriteName = "stage_icon_0";
			m_sprMedal.gameObject.SetActive(false);

			if (RankingEvent.Instance.State == RankingRunningState.PLAY)
			{
				CreateGiftBox();
			}

			m_sprScoreBg.gameObject.SetActive(false);
			m_btnSelect.onClick.Add (new EventDelegate(OnBtnSelectRankingEnd));
		}
		else
		{
			// A medal count of zero means the stage is open but not cleared yet, so a referee
			// chosen by the stage's AcceptMiss value is shown instead of a score.
			if(0 == m_nNowMedalCount)
			{
				m_sprScoreBg.gameObject.SetActive(false);
				RankingStageInfo rankingStageInfo = RankingEvent.Instance.GetRankingStage(GameExtern.Instance.AreaItem, nStageNum);
				
				if(null != rankingStageInfo)
				{
					// The prefab name is built from AcceptMiss, e.g. a value of 1 loads referee_1
					// from the ranking bundle.
					GameObject prefabReferee = MyAssetBundle.LoadPrefab ("ranking", "referee_" + rankingStageInfo.AcceptMiss);
					
					GameObject objReferee = Instantiate(prefabReferee) as GameObject;
					objReferee.transform.parent = transform;
					objReferee.layer = gameObject.layer;
					
					var meshRenderers = objReferee.GetComponentsInChildren<MeshRenderer>();
					foreach (MeshRenderer renderer in meshRenderers)
					{
						// Every mesh renderer gets sorting order 2, the same value CreateGiftBox
						// gives the gift box.
						renderer.sortingOrder = 2;
					}
					
					MyAssetBundle.ChangeShader(objReferee);
					objReferee.transform.localScale = new Vector3(1,1,1);
					
					if(0 == rankingStageInfo.AcceptMiss)
					{
						objReferee.transform.localPosition = new Vector3(131.12f, -30.28f, 0);
					}
					else if(1 == rankingStageInfo.AcceptMiss)
					{
						objReferee.transform.localPosition = new Vector3(131.12f, 33f, 0);
					}
					else if(2 == rankingStageInfo.AcceptMiss)
					{
						objReferee.transform.localPosition = new Vector3(114.3f, 0, 0);
					}
					
					// This overrides the position chosen above and parks the referee at y 10000,
					// out of view, until ShowReferee moves it 0.05 seconds later.
					objReferee.transform.localPosition = new Vector3(0, 10000.0f, 0);
					m_skAniReferee = objReferee.GetComponent<Spine.Unity.SkeletonAnimation>();
					// The skeleton and track 0 are reset before the looping world_wait animation
					// starts, so a reused skeleton does not carry over an earlier pose.
					m_skAniReferee.skeleton.SetToSetupPose();
					m_skAniReferee.state.ClearTrack(0);
					m_skAniReferee.state.SetAnimation(0, "world_wait", true);
					
					Invoke("ShowReferee", 0.05f);
				}
				
				m_sprMedal.gameObject.SetActive(false);
				m_sprIcon.spriteName = "stage_icon_2";

				CreateGiftBox();
			}
			else
			{
				// Cleared stage: the medal sprite name comes from the count, e.g. 3 medals gives
				// medal_3, and the score is formatted by Extern.GetByTheThousands.
				m_sprMedal.gameObject.SetActive(true);
				
				m_sprMedal.spriteName = "medal_" + m_nNowMedalCount.ToString();
				
				m_sprIcon.spriteName = "stage_icon_1";
				
				m_sprScoreBg.gameObject.SetActive(true);
				m_labelScore.text = Extern.GetByTheThousands(nScore);
			}
			
			m_btnSelect.onClick.Add (new EventDelegate(OnBtnSelect));
		}
	}

	// Use this for initialization
	void Awake()
	{	
		m_sprIcon = transform.Find ("Sprite_Icon").gameObject.GetComponent<UISprite>();
		m_sprMedal = transform.Find ("Sprite_Medal").gameObject.GetComponent<UISprite>();
		m_sprScoreBg = transform.Find ("Sprite_Score_Bg").gameObject.GetComponent<UISprite>();
		m_labelStageNum = transform.Find ("Label_Stage_Num").gameObject.GetComponent<UILabel>();
		m_labelScore = transform.Find ("Sprite_Score_Bg/Label_Score").gameObject.GetComponent<UILabel>();

		m_btnSelect = gameObject.GetComponent<UIButton>();
		m_btnSelect.onClick.Add (new EventDelegate(OnBtnSelect));

		m_giftBoxPrefab = Resources.Load("Prefabs/CircleStage/GB_0001") as GameObject;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// Checks run in a fixed order: king area, then lock, then event state, then medal count. Only
	/// an unlocked, uncleared stage while the event is in PLAY stores its number in
	/// GameExtern.Instance.RankingStage and opens RankingStartPopup.
	/// </summary>
	void OnBtnSelect()
	{
		if (RankingEvent.Instance.CheckKingArea(RankingEvent.Instance.m_nowSelectAreaItem, ModelManager.Instance.GetUserData().UserID))
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_NOT_TRYING_MODE"), null);
			return;
		}

		if (m_bLock)
		{
			if (RankingEvent.Instance.State != RankingRunningState.PLAY)
			{
				GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), null);
			}
			// A locked slot does nothing while the event is in PLAY; the closed message appears
			// only when the event is not in PLAY.
			return;
		}
		
		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_BOARD_MENT6"), null);
			return;
		}

		// A nonzero medal count means the stage is already cleared, so the click is ignored.
		if (0 != m_nNowMedalCount)
		{
			return;
		}

		GameExtern.Instance.RankingStage = m_nNowStageNum;

		RankingStartPopup.GetClass();
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	/// <summary>
	/// Handler for locked slots: it always plays the click sound and shows the closed message only
	/// when the event is not in PLAY.
	/// </summary>
	void OnBtnSelectRankingEnd()
	{
		Sound.Play(SND.SELECT_BT_SND, false, false);

		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"), null);
		}
	}

	/// <summary>
	/// Called through Invoke from InitData. It returns early if InitData has since destroyed the
	/// referee or the stage lookup fails. For AcceptMiss 0, 1 or 2 it moves the referee to that
	/// value's spot; any other value leaves it parked, though it is still activated.
	/// </summary>
	void ShowReferee()
	{
		if( null == m_skAniReferee )
		{
			return;
		}
		
		RankingStageInfo rankingStageInfo = RankingEvent.Instance.GetRankingStage(GameExtern.Instance.AreaItem, m_nNowStageNum);
		
		if( null == rankingStageInfo )
		{
			return;
		}
		
		if(0 == rankingStageInfo.AcceptMiss)
		{
			m_skAniReferee.transform.localPosition = new Vector3(131.12f, -30.28f, 0);
		}
		else if(1 == rankingStageInfo.AcceptMiss)
		{
			m_skAniReferee.transform.localPosition = new Vector3(131.12f, 33f, 0);
		}
		else if(2 == rankingStageInfo.AcceptMiss)
		{
			m_skAniReferee.transform.localPosition = new Vector3(114.3f, 0, 0);
		}
		
		m_skAniReferee.gameObject.SetActive(true);
	}

	private void CreateGiftBox()
	{
		// Only stage 5 gets a gift box; for any other stage m_giftBox stays null after InitData
		// cleared it.
		if (5 == m_nNowStageNum)
		{
			m_giftBox = Instantiate(m_giftBoxPrefab) as GameObject;
			Spine.Unity.SkeletonAnimation skeletonAnimation = m_giftBox.GetComponent<Spine.Unity.SkeletonAnimation>();
			skeletonAnimation.state.SetAnimation(0, "animation", true);
			// Loops the animation named animation with the master skin, then parents the box to
			// the slot 80 units above the slot's centre, on the slot's layer.
			skeletonAnimation.skeleton.SetSkin("master");
			
			m_giftBox.transform.parent = gameObject.transform;
			m_giftBox.transform.localScale = new Vector3(1,1,1);
			m_giftBox.transform.localPosition = new Vector3(0.0f, 80f, 0);
			m_giftBox.layer = gameObject.layer;
			
			var meshRenderers = m_giftBox.GetComponentsInChildren<MeshRenderer>();
			for( int i=0; i<meshRenderers.Length; i++ )
			{
				meshRenderers[i].sortingOrder = 2;
			}
		}
	}

	#region Value
	/// <summary>
	/// A value of zero marks an uncleared stage; both the InitData branch choice and OnBtnSelect
	/// rely on this.
	/// </summary>
	private int				m_nNowMedalCount;
	private int				m_nNowStageNum;
	private bool			m_bLock;
	/// <summary>
	/// Referee and gift box instances owned by this slot; InitData destroys and nulls them before
	/// rebuilding.
	/// </summary>
	Spine.Unity.SkeletonAnimation m_skAniReferee;
	GameObject				m_giftBoxPrefab;
	GameObject				m_giftBox;
	#endregion
}
