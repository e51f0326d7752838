/*
 * Parses one picture book entry from BSON: number, area, name, description, opening stage and the
 * stuffs in its sauce array. Number and opening stage are kept via MemEnc and decoded on each
 * read.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class PictureBook
{
    private byte[] m_Id;
    private AreaItems m_Area;
    private string m_Name;
    private string m_Description;
    private List<StuffItems> m_Stuff;
    private byte[] m_Open;

    public PictureBook(BSONObject node)
    {
        // set
        m_Id = MemEnc.SetInt(node["No"].int32Value);
        m_Area = (AreaItems)System.Enum.Parse(typeof(AreaItems), node["area"].stringValue);
        m_Name = node["name"].stringValue;
        m_Description = node["description"].stringValue;
        m_Open = MemEnc.SetInt(node["openstage"].int32Value);

        m_Stuff = new List<StuffItems>();
        BSONArray sauce = node["sauce"] as BSONArray;
        for (int i = 0; i < sauce.Count; i++)
        {
            // Empty strings in the sauce array are skipped, so an entry can have fewer stuffs than
            // array slots. Any other value must be a StuffItems name, or Enum.Parse throws.
            if (sauce[i].stringValue.Equals(string.Empty))
            {
                continue;
            }

            StuffItems item1 = (StuffItems)System.Enum.Parse(typeof(StuffItems), sauce[i].stringValue);
            m_Stuff.Add(item1);
        }
    }

    public int ID
    {
        get
        {
            return MemEnc.GetInt(m_Id);
        }
    }

    public AreaItems Area
    {
        get
        {
            return m_Area;
        }
    }

    public string Name
    {
        get
        {
            return m_Name;
        }
    }

    public string Description
    {
        get
        {
            return m_Description;
        }
    }

    public int Open
    {
        get
        {
            return MemEnc.GetInt(m_Open);
        }
    }

    public List<StuffItems> Stuffs
    {
        get
        {
            // Returns the stored list itself, not a copy.
            return m_Stuff;
        }
    }

    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();

        json.Add("ID", ID.ToString());
        json.Add("Area", Area.ToString());
        json.Add("Name", Name.ToString());
        json.Add("Description", Description.ToString());
        json.Add("Open", Open.ToString());
        // Only the number of stuffs is written, not their names.
        json.Add("Stuff Count", Stuffs.Count.ToString());

        return json.ToString();
    }
}
