/*
 * Keeps the player's costume state per part: owned regular costumes, time-limited event costumes
 * with their expiry times, and what is currently worn. LoadData picks the worn costumes from the
 * saved config. It falls back to default IDs when nothing is saved or when a saved event costume
 * is no longer held. The inventory methods fill the owned collections from server JSON. Each event
 * costume is registered with EventCostumeExpireControl, whose callback calls PutOff to drop it,
 * revert the part, redraw the character and send the list built by GetEquipList. GetWear and
 * GetEquipList need LoadData to have filled m_Wear first.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class CostumeData
{
    private JsonParse m_Parser;
    /// <summary>
    /// Owned regular costumes per part, re-sorted by ID after every AddOnInventory batch.
    /// </summary>
    private Dictionary<CostumeParts, List<CostumeStructV2>> m_Possess = new Dictionary<CostumeParts, List<CostumeStructV2>>();
    /// <summary>
    /// Costume shown for each part, regular or event; unlike the other tables it is not seeded by
    /// the constructor, so reads before LoadData throw.
    /// </summary>
    private Dictionary<CostumeParts, CostumeStructV2> m_Wear = new Dictionary<CostumeParts, CostumeStructV2>();

    /// <summary>
    /// Holds either the full event key or an empty string; a non-empty value makes GetEquipList
    /// send the key instead of the plain costume ID.
    /// </summary>
    private Dictionary<CostumeParts, string> m_EventWear = new Dictionary<CostumeParts, string>();					// 착용중인 이벤트 코스튬
    /// <summary>
    /// Event costumes per part, keyed by strings of the form "Event.&lt;event code&gt;.&lt;id&gt;"
    /// as built in AddOnEventInventory.
    /// </summary>
    private Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>> m_Event = new Dictionary<CostumeParts, Dictionary<string, CostumeStructV2>>();
    /// <summary>
    /// Expiry per event key, one table for all parts; AddOnEventInventory and PutOff add and remove
    /// entries together with m_Event.
    /// </summary>
    private Dictionary<string, DateTime> m_Expire = new Dictionary<string, DateTime>();

    /// <summary>
    /// Seeds every part value with an empty list, table and worn-event key so later lookups by part
    /// do not miss.
    /// </summary>
    public CostumeData()
    {
        m_Parser = JsonParse.Instance;
        foreach (CostumeParts cos in Enum.GetValues(typeof(CostumeParts)))
        {
            m_Possess[cos] = new List<CostumeStructV2>();
            m_Event[cos] = new Dictionary<string, CostumeStructV2>();
            m_EventWear[cos] = string.Empty;
        }
    }

    /// <summary>
    /// An empty config means nothing was saved, so the default IDs are worn; otherwise config must
    /// hold all four parts, or the indexers throw.
    /// </summary>
    public void LoadData()
    {
        Dictionary<CostumeParts, string> config = Config.Instance.GetCostume();
        if (config.Count <= 0)
        {
            m_Wear[CostumeParts.HAIR] = m_Parser.GetCostumeV2(CostumeParts.HAIR, "CUS_2000");
            m_Wear[CostumeParts.DRESS] = m_Parser.GetCostumeV2(CostumeParts.DRESS, "CUS_1000");
            m_Wear[CostumeParts.EYE] = m_Parser.GetCostumeV2(CostumeParts.EYE, "CUS_3000");
            m_Wear[CostumeParts.DOLL] = m_Parser.GetCostumeV2(CostumeParts.DOLL, "CUS_5000");
        }
        else
        {
            string hairID = GetCostumeID(CostumeParts.HAIR, config[CostumeParts.HAIR]);
            string dressID = GetCostumeID(CostumeParts.DRESS, config[CostumeParts.DRESS]);
            string eyeID = GetCostumeID(CostumeParts.EYE, config[CostumeParts.EYE]);
            string dollID = GetCostumeID(CostumeParts.DOLL, config[CostumeParts.DOLL]);

            m_Wear[CostumeParts.HAIR] = m_Parser.GetCostumeV2(CostumeParts.HAIR, hairID);
            m_Wear[CostumeParts.DRESS] = m_Parser.GetCostumeV2(CostumeParts.DRESS, dressID);
            m_Wear[CostumeParts.EYE] = m_Parser.GetCostumeV2(CostumeParts.EYE, eyeID);
            m_Wear[CostumeParts.DOLL] = m_Parser.GetCostumeV2(CostumeParts.DOLL, dollID);
        }
    }

    /// <summary>
    /// Turns a saved key into a costume ID and sets m_EventWear as a side effect. Event keys must
    /// have at least three dot-separated parts; for example "Event.E1.CUS_2100" yields "CUS_2100"
    /// at index 2.
    /// </summary>
    private string GetCostumeID(CostumeParts part, string key)
    {
        string costumeID = string.Empty;
        if (key.Contains("Event"))   // 이벤트 코스튬 착용중
        {
            string[] data = key.Split('.');
            costumeID = data[2];

            // Held means the key is listed and its expiry is still in the future, as checked by
            // GetEventCostume.
            bool hasEventCostume = ModelManager.Instance.GetCostumeData().GetEventCostume(part, key);
            if (hasEventCostume)
            {
                m_EventWear[part] = key;
            }
            else    // 만료 되었다면
            {
                m_EventWear[part] = string.Empty;

                switch (part)
                {
                    case CostumeParts.HAIR:
                        costumeID = "CUS_2000"; // 기본 헤어
                        break;

                    case CostumeParts.DRESS:
                        costumeID = "CUS_1000"; // 기본 드레스
                        break;

                    case CostumeParts.EYE:
                        costumeID = "CUS_3000"; // 기본 눈
                        break;

                    case CostumeParts.DOLL:
                        costumeID = "CUS_5000"; // 기본 인형
                        break;
                }
            }
        }
        else
        {
            costumeID = key;
            m_EventWear[part] = string.Empty;
        }

        return costumeID;
    }

	/// <summary>
	/// Keys are numeric part values as strings, and each value is an array of costume IDs; for
	/// example key "1" casts to (CostumeParts)1. Items are appended, so a second call with the same
	/// data adds them again.
	/// </summary>
	public void AddOnInventory(JSONNode node)
    {
        foreach (string key in node.Keys)
        {
            JSONArray arr = node[key] as JSONArray;
            CostumeParts parts = (CostumeParts)Convert.ToInt32(key);
            for (int i = 0; i < arr.Count; i++)
            {
                m_Possess[parts].Add(m_Parser.GetCostumeV2(parts, arr[i].Value));
            }

            // Sorting by the ID string keeps GetPossess in a stable display order after each
            // batch.
            m_Possess[parts].Sort(delegate (CostumeStructV2 k1, CostumeStructV2 k2)
            {
                return k1.ID.CompareTo(k2.ID);
            });
        }
    }

    /// <summary>
    /// Entries whose expiry is not after the current time are skipped. A key already present is
    /// also skipped, so its timer is not registered twice. DateTime.Parse throws on an unreadable
    /// date.
    /// </summary>
    public void AddOnEventInventory(JSONNode node)
    {
		foreach (string key in node.Keys)
		{
			CostumeParts parts = (CostumeParts)Convert.ToInt32(key);

            for (int i = 0; i < node[key].Count; i++)
            {
				JSONNode obj = node[key][i];
                string id = obj["id"].Value;
                string eventCode = obj["event_code"].Value;
                DateTime expire_date = DateTime.Parse(obj["expire_date"].Value);

                if (Extern.GetCurTime() < expire_date) // 유효한 코스튬일 경우
                {
                    // For example, event_code "E1" and id "CUS_2100" give "Event.E1.CUS_2100", the
                    // same form that GetCostumeID splits and that GetEquipList sends.
                    string keyCode = string.Format("{0}.{1}.{2}", "Event", eventCode, id);
                    if (!m_Event[parts].ContainsKey(keyCode))
                    {
                        m_Event[parts].Add(keyCode, m_Parser.GetCostumeV2(parts, id));
                        m_Expire.Add(keyCode, expire_date);

                        // The timer later calls back into PutOff with this same key when the
                        // costume expires.
                        EventCostumeExpireControl.Instance.Init(keyCode, expire_date);

                    }
                }
            }
		}
    }

    /// <summary>
    /// Removes the event key from whichever part holds it. A part reverts to its default and the
    /// character is redrawn only if that part was wearing the key.
    /// </summary>
    public void PutOff(string key)
    {
        bool sendPut = false;
        foreach (CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
        {
            if (m_Event[part].ContainsKey(key))
            {
                m_Event[part].Remove(key);
                m_Expire.Remove(key);
                // Only a part that is wearing this event costume reverts to its default.
                if (m_EventWear[part] == key)
                {
                    m_EventWear[part] = string.Empty;
                    sendPut = true;
                    switch (part)
                    {
                        case CostumeParts.HAIR:
                            m_Wear[CostumeParts.HAIR] = m_Parser.GetCostumeV2(CostumeParts.HAIR, "CUS_2000");

                            ChangeSkin(part, "CUS_2000");

                            break;

                        case CostumeParts.DRESS:
                            m_Wear[CostumeParts.DRESS] = m_Parser.GetCostumeV2(CostumeParts.DRESS, "CUS_1000");

                            ChangeSkin(part, "CUS_1000");

                            break;

                        case CostumeParts.EYE:
                            m_Wear[CostumeParts.EYE] = m_Parser.GetCostumeV2(CostumeParts.EYE, "CUS_3000");

                            ChangeSkin(part, "CUS_3000");

                            break;

                        case CostumeParts.DOLL:
                            m_Wear[CostumeParts.DOLL] = m_Parser.GetCostumeV2(CostumeParts.DOLL, "CUS_5000");

                            ChangeSkin(part, "CUS_5000");

                            break;
                    }
                }
            }
        }

        // The server is told only when a worn costume actually changed, and only once after the
        // loop.
        if (sendPut)
            SendCostumeEquip();
    }

    /// <summary>
    /// Updates the main character's skin; when a world instance exists, its copy of the character
    /// is reloaded as well.
    /// </summary>
    public void ChangeSkin(CostumeParts parts, string id)
    {
        GameExtern.Instance.m_Norma.ChangeSkin(parts, id);

        // 월드에 있다면 월드 노마 다시 로딩 후 재 셋팅
        if (WorldManager.IsCreatedInstance())
            WorldManager.Instance.SetChangeSkinWorldNorma();
    }

    public bool IsOnInventory(CostumeParts part, CostumeStructV2 cos)
    {
        if (!m_Possess[part].Contains(cos))
            return false;
        return true;
    }

    /// <summary>
    /// Only owned costumes can be worn. Clearing m_EventWear makes GetEquipList report this regular
    /// ID. No redraw or server send happens here.
    /// </summary>
    public bool PutOn(CostumeParts part, CostumeStructV2 cos)
    {
        if (!m_Possess[part].Contains(cos))
            return false;

        m_Wear[part] = cos;

        m_EventWear[part] = string.Empty;

        return true;
    }

    /// <summary>
    /// Checks only that the key is listed, not its expiry; storing the key in m_EventWear makes
    /// GetEquipList send it.
    /// </summary>
    public bool EventCostumePutOn(CostumeParts part, string key)
    {
        if (!m_Event[part].ContainsKey(key))
            return false;

        CostumeStructV2 cos = m_Event[part][key];
        m_Wear[part] = cos;

        string[] data = key.Split('.');
        m_EventWear[part] = key;

        return true;
    }

    /// <summary>
    /// True only when the key is listed for this part and its expiry is strictly later than the
    /// current time.
    /// </summary>
    public bool GetEventCostume(CostumeParts part, string key)
    {
        if (m_Event[part].ContainsKey(key))
        {
            if (m_Expire[key] > Extern.GetCurTime())
                return true;
            else
                return false;
        }
        else
            return false;
    }

    /// <summary>
    /// Unknown keys return a fixed fallback date rather than throwing.
    /// </summary>
    public DateTime GetEventCostumeExpireDay(string key)
    {
        if (m_Expire.ContainsKey(key))
            return m_Expire[key];
        else
            return new DateTime(2000, 1, 1);
    }

    /// <summary>
    /// Returns the live list, so changes made by the caller change the stored inventory.
    /// </summary>
    public List<CostumeStructV2> GetPossess(CostumeParts part)
    {
        return m_Possess[part];
    }

    public Dictionary<string , CostumeStructV2> GetEventPossess(CostumeParts part)
    {
        return m_Event[part];
    }

    public CostumeStructV2 GetWear(CostumeParts part)
    {
        return m_Wear[part];
    }

    /// <summary>
    /// Sums the worn costumes whose FunctionId matches attr: base Value plus the area bonus, with
    /// the bonus doubled while ITR_0001 is in use. For example, Value 5 and bonus 3 with the item
    /// give 5 + 6 = 11.
    /// </summary>
    public int GetTotalValue(UpgradeAttribute attr, AreaItems area)
    {
        int value = 0;
        foreach (CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
        {
            CostumeStructV2 costume = GetWear(part);
            if (costume.FunctionId == (int)attr)
            {
                value += costume.Value;
                int bonus = costume.BonusValue(area);
                if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITR_0001)) // 빵두유백인 사용시
                    bonus *= 2;
                value += bonus;
            }
        }

        return value;
    }

    /// <summary>
    /// Queues a forced COSTUME_EQUIP request carrying the session key and the equip string; no
    /// completion callback is set.
    /// </summary>
    public void SendCostumeEquip()
    {
        GameObject req = new GameObject("Request");
        Request request = req.AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(GetEquipList(), "equips");
        request.DoneFun = null;
        request.SetForce(true);
        request.m_nCmd = Cmds.COSTUME_EQUIP;
        VirtualServer.Instance.PushPacket(request);
    }

    /// <summary>
    /// Builds "part:id" pairs joined by commas, using the event key when one is worn. For example,
    /// parts 0 and 1 could give "0:CUS_1000,1:Event.E1.CUS_2100".
    /// </summary>
    public string GetEquipList()
    {
        string equips = string.Empty;
        foreach (CostumeParts part in Enum.GetValues(typeof(CostumeParts)))
        {
            if (string.IsNullOrEmpty(m_EventWear[part]))
                equips += string.Format("{0}:{1}," , (int)part , GetWear(part).ID);
            else
                equips += string.Format("{0}:{1}," , (int)part , m_EventWear[part]);
        }
        // Drops the trailing comma; an empty string stays empty.
        if (equips.Length > 0) 
            equips = equips.Substring(0, equips.Length - 1);
        return equips;
    }
}
