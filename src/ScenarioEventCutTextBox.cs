/*
 * Reveals a dialogue message one line at a time. PlayText sets the speaker name, splits the text
 * on newlines and starts the reveal. Update uncovers one more line every m_fAddTextGap seconds,
 * and the next button appears once all lines show. Pressing that button calls m_nextFunc, which
 * the cutscene player sets to its script-advance method.
 */
using UnityEngine;

public class ScenarioEventCutTextBox : MonoBehaviour 
{
    private UILabel     m_labelName;
    private UILabel     m_labelText;
    private UIButton    m_btnNext;

    /// <summary>
    /// Seconds between revealed lines; a three-line message is fully shown after three ticks, about
    /// 0.6 seconds at the default 0.2.
    /// </summary>
    public float m_fAddTextGap = 0.2f;
    public string       m_strResultText;
    [HideInInspector]
    public string[]     m_strResultTextes;
    public string       m_strNowText;
    private float       m_fNowAddTextTime;
    private int         m_nNowAddStep;
    private bool        m_bPlay;
    private int         m_nMaxLine = 0;

    [HideInInspector]
    public System.Action m_nextFunc;

    void Awake()
    {
        m_labelName = transform.Find("Label_name").gameObject.GetComponent<UILabel>();
        m_labelText = transform.Find("Label_text").gameObject.GetComponent<UILabel>();
        m_btnNext = transform.Find("btn_next").gameObject.GetComponent<UIButton>();
        EventDelegate.Add(m_btnNext.onClick, this.OnBtnGoNext);
        m_labelName.trueTypeFont = Config.Instance.FONT; 
        m_labelText.trueTypeFont = Config.Instance.FONT;
        m_btnNext.gameObject.SetActive(false);
    }

    void Update()
    {
        if (m_bPlay)
        {
            m_fNowAddTextTime += Time.deltaTime;
            if (m_fNowAddTextTime >= m_fAddTextGap)
            {
                string strResult = string.Empty;
                for (int i = 0; i < m_nMaxLine; ++i)
                {
                    // Lines not yet reached are wrapped in an NGUI colour tag whose alpha is zero,
                    // so they stay invisible but keep their place in the layout as earlier lines
                    // appear.
                    if (i > m_nNowAddStep)
                    {
                        strResult += "[ffffff00]" + m_strResultTextes[i] + "[-]";
                    }
                    else
                    {
                        strResult += m_strResultTextes[i];
                    }

                    if (i + 1 != m_nMaxLine)
                    {
                        strResult += "\n";
                    }
                }
                m_labelText.text = strResult;

                ++m_nNowAddStep;
                if (m_nNowAddStep >= m_nMaxLine)
                {
                    m_bPlay = false;
                    m_btnNext.gameObject.SetActive(true);
                }
                m_fNowAddTextTime = 0;
            }
        }
    }

    public void PlayText(string strName, string strText)
    {
        m_fNowAddTextTime = 0;
        m_nNowAddStep = 0;
        m_labelText.text = string.Empty;
        m_bPlay = true;
        m_strResultText = strText;
        m_labelName.text = strName;
        // An empty string still splits into one empty line, so the reveal ends after one tick and
        // the next button still appears.
        m_strResultTextes = m_strResultText.Split('\n');
        m_nMaxLine = m_strResultTextes.Length;
        m_btnNext.gameObject.SetActive(false);
    }

    public void OnBtnGoNext()
    {
        Sound.Play(SND.SELECT_BT_SND);
        if (m_nextFunc != null)
        {
            m_nextFunc();
        }
        m_btnNext.gameObject.SetActive(false);
    }
}
