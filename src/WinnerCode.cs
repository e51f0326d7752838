/*
 * Stores winner codes sent by the server, each valid within a start-to-end time window, and
 * returns the first one whose window contains the current time. WinnerCode is a singleton kept
 * across scene loads, and Init appends entries without clearing earlier ones.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class WinnerCodeData
{
    private DateTime _start;
    private DateTime _end;
    private string _code = string.Empty;

    public WinnerCodeData(SimpleJSON.JSONNode json)
    {
        _code = json["code"].Value;
        _start = DateTime.Parse(json["start_date"].Value);
        _end = DateTime.Parse(json["end_date"].Value);
    }

    public string GetCode()
    {
        // The window includes its start and excludes its end; outside it the result is null.
        if (_start <= Extern.GetCurTime() && Extern.GetCurTime() < _end)
        {
            return _code;
        }
        else
        {
            return null;
        }
    }
}

public class WinnerCode : MonoBehaviour
{
    private static WinnerCode _instance = null;

    public static WinnerCode Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(WinnerCode)) as WinnerCode;

            if (_instance == null)
            {
                GameObject go = new GameObject("WinnerCode");
                _instance = go.AddComponent(typeof(WinnerCode)) as WinnerCode;
                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    List<WinnerCodeData> m_DataList = new List<WinnerCodeData>();

    public void Init(SimpleJSON.JSONArray json)
    {
        for (int i = 0; i < json.Count; i++)
        {
            WinnerCodeData data = new WinnerCodeData(json[i]);

            m_DataList.Add(data);
        }
    }

    public string GetWinnerCode()
    {
        // Entries are checked in the order they were received, so with overlapping windows the
        // earliest-added active code is returned; null means none is active.
        for (int i = 0; i < m_DataList.Count; i++)
        {
            string code = m_DataList[i].GetCode();

            if (code != null)
            {
                return code;
            }
        }

        return null;
    }
}
