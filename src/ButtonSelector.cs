using UnityEngine;

/// <summary>
/// One tab button of a TabCtrl: a click on the button on this object reports its index, and the
/// selected or normal look is shown by the two objects set in the prefab.
/// </summary>
public class ButtonSelector : MonoBehaviour
{
	public GameObject m_objSelect;
	public GameObject m_objNormal;

	int m_nIndex;
	System.Action<int> m_OnSelect;

	public void InitData(int nIndex, System.Action<int> onSelect)
	{
		m_nIndex = nIndex;
		m_OnSelect = onSelect;

		UIButton button = NGUITools.AddMissingComponent<UIButton>(gameObject);
		button.onClick.Add(new EventDelegate(ClickButton));
	}

	public void SetActiveState(bool bActive)
	{
		if (m_objSelect != null)
			m_objSelect.SetActive(bActive);
		if (m_objNormal != null)
			m_objNormal.SetActive(!bActive);
	}

	void ClickButton()
	{
		if (m_OnSelect != null)
			m_OnSelect(m_nIndex);
	}
}
