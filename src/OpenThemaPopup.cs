/*
 * Offers the player the ways to unlock a new area. Init reads the area's data, totals the stars
 * earned in its required previous areas, builds the popup with four tiered open buttons and shows
 * the area's building in its locked pose. Pressing an open button checks gems and then coins, asks
 * for confirmation and sends an AREA_BUY request; isWaitServerResponse and isOpenSuccess keep
 * later presses from sending again. On success the world and money display are updated, events are
 * logged and the building plays its open animation, after which the popup closes itself and
 * Release starts the new area's stage. Failures show a message where needed and then close the
 * popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OpenThemaPopup : MonoBehaviour
{
    private GameObject objPrefab;
    private GameObject objShop;
    private AreaStructV2 m_AreaInfo;
    private AreaItems m_NowArea;
    private AreaItems m_PreArea;
    /// <summary>
    /// Reused for each success log and cleared before being filled.
    /// </summary>
    private Dictionary<string, object> logParams = new Dictionary<string, object>();

    /// <summary>
    /// Indexed by the numeric suffix of each "OpenBtn_n" button, so slots 0 to 3 pair with Open1 to
    /// Open4.
    /// </summary>
    private UIButton[] btnOpen = new UIButton[4];
    private UIPanel _UIPanel;
    private UIWidget _UIWidgetBg;
    /// <summary>
    /// Stars earned across the areas in RequirePreviousArea, compared with each tier's RequireStar.
    /// </summary>
    private int previousAreaStar;
    private bool isWaitServerResponse;
    private bool isOpenSuccess;
    private AreaBuyTypes openType;
    private Spine.Unity.SkeletonAnimation buildingAni;
    /// <summary>
    /// Set only when the open animation starts, and it makes Release start the new area's stage.
    /// </summary>
    private bool isOpenThema = false;
    private AreaStructOpen curAreaBuyPrice;
    /// <summary>
    /// Chooses the store tab that GoShop opens: true for coins, false for gems.
    /// </summary>
    private bool bGoCoinShop = false;

    #region Instance
    private static OpenThemaPopup _instance = null;
    public static OpenThemaPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(OpenThemaPopup)) as OpenThemaPopup;
                if (!_instance)
                {
                    var obj = new GameObject("OpenThemaPopup");
                    _instance = obj.AddComponent(typeof(OpenThemaPopup)) as OpenThemaPopup;
                }
            }
            return _instance;
        }
    }
    #endregion

    void OnDestroy()
    {
        _instance = null;

        objPrefab = null;
        objShop = null;
    }

    /// <summary>
    /// pre is the area shown in the star label and on the icons of buttons 1 to 3, and now is the
    /// area being opened. previousAreaStar must be set before CreatePopup, which writes the star
    /// label and calls SetButtonState. _UIWidgetBg must be found before CreateBuilding parents the
    /// building to it.
    /// </summary>
    public void Init(AreaItems pre, AreaItems now)
    {
        isWaitServerResponse = false;
        isOpenSuccess = false;
        PopupUIManager.Instance.AddPopup(this.gameObject);

        m_AreaInfo = JsonParse.Instance.GetItemInfo(now);
        m_NowArea = now;
        m_PreArea = pre;
        List<AreaItems> preAreaList = JsonParse.Instance.GetItemInfo(m_NowArea).RequirePreviousArea;
        previousAreaStar = GameExtern.Instance.GetThemeOpenStar(preAreaList);

        CreatePopup();

        UIWidget[] widgetArr = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetArr)
        {
            if (widget.name.Equals("Container"))
            {
                _UIWidgetBg = widget;
                break;
            }
        }

        CreateBuilding();

        // EndOpen is the named callback for the grow-in and does nothing.
        PopupUIManager.Instance.StartOpenShow_GrowEdge(_UIWidgetBg.gameObject, this.gameObject, "EndOpen");
    }

    void EndOpen()
    {
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/OpenThemaPopup")) as GameObject;
        GameObject objRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        _UIPanel = objPrefab.GetComponent<UIPanel>();

        UILabel[] labelArr = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labelArr)
        {
            if (label.name.Equals("MsgLabel"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                string key = m_AreaInfo.Description2;
                label.text = key;
            }
            else if (label.name.Equals("PreviousStarCount"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                int storeCnt = JsonParse.Instance.GetNormalStageCount(m_PreArea);
                int storeIndex = GameExtern.Instance.GetThemeIndex(m_PreArea);
                // Shows the previous area's index, name and stars as earned over maximum, where
                // the maximum is its normal stage count times 3. For example, index 4, 12 stages
                // and 20 stars give "4.<name>(20/36)".
                string strStar = storeIndex.ToString() + "." + Extern.GetMsg("THEMA_NAME_" + m_PreArea.ToString()) + "(" + previousAreaStar + "/" + (storeCnt * 3) + ")";
                label.text = strStar;
            }
        }

        UIButton[] btnArr = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btnArr)
        {
            if (btn.name.Equals("CloseBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickClose));
            }
            else if (btn.name.Contains("OpenBtn_"))
            {
                // The suffix is read as the tier, e.g. "OpenBtn_2" gives 2 and so Open3. The
                // suffix is expected to be 0 to 3, to match the four Open entries and the four
                // slots of btnOpen.
                int order = Convert.ToInt32(btn.name.Replace("OpenBtn_", string.Empty));

                AreaStructOpen areaOpenInfo = null;
                switch (order)
                {
                    case 0: areaOpenInfo = m_AreaInfo.Open1; break;
                    case 1: areaOpenInfo = m_AreaInfo.Open2; break;
                    case 2: areaOpenInfo = m_AreaInfo.Open3; break;
                    case 3: areaOpenInfo = m_AreaInfo.Open4; break;
                }

                // Bound by method name with the button itself as the argument, so ClickOpen can
                // read the tier back from the button's name.
                EventDelegate eventDelegate = new EventDelegate(this, "ClickOpen");
                eventDelegate.parameters[0] = new EventDelegate.Parameter();
                eventDelegate.parameters[0].obj = btn.gameObject;
                eventDelegate.parameters[0].expectedType = typeof(GameObject);

                EventDelegate.Add(btn.onClick, eventDelegate);
                btnOpen[order] = btn;

                UISprite[] icon = btn.gameObject.GetComponentsInChildren<UISprite>();
                foreach (UISprite spr in icon)
                {
                    if (spr.name.Equals("ThemaIcon"))
                    {
                        // Button 0 shows the area being opened, and buttons 1 to 3 show the
                        // previous area.
                        if (order >= 1)
                            spr.spriteName = "thema_" + m_PreArea.ToString();
                        else
                            spr.spriteName = "thema_" + m_NowArea.ToString();
                    }

                    if (spr.name.Equals("FreeIcon"))
                    {
                        // The free icon stays only when the tier costs neither coins nor gems, and
                        // the money icon is hidden when there is no coin cost.
                        if (areaOpenInfo.RequireCony != 0 || areaOpenInfo.RequireGem != 0)
                            spr.enabled = false;
                    }

                    if (spr.name.Equals("MoneyIcon"))
                    {
                        if (areaOpenInfo.RequireCony == 0)
                            spr.enabled = false;
                    }
                }

                UILabel[] lbl = btn.gameObject.GetComponentsInChildren<UILabel>();
                foreach (UILabel label in lbl)
                {
                    if (label.name.Equals("StarCount"))
                    {
                        label.text = areaOpenInfo.RequireStar.ToString();
                    }
                    else if (label.name.Equals("GemCount"))
                    {
                        // A zero cost leaves the label empty; any other amount is formatted with
                        // thousands grouping.
                        if (areaOpenInfo.RequireGem != 0)
                            label.text = Extern.GetByTheThousands(areaOpenInfo.RequireGem);
                        else
                            label.text = string.Empty;
                    }
                    else if (label.name.Equals("MoneyCount"))
                    {
                        if (areaOpenInfo.RequireCony != 0)
                            label.text = Extern.GetByTheThousands(areaOpenInfo.RequireCony);
                        else
                            label.text = string.Empty;
                    }
                }
            }
        }

        SetButtonState();
    }

    /// <summary>
    /// Buttons 1 to 3 are first all disabled. They are then scanned from the highest tier down, and
    /// only the first whose star requirement is met is enabled; neither loop changes button 0.
    /// Example: with 40 stars and RequireStar 90, 60 and 30 for tiers 3, 2 and 1, tiers 3 and 2 are
    /// skipped, button 1 is enabled and index stays 1. If no tier qualifies, the loop leaves index
    /// at 0.
    /// </summary>
    private void SetButtonState()
    {
        for (int i = btnOpen.Length - 1; i >= 1; i--)
        {
            btnOpen[i].enabled = false;
            UIButtonScale scale = btnOpen[i].gameObject.GetComponent<UIButtonScale>();
            scale.enabled = false;
        }

        int index;
        for (index = btnOpen.Length - 1; index >= 1; index--)
        {
            AreaStructOpen areaOpenInfo = null;
            switch (index)
            {
                case 0: areaOpenInfo = m_AreaInfo.Open1; break;
                case 1: areaOpenInfo = m_AreaInfo.Open2; break;
                case 2: areaOpenInfo = m_AreaInfo.Open3; break;
                case 3: areaOpenInfo = m_AreaInfo.Open4; break;
            }

            if (previousAreaStar < areaOpenInfo.RequireStar)
                continue;

            // IsLastStageClear returns true, so only the star count decides here.
            if (IsLastStageClear() == false)
                continue;

            UISprite spr = btnOpen[index].GetComponent<UISprite>();
            spr.spriteName = "btn02";
            spr.alpha = 1.0f;
            btnOpen[index].enabled = true;
            UIButtonScale scale = btnOpen[index].gameObject.GetComponent<UIButtonScale>();
            scale.enabled = true;
            break;
        }

        // Only when tier 3 is the one enabled is button 0 greyed out with "btn05" at 70 percent
        // alpha and disabled.
        if (index == btnOpen.Length - 1)
        {
            UISprite spr = btnOpen[0].GetComponent<UISprite>();
            spr.spriteName = "btn05";
            spr.alpha = 0.7f;
            btnOpen[0].enabled = false;
            UIButtonScale scale = btnOpen[0].gameObject.GetComponent<UIButtonScale>();
            scale.enabled = false;
        }
    }

    bool IsLastStageClear()
    {
        return true;
    }

    /// <summary>
    /// The building is parented to the container and scaled per area: 0.9, 1.2, 1.4, or 1.0 by
    /// default. It is drawn one sorting order above the panel and loops its "0_lock" pose.
    /// </summary>
    private void CreateBuilding()
    {
        GameObject obj = GameExtern.Instance.GetThemeObject(m_NowArea);
        objShop = GameObject.Instantiate(obj) as GameObject;
        objShop.transform.parent = _UIWidgetBg.gameObject.transform;
        objShop.gameObject.layer = _UIWidgetBg.gameObject.layer;

        switch (m_NowArea)
        {
            case AreaItems.A_0003:
                objShop.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
                break;
            case AreaItems.A_0015:
            case AreaItems.A_0016:
            case AreaItems.A_0018:
            case AreaItems.A_0019:
            case AreaItems.A_0020:
                objShop.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
                break;
            case AreaItems.A_0021:
                objShop.transform.localScale = new Vector3(1.4f, 1.4f, 1f);
                break;
            default:
                objShop.transform.localScale = new Vector3(1.0f, 1.0f, 1f);
                break;
        }

        buildingAni = objShop.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        buildingAni.gameObject.layer = objPrefab.layer;
        buildingAni.gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
        buildingAni.skeleton.SetToSetupPose();
        buildingAni.state.SetAnimation(0, "0_lock", true);

        // Parked far outside the view, then moved to its per-area spot by SetShopPosition 0.05
        // seconds later. An area with no case there keeps this parked position.
        objShop.transform.localPosition = new Vector3(100000, 100000, 100000);

        Invoke("SetShopPosition", 0.05f);
    }

    private void SetShopPosition()
    {
        switch (m_NowArea)
        {
            case AreaItems.A_0001:
                objShop.transform.localPosition = new Vector3(0, 100, 0);
                break;
            case AreaItems.A_0002:
                objShop.transform.localPosition = new Vector3(0, 80, 0);
                break;
            case AreaItems.A_0003:
                objShop.transform.localPosition = new Vector3(0, 100, 0);
                break;
            case AreaItems.A_0004:
                objShop.transform.localPosition = new Vector3(0, 50, 0);
                break;
            case AreaItems.A_0005:
                objShop.transform.localPosition = new Vector3(0, 50, 0);
                break;
            case AreaItems.A_0006:
                objShop.transform.localPosition = new Vector3(0, 30, 0);
                break;
            case AreaItems.A_0007:
                objShop.transform.localPosition = new Vector3(0, -60, 0);
                break;
            case AreaItems.A_0008:
                objShop.transform.localPosition = new Vector3(0, -60, 0);
                break;
            case AreaItems.A_0009:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0010:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0011:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0012:
                objShop.transform.localPosition = new Vector3(0, 10, 0);
                break;
            case AreaItems.A_0013:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0014:
                objShop.transform.localPosition = new Vector3(0, -40, 0);
                break;
            case AreaItems.A_0015:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0016:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0017:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0018:
                objShop.transform.localPosition = new Vector3(0, 20, 0);
                break;
            case AreaItems.A_0019:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0020:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
            case AreaItems.A_0021:
                objShop.transform.localPosition = new Vector3(0, 0, 0);
                break;
        }
    }

    /// <summary>
    /// Bound by name in CreatePopup. Both flags block a second purchase, one while a request is
    /// pending and one after a purchase has succeeded.
    /// </summary>
    void ClickOpen(GameObject objOpen)
    {
        if (isWaitServerResponse)
            return;

        if (isOpenSuccess)
            return;

        int order = Convert.ToInt32(objOpen.name.Replace("OpenBtn_", string.Empty));

        // openType and curAreaBuyPrice are kept on the instance because ConfirmOK runs later from
        // the confirm box and sends the tier chosen here.
        openType = AreaBuyTypes.AREA_BUY_1;

        AreaStructOpen areaOpenInfo = null;
        switch (order)
        {
            case 0: areaOpenInfo = m_AreaInfo.Open1; openType = AreaBuyTypes.AREA_BUY_1; break;
            case 1: areaOpenInfo = m_AreaInfo.Open2; openType = AreaBuyTypes.AREA_BUY_2; break;
            case 2: areaOpenInfo = m_AreaInfo.Open3; openType = AreaBuyTypes.AREA_BUY_3; break;
            case 3: areaOpenInfo = m_AreaInfo.Open4; openType = AreaBuyTypes.AREA_BUY_4; break;
        }

        curAreaBuyPrice = areaOpenInfo;

        // Gems are checked before coins, so a player short of both is sent to the gem tab. Either
        // shortage offers the shop and returns without asking for confirmation.
        if (ModelManager.Instance.GetUserData().Gem < areaOpenInfo.RequireGem)
        {
            bGoCoinShop = false;
            GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_GEM"), new PopupCallBackFunc(GoShop));
            Sound.Play(SND.LACK_SND);
            return;
        }

        if (ModelManager.Instance.GetUserData().Coin < areaOpenInfo.RequireCony)
        {
            bGoCoinShop = true;
            GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"), new PopupCallBackFunc(GoShop));
            Sound.Play(SND.LACK_SND);
            return;
        }

        int storeIndex = GameExtern.Instance.GetThemeIndex(m_NowArea);
        // The question is filled with the new area's index and name, e.g. "5.<name>".
        string msg = string.Format(Extern.GetMsg("OPEN_THEMA_QUESTION"), storeIndex + "." + Extern.GetMsg("THEMA_NAME_" + m_NowArea.ToString()));
        GameExtern.ConfirmBox(msg, new PopupCallBackFunc(ConfirmOK));
    }

    void ConfirmOK()
    {
        SendAreaBuyPacket(m_NowArea.ToString(), (int)openType);
        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// isWaitServerResponse is set before the request is queued, so ClickOpen ignores presses until
    /// RecvAreaBuyPacket clears it. The money UI buttons are disabled meanwhile, and
    /// RecvAreaBuyPacket is the completion callback.
    /// </summary>
    void SendAreaBuyPacket(string area_id, int open_type)
    {
        isWaitServerResponse = true;
        ModelManager modelManager = ModelManager.Instance;
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(modelManager.GetSessionKey(), "session_key");
        request.JsonInsertString(area_id, "area_id");
        request.JsonInsertInt(open_type, "open_type");
        request.DoneFun = this.RecvAreaBuyPacket;
        request.m_nCmd = Cmds.AREA_BUY;
        VirtualServer.Instance.PushPacket(request);
        UserMoneyUI.Instance.EnableButton(false);
    }

    void RecvAreaBuyPacket(SimpleJSON.JSONNode response, Errors error)
    {
        isWaitServerResponse = false;

        switch (error)
        {
            case Errors.NO_ERROR:
                // The opened area is the response's area.area string, parsed into AreaItems by
                // name. id drives the world update and the special events, while m_NowArea is used
                // for the logs and the later stage start.
                AreaItems id = (AreaItems)Enum.Parse(typeof(AreaItems), response["area"]["area"].Value);
                WorldObjectManager.Instance.AreaBuy(id);
                UserMoneyUI.Instance.UpdateUserMoney();
                DefaultToast.Instance.Init(Extern.GetMsg("OPEN_NEW_STORE"));
                OpenAnimation();
                // From here on ClickOpen ignores presses, even though the scheduled close has not
                // run yet.
                isOpenSuccess = true;

                //GA 리소스 소비 로깅
                int addedGem = response["user"]["add_gem"].AsInt;
                int addedCoin = response["user"]["add_coin"].AsInt;

                // add_gem and add_coin are deltas, so a negative value is a spend and is logged as
                // its absolute amount, e.g. -300 logs 300.
                if (addedGem < 0)
                    GameAnalyticsManager.Instance.GAMoenyUseLog("unlock new theme", "UnlockTheme", "Gems", Math.Abs(addedGem));
                if (addedCoin < 0)
                    GameAnalyticsManager.Instance.GAMoenyUseLog("unlock new theme", "UnlockTheme", "Conys", Math.Abs(addedCoin));

                //신규 지역 열기 로깅
                AreaItems previousAreaID = GameExtern.Instance.GetPreviousThemeID(m_NowArea);
                // Stars of the area before the new one, read from the stage model after the
                // purchase.
                int previousThemeStar = ModelManager.Instance.GetStageModel().GetAreaStars(previousAreaID);

                logParams.Clear();
                logParams.Add("Open Theme", GameExtern.Instance.GetThemeName(m_NowArea));
                logParams.Add("Open Type", (int)openType);
                logParams.Add("Previous Theme Star", previousThemeStar);
                logParams.Add("Current Gem", ModelManager.Instance.GetUserData().Gem);
                logParams.Add("Current Coin", ModelManager.Instance.GetUserData().Coin);
                GameLog.Instance.LogEvent("Theme Open", logParams);

                // The event value map stays empty, and only areas A_0005, A_0008, A_0011, A_0014
                // and A_0018 send an extra event.
                Dictionary<string, string> appsFlyerEventValue = new Dictionary<string, string>();

                //특별 로깅
                switch( id )
                {
					case AreaItems.A_0005: AppsFlyerManager.Instance.SendEventForGlobal("Theme_5 Open", appsFlyerEventValue); break;
					case AreaItems.A_0008: AppsFlyerManager.Instance.SendEventForGlobal("Theme_8 Open", appsFlyerEventValue); break;
					case AreaItems.A_0011: AppsFlyerManager.Instance.SendEventForGlobal("Theme_11 Open", appsFlyerEventValue); break;
					case AreaItems.A_0014: AppsFlyerManager.Instance.SendEventForGlobal("Theme_14 Open", appsFlyerEventValue); break;
					case AreaItems.A_0018: AppsFlyerManager.Instance.SendEventForGlobal("Theme_18 Open", appsFlyerEventValue); break;
                }
                break;
            case Errors.NOT_ENOUGHT_COIN:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"));
                Sound.Play(SND.LACK_SND);
                // Every error path closes the popup, and the two shortage errors show a message
                // first.
                ClickClose();
                break;
            case Errors.NOT_ENOUGHT_GEM:
                GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"));
                Sound.Play(SND.LACK_SND);
                ClickClose();
                break;
            default:
                ClickClose();
                break;
        }
    }

    /// <summary>
    /// Plays "1_open" once and closes the popup after the animation's duration. If there is no
    /// building animation, nothing is scheduled and isOpenThema stays false.
    /// </summary>
    private void OpenAnimation()
    {
        if (buildingAni != null)
        {
            isOpenThema = true;
            buildingAni.skeleton.SetToSetupPose();
            buildingAni.state.SetAnimation(0, "1_open", false);
            Spine.Animation build_anim = buildingAni.skeleton.data.FindAnimation("1_open");
            float animTime = build_anim.duration;
            Invoke("ClickClose", animTime);
            Sound.Play(SND.RESTAURANT_SND);
        }
    }

    void ClickClose()
    {
        // Cancels every pending Invoke on this component, such as the scheduled close or
        // SetShopPosition. Closing by hand during the open animation therefore does not run
        // ClickClose a second time.
        CancelInvoke();
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(_UIWidgetBg.gameObject, this.gameObject, "Release");
    }

    /// <summary>
    /// Runs by name when the close animation ends. After a successful open it starts the new area's
    /// stage, then destroys the building, the prefab and this object.
    /// </summary>
    void Release()
    {
        if (isOpenThema)
            WorldManager.Instance.StartStage(m_NowArea);
        Destroy(objShop);
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// The tab depends on which check in ClickOpen failed.
    /// </summary>
    void GoShop()
    {
        if (bGoCoinShop)
            StorePopupBase.Instance.Init(StoreTapKind.Coin);
        else
            StorePopupBase.Instance.Init(StoreTapKind.Gem);
    }
}
