/*
 * Holds the game's client-side data models as one persistent object, maps each server command to
 * its URL path, and applies server responses to those models. The Instance getter finds or creates
 * the object, and a created one runs Init, which builds the command table, checks that it covers
 * every Cmds name and constructs each model. Outgoing requests get their full URL and encoding
 * from GetServerPath and GetEncoding, and SetSessionKey stores the session key and sets up Crypt
 * from the login response. ParseReponse takes a finished Request and sends a nonzero result to
 * OnError, or runs a zero result through shared sections and a per-command switch that updates the
 * models and other singletons. It then calls the request's callback in both cases.
 * GameExtern.SignKey is set when a stage start succeeds and emptied when a matching clear or end
 * succeeds, so the two calls must come in that order.
 */
using System.Collections.Generic;
using UnityEngine;
using CisSDK;
using System;



/// <summary>
/// Lives on its own GameObject kept across scene loads; every model is reached through the getters
/// below rather than created by callers.
/// </summary>
public class ModelManager : MonoBehaviour
{
    /// <summary>
    /// Cached instance; set by the getter and reset to null by Clear.
    /// </summary>
    private static ModelManager _instance = null;
    /// <summary>
    /// Returns a ModelManager found in the loaded scenes if there is one, and otherwise creates
    /// one. Only an instance created here runs Init, so one found in a scene is returned with
    /// whatever state it already has.
    /// </summary>
    public static ModelManager Instance
    {
        get
        {
            // Searches loaded objects only while nothing is cached, so the search runs once per
            // lifetime of the cached instance.
            if(_instance == null)
            {
                _instance = FindObjectOfType(typeof(ModelManager)) as ModelManager;
            }

            // Still null means no ModelManager exists anywhere, so one is built here on a new
            // GameObject named ModelManager.
            if ( _instance == null)
            {
                var go = new GameObject("ModelManager");
                _instance = go.AddComponent(typeof(ModelManager)) as ModelManager;
                DontDestroyOnLoad(go);
                // Init can call Clear when JsonParse is not done, which sets _instance back to
                // null; in that case this getter returns null. An exception from Init, such as the
                // one from CheckUrl, also propagates out of this getter.
                _instance.Init();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Destroys the hosting GameObject and drops the cached reference, so the next Instance access
    /// searches or creates again and reruns Init.
    /// </summary>
    public void Clear()
    {
        Destroy(gameObject);
        _instance = null;
    }
    /// <summary>
    /// Command to relative URL path table, filled once by MakeUrl; GetServerPath appends these to
    /// the base address.
    /// </summary>
    private Dictionary<Cmds, string> m_Cmd = new Dictionary<Cmds, string>();
    private UserData m_UserData;
    private ItemModel m_ItemData;
    private StageModel m_StageModel;
    private DailyDataManager m_daily;
    private CostumeData m_Costume;
    private ScenarioData m_ScenarioData;
    private AdvertisementInfo m_AdvertisementInfo;
    private MailManager m_MailManager;
    private GuestQuestManager m_GuestQuestManager;

    /// <summary>
    /// Empty until SetSessionKey runs, and emptied again by OnError on an unstable-network error.
    /// </summary>
    private string m_SessionKey = string.Empty;
    private string m_EncryptKey = string.Empty;

    /// <summary>
    /// Order matters: MakeUrl must fill m_Cmd before CheckUrl counts it, and both run before any
    /// model is constructed. Because MakeUrl uses Dictionary.Add, running this twice on one
    /// instance would throw on the first duplicate key.
    /// </summary>
    void Init()
    {
        // JsonParse must finish loading first; without it the new object destroys itself and no
        // model is created.
        if (JsonParse.Instance.IsDone == false)
        {
            Clear();
            return;
        }
        try
        {
            MakeUrl();
            CheckUrl();
            m_UserData = new UserData();
            m_ItemData = new ItemModel();
            m_StageModel = new StageModel();
            m_daily = new DailyDataManager();
            m_MailManager = new MailManager();
            m_GuestQuestManager = new GuestQuestManager();
            m_Costume = new CostumeData();
            m_ScenarioData = new ScenarioData();
            m_AdvertisementInfo = new AdvertisementInfo();
        }
        catch(Exception e)
        {
            throw e;
        }        
    }

    void QuitApp()
    {       
        Application.Quit();
    }

    /// <summary>
    /// Compares the number of Cmds names with the number of table entries. For example, adding a
    /// new Cmds member without a MakeUrl line gives n+1 against n and throws, which stops Init and
    /// the Instance getter.
    /// </summary>
    void CheckUrl()
    {
        int nCmdCount = Enum.GetNames(typeof(Cmds)).Length;
        if (nCmdCount != m_Cmd.Count)
            throw new System.NotImplementedException("CheckUrl: " + nCmdCount + "!=" + m_Cmd.Count);
    }

    /// <summary>
    /// Returns the empty string before login and after an unstable-network error clears it.
    /// </summary>
    public string GetSessionKey()
    {
        return m_SessionKey;
    }

    /// <summary>
    /// Reads session_key and encrypt_key from the login output. Crypt gets its key first and its IV
    /// second, so the key from the latest call is the one used for later traffic.
    /// </summary>
    public void SetSessionKey(SimpleJSON.JSONNode json)
    {
        m_SessionKey = json["session_key"].Value;
        m_EncryptKey = json["encrypt_key"].Value;
        Crypt.SetKey(m_EncryptKey);
        string iv = "00000000000000000000000000000000";//32
        Crypt.SetIv(iv);
    }

    /// <summary>
    /// Builds the full URL as base address plus the table path. With PathInfo returning false, the
    /// base is always Network.Instance.GetHttp(); for example USER_INFO yields GetHttp() + "user/".
    /// </summary>
    public string GetServerPath(Cmds cmd)
    {
        string tmp;
        if (PathInfo(cmd))
        {            
            tmp = Network.Instance.GetHttps();
        }
        else
        {            
            tmp = Network.Instance.GetHttp();
        }

        // The base address is fetched before this check, but a command missing from m_Cmd still
        // throws here instead of returning a partial URL.
        if (m_Cmd.ContainsKey(cmd) == false)
            throw new System.NotImplementedException("GetServerPath: " + cmd);

        return tmp + m_Cmd[cmd];
    }

    /// <summary>
    /// Picks the payload encoding with the same PathInfo test as GetServerPath, so the URL scheme
    /// and encoding stay paired; as written every command gets Rijndael.
    /// </summary>
    public EncodingType GetEncoding(Cmds cmd)
    {
        if (PathInfo(cmd))
        {
            return EncodingType.Base64;
        }
        else
        {
            return EncodingType.Rijndael;
        }
    }

    /// <summary>
    /// Shared selector for GetServerPath and GetEncoding; it returns false for every command.
    /// </summary>
    private bool PathInfo(Cmds cmd)
    {
        return false;
    }

    /// <summary>
    /// These getters return the models built in Init. They are the same objects for the life of
    /// this instance, and ParseReponse updates them in place.
    /// </summary>
    public UserData GetUserData()
    {
        return m_UserData;
    }

    public ItemModel GetItemData()
    {
        return m_ItemData;
    }

    public StageModel GetStageModel()
    {
        return m_StageModel;
    }

    public DailyDataManager GetDailyData()
    {
        return m_daily;
    }

    
    public MailManager GetMailManager()
    {
        return m_MailManager;
    }
    public GuestQuestManager GetGuestQuestManager()
    {
        return m_GuestQuestManager;
    }

    public CostumeData GetCostumeData()
    {
        return m_Costume;
    }

    public ScenarioData GetScenarioData()
    {
        return m_ScenarioData;
    }

    public AdvertisementInfo GetAdvertisementInfo()
    {
        return m_AdvertisementInfo;
    }


    /// <summary>
    /// Registers one path per command; Dictionary.Add throws on a repeated command, and CheckUrl
    /// later requires one entry per Cmds name.
    /// </summary>
    void MakeUrl()
    {
        m_Cmd.Add(Cmds.USER_INFO, "user/");
        m_Cmd.Add(Cmds.ITEM_INFO, "item/");
        m_Cmd.Add(Cmds.ITEM_UPGRADE, "item/upgrade");
        m_Cmd.Add(Cmds.ITEM_UPGRADE_FREE, "item/upgrade_free");
        m_Cmd.Add(Cmds.STAGE_INFO, "stage/");
        m_Cmd.Add(Cmds.AREA_INFO, "stage/area");
        m_Cmd.Add(Cmds.AREA_BUY, "stage/buy");
        m_Cmd.Add(Cmds.DAILY, "user/dailyv2");
        m_Cmd.Add(Cmds.NORMAL_STAGE_START, "stage/normal/start");
        m_Cmd.Add(Cmds.NORMAL_STAGE_CLEAR, "stage/normal/clear/v3");
        m_Cmd.Add(Cmds.MASTER_STAGE_START, "stage/master/start");
        m_Cmd.Add(Cmds.MASTER_STAGE_CLEAR, "stage/master/clear/v3");
        m_Cmd.Add(Cmds.FACEBOOK, "account/merge");
        m_Cmd.Add(Cmds.FRIEND_SCORE, "stage/scorev2");
        m_Cmd.Add(Cmds.SHOP_INFO, "shopv3/info");
        m_Cmd.Add(Cmds.SHOP_TESTER, "shopv3/buy/tester");
        m_Cmd.Add(Cmds.SHOP_ANDROID, "shopv3/buy/android");
        m_Cmd.Add(Cmds.SHOP_IOS, "shopv3/buy/ios");
        m_Cmd.Add(Cmds.SHOP_WECHAT, "shopv3/buy/wechat");
        m_Cmd.Add(Cmds.SHOP_FACEBOOK, "shopv3/buy/facebook");
        m_Cmd.Add(Cmds.SHOP_ITEM, "shopv2/buy/item_160704");
        m_Cmd.Add(Cmds.REWARD_CODE, "user/reward_codev3");
        m_Cmd.Add(Cmds.POWERBALL_SPIN, "user/power_ballv4");
        m_Cmd.Add(Cmds.POWERBALL_SPIN_FREE, "user/power_ballv3");
        m_Cmd.Add(Cmds.WATCH_ADS, "user/watch_ads_10007");
        m_Cmd.Add(Cmds.STREET_CLEANING, "user/street_cleaning");
        m_Cmd.Add(Cmds.FACEBOOK_SOCIAL, "user/facebook_apprequest");
        m_Cmd.Add(Cmds.DAILY_INCOME, "user/restaurant_income");
        m_Cmd.Add(Cmds.QUEST, "user/quest");
        m_Cmd.Add(Cmds.QUEST_TRIGGER, "user/quest_trigger");
        m_Cmd.Add(Cmds.QUEST_UPDATE, "user/quest_update");
        m_Cmd.Add(Cmds.QUEST_REWARD, "user/quest_reward");
        m_Cmd.Add(Cmds.PUPPY, "user/puppyv3");
        m_Cmd.Add(Cmds.POST_MAIL, "user/post");
        m_Cmd.Add(Cmds.COSTUME_BUY, "shopv2/buy/custume");
        m_Cmd.Add(Cmds.EVENT_COSTUME_BUY, "shopv2/buy/custume/free");
        m_Cmd.Add(Cmds.SOCIAL, "social/");
        m_Cmd.Add(Cmds.SOCIAL_INVITE, "social/invitev2");
        m_Cmd.Add(Cmds.SOCIAL_GIFT_SEND, "social/gift/sendv2");
        m_Cmd.Add(Cmds.SOCIAL_GIFT_RECIVE, "social/gift/recive");
        m_Cmd.Add(Cmds.VITAMIN_SHOP, "shopv2/buy/energy");
        m_Cmd.Add(Cmds.STAGE_CHALLENGE, "stage/challenge");
        m_Cmd.Add(Cmds.STAGE_CHALLENGE_RESET, "stage/challenge/reset");
        m_Cmd.Add(Cmds.TV_ADS, "user/tv/ads");

        m_Cmd.Add(Cmds.REQUEST_TIME_BONUS, "social/request/timebonus");
        m_Cmd.Add(Cmds.POST_RECV, "social/post/recive");
        m_Cmd.Add(Cmds.POST_ALL_RECV, "social/post/recive/all");

        m_Cmd.Add(Cmds.COSTUME_EQUIP, "user/costume/equip");
        // Paths are appended to the base exactly as written, so the entries from here on keep
        // their leading slash in the final URL.
        m_Cmd.Add(Cmds.CHEFMISSION_REWARD, "/user/ingame/event/reward");

        m_Cmd.Add(Cmds.RESTAURANT_LEVELUP, "/user/restaurant_levelup");

        m_Cmd.Add(Cmds.SCENARIO_TEST, "/user/scenario/test");
        m_Cmd.Add(Cmds.SCENARIO_REWARD, "/user/scenario/reward");

        m_Cmd.Add(Cmds.RANKING_INFO, "/ranking/");
        m_Cmd.Add(Cmds.RANKING_RANK, "/ranking/rank");
        m_Cmd.Add(Cmds.RANKING_POOL, "/ranking/pool");
        m_Cmd.Add(Cmds.RANKING_STAGE_START, "/ranking/stage/start");
        m_Cmd.Add(Cmds.RANKING_STAGE_END, "/ranking/stage/end/v3");
        m_Cmd.Add(Cmds.RANKING_REGIST, "/ranking/regist");
        m_Cmd.Add(Cmds.BUY_RANKING_TICKET, "/shopv2/buy/product");
        m_Cmd.Add(Cmds.RANKING_GET_REWARD, "/ranking/reward");
        m_Cmd.Add(Cmds.RANKING_GET_REWARD_SCORE, "/ranking/reward/score");
        m_Cmd.Add(Cmds.COMPENSATION_ADS, "/shopv2/compensationads");

        m_Cmd.Add(Cmds.ANNIVERSARY_VOD, "/user/vod");

        m_Cmd.Add(Cmds.PLAY_OUT, "/stage/play_out");

        m_Cmd.Add(Cmds.ADVERTISEMENT_INFO, "user/advertisement_info");
        m_Cmd.Add(Cmds.ADVERTISEMENT_VIEW, "user/advertisement_view");
    }

    /// <summary>
    /// Entry point for every completed request. A null request returns at once without any
    /// callback. Otherwise the result code picks the error path or the success path, and
    /// req.DoneFun is called afterwards in either case.
    /// </summary>
    public void ParseReponse(Request req)
    {
        if (req == null)
            return;

        // The receive buffer is expected to hold a SimpleJSON node with result, msg and output
        // fields.
        SimpleJSON.JSONNode resJson = req.GetRecvBuf() as SimpleJSON.JSONNode;

        // Any nonzero result goes to OnError, and none of the model updates below run for that
        // response.
        if (resJson["result"].AsInt != 0)
        {
            OnError(req, resJson["result"].AsInt, resJson["msg"].Value);
        }
        else
        {

            // These type-name checks pass only when the field is a JSON object, so absent or
            // non-object fields are skipped. The three sections here are applied for every
            // successful command, before the per-command switch.
            if (resJson["output"]["ingame_event_status"].GetType().Name == "JSONClass") {
                InGameEvent.Instance.UpdataData(resJson["output"]["ingame_event_status"]);
            }

            if (resJson["output"]["special_promotion_item"].GetType().Name == "JSONClass") {
                // A promotion is replaced only when new_product is 1; any other value leaves the
                // current SpecialPromotion as it was.
                if (resJson["output"]["special_promotion_item"]["new_product"].AsInt == 1)
                    GameExtern.Instance.SpecialPromotion = new InappShopV3(resJson["output"]["special_promotion_item"], 0, JsonParse.Instance.GetLanguageText());
            }

            // Each key under scenario is one scenario id whose status is written into
            // ScenarioData. The notice flag is reset and existing menus refresh their new marks,
            // and menus that are not created are left alone.
            if (resJson["output"]["scenario"].GetType().Name == "JSONClass") {
                foreach (string key in resJson["output"]["scenario"].Keys) {
                    m_ScenarioData.Update(key, resJson["output"]["scenario"][key]["status"].AsInt);
                }
                ScenarioOpenNoticeManager.GetClass().SetIgnoreAddData(false);

                if (WorldMenuUI.IsCreatedInstance()) WorldMenuUI.Instance.RefreshAlbumNewMark();
                if (StageMenuUI.IsCreatedInstance()) StageMenuUI.Instance.RefreshVisitorNewMark();
            }

            // Per-command updates. Most commands pass output.user to UserData.Update, but
            // USER_INFO and the shop purchase cases pass the whole output object.
            switch (req.m_nCmd)
            {
                case Cmds.USER_INFO:
                    {
                        // UserData is updated before costumes are loaded, and LoadData runs last,
                        // after the inventory and equip sections have been applied.
                        m_UserData.Update(resJson["output"]);

                        // This package block also appears under NORMAL_STAGE_CLEAR and DAILY. Each
                        // package's status integer is cast to SpecialPackageStatus without a range
                        // check, and its limittime is parsed with DateTime.Parse, which throws on
                        // a value it cannot read.
                        if (resJson["output"]["SPackageProduct"].GetType().Name == "JSONClass") {
                            if (resJson["output"]["SPackageProduct"]["WelcomePackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["WelcomePackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetWelcomeShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["WelcomePackage"]["limittime"].Value);
                                JsonParse.Instance.GetWelcomeShopV3().SetLimitDate(limitTime);
                            }
                            if (resJson["output"]["SPackageProduct"]["ComebackPackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["ComebackPackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetComeBackShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["ComebackPackage"]["limittime"].Value);
                                JsonParse.Instance.GetComeBackShopV3().SetLimitDate(limitTime);
                            }

                        }

                        if (resJson["output"]["game_item"].GetType().Name == "JSONClass") {
                            JsonParse.Instance.SetIngameItemSale(resJson["output"]["game_item"]);
                        }

                        if (resJson["output"]["costume"].GetType().Name == "JSONClass") {
                            m_Costume.AddOnInventory(resJson["output"]["costume"]);
                        }

                        if (resJson["output"]["event_costume"].GetType().Name == "JSONClass") {
                            m_Costume.AddOnEventInventory(resJson["output"]["event_costume"]);
                        }

                        if (resJson["output"]["equip"].GetType().Name == "JSONClass") {
                            Config.Instance.SetCostume(resJson["output"]["equip"]);
                        }

                        if(resJson["output"]["user_star_cnt"].GetType().Name == "JSONClass") {
                            GameExtern.Instance.SetThemeStar(resJson["output"]["user_star_cnt"]);
                        }

                        GetCostumeData().LoadData();
                    }
                    break;
                case Cmds.POST_MAIL:
                    // A post_data field that is not a JSON array reaches PushPostMail as null
                    // because of the as cast.
                    m_MailManager.PushPostMail(resJson["output"]["post_data"] as SimpleJSON.JSONArray);
                    break;
                case Cmds.SHOP_TESTER:
                    m_UserData.Update(resJson["output"]);
                    if (resJson["output"]["game_item"].GetType().Name == "JSONClass") {
                        JsonParse.Instance.SetIngameItemSale(resJson["output"]["game_item"]);
                    }
                    break;
                case Cmds.SHOP_ANDROID:
                case Cmds.SHOP_IOS:
                case Cmds.SHOP_FACEBOOK:
                case Cmds.SHOP_WECHAT:
                    m_UserData.Update(resJson["output"]);
                    if (resJson["output"]["game_item"].GetType().Name == "JSONClass") {
                        JsonParse.Instance.SetIngameItemSale(resJson["output"]["game_item"]);
                    }
                    break;

                // This case reads output.user only; unlike PUPPY and ADVERTISEMENT_VIEW it does
                // not touch AdvertisementInfo.
                case Cmds.TV_ADS:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;

                // Uses the area already stored in GameExtern.AreaItem, selecting it before the
                // item update so the stage model and items refer to the same area.
                case Cmds.ITEM_INFO:
                    {
                        m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
                        m_ItemData.Update(resJson["output"]["area"].Value, resJson["output"]["item"], req.m_nCmd);
                    }
                    break;
                case Cmds.ITEM_UPGRADE:
                case Cmds.ITEM_UPGRADE_FREE:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        m_ItemData.Update(resJson["output"]["area"].Value, resJson["output"]["item"], req.m_nCmd);
                    }
                    break;
                case Cmds.STAGE_INFO:
                    {
                        // Enum.IsDefined with a string checks for an exact, case-sensitive member
                        // name. An unknown area name leaves every model unchanged instead of
                        // throwing.
                        if(Enum.IsDefined(typeof(AreaItems), resJson["output"]["area"].Value))
                        {
                            // The order is: set the area, select it, apply the normal and master
                            // stage data, then seed items from GetClearStage, which has to read
                            // the freshly updated stages.
                            GameExtern.Instance.AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), resJson["output"]["area"].Value);
                            m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
                            m_StageModel.NormalStageUpdate(resJson["output"]["stage"], Cmds.STAGE_INFO);
                            m_StageModel.MasterStageUpdate(resJson["output"]["mstages"]);
                            m_StageModel.SetMasterClear(resJson["output"]["master_clear"].AsInt);
                            m_StageModel.SetMasterChallenge(DateTime.Parse(resJson["output"]["today"].Value), resJson["output"]["master_challenge"]);
                            LocalData.Instance.SetMasterModePlayDate(GameExtern.Instance.AreaItem, resJson["output"]["today"].Value);
                            m_ItemData.SetDefault(GameExtern.Instance.AreaItem, m_StageModel.GetClearStage());
                        }
                    }
                    break;
                // Unlike STAGE_INFO, the two challenge cases parse the area without IsDefined, so
                // an unknown name throws ArgumentException out of ParseReponse before the callback
                // runs.
                case Cmds.STAGE_CHALLENGE_RESET:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        GameExtern.Instance.AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), resJson["output"]["area"].Value);
                        m_StageModel.SetMasterChallenge(DateTime.Parse(resJson["output"]["today"].Value), resJson["output"]["master_challenge"]);
                    }
                    break;
                case Cmds.STAGE_CHALLENGE:
                    {


                        GameExtern.Instance.AreaItem = (AreaItems)Enum.Parse(typeof(AreaItems), resJson["output"]["area"].Value);
                        m_StageModel.SetMasterChallenge(DateTime.Parse(resJson["output"]["today"].Value), resJson["output"]["master_challenge"]);
                    }
                    break;
                case Cmds.NORMAL_STAGE_CLEAR:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        m_StageModel.SelectArea(GameExtern.Instance.AreaItem);


