/*
 * Shows a mail box popup that lists operator mails and lets the player claim rewards from one mail
 * or from many at once. Init copies the manager's mails into m_OperaterMail, builds the prefab
 * under "UI Root" and starts the open animation, whose end calls EndOpen to hook a
 * ScrollListWrapper that binds each row through OnItemRefresh. A claim sends a POST_RECV or
 * POST_ALL_RECV request, and the response handler queues the granted amounts in _RewardList
 * through SetReward and drops the mails. RewardEffect or AllReceiveRewardEffect then drain that
 * queue with Invoke chains and finish in DeleteCell or DeleteAllReceiveCell, which shrink the list
 * and clear isWaitServerResponse so clicks are accepted again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class MailPopup : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; OnDestroy sets it back to null.
    /// </summary>
    private static MailPopup _instance = null;

    /// <summary>
    /// Maps a post_id to the cell object it was first bound to. An entry is added only when the key
    /// is absent and is removed only after a bulk claim.
    /// </summary>
    private Dictionary<string, GameObject> dicTotalMail = new Dictionary<string, GameObject>();
    /// <summary>
    /// Cells of mails the server accepted in a bulk claim. RecvPostAllRecvPacket fills it and
    /// DeleteAllReceiveCell uses it to prune dicTotalMail, then empties it.
    /// </summary>
    private Dictionary<string, GameObject> dicDeleteMail = new Dictionary<string, GameObject>();

    private GameObject objPrefab = null;

    private UIButton btnAllReceive = null;
    private UISprite sprNoneAllReceive = null;
    private UIButton btnCheckGetEnergy = null;
    private UIButton btnCheckGetOther = null;
    private UISprite sprCheckGetEnergy = null;
    private UISprite sprCheckGetOther = null;

    private UISprite sprNoMessageIcon = null;
    private UIScrollBar _UIScrollBar = null;
    private UIPanel _ScrollViewUIPanel = null;
    private UIScrollView _ScrollView = null;
    private ScrollListWrapper wrapper = null;

    private UILabel m_lableNowMailCount = null;
    private SetTextIconCenter m_textCenterForCount = null;

    /// <summary>
    /// Total width of the bulk reward effect row, at 100 units per queued reward, which
    /// AllReceiveRewardEffect uses to centre the row.
    /// </summary>
    private int startXpos = 0;

    /// <summary>
    /// Snapshot of the mail manager's local list that ClickMessageMore searches by ID.
    /// </summary>
    private List<MailData> MessageList = new List<MailData>();
    private UIWidget widgetBg = null;

    /// <summary>
    /// Post id of the mail waiting on the energy overflow confirm box, read by ConfirmEnergyOver.
    /// </summary>
    private string strClickObjID = string.Empty;

    private GameObject objCurClickCell = null;
    private bool isOpenCompleted = false;
    private bool isWaitServerResponse = false;
    /// <summary>
    /// This flag and bCheckGetOther act as a pair of radio choices: the click handlers always set
    /// one and clear the other, and "other" is the default.
    /// </summary>
    private bool bCheckGetEnergy = false;
    private bool bCheckGetOther = true;

    /// <summary>
    /// The popup's own mail list. Row index equals list index, so every removal must be followed by
    /// wrapper.Resize to keep rows in step.
    /// </summary>
    private List<OperaterMail> m_OperaterMail = new List<OperaterMail>();
    /// <summary>
    /// Queue of (currency, amount) pairs from the last claim response. The effect methods consume
    /// it from the front.
    /// </summary>
    public List<KeyValuePair<MoneyTypes, int>> _RewardList = new List<KeyValuePair<MoneyTypes, int>>();
    /// <summary>
    /// Position of the next reward effect in its row. It is reset to 0 once the queue empties.
    /// </summary>
    private int EffectCount = 0;

    private GameObject objMailCell = null;
    private GameObject objMessageCell = null;
    private OperaterMail curClickOperaterMail = null;

    private float old_progress_value = 0.0f;

    /// <summary>
    /// Reports whether an instance exists, without creating one as Instance would.
    /// </summary>
    public static bool IsCreatedInstance()
    {
        if (_instance== null)
            return false;
        return true;
    }

    /// <summary>
    /// Returns the cached popup or the first one found in the scene. If neither exists, it creates
    /// a GameObject named "MailPopup" that holds a new component.
    /// </summary>
    public static MailPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(MailPopup)) as MailPopup;
                if (!_instance)
                {
                    GameObject obj = new GameObject("MailPopup");
                    _instance = obj.AddComponent(typeof(MailPopup)) as MailPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clearing the static lets the next Instance access find or create a fresh popup.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    /// <summary>
    /// Fills m_OperaterMail before CreatePopup, because ChangeButton inside CreatePopup shows the
    /// buttons based on that list's Count.
    /// </summary>
    public void Init()
    {
        // The manager's mails go in front of whatever this list already holds.
        m_OperaterMail.InsertRange(0, OperaterMailManager.Instance.m_OperaterMail);
        this.isOpenCompleted = true;
        this.isWaitServerResponse = false;
        PopupUIManager.Instance.AddPopup(this.gameObject);
        SetMessageData();
        CreatePopup();
        // objPrefab exists only after CreatePopup. The child widget named "Bg" gets the grow
        // animation, which calls EndOpen by name when it finishes, and is kept as widgetBg for the
        // close animation.
        UIWidget[] uiWidgets = objPrefab.GetComponentsInChildren<UIWidget>();

        foreach (UIWidget uiWidget in uiWidgets)
        {
            if (uiWidget.name.Equals("Bg"))
            {
                widgetBg = uiWidget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(uiWidget.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }

        Sound.Play(SND.MAIL_SND);

        // MAIL PAGE 로그
        GameAnalyticsManager.Instance.GAPopupLog("8.mail page show");

        // 팝업 열릴 때 갱신하도록 수정(CA-898)
        SetMailCount();    
    }

    /// <summary>
    /// Callbacks are registered before SpawnNewList so the first rows it spawns are already bound
    /// through OnItemRefresh.
    /// </summary>
    void EndOpen()
    {
        isOpenCompleted = true;
        objMailCell = Resources.Load("Over100/WorldUI/MailBoxCell") as GameObject;
        wrapper = _ScrollView.GetComponentInChildren<ScrollListWrapper>();
        wrapper.SetRefreshCallback(new ScrollListWrapper.OnItemRefresh(OnItemRefresh));
        wrapper.SetClickCallback(new ScrollListWrapper.OnItemRefresh(OnItemClick));

        // One row per mail in m_OperaterMail.
        wrapper.SpawnNewList(objMailCell, m_OperaterMail.Count, 0);
        _ScrollView.ResetPosition();

        SetMailCount();
    }

    /// <summary>
    /// Binds a pooled cell to m_OperaterMail[Index]. Naming the cell "cell_" plus the post_id is
    /// how ClickReceive and ClickMailMore find the mail later, for example post "A12" gives
    /// "cell_A12".
    /// </summary>
    private void OnItemRefresh(GameObject cell, int Index)
    {
        MailData messageData = null;
        OperaterMail operaterMail = m_OperaterMail[Index];
        string PostId = operaterMail.post_id;
        
        cell.name = "cell_" + PostId;

        if (!dicTotalMail.ContainsKey(PostId))
            dicTotalMail.Add(PostId, cell);

        // The NewMark sprite is shown or hidden here from the bound mail's isNew flag.
        UISprite[] sprites = cell.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals("NewMark"))
            {
                sprites[i].enabled = operaterMail.isNew;
            }
            else if (sprites[i].name.Equals("ReceiveIcon"))
            {
                // The icon sprite name comes from the mail's icon index, so index 3 gives
                // "icon_3".
                sprites[i].spriteName = "icon_" + operaterMail.GetIconIndex();
                // 코인1000개씩 쓰는 콤마 패킹
                UILabel getlabel = sprites[i].gameObject.GetComponentInChildren<UILabel>();
                // The amount label stays blank for a box icon or a mail with no rewards. Otherwise
                // it shows the first reward's value formatted by GetByTheThousands.
                if (operaterMail.IsBoxIcon() || operaterMail.reward_list.Count == 0)
                    getlabel.text = string.Empty;
                else
                {
                    getlabel.text = Extern.GetByTheThousands(operaterMail.reward_list[0].Value);
                }
            }
            else if (sprites[i].name.Equals("CharacterIcon"))
            {
                sprites[i].spriteName = messageData.Icon;
                if (!messageData.IsChecked)
                    sprites[i].spriteName = "icon_5";
            }
        }

        UILabel[] labels = cell.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i].name.Equals("StoryLabel"))
            {
                // Language Data Setting
                labels[i].trueTypeFont = Config.Instance.FONT;
                // This second assignment replaces the default font, so the label uses the font for
                // the mail's language type.
                labels[i].trueTypeFont = Config.Instance.GetFontForType(operaterMail.m_languageType);
                labels[i].text = operaterMail.content;
            }
            else if (labels[i].name.Equals("HeadlineLabel"))
            {
                // Language Data Setting
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].trueTypeFont = Config.Instance.GetFontForType(operaterMail.m_languageType);
                labels[i].text = operaterMail.title;
            }
            else if (labels[i].name.Equals("LimitLabel"))
            {
                // Language Data Setting
                labels[i].trueTypeFont = Config.Instance.FONT;
                labels[i].trueTypeFont = Config.Instance.GetFontForType(operaterMail.m_languageType);
                // The span turns negative once expire_date has passed, and GetRemainingTime
                // decides how that is shown.
                TimeSpan span = operaterMail.expire_date - Extern.GetCurTime();
                labels[i].text = GameExtern.Instance.GetRemainingTime(span);
            }
        }

        UIButton[] buttons = cell.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            // The button named RecvBtn claims the mail. Every other button in the cell opens the
            // mail's detail, and both get the cell as their parameter.
            if (buttons[i].name.Equals("RecvBtn"))
            {
                // Add skips a handler equal to one already on the button (same target and method),
                // so a reused cell keeps a single handler.
                EventDelegate OnClickRecv = new EventDelegate(this, "ClickReceive");
                OnClickRecv.parameters[0] = new EventDelegate.Parameter();
                OnClickRecv.parameters[0].obj = cell;
                OnClickRecv.parameters[0].expectedType = typeof(GameObject);

                EventDelegate.Add(buttons[i].onClick, OnClickRecv);
            }
            else
            {
                EventDelegate OnClickMore = null;
                OnClickMore = new EventDelegate(this, "ClickMailMore");
                OnClickMore.parameters[0] = new EventDelegate.Parameter();
                OnClickMore.parameters[0].obj = cell;
                OnClickMore.parameters[0].expectedType = typeof(GameObject);

                EventDelegate.Add(buttons[i].onClick, OnClickMore);
            }
        }
    }

    /// <summary>
    /// Registered as the wrapper's click callback but empty, so row actions come only from the cell
    /// buttons wired in OnItemRefresh.
    /// </summary>
    private void OnItemClick(GameObject go, int index)
    {
    }

    /// <summary>
    /// Instantiates the popup under "UI Root", shifted 52 units down, and caches child widgets by
    /// name. A renamed child on one of the Find paths makes the following .gameObject throw.
    /// </summary>
    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/MailPopup")) as GameObject;
        GameObject objParent = GameObject.Find("UI Root");
        objPrefab.transform.parent = objParent.transform;
        objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        objPrefab.transform.localPosition = new Vector3(0.0f, -52.0f, 0.0f);
        _ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();
        _UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();
        UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
        
        for (int i = 0; i < buttons.Length; i++)
        {
            if (buttons[i].name.Equals("CloseBtn"))
            {
                buttons[i].onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));
            }
            else if (buttons[i].name.Equals("ReceiveAllBtn"))
            {
                // The receive-all button and its label are set up here. The NoneReceiveAllBtn
                // sprite below stands in for it when the list is empty.
                btnAllReceive = buttons[i];
                btnAllReceive.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickAllReceive)));
                UILabel label = btnAllReceive.gameObject.GetComponentInChildren<UILabel>();
                label.trueTypeFont = Config.Instance.FONT;
                label.text = Extern.GetMsg("MAIL_BUTTON_RECEIVE_ALL");
            }
            else if (buttons[i].name.Equals("btn_check_get_energy"))
            {
                btnCheckGetEnergy = buttons[i];
                btnCheckGetEnergy.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickCheckGetEnergy)));
                // Each check button toggles its own child "Sprite_check", which SetCheckGetBtn
                // shows or hides.
                sprCheckGetEnergy = buttons[i].transform.Find("Sprite_check").gameObject.GetComponent<UISprite>();
            }
            else if (buttons[i].name.Equals("btn_check_get_other"))
            {
                btnCheckGetOther = buttons[i];
                btnCheckGetOther.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickCheckGetOther)));
                sprCheckGetOther = buttons[i].transform.Find("Sprite_check").gameObject.GetComponent<UISprite>();
            }
        }

        UILabel label2 = null;
        label2 = objPrefab.transform.Find("Bg/MailPanel/NoneReceiveAllBtn/Label_name").gameObject.GetComponent<UILabel>();
        label2.trueTypeFont = Config.Instance.FONT;
        label2.text = Extern.GetMsg("MAIL_BUTTON_RECEIVE_ALL");

        SetTextIconCenter textIC_title = objPrefab.transform.Find("Bg/Back_1").gameObject.GetComponent<SetTextIconCenter>();
        textIC_title.SetText((Extern.GetMsg("MAIL_NAME")), true);

        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals("NomessageIcon"))
                sprNoMessageIcon = sprites[i];
            else if (sprites[i].name.Equals("NoneReceiveAllBtn"))
                sprNoneAllReceive = sprites[i];
        }

        // 우편 개수 보여주기
        m_lableNowMailCount = objPrefab.transform.Find("Bg/Container/Label_mail_count").gameObject.GetComponent<UILabel>();
        m_textCenterForCount = objPrefab.transform.Find("Bg/Container").gameObject.GetComponent<SetTextIconCenter>();

        // Hidden first, then ChangeButton sets the final visibility from the mail count.
        // SetCheckGetBtn shows the default "other" check.
        sprNoMessageIcon.gameObject.SetActive(false);
        SetCheckGetBtn();
        ChangeButton();
        _UIScrollBar.value = 0.0f;
    }

    /// <summary>
    /// With at least one mail, the live receive-all button shows. With none, the disabled sprite
    /// and the no-message icon show.
    /// </summary>
    private void ChangeButton()
    {
        if (m_OperaterMail.Count > 0)
        {
            btnAllReceive.gameObject.SetActive(true);
            sprNoneAllReceive.gameObject.SetActive(false);
        }
        else
        {
            btnAllReceive.gameObject.SetActive(false);
            sprNoneAllReceive.gameObject.SetActive(true);
        }

        bool bMessageListNull = false;

        if (m_OperaterMail.Count == 0)
            bMessageListNull = true;

        if (bMessageListNull)
        {
            sprNoMessageIcon.gameObject.SetActive(true);
        }
        else
        {
            sprNoMessageIcon.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Takes the mail manager's local list for ClickMessageMore to search.
    /// </summary>
    private void SetMessageData()
    {
        MailManager mailMgr = ModelManager.Instance.GetMailManager();
        MessageList = mailMgr.GetLocalMailList();
    }

    #region Event Process
    /// <summary>
    /// Builds the list of mails to claim in bulk, in one of two exclusive modes, and sends it as a
    /// single request.
    /// </summary>
    private void ClickAllReceive()
    {
        if (!isOpenCompleted)
            return;

        if (isWaitServerResponse)
            return;

        

        List<OperaterMail> receiveOperaterMail = new List<OperaterMail>();
        OperaterMail operaterMail = null;

        bool isSomeComplete = false;
        bool isSomeFail = false;

        // Energy mode picks mails whose only reward is positive energy, as long as the running
        // total stays at or below 100. For example, with Energy 90 and mails of 5, 10 and 3, it
        // takes 5 (95), skips 10 (105) and takes 3 (98).
        if(!ModelManager.Instance.GetUserData().IsFreeTime && bCheckGetEnergy)
        {
            int Energy = ModelManager.Instance.GetUserData().Energy;

            for (int i = 0; i < this.m_OperaterMail.Count; i++)
            {
                operaterMail = this.m_OperaterMail[i];

                if (operaterMail.reward_list.Count == 1)
                {
                    foreach (KeyValuePair<MoneyTypes, int> reward in operaterMail.reward_list)
                    {
                        if (reward.Key == MoneyTypes.Energy)
                        {
                            if (reward.Value > 0)
                            {
                                if ((Energy + reward.Value) <= 100)
                                {
                                    Energy += reward.Value;
                                    receiveOperaterMail.Add(operaterMail);

                                    isSomeComplete = true;                                    
                                }
                                isSomeFail = true;
                                
                            }
                        }
                    }
                }
            }

        }

        // In energy mode, an OK box ends the claim during free time, or when a positive energy
        // mail exists but none could be taken, for example at Energy 100 with a single mail of 5.
        if (bCheckGetEnergy)
        {
            if (ModelManager.Instance.GetUserData().IsFreeTime)
                isSomeFail = true;

            if (isSomeFail)
            {
                if (ModelManager.Instance.GetUserData().IsFreeTime == true || isSomeComplete == false)
                {
                    GameExtern.OkBox(Extern.GetMsg("ENERGY_SHOP_EXPLANATION_FULL"), null);
                    return;
                }
            }
        }

        // Other mode takes mails that have no positive energy or free energy reward. Because the
        // order_id test sits inside the reward loop, it only excludes a mail that has at least one
        // reward.
        if (bCheckGetOther)
        {
            for (int i = 0; i < this.m_OperaterMail.Count; i++)
            {
                bool userFilter = true;

                operaterMail = this.m_OperaterMail[i];

                foreach (KeyValuePair<MoneyTypes, int> reward in operaterMail.reward_list)
                {
                    if ((reward.Key == MoneyTypes.Energy && reward.Value > 0) || (reward.Key == MoneyTypes.FreeEngrgy && reward.Value > 0) ||
                        operaterMail.order_id.Length > 0)
                    {
                        userFilter = false;

                        break;
                    }
                }

                if (!userFilter)
                    continue;

                receiveOperaterMail.Add(operaterMail);
            }
        }

        if (receiveOperaterMail.Count < 1)
            return;

        // Set before sending, so clicks and close are ignored until the response path clears it.
        this.isWaitServerResponse = true;

        // The ids are joined with "|" and the trailing separator is cut, so ids a, b and c are
        // sent as "a|b|c".
        string id_list_str = string.Empty;
        for (int i = 0; i < receiveOperaterMail.Count; i++)
        {
            id_list_str += receiveOperaterMail[i].post_id + "|";
        }

        if (id_list_str.Length == 0)
            return;

        id_list_str = id_list_str.Substring(0, id_list_str.Length - 1);        

        SendPostAllRecvPacket(id_list_str);
    }

    private void ClickCheckGetEnergy()
    {
        if (bCheckGetEnergy)
            return;

        bCheckGetOther = false;
        this.bCheckGetEnergy = true;
        SetCheckGetBtn();
    }

    private void ClickCheckGetOther()
    {
        if (bCheckGetOther)
            return;

        bCheckGetOther = true;
        this.bCheckGetEnergy = false;
        SetCheckGetBtn();
    }

    private void SetCheckGetBtn()
    {
        if (bCheckGetEnergy)
        {
            this.sprCheckGetOther.gameObject.SetActive(false);
            sprCheckGetEnergy.gameObject.SetActive(true);
        }
        else
        {
            this.sprCheckGetOther.gameObject.SetActive(true);
            sprCheckGetEnergy.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The Request component carries the session key and the id list, and VirtualServer calls
    /// RecvPostAllRecvPacket through DoneFun when the response arrives.
    /// </summary>
    private void SendPostAllRecvPacket(string id_list)
    {
        ModelManager modelManager = ModelManager.Instance;

        Request packet = new GameObject("Request").AddComponent<Request>();

        packet.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        packet.JsonInsertString(id_list, "post_id");
        packet.DoneFun = RecvPostAllRecvPacket;
        packet.m_nCmd = Cmds.POST_ALL_RECV;
        VirtualServer.Instance.PushPacket(packet);
    }

    /// <summary>
    /// An error only unblocks input and leaves every mail in place. On success, each positive added
    /// amount is queued for effects, and each accepted id is removed from the manager and the local
    /// list and has its cell queued for pruning.
    /// </summary>
    private void RecvPostAllRecvPacket(JSONNode response, Errors error)
    {
        dicDeleteMail.Clear();

        if (error != Errors.NONE)
        {
            
            this.isWaitServerResponse = false;
            return;            
        }

        int add_gem = response["user"]["add_gem"].AsInt;
        int add_coin = response["user"]["add_coin"].AsInt;
        int add_energy = response["user"]["add_energy"].AsInt;
        int add_tiara = response["user"]["add_tiara"].AsInt;
        int add_ticket = response["user"]["add_ticket"].AsInt;
        int add_energyfree = response["user"]["add_energy_free"].AsInt; 

        SetReward(MoneyTypes.Gem, add_gem);
        SetReward(MoneyTypes.Coin, add_coin);
        SetReward(MoneyTypes.Energy, add_energy);
        SetReward(MoneyTypes.Tiara, add_tiara);
        SetReward(MoneyTypes.Ticket, add_ticket);
        SetReward(MoneyTypes.FreeEngrgy, add_energyfree);

        JSONArray accept_post = response["accept_post"] as JSONArray;

        for (int i = 0; i < accept_post.Count; i++)
        {
            OperaterMailManager.Instance.DeleteMail(accept_post[i]);
            OperaterMailManager.Instance.TakeMail(accept_post[i]);
            DeleteMailLocal(accept_post[i]);
            if ( dicTotalMail.ContainsKey(accept_post[i]) )
                dicDeleteMail.Add(accept_post[i], dicTotalMail[accept_post[i]]);
        }

        // For example, 3 queued rewards give a width of 300, so the effects land at x -150, -50
        // and 50.
        startXpos = (_RewardList.Count) * 100;

        AllReceiveRewardEffect();
        UserMoneyUI.Instance.UpdateUserMoney(true);        
    }

    /// <summary>
    /// Runs after the bulk effects finish. It prunes the accepted cells, resizes the wrapper to the
    /// remaining mail count and rebinds every row so each index shows its new mail.
    /// </summary>
    private void DeleteAllReceiveCell() 
    {
        isWaitServerResponse = false;

        foreach( var pair in dicDeleteMail)
            dicTotalMail.Remove(pair.Key);
            
        dicDeleteMail.Clear();

        wrapper.Resize(m_OperaterMail.Count);
        wrapper.RefreshAllItems();

        this.ChangeButton();
    }


    /// <summary>
    /// Returns the scroll view, panel and scrollbar to the top and updates the buttons for the
    /// current count.
    /// </summary>
    private void DelayRefreshScrollView()
    {
 
        _ScrollView.ResetPosition();
        _ScrollViewUIPanel.Refresh();
        this._UIScrollBar.value = 0.0f;
        this.ChangeButton();
    }

    /// <summary>
    /// Shows one queued reward every 0.3 s. Once the queue is empty, it calls DeleteAllReceiveCell
    /// 0.5 s later. Invoke resolves methods by name, so renaming either method breaks the chain
    /// without a compile error.
    /// </summary>
    private void AllReceiveRewardEffect()
    {
        if (_RewardList != null)
        {
            if (_RewardList.Count <= 0)
            {
                Invoke("DeleteAllReceiveCell", 0.5f);
                EffectCount = 0;
                return;
            }

            int xpos = -(startXpos / 2) + EffectCount * 100;

            GameExtern.Instance.CreateInGameMoneyEffect(_RewardList[0].Key, _RewardList[0].Value, new Vector3(xpos, 0));
            _RewardList.RemoveAt(0);

            Invoke("AllReceiveRewardEffect", 0.3f);
            EffectCount++;
        }

    }

    /// <summary>
    /// Recovers the post id from the cell name and claims that mail. A mail that is no longer in
    /// the list is ignored.
    /// </summary>
    private void ClickReceive(GameObject cellObj)
    {
        if (!isOpenCompleted)
            return;

        if (isWaitServerResponse)
            return;

        // RewardEffect later places the effects under this cell's transform.
        objCurClickCell = cellObj;

        string ID = cellObj.name.Replace("cell_", string.Empty);

        
        OperaterMail operaterMail = m_OperaterMail.Find(item => item.post_id.Equals(ID));
        if (operaterMail == null)
            return;

        int plusEnergy = operaterMail.GetEnergyCount();
        int maxEnergy = JsonParse.Instance.GetSettingValue(SettingType.MaxEnergy);
        // Energy that would pass MaxEnergy, or any energy during free time, first asks for
        // confirmation. For example, Energy 95 plus 10 against a max of 100 opens the confirm box.
        if (plusEnergy > 0)
        {
            if (plusEnergy + ModelManager.Instance.GetUserData().Energy > maxEnergy || ModelManager.Instance.GetUserData().IsFreeTime)
            {
                this.strClickObjID = ID;
                GameExtern.ConfirmBox(Extern.GetMsg("VITAMIN_MAIL_FULL"), new PopupCallBackFunc(this.ConfirmEnergyOver));
            }
            else
            {
                isWaitServerResponse = true;
                SendPostRecvPacket(ID);
            }
        }
        else
        {
            isWaitServerResponse = true;
            SendPostRecvPacket(ID);
        }
        // Recorded even when the confirm box is shown and nothing has been sent yet.
        this.curClickOperaterMail = operaterMail;

        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// Confirm callback from ClickReceive. It sends the claim for the id saved in strClickObjID.
    /// </summary>
    private void ConfirmEnergyOver()
    {
        isWaitServerResponse = true;
        SendPostRecvPacket(this.strClickObjID);
    }

    private void SendPostRecvPacket(string post_id)
    {
        ModelManager modelManager = ModelManager.Instance;

        Request packet = new GameObject("Request").AddComponent<Request>();

        packet.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        packet.JsonInsertString(post_id, "post_id");
        packet.DoneFun = RecvPostRecvPacket;
        packet.m_nCmd = Cmds.POST_RECV;
        VirtualServer.Instance.PushPacket(packet);
    }

    /// <summary>
    /// Removes the mail named by the response's post_id, not by the clicked cell. An error only
    /// unblocks input.
    /// </summary>
    private void RecvPostRecvPacket(JSONNode response, Errors error)
    {
        if (error != Errors.NONE)
        {
            this.isWaitServerResponse = false;
            return;
        }

        string post_id = response["post_id"].Value;
        int add_gem = response["user"]["add_gem"].AsInt;
        int add_coin = response["user"]["add_coin"].AsInt;
        int add_energy = response["user"]["add_energy"].AsInt;
        int add_tiara = response["user"]["add_tiara"].AsInt;
        int add_ticket = response["user"]["add_ticket"].AsInt;
        int add_energyfree = response["user"]["add_energy_free"].AsInt;
 
        SetReward(MoneyTypes.Gem, add_gem);
        SetReward(MoneyTypes.Coin, add_coin);
        SetReward(MoneyTypes.Energy, add_energy);
        SetReward(MoneyTypes.Tiara, add_tiara);
        SetReward(MoneyTypes.Ticket, add_ticket);
        SetReward(MoneyTypes.FreeEngrgy, add_energyfree);

        OperaterMailManager.Instance.DeleteMail(post_id);
        OperaterMailManager.Instance.TakeMail(post_id);
        DeleteMailLocal(post_id);

        RewardEffect();
        UserMoneyUI.Instance.UpdateUserMoney(true);
    }

    /// <summary>
    /// Runs after the single claim effects finish. It shrinks the list to the remaining mails,
    /// rebinds all rows and unblocks input. objCurClickCell is cleared only here because
    /// RewardEffect parents effects to it.
    /// </summary>
    private void DeleteCell()
    {
        isWaitServerResponse = false;
        float vRetScroll = this._ScrollView.verticalScrollBar.value;

        wrapper.Resize(m_OperaterMail.Count);
        objCurClickCell = null;

        wrapper.RefreshAllItems();
        ChangeButton();
    }

    private void DelayProgress()
    {
    }

    /// <summary>
    /// Queues only positive amounts and logs analytics per currency. FreeEngrgy is queued but has
    /// no analytics case.
    /// </summary>
    public void SetReward(MoneyTypes type, int cnt)
    {
        if (cnt > 0)
        {
            _RewardList.Add(new KeyValuePair<MoneyTypes, int>(type, cnt));
            switch(type)
            {
                case MoneyTypes.Gem :
                GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Gems", cnt);
                    break;
                case MoneyTypes.Coin :
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Conys", cnt);
                    break;

                case MoneyTypes.Tiara:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Tiara", cnt);
                    break;
                case MoneyTypes.Ticket:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Ticket", cnt);
                    break;
                case MoneyTypes.Energy:
                    GameAnalyticsManager.Instance.GAMoenyGetLog("mailbox", "MailBox", "Vitamins", cnt);
                    break;
            }            
        }
    }


    /// <summary>
    /// Shows one queued reward every 0.3 s under the clicked cell at x = -270 + 100 × EffectCount,
    /// so two rewards land at -270 and -170. DeleteCell follows 0.5 s after the queue empties.
    /// </summary>
    private void RewardEffect()
    {
        if (_RewardList != null)
        {
            if (_RewardList.Count <= 0)
            {
                Invoke("DeleteCell", 0.5f);
                EffectCount = 0;
                return;
            }
            
            GameExtern.Instance.CreateInGameMoneyEffect
            (
                /* type= */ _RewardList[0].Key,
                /* cost= */ _RewardList[0].Value,
                /* pos= */  new Vector3((float)(-270 + EffectCount * 100), -20f, 0f),
                /* tr= */   this.objCurClickCell.transform
            );
            
            _RewardList.RemoveAt(0);

            Invoke("RewardEffect", 0.3f);
            EffectCount++;
        }
    }

    /// <summary>
    /// Hides this cell's NewMark sprite and opens the detail popup if the mail is still in the
    /// list.
    /// </summary>
    private void ClickMailMore(GameObject cellObj)
    {
        if (!isOpenCompleted)
            return;

        UISprite[] sprites = cellObj.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals("NewMark"))
            {
                sprites[i].enabled = false;
                break;
            }
        }

        var post_id = cellObj.name.Replace("cell_", string.Empty);
        var rst = m_OperaterMail.Find(item => item.post_id.Equals(post_id));

        if (rst != null)
        {
            MailDetailPopup.Instance.Init(post_id);
        }

        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// Matches the cell against MailData by ID text. An unchecked message gets its cell refilled,
    /// and the detail popup opens only if the current local list still holds the message.
    /// </summary>
    private void ClickMessageMore(GameObject cellObj)
    {
        if (!isOpenCompleted)
            return;

        string messageID = cellObj.name.Replace("cell_", string.Empty);
        MailData messageData = MessageList.Find(item => item.ID.ToString().Equals(messageID));
        if (messageData != null)
        {
            if (!messageData.IsChecked)
                ChangeMessageCell(cellObj, messageData);
        }

        MailData data = ModelManager.Instance.GetMailManager().GetLocalMailList().Find(item => item.ID.ToString().Equals(messageID));
        if (data != null)
        {
            MessageDetailPopup.Instance.Init(messageID);
        }
        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// Refills a message cell's icon, title and body from its MailData.
    /// </summary>
    private void ChangeMessageCell(GameObject cellObj, MailData mailData)
    {
        UISprite[] sprites = cellObj.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name.Equals("CharacterIcon"))
            {
                sprites[i].spriteName = mailData.Icon;
                break;
            }
        }

        UILabel[] labels = cellObj.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < labels.Length; i++)
        {
            if (labels[i].name.Equals("StoryLabel"))
            {
                labels[i].text = mailData.Content;
            }
            else if (labels[i].name.Equals("HeadlineLabel"))
            {
                labels[i].text = mailData.Title;
            }
        }

    }

    /// <summary>
    /// Refused while a claim is pending. In the two world scenes it refreshes the world menu's mail
    /// state, then it unregisters the popup and runs the close animation, which calls Release by
    /// name.
    /// </summary>
    private void ClickClose()
    {
        if (!isOpenCompleted)
            return;

        if (isWaitServerResponse)
            return;

        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            if(WorldMenuUI.IsCreatedInstance())
                WorldMenuUI.Instance.CheckNewMail();
        }

        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");

        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// Destroys the prefab and the host object, and OnDestroy then clears the static instance.
    /// </summary>
    private void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
    #endregion

    /// <summary>
    /// Shows the number of mails still in m_OperaterMail.
    /// </summary>
    private void SetMailCount()
    {
        int v = m_OperaterMail.Count;
        m_textCenterForCount.SetText(v.ToString(), false);
    }   

    /// <summary>
    /// If no mail matches, Find returns null, Remove leaves the list unchanged and the count is
    /// shown again.
    /// </summary>
    public void DeleteMailLocal(string id)
    {
        OperaterMail operaterMail = m_OperaterMail.Find(item => item.post_id.Equals(id));                
        m_OperaterMail.Remove(operaterMail);
        SetMailCount();
    }


}
