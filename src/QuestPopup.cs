/*
 * Shows a guest quest popup and, for completed quests, claims the reward from the server. Init
 * collects the positive coin, gem and ticket rewards in that order, then builds the popup prefab
 * and fills it in. It then spawns the guest character, which slides up into view before the
 * background and animations turn on. The OK button either closes the popup or sends the reward
 * request. After the reply, the popup plays the money effects and closes itself 1.5 seconds later.
 * Closing a popup for an unfinished quest asks QuestPopupManager to show the next queued quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class QuestPopup : MonoBehaviour
{
    private static QuestPopup _instance = null;
    /// <summary>
    /// Returns the live popup, or one found in the scene, or a new component on a new "QuestPopup"
    /// GameObject, so callers never get null from this getter.
    /// </summary>
    public static QuestPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(QuestPopup)) as QuestPopup;
                if (!_instance)
                {
                    GameObject container = new GameObject("QuestPopup");
                    _instance = container.AddComponent(typeof(QuestPopup)) as QuestPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clears the static reference so the next Instance access builds a fresh popup after this one
    /// is destroyed.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;

        objPrefab = null;
        objCharacter = null;
    }

    private GameObject objPrefab = null;
    private GameObject objCharacter = null;
    /// <summary>
    /// Blocks ClickOk while true; Init sets it and EndOpen clears it before Init returns.
    /// </summary>
    private bool isOpenShowing = false;
    /// <summary>
    /// True only when the quest arrived with Complete status; this picks the OK-button action,
    /// texts, animations and whether closing advances the quest queue.
    /// </summary>
    private bool isReward = false;
    private UIWidget widgetBg = null;
    private GuestQuestStruct questData;
    private GuestItems m_GuestID;
    /// <summary>
    /// Guards against a second reward request while one is in flight.
    /// </summary>
    private bool bSendPacket = false;
    /// <summary>
    /// While true, Close does nothing; it is set when the reward request goes out and cleared by
    /// EndEffect.
    /// </summary>
    private bool bNotExit = false;
    Spine.Unity.SkeletonAnimation saCharacter;
    Spine.Unity.SkeletonAnimation saComplete;
    /// <summary>
    /// Makes Release run its teardown only once even if Close is reached again.
    /// </summary>
    private bool m_bDestory = false;
    /// <summary>
    /// Holds rewards in coin, gem, ticket order, skipping zero amounts; its positions drive the
    /// reward slots and the effect positions.
    /// </summary>
    List<QUEST_REWARD> questRewardList = new List<QUEST_REWARD>();
    /// <summary>
    /// Indexed by the numeric suffix of the icon names in the reward prefab.
    /// </summary>
    UISprite[] sprRewardIcon = new UISprite[2];
    UILabel[] labelRewardCount = new UILabel[2];

    /// <summary>
    /// Order matters: questRewardList and m_GuestID must be filled before CreatePopup reads them,
    /// and objPrefab must exist before the Bg search and EndOpen.
    /// </summary>
    public void Init(GuestQuestStruct quest)
    {
        PopupUIManager.Instance.AddPopup(gameObject);
        questData = quest;
        // Decides whether this popup is a reward claim or only shows progress.
        if (quest.Status == GuestQuestStatus.Complete)
            isReward = true;
        else
            isReward = false;
        isOpenShowing = true;
        // Clearing keeps rewards from an earlier Init on the same instance from piling up.
        questRewardList.Clear();
        if(questData.RewardCoin > 0)
        {
            QUEST_REWARD qr = new QUEST_REWARD(MoneyTypes.Coin, questData.RewardCoin);
            questRewardList.Add(qr);
        }
        if (questData.RewardGem > 0)
        {
            QUEST_REWARD qr = new QUEST_REWARD(MoneyTypes.Gem, questData.RewardGem);
            questRewardList.Add(qr);
        }
        if (questData.RewardTicket > 0)
        {
            QUEST_REWARD qr = new QUEST_REWARD(MoneyTypes.Ticket, questData.RewardTicket);
            questRewardList.Add(qr);
        }
        m_GuestID = JsonParse.Instance.GetGuestByQuestID(questData.ID);
        CreatePopup();

        // Hides the first widget named "Bg" until the character finishes sliding in (see
        // DoneMove).
        UIWidget[] widgetList = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetList)
        {
            if (widget.name.Equals("Bg") == true)
            {
                widgetBg = widget;
                widgetBg.gameObject.SetActive(false);
                break;
            }
        }
        EndOpen();
        Sound.Play(SND.QUEST_SND);
    }

    private void EndOpen()
    {
        isOpenShowing = false;
        CreateCharacter();

        UIPanel panel = objPrefab.GetComponent<UIPanel>();
        UserMoneyUI.Instance.UpDrawOrder(panel.sortingOrder);
    }

    private void CreateCharacter()
    {
        // The prefab path is built from the guest value's ToString, so the resource must be named
        // "<guest>_Prefab" under Customer.
        objCharacter = Instantiate(Resources.Load("Customer/" + m_GuestID.ToString() + "_Prefab")) as GameObject;
        objCharacter.transform.parent = objPrefab.transform;
        objCharacter.gameObject.layer = objPrefab.layer; ;
        // Scaled 1.8x and turned 180 degrees on Y so it faces the other way, and placed 400 units
        // below its resting point.
        objCharacter.transform.localScale = new Vector3(1.8f, 1.8f, 1.0f);
        objCharacter.transform.localPosition = new Vector3(-550, -1080, 0);
        objCharacter.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));

        saCharacter = objCharacter.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        saCharacter.gameObject.layer = objPrefab.layer;
        // Sorting order 21 draws the character above the popup panel's other renderers.
        saCharacter.gameObject.GetComponent<MeshRenderer>().sortingOrder = 21;
        saCharacter.skeleton.SetToSetupPose();
        // Tweens local y from -1080 to -680 over 0.5 seconds with an ease-out. DoneMove is then
        // called on this popup's GameObject, so the character itself needs no script.
        Hashtable itweenHash = new Hashtable();
        itweenHash.Add("islocal", true);
        itweenHash.Add("y", -680);
        itweenHash.Add("time", 0.5f);
        itweenHash.Add("easetype", iTween.EaseType.easeOutCubic);
        itweenHash.Add("oncomplete", "DoneMove");
        itweenHash.Add("oncompletetarget", gameObject);
        iTween.MoveTo(objCharacter, itweenHash);
    }

    /// <summary>
    /// Called by iTween when the slide-in finishes; reveals the background and starts looping
    /// animations.
    /// </summary>
    private void DoneMove()
    {
        widgetBg.gameObject.SetActive(true);
        if (isReward == true)
        {
            saCharacter.state.SetAnimation(0, "happy", true);
        }
        else
        {
            saCharacter.state.SetAnimation(0, "wait_1", true);
        }
        if (isReward == true)
        {
            // Unfreezes the "complete" animation that CreatePopup paused with TimeScale 0.
            saComplete.state.TimeScale = 1.0f;
            saComplete.state.SetAnimation(0, "complete", true);
        }
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/QuestPopup")) as GameObject;
        // The popup is parented under the scene's "UI Root", which must exist.
        GameObject container = GameObject.Find("UI Root");
        objPrefab.transform.parent = container.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        saComplete = objPrefab.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // For a reward claim the "complete" animation is shown frozen until the character arrives;
        // otherwise its object is hidden.
        if (isReward == true)
        {
            saComplete.state.TimeScale = 0.0f;
        }
        else
        {
            saComplete.gameObject.SetActive(false);
        }


        UISprite[] spriteList = objPrefab.GetComponentsInChildren<UISprite>();
        foreach (UISprite sprite in spriteList)
        {
            if (sprite.name.Equals("Icon") == true)
            {
                // The quest icon sprite is named after the quest ID.
                sprite.spriteName = questData.ID.ToString();
            }
        }
        UIButton[] btnList = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btnList)
        {
            if (btn.name.Equals("OkBtn") == true)
            {
                btn.onClick.Add(new EventDelegate(ClickOk));
                if (isReward == true)
                {
                    // A reward claim swaps the OK button's normal sprite to mark it as a claim
                    // button.
                    btn.normalSprite = "quest_btn_1";
                }
            }
        }
        UILabel[] labelList = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labelList)
        {
            if (label.name.Equals("CharacterName") == true)
            {
                label.trueTypeFont = Config.Instance.FONT;
                GuestStruct info = JsonParse.Instance.GetItemInfo(m_GuestID);
                label.text = info.Name;
            }
            else if (label.name.Equals("Explain") == true)
            {
                label.trueTypeFont = Config.Instance.FONT;
                if (isReward == true)
                {
                    // A completed quest shows its Ment text; an unfinished one shows its
                    // Description.
                    label.text = questData.Ment;
                }
                else
                {
                    label.text = questData.Description;
                }
            }
            else if (label.name.Equals("MissionCount") == true)
            {
                // Progress reads as "count/max", for example "3/10".
                label.text = questData.Count.ToString() + "/" + questData.MaxCount.ToString();
            }
            else if (label.name.Equals("RewardText") == true)
            {
                label.trueTypeFont = Config.Instance.FONT;
                label.text = Extern.GetMsg("REWARD_TEXT");
            }
        }
        UI2DSprite parentSprite = null;
        UI2DSprite[] spriteList2D = objPrefab.GetComponentsInChildren<UI2DSprite>();
        foreach (UI2DSprite sprite in spriteList2D)
        {
            if (sprite.name.Equals("Back") == true)
            {
                parentSprite = sprite;
                break;
            }
        }
        GameObject objReward = null;
        // Exactly one reward uses the QuestReward_0 layout; any other count, including zero, uses
        // QuestReward_1.
        if (questRewardList.Count == 1)
        {
            objReward = Instantiate(Resources.Load("Over100/WorldUI/QuestReward_0")) as GameObject;
        }
        else
        {
            objReward = Instantiate(Resources.Load("Over100/WorldUI/QuestReward_1")) as GameObject;
        }
        objReward.name = "QuestReward";
        // The reward block hangs under the "Back" 2D sprite and sits at z -1 so it draws in front
        // of it.
        objReward.transform.parent = parentSprite.gameObject.transform;
        objReward.transform.localPosition = new Vector3(0, 0, -1);
        objReward.transform.localScale = new Vector3(1, 1, 1);

        UILabel[] labelReward = objReward.GetComponentsInChildren<UILabel>();
        foreach(UILabel label in labelReward)
        {
            if (label.name.Contains("RewardCount_") == true)
            {
                // Strips the prefix and parses the rest, so "RewardCount_1" fills slot 1. A suffix
                // that isn't an integer makes Convert.ToInt32 throw.
                int nReplaceNum = System.Convert.ToInt32(label.name.Replace("RewardCount_", System.String.Empty));
                labelRewardCount[nReplaceNum] = label;
            }
        }

        UISprite[] spriteReward = objReward.GetComponentsInChildren<UISprite>();
        foreach(UISprite sprite in spriteReward)
        {
            if (sprite.name.Contains("RewardIcon_") == true)
            {
                int nReplaceNum = System.Convert.ToInt32(sprite.name.Replace("RewardIcon_", System.String.Empty));
                sprRewardIcon[nReplaceNum] = sprite;
            }
        }
        // Slot idx shows the reward at the same position in questRewardList, so with coin and
        // ticket rewards slot 0 is coin and slot 1 is ticket.
        for(int idx = 0; idx < questRewardList.Count; ++idx)
        {
            QUEST_REWARD qr = questRewardList[idx];
            switch (qr.m_Type)
            {
                case MoneyTypes.Gem:
                    labelRewardCount[idx].text = Extern.GetByTheThousands(questRewardList[idx].m_Cnt);
                    sprRewardIcon[idx].spriteName = "quest_icon_0";
                    break;
                case MoneyTypes.Coin:
                    labelRewardCount[idx].text = Extern.GetByTheThousands(questRewardList[idx].m_Cnt);
                    sprRewardIcon[idx].spriteName = "quest_icon_1";
                    break;
                case MoneyTypes.Ticket:
                    labelRewardCount[idx].text = Extern.GetByTheThousands(questRewardList[idx].m_Cnt);
                    sprRewardIcon[idx].spriteName = "quest_icon_2";
                    break;
                default:
                    break;
            }            
        }
    }

    void ClickOk()
    {
        // Ignores clicks while the opening sequence is still flagged as running.
        if (isOpenShowing == true)
            return;

        if (isReward == true)
        {
            SendQuestRewardPacket();
        }
        else
        {
            Close();
        }
        Sound.Play(SND.SELECT_BT_SND);
    }

    private void ClickClose()
    {
        Close();
    }

    /// <summary>
    /// Lowers the money UI back to its normal draw order, removes the character, then tears down
    /// the popup.
    /// </summary>
    private void Close()
    {
        if (bNotExit == true)
            return;
        UserMoneyUI.Instance.ResetDrawOrder();
        Destroy(objCharacter);
        Release();
    }

    private void Release()
    {
        if (m_bDestory == true)
            return;
        m_bDestory = true;
        // Unregisters from PopupUIManager before destroying both the prefab instance and this
        // component's GameObject.
        PopupUIManager.Instance.RemoveObject(gameObject);
        Destroy(objPrefab);
        Destroy(gameObject);
        // Only non-reward popups advance the queue here; the reward path ends in EndEffect, which
        // calls Close as well.
        if (isReward == false)
        {
            if (QuestPopupManager.Instance != null)
            {
                QuestPopupManager.Instance.CheckNextQuest();
            }
        }
    }

    public void SendQuestRewardPacket()
    {
        if (bSendPacket == true)
            return;

        bSendPacket = true;
        // Prevents Close until EndEffect runs, so the popup stays up through the reward animation.
        bNotExit = true;
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(m_GuestID.ToString(), "guest_id");
        request.JsonInsertString(questData.ID.ToString(), "quest_id");
        request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
        // The reply comes back through RecvQuestRewardPacket.
        request.DoneFun = RecvQuestRewardPacket;
        request.m_nCmd = Cmds.QUEST_REWARD;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvQuestRewardPacket(SimpleJSON.JSONNode response, Errors error)
    {
        // The send guard is cleared first, so a failed request can be sent again with another OK
        // click.
        bSendPacket = false;
        if (error != Errors.NET_OK)
        {
            return;
        }
        // The effects use the amounts the server reports, not the amounts stored in questData.
        int addCoin = response["user"]["add_coin"].AsInt;
        int addGem = response["user"]["add_gem"].AsInt;
        int addTicket = response["user"]["add_ticket"].AsInt;

        RewardEffect(MoneyTypes.Coin, addCoin, GetEffectPos(MoneyTypes.Coin));
        RewardEffect(MoneyTypes.Gem, addGem, GetEffectPos(MoneyTypes.Gem));
        RewardEffect(MoneyTypes.Ticket, addTicket, GetEffectPos(MoneyTypes.Ticket));

        // The claimed guest's world character is removed once the reward is granted.
        WorldObjectManager.Instance.DeleteWorldChar(m_GuestID);

        string QuestID = response["quest"][0]["id"].Value;

        // Closing waits 1.5 seconds so the money effects can play; EndEffect then lifts the close
        // block.
        Invoke("EndEffect", 1.5f);

        if (WorldMenuUI.IsCreatedInstance() == true)
            WorldMenuUI.Instance.UpdateQuestBtn();
        Dictionary<string, System.Object> logParams = new Dictionary<string, System.Object> { };
        logParams.Clear();
        logParams.Add("Quest ID", QuestID);
        GameLog.Instance.LogEvent("Quest End", logParams);
    }

    /// <summary>
    /// Puts each effect over its reward slot. A single reward uses x 620; otherwise the first slot
    /// uses x 700 and the second x 550. For coin and gem rewards, coin goes to 700 and gem to 550.
    /// A type not in the list gets Vector3.zero.
    /// </summary>
    Vector3 GetEffectPos(MoneyTypes type)
    {
        if(questRewardList.Count == 1)
        {
            return new Vector3(620.0f, -100.0f, 0);
        }
        for (int idx = 0; idx < questRewardList.Count; ++idx)
        {
            QUEST_REWARD qr = questRewardList[idx];
            if(qr.m_Type == type)
            {
                if(idx == 0)
                {
                    return new Vector3(700.0f, -100.0f, 0);
                }
                else
                {
                    return new Vector3(550.0f, -100.0f, 0);
                }
            }
        }
        return Vector3.zero;
    }

    void RewardEffect(MoneyTypes type, int cnt, Vector3 pos)
    {
        // Zero or negative amounts play no effect.
        if (cnt <= 0)
            return;
        GameExtern.Instance.CreateInGameMoneyEffect(type, cnt, pos);
    }

    void EndEffect()
    {
        bNotExit = false;
        // Refreshes the money display after the effects, then closes for real.
        UserMoneyUI.Instance.UpdateUserMoney(true);
        Close();
    }
}
