/*
 * Shows a full-screen story illustration in timed fades, then lets the player toggle the caption
 * panel or close the view. SetStageData starts an asset bundle load, and its callback fills the
 * labels and texture before starting NextStep. NextStep reads m_nNowStep to decide what to do. At
 * step 0 it fades in the background, photo and captions one after another. Step 1 waits for a
 * button tap. Step 2 fades the whole view out and destroys the object. The static instance is set
 * in Awake and cleared in OnDestroy.
 */
using System.Collections;
using UnityEngine;

public class ScenarioPhotoPlayer : MonoBehaviour {
    #region ***** 인스턴스 *****
    /// <summary>
    /// Returns the instance that was last awakened, or null once it has been destroyed.
    /// LoadDoneFullImage starts playback through it, which assumes only one player exists at a
    /// time.
    /// </summary>
    public static ScenarioPhotoPlayer GetClass() {
        return s_instance;
    }
    #endregion // 인스턴스

    #region ***** 변수 *****
    // 인스턴스
    private static ScenarioPhotoPlayer s_instance = null;
    // 패널
    private UIPanel m_panelBack = null;
    private UIPanel m_panelPhoto = null;
    private UIPanel m_panelBaseInfo = null;
    /// <summary>
    /// Panel on this object itself, faded out as a whole when closing; m_panelBaseInfo is the child
    /// "PanelBase" holding the title, info label and exit button.
    /// </summary>
    private UIPanel m_panelBase = null;
    // 텍스쳐
    private UITexture m_textureForPhoto = null;
    // 버튼
    private UIButton m_btnExit = null;
    /// <summary>
    /// Full-screen button on the background, used to toggle the captions.
    /// </summary>
    private UIButton m_btnScreen = null;
    // 라벨
    private UILabel m_labelTitle = null;
    private UILabel m_labelInfo = null;
    // 데이터
    private StoryStruct m_stroyData = null;
    // 내부 변수
    private int m_nNowStep = 0;
    private bool m_bShowInfo = false;

    /// <summary>
    /// The fade most recently started by the screen button, kept so a second tap can remove it
    /// before starting the opposite fade.
    /// </summary>
    private TweenAlpha m_tweenAlpha = null;
    #endregion // 변수

    #region ***** 유니티 기본 함수 *****
    void OnDestroy() {
		m_textureForPhoto = null;
		m_tweenAlpha = null;
        s_instance = null;
    }

    void Awake() {
        s_instance = this;
        m_panelBase = this.gameObject.GetComponent<UIPanel>();
        m_panelBack = transform.Find("PanelBack").gameObject.GetComponent<UIPanel>();
        m_panelPhoto = transform.Find("PanelPhoto").gameObject.GetComponent<UIPanel>();
        m_panelBaseInfo = transform.Find("PanelBase").gameObject.GetComponent<UIPanel>();
		m_textureForPhoto = transform.Find("PanelPhoto/TexturePhoto").gameObject.GetComponent<UITexture>();
        m_btnExit = transform.Find("PanelBase/btn_exit").gameObject.GetComponent<UIButton>();
        m_btnScreen = transform.Find("PanelBack/BaseBack").gameObject.GetComponent<UIButton>();
        m_labelTitle = transform.Find("PanelBase/LabelTitle").gameObject.GetComponent<UILabel>();
        m_labelInfo = transform.Find("PanelBase/LabelInfo").gameObject.GetComponent<UILabel>();
        m_labelTitle.trueTypeFont = Config.Instance.FONT;
        m_labelInfo.trueTypeFont = Config.Instance.FONT;
        // Bound by method name, so renaming OnBtnExit or OnBtnScreen silently breaks the button.
        EventDelegate ed = new EventDelegate(this, "OnBtnExit");
        EventDelegate.Add(m_btnExit.onClick, ed);
        ed = new EventDelegate(this, "OnBtnScreen");
        EventDelegate.Add(m_btnScreen.onClick, ed);
        // Stays disabled until the intro fades finish, so a tap cannot overlap them.
        m_btnScreen.enabled = false;
    }
    #endregion //유니티 기본 함수

