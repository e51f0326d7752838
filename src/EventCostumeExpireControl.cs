/*
 * A singleton MonoBehaviour that survives scene loads and owns one TimeControl per registered
 * event costume. Init creates a persistent timer object for each key. When a timer reports live,
 * the callback has CostumeData PutOff that key and releases the timer. Once no timers remain, the
 * controller destroys itself, and the next access to Instance creates a new one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventCostumeExpireControl : MonoBehaviour
{
    /// <summary>
    /// Reuses an existing scene instance if one is found; otherwise it creates a persistent
    /// GameObject to host the controller.
    /// </summary>
    public static EventCostumeExpireControl Instance
    {
        get {
            if (_instance == null)
                _instance = FindObjectOfType(typeof(EventCostumeExpireControl)) as EventCostumeExpireControl;

            // object not found, and so create it
            if (_instance == null)
            {
                GameObject instance = new GameObject("EventCostumeExpireControl");
                _instance = instance.AddComponent(typeof(EventCostumeExpireControl)) as EventCostumeExpireControl;

                DontDestroyOnLoad(instance);
            }

            return _instance;
        }
    }

    private static EventCostumeExpireControl _instance = null;

    private bool                     _start;
    private List<TimeControl> m_ExpireTimer = new List<TimeControl>();

    public void Init(string event_code, DateTime expire_date)
    {
        GameObject tcObj = new GameObject("CostumeTimeControl");
        var tc = tcObj.AddComponent<TimeControl>();

        // The timer runs from the current time to expire_date and reports through
        // EventCostumeExpireCallback; event_code becomes tc.Code, which the callback passes to
        // PutOff.
        tc.Init(event_code, Extern.GetCurTime(), expire_date, EventCostumeExpireCallback, ACTION_TYPE.END_TIME, 0);
		tc.SetInterval(3);
        DontDestroyOnLoad(tcObj);

        // 리스트 저장
        m_ExpireTimer.Add(tc);
    }

    public void CheckTimeBonus()
    {
        // The _start flag is never cleared, so timers are checked at most once per controller
        // instance.
        if (_start == true)
            return;

        _start = true;
        for (int i = 0; i < m_ExpireTimer.Count; ++i)
        {
            m_ExpireTimer[i].IsExpire();
        }
    }

    public void EventCostumeExpireCallback(TimeControl tc, bool live)
    {
        if (live)
        {
            ModelManager.Instance.GetCostumeData().PutOff(tc.Code);
            m_ExpireTimer.Remove(tc);
            tc.Release();
            CheckDelete();
        }
    }

    private void CheckDelete()
    {
        if (m_ExpireTimer.Count <= 0)
            Destroy(gameObject);
    }
}
