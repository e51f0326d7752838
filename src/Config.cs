/*
 * Keeps this install's persistent settings in one singleton component. Init sets the platform,
 * then loads config.dat, then loads the font that the load chose. The file is a JSON object,
 * encrypted through Crypt with Extern's save key and IV. A missing or unparsable file is replaced
 * by defaults from NewFile. The stage tables, language, font type, timers, notice, share list and
 * consent strings all live in fields here. Most setters rewrite the whole file at once through
 * SaveConfig. GameExtern's area is written during load and read back on every save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class Config : MonoBehaviour {

    /// <summary>
    /// Lazily finds an existing Config in the scene. If there is none, it creates a GameObject
    /// marked DontDestroyOnLoad, so the same instance survives scene changes.
    /// </summary>
    public static Config Instance
    {
        get {
            if( _instance == null ) {

                _instance = FindObjectOfType( typeof(Config) ) as Config;
            }

            if( _instance == null ) {

                GameObject sobj = new GameObject( "Config" );

                _instance = sobj.AddComponent( typeof(Config) ) as Config;

                DontDestroyOnLoad(sobj);
            }

            return _instance;
        }
    }
    private static Config _instance = null;

    public string AGREE_GDPR_VER {
        get{ return m_strAgreeGDPRVer; }
        // Assigning through this property writes the file at once, so LoadConfig and NewFile also
        // trigger saves when they reset it.
        set{ m_strAgreeGDPRVer = value; SaveConfig(); }
    }

    public string AGREE_TIME_FOR_GDPR {
        get{ return m_strAgreeTimeForGDPR; } 
        set{ m_strAgreeTimeForGDPR = value; SaveConfig(); }
    }

    //  初期処理
    public void Init()
    {
        // The platform must be set and LoadConfig must run before LoadFont, because the font to
        // load comes from m_FontType as LoadConfig or NewFile set it.
        m_Platform = Platforms.GOOGLE;
        LoadConfig();
        LoadFont();
    }

    //  サポート言語を確認して適用
    public void ApplySupportLanguage(List<SystemLanguageEx> supported)
    {
        // Only the language value is changed here. Nothing is saved and the font type is not
        // recomputed. A null list throws.
        if(!supported.Contains(LANGUAGE))
        LANGUAGE = SystemLanguageEx.English;
    }

    //	フォントの取得
    public Font FONT { get { return m_Font; } }

    /// 言語の取得
    public SystemLanguageEx LANGUAGE {
        get { return m_Language; }
        set {
            m_Language = value;
        }
    }

    public bool IsNew { get { return _isNew; } }
    public string GUID { get { return m_GUID; } }
    public int PLATFORM { get { return (int)m_Platform; } }
    public string PLATFORM_NAME { get { return m_Platform.ToString(); } }
    public string PLATFORM_ID { 
        get { return m_PlatformID; }  
        set {
            m_PlatformID = value;
        }
    }
    
    //	表示用IDの取得
    public string GetPlatformDisplayID() 
    {
        // Returns PLATFORM_ID unchanged; an unset ID gives the empty string.
        string id = string.Empty;
        id = PLATFORM_ID;
        return id;
    }

    //	GUIDを新しく作り直す
    public void NewMakeGUID()
    {
        // The new identifier replaces the old one and is persisted immediately.
        m_GUID = System.Guid.NewGuid().ToString();
        SaveConfig();
    }

    //*-------------------------------------------------------------
    // メンバ変数
    private bool _isNew;
    private string m_GUID = string.Empty;
    private Platforms m_Platform;
    private string m_PlatformID = string.Empty;
    /// <summary>
    /// Keyed by AreaItems name with the stage number stored as a string. NewFile and
    /// ClearFocusStage reset every area except NONE to "0".
    /// </summary>
    private JSONClass m_FocusNormalStage = new JSONClass();
    private JSONClass m_FocusMasterStage = new JSONClass();
    /// <summary>
    /// Same layout as the focus tables, but the default per area is "1" instead of "0".
    /// </summary>
    public JSONClass m_UpgradeLookStage = new JSONClass();
    public FONT_TYPE m_FontType;
    private SystemLanguageEx m_Language;
    private string m_strAgreeGDPRVer = string.Empty;
    private string m_strAgreeTimeForGDPR = string.Empty;
    /// <summary>
    /// Cache keyed by FONT_TYPE name, filled by LoadFont and GetFontForType.
    /// </summary>
    private Dictionary<string, Font> m_dicFont = new Dictionary<string, Font>(); //使用するフォントを切り替えるリスト
    private Font m_Font;

    //--広告鑑賞
    public DateTime m_AdsWatchTime;
    //--ギフト送信クールタイム取得
    public DateTime m_SendGiftTime;
    //--非表示にするお知らせの表示の日時
    public string m_NotShowNoticeTime;
    //--表示したお知らせのID
    public string m_NoticeID;

    //--シェアリスト
    public List<string> m_ShareList = new List<string>();

    //--美容室選択中、王様が美容室の髪型のマークを付けるためのフラグ
    public bool m_BeautyShopMark;

    //--現在のランキング開始予定で使ってたイベント
    public string m_strRankingStartEventID;
    
    //  コスチューム一覧
    public Dictionary<CostumeParts, string> m_CostumeList = new Dictionary<CostumeParts, string>();

    /// <summary>
    /// Neither loaded nor saved in this class.
    /// </summary>
    public bool m_bSendAgreeGDPR;

    public Config()
    {

    }

    //*-------------------------------------------------------------
    // 内部処理

    void LoadConfig()
    {
        // Stays empty if the file is missing. NewFile then supplies every value and saves.
        string strJsonString = string.Empty;

        string fpath = Extern.GetFilePath("config.dat");
        if(!Extern.GetFileExists(fpath))
        {
            NewFile();
        }
        else
        {
            _isNew = false;
            // DecryptRJ256FromKey returns the empty string when decryption fails, so a corrupt
            // file reaches the parser as an empty text.
            strJsonString = Crypt.DecryptRJ256FromKey(Extern.LoadFile(fpath), Extern.SAVE_KEY, Extern.SAVE_IV);
            JSONNode j = null;
            try
            {
                j = JSONNode.Parse(strJsonString);
            }
            catch
            {
                // A parse exception discards the file's contents: NewFile resets every field to
                // defaults and writes a fresh file. If Parse returns null instead, no field is
                // loaded and nothing is written.
                NewFile();
                return;
            }

            if(j != null)
            {
                string areaKey = j["area"].Value;
                // An area name that AreaItems does not define, or the name "None", is replaced by
                // "A_0003" before it is handed to GameExtern below.
                if(!Enum.IsDefined(typeof(AreaItems), areaKey)) areaKey = "A_0003";
                if(areaKey.CompareTo("None") == 0) areaKey = "A_0003";

                // Each block below checks the concrete node type name. This separates a value
                // stored in the file from whatever the indexer returns for an absent key. Absent
                // keys get the same defaults NewFile uses.
                m_GUID = j["guid"].Value;

                //  以下を書き加えて新しいコードに対応
                if(j["stage"].GetType().Name.Equals("JSONClass"))
                {
                    m_FocusNormalStage = j["stage"] as JSONClass;
                }
                else
                {
                    foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
                    {
                        if(item == AreaItems.NONE) continue;
                        m_FocusNormalStage[item.ToString()] = "0";
                    }
                }

                if(j["master_stage"].GetType().Name.Equals("JSONClass"))
                {
                    m_FocusMasterStage = j["master_stage"] as JSONClass;
                }
                else
                {
                    foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
                    {
                        if(item == AreaItems.NONE) continue;
                        m_FocusMasterStage[item.ToString()] = "0";
                    }
                }

                if(j["upgrade_look_stage"].GetType().Name.Equals("JSONClass"))
                {
                    m_UpgradeLookStage = j["upgrade_look_stage"] as JSONClass;
                }
                else
                {
                    foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
                    {
                        if(item == AreaItems.NONE) continue;
                        m_UpgradeLookStage[item.ToString()] = "1";
                    }
                }


                if(j["language"].GetType().Name.Equals("JSONData"))
                {
                    // Enum.Parse throws for a name that SystemLanguageEx does not define, and that
                    // exception is not caught in this method.
                    LANGUAGE = (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), j["language"].Value);
                    // A saved English setting is switched to Hindi when the device language
                    // reports Hindi.
                    if(LANGUAGE == SystemLanguageEx.English && UtilityEx.GetCurLanguageEx() == SystemLanguageEx.Hindi)
                    {
                        LANGUAGE = SystemLanguageEx.Hindi;
                    }
                }
                else
                {
                    LANGUAGE = SystemLanguageEx.English;
                }

                if(j["font"].GetType().Name.Equals("JSONData"))
                {
                    // The stored font is kept unless the language forces one. Japanese always gets
                    // MARUFOPRO and Thai gets NOTOSANSTHAI, whatever was saved.
                    m_FontType = (FONT_TYPE)Enum.Parse(typeof(FONT_TYPE), j["font"].Value);

                    switch (LANGUAGE)
                    {
                        case SystemLanguageEx.Japanese: m_FontType = FONT_TYPE.MARUFOPRO; break;
                        case SystemLanguageEx.Thai:     m_FontType = FONT_TYPE.NOTOSANSTHAI; break;
                    }

                    if(m_FontType == FONT_TYPE.NANUMGOTHICBOLD)
                    {
                        m_FontType = FONT_TYPE.NOTOSANSKRMEDIUM;    //  表示が挙動不審になるので代替
                    }
                }
                else
                {
                    // Without a stored font, the type is derived from the language just loaded, so
                    // language must be read first.
                    SetFontType();
                }

                if(j["ads_time"].GetType().Name.Equals("JSONData"))
                {
                    // Parses the "yyyy-MM-dd HH:mm:ss" text that SaveConfig writes. When the key
                    // is absent the default DateTime (MinValue) is used.
                    m_AdsWatchTime = DateTime.Parse(j["ads_time"].Value);
                }
                else
                {
                    m_AdsWatchTime = new DateTime();
                }

                if(j["gift_time"].GetType().Name.Equals("JSONData"))
                {
                    m_SendGiftTime = DateTime.Parse(j["gift_time"].Value);
                }
                else
                {
                    m_SendGiftTime = new DateTime();
                }

                if(j["notice_time"].GetType().Name.Equals("JSONData"))
                {
                    m_NotShowNoticeTime = j["notice_time"].Value;
                }
                else
                {
                    m_NotShowNoticeTime = string.Empty;
                }

                if(j["notice_id"].GetType().Name.Equals("JSONData"))
                {
                    m_NoticeID = j["notice_id"].Value;
                }
                else
                {
                    m_NoticeID = string.Empty;
                }

                if(j["beautyshop_mark"].GetType().Name.Equals("JSONData"))
                {
                    // SaveConfig stores this flag as bool.ToString(), so "True" or "False" is read
                    // back here.
                    m_BeautyShopMark = j["beautyshop_mark"].AsBool;
                }
                else
                {
                    // A missing flag defaults to true, the same as in NewFile.
                    m_BeautyShopMark = true;
                }

                //--現在のランキング開始予定で使ってたイベント
                if(j["m_strRankingStartEventID"].GetType().Name.Equals("JSONData"))
                {
                    m_strRankingStartEventID = j["m_strRankingStartEventID"].Value;
                }
                else
                {
                    m_strRankingStartEventID = string.Empty;
                }

                //--シェアリスト
                if(j["facebook_share"].GetType().Name.Equals("JSONArray"))
                {
                    // Stored IDs are appended to m_ShareList, which starts empty on a new
                    // instance.
                    JSONArray Array = j["facebook_share"].AsArray;
                    if( Array.Count > 0 )
                    {
                        for( int i = 0; i < Array.Count; ++i )
                        {
                            m_ShareList.Add( Array[i].Value );
                        }
                    }
                }
                // Hands GameExtern the validated area before the consent fields are read. The
                // saves those fields trigger then store this area.
                GameExtern.Instance.SetAreaInfo(areaKey,0,0);
                //--GDPRの同意確認
                if( j["m_strAgreeGDPRVer"].GetType().Name.Equals("JSONData") )
                {
                    // Setting through the property saves, so a successful load writes the file
                    // twice more.
                    AGREE_GDPR_VER = j["m_strAgreeGDPRVer"].Value;
                }
                else
                {
                    AGREE_GDPR_VER = string.Empty;
                }
                if( j["m_strAgreeTimeForGDPR"].GetType().Name.Equals("JSONData") )
                {
                    AGREE_TIME_FOR_GDPR = j["m_strAgreeTimeForGDPR"].Value;
                }
                else
                {
                    AGREE_TIME_FOR_GDPR = string.Empty;
                }
            }
        }
    }

    void LoadFont()
    {
        // Loads Resources/Fonts/<type name>. If no Font asset exists there, m_Font and the cache
        // entry are null.
        m_Font = Resources.Load("Fonts/" + m_FontType.ToString()) as Font;
        m_dicFont[m_FontType.ToString()] = m_Font;
    }

    void NewFile() 
    {
        _isNew = true;
        // The first entry of GameExtern's theme sequence becomes the starting area.
        string areaKey = GameExtern.Instance.ThemeSeq[0].ToString();

        // A generic Chinese device language is stored as ChineseTraditional; any other device
        // language is used as is.
        if(UtilityEx.GetCurLanguageEx() != SystemLanguageEx.Chinese)
        {
            LANGUAGE = UtilityEx.GetCurLanguageEx();
        }
        else
        {
            LANGUAGE = SystemLanguageEx.ChineseTraditional;
        }

        // Must follow the language assignment, since SetFontType reads LANGUAGE.
        SetFontType();
        
        m_GUID = System.Guid.NewGuid().ToString();

        //  以下を書き加えて新しいコードに対応
        foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if(item == AreaItems.NONE) continue;
            m_FocusNormalStage[item.ToString()] = "0";
            m_FocusMasterStage[item.ToString()] = "0";
            // Normal and master focus start at "0" and the upgrade look stage at "1" for every
            // area except NONE.
            m_UpgradeLookStage[item.ToString()] = "1";
        }

        m_AdsWatchTime = new DateTime();
        m_SendGiftTime = new DateTime();
        m_NotShowNoticeTime = string.Empty;
        m_NoticeID = string.Empty;

        m_BeautyShopMark = true;
        m_strRankingStartEventID = string.Empty;

        AGREE_GDPR_VER = string.Empty;
        AGREE_TIME_FOR_GDPR = string.Empty;

        // SaveConfig writes GameExtern's current area string. The new areaKey is only applied on
        // the next line, so this file holds whatever area GameExtern reported before.
        SaveConfig();
        GameExtern.Instance.SetAreaInfo(areaKey,0,0);
    }

    /// <summary>
    /// json:focusNormalStageをクリアする
    /// </summary>
    public void ClearFocusStage()
    {
        // Only memory changes; the caller must call SaveConfig to persist the cleared tables.
        foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if(item == AreaItems.NONE) continue;
            m_FocusNormalStage[item.ToString()] = "0";
            m_FocusMasterStage[item.ToString()] = "0";
        }
    }

    /// <summary>
    /// json:UpgradeLookStageをクリアする
    /// </summary>
    public void ClearUpgradeLookStage()
    {
        // Resets each area to "1" in memory only; nothing is saved here.
        foreach(AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if(item == AreaItems.NONE) continue;
            m_UpgradeLookStage[item.ToString()] = "1";
        }
    }

    void SetFontType()
    {
        // Uses the same language-to-font mapping as GetFontForType. Only m_FontType changes, and
        // m_Font is not reloaded.
        switch (LANGUAGE)
        {
            case SystemLanguageEx.English:
            case SystemLanguageEx.Korean:    m_FontType = FONT_TYPE.CHILDREN_DAY_M; break;
            case SystemLanguageEx.Japanese:  m_FontType = FONT_TYPE.MARUFOPRO; break;
            case SystemLanguageEx.Thai:      m_FontType = FONT_TYPE.NOTOSANSTHAI; break;
            default:                         m_FontType = FONT_TYPE.NOTOSANSKRMEDIUM; break;
        }
    }

    public void ChangeLanguge(SystemLanguageEx lang)
    {
        // Writes through the singleton rather than this instance; both are the same object when
        // only one Config exists.
        Config.Instance.LANGUAGE = lang;
        // The saved font type follows the new language. FONT keeps the font loaded by Init, while
        // GetFontForType returns the matching font on demand.
        SetFontType();
        SaveConfig();
    }

    public void SaveConfig()
    {
        string fpath = Extern.GetFilePath("config.dat");

        // Rebuilds the whole document on every call. The key names must match those LoadConfig
        // reads, or a value falls back to its default on the next load.
        JSONClass json = new JSONClass();
        json["guid"] = this.m_GUID;
        // The area comes from GameExtern, not from a field of this class.
        json["area"] = GameExtern.Instance.GetAreaString();
        json["font"] = m_FontType.ToString();
        json["language"] = LANGUAGE.ToString();

        // 以下を書き加えて新しいコードに対応
        json["stage"] = m_FocusNormalStage;
        json["master_stage"] = m_FocusMasterStage;
        json["upgrade_look_stage"] = m_UpgradeLookStage;
        // This format is what DateTime.Parse reads back in LoadConfig. Example: a watch time of
        // 14:05:09 is written as "...-.. 14:05:09" with seconds kept.
        json["ads_time"] = m_AdsWatchTime.ToString( "yyyy-MM-dd HH:mm:ss" );
        json["gift_time"] = m_SendGiftTime.ToString( "yyyy-MM-dd HH:mm:ss" );
        json["notice_time"] = m_NotShowNoticeTime;
        json["notice_id"] = m_NoticeID;
        // Written as "True" or "False", the form AsBool reads on load.
        json["beautyshop_mark"] = this.m_BeautyShopMark.ToString();
        json["m_strRankingStartEventID"] = m_strRankingStartEventID;
        JSONArray tite = new JSONArray();
        foreach (var d in m_ShareList)
        {
            tite.Add(d);
        }
        json["facebook_share"] = tite;       json[     "m_strAgreeGDPRVer"] = this.AGREE_GDPR_VER;
        // The finished JSON text is encrypted with Extern's save key and IV and overwrites
        // config.dat.
        json["m_strAgreeTimeForGDPR"] = this.AGREE_TIME_FOR_GDPR.ToString();

        //  暗号化して保存
        Extern.SaveFile(fpath, Crypt.EncryptRJ256FromKey(json.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
    }

    public int[] GetFocusStage(AreaItems item)
    {
        // Index 0 holds the normal focus stage and index 1 the master focus stage for the area.
        // Both are parsed from their stored strings.
        int[] value = new int[2];
        value[0] = m_FocusNormalStage[item.ToString()].AsInt;
        value[1] = m_FocusMasterStage[item.ToString()].AsInt;

        return value;
    }

    // SetFocusStageを通常ステージとマスターステージに分けた
    public void SetNormalFocusStage(AreaItems item, int stage)
    {
        // The stage is kept as a string and the whole file is rewritten.
        m_FocusNormalStage[item.ToString()] = stage.ToString();
        SaveConfig();
    }

    public void SetMasterFocusStage(AreaItems item, int stage)
    {
        m_FocusMasterStage[item.ToString()] = stage.ToString();
        SaveConfig();
    }

    public void ShowAds()
    {
        m_AdsWatchTime = Extern.GetCurTime();
        // Adding zero seconds leaves the time equal to the current time from Extern.
        m_AdsWatchTime = m_AdsWatchTime.AddSeconds(0);
        SaveConfig();
    }
    public void GiftTicket()
    {
        m_SendGiftTime = Extern.GetCurTime();
        // Stores when the cool-down ends, not when the gift was sent. A setting of 30 minutes
        // gives now plus 30 * 60 = 1800 seconds.
        m_SendGiftTime = m_SendGiftTime.AddSeconds( JsonParse.Instance.GetSettingValue( SettingType.FaceBookSendCoolTime ) * 60 );
        SaveConfig();
    }
    public void NotShowNoticeTime(string id)
    {
        m_NoticeID = id;
        // Only the UTC date in "yyyy-MM-dd" form is kept, with no time of day.
        m_NotShowNoticeTime = DateTime.UtcNow.ToString("yyyy-MM-dd");
        SaveConfig();
    }

    //--シェア済みか
    public bool IsDoneShare(string key)
    {
        // Linear search with exact string match over every recorded ID.
        if( m_ShareList.Contains(key) == true ) return true;
        return false;
    }

    //--シェア済みを記録する
    public void SaveShareID(string key)
    {
        // Keys are appended without a duplicate check, so the same ID can be stored more than
        // once.
        m_ShareList.Add(key);
        SaveConfig();
    }

    // 美容室のマーク
    public bool GetBeautyShopMark() {
        return m_BeautyShopMark;
    }

    public void SetBeautyShopMark( bool flag)
    {
        m_BeautyShopMark = flag;
        SaveConfig();
    }

    //--現在のランキング開始予定で使ってたイベント
    public string GetRankingStartEventID()
    {
        return m_strRankingStartEventID;
    }

    //--現在のランキング開始予定で使ってたイベント
    public void SetRankingStartEventID(string strID)
    {
        m_strRankingStartEventID = strID;
        SaveConfig();
    }

    public void SetUpgradeLookStage( AreaItems Area, int Stage )
    {
        m_UpgradeLookStage[Area.ToString()] = Stage.ToString();
        SaveConfig();
    }

    public void SetCostume(JSONNode json)
    {
        // Replaces the whole mapping. The costume list is kept in memory only and is never written
        // by SaveConfig.
        m_CostumeList.Clear();
        foreach(string key in json.Keys)
        {
            // Each JSON key must be a decimal number, cast to CostumeParts; a non-numeric key
            // makes Convert.ToInt32 throw.
            CostumeParts parts = (CostumeParts)Convert.ToInt32(key);
            m_CostumeList[parts] = (string)json[key];
        }
    }
    public Dictionary<CostumeParts, string> GetCostume()
    {
        // Returns the live dictionary, so changes made by the caller change Config's list too.
        return m_CostumeList;
    }
    public bool CheckGDPRAgree()
    {
        // True only when the stored version string compares equal to the privacy policy version
        // from JsonParse.
        if( m_strAgreeGDPRVer.CompareTo(JsonParse.Instance.GetPrivacyPolicyVersion()) == 0 )
        {
            return true;
        }
        return false;
    }
    public Font GetFontForType( SystemLanguageEx languageType )
    {
        FONT_TYPE type = FONT_TYPE.None;
        // Picks the font type with the same mapping SetFontType uses, but for any language,
        // without touching the current setting.
        switch(languageType)
        {
            case SystemLanguageEx.English:
            case SystemLanguageEx.Korean:
            type = FONT_TYPE.CHILDREN_DAY_M;
            break;
            case SystemLanguageEx.Japanese:
            type = FONT_TYPE.MARUFOPRO;
            break;
            case SystemLanguageEx.Thai:
            type = FONT_TYPE.NOTOSANSTHAI;
            break;
            default:
            type = FONT_TYPE.NOTOSANSKRMEDIUM;
            break;
        }
        // Served from the cache when the type was loaded before, including a null entry cached by
        // a failed load.
        if(m_dicFont.ContainsKey(type.ToString()) == true)
        {
            return  m_dicFont[type.ToString()];
        }
        else
        {
            // The first request for a type loads Resources/Fonts/<type name> and caches it for
            // later calls.
            m_dicFont[type.ToString()] = Resources.Load("Fonts/" + type.ToString()) as Font; 
            return  m_dicFont[type.ToString()];
        }
    }
}