    #region ***** 셋팅 *****
    public void SetStageData(StoryStruct story) {
        m_stroyData = story;

        if (m_stroyData != null) {
            LoadMyAssetBundle.Instance.Load(m_stroyData.IllustFull, LoadDoneFullImage);
        }
    }
    private void LoadDoneFullImage() {
        if (m_stroyData != null) {
            m_labelTitle.text = m_stroyData.IllustMsg1;
            m_labelInfo.text = m_stroyData.IllustMsg2;

            // The same name is used as both the bundle name and the asset name.
            m_textureForPhoto.mainTexture = MyAssetBundle.LoadTexture(m_stroyData.IllustFull, m_stroyData.IllustFull);
            m_textureForPhoto.gameObject.SetActive(false);
            // Deactivating and reactivating the object runs its components' OnDisable and OnEnable
            // after the new texture is set.
            m_textureForPhoto.gameObject.SetActive(true);

            GetClass().PlayPhoto();
        }
    }
    #endregion // 셋팅

    #region ***** 사진보여주기 *****
    public void PlayPhoto() {
        StartCoroutine(NextStep());
    }
    IEnumerator NextStep() {
        if (m_nNowStep == 0) {
            TweenAlpha ta = m_panelBack.gameObject.AddComponent<TweenAlpha>();
            ta.from = 0f;
            ta.to = 1f;
            ta.duration = 0.5f;
            ta.method = UITweener.Method.Linear;
            // Each wait of 0.6 s outlasts the 0.5 s tween, so the panel reaches full alpha before
            // its tween is destroyed. The background fades over 0 to 0.6 s and the photo over 0.6
            // to 1.2 s. After a 1 s pause, the captions fade over 2.2 to 2.8 s.
            yield return new WaitForSeconds(0.6f);
            Destroy(ta);
            ta = m_panelPhoto.gameObject.AddComponent<TweenAlpha>();
            ta.from = 0f;
            ta.to = 1f;
            ta.duration = 0.5f;
            ta.method = UITweener.Method.Linear;
            yield return new WaitForSeconds(0.6f);
            Destroy(ta);
			yield return new WaitForSeconds(1f);
            ta = m_panelBaseInfo.gameObject.AddComponent<TweenAlpha>();
            ta.from = 0f;
            ta.to = 1f;
            ta.duration = 0.5f;
            ta.method = UITweener.Method.Linear;
            yield return new WaitForSeconds(0.6f);
            Destroy(ta);
			// Input is accepted only from here on, with the captions visible.
			m_nNowStep = 1;
			m_btnScreen.enabled = true;
			m_bShowInfo = true;
        } else if (m_nNowStep == 1) {
            // Set before the yield, so taps during the 0.6 s fade-out fail the step check in both
            // handlers.
            m_nNowStep = 2;

            TweenAlpha ta = null;
            ta = m_panelBase.gameObject.AddComponent<TweenAlpha>();
            ta.from = 1f;
            ta.to = 0f;
            ta.duration = 0.5f;
            ta.method = UITweener.Method.Linear;
            yield return new WaitForSeconds(0.6f);
            // Destroying the object ends this coroutine and runs OnDestroy, which clears the
            // static instance.
            Destroy(this.gameObject);
        } 
        yield return null;
    }
    #endregion // 사진보여주기
        
    #region ***** 버튼 구현 *****
    void OnBtnExit() {
        Sound.Play(SND.SELECT_BT_SND);

        // The click sound plays even when the tap is ignored.
        if (m_nNowStep != 1) return;

        StartCoroutine(NextStep());
    }
    void OnBtnScreen() {
        Sound.Play(SND.SELECT_BT_SND);

        if (m_nNowStep != 1) return;

        m_bShowInfo = !m_bShowInfo;

        // Removing the old tween keeps two TweenAlpha components from fighting over the same
        // panel.
        if (m_tweenAlpha != null) {
            Destroy(m_tweenAlpha);
            m_tweenAlpha = null;
        }

        if (m_bShowInfo) {
            m_tweenAlpha = m_panelBaseInfo.gameObject.AddComponent<TweenAlpha>();
            // Starting from the current alpha lets a reversal continue from where the panel is.
            // For example, a tap at alpha 0.4 during a fade-out fades back from 0.4 to 1, still
            // taking 0.5 s.
            m_tweenAlpha.from = m_panelBaseInfo.alpha;
            m_tweenAlpha.to = 1f;
            m_tweenAlpha.duration = 0.5f;
            m_tweenAlpha.method = UITweener.Method.Linear;
        } else {
            m_tweenAlpha = m_panelBaseInfo.gameObject.AddComponent<TweenAlpha>();
            m_tweenAlpha.from = m_panelBaseInfo.alpha;
            m_tweenAlpha.to = 0f;
            m_tweenAlpha.duration = 0.5f;
            m_tweenAlpha.method = UITweener.Method.Linear;
        }
    }
    #endregion // 버튼 구현
}
