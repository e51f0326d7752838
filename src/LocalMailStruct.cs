using Kernys.Bson;

/// <summary>
/// 本地信件 資料類別
/// </summary>
public class LocalMailStruct
{
    private LocalMailID m_ID;
    /// <summary>
    /// 信的icon
    /// </summary>
    private string m_Icon;
    /// <summary>
    /// 信寄出者名稱
    /// </summary>
    private string m_Name;
    /// <summary>
    /// 信標題
    /// </summary>
    private string m_Title;
    /// <summary>
    /// 信內文
    /// </summary>
    private string m_Content;
    /// <summary>
    /// 信發送條件
    /// </summary>
    private LocalMailSendCase m_Case;
    /// <summary>
    /// 表現的位置
    /// </summary>
    private AreaItems m_Area;
    /// <summary>
    /// 後續觸發條件
    /// </summary>
    private string m_Trigger;

    /// <summary>
    /// 建構子
    /// </summary>
    /// <param name="node"></param>
    public LocalMailStruct(BSONObject node)
    {
        // The mail and area fields are parsed by enum name, so a table value that is not a defined
        // name throws here and the record is not built.
        m_ID = (LocalMailID)System.Enum.Parse(typeof(LocalMailID), (string)node["mailtype"]);
        m_Icon = node["icon"].stringValue;
        m_Name = node["name"].stringValue;
        m_Title = node["title"].stringValue;
        m_Content = node["description"].stringValue;
        // The send case is cast straight from the number, so an undefined value is kept as is
        // without an error.
        m_Case = (LocalMailSendCase)node["type"].int32Value;
        m_Area = (AreaItems)System.Enum.Parse(typeof(AreaItems), (string)node["area"]);
        m_Trigger = node["trigger"].stringValue;
    }

    /// <summary>
    /// 信ID
    /// </summary>
    public LocalMailID ID
    {
        get
        {
            return m_ID;
        }
    }

    /// <summary>
    /// 信icon
    /// </summary>
    public string Icon
    {
        get
        {
            return m_Icon;
        }
    }

    /// <summary>
    /// 信寄件者名稱
    /// </summary>
    public string Name
    {
        get
        {
            return m_Name;
        }
    }

    /// <summary>
    /// 信標題
    /// </summary>
    public string Title
    {
        get
        {
            return m_Title;
        }
    }

    /// <summary>
    /// 信內容
    /// </summary>
    public string Content
    {
        get
        {
            return m_Content;
        }
    }

    /// <summary>
    /// 信發送條件
    /// </summary>
    public LocalMailSendCase Case
    {
        get
        {
            return m_Case;
        }
    }

    /// <summary>
    /// 表現的位置
    /// </summary>
    public AreaItems Area
    {
        get
        {
            return m_Area;
        }
    }

    /// <summary>
    /// 後續觸發條件
    /// </summary>
    public string Trigger
    {
        get
        {
            return m_Trigger;
        }
    }

    /// <summary>
    /// Debug summary only. Every field is read through ToString, so a missing string field in the
    /// table leaves a null that makes this throw.
    /// </summary>
    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();

        json["ID"] = ID.ToString();
        json["Icon"] = Icon.ToString();
        json["Name"] = Name.ToString();
        json["Title"] = Title.ToString();
        json["Content"] = Content.ToString();
        json["Case"] = Case.ToString();
        json["Area"] = Area.ToString();
        json["Trigger"] = Trigger.ToString();

        return json.ToString();
    }
}
