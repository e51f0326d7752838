/*
 * Opens the album popup with three tabs: episode, photo and visitor. Init records the starting tab
 * and loads the "secnario" bundle. Its callback registers the popup, builds the prefab under "UI
 * Root", shows a loading indicator and plays the book-opening Spine animation. When the animation
 * ends, the background appears, the chosen tab is shown and the indicator is removed. Each tab
 * change restyles the three tab buttons and hides every existing sub-popup before showing or
 * creating the chosen one under _UIPanel. Closing goes through PopupUIManager, then releases the
 * sub-popups and destroys both the prefab and this object.
 */
using System.Collections;
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

public class ScenarioPopup : MonoBehaviour {
    /// <summary>
    /// CreatePopup sets this to the prefab's child panel named "Panel", and sub-popups are created
    /// under its transform. If no such child exists, the earlier value is kept.
    /// </summary>
    public UIPanel _UIPanel;

    /// <summary>
    /// Stored by Init and applied only after the book animation finishes.
    /// </summary>
    private ScenarioTapKind curTapKind;

    /// <summary>
    /// The instantiated popup UI, separate from this manager's GameObject; Release destroys both.
    /// </summary>
    public GameObject objPrefab { get; private set; }
    /// <summary>
    /// Index 0 is the Episode tab, 1 the Photo tab and 2 the Visitor tab, matching the names
    /// matched in CreatePopup.
    /// </summary>
    private UIButton[] btnTap = new UIButton[3];
    private UISprite[] sprTap = new UISprite[3];
    private UITexture[] texTapBg = new UITexture[3];

    private SkeletonAnimation skelaniBook;

    private bool isOpenShowing = false;

    private UIWidget widgetBg;
    private UISprite m_sprNewMarkForEpisode = null;

