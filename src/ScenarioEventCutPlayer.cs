/*
 * Plays a scripted story cutscene in stages: a title card, numbered dialogue steps with character
 * portraits and text boxes, and a closing fade. PlayEventCut stores the episode, story and step
 * dictionary, preloads one hidden model per speaker, and after a short delay starts the START
 * stage. The touch button advances to NORMAL. From then on, the next button on whichever text box
 * is showing calls NextScriptStep, which shows steps 1, 2, 3 and so on until a key is missing and
 * END runs. END may send a reward request and then a social request. Every path after END finishes
 * in RunDestory, which restores scene sound and destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScenarioEventCutPlayer : MonoBehaviour {
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetClass returns null once the cutscene object is
    /// gone; it never creates one.
    /// </summary>
    private static ScenarioEventCutPlayer s_instance       = null;
    public UIPanel                        m_panelStep_0    = null;
    public UIPanel                        m_panelStep_1_BlackLine      = null;
    public UIPanel                        m_panelStep_1_Bg = null;
    public UIPanel                        m_panelStep_1_Text = null;
    public UIPanel m_panelCharPosLeft, m_panelCharPosRight, m_panelCharFxPosLeft, m_panelCharFxPosRight;
    /// <summary>
    /// Parent of every preloaded character model, and the object hidden at END to remove all
    /// portraits at once, since the left and right slot panels sit under it.
    /// </summary>
    public UIWidget m_widgetCharPos = null;

    public ScenarioEventCutTextBox        m_scenarioEventCutTextBoxFriendRight, m_scenarioEventCutTextBoxFriendLeft, m_scenarioEventCutTextBoxNormaRight, m_scenarioEventCutTextBoxNormaLeft;
    /// <summary>
    /// Current stage; SetNowEventCutStep ignores a request for the stage already set, so repeated
    /// touch or skip presses do not restart a stage.
    /// </summary>
    public EVENT_CUT_STEP                 m_nowEventCutStep = EVENT_CUT_STEP.NONE;
    public enum EVENT_CUT_STEP
    {
        NONE = 0,
        START,
        NORMAL,
        END
    }

    private StoryStruct                 m_storyData;
    private EpisodeStruct               m_episodeData;
    /// <summary>
    /// Dialogue steps keyed by step number; NextScriptStep walks it from key 1 upward and stops at
    /// the first missing key.
    /// </summary>
    private Dictionary<int, StoryScript> m_dicScenarioScripts = new Dictionary<int, StoryScript>();
    /// <summary>
    /// Looping story music, started when NORMAL shows its first text box and stopped in RunDestory
    /// only when it was started.
    /// </summary>
    private Sound m_Bgm = null;
    private UIButton                    m_btnSkip;

    private UITexture m_textureStroyBg = null;

    private StoryScript m_nowStoryScript = null;
    /// <summary>
    /// Which speaker occupies each portrait slot, so ShowFriend can hide the old occupant when
    /// another character takes the slot; None means the slot is empty.
    /// </summary>
    private GuestItems m_nowLeftCharID = GuestItems.None, m_nowRightCharID = GuestItems.None;
    /// <summary>
    /// Starts at 0 and is incremented before each lookup, so the first step shown is key 1.
    /// </summary>
    private int m_nNowScriptStep;
    /// <summary>
    /// One preloaded Spine model per speaker, built in PlayEventCut; C_9000 never gets an entry
    /// because ShowFriend draws it through the shared GameExtern Norma object instead.
    /// </summary>
    private Dictionary<GuestItems, Spine.Unity.SkeletonAnimation> m_dicFriends = new Dictionary<GuestItems, Spine.Unity.SkeletonAnimation>();

    public static ScenarioEventCutPlayer GetClass()
    {
        return s_instance;
    }

    private void OnDestroy()
    {
        m_textureStroyBg = null;
        m_dicFriends.Clear();
        m_dicScenarioScripts = null;
        s_instance = null;
    }

    void Awake()
    {
        s_instance = this;
        // Every path found below must exist under this object, since a missing child makes the
        // .gameObject access throw and leaves the remaining fields unset.
        m_panelStep_0       = transform.Find("PanelStep_0").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_BlackLine     = transform.Find("PanelStep_1_BlackLine").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_Bg = transform.Find("PanelStep_1_Bg").gameObject.GetComponent<UIPanel>();
        m_panelStep_1_Text  = transform.Find("PanelStep_1_Text").gameObject.GetComponent<UIPanel>();
        m_panelCharPosLeft  = transform.Find("CharPos/LeftPosChar").gameObject.GetComponent<UIPanel>();
        m_panelCharPosRight = transform.Find("CharPos/RightPosChar").gameObject.GetComponent<UIPanel>();
        m_panelCharFxPosLeft  = transform.Find("CharPos/LeftPosFx").gameObject.GetComponent<UIPanel>();
        m_panelCharFxPosRight = transform.Find("CharPos/RightPosFx").gameObject.GetComponent<UIPanel>();      
        m_widgetCharPos = transform.Find("CharPos").gameObject.GetComponent<UIWidget>();      
        m_scenarioEventCutTextBoxFriendRight    = transform.Find("PanelStep_1_Text/TextBox_Friend_Right").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxFriendLeft     = transform.Find("PanelStep_1_Text/TextBox_Friend_Left").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxNormaRight     = transform.Find("PanelStep_1_Text/TextBox_Norma_Right").gameObject.GetComponent<ScenarioEventCutTextBox>();
        m_scenarioEventCutTextBoxNormaLeft      = transform.Find("PanelStep_1_Text/TextBox_Norma_Left").gameObject.GetComponent<ScenarioEventCutTextBox>();
        // All four text boxes report their next button to NextScriptStep, so whichever box is
        // currently showing advances the script.
        m_scenarioEventCutTextBoxFriendRight.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxFriendLeft.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxNormaRight.m_nextFunc = this.NextScriptStep;
        m_scenarioEventCutTextBoxNormaLeft.m_nextFunc = this.NextScriptStep;

        m_labelEpisodeTitle = transform.Find("PanelStep_0/LabelEpisodeTitle").gameObject.GetComponent<UILabel>();
        m_labelStoryTitle   = transform.Find("PanelStep_0/LabelStoryTitle").gameObject.GetComponent<UILabel>();
        m_labelTouch        = transform.Find("PanelStep_0/LabelTouch").gameObject.GetComponent<UILabel>();
        m_btnTouch          = transform.Find("PanelStep_0/btnTouch").gameObject.GetComponent<UIButton>();
        m_btnSkip           = transform.Find("PanelStep_1_BlackLine/btn_skip").gameObject.GetComponent<UIButton>();

        m_labelEpisodeTitle.trueTypeFont = Config.Instance.FONT;
        m_labelStoryTitle.trueTypeFont   = Config.Instance.FONT;
        m_labelTouch.trueTypeFont        = Config.Instance.FONT;

        // NGUI's EventDelegate is bound here by target and method name, so OnBtnTouch and
        // OnBtnSkip must keep these exact names.
        EventDelegate onClickEvent = new EventDelegate(this, "OnBtnTouch");
        EventDelegate.Add(m_btnTouch.onClick, onClickEvent);
        onClickEvent = new EventDelegate(this, "OnBtnSkip");
        EventDelegate.Add(m_btnSkip.onClick, onClickEvent);

        m_textureStroyBg = transform.Find("PanelStep_1_Bg/TextureCutBg").gameObject.GetComponent<UITexture>();
    }
     
    void Start()
    {
        
    }
    void Update()
    {
        
    }

    /// <summary>
    /// Must run before any stage, since the stages, ShowStory and ShowTextBox all read the data,
    /// step dictionary and preloaded models stored here.
    /// </summary>
    public void PlayEventCut(EpisodeStruct episodeData, StoryStruct storyData, Dictionary<int, StoryScript> dicStroyScript)
    {
        m_episodeData = episodeData;
        m_storyData = storyData;
        m_dicScenarioScripts = dicStroyScript;

        m_labelEpisodeTitle.text = m_episodeData.Name;
        m_labelStoryTitle.text = m_storyData.Title;

        foreach(KeyValuePair<int, StoryScript> pair in m_dicScenarioScripts)
        {
            // Builds one model per distinct character: ContainsKey skips characters already loaded
            // for an earlier step, and C_9000 is left out because it has no model of its own.
            if (!pair.Value.CharID.ToString().Equals("C_9000") && !m_dicFriends.ContainsKey(pair.Value.CharID))
            {
                string strType = string.Empty;
                int nCharID = int.Parse(pair.Value.CharID.ToString().Replace("C_", string.Empty));
                if (nCharID >= 9000)
                {
                    strType = "secnario";
                }
                else
                {
                    strType = "customer";
                }

                // Loads Customer/<CharID>_Prefab from Resources. The copy takes the left panel's
                // layer, and each of its mesh renderers takes the panel's sorting order, so it
                // draws with the portrait panels. It starts inactive until ShowFriend places it in
                // a slot.
                GameObject objCharPrefab = UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("Customer/" + pair.Value.CharID.ToString() + "_Prefab")) as GameObject;
                objCharPrefab.transform.parent = m_widgetCharPos.transform;
                objCharPrefab.layer = m_panelCharPosLeft.gameObject.layer;
                MeshRenderer[] renderers = objCharPrefab.GetComponentsInChildren<MeshRenderer>();
                foreach (MeshRenderer renderer in renderers)
                {
                    renderer.sortingOrder = m_panelCharPosLeft.sortingOrder;
                }
                objCharPrefab.transform.localScale = new Vector3(1, 1, 1);
                objCharPrefab.transform.localPosition = Vector3.zero;
                MyAssetBundle.ChangeShader(objCharPrefab);
                objCharPrefab.gameObject.SetActive(false);
                m_dicFriends[pair.Value.CharID] = objCharPrefab.GetComponent<Spine.Unity.SkeletonAnimation>();
            }
        }

        // StartPlay runs 0.1 seconds later through Invoke, which is also bound by method name, and
        // starts the START stage as a coroutine.
        Invoke("StartPlay", 0.1f);
    }
    void StartPlay()
    {
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.START));
    }

    /// <summary>
    /// Runs one stage as a coroutine. The new stage is recorded before the first yield, so a second
    /// call for the same stage returns at once even while the first call is still waiting.
    /// </summary>
    public IEnumerator SetNowEventCutStep(EVENT_CUT_STEP step)
    {
        if (m_nowEventCutStep == step) yield break;
        
        m_nowEventCutStep = step;
        switch (m_nowEventCutStep)
        {
                case EVENT_CUT_STEP.NONE:
                    break;
                case EVENT_CUT_STEP.START:
                    // START: shows the title card with the skip and touch controls hidden. The
                    // touch control appears 4.5 seconds later: 2.5 seconds, then the title sound,
                    // then 2 seconds.
                    m_btnSkip.gameObject.SetActive(false);
                    m_panelStep_0.gameObject.SetActive(true);
                    ActiveTouchStepStart(false);
                    yield return new WaitForSeconds(2.5f);

                    Sound.Play(SND.SCENARO_TITLE_SND);
                    yield return new WaitForSeconds(2f);
                    ActiveTouchStepStart(true);

                    break;
            case EVENT_CUT_STEP.NORMAL:
                    // NORMAL: pauses the scene's own sound in the two world scenes and the
                    // circle-stage scene; RunDestory resumes it with the same scene test.
                    if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
                    {
                        WorldObjectManager.Instance.PauseSound();
                    }
                    else if (Extern.m_CurScene == SCENE.CIRCLE_STAGE)
                    {
                        CycleStageManager.Instance.PauseSound();
                    }
                    {
                        // Fades the title panel from alpha 1 to 0 over 0.5 seconds and removes the
                        // tween component after 1 second; the 0.6 second wait below lets the fade
                        // finish before the dialogue panels appear.
                        TweenAlpha ta = m_panelStep_0.gameObject.AddComponent<TweenAlpha>();
                        ta.from = 1f;
                        ta.to = 0f;
                        ta.duration = 0.5f;
                        ta.method = UITweener.Method.Linear;
                        Destroy(ta, 1f);
                    }
                    yield return new WaitForSeconds(0.6f);

                    m_panelStep_1_BlackLine.gameObject.SetActive(true);
                    m_panelStep_1_Bg.gameObject.SetActive(true);

                    yield return null;

                    // Shows step 1 (background and speaker) without its text. Its text box and the
                    // looping story music follow 2.5 seconds later, and the skip button first
                    // becomes visible at that point.
                    NextScriptStep();
                    yield return new WaitForSeconds(2.5f);

                    m_Bgm = Sound.Play(SND.SCENARI_STORYBGM_SND, true);
                    ShowTextBox();

                    break;
                // END: reached from the skip button or when NextScriptStep runs out of keys. It
                // hides skip, fades the text panel, plays the BackUp and BackDown position tweens
                // backwards with no delay, hides the portraits and Norma, then fades the whole
                // object. The waits add up to 2.7 seconds: 0.6 + 1.5 + 0.6.
                case EVENT_CUT_STEP.END:
                    m_btnSkip.gameObject.SetActive(false);
                    {
                        TweenAlpha ta = m_panelStep_1_Text.gameObject.AddComponent<TweenAlpha>();
                        ta.from = 1f;
                        ta.to = 0f;
                        ta.duration = 0.5f;
                        ta.method = UITweener.Method.Linear;
                        Destroy(ta, 1f);
                    }
                    yield return new WaitForSeconds(0.6f);

                    {
                        GameObject objBackUp = m_panelStep_1_BlackLine.transform.Find("BackUp").gameObject;
                        // BackUp and BackDown must already carry a TweenPosition, since
                        // GetComponent only looks one up and does not add it.
                        TweenPosition tp = objBackUp.gameObject.GetComponent<TweenPosition>();
                        tp.delay = 0f;
                        tp.PlayReverse();
                    }
                    {
                        GameObject objBackDown = m_panelStep_1_BlackLine.transform.Find("BackDown").gameObject;
                        TweenPosition tp = objBackDown.gameObject.GetComponent<TweenPosition>();
                        tp.delay = 0f;
                        tp.PlayReverse();
                    }
                    yield return new WaitForSeconds(1.5f);

                    m_widgetCharPos.gameObject.SetActive(false);
                    GameExtern.Instance.m_Norma.HideNorma();
                    {
                        TweenAlpha ta = this.gameObject.AddComponent<TweenAlpha>();
                        ta.from = 1f;
                        ta.to = 0f;
                        ta.duration = 0.5f;
                        ta.method = UITweener.Method.Linear;
                        Destroy(ta, 1f);
                    }
                    yield return new WaitForSeconds(0.6f);

                    // Only a story still marked NEW asks the server for its reward; any other
                    // status goes straight to teardown.
                    if (m_storyData.STATUS == StoryStatus.NEW)
                    {
                        SendScenarioRewardPacket(m_storyData.ID);
                    }
                    else
                    {
                        RunDestory();
                    }
                    
                    break;
            default:
                break;
        }
    }

    /// <summary>
    /// Common teardown for every exit path. It stops the story music if it was started, resumes the
    /// scene sound paused in NORMAL, and destroys this object, which also clears the singleton
    /// through OnDestroy.
    /// </summary>
    void RunDestory()
    {
        if (m_Bgm != null)
        {
            m_Bgm.Stop();
        }
        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            WorldObjectManager.Instance.ResumeSound();
        }
        else if (Extern.m_CurScene == SCENE.CIRCLE_STAGE)
        {
            CycleStageManager.Instance.ResumeSound();
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Builds a Request on a new GameObject carrying the session key and the story's enum name as
    /// text, then queues it on VirtualServer; RecvScenarioRewardPacket receives the reply.
    /// </summary>
    void SendScenarioRewardPacket(StoryTypes story)
    {
        ModelManager cModelGame = ModelManager.Instance;

        GameObject objRequest = new GameObject("Request");
        Request packet = objRequest.AddComponent<Request>();

        packet.JsonInsertString(cModelGame.GetSessionKey(), "session_key");
        packet.JsonInsertString(story.ToString(), "story");

        packet.DoneFun = RecvScenarioRewardPacket;
        packet.m_nCmd = Cmds.SCENARIO_REWARD;

        VirtualServer.Instance.PushPacket(packet);
    }
    /// <summary>
    /// On error it goes straight to teardown. On success it refreshes the episode slot and any open
    /// album or visitor new-marks, and opens the photo player when the story has a full
    /// illustration. It then either sends the social request or tears down, depending on
    /// isPostSend.
    /// </summary>
    void RecvScenarioRewardPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.NONE)
        {
            RunDestory();
            return;
        }

        EpisodePopup.Instance.RefreshCurentSlotData(m_storyData);
        if(PhotoPopup.IsCreatedInstance())
        {
            PhotoPopup.Instance.RefreshPhotoSlot();
        }
        if(WorldMenuUI.IsCreatedInstance())
        {
            WorldMenuUI.Instance.RefreshAlbumNewMark();
        }
        if (StageMenuUI.IsCreatedInstance())
        {
            StageMenuUI.Instance.RefreshVisitorNewMark();
        }
        if (m_storyData.IllustFull.Length > 0)
        {
            // The photo player is parented under the scene's "UI Root" with unit scale and zero
            // position, then handed this story through ScenarioPhotoPlayer.GetClass().
            GameObject objJukebox = GameObject.Instantiate(Resources.Load("Over100/StageUI/ScenarioPhotoPlayer")) as GameObject;
            GameObject UIRoot = GameObject.Find("UI Root");
            objJukebox.transform.parent = UIRoot.transform;
            objJukebox.transform.localScale = new Vector3(1, 1, 1);
            objJukebox.transform.localPosition = Vector3.zero;
            ScenarioPhotoPlayer.GetClass().SetStageData(m_storyData);
        }
        // Only an isPostSend value of exactly 1 leads to the social request; any other value ends
        // the cutscene here.
        if (response["isPostSend"].AsInt == 1)
        {
            SendSocialPacket();
        }
        else
        {
            RunDestory();
        }
    }

    /// <summary>
    /// Sends the player's Facebook ID with the session key under the social command;
    /// RecvSocialPacket handles the reply.
    /// </summary>
    void SendSocialPacket()
    {
        ModelManager cModelGame = ModelManager.Instance;

        GameObject objRequest = new GameObject("Request");
        Request packet = objRequest.AddComponent<Request>();

        packet.JsonInsertString(cModelGame.GetSessionKey(), "session_key");
        packet.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");

        packet.DoneFun = RecvSocialPacket;
        packet.m_nCmd = Cmds.SOCIAL;

        VirtualServer.Instance.PushPacket(packet);
    }
    /// <summary>
    /// On success it shows a three-second toast, loads the gift post list into the mail manager,
    /// refreshes the new-mail mark in world scenes when the world menu exists, and tears down. On
    /// error it tears down without any of that.
    /// </summary>
    void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.NONE)
        {
            RunDestory();
            return;
        }

        DefaultToast.Instance.Init(Extern.GetMsg("STORY_KEYWORD_0052"), 3, 0, 0);

        OperaterMailManager.Instance.Init(response["gift"]["post_list"].AsArray);
        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            if (WorldMenuUI.IsCreatedInstance())
            {
                WorldMenuUI.Instance.CheckNewMail();
            }
        }
       
        RunDestory();
    }

    /// <summary>
    /// Advances to the next numbered step. Keys must run consecutively from 1: with keys 1, 2 and
    /// 4, the cut ends after step 2. Step 1 gets no text box here because the NORMAL stage shows it
    /// after its delay; later steps show theirs at once.
    /// </summary>
    void NextScriptStep()
    {
        ++m_nNowScriptStep;
        if (m_dicScenarioScripts.ContainsKey(m_nNowScriptStep))
        {
            ShowStory(m_dicScenarioScripts[m_nNowScriptStep]);
            if (m_nNowScriptStep > 1)
            {
                ShowTextBox();
            }
        }
        else
        {
            StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.END));
        }
    }

    private void ShowStory(StoryScript storyScript)
    {
        // Retires the previous speaker unless that step is marked Stay, so a Stay speaker keeps
        // its slot beside the next one. Pos 0 means the left slot and any other Pos the right.
        if (m_nowStoryScript != null && !m_nowStoryScript.Stay)
        {
            if (m_nowStoryScript.Pos == 0)
            {
                ShowFriend(m_nowStoryScript.CharID, false, true);
                m_nowLeftCharID = GuestItems.None;
            }
            else
            {
                ShowFriend(m_nowStoryScript.CharID, false, false);
                m_nowRightCharID = GuestItems.None;
            }
        }
        m_nowStoryScript = storyScript;
        // The background is reloaded only when the current texture's name differs from the step's
        // Background, so consecutive steps with the same background keep the loaded texture.
        if (m_textureStroyBg.mainTexture != null)
        {
            if (!m_textureStroyBg.mainTexture.name.Equals(m_nowStoryScript.Background))
            {
                m_textureStroyBg.mainTexture = MyAssetBundle.LoadTexture("secnario", m_nowStoryScript.Background);
            }
        }
        else
        {
            m_textureStroyBg.mainTexture = MyAssetBundle.LoadTexture("secnario", m_nowStoryScript.Background);
        }
        if (m_nowStoryScript.Pos == 0)
        {
            ShowFriend(storyScript.CharID, true, true);
        }
        else
        {
            ShowFriend(storyScript.CharID, true, false);
        }
    }

    /// <summary>
    /// Shows or hides one speaker in one slot. When showing, a different character already in that
    /// slot is hidden first with a non-showing call, which cannot recurse further. C_9000 is drawn
    /// with the shared Norma object, placed at the slot panel's position raised by 135 on y, with a
    /// motion picked from the step's face type (NONE for types not listed). Other characters reuse
    /// their preloaded model.
    /// </summary>
    private void ShowFriend(GuestItems id, bool bShow, bool bLeft)
    {
        if (bShow)
        {
            if (bLeft)
            {
                if (m_nowLeftCharID != id)
                {
                    ShowFriend(m_nowLeftCharID, false, true);
                }
            }
            else
            {
                if (m_nowRightCharID != id)
                {
                    ShowFriend(m_nowRightCharID, false, false);
                }
            }
        }

        if (id == GuestItems.C_9000)
        {
            if (bShow)
            {
                DIR nWho = DIR.NONE;
                Vector3 pos = Vector3.zero;
                if (bLeft)
                {
                    nWho = DIR.LEFT;
                    
                    pos = m_panelCharPosLeft.transform.localPosition;
                    pos.y += (135);
                }
                else 
                {
                    nWho = DIR.RIGHT;

                    pos = m_panelCharPosRight.transform.localPosition;
                    pos.y += (135);

                }
                GameObject UIRoot = GameObject.Find("UI Root");
                GameExtern.Instance.m_Norma.ShowNorma(pos, nWho, m_panelCharPosLeft.sortingOrder, UIRoot.transform);
                NORMA_MOTION nNormaMotion = NORMA_MOTION.NONE;
                switch (m_nowStoryScript.GuestFaceType)
                {
                    case GuestFaceTypes.idle:       nNormaMotion = NORMA_MOTION.IDLE; break;
                    case GuestFaceTypes.pokerface:  nNormaMotion = NORMA_MOTION.POKERFACE; break;
                    case GuestFaceTypes.star2:      nNormaMotion = NORMA_MOTION.STAR_2; break;
                    case GuestFaceTypes.angry:      nNormaMotion = NORMA_MOTION.ANGRY; break;
                    case GuestFaceTypes.cry:        nNormaMotion = NORMA_MOTION.CRY; break;
                    case GuestFaceTypes.surprised:  nNormaMotion = NORMA_MOTION.SURSPISE; break;
                }
                GameExtern.Instance.m_Norma.SetNormaMotion(nNormaMotion, true);
            }
            else
            {
                GameExtern.Instance.m_Norma.HideNorma();
            }
        }
        else 
        {
            // A character with no preloaded model, including None for an empty slot, returns here,
            // so the slot id at the end is not updated for it.
            if (!m_dicFriends.ContainsKey(id)) return;

            if (bShow)
            {
                Transform parent = null;
                if (bLeft)
                {
                    parent = m_panelCharPosLeft.transform;
                }
                else
                {
                    parent = m_panelCharPosRight.transform;
                }

                m_dicFriends[id].transform.parent = parent;
                m_dicFriends[id].transform.localPosition = Vector3.zero;
                // The right slot keeps the model's own facing; the left slot turns it 180 degrees
                // around Y so it faces the other way.
                if (!bLeft)
                {
                    m_dicFriends[id].transform.localRotation = Quaternion.identity;
                }
                else
                {
                    m_dicFriends[id].transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
                }
                m_dicFriends[id].transform.localScale = new Vector3(1, 1, 1);
                
                m_dicFriends[id].gameObject.SetActive(true);
                // The face animation is restarted from the setup pose only when track 0 is empty
                // or is playing a different animation, so consecutive steps with the same
                // GuestFaceID keep the running loop.
                if (m_dicFriends[id].state.GetCurrent(0) != null)
                {
                    if (m_dicFriends[id].state.GetCurrent(0).Animation.Name != m_nowStoryScript.GuestFaceID)
                    {
                        m_dicFriends[id].skeleton.SetToSetupPose();
                        m_dicFriends[id].state.ClearTrack(0);
                        m_dicFriends[id].state.SetAnimation(0, m_nowStoryScript.GuestFaceID, true);
                    }
                }
                else
                {
                    m_dicFriends[id].skeleton.SetToSetupPose();
                    m_dicFriends[id].state.ClearTrack(0);
                    m_dicFriends[id].state.SetAnimation(0, m_nowStoryScript.GuestFaceID, true);
                }
            }
            else
            {
                // Hiding only deactivates the model; it stays parented to whichever slot showed it
                // last.
                m_dicFriends[id].gameObject.SetActive(false);
            }
        }

        // Slot ids change here only when showing; ShowStory resets a slot to None when it retires
        // a speaker.
        if (bShow)
        {
            if (bLeft)
            {
                m_nowLeftCharID = id;
            }
            else
            {
                m_nowRightCharID = id;
            }
        }
    }

    /// <summary>
    /// Shows the skip button and text panel, hides all four boxes, then starts the one matching the
    /// current step: Norma boxes for C_9000, friend boxes otherwise, left for Pos 0 and right for
    /// any other Pos. The speaker name comes from JsonParse's item info for the step's CharID.
    /// </summary>
    private void ShowTextBox()
    {
        m_btnSkip.gameObject.SetActive(true);
        m_panelStep_1_Text.gameObject.SetActive(true);
        m_scenarioEventCutTextBoxFriendRight.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxFriendLeft.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxNormaRight.gameObject.SetActive(false);
        m_scenarioEventCutTextBoxNormaLeft.gameObject.SetActive(false);
        GuestStruct guestData = JsonParse.Instance.GetItemInfo(m_nowStoryScript.CharID);
        if (m_nowStoryScript.CharID == GuestItems.C_9000)
        {
            if (m_nowStoryScript.Pos == 0)
            {
                m_scenarioEventCutTextBoxNormaLeft.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxNormaLeft.gameObject.SetActive(true);
            }
            else
            {
                m_scenarioEventCutTextBoxNormaRight.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxNormaRight.gameObject.SetActive(true);
            }
        }
        else
        {           
            if (m_nowStoryScript.Pos == 0)
            {
                m_scenarioEventCutTextBoxFriendLeft.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxFriendLeft.gameObject.SetActive(true);
            }
            else
            {
                m_scenarioEventCutTextBoxFriendRight.PlayText(guestData.Name, m_nowStoryScript.Text);
                m_scenarioEventCutTextBoxFriendRight.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Jumps to END from any point after the skip button has appeared; another press does nothing
    /// once END is set.
    /// </summary>
    void OnBtnSkip()
    {
        Sound.Play(SND.SELECT_BT_SND);
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.END));
    }

    //step_start
    public UILabel m_labelEpisodeTitle, m_labelStoryTitle, m_labelTouch;
    public UIButton m_btnTouch;
    public BlinkGameObject m_objBlinkTouch;

    /// <summary>
    /// Toggles the touch button and its label together; OnBtnTouch hides them, so the title card
    /// can be tapped only once.
    /// </summary>
    void ActiveTouchStepStart(bool bActive)
    {
        m_btnTouch.gameObject.SetActive(bActive);
        m_labelTouch.gameObject.SetActive(bActive);
    }

    void OnBtnTouch()
    {
        Sound.Play(SND.SELECT_BT_SND);
        ActiveTouchStepStart(false);
        StartCoroutine(SetNowEventCutStep(EVENT_CUT_STEP.NORMAL));
    }
}
