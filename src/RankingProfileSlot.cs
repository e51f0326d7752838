/*
 * Handles one profile icon in a selection grid: SetIconIndex shows the sprite profile_N and stores
 * N, a click reports N to RankingSelectProfilePopup, and SetSelect shows or hides the highlight.
 */
using UnityEngine;

public class RankingProfileSlot : MonoBehaviour 
{
	private UISprite m_sprSelect;
	private UIButton m_btnSelect;
	private UISprite m_sprIcon;
	
	/// <summary>
	/// Stays -1 until SetIconIndex runs, and a click reports whatever value is stored here.
	/// </summary>
	private int m_nProfileIndex = -1;

	void Awake()
	{
		m_sprSelect = transform.Find("Sprite_select").gameObject.GetComponent<UISprite>();
		m_btnSelect = this.gameObject.GetComponent<UIButton>();
		m_sprIcon = this.gameObject.GetComponent<UISprite>();

		m_btnSelect.onClick.Add(new EventDelegate(OnbtnSelect));
	}

	void Start () 
	{
	
	}

	void Update () 
	{
	
	}

	public void SetSelect(bool bSelect)
	{
		// Looks the child up itself so the call works even before Awake has cached it.
		if( m_sprSelect == null )
		{
			m_sprSelect = transform.Find("Sprite_select").gameObject.GetComponent<UISprite>();
		}

		m_sprSelect.gameObject.SetActive(bSelect);
	}

	void OnbtnSelect()
	{
		RankingSelectProfilePopup.GetClass().SetNowSelectProfileIndex(m_nProfileIndex);
	}	

	public void SetIconIndex(int nIndex)
	{
		if( m_sprIcon == null )
		{
			m_sprIcon = this.gameObject.GetComponent<UISprite>();
		}
		
		m_nProfileIndex = nIndex;
		string spriteName = "profile_" + nIndex.ToString();
		m_sprIcon.spriteName = spriteName;
	}
}
