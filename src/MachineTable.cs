/*
 * Parses one machine's recipe row from BSON: its machine id, input and output stuff lists, an
 * optional waste stuff and an expire value. Expire is kept through MemEnc and decoded on each
 * read. Every name must parse as its enum, or the constructor throws ArgumentException.
 */
using Kernys.Bson;
using System.Collections.Generic;

public class MachineTable
{
    private MachineItems m_machine;
    private List<StuffItems> m_input1;
    private List<StuffItems> m_output;
    private byte[] m_expire;
    private StuffItems m_waste;

    public MachineTable(BSONObject node)
    {
        m_machine = (MachineItems)System.Enum.Parse(typeof(MachineItems), node["id"].stringValue);
        m_expire = MemEnc.SetInt(node["expire"].int32Value);

        // A row without a waste key gets StuffItems.None instead of failing.
        if (!node.ContainsKey("waste"))
        {
            m_waste = StuffItems.None;
        }
        else
        {
            m_waste = (StuffItems)System.Enum.Parse(typeof(StuffItems), node["waste"].stringValue);
        }

        // set input(sauce)
        m_input1 = new List<StuffItems>();
        m_output = new List<StuffItems>();

        BSONArray input = node["input"] as BSONArray;
        // Input and output keep their array order; an empty array leaves the list empty.
        for (int i = 0; i < input.Count; i++)
        {
            m_input1.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), input[i].stringValue));
        }

        // set output
        BSONArray output = node["output"] as BSONArray;
        for (int i = 0; i < output.Count; i++)
        {
            m_output.Add((StuffItems)System.Enum.Parse(typeof(StuffItems), output[i].stringValue));
        }
    }

    public MachineItems Machine
    {
        get
        {
            return m_machine;
        }
    }

    public List<StuffItems> Input1
    {
        get
        {
            // Returns a fresh copy, so callers can change it freely. Output, by contrast, hands
            // out the stored list itself.
            return new List<StuffItems>(m_input1);
        }
    }

    public List<StuffItems> Output
    {
        get
        {
            return m_output;
        }
    }

    public int Expire
    {
        get
        {
            // Decoded from the stored bytes on every access.
            return MemEnc.GetInt(m_expire);
        }
    }

    public StuffItems Waste
    {
        get
        {
            return m_waste;
        }
    }

    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        foreach (StuffItems stuff in Input1)
        {
            json["Input"].Add(stuff.ToString());
        }
        foreach (StuffItems stuff in Output)
        {
            json["Output"].Add(stuff.ToString());
        }

        json.Add("Machine", Machine.ToString());
        json.Add("Expire", Expire.ToString());
        json.Add("Waste", Waste.ToString());

        return json.ToString();
    }
}