    private static ScenarioPopup _instance = null;
    /// <summary>
    /// Lazy lookup that tries the cached field, then a scene search, then a new empty GameObject.
    /// An object created that way has no UI until Init is called.
    /// </summary>
    public static ScenarioPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(ScenarioPopup)) as ScenarioPopup;
                if (!_instance)
                {
                    GameObject obj = new GameObject("ScenarioPopup");
                    _instance = obj.AddComponent(typeof(ScenarioPopup)) as ScenarioPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Unlike Instance, this never searches for or creates the popup, so it is false before first
    /// access and after destruction.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance == null) return false;
        return true;
    }

    private void OnDestroy() {
        _instance = null;
        objPrefab = null;

        // The indicator is parented to "UI Root" rather than to this object, so it has to be
        // destroyed explicitly.
        if (m_AssetLoading != null) {
            GameObject.Destroy(m_AssetLoading);
            m_AssetLoading = null;
        }
    }

    public void Init(ScenarioTapKind Kind) {
        curTapKind = Kind;

        // This bundle name must match the one CreatePopup loads the prefab from.
        LoadMyAssetBundle.Instance.Load("secnario", LoadDoneScenario);
    }
    private void LoadDoneScenario() {
        PopupUIManager.Instance.AddPopup(this.gameObject);
        isOpenShowing = true;
        
        CreatePopup();
        // The indicator stays up while the book animation plays, and the completion callback
        // removes it.
        AssetLoading();
        
        Transform trf = objPrefab.transform.Find("Panel_0");
     
        // The book is parented under "Panel_0" inside the prefab and placed 267 units below that
        // panel's origin.
        GameObject obj = Instantiate(Resources.Load("Over100/Scenario/albumSpine")) as GameObject;
        skelaniBook = obj.GetComponent<SkeletonAnimation>();
        skelaniBook.transform.parent = trf;
        skelaniBook.transform.localScale = Vector3.one;
        skelaniBook.transform.localPosition = new Vector3(0, -267, 0);
        
        GameObject spineBg = objPrefab.gameObject.transform.Find("Bg").gameObject;
        // Bg is hidden during the book animation and shown again together with the tabs.
        spineBg.SetActive(false);
        
        StartCoroutine(RoutinePlayBookAnimation(() =>
        {
            spineBg.SetActive(true);

            ChangeTapButton(curTapKind);
            DeleteAssetLoading();
        }));

        // The grow-edge opening runs at the same time as the book animation and its 1.2 s wait.
        PopupUIManager.Instance.StartOpenShow_GrowEdge(objPrefab, this.gameObject);

        Sound.Play(SND.MAIL_SND);
        GameAnalyticsManager.Instance.GAPopupLog("10.album page show");
    }
    
    private IEnumerator RoutinePlayBookAnimation(Action OnComplete) {
        skelaniBook.state.SetAnimation(0, "start", false);
        // The wait is a fixed 1.2 s, not tied to the length of the "start" clip, so a change to
        // that clip needs a matching change here.
        yield return new WaitForSeconds(1.2f);

        if (OnComplete != null)
        {
            OnComplete();
        }
    }

    #region Loading
    GameObject m_AssetLoading = null;
    #endregion // Loading

    public void AssetLoading() {
        if (m_AssetLoading == null) {
            GameObject RootOBJ = GameObject.Find("UI Root");
            m_AssetLoading = Instantiate(Resources.Load("Prefabs/Indicate/Indicate")) as GameObject;
            m_AssetLoading.transform.parent = RootOBJ.transform;
            // AssetLoading creates the indicator only when none exists, so repeated calls leave a
            // single instance.
            m_AssetLoading.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
        }
    }

    public void DeleteAssetLoading() {
        Destroy(m_AssetLoading);
        m_AssetLoading = null;
    }

    void CreatePopup() {
        objPrefab = Instantiate(MyAssetBundle.LoadPrefab("secnario", "ScenarioPopup")) as GameObject;

        GameObject RootOBJ = GameObject.Find("UI Root");
        objPrefab.transform.parent = RootOBJ.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        objPrefab.transform.localPosition = new Vector3(0f, -110f, 0f);

        UIPanel[] pan = objPrefab.GetComponentsInChildren<UIPanel>();
        // Array.Find returns the first panel named "Panel", or null when there is none.
        UIPanel panel = Array.Find<UIPanel>(pan, delegate(UIPanel p) {
            return p.name.Equals("Panel");
        });

        if (panel != null) {
            _UIPanel = panel;
        }

        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        // Tabs are recognised by object name. Each one caches its UITexture background, the first
        // UISprite among its children and its localized label.
        foreach (UIButton btn in btns) {
            if (btn.name.Equals("CloseBtn")) {
                btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
            }
            else if (btn.name.Equals("EpisodeTap")) {
                btnTap[0] = btn;
                btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickEpisodeTap)));
                texTapBg[0] = btnTap[0].GetComponent<UITexture>();
                sprTap[0] = btnTap[0].GetComponentInChildren<UISprite>();
                UILabel tmpLabel = btn.transform.Find("Label").gameObject.GetComponent<UILabel>();
                tmpLabel.trueTypeFont = Config.Instance.FONT;
                tmpLabel.text = Extern.GetMsg("STORY_NAME_EPISODE");
            }
            else if (btn.name.Equals("PhotoTap")) {
                btnTap[1] = btn;
                btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickPhotoTap)));
                texTapBg[1] = btnTap[1].GetComponent<UITexture>();
                sprTap[1] = btnTap[1].GetComponentInChildren<UISprite>();
                UILabel tmpLabel = btn.transform.Find("Label").gameObject.GetComponent<UILabel>();
                tmpLabel.trueTypeFont = Config.Instance.FONT;
                tmpLabel.text = Extern.GetMsg("STORY_NAME_PHOTO");
            }
            else if (btn.name.Equals("VisitorTap")) {
                btnTap[2] = btn;
                btn.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickVisitorTap)));
                texTapBg[2] = btnTap[2].GetComponent<UITexture>();
                sprTap[2] = btnTap[2].GetComponentInChildren<UISprite>();
                UILabel tmpLabel = btn.transform.Find("Label").gameObject.GetComponent<UILabel>();
                tmpLabel.trueTypeFont = Config.Instance.FONT;
                tmpLabel.text = Extern.GetMsg("STORY_NAME_VISITOR");
            }
        }

        // Requires the "Bg/EpisodeTap/Sprite_new" path in the prefab; RefreshEpisodeNewMark
        // depends on this field being set here.
        m_sprNewMarkForEpisode = objPrefab.gameObject.transform.Find("Bg/EpisodeTap/Sprite_new").gameObject.GetComponent<UISprite>();
        RefreshEpisodeNewMark();
    }

    void ChangeTapButton(ScenarioTapKind curTap) {
        // The selected tab is the one whose index equals (int)curTap. A kind whose value falls
        // outside 0 to 2 leaves all three tabs styled as inactive.
        for (int i = 0; i < 3; i++) {
            if (i == ((int)curTap)) {
                Texture tex = (Texture)Resources.Load("Over100/Texture/tab1");
                texTapBg[i].mainTexture = tex;
                // Copying the texture size keeps the widget matched to the tab image.
                texTapBg[i].width = tex.width;
                texTapBg[i].height = tex.height;
                // Depth 27 against 26 draws the selected tab over its neighbours.
                texTapBg[i].depth = 27;
                sprTap[i].alpha = 1;
                sprTap[i].transform.localScale = new Vector3(1, 1, 1);
                UILabel lableInBtn = btnTap[i].transform.Find("Label").gameObject.GetComponent<UILabel>();
                lableInBtn.color = new Color(114.0f / 255.0f, 51.0f / 255.0f, 9.0f / 255.0f);
                lableInBtn.effectStyle = UILabel.Effect.None;
                lableInBtn.transform.localScale = Vector3.one * 1.1f;
            }
            else {
                Texture tex = (Texture)Resources.Load("Over100/Texture/tab2");
                texTapBg[i].mainTexture = tex;
                texTapBg[i].width = tex.width;
                texTapBg[i].height = tex.height;
                texTapBg[i].depth = 26;
                sprTap[i].alpha = 0.7f;
                sprTap[i].transform.localScale = new Vector3(0.8f, 0.8f, 1);
                UILabel lableInBtn = btnTap[i].transform.Find("Label").gameObject.GetComponent<UILabel>();
                lableInBtn.color = new Color(237.0f / 255.0f, 227.0f / 255.0f, 204.0f / 255.0f);
                lableInBtn.effectStyle = UILabel.Effect.Outline8;
                lableInBtn.effectColor = new Color(88.0f / 255.0f, 49.0f / 255.0f, 38.0f / 255.0f);
                lableInBtn.transform.localScale = Vector3.one;
            }
        }
       

        // Hiding goes through IsCreatedInstance so that no sub-popup is created just to be hidden.
        if (EpisodePopup.IsCreatedInstance())
        {
            EpisodePopup.Instance.Hide();
        }
        if (PhotoPopup.IsCreatedInstance())
        {
            PhotoPopup.Instance.Hide();
        }
        if (VisitorPopup.IsCreatedInstance())
        {
            VisitorPopup.Instance.Hide();
        }
        switch (curTap)
        {
            case ScenarioTapKind.Episode:
                // An existing popup is shown again. Otherwise, accessing Instance creates it and
                // Init builds it under _UIPanel.
                if (EpisodePopup.IsCreatedInstance())
                {
                    EpisodePopup.Instance.Show();
                }
                else
                {
                    EpisodePopup.Instance.Init(this._UIPanel.transform);
                }
                break;
            case ScenarioTapKind.Photo:
                if (PhotoPopup.IsCreatedInstance())
                {
                    PhotoPopup.Instance.Show();
                }
                else
                {
                    PhotoPopup.Instance.Init(this._UIPanel.transform);
                }
                break;
            case ScenarioTapKind.Visitor:
                if (VisitorPopup.IsCreatedInstance())
                {
                    VisitorPopup.Instance.Show();
                }
                else
                {
                    VisitorPopup.Instance.Init(this._UIPanel.transform);
                }
                break;
            default:
                break;
        }



    }

    /// <summary>
    /// Clicking the tab that is already selected still reruns the restyle and the hide/show pass.
    /// </summary>
    public void ClickEpisodeTap() {
        ChangeTapButton(ScenarioTapKind.Episode);
    }

    public void ClickPhotoTap() {
        ChangeTapButton(ScenarioTapKind.Photo);
    }

    public void ClickVisitorTap() {
        ChangeTapButton(ScenarioTapKind.Visitor);
    }

    /// <summary>
    /// The string names the Close method below, which nothing else in this class calls.
    /// </summary>
    void ClickClose () {
        PopupUIManager.Instance.StartCloseShow_GrowEdge(objPrefab, this.gameObject, "Close");
    }

    void Close() {
        Sound.Play(SND.SELECT_BT_SND);
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        Release();
    }

    void Release() {
        // Sub-popups are released before objPrefab is destroyed.
        if (VisitorPopup.IsCreatedInstance()) VisitorPopup.Instance.Release();
        if (PhotoPopup.IsCreatedInstance()) PhotoPopup.Instance.Release();
        if (EpisodePopup.IsCreatedInstance()) EpisodePopup.Instance.Release();

        GameObject.Destroy(objPrefab);
        // Destroying this object runs OnDestroy, which clears _instance and removes any remaining
        // indicator.
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// CreatePopup must have run first, since the mark sprite is null until then.
    /// </summary>
    public void RefreshEpisodeNewMark() {
        bool showNewMark = ModelManager.Instance.GetScenarioData().CheckNewStoryForTotal();
        m_sprNewMarkForEpisode.gameObject.SetActive(showNewMark);
    }
}
