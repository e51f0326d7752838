/*
 * A selectable story slot in an episode list. Awake finds the child widgets and binds the click,
 * so it must run before SetSlotInfo. SetSlotInfo stores the slot index and story record, then sets
 * the background, NEW badge, label colour and photo-reward icon from the story's status. A click
 * plays a sound, then either asks the shared episode popup for a hint or starts a scenario cut
 * player with the chosen story.
 */
using UnityEngine;


public class EpisodeSubSlot : MonoBehaviour
{
    // 管理番号
    public int m_nIndex;                // スロット管理番号

    public StoryStruct m_storyData;     // スロットのストーリー情報
    public bool m_bNew;                 // 新規？
    public bool m_bLock;                // ロック中？

    public UITexture m_texBaseBG;       // ベース画像
    public UITexture m_texLockBG;       // ロック中ベース画像
    public UISprite m_sprNew;           // NEW
    public UISprite m_sprPhotoReward;
    public UILabel m_labelBase;         // エピソード・サブタイトル
    public UIButton m_btnSelect;        // 選択ボタン

    //--- メソッド ---

    void Awake()
    {
        // Child names must match the prefab hierarchy; Find returns null for a missing child, and
        // reading gameObject on it then throws.
        m_texBaseBG = transform.Find("Texture_bg").gameObject.GetComponent<UITexture>();
        m_texLockBG = transform.Find("Texture_bg_lock").gameObject.GetComponent<UITexture>();
        m_sprNew = transform.Find("Sprite_new").gameObject.GetComponent<UISprite>();
        m_sprPhotoReward = transform.Find("Sprite_photo_reward").gameObject.GetComponent<UISprite>();
        m_labelBase = transform.Find("Label_base").gameObject.GetComponent<UILabel>();
        m_btnSelect = gameObject.GetComponent<UIButton>();

        m_labelBase.trueTypeFont = Config.Instance.FONT;

        //--- ボタンイベント登録 ---
        EventDelegate eventDelegate = new EventDelegate(this, "OnBtnSelect");
        // The click is bound by method name as a string, so renaming OnBtnSelect breaks the
        // binding.
        EventDelegate.Add(m_btnSelect.onClick, eventDelegate);
    }

    public void OnBtnSelect()
    {
        // SE
        Sound.Play(SND.SELECT_BT_SND);

        // ロック時
        if (m_storyData.STATUS == 0 || m_storyData.STATUS == StoryStatus.NONE)
        {
            // A locked slot only shows a hint keyed by m_nIndex, so the index given to SetSlotInfo
            // must be the one the popup expects.
            EpisodePopup.Instance.ShowHintMsg(m_nIndex);
            return;
        }

        PlayEventCut();
    }

    public void SetSlotInfo(int nIndex, StoryStruct storyData)
    {
        m_nIndex = nIndex;
        m_storyData = storyData;
        
        // 状態に応じて表現を切り替え
        switch (storyData.STATUS)
        {
            // 未解放
            case StoryStatus.NONE:
                // NONE and CLOSE look the same: lock background, no badge, muted label. The button
                // stays enabled so a locked slot can still be clicked for its hint.
                m_texBaseBG.gameObject.SetActive(false);
                m_texLockBG.gameObject.SetActive(true);
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                this.gameObject.GetComponent<UIButtonScale>().enabled = true;

                m_labelBase.color = new Color(0.7372549f, 0.6431373f, 0.59607846f, 1.0f);
                m_labelBase.text = m_storyData.Title;
                break;

            // 未解放（ダウンロード済み）
            case StoryStatus.CLOSE:
                m_texBaseBG.gameObject.SetActive(false);
                m_texLockBG.gameObject.SetActive(true);
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                this.gameObject.GetComponent<UIButtonScale>().enabled = true;

                m_labelBase.color = new Color(0.7372549f, 0.6431373f, 0.59607846f, 1.0f);
                m_labelBase.text = m_storyData.Title;
                break;

            // 解放済み（再生済み）
            case StoryStatus.OPEN:
                // OPEN and NEW share the base background and darker label and differ only in the
                // NEW badge.
                m_texBaseBG.gameObject.SetActive(true);
                m_texLockBG.gameObject.SetActive(false);
                m_sprNew.gameObject.SetActive(false);
                m_btnSelect.enabled = true;
                this.gameObject.GetComponent<UIButtonScale>().enabled = true;

                m_labelBase.color = new Color(0.45882353f, 0.13725491f, 0.043137256f, 1.0f);
                m_labelBase.text = m_storyData.Title;
                break;

            // 解放済み（未再生）
            case StoryStatus.NEW:
                m_texBaseBG.gameObject.SetActive(true);
                m_texLockBG.gameObject.SetActive(false);
                m_sprNew.gameObject.SetActive(true);
                m_btnSelect.enabled = true;
                this.gameObject.GetComponent<UIButtonScale>().enabled = true;

                m_labelBase.color = new Color(0.45882353f, 0.13725491f, 0.043137256f, 1.0f);
                m_labelBase.text = m_storyData.Title;
                break;
        }

        // Any non-empty IllustFull shows the reward icon; a null value would throw here. A status
        // outside the four cases leaves the earlier visuals as they were.
        if (m_storyData.IllustFull.Length == 0)
            m_sprPhotoReward.gameObject.SetActive(false);
        else
            m_sprPhotoReward.gameObject.SetActive(true);
    }
    private void PlayEventCut()
    { 
        //  再生中なら何もしない
        if (null != ScenarioEventCutPlayer.GetClass())
            return;

        // ScenarioEventCutPlayerの呼び出し
        GameObject asset = GameObject.Find("UI Root");

        Object obj = Resources.Load("Over100/StageUI/ScenarioEventCutPlayer");
        GameObject scenarioObj = Instantiate(obj) as GameObject;
        // Once parented under the UI root, scale and position are reset so the player sits at the
        // root's origin at unit scale.
        scenarioObj.transform.parent = asset.transform;
        scenarioObj.transform.localScale = new Vector3(1f, 1f, 1f);
        scenarioObj.transform.localPosition = Vector3.zero;

        ScenarioEventCutPlayer sep = scenarioObj.GetComponent<ScenarioEventCutPlayer>();
        // The popup's current episode, this slot's story and the scripts looked up by the story ID
        // are passed in.
        sep.PlayEventCut(EpisodePopup.Instance.m_nowSelectEpisodeData, m_storyData, JsonParse.Instance.GetScenarioScripts(m_storyData.ID));
    }

}
