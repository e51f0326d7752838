/*
 * Keeps one tab of a group selected: InitData hands each ButtonSelector its index and OnSelect as
 * callback. OnSelect activates the chosen button and its matching target while deactivating all
 * others.
 */
using UnityEngine;

/// <summary>
/// タブ表示の制御
/// </summary>
public class TabCtrl : MonoBehaviour {

	public ButtonSelector[] m_btnSelectors;

	public GameObject[] m_objActiveTargets;

	/// <summary>
	/// -1 matches no tab, so the first OnSelect always applies.
	/// </summary>
	private int m_nNowSelectIndex = -1;

	// Use this for initialization
	public void Awake () {
		
	}

	public void InitData()
	{
		for( int i = 0; i < m_btnSelectors.Length; i++ )
		{
			m_btnSelectors[i].InitData (i, this.OnSelect);
		}
	}

	public void OnSelect( int nIndex )
	{
		if( m_nNowSelectIndex == nIndex ) 
		{
			// 選択タブが現在と同じ　何もしない
			return;
		}

		m_nNowSelectIndex = nIndex;

		// 表示物の表示を操作
		for( int i = 0; i < m_btnSelectors.Length; i++ ) 
		{
			if (i == m_nNowSelectIndex) 
			{
				// 最新の選択タブのみ表示
				m_btnSelectors [i].SetActiveState (true);

				// Targets are indexed in parallel with the buttons; null entries are skipped.
				if (m_objActiveTargets[i] != null) 
				{
					m_objActiveTargets [i].gameObject.SetActive (true);
				}
			} 
			else 
			{
				// それ以外のタブは非表示
				m_btnSelectors [i].SetActiveState (false);

				if (m_objActiveTargets[i] != null) 
				{
					m_objActiveTargets [i].gameObject.SetActive (false);
				}
			}
		}
	}
	
	
}
