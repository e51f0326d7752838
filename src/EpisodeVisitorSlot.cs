/*
 * A visitor icon slot with a NEW badge. Awake finds both sprites by child name, and SetSlotInfo
 * stores the guest id and shows or hides the badge, so it must be called after Awake.
 */
using UnityEngine;

public class EpisodeVisitorSlot : MonoBehaviour
{
    // 外から見えてると便利そうだから公開しておく
    public UISprite m_sprNew { get; private set; }
    public UISprite m_spr { get; private set; }

    public bool m_bNew;

    public GuestItems m_charID;

    // --------------------
    // 全てのイベントの前に呼ばれる
    // --------------------
    private void Awake()
    {
        m_sprNew = transform.Find("SpriteNew").gameObject.GetComponent<UISprite>();
        m_spr = transform.Find("SpriteVisitor").gameObject.GetComponent<UISprite>();
    }

    public void SetSlotInfo(GuestItems id, bool bNew)
    {
        m_charID = id;

        // 新規フラグ設定
        m_bNew = bNew;
        m_sprNew.gameObject.SetActive(bNew);
    }

}
