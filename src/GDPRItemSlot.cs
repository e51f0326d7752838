/*
 * Displays one named link and opens its stored address in the browser, after a click sound, when
 * the slot's view button is pressed.
 */
using UnityEngine;


public class GDPRItemSlot : MonoBehaviour
{
    string m_strUrl = string.Empty;

    UILabel m_labelName;
    UIButton m_btnView;

    public void InitData(string strName, string strUrl)
    {
        m_strUrl = strUrl;

        // The children are found only on the first call, so later InitData calls just swap the
        // name and address and never add a second click handler.
        if (m_labelName == null)
        {
            m_labelName = this.transform.Find("Label_name").gameObject.GetComponent<UILabel>();
            m_labelName.trueTypeFont = Config.Instance.FONT;
        }

        if (m_btnView == null)
        {
            m_btnView = this.transform.Find("btn_view").gameObject.GetComponent<UIButton>();
            m_btnView.onClick.Add(new EventDelegate(this.OnBtnView));
        }

        m_labelName.text = strName;
    }

    void OnBtnView()
    {
        Sound.Play(SND.SELECT_BT_SND);

        string strUrl = m_strUrl;
        Application.OpenURL(strUrl);
    }
}
