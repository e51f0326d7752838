/*
 * Builds a server notice from BSON. It picks the title and content for the configured language,
 * converts three dates to UTC, and reads an optional reward code with gem, coin and ticket amounts
 * plus an optional link. All values are fixed after construction except RewardCount, whose
 * dictionary is handed out as is.
 */
using Kernys.Bson;
using System;
using System.Collections.Generic;

public class MailStruct
{
    private string m_ID; // notice_id
    private string m_Title;
    private string m_Content;
    private string m_Link;
    private DateTime m_StartDate; // UTC time
    private DateTime m_ExpireDate; // UTC time
    private DateTime m_CreatDate; // UTC time
    private string m_RewardCode;
    private Dictionary<MoneyTypes, int> m_RewardCount;

    public MailStruct(BSONObject node)
    {
        // The lower-cased enum name of the configured language is the key into node["content"].
        // When that key is missing, the english entry is used, and it must exist.
        string LanguageLocale = Config.Instance.LANGUAGE.ToString().ToLower();

        m_ID = node["notice_id"].stringValue;
        if (node["content"].ContainsKey(LanguageLocale))
        {
            m_Title = node["content"][LanguageLocale]["title"].stringValue;
            m_Content = node["content"][LanguageLocale]["content"].stringValue;
        }
        else
        {
            m_Title = node["content"]["english"]["title"].stringValue;
            m_Content = node["content"]["english"]["content"].stringValue;
        }
        // DateTime.Parse returns local time for strings with an offset and an unspecified kind for
        // strings without one. In both cases ToUniversalTime treats the value as local before
        // converting.
        m_StartDate = DateTime.Parse(node["start_date"].stringValue).ToUniversalTime();
        m_ExpireDate = DateTime.Parse(node["expire_date"].stringValue).ToUniversalTime();
        m_CreatDate = DateTime.Parse(node["ctime"].stringValue).ToUniversalTime();

        m_RewardCode = string.Empty; // reset
        m_RewardCount = new Dictionary<MoneyTypes, int>();
        // Gem and Coin are always present with 0, so callers can index them without checking.
        // Ticket exists only when reward_code is present.
        m_RewardCount.Add(MoneyTypes.Gem, 0);
        m_RewardCount.Add(MoneyTypes.Coin, 0);
        if (node.ContainsKey("reward_code"))
        {
            m_RewardCode = node["reward_code"].stringValue;
            // Reward entries "0", "1" and "2" map to gem, coin and ticket; the indexer adds Ticket
            // as a new key.
            m_RewardCount[MoneyTypes.Gem] = node["reward"]["0"].int32Value;
            m_RewardCount[MoneyTypes.Coin] = node["reward"]["1"].int32Value;
            m_RewardCount[MoneyTypes.Ticket] = node["reward"]["2"].int32Value;
        }

        // Link stays an empty string rather than null when the key is absent.
        m_Link = string.Empty; // reset
        if (node.ContainsKey("link"))
        {
            m_Link = node["link"].stringValue;
        }
    }

    public string ID
    {
        get
        {
            return m_ID;
        }
    }

    public string Title
    {
        get
        {
            return m_Title;
        }
    }

    public string Content
    {
        get
        {
            return m_Content;
        }
    }

    public string Link
    {
        get
        {
            return m_Link;
        }
    }

    public DateTime StartDate
    {
        get
        {
            return m_StartDate;
        }
    }

    public DateTime ExpireDate
    {
        get
        {
            return m_ExpireDate;
        }
    }

    public DateTime CreatDate
    {
        get
        {
            return m_CreatDate;
        }
    }

    public string RewardCode
    {
        get
        {
            return m_RewardCode;
        }
    }

    public Dictionary<MoneyTypes, int> RewardCount
    {
        get
        {
            return m_RewardCount;
        }
    }

    public override string ToString()
    {
        SimpleJSON.JSONClass mailInfo = new SimpleJSON.JSONClass();
        mailInfo["ID"] = ID.ToString();
        mailInfo["Title"] = Title.ToString();
        mailInfo["Content"] = Content.ToString();
        mailInfo["RewardCode"] = RewardCode.ToString();
        mailInfo["Content"] = "Gem:" + m_RewardCount[MoneyTypes.Gem] + ", Coin:" + m_RewardCount[MoneyTypes.Coin];

        return mailInfo.ToString();
    }
}