                        m_StageModel.NormalStageUpdate(resJson["output"]["best"], Cmds.NORMAL_STAGE_CLEAR);

                        // The signed key from the stage start is consumed by this clear and
                        // emptied, so a later clear needs a new start.
                        GameExtern.Instance.SignKey = string.Empty;

                        if (resJson["output"]["SPackageProduct"].GetType().Name == "JSONClass") {
                            if (resJson["output"]["SPackageProduct"]["WelcomePackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["WelcomePackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetWelcomeShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["WelcomePackage"]["limittime"].Value);
                                JsonParse.Instance.GetWelcomeShopV3().SetLimitDate(limitTime);
                            }

                            if (resJson["output"]["SPackageProduct"]["ComebackPackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["ComebackPackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetComeBackShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["ComebackPackage"]["limittime"].Value);
                                JsonParse.Instance.GetComeBackShopV3().SetLimitDate(limitTime);
                            }
                        }
                    }
                    break;
                case Cmds.MASTER_STAGE_CLEAR:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        m_StageModel.SelectArea(GameExtern.Instance.AreaItem);
                        m_StageModel.MasterStageUpdate(resJson["output"]["best"]);

                        // Same as the normal clear: the master run's signed key is dropped once
                        // the server accepts the clear.
                        GameExtern.Instance.SignKey = string.Empty;
                    }
                    break;
                case Cmds.AREA_INFO:
                    {
                        m_StageModel.SetAreaInfo(resJson["output"]["areas"] as SimpleJSON.JSONArray);
                    }
                    break;
                case Cmds.AREA_BUY:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        m_StageModel.SetAreaInfo(resJson["output"]["area"]);
                    }
                    break;
                // comeback_info is optional and is applied only when present as an object; the
                // bonus is passed on without a check.
                case Cmds.DAILY:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        m_daily.ReciveBonus(resJson["output"]["bonus"]);

                        if (resJson["output"]["comeback_info"].GetType().Name == "JSONClass") {
                            m_daily.RecveComebackBonus(resJson["output"]["comeback_info"]);
                        }

                        if (resJson["output"]["SPackageProduct"].GetType().Name == "JSONClass") {
                            if (resJson["output"]["SPackageProduct"]["WelcomePackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["WelcomePackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetWelcomeShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["WelcomePackage"]["limittime"].Value);
                                JsonParse.Instance.GetWelcomeShopV3().SetLimitDate(limitTime);
                            }

                            if (resJson["output"]["SPackageProduct"]["ComebackPackage"].GetType().Name == "JSONClass") {
                                int status = resJson["output"]["SPackageProduct"]["ComebackPackage"]["status"].AsInt;
                                SpecialPackageStatus _status = (SpecialPackageStatus)status;
                                JsonParse.Instance.GetComeBackShopV3().SetStatus(_status);

                                DateTime limitTime = DateTime.Parse(resJson["output"]["SPackageProduct"]["ComebackPackage"]["limittime"].Value);
                                JsonParse.Instance.GetComeBackShopV3().SetLimitDate(limitTime);
                            }
                        }
                    }
                    break;

                // Start responses may carry a signed key; it is stored only when signed_key is a
                // scalar value, so a start without one leaves any previous key in place.
                case Cmds.NORMAL_STAGE_START:
                case Cmds.MASTER_STAGE_START:
                case Cmds.POST_RECV:

                    if(resJson["output"]["game_item"].GetType().Name == "JSONClass")
                    {
                        JsonParse.Instance.SetIngameItemSale(resJson["output"]["game_item"]);
                    }
                    if (resJson["output"]["signed_key"].GetType().Name == "JSONData")
                    {
                        GameExtern.Instance.SignKey = resJson["output"]["signed_key"].Value;
                    }
                    m_UserData.Update(resJson["output"]["user"]);
                    break;
                case Cmds.POST_ALL_RECV:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;

                // Runs after an account merge. The local user id is compared with assign_userid
                // after every '-' in it is replaced by '0'; for example "12-34" is compared as
                // "12034".
                case Cmds.FACEBOOK:
                    {
                        // A different id means the device now holds another account's data, so
                        // local hashes, per-area stage data and item data are reset.
                        if(GameSetting.Instance.UserID.Equals(resJson["output"]["assign_userid"].Value.Replace('-', '0')) == false)
                        {
                            LocalData.Instance.SetDefaultHash(HashItems.USER);
                            LocalData.Instance.SetDefaultHash(HashItems.AREAS);
                            LocalData.Instance.SetDefaultHash(HashItems.QUEST);
                            // Each area except NONE is selected in turn so that Clear acts on that
                            // area's stage data.
                            foreach (AreaItems areaItem in Enum.GetValues(typeof(AreaItems)))
                            {
                                if(areaItem == AreaItems.NONE)
                                {
                                    continue;
                                }
                                m_StageModel.SelectArea(areaItem);
                                m_StageModel.Clear();
                            }
                            m_ItemData.Clear();
                        }
                    }
                    break;
                case Cmds.FRIEND_SCORE:
                    break;
                case Cmds.SHOP_INFO:
                    break;

                // FRIEND_SCORE, SHOP_INFO and SOCIAL make no model change here; their data reaches
                // only the request callback.
                case Cmds.RANKING_INFO:
                    m_UserData.Update(resJson["output"]["user"]);
                    RankingEvent.Instance.SetClearStage(resJson["output"]["normal_stage"]);
                    RankingEvent.Instance.SetUserInfoRankingStage(resJson["output"]["ranking_stage"]);
                    RankingEvent.Instance.SetWinnerHistory(resJson["output"]["winner_history"], false);

                    // medal_reward_step is applied only when it is an array in this case.
                    if (resJson["output"]["medal_reward_step"].GetType().Name == "JSONArray") {
                        RankingEvent.Instance.SetMedalMissionStepInfo(resJson["output"]["medal_reward_step"] as SimpleJSON.JSONArray);
                    }

                    break;
                case Cmds.RANKING_STAGE_START:
                    m_UserData.Update(resJson["output"]["user"]);

                    if (resJson["output"]["signed_key"].GetType().Name == "JSONData") {
                        GameExtern.Instance.SignKey = resJson["output"]["signed_key"].Value;
                    }

                    break;
                // Leaderboard blocks are optional and applied only when they are objects. The
                // medal arrays below are passed without a type check, so a non-array arrives as
                // null.
                case Cmds.RANKING_STAGE_END:
                    m_UserData.Update(resJson["output"]["user"]);
                    RankingEvent.Instance.SetWinnerHistory(resJson["output"]["winner_history"], false);
                    RankingEvent.Instance.SetUserInfoRankingStage(resJson["output"]["ranking_stage"]);

                    if (resJson["output"]["rank"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetMyRankingLeaderBoardInfo(resJson["output"]["rank"]);
                    }

                    if (resJson["output"]["scorerank"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetMyRankingScoreLeaderBoardInfo(resJson["output"]["scorerank"]);
                    }

                    if (resJson["output"]["scoretop"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetRankingScoreLeaderBoardInfo(resJson["output"]["scoretop"]);
                    }

                    if (resJson["output"]["best_score"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetBestScoreInfo(resJson["output"]["best_score"]);
                    }

                    RankingEvent.Instance.SetMedalMissionStepInfo(resJson["output"]["medal_reward_step"] as SimpleJSON.JSONArray);
                    RankingEvent.Instance.SetNowMedalMissionStepInfo(resJson["output"]["medal_step"] as SimpleJSON.JSONArray);

                    // Ends the ranking run's signed key, matching the key stored by
                    // RANKING_STAGE_START.
                    GameExtern.Instance.SignKey = string.Empty;

                    break;
                case Cmds.RANKING_REGIST:

                    m_UserData.Update(resJson["output"]["user"]);
                    RankingEvent.Instance.SetUserInfoRankingStage(resJson["output"]["ranking_stage"]);

                    break;
                case Cmds.RANKING_RANK:
                    RankingEvent.Instance.SetRankingLeaderBoardInfo(resJson["output"]["top"]);

                    if (resJson["output"]["rank"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetMyRankingLeaderBoardInfo(resJson["output"]["rank"]);
                    }

                    if (resJson["output"]["scoretop"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetRankingScoreLeaderBoardInfo(resJson["output"]["scoretop"]);
                    }

                    if (resJson["output"]["scorerank"].GetType().Name == "JSONClass") {
                        RankingEvent.Instance.SetMyRankingScoreLeaderBoardInfo(resJson["output"]["scorerank"]);
                    }
                    break;
                case Cmds.RANKING_GET_REWARD:
                    m_UserData.Update(resJson["output"]["user"]);
                    RankingEvent.Instance.SetUserInfoRankingStage(resJson["output"]["ranking_stage"]);

                    break;
                case Cmds.RANKING_GET_REWARD_SCORE:
                    m_UserData.Update(resJson["output"]["user"]);
                    RankingEvent.Instance.SetUserInfoRankingStage(resJson["output"]["ranking_stage"]);
                    break;
                case Cmds.REWARD_CODE:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;
                case Cmds.SHOP_ITEM:
                    {
                        m_UserData.Update(resJson["output"]["user"]);
                        // The item name must match an InGameItems member exactly; Enum.Parse
                        // throws on anything else, which skips the callback.
                        InGameItems _item = (InGameItems)Enum.Parse(typeof(InGameItems), resJson["output"]["item"].Value);
                        JsonParse.Instance.SetIngameItemSale(_item, true);
                    }
                    break;
                case Cmds.POWERBALL_SPIN:
                case Cmds.POWERBALL_SPIN_FREE:
                case Cmds.WATCH_ADS:
                case Cmds.STREET_CLEANING:
                case Cmds.FACEBOOK_SOCIAL:
                case Cmds.DAILY_INCOME:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;
                case Cmds.PUPPY:
                    m_UserData.Update(resJson["output"]["user"]);

                    // Reaches AdvertisementInfo through the Instance getter, which returns this
                    // object while it is the cached instance.
                    if (resJson["output"]["advertisement"].GetType().Name == "JSONClass" ) {
                        ModelManager.Instance.GetAdvertisementInfo().ChangeAdvertisementInfo(resJson["output"]["advertisement"]);
                    }
                    
                    break;
                case Cmds.SOCIAL_INVITE:
                case Cmds.SOCIAL_GIFT_SEND:
                case Cmds.SOCIAL_GIFT_RECIVE:
                case Cmds.VITAMIN_SHOP:
                case Cmds.RESTAURANT_LEVELUP:
                case Cmds.BUY_RANKING_TICKET:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;
                // A full quest load: the manager is reset with Init, counts are loaded with the
                // true flag, and the hash is recomputed last.
                case Cmds.QUEST:
                    m_GuestQuestManager.Init();
                    m_GuestQuestManager.InitTriggerCount(resJson["output"]["trigger"] as SimpleJSON.JSONArray, true);
                    m_GuestQuestManager.InitQuestCount(resJson["output"]["quest"] as SimpleJSON.JSONArray, true);
                    m_GuestQuestManager.UpdateQuestHash();
                    break;
                // Incremental quest changes use the Set methods on the existing state instead of
                // Init, then refresh the hash the same way.
                case Cmds.QUEST_TRIGGER:
                case Cmds.QUEST_UPDATE:
                    m_GuestQuestManager.SetTriggerCount(resJson["output"]["trigger"] as SimpleJSON.JSONArray);
                    m_GuestQuestManager.SetQuestCount(resJson["output"]["quest"] as SimpleJSON.JSONArray);
                    m_GuestQuestManager.UpdateQuestHash();
                    break;
                case Cmds.QUEST_REWARD:
                    m_UserData.Update(resJson["output"]["user"]);
                    m_GuestQuestManager.SetTriggerCount(resJson["output"]["trigger"] as SimpleJSON.JSONArray);
                    m_GuestQuestManager.SetQuestCount(resJson["output"]["quest"] as SimpleJSON.JSONArray);
                    m_GuestQuestManager.UpdateQuestHash();
                    break;
                case Cmds.COSTUME_BUY:
                    m_UserData.Update(resJson["output"]["user"]);
                    m_Costume.AddOnInventory(resJson["output"]["costume"]);
                    break;
                case Cmds.EVENT_COSTUME_BUY:
                    m_UserData.Update(resJson["output"]["user"]);
                    m_Costume.AddOnEventInventory(resJson["output"]["event_costume"]);
                    break;
                case Cmds.SOCIAL:
                    break;

                case Cmds.COMPENSATION_ADS:
                    m_UserData.Update(resJson["output"]["user"]);
                    break;

                case Cmds.ADVERTISEMENT_INFO:
                    m_AdvertisementInfo.SetAdvertisementInfo(resJson["output"]);
                    break;

                case Cmds.ADVERTISEMENT_VIEW:
                    m_UserData.Update(resJson["output"]["user"]);
                    if (resJson["output"]["advertisement"].GetType().Name == "JSONClass") {
                        ModelManager.Instance.GetAdvertisementInfo().ChangeAdvertisementInfo(resJson["output"]["advertisement"]);
                    }
                    break;

                default:
                    break;
            }
        }

        // The callback receives output and the raw result cast to Errors. It runs for both success
        // and error responses, after OnError or the model updates.
        if (req.DoneFun != null)
        {
            // An exception thrown inside the callback is caught here, so it does not leave
            // ParseReponse.
            try
            {
                req.DoneFun(resJson["output"], (Errors)resJson["result"].AsInt);
            }
            catch(Exception e)
            {

            }
        }
    }


    /// <summary>
    /// Maps a nonzero result to a reaction. Some errors restart via the title scene, some show an
    /// OK box, and DUPLECATION_CMD and any code without a case do nothing.
    /// </summary>
    void OnError(Request req, int error, string msg)
    {
        switch((Errors)error)
        {
            // Except for NORMAL_STAGE_CLEAR, an unstable network empties the session key. The
            // request is handed to VirtualServer only while its connect status is true, and that
            // status is switched off first, so later failures are not pushed until it is set
            // again.
            case Errors.UNSTABLE_NETWORK:
                if(req.m_nCmd != Cmds.NORMAL_STAGE_CLEAR)
                {
                    m_SessionKey = string.Empty;
                    if (VirtualServer.Instance.GetConnectStatus())
                    {
                        VirtualServer.Instance.SetConnectStatus(false);
                        VirtualServer.Instance.PushPacket(req);
                    }
                }
                break;
            case Errors.BAD_REQUEST:
            case Errors.FORBIDDEN:
            case Errors.NOT_FOUND:
            case Errors.METHOD_NOT_ALLOWED:
            case Errors.NOT_ACCEPTABLE:
            case Errors.INTERNAL_SERVER_ERROR:
            case Errors.NOT_IMPLEMENTED:
            case Errors.BAD_GATEWAY:
            case Errors.SERVICE_UNAVAILABLE:
            case Errors.GATEWAY_TIMEOUT:
            case Errors.MIS_MATCH_HASH:
                // FRIEND_SCORE, REQUEST_TIME_BONUS and RANKING_POOL fail silently; every other
                // command shows a network trouble box whose OK restarts the game.
                switch(req.m_nCmd)
                {
                    case Cmds.FRIEND_SCORE:
                    case Cmds.REQUEST_TIME_BONUS:
                    case Cmds.RANKING_POOL:
                        break;
                    default:
                        // Builds "Error: <localized text>\n<user id>,<version>,<error code>" so
                        // the box shows who failed, on which build and with which code.
                        string sMsg = string.Format("Error: {0}\n{1},{2},{3}", Extern.GetMsg("NETWORK_TROUBLE"), GetUserData().UserID, GameSetting.VERSION, error);
                        GameExtern.OkBox(sMsg, RestartGame);
                        break;
                }
                break;
            case Errors.DUPLECATION_CMD:
                break;
            // An invalid session sends the player back to the title scene once they press OK.
            case Errors.UNAUTHORIZED:
                GameExtern.OkBox(Extern.GetMsg("INVAILID_SESSION"), RestartGame);
                break;


            // msg holds the time when the action can be retried. The remaining minutes are shown,
            // truncated toward zero; for example a time 90 seconds ahead gives 1.5 minutes, shown
            // as 1.
            case Errors.TRY_NEXT:
                try
                {
                    DateTime time = DateTime.Parse(msg);
                    TimeSpan diff = time - Extern.GetCurTime();
                    string sResult = String.Format(Extern.GetMsg("TRY_NEXT_SERVERERROR"), (int)diff.TotalMinutes);
                    GameExtern.OkBox(sResult);
                }
                catch
                {
                    // Reached when msg is not a readable date or the localized format string does
                    // not fit its argument.
                    GameExtern.OkBox(Extern.GetMsg("DEFAULT_COMMONERROR"));
                }
                break;
            case Errors.NOT_FOUND_PRODUCT:
                GameExtern.OkBox(Extern.GetMsg("NOT_FOUND_PRODUCT"));
                break;
            case Errors.EXPIRED_COSTUME:
                GameExtern.OkBox(Extern.GetMsg("EXPIRED_COSTUME"));
                break;
            case Errors.CODE_GROUP_LIMIT:
                GameExtern.OkBox(Extern.GetMsg("CODE_GROUP_LIMIT"));
                break;
            case Errors.FUNCTION_STOPPED:
                GameExtern.OkBox(Extern.GetMsg("FUNCTION_STOPPED_SERVERERROR"));
                break;
            // The server's msg is inserted into the localized update text. A format failure falls
            // back to the generic error box, so the player still sees a message.
            case Errors.REQUIRE_UPDATE:
                try
                {
                    string sResult = String.Format(Extern.GetMsg("REQUIRE_UPDATE_SERVERERROR"), msg);                            
                    GameExtern.OkBox(sResult);
                }
                catch
                {
                    GameExtern.OkBox(Extern.GetMsg("DEFAULT_COMMONERROR"));
                }
                break;

                
        }
    }

    /// <summary>
    /// OK-button callback for the restart paths in OnError; it returns to the title scene.
    /// </summary>
    void RestartGame()
    {
        Extern.GoTitleScene();
    }
}
