/*
 * Lays out an icon sprite and a text label side by side as a group centred on the object's origin,
 * or on the middle of a left-pivoted background sprite. SetText updates the label and then calls
 * SetPos, which fits the label and computes both positions; ShowIconText only toggles the two
 * objects.
 */
using UnityEngine;

/// <summary>
/// UI用 テキストと画像をセットで中央寄せに配置する
/// </summary>
public class SetTextIconCenter : MonoBehaviour {
	
	public float m_fMaxWidth;

	public UISprite m_sprBg;
	public UISprite m_sprIcon;
	public UILabel m_labelText;

	public bool m_bLeft;

	public float m_fMaxWidthRate = 1.0f;


	// Use this for initialization
	void Awake () {
		
	}
	
	/// <summary>
	/// Shows the icon text.
	/// </summary>
	/// <param name="bShow">If set to <c>true</c> b show.</param>
	public void ShowIconText (bool bShow)
	{
		if (m_sprIcon == null || m_labelText == null) {
			return;
		}

		m_sprIcon.gameObject.SetActive (bShow);
		m_labelText.gameObject.SetActive (bShow);
	}

	/// <summary>
	/// Sets the text.
	/// </summary>
	/// <param name="strText">String text.</param>
	public void SetText (string strText, bool bSetBaseFont = false)
	{
		if (m_labelText == null) {
			return;
		}

		if (bSetBaseFont && Config.Instance != null) {
			m_labelText.trueTypeFont = Config.Instance.FONT;
		}

		m_labelText.text = strText;

		SetPos();
	}

	/// <summary>
	/// Sets the position.
	/// </summary>
	public void SetPos ()
	{
		if (m_sprIcon == null || m_labelText == null) {
			return;
		}

		// m_bLeft is only ever set true here, never cleared.
		if (m_sprBg != null) {
			if (m_sprBg.pivot == UIWidget.Pivot.Left ||
				m_sprBg.pivot == UIWidget.Pivot.TopLeft ||
				m_sprBg.pivot == UIWidget.Pivot.BottomLeft) {

				m_bLeft = true;
			}
			m_fMaxWidth = m_sprBg.width;
		}

		int labelBaseWidth = m_labelText.width;
		int labelBaseHeight = m_labelText.height;
		// The label grows to its natural size; if that plus the icon and a 10-unit margin exceeds
		// m_fMaxWidth times m_fMaxWidthRate, its former size is restored.
		m_labelText.AssumeNaturalSize ();
		float totalW = m_labelText.width + m_sprIcon.width;

		if ((m_fMaxWidth * m_fMaxWidthRate) < (totalW+10)) {
			m_labelText.width = labelBaseWidth;
			m_labelText.height = labelBaseHeight;
			totalW = m_labelText.width + m_sprIcon.width;
		}

		float plusX = 0.0f;
		if (m_bLeft == true) {
			plusX = m_fMaxWidth * 0.5f;
		}

		// Example: label 100 and icon 20 give totalW 120, so the icon sits at -55 and the label at
		// 10, a 5-unit gap apart; plusX shifts both in left mode.
		m_sprIcon.transform.localPosition = new Vector3 (
			(totalW * 0.5f * -1.0f) + m_sprIcon.width * 0.5f + (-5) + plusX,
			m_sprIcon.transform.localPosition.y,
			m_sprIcon.transform.localPosition.z);

		m_labelText.transform.localPosition = new Vector3 (
			m_sprIcon.transform.localPosition.x + m_labelText.width * 0.5f + m_sprIcon.width * 0.5f + 5,
			m_labelText.transform.localPosition.y,
			m_labelText.transform.localPosition.z);
	}
}
