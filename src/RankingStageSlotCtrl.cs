/*
 * Holds the five stage slots of the selected ranking area and sets each slot's look from the
 * event's per-area user data. Awake collects the slots by child name and InitData fills them.
 * InitDataForMove fills them at once on its first call; after that it starts a half-second
 * down-and-up slide that refreshes the slots while the panel is at its lowest.
 */
using UnityEngine;

public class RankingStageSlotCtrl : MonoBehaviour
{
	RankingStageSlot[]			m_rankingStageSlots;

	public void InitData()
	{
		// Area 0, or an area that is not open, shows all five stages as locked.
		if(0 == RankingEvent.Instance.m_nowSelectAreaItem ||
		   false == RankingEvent.Instance.CheckAreaOpen(RankingEvent.Instance.m_nowSelectAreaItem))
		{
			for( int i=0; i<m_nMaxStageCount; i++ )
			{
				m_rankingStageSlots[i].InitData(0, i + 1, true, 0);
			}
		}
		else
		{
			RankingUserInfoArea rankingUserInfoArea = RankingEvent.Instance.GeRankingUserInfoArea(RankingEvent.Instance.m_nowSelectAreaItem);
			
			if(null != rankingUserInfoArea.m_dicRankingIserInfoStage)
			{
				// 클리어한 스테이지 정보
				foreach(var item in rankingUserInfoArea.m_dicRankingIserInfoStage)
				{
					// Dictionary keys are 1-based stage numbers, so stage 3 goes to slot index 2.
					m_rankingStageSlots[item.Key-1].InitData(item.Value.m_nMedalCount, item.Key, false, item.Value.m_nScore);
				}

				// 클리어 하지 못한 스테이지 정보
				for( int i=0; i<m_rankingStageSlots.Length; i++ )
				{
					if(false == rankingUserInfoArea.m_dicRankingIserInfoStage.ContainsKey(i+1))
					{
						m_rankingStageSlots[i].InitData(0, i + 1, true, 0);
					}
				}

				// 진행중인 스테이지 정보
				if (RankingEvent.Instance.State == RankingRunningState.PLAY)
				{
					// m_nNowStageIndex is 0-based: index 2 re-initialises slot 2 as stage 3,
					// unlocked with no medals, overwriting whatever was set above so that stage
					// becomes playable.
					if (rankingUserInfoArea.m_rankingAreaStatus == E_RANKING_AREA_STATUS.PLAY && rankingUserInfoArea.m_nNowStageIndex < 5)
					{
						m_rankingStageSlots[rankingUserInfoArea.m_nNowStageIndex].InitData(0, rankingUserInfoArea.m_nNowStageIndex + 1, false, 0);
					}
				}
				else
				{
					// When the event is not in PLAY, every slot is locked again, including cleared
					// ones, so no medals or scores are shown.
					for( int i=0; i<m_rankingStageSlots.Length; i++ )
					{
						m_rankingStageSlots[i].InitData(0, i + 1, true, 0);
					}
				}
			}
			else
			{
				for( int i=0; i<m_nMaxStageCount; i++ )
				{
					m_rankingStageSlots[i].InitData(0, i + 1, true, 0);
				}
			}
		}
	}

	public void InitDataForMove()
	{
		if(true == m_bFirst)
		{
			m_bFirst = false;
			InitData();
		}
		else
		{
			m_bMoveing = true;
			m_fNowMoveingStep = 0;
		}
	}

	// Use this for initialization
	void Awake()
	{
		m_rankingStageSlots = new RankingStageSlot[m_nMaxStageCount];

		for( int i=0; i<m_nMaxStageCount; i++ )
		{
			m_rankingStageSlots[i] = transform.Find ("RankingStageSlot_" + (i + 1).ToString()).gameObject.GetComponent<RankingStageSlot>();
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		if(true == m_bMoveing)
		{
			// The step grows by twice the frame time, so the slide takes 0.5 seconds; with 0.1 s
			// frames the steps are 0.2, 0.4, 0.6 and so on.
			m_fNowMoveingStep += Time.deltaTime * 2.0f;
			
			if(m_fNowMoveingStep >= 1.0f)
			{
				m_fNowMoveingStep = 1.0f;
				m_bMoveing = false;
			}
			
			if(m_fNowMoveingStep <= 0.5f)
			{
				// First half moves from m_posMoveStart to m_posMoveMiddle; for example, step 0.4
				// gives fRealStep 0.8, which is 80% of the way down.
				float fRealStep = m_fNowMoveingStep / 0.5f;
				transform.localPosition = Vector3.Lerp(m_posMoveStart, m_posMoveMiddle, fRealStep);
				m_bDown = true;
			}
			else
			{
				// m_bDown is true only on the first second-half frame that follows a first-half
				// frame, so InitData runs once, while the panel is lowest. If a single frame jumps
				// from 0 straight past 0.5, no refresh happens.
				if(true == m_bDown)
				{
					InitData();
				}
				
				// On the way back up, step 0.6 gives fRealStep 0.2.
				float fRealStep = (m_fNowMoveingStep - 0.5f) / 0.5f;
				transform.localPosition = Vector3.Lerp(m_posMoveMiddle, m_posMoveStart, fRealStep);
				m_bDown = false;
			}
		}
	}

	#region Value
	/// <summary>
	/// Awake expects children named RankingStageSlot_1 to RankingStageSlot_5.
	/// </summary>
	readonly int		m_nMaxStageCount = 5;
	private Vector3		m_posMoveStart = new Vector3(0, -444.0f, 0);
	private Vector3		m_posMoveMiddle = new Vector3(0.0f, -1000.0f, 0);
	/// <summary>
	/// Lets the first InitDataForMove call fill the slots without the slide.
	/// </summary>
	private bool		m_bFirst = true;
	private bool		m_bMoveing;
	private float		m_fNowMoveingStep;
	private bool		m_bDown;
	#endregion
}
