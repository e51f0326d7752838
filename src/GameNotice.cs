/*
 * Turns server notice JSON into GAME_NOTICE objects and keeps those that are inside their date
 * window, not already flagged by GameSetting, and carry content. Callers then read the kept
 * notices by index through GetGameNotice and GetGameNoticeCount.
 */
using System;
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class GAME_NOTICE
{
  public GAME_NOTICE(JSONNode json)
  {
    SetGloblal(json);
  }

  public string ImgUrl
  {
    get;
    set;
  }
  public string LinkUrl
  {
    get;
    set;
  }
  public string ID
  {
    get;
    set;
  }
  public string Msg
  {
    get;
    set;
  }
  public string Title
  {
    get;
    set;
  }
  public int NoticeType
  {
    get;
    set;
  }
  public bool Empty
  {
    get;
    set;
  }
  public NOTICE_VIEW_TYPE ViewType
  {
    get;
    set;
  }

  /// <summary>
  /// For type 0 the image URL is chosen with later sources overriding earlier ones: the Default
  /// entry, then the current language, then ChineseSimplified when the country check passes. Other
  /// types take Msg from Default, then the language. Only leaf value nodes count, so objects,
  /// arrays and missing keys are skipped, and Empty is set when nothing was picked.
  /// </summary>
  private void SetGloblal(JSONNode json)
  {
    NoticeType = json["notice_type"].AsInt;
    JSONNode node = json["content"];
    Empty = false;
    ImgUrl = string.Empty;
    Msg = string.Empty;
    string language = UtilityEx.GetCurLanguageEx().ToString();

    if(NoticeType == 0)
    {
      if (json["content"]["Default"].GetType().Name == "JSONData")
        ImgUrl = json["content"]["Default"].Value;

      if (json["content"][language].GetType().Name == "JSONData")
        ImgUrl = json["content"][language].Value;

      if (Network.Instance.CheckCountryChina() && json["content"]["ChineseSimplified"].GetType().Name == "JSONData")
        ImgUrl = json["content"]["ChineseSimplified"].Value;

      if (ImgUrl.Length <= 0)
        Empty = true;
    }
    else
    {
      if (json["content"]["Default"].GetType().Name == "JSONData")
        Msg = json["content"]["Default"].Value;

      if (json["content"][language].GetType().Name == "JSONData")
        Msg = json["content"][language].Value;

      if (Msg.Length <= 0)
        Empty = true;
    }
    LinkUrl = json["cafe_link"].Value;
    ID = json["id"].Value;
    Title = json["title"].Value;
    ViewType = (NOTICE_VIEW_TYPE)json["view_mothod"].AsInt;
  }
  private void SetKakao(JSONNode json)
  {
    NoticeType = json["notice_type"].AsInt;
    if (NoticeType == 0)
      ImgUrl = json["content"].Value;
    else
      Msg = json["content"].Value;
    LinkUrl = json["cafe_link"].Value;
    ID = json["id"].Value;
    Title = json["title"].Value;
    ViewType = (NOTICE_VIEW_TYPE)json["view_mothod"].AsInt;
  }
}

public class GameNotice : MonoBehaviour
{
  private static GameNotice _instance = null;
  /// <summary>
  /// The created object is not marked DontDestroyOnLoad, and OnDestroy clears the cached reference
  /// so the next access finds or creates a fresh one.
  /// </summary>
  public static GameNotice Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType(typeof(GameNotice)) as GameNotice;
      }

      if (_instance == null)
      {
        GameObject obj = new GameObject("GameNotice");
        _instance = obj.AddComponent(typeof(GameNotice)) as GameNotice;
      }

      return _instance;
    }
  }

  private List<GAME_NOTICE> m_GameNoticeList = new List<GAME_NOTICE>();

  void OnDestroy()
  {
    _instance = null;
  }
  /// <summary>
  /// Start is inclusive and end exclusive, both compared with UtcNow; nothing clears the list, so
  /// each call appends to what earlier calls added.
  /// </summary>
  public void SetNotice(JSONArray json)
  {
    for (int i = 0; i < json.Count; ++i)
    {
      if (GameSetting.Instance.IsGameNoticeID(json[i]["id"].Value) == true)
        continue;

      DateTime end_date = DateTime.Parse(json[i]["end_date"].Value);
      DateTime start_date = DateTime.Parse(json[i]["start_date"].Value);

      if (start_date <= DateTime.UtcNow && DateTime.UtcNow < end_date)
      {
        GAME_NOTICE notice = new GAME_NOTICE(json[i]);
        if (notice.Empty == false)
          m_GameNoticeList.Add(notice);
      }
    }
  }
  /// <summary>
  /// Returns null once cnt reaches the count, which tells callers stepping through by index that
  /// they are done.
  /// </summary>
  public GAME_NOTICE GetGameNotice(int cnt)
  {
    if (m_GameNoticeList.Count > cnt)
    {
      return m_GameNoticeList[cnt];
    }
    return null;
  }
  public int GetGameNoticeCount
  {
    get
    {
      return m_GameNoticeList.Count;
    }
  }
}
