/*
 * Holds per-machine data. NamingRule turns a machine's stuff levels into an image name, and
 * MachineStruct bundles a machine id with two UpgradeStruct records and an optional NamingRule.
 * NamingRule reads its placeholder rule from a BSON node once. Each GetImageName(list) call then
 * flattens the given StuffInfo levels, fills the format and caches the result for the
 * parameterless overload. MachineStruct only forwards reads to its UpgradeStruct fields.
 */
using Kernys.Bson;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class NamingRule : ICloneable
{
    private MachineItems m_id;
    private string m_prefix = string.Empty;
    /// <summary>
    /// Maps a stuff id to a rule code: 0 adds no placeholder, 1 shows the actual level and 2 shows
    /// a fixed 1. Entries are kept here even when their code is 0.
    /// </summary>
    private Dictionary<StuffItems, int> m_rule = new Dictionary<StuffItems, int>();
    /// <summary>
    /// Built by the constructor as one "_{Name}" segment per non-zero rule; m_prefix is not part of
    /// it.
    /// </summary>
    private string m_fmt = string.Empty; // format string
    private string m_name = string.Empty; // file/asset name

    /// <summary>
    /// Used only by Clone, which fills every field itself.
    /// </summary>
    private NamingRule()
    {
    }

    public NamingRule(BSONObject node)
    {
        m_id = (MachineItems)System.Enum.Parse(typeof(MachineItems), node["id"].stringValue);
        m_prefix = node["prefix"].stringValue;

        BSONObject rule = node["rule"] as BSONObject;
        foreach (string stuffString in rule.Keys)
        {
            // check defined
            if (!System.Enum.IsDefined(typeof(StuffItems), stuffString))
            {
                // Keys that are not StuffItems names are dropped from both m_rule and m_fmt, so
                // they never reach formatting.
                continue;
            }

            // stuff id
            StuffItems id = (StuffItems)System.Enum.Parse(typeof(StuffItems), stuffString);

            // level
            m_rule.Add(id, rule[stuffString].int32Value);

            // none use {XXX} format string
            if (rule[stuffString].int32Value != 0)
            {
                // Example: rule {A:1, B:0, C:2} gives m_fmt "_{A}_{C}", in the order the BSON keys
                // are enumerated.
                m_fmt = m_fmt + "_{" + stuffString + "}";
            }
        }
    }

    private string FormatFromDictionary(string formatString, Dictionary<StuffItems, int> ValueDict)
    {
        StringBuilder sb = new StringBuilder(formatString);

        // Replace with beat value
        foreach (KeyValuePair<StuffItems, int> pair in ValueDict)
        {
            // Every key of ValueDict must also be in m_rule, otherwise this lookup throws
            // KeyNotFoundException.
            if (m_rule[pair.Key] == 1) // 1:SHOW 2:HIDE
            {
                sb = sb.Replace("{" + pair.Key + "}", pair.Value.ToString());
            }
            else if (m_rule[pair.Key] == 2)
            {
                sb = sb.Replace("{" + pair.Key + "}", "1");
            }
        }

        // Reset HIDE to 0
        foreach (KeyValuePair<StuffItems, int> pair in m_rule)
        {
            // Any placeholder still unfilled, such as one whose stuff was absent from ValueDict,
            // becomes 0. Continuing the example with values {A:3, C:5}: {A} becomes 3 and {C}
            // becomes 1, giving "_3_1". With only {A:3} the result is "_3_0".
            sb = sb.Replace("{" + pair.Key + "}", "0");
        }

        return sb.ToString();
    }

    public string GetImageName()
    {
        // Returns the name from the last GetImageName(list) call, or an empty string if none has
        // run yet.
        return m_name;
    }

    public string GetImageName(List<StuffInfo> lst)
    {
        Dictionary<StuffItems, int> swap = new Dictionary<StuffItems, int>();

        // swap
        foreach (StuffInfo info in lst)
        {
            // A stuff with sub-levels contributes each sub-level instead of its own Lv.
            // Dictionary.Add throws if two entries yield the same StuffItems key.
            if (info.SubLevel.Count == 0)
            {
                swap.Add(info.ID, info.Lv);
            }
            else
            {
                // multi-sub
                foreach (KeyValuePair<StuffItems, int> kvp in info.SubLevel)
                {
                    swap.Add(kvp.Key, kvp.Value);
                }
            }
        }

        // Overwrites the cached name that the parameterless overload returns.
        m_name = FormatFromDictionary(m_fmt, swap);
        return m_name;
    }

    public object Clone()
    {
        NamingRule clone = new NamingRule();
        clone.m_id = m_id;
        clone.m_prefix = m_prefix; // data copy
        // The clone shares this dictionary instance with the original; it is only filled in the
        // constructor.
        clone.m_rule = m_rule;
        clone.m_fmt = m_fmt; // data copy
        clone.m_name = m_name;
        return clone;
    }
}

public class MachineStruct
{
    private MachineItems m_id;
    private UpgradeStruct m_operationtime;
    private UpgradeStruct m_slot;
    private NamingRule m_rule;

    /// <summary>
    /// rule defaults to null, so Rule is null for machines built without one.
    /// </summary>
    public MachineStruct(MachineItems id, UpgradeStruct time_info, UpgradeStruct slot_info, NamingRule rule = null)
    {
        m_id = id;
        m_operationtime = time_info;
        m_slot = slot_info;
        m_rule = rule;
    }

    public MachineItems ID
    {
        get
        {
            return m_id;
        }
    }

    public UpgradeStruct Operation
    {
        get
        {
            return m_operationtime;
        }
    }

    public UpgradeStruct Slot
    {
        get
        {
            return m_slot;
        }
    }

    public NamingRule Rule
    {
        get
        {
            return m_rule;
        }
    }

    /// <summary>
    /// The Operation* and Slot* getters read through to the UpgradeStruct fields and throw
    /// NullReferenceException if those were passed as null.
    /// </summary>
    public int OperationLv
    {
        get
        {
            return m_operationtime.Lv;
        }
    }

    public int OperationTime
    {
        get
        {
            return m_operationtime.Value;
        }
    }

    public int OperationCoin
    {
        get
        {
            return m_operationtime.Coin;
        }
    }

    public int OperationGem
    {
        get
        {
            return m_operationtime.Gem;
        }
    }

    public int SlotLv
    {
        get
        {
            return m_slot.Lv;
        }
    }

    public int SlotCount
    {
        get
        {
            return m_slot.Value;
        }
    }

    public int SlotCoin
    {
        get
        {
            return m_slot.Coin;
        }
    }

    public int SlotGem
    {
        get
        {
            return m_slot.Gem;
        }
    }

    public override string ToString()
    {
        SimpleJSON.JSONClass json = new SimpleJSON.JSONClass();
        // Only the machine id is serialized.
        json.Add("ID", ID.ToString());
        return json.ToString();
    }
}
