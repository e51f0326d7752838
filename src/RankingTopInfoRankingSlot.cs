/*
 * Fills one ranking row: the profile icon, the rank, the escaped user name, a medal count with
 * thousands grouping, and medal and background sprites chosen by area and by whether the row is
 * the player's own. Child widgets are found by path on the first `InitData` call and cached after
 * that. `m_nowAreaType` must be set before calling.
 */
using UnityEngine;

public class RankingTopInfoRankingSlot : MonoBehaviour
{
	[HideInInspector]
	public AreaItems	m_nowAreaType = AreaItems.A_0001;
	private UISprite	m_sprProfileIcon = null;
	private UISprite	m_sprRankerIcon = null;
	private UILabel		m_labelRankingNum = null;
	private UILabel		m_labelUserName = null;
	private UILabel		m_labelMedalCount = null;

	//----------------------------[ Method ]-----------------------------
	// 表示データ設定
	public void InitData( int nProfileIconIndex, int nRankingNum, string strUserName, int nMedalCount, bool bMyData = false)
	{
		// A null name becomes an empty label instead of being escaped.
		if( strUserName != null){
			strUserName = Extern.EscapeUnicode( strUserName);
		}
		else{
			strUserName = string.Empty;
		}

		if( m_sprProfileIcon == null ){
			m_sprProfileIcon = this.transform.Find( "FaceCtrl/PictureIcon").gameObject.GetComponent<UISprite>();
		}

		if( m_sprRankerIcon == null ){
			m_sprRankerIcon = this.transform.Find( "Sprite_Ranker_Icon").gameObject.GetComponent<UISprite>();
		}

		if( m_labelRankingNum == null ){
			m_labelRankingNum = this.transform.Find( "Label_Ranking_Num").gameObject.GetComponent<UILabel>();
			// Fonts are applied only when a label is first cached, and only to the rank and name
			// labels.
			m_labelRankingNum.trueTypeFont = Config.Instance.FONT;
		}

		if( m_labelUserName == null ){
			m_labelUserName = this.transform.Find( "Label_user_name").gameObject.GetComponent<UILabel>();
			m_labelUserName.trueTypeFont = Config.Instance.FONT;
		}

		if( m_labelMedalCount == null ){
			m_labelMedalCount = this.transform.Find( "Label_Medal_Count").gameObject.GetComponent<UILabel>();
		}

		m_sprProfileIcon.spriteName = "profile_" + nProfileIconIndex;
		// Rank zero shows "-". Any nonzero rank below 4 swaps the number for an icon: rank 2 shows
		// sprite "top100_m2". Larger ranks show the number as text.
		if( nRankingNum == 0 )
		{
			m_labelRankingNum.gameObject.SetActive(true);
			m_sprRankerIcon.gameObject.SetActive(false);
			m_labelRankingNum.text = "-";
		}
		else if( nRankingNum < 4 )
		{
			m_labelRankingNum.gameObject.SetActive(false);
			m_sprRankerIcon.gameObject.SetActive(true);
			m_sprRankerIcon.spriteName = "top100_m" + nRankingNum;
		}
		else
		{
			m_labelRankingNum.gameObject.SetActive(true);
			m_sprRankerIcon.gameObject.SetActive(false);
			m_labelRankingNum.text = nRankingNum.ToString();
		}

		m_labelUserName.text = strUserName;
		m_labelMedalCount.text = Extern.GetByTheThousands( nMedalCount);

		// 各エリアのメダル画像に切り替え
		UISprite sprRankingMedal = transform.Find( "Sprite_Ranking_Medal").gameObject.GetComponent<UISprite>();
		UISprite sprBoxBgImage = this.gameObject.GetComponent<UISprite>();
		// Area A_0001 uses the medal sprite with box5 for the player's own row and box4 for
		// others. Every other area uses cony with box9 and box8.
		if( m_nowAreaType == AreaItems.A_0001 )
		{
			sprRankingMedal.spriteName = "top100_medal";
			sprRankingMedal.MakePixelPerfect();
			if( bMyData)
			{
				sprBoxBgImage.spriteName = "top100_box5";
			}
			else
			{
				sprBoxBgImage.spriteName = "top100_box4";
			}
		}
		else
		{
			sprRankingMedal.spriteName = "top100_cony";
			sprRankingMedal.MakePixelPerfect();
			if( bMyData)
			{
				sprBoxBgImage.spriteName = "top100_box9";
			}
			else
			{
				sprBoxBgImage.spriteName = "top100_box8";
			}
		}
	}
}
