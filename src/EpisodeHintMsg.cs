/*
 * Shows a hint message with a fade and scale animation on the same object. Awake caches the tweens
 * and label and remembers the label's original alignment, so a centered hint does not change the
 * alignment of later ones.
 */
using UnityEngine;

public class EpisodeHintMsg : MonoBehaviour
{
    private UISprite m_sprHintBack;
    private TweenAlpha m_taHintBack;
    private TweenScale m_tsHintBack;
    private UILabel m_labelHintMent;
    private NGUIText.Alignment m_alignmentBuffer;

    void Awake()
    {
        m_sprHintBack = gameObject.GetComponent<UISprite>();
        m_taHintBack = gameObject.GetComponent<TweenAlpha>();
        m_tsHintBack = gameObject.GetComponent<TweenScale>();
        m_labelHintMent = transform.Find("LabelMent").gameObject.GetComponent<UILabel>();
        m_labelHintMent.trueTypeFont = Config.Instance.FONT;
        m_alignmentBuffer = m_labelHintMent.alignment;
    }

    public void ShowHint(string strMsg, bool bCenter = false)
    {
        // Resetting both tweens first makes each call replay the animation from its start even if
        // the previous one is still running.
        m_taHintBack.ResetToBeginning();
        m_tsHintBack.ResetToBeginning();

        m_labelHintMent.text = strMsg;

        if (bCenter)
        {
            m_labelHintMent.alignment = NGUIText.Alignment.Center;
        }
        else
        {
            m_labelHintMent.alignment = m_alignmentBuffer;
        }

        m_taHintBack.PlayForward();
        m_tsHintBack.PlayForward();
    }
}
