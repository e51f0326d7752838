/*
 * Builds the episode browser: a scrolling row of visitors, a list of episodes for the chosen
 * visitor, and a list of stories for the chosen episode. Init orders the visitors, instantiates
 * the popup prefab and starts CreateScroll, which adds one visitor cell per frame and then selects
 * the first one. Each selection swaps the displayed character and rebuilds the episode slots. The
 * first episode slot is then selected, and through SetNowEpisodeMainSlotIndex that rebuilds the
 * story slots. curSelectedVisitorItem and m_nNowSelectEpisodeSlotIndex are the shared state every
 * rebuild and hint lookup reads.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// Episodeのチャプタ
public class EpisodePopup : MonoBehaviour
{
    /// <summary>
    /// Cleared in OnDestroy, so the next Instance access searches the scene again instead of
    /// returning a destroyed component.
    /// </summary>
    private static EpisodePopup _instance = null;

    private GameObject objPrefab = null;
    private GameObject objVisitor = null;
    private UIPanel _UIPanel = null;
    private UIWidget widgetBg = null;

    // visitors scroll
    private UIScrollView _UIScrollViewForVisitor = null;
    private UIGrid _UIGridForVisitor = null;
    private UIPanel _ScrollViewUIPanelForVisitor = null;
    private Vector3 selectedVisitorPos;
    private string curSelectVisitorID = null;
    private GuestItems curSelectedVisitorItem;
    private GameObject spriteSelectArrow = null;
    private float showMentTime;
    private Spine.Unity.SkeletonAnimation skelaniBook = null;
    private GameObject objVisitorCell = null;
    private int curCellCount;
    private int maxCellCount;
    private readonly List<GuestItems> m_listCharsForSort = new List<GuestItems>();

    /// <summary>
    /// Lazy singleton: an existing EpisodePopup in the scene is reused, and a new GameObject
    /// carrying one is created only when none is found.
    /// </summary>
    public static EpisodePopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(EpisodePopup)) as EpisodePopup;
                if (!_instance)
                {
                    GameObject obj = new GameObject("EpisodePopup");
                    _instance = obj.AddComponent(typeof(EpisodePopup)) as EpisodePopup;
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;

        m_listEpisodeVisitorSlot.Clear();

        objPrefab = null;
        objVisitor = null;

        objVisitorCell = null;

        m_listCharsForSort.Clear();
    }

    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }
        else
        {
            return true;
        }
    }


    /// <summary>
    /// Must run before any other member, because it creates the prefab and loads every slot prefab
    /// that the coroutines instantiate.
    /// </summary>
    public GameObject Init(Transform ScenarioPanel)
    {
        // 新しいストーリーのあるキャラを先に並べる
        for (int i = 0; i < ModelManager.Instance.GetScenarioData().GetChars().Count; i++)
        {
            if (ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(ModelManager.Instance.GetScenarioData().GetChars()[i]))
            {
                m_listCharsForSort.Add(ModelManager.Instance.GetScenarioData().GetChars()[i]);
            }
        }

        // The second pass appends the chars without a new story, so each group keeps the GetChars
        // order. For example, chars A, B, C with only B new give B, A, C.
        for (int i = 0; i < ModelManager.Instance.GetScenarioData().GetChars().Count; i++)
        {
            if (!ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(ModelManager.Instance.GetScenarioData().GetChars()[i]))
            {
                m_listCharsForSort.Add(ModelManager.Instance.GetScenarioData().GetChars()[i]);
            }
        }

        CreatePopup();
        // CreatePopup parents the prefab under UI Root first. Assigning transform.parent keeps the
        // world position, so the scale is set back to 1 after moving it under ScenarioPanel.
        objPrefab.transform.parent = ScenarioPanel;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        objVisitorCell = MyAssetBundle.LoadPrefab("secnario", "EpisodeVisitorSlot");
        curCellCount = 0;
        // CreateScroll builds cells for indices 0 to maxCellCount - 1, one per recursion level.
        maxCellCount = m_listCharsForSort.Count;

        m_objPrefabEpisodeMainSlot = MyAssetBundle.LoadPrefab("secnario", "EpisodeMainSlot");
        m_objPrefabEpisodeSubSlot = MyAssetBundle.LoadPrefab("secnario", "EpisodeSubSlot");

        StartCoroutine(CreateScroll());

        return gameObject;
    }

    public void Show()
    {
        if (objPrefab != null)
        {
            objPrefab.SetActive(true);
        }
    }

    public void Hide()
    {
        if (objPrefab != null)
        {
            objPrefab.SetActive(false);
        }
    }

    /// <summary>
    /// Looks up every widget by a fixed path in the EpisodePopup prefab, so the prefab hierarchy
    /// has to keep these names.
    /// </summary>
    void CreatePopup()
    {
        objPrefab = Instantiate(MyAssetBundle.LoadPrefab("secnario", "EpisodePopup")) as GameObject;
        GameObject parent = GameObject.Find("UI Root");
        objPrefab.transform.parent = parent.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        objPrefab.transform.localPosition = new Vector3(0, -110f, 0);


        _UIPanel = objPrefab.GetComponent<UIPanel>();

        // visitors scroll
        _UIScrollViewForVisitor = objPrefab.transform.Find("Bg/ScrollViewVisitor").gameObject.GetComponent<UIScrollView>();
        _UIGridForVisitor = _UIScrollViewForVisitor.transform.Find("GridVisitor").gameObject.GetComponent<UIGrid>();
        _ScrollViewUIPanelForVisitor = _UIScrollViewForVisitor.GetComponent<UIPanel>();

        // An empty marker in the prefab whose local position is reused as the spot for every
        // visitor character that ClickVisitor spawns.
        selectedVisitorPos = objPrefab.transform.Find("VisitorPos").transform.localPosition;
        skelaniBook = null;

        //------------------滑动主剧组------------------
        m_UIScrollViewForMain = objPrefab.transform.Find("EpisodeMainScrollView").gameObject.GetComponent<UIScrollView>();
        m_UIGridForMain = objPrefab.transform.Find("EpisodeMainScrollView/Grid").gameObject.GetComponent<UIGrid>();
        m_ScrollViewUIPanelForMain = m_UIScrollViewForMain.GetComponent<UIPanel>();

        m_UIScrollViewForSub = objPrefab.transform.Find("EpisodeSubScrollView").gameObject.GetComponent<UIScrollView>();
        m_UIGridForSub = objPrefab.transform.Find("EpisodeSubScrollView/Grid").gameObject.GetComponent<UIGrid>();
        m_ScrollViewUIPanelForSub = m_UIScrollViewForSub.GetComponent<UIPanel>();

        //------------------提示------------------

        m_hintMsg = objPrefab.transform.Find("VisitorPos/Panel/EpisodeHint").gameObject.GetComponent<EpisodeHintMsg>();
        m_hintMsg.gameObject.SetActive(false);

        // At first the arrow sits under Bg/Panel rather than a cell. ClickVisitor uses that to
        // tell that no earlier cell needs restoring.
        spriteSelectArrow = objPrefab.transform.Find("Bg/Panel/SpriteSelectArrow").gameObject;
        spriteSelectArrow.gameObject.SetActive(true);

    }

    /// <summary>
    /// Builds one cell, then recurses for the next index and waits for the nested coroutine. With 3
    /// chars the levels handle indices 0, 1 and 2 in order.
    /// </summary>
    IEnumerator CreateScroll()
    {
        var load = CreateCell(curCellCount);
        yield return load;
        if (curCellCount < maxCellCount - 1)
        {
            curCellCount++;
            yield return StartCoroutine(CreateScroll());
        }

        // 默认首次打开客人第一个
        {
            // This block runs once per recursion level as each level unwinds. Only the first call
            // changes anything, because ClickVisitor returns early when the same visitor is
            // already selected.
            GuestItems charName = m_listCharsForSort[0];
            GameObject firstVisitorCell = objPrefab.transform.Find("Bg/ScrollViewVisitor/GridVisitor/cell_" + charName.ToString()).gameObject;
            ClickVisitor(firstVisitorCell);
        }
    }

    /// <summary>
    /// Cells are named cell_ plus the char's enum name. ClickVisitor and CreateScroll parse or find
    /// cells by that name.
    /// </summary>
    bool CreateCell(int Index)
    {
        if (Index >= m_listCharsForSort.Count)
            return true;

        GuestItems chars = m_listCharsForSort[Index];

        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(chars);
        GameObject obj = Instantiate(objVisitorCell) as GameObject;
        obj.name = "cell_" + chars.ToString();
        obj.transform.parent = _UIGridForVisitor.gameObject.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);
        UISprite sprite = obj.GetComponent<EpisodeVisitorSlot>().m_spr;
        sprite.alpha = cellDefaultAlpha;// 默认不选中透明度
        sprite.spriteName = chars.ToString();
        UIButton _UIButton = obj.GetComponent<UIButton>();
        // The cell object itself is passed as the GameObject parameter, so one ClickVisitor method
        // serves every cell.
        EventDelegate _UIButtonOnClickEvent = new EventDelegate(this, "ClickVisitor");
        _UIButtonOnClickEvent.parameters[0] = new EventDelegate.Parameter();
        _UIButtonOnClickEvent.parameters[0].obj = obj;
        _UIButtonOnClickEvent.parameters[0].expectedType = typeof(GameObject);
        EventDelegate.Add(_UIButton.onClick, _UIButtonOnClickEvent);

        EpisodeVisitorSlot _slot = obj.GetComponent<EpisodeVisitorSlot>();
        _slot.SetSlotInfo(chars, ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(chars));

        m_listEpisodeVisitorSlot.Add(_slot);

        _UIGridForVisitor.Reposition();
        _ScrollViewUIPanelForVisitor.Refresh();

        return true;
    }

    /// <summary>
    /// Unselected cells are drawn at 130x130 and half alpha, and the focused cell at 150x150 and
    /// full alpha.
    /// </summary>
    private const float cellDefaultAlpha = 0.5f;
    private const float cellFocusAlpha = 1;
    private readonly Vector2 cellDefaultSize = new Vector2(130f, 130f);
    private readonly Vector2 cellFocusSize = new Vector2(150f, 150f);
    /// <summary>
    /// Removing the cell_ prefix gives the char name, which both detects a repeat click and names
    /// the Resources prefab Customer/&lt;name&gt;_Prefab.
    /// </summary>
    void ClickVisitor(GameObject cellObj)
    {
        string cellCharType = cellObj.name.Replace("cell_", string.Empty);
        if (cellCharType.Equals(curSelectVisitorID))
            return;

        // close last select
        if (spriteSelectArrow.transform.parent.name.Contains("cell_"))
        {
            // The previously focused cell is found through the arrow's parent chain, so the arrow
            // must be moved only here.
            UISprite selectCellSprite = NGUITools.FindInParents<EpisodeVisitorSlot>(spriteSelectArrow).m_spr;
            selectCellSprite.width = (int)cellDefaultSize.x;
            selectCellSprite.height = (int)cellDefaultSize.y;
            selectCellSprite.alpha = cellDefaultAlpha;
        }

        // open current select
        spriteSelectArrow.transform.parent = cellObj.transform;
        // The arrow is reparented onto the new cell and placed 80 units above its centre.
        // MarkParentAsChanged lets NGUI pick up the new parent panel.
        spriteSelectArrow.transform.localPosition = Vector3.up * 80;          
        UISprite curSelectCellSprite = cellObj.GetComponent<EpisodeVisitorSlot>().m_spr;
        curSelectCellSprite.width = (int)cellFocusSize.x;
        curSelectCellSprite.height = (int)cellFocusSize.y;
        curSelectCellSprite.alpha = cellFocusAlpha;
        NGUITools.MarkParentAsChanged(spriteSelectArrow);

        curSelectVisitorID = cellCharType;
        curSelectedVisitorItem = cellObj.GetComponent<EpisodeVisitorSlot>().m_charID;

        // Only one visitor character exists at a time; the previous one is destroyed before the
        // new one is loaded.
        Destroy(objVisitor);
        objVisitor = Instantiate(Resources.Load("Customer/" + cellCharType + "_Prefab")) as GameObject;

        objVisitor.transform.parent = objPrefab.transform;
        objVisitor.gameObject.layer = objPrefab.layer;
        MeshRenderer[] renderVisitor = objVisitor.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshR in renderVisitor)
        {
            // Placing the Spine meshes 3 above the popup panel's sorting order keeps the character
            // drawn in front of the panel's widgets.
            meshR.sortingOrder = _UIPanel.sortingOrder + 3;
        }

        objVisitor.transform.localScale = Vector3.one;
        objVisitor.transform.localPosition = selectedVisitorPos;
        objVisitor.GetComponent<Spine.Unity.SkeletonAnimation>().state.SetAnimation(0, "wait_0", true);

        // Only the first visitor selection after creation also plays the album sound. Both
        // branches then rebuild the episode slots.
        if (m_bFirstStart == true)
        {
            m_bFirstStart = false;

            CompleteBookOpen();

            Sound.Play(SND.SCENARI_ALBUM_SND, false);
        }
        else
        {
            CompleteBookOpen();
        }

        Sound.Play(SND.SELECT_BT_SND, false);
    }

    /// <summary>
    /// The visitor, the popup prefab and this component's own GameObject are destroyed; the last
    /// also triggers OnDestroy, which clears the singleton.
    /// </summary>
    public void Release()
    {
        if (objVisitor != null)
        {
            Destroy(objVisitor);
        }
        Destroy(objPrefab);
        Destroy(gameObject);

        objVisitor = null;
        objPrefab = null;
    }

    private bool m_bFirstStart = true;
    private readonly List<EpisodeVisitorSlot> m_listEpisodeVisitorSlot = new List<EpisodeVisitorSlot>();
    void CompleteBookOpen()
    {
        StartCoroutine(CreateAllEpisodeMainSlots());
    }

    /// <summary>
    /// Called after a story's data changes. It refreshes the new-story marks on the scenario popup
    /// and on the current visitor's cell, then the matching story slots.
    /// </summary>
    public void RefreshCurentSlotData(StoryStruct storyData)
    {
        ScenarioPopup.Instance.RefreshEpisodeNewMark();

        bool bNewStory = ModelManager.Instance.GetScenarioData().CheckNewStoryForChar(curSelectedVisitorItem);

        // 人物区を更新する
        EpisodeVisitorSlot pSlot = null;
        for (int i = 0; i < m_listEpisodeVisitorSlot.Count; i++)
        {
            if (m_listEpisodeVisitorSlot[i].m_charID == curSelectedVisitorItem)
            {
                pSlot = m_listEpisodeVisitorSlot[i];
                break;
            }
        }

        pSlot.SetSlotInfo(pSlot.m_charID, bNewStory);

        // Storyを更新する
        for (int i = 0; i < m_listEpisodeSubList.Count; i++)
        {
            // Slots are matched by == against the given story, and each match is refilled with its
            // own index kept.
            if (m_listEpisodeSubList[i].m_storyData == storyData)
            {
                m_listEpisodeSubList[i].SetSlotInfo(m_listEpisodeSubList[i].m_nIndex, storyData);
            }
        }
    }

    // Episode MainSlots
    private UnityEngine.Object m_objPrefabEpisodeMainSlot = null;
    private UIScrollView m_UIScrollViewForMain = null;
    private UIGrid m_UIGridForMain = null;
    private UIPanel m_ScrollViewUIPanelForMain = null;

    /// <summary>
    /// -1 means no episode is selected, so the next SetNowEpisodeMainSlotIndex call with any real
    /// index always triggers a rebuild.
    /// </summary>
    private int m_nNowSelectEpisodeSlotIndex = -1;
    public EpisodeStruct m_nowSelectEpisodeData = null;

    private readonly List<EpisodeMainSlot> m_listEpisodeMainList = new List<EpisodeMainSlot>();
    /// <summary>
    /// Shows the loading indicator for the whole rebuild. It removes the old slots, then creates
    /// one slot per episode of the current visitor plus a trailing placeholder, and finally selects
    /// the first slot.
    /// </summary>
    IEnumerator CreateAllEpisodeMainSlots()
    {
        ScenarioPopup.Instance.AssetLoading();


        // Resetting here makes selecting slot 0 of a newly chosen visitor rebuild the story list,
        // even if slot 0 was selected for the previous visitor.
        m_nNowSelectEpisodeSlotIndex = -1;
        m_nowSelectEpisodeData = null;

        // Old slots are destroyed one at a time, with a 0.01 second wait and a grid reposition
        // after each.
        for (int i = 0; i < m_listEpisodeMainList.Count; i++)
        {
            Destroy(m_listEpisodeMainList[i].gameObject);
            m_UIGridForMain.Reposition();
            m_ScrollViewUIPanelForMain.Refresh();
            yield return new WaitForSeconds(0.01f);
        }

        m_listEpisodeMainList.Clear();


        GuestItems pChar = curSelectedVisitorItem;
        List<EpisodeStruct> listEpisodeData = ModelManager.Instance.GetScenarioData().GetEpisodes(pChar);
        for (int i = 0; i < listEpisodeData.Count; i++)
        {
            yield return StartCoroutine(CreateEpisodeMainSlot(i, listEpisodeData[i]));
        }


        // The placeholder gets index Count; for example, 3 episodes give slots episode_0 to
        // episode_2 plus episode_3 showing the next-episode message.
        yield return StartCoroutine(CreateEpisodeMainSlot(listEpisodeData.Count, null));



        m_UIGridForMain.Reposition();
        m_ScrollViewUIPanelForMain.Refresh();


        if (m_listEpisodeMainList.Count > 0)
        {
            // SetSelect(true) on slot 0 calls back into SetNowEpisodeMainSlotIndex(0), which
            // starts the story list rebuild.
            m_listEpisodeMainList[0].SetSelect(true);
        }

        ScenarioPopup.Instance.DeleteAssetLoading();
    }

    /// <summary>
    /// Each slot is added to the list in creation order, so its index equals its list position.
    /// </summary>
    public IEnumerator CreateEpisodeMainSlot(int nEpisodeIndex, EpisodeStruct episode)
    {
        GameObject objSlot = Instantiate(m_objPrefabEpisodeMainSlot) as GameObject;
        EpisodeMainSlot mainSlot = objSlot.GetComponent<EpisodeMainSlot>();

        objSlot.name = "episode_" + nEpisodeIndex.ToString();
        objSlot.transform.parent = m_UIGridForMain.gameObject.transform;
        objSlot.transform.localScale = new Vector3(1, 1, 1);

        mainSlot.SetSlotInfo(nEpisodeIndex, episode);
        mainSlot.SetSelect(false);
        m_listEpisodeMainList.Add(mainSlot);

        m_UIGridForMain.Reposition();
        m_ScrollViewUIPanelForMain.Refresh();

        yield return null;
    }

    /// <summary>
    /// Repeated calls with the current index are ignored, so clicking the already selected episode
    /// does not rebuild its stories.
    /// </summary>
    public void SetNowEpisodeMainSlotIndex(int nSlotIndex)
    {
        if (m_nNowSelectEpisodeSlotIndex == nSlotIndex)
        {
            return;
        }

        m_nNowSelectEpisodeSlotIndex = nSlotIndex;
        // The slot index is used directly as a list position, which relies on slots being added in
        // index order.
        m_nowSelectEpisodeData = m_listEpisodeMainList[nSlotIndex].m_episodeData;

        StartCoroutine(CreateAllEpisodeSubSlots(m_nNowSelectEpisodeSlotIndex));
    }

    private readonly List<EpisodeSubSlot> m_listEpisodeSubList = new List<EpisodeSubSlot>();
    // Episode SubSlots
    private UnityEngine.Object m_objPrefabEpisodeSubSlot = null;
    private UIScrollView m_UIScrollViewForSub = null;
    private UIGrid m_UIGridForSub = null;
    private UIPanel m_ScrollViewUIPanelForSub = null;

    /// <summary>
    /// The scroll view is reset to its start, and the old story slots are destroyed one per frame.
    /// The stories of the episode at nEpisodeIndex in the visitor's episode list are then created
    /// one per frame.
    /// </summary>
    IEnumerator CreateAllEpisodeSubSlots(int nEpisodeIndex)
    {
        m_UIScrollViewForSub.ResetPosition();
        for (int i = 0; i < m_listEpisodeSubList.Count; i++)
        {
            Destroy(m_listEpisodeSubList[i].gameObject);
            yield return null;
        }
        m_listEpisodeSubList.Clear();


        GuestItems pChar = curSelectedVisitorItem;
        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(pChar);
        // The episode is looked up again from ModelManager by position, so it must be in the same
        // order as the main slots.
        List<StoryStruct> listStory = ModelManager.Instance.GetScenarioData().GetStory(listEpisode[nEpisodeIndex].ID);
        for (int i = 0; i < listStory.Count; i++)
        {
            yield return StartCoroutine(CreateEpisodeSubSlot(i, listStory[i]));
        }


        yield return null;

        m_UIGridForSub.Reposition();
        m_ScrollViewUIPanelForSub.Refresh();
    }

    public IEnumerator CreateEpisodeSubSlot(int nStroyIndex, StoryStruct storyData)
    {
        GameObject objSlot = Instantiate(m_objPrefabEpisodeSubSlot) as GameObject;
        EpisodeSubSlot subSlot = objSlot.GetComponent<EpisodeSubSlot>();

        // Story slots are named by story ID rather than by position.
        objSlot.name = "episode_story_" + storyData.ID.ToString();
        objSlot.transform.parent = m_UIGridForSub.gameObject.transform;
        objSlot.transform.localScale = new Vector3(1, 1, 1);

        subSlot.SetSlotInfo(nStroyIndex, storyData);
        m_listEpisodeSubList.Add(subSlot);

        m_UIGridForSub.Reposition();
        m_ScrollViewUIPanelForSub.Refresh();

        yield return null;
    }

    // Mark
    EpisodeHintMsg m_hintMsg = null;
    /// <summary>
    /// nStoryIndex is a position in the stories of the selected episode, in the same order used to
    /// create the story slots.
    /// </summary>
    public void ShowHintMsg(int nStoryIndex)
    {
        GuestItems pChar = curSelectedVisitorItem;
        List<EpisodeStruct> listEpisode = ModelManager.Instance.GetScenarioData().GetEpisodes(pChar);
        List<StoryStruct> listStory = ModelManager.Instance.GetScenarioData().GetStory(listEpisode[m_nNowSelectEpisodeSlotIndex].ID);


        string strMarkMsg = string.Empty;
        bool bHavePreStory = false;
        if (listStory[nStoryIndex].STATUS == StoryStatus.NONE)
        {
            // Both ST_0000 and 0 count as having no previous story. In that case the message stays
            // empty and bHavePreStory stays false.
            if (listStory[nStoryIndex].PrevStroy != StoryTypes.ST_0000 && listStory[nStoryIndex].PrevStroy != 0)
            {
                StoryStruct preStoryData = ModelManager.Instance.GetScenarioData().GetStoryStruct(listStory[nStoryIndex].PrevStroy);
                if (preStoryData != null)
                {
                    strMarkMsg += Extern.GetMsg("STORY_KEYWORD_0054");
                    strMarkMsg += "\n";
                    strMarkMsg += preStoryData.Title;

                    GuestItems curStoryGuestEnum = ModelManager.Instance.GetScenarioData().GetGuestIDForStoryType(listStory[nStoryIndex].ID);
                    GuestItems preStoryGuestEnum = ModelManager.Instance.GetScenarioData().GetGuestIDForStoryType(preStoryData.ID);
                    // The previous story's guest name is added only when it belongs to a different
                    // guest than the current story.
                    if (curStoryGuestEnum != preStoryGuestEnum)
                    {
                        GuestStruct pInfo = JsonParse.Instance.GetItemInfo(preStoryGuestEnum);

                        strMarkMsg += "\n";
                        strMarkMsg += "\n";
                        // NGUI colour markup: the text between [FF0000] and [-] is drawn in red.
                        strMarkMsg += "[FF0000]" + pInfo.Name + "[-]";
                    }

                    bHavePreStory = true;
                }
            }
        }
        else
        {
            // For any status other than NONE, the story's OpenTip text is shown, and bHavePreStory
            // is false.
            strMarkMsg += listStory[nStoryIndex].OpenTip;
        }

        m_hintMsg.gameObject.SetActive(true);
        m_hintMsg.ShowHint(strMarkMsg, bHavePreStory);
    }
}
