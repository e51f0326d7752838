using UnityEngine;

/// <summary>
/// Loading screen added to the instantiated Over100/UI/LoadingUI: a title, a state text with a
/// progress bar and, when asked, a tip. Release removes the whole screen.
/// </summary>
public class Loading : MonoBehaviour
{
	private UILabel m_labelTitle;
	private UILabel m_labelState;
	private UILabel m_labelTip;
	private UIProgressBar m_ProgressBar;

	public void Init(string title, bool showTip)
	{
		GameObject ui_ro = GameObject.Find("UI Root");
		if (ui_ro != null)
		{
			transform.parent = ui_ro.transform;
			transform.localScale = new Vector3(1f, 1f, 1f);
		}

		m_labelTitle = transform.Find("Back/TitleLabel").GetComponent<UILabel>();
		m_labelState = transform.Find("Back/StateLabel").GetComponent<UILabel>();
		m_labelTip = transform.Find("Back/TipLabel").GetComponent<UILabel>();
		m_ProgressBar = transform.Find("Back/ProgressBar").GetComponent<UIProgressBar>();

		m_labelTitle.trueTypeFont = Config.Instance.FONT;
		m_labelState.trueTypeFont = Config.Instance.FONT;
		m_labelTip.trueTypeFont = Config.Instance.FONT;

		SetTitle(title);
		UpdateState(string.Empty, 0f);

		// Tips come from the downloaded messages; one of the variants is picked at random.
		m_labelTip.gameObject.SetActive(showTip);
		if (showTip)
			m_labelTip.text = Extern.GetMsg("LOADING_TIP");
	}

	public void SetTitle(string title)
	{
		m_labelTitle.text = title;
	}

	public void UpdateState(string state, float progress)
	{
		m_labelState.text = state;
		m_ProgressBar.value = Mathf.Clamp01(progress);
	}

	public void Release()
	{
		Destroy(gameObject);
	}
}
