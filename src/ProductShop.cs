/*
 * Describes one shop product read from BSON, together with a sequence number given by the caller.
 * It holds ids, version, name, icon, a price and a reward. The sequence is kept via MemEnc and
 * decoded on read.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class ProductShop
{
    private byte[] m_Seq;
    private string m_ProductId;
    private string m_Version;
    private string m_Icon;  //Atlas的某張照片
    private string m_Name;
    private RewardStruct m_Price;
    private RewardStruct m_Reward;

    public ProductShop(BSONObject node, int seq, Dictionary<string, Dictionary<string, string>> text)
    {
        m_Seq = MemEnc.SetInt(seq);
        m_ProductId = node["product_id"].stringValue;
        m_Version = node["version"].stringValue;
        m_Name = node["name"].stringValue;
        m_Icon = node["icon"].stringValue;

        BSONObject require = node["require"] as BSONObject;
        // Checks run in the order gem, coin, ticket, tiara, and each key found replaces m_Price.
        // With several keys, the last one present wins; with none, Price stays null.
        if (require.ContainsKey("gem"))
        { m_Price = new RewardStruct((int)MoneyTypes.Gem, require["gem"].int32Value); }
        if (require.ContainsKey("coin"))
        { m_Price = new RewardStruct((int)MoneyTypes.Coin, require["coin"].int32Value); }
        if (require.ContainsKey("ticket"))
        { m_Price = new RewardStruct((int)MoneyTypes.Ticket, require["ticket"].int32Value); }
        if (require.ContainsKey("tiara"))
        { m_Price = new RewardStruct((int)MoneyTypes.Tiara, require["tiara"].int32Value); }

        BSONObject reward = node["reward"] as BSONObject;
        // Only participation_ticket sets a reward; without it Reward stays null.
        if (reward.ContainsKey("participation_ticket"))
        { m_Reward = new RewardStruct((int)RewardTypes.Fragment, reward["participation_ticket"].int32Value); }
    }

    public int Seq
    {
        get
        {
            return MemEnc.GetInt(m_Seq);
        }
    }

    public string ProductID
    {
        get
        {
            return m_ProductId;
        }
    }

    public string Version
    {
        get
        {
            return m_Version;
        }
    }

    public string Icon
    {
        get
        {
            return m_Icon;
        }
    }

    public RewardStruct Price
    {
        get
        {
            return m_Price;
        }
    }

    public RewardStruct Reward
    {
        get
        {
            return m_Reward;
        }
    }
}
