/*
 * Shows one entry in the main episode list and reports its selection to EpisodePopup. Awake caches
 * the child widgets and binds the button click. SetSlotInfo then fills the slot either from an
 * episode or, when given null, as a placeholder that cannot be clicked. A click calls
 * SetSelect(true), which tells EpisodePopup.Instance the slot index, and the popup rebuilds the
 * story list for that episode.
 */
using UnityEngine;

public class EpisodeMainSlot : MonoBehaviour
{
    public int m_nIndex;

    public UITexture m_textureBg;
    public UISprite m_sprIcon;
    public UILabel m_labelBaseInfo;
    public UISprite m_sprSelect;
    public UILabel m_labelNextInfo;
    public UIButton m_btnSelect;
    public EpisodeStruct m_episodeData;
    public bool m_bSelect;

    void Awake()
    {
        // Each child is found by its exact name, so renaming one in the prefab makes Find return
        // null and Awake throw.
        m_textureBg = transform.Find("Texture_bg").gameObject.GetComponent<UITexture>();
        m_sprIcon = transform.Find("spr_icon").gameObject.GetComponent<UISprite>();
        m_labelBaseInfo = transform.Find("Label_base_info").gameObject.GetComponent<UILabel>();
        m_sprSelect = transform.Find("Sprite_select").gameObject.GetComponent<UISprite>();
        m_labelNextInfo = transform.Find("Label_next_info").gameObject.GetComponent<UILabel>();


        m_btnSelect = GetComponent<UIButton>();

        m_labelBaseInfo.trueTypeFont = Config.Instance.FONT;
        m_labelNextInfo.trueTypeFont = Config.Instance.FONT;

        // NGUI resolves the handler from the method name string, so renaming OnBtnSelect silently
        // unbinds the click.
        EventDelegate DG_Delegate = new EventDelegate(this, "OnBtnSelect");
        EventDelegate.Add(m_btnSelect.onClick, DG_Delegate);
    }

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// The index is stored even for the null placeholder, and EpisodePopup expects it to match the
    /// slot's position in its own list.
    /// </summary>
    public void SetSlotInfo(int nIndex, EpisodeStruct _episode)
    {
        m_episodeData = _episode;
        m_nIndex = nIndex;

        if (_episode == null)
        {
            m_sprIcon.gameObject.SetActive(false);
            m_labelBaseInfo.gameObject.SetActive(false);
            m_sprSelect.gameObject.SetActive(false);
            m_labelNextInfo.gameObject.SetActive(true);

            // Turning off both the button and its collider stops the placeholder from receiving
            // clicks, so it can never become the selected episode.
            gameObject.GetComponent<UIButton>().enabled = false;
            gameObject.GetComponent<BoxCollider>().enabled = false;
            m_labelNextInfo.text = Extern.GetMsg("STORY_KEYWORD_0051");
            m_textureBg.gameObject.SetActive(true);
            m_textureBg.mainTexture = Resources.Load("Over100/Texture/b2") as Texture;
        }
        else
        {
            m_textureBg.mainTexture = Resources.Load("Over100/Texture/b1") as Texture;
            m_textureBg.gameObject.SetActive(true);
            m_sprIcon.gameObject.SetActive(true);
            m_labelBaseInfo.gameObject.SetActive(true);
            m_sprSelect.gameObject.SetActive(true);
            m_labelNextInfo.gameObject.SetActive(false);

            gameObject.GetComponent<UIButton>().enabled = true;
            gameObject.GetComponent<BoxCollider>().enabled = true;

            UIAtlas pAtlas = MyAssetBundle.LoadAtlas("secnario", "Scenario_icon_Atlas");
            m_sprIcon.atlas = pAtlas;
            m_sprIcon.spriteName = m_episodeData.Icon;

            m_labelBaseInfo.text = m_episodeData.Name;
            m_labelNextInfo.text = Extern.GetMsg("STORY_KEYWORD_0051");
        }
    }

    public void SetSelect(bool bSelect)
    {
        m_sprSelect.gameObject.SetActive(bSelect);
        // Only a real state change reaches the popup, so calling SetSelect(true) twice notifies
        // once; the select sprite is still set on every call.
        if (m_bSelect != bSelect)
        {
            m_bSelect = bSelect;
            if (bSelect)
                EpisodePopup.Instance.SetNowEpisodeMainSlotIndex(m_nIndex);
        }
    }

    public void OnBtnSelect()
    {
        SetSelect(true);

        Sound.Play(SND.SELECT_BT_SND, false);
    }
}
