/*
 * Fills one row of a ranking reward list: a rank-range label and up to two reward icons, each with
 * its count.
 */
using UnityEngine;

public class RankingRewardSlot : MonoBehaviour
{
	/// <summary>
	/// Child components are looked up on the first call and cached, so InitData can be called again
	/// to refill the same slot.
	/// </summary>
	public void InitData(int nRankingMin, int nRankingNum, MoneyTypes RewardType_1, int nRewardCount_1, MoneyTypes RewardType_2, int nRewardCount_2)
	{
		if (m_labelRankingNum == null) {
			m_labelRankingNum = transform.Find ("Label_Ranking_Num").gameObject.GetComponent <UILabel> ();
		}

		if (m_sprRewardIcon_1 == null) {
			m_sprRewardIcon_1 = transform.Find ("Sprite_icon_1").gameObject.GetComponent <UISprite> ();
		}

		if (m_labelRewardCount_1 == null) {
			m_labelRewardCount_1 = transform.Find ("Sprite_icon_1/Label_Count").gameObject.GetComponent <UILabel> ();
		}

		if (m_sprRewardIcon_2 == null) {
			m_sprRewardIcon_2 = transform.Find ("Sprite_icon_2").gameObject.GetComponent <UISprite> ();
		}
		
		if (m_labelRewardCount_2 == null) {
			m_labelRewardCount_2 = transform.Find ("Sprite_icon_2/Label_Count").gameObject.GetComponent <UILabel> ();
		}



		// 순위 표현
		m_labelRankingNum.gameObject.SetActive (true);

		// A zero nRankingNum leaves the range open, e.g. min 101 shows "101~"; otherwise min 4 and
		// num 10 show "4~10".
		if (nRankingNum == 0) {
			m_labelRankingNum.text = nRankingMin.ToString () + "~";
		} else {
			m_labelRankingNum.text = nRankingMin.ToString () + "~" + nRankingNum.ToString ();
		}
		
		// 보상 표현
		m_sprRewardIcon_1.transform.localScale = new Vector3(0.90f, 0.90f, 0.90f);
		m_sprRewardIcon_2.transform.localScale = new Vector3(0.90f, 0.90f, 0.90f);

		// 보상 1 아이콘 및 개수 표시
		if (nRewardCount_1 <= 0) {
			// A count of zero or less hides the icon together with its count label, which is its
			// child.
			m_sprRewardIcon_1.gameObject.SetActive (false);
		} else {
			m_sprRewardIcon_1.gameObject.SetActive (true);
			
			// The gem type gets the gem sprite; every other type gets the tiara sprite.
			if ((int)RewardType_1 == (int)MoneyTypes.Gem) {
				m_sprRewardIcon_1.spriteName = "top100_icon_gem";
			} else {
				m_sprRewardIcon_1.spriteName = "top100_icon_tiara";
			}
			
			m_labelRewardCount_1.text = Extern.GetByTheThousands(nRewardCount_1);
		}
			
		// 보상 2 아이콘 및 개수 표시
		if (nRewardCount_2 <= 0) {
			m_sprRewardIcon_2.gameObject.SetActive (false);
		} else {
			m_sprRewardIcon_2.gameObject.SetActive (true);
			
			if ((int)RewardType_2 == (int)MoneyTypes.Gem) {
				m_sprRewardIcon_2.spriteName = "top100_icon_gem";
			} else {
				m_sprRewardIcon_2.spriteName = "top100_icon_tiara";
			}
			
			m_labelRewardCount_2.text = Extern.GetByTheThousands(nRewardCount_2);
		}
		

	}



	private UILabel m_labelRankingNum = null;

	private UISprite m_sprRewardIcon_1 = null;
	private UILabel m_labelRewardCount_1 = null;

	private UISprite m_sprRewardIcon_2 = null;
	private UILabel m_labelRewardCount_2 = null;
}
