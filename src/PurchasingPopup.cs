/*
 * Shows an animated PURCHASING label while a purchase waits. Init parents the object under UI Root
 * and finds its label, then Update rewrites the text every 0.2 seconds.
 */
using UnityEngine;

public class PurchasingPopup : MonoBehaviour
{
	private UILabel m_Label;

	private float m_UpdateTime;
	private int m_UpdateCnt;

	void Update()
	{
		if( m_Label == null )
		{
			return;
		}

		m_UpdateTime += Time.deltaTime;
		if( m_UpdateTime >= 0.2f )
		{
			m_Label.text = GetTitleText();
			m_UpdateTime = 0f;
		}
	}

	public void Init()
	{
		// root 밑에 붙인다.
		GameObject Root = GameObject.Find("UI Root");
		gameObject.transform.parent = Root.transform;
		gameObject.transform.localScale = new Vector3(1, 1, 1);

		m_Label = gameObject.GetComponentInChildren<UILabel>();
	}

	// 오브젝트를 삭제한다.
	public void Release()
	{
		Destroy(gameObject);
	}

	private string GetTitleText()
	{
		string text = "PURCHASING";
		for( int i = 0; i < this.m_UpdateCnt; i++ )
		{
			text += ".";
		}

		// The dots cycle through 0, 1, 2 and 3 and then reset, so one full cycle takes 0.8
		// seconds.
		if( ++m_UpdateCnt > 3 )
		{
			m_UpdateCnt = 0;
		}

		return text;
	}
}
