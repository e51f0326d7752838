/*
 * Loads timed event costume entries from a JSON array into per-part lookups and reports which ones
 * apply now for a given costume part. Init must run first, since it creates the part dictionaries
 * that both GetEventCostumeData overloads index. The list query also adds costumes from
 * ModelManager's GetEventPossess that are missing from the lookup. It then keeps only entries
 * whose Enable window holds the current time.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Holds one event costume: its active time window, event code, costume part and costume ID, parsed
/// from a "Part:ID" content string.
/// </summary>
public class EventCostumeData
{
  private const string _prefix = "Event";

  private DateTime _startDate;
  private DateTime _endDate;
  private string _code;
  private CostumeParts _parts;
  private string _costumeID;
  private int _useday;

  /// <summary>
  /// The text before the first ':' goes through Enum.Parse, which accepts either a CostumeParts
  /// name or its number, and the text after it becomes the ID; content with no ':' makes arr[1]
  /// throw.
  /// </summary>
  public EventCostumeData( DateTime _start, DateTime _end , string _code, string _content, int _useday )
  {
    this._useday = _useday;

    this._startDate = _start;
    this._endDate = _end;
    this._code = _code;
    string[] arr = _content.Split(':');
    this._parts = (CostumeParts)Enum.Parse(typeof(CostumeParts), arr[0]);
    this._costumeID = arr[1];
  }
  /// <summary>
  /// The window starts and ends at the current time, because _useday is zero here.
  /// </summary>
  public EventCostumeData(string _code, string _content)
  {
    _useday = 0;

    _startDate = Extern.GetCurTime();
    _endDate = Extern.GetCurTime().AddDays(_useday);
    this._code = _code;
    string[] arr = _content.Split(':');
    this._parts = (CostumeParts)Enum.Parse(typeof(CostumeParts), arr[0]);
    this._costumeID = arr[1];
  }
  public DateTime StartDate
  {
    get
    {
      return _startDate;
    }
  }
  public DateTime EndDate
  {
    get
    {
      return _endDate;
    }
  }
  public string Code
  {
    get
    {
      return _code;
    }
  }
  public CostumeParts Parts
  {
    get
    {
      return _parts;
    }
  } 
  public string CostumeID
  {
    get
    {
      return _costumeID;
    }
  }
  public int  UseDay
  {
    get
    {
      return _useday;
    }
  }
  public CostumeParts GetParts()
  {
    return _parts;
  }
  /// <summary>
  /// Example: code "X1" and ID "42" give "Event.X1.42".
  /// </summary>
  public string GetKey()
  {
    return _prefix + "." + _code + "." + _costumeID;
  }
  public string GetID()
  {
    return _costumeID;
  }
  /// <summary>
  /// Both bounds are inclusive, so a time equal to StartDate or EndDate counts as enabled.
  /// </summary>
  public bool Enable()
  {
    if (Extern.GetCurTime() < _startDate) return false;
    if (Extern.GetCurTime() > _endDate) return false;

    return true;
  }
  public override string ToString()
  {
    return GetKey();
  }
}


public class EventCostume : MonoBehaviour
{
  private static EventCostume _Instance = null;

  private Dictionary<CostumeParts, Dictionary<string, EventCostumeData>> m_DisPlayCostumes = new Dictionary<CostumeParts, Dictionary<string, EventCostumeData>>();
  private bool _enable;

  public bool Enable
  {
    get
    {
      return _enable;
    }
  }

  public static EventCostume Instance
  {
    get
    {
      if (!_Instance)
      {
        _Instance = FindObjectOfType(typeof(EventCostume)) as EventCostume;
        if (!_Instance)
        {
          GameObject obj = new GameObject();
          obj.name = "EventCostume";
          _Instance = obj.AddComponent(typeof(EventCostume)) as EventCostume;
          DontDestroyOnLoad(obj);
        }
      }
      return _Instance;
    }
  }

  /// <summary>
  /// Only DRESS, HAIR, EYE and DOLL get dictionaries; content naming another part throws
  /// KeyNotFoundException, and a repeated key makes Add throw.
  /// </summary>
  public void Init(JSONArray nodes)
  {
    m_DisPlayCostumes[CostumeParts.DRESS] = new Dictionary<string, EventCostumeData>();
    m_DisPlayCostumes[CostumeParts.HAIR] = new Dictionary<string, EventCostumeData>();
    m_DisPlayCostumes[CostumeParts.EYE] = new Dictionary<string, EventCostumeData>();
    m_DisPlayCostumes[CostumeParts.DOLL] = new Dictionary<string, EventCostumeData>();

    // start and end widen from now to the earliest start and latest end over all nodes; _enable
    // turns true only when now lies strictly inside that span, so with no nodes it stays false.
    DateTime start = Extern.GetCurTime();
    DateTime end = Extern.GetCurTime();
    for (int i = 0; i < nodes.Count; ++i)
    {
      JSONNode node = nodes[i];
      DateTime Start_Date = DateTime.Parse(node["start_date"].Value);
      DateTime End_Date = DateTime.Parse(node["end_date"].Value);
      int expire_days = node["expire_days"].AsInt;

      if (start > Start_Date) start = Start_Date;
      if (end < End_Date) end = End_Date;
      
      JSONArray contents = node["contents"] as JSONArray;

      for (int j = 0; j < contents.Count; ++j)
      {
        EventCostumeData data = new EventCostumeData(Start_Date, End_Date, node["code"].Value, contents[j].Value, expire_days);
        m_DisPlayCostumes[data.GetParts()].Add(data.GetKey(), data);
      }
    }
    if (Extern.GetCurTime() > start && Extern.GetCurTime() < end) _enable = true;
  }

  /// <summary>
  /// Owned entries whose key is absent from the lookup are rebuilt from their part number and ID,
  /// with the second '.' segment of the key as the code, matching the GetKey shape.
  /// </summary>
  public List<EventCostumeData> GetEventCostumeData(CostumeParts parts)
  {
    Dictionary<string, CostumeStructV2> have = ModelManager.Instance.GetCostumeData().GetEventPossess(parts);
    var display = m_DisPlayCostumes[parts];
    List<EventCostumeData> costumelist = m_DisPlayCostumes[parts].Values.ToList();

    foreach (var costume in have)
    {
      string content = (int)costume.Value.Parts + ":" + costume.Value.ID;

      if (display.ContainsKey(costume.Key))
        continue;

      var key = costume.Key.Split('.');
      EventCostumeData data = new EventCostumeData(key[1], content);
      costumelist.Add(data);
    }
    return costumelist.FindAll((item) => item.Enable() == true);
  }

  /// <summary>
  /// Returns null for an unknown key.
  /// </summary>
  public EventCostumeData GetEventCostumeData(CostumeParts parts, string key)
  {
    if (m_DisPlayCostumes[parts].ContainsKey(key) == true)
      return m_DisPlayCostumes[parts][key];

    return null;
  }
}
