/*
 * Fills three king face slots, the children RankingKingFaceSlot_0 to _2, with the winners of the
 * first three open ranking areas, and hides itself unless the ranking event is in the PLAY state.
 */
using UnityEngine;

public class RankingKingFaceSlotCtrl : MonoBehaviour
{
	[HideInInspector]
	private RankingKingFaceSlot[] m_kingFaceSlots;

	private void Awake()
	{
	}

	public void InitData()
	{
		// Slots are looked up only once; later calls just refresh their faces.
		if (m_kingFaceSlots == null)
		{
			m_kingFaceSlots = new RankingKingFaceSlot[3];
			for (int i = 0; i < m_kingFaceSlots.Length; i++)
			{
				string name = "RankingKingFaceSlot_" + i;
				m_kingFaceSlots[i] = base.transform.Find(name).gameObject.GetComponent<RankingKingFaceSlot>();
			}
		}
		for (int j = 0; j < m_kingFaceSlots.Length; j++)
		{
			// Slot j shows area OpenAreaID[j], so at least three open areas are needed; an area
			// with no winner history gets -1, which hides its face.
			AreaItems key = RankingEvent.Instance.OpenAreaID[j];
			RankingWinnerHistory rankingWinnerHistory = RankingEvent.Instance.GetRankingWinnerHistory(key);
			if (rankingWinnerHistory != null)
			{
				m_kingFaceSlots[j].SetFaceData(rankingWinnerHistory.m_nProfileIndex, rankingWinnerHistory.m_strNickName);
			}
			else
			{
				m_kingFaceSlots[j].SetFaceData(-1, string.Empty);
			}
		}
		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			base.gameObject.SetActive(value: false);
		}
	}
}
