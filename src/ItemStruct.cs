/*
 * Holds one item definition read from a BSON node, with its display text looked up by item id in a
 * text table. The constructor does all the work: it copies id and type, parses an optional area,
 * stores six max-level integers through MemEnc.SetInt and fills in the name and descriptions. The
 * properties only read these values back, turning the levels into integers through MemEnc.GetInt
 * on each get. ToString renders a JSON summary of the identity and text fields.
 */
using Kernys.Bson;
using SimpleJSON;
using System.Collections.Generic;

public class ItemStruct
{
    private string m_id;
    private string m_type;

    private AreaItems m_area;

    private string m_name;

    private string m_description1, m_description2;

    private byte[] m_operation_lv;

    private byte[] m_slot_lv;

    private byte[] m_price_lv;

    private byte[] m_playtime_lv;

    private byte[] m_waittime_lv;

    private byte[] m_bonus_lv;

    public ItemStruct(BSONObject node, Dictionary<string, Dictionary<string, string>> text)
    {
        m_id = node["id"].stringValue;
        m_type = node["type"].stringValue;

        // Without an "area" key, m_area keeps the enum's default (zero) value; a value that is not
        // an AreaItems member makes Enum.Parse throw.
        if(node.ContainsKey("area") == true)
        {
            m_area = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].stringValue);
        }
        // Levels are held only as the byte arrays from MemEnc.SetInt; the Max*Level properties
        // call MemEnc.GetInt on them at every read.
        m_operation_lv = MemEnc.SetInt(node["operation_lv"].int32Value);
        m_slot_lv = MemEnc.SetInt(node["slot_lv"].int32Value);
        m_price_lv = MemEnc.SetInt(node["price_lv"].int32Value);
        m_playtime_lv = MemEnc.SetInt(node["play_time_lv"].int32Value);
        m_waittime_lv = MemEnc.SetInt(node["wait_time_lv"].int32Value);
        m_bonus_lv = MemEnc.SetInt(node["bonus_lv"].int32Value);

        // An id found in the table must have "name", "description1" and "description2" entries, or
        // the inner indexer throws KeyNotFoundException; an id not in the table gets empty
        // strings.
        if (text.ContainsKey(node["id"].stringValue) == true)
        {
            m_name = text[node["id"].stringValue]["name"];
            m_description1 = text[node["id"].stringValue]["description1"];
            m_description2 = text[node["id"].stringValue]["description2"];
        }
        else
        {
            m_name = string.Empty;
            m_description1 = string.Empty;
            m_description2 = string.Empty;
        }
    }

    public string ID
    {
        get { return m_id; } 
    }

    public string Type 
    {
        get { return m_type; } 
    }

    public AreaItems Area
    {
        get { return m_area; } 
    }

    public int MaxOperationLevel
    {
        get { return MemEnc.GetInt(m_operation_lv); } 
    }

    public int MaxSlotLevel
    {
        get { return MemEnc.GetInt(m_slot_lv); } 
    }

    public int MaxPriceLevel
    {
        get { return MemEnc.GetInt(m_price_lv); } 
    }

    public int MaxPlaytimeLevel
    {
        get { return MemEnc.GetInt(m_playtime_lv); } 
    }

    public int MaxWaittimeLevel
    {
        get { return MemEnc.GetInt(m_waittime_lv); } 
    }

    public int MaxBonusLevel
    {
        get { return MemEnc.GetInt(m_bonus_lv); } 
    }

    public string Name
    {
        get { return m_name; } 
    }

    public string Description1
    {
        get { return m_description1; } 
    }

    public string Description2
    {
        get { return m_description2; } 
    }

    /// <summary>
    /// Builds a JSON object with ID, Type, Area, Name and both descriptions and returns it as a
    /// string; the six level values are left out.
    /// </summary>
    public override string ToString()
    {
        JSONClass json = new JSONClass();
        json.Add("ID", m_id.ToString());
        json.Add("Type", Type.ToString());
        json.Add("Area", Area.ToString());
        json.Add("Name", Name.ToString());
        json.Add("Description1", Description1.ToString());
        json.Add("Description2", Description2.ToString());
        return json.ToString();
    }
}
