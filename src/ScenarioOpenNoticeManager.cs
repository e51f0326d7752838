/*
 * Queues notice texts and shows them one at a time as three-second toasts, but only while a world
 * or stage menu exists. GetClass finds or creates a single instance that survives scene loads. New
 * notices are accepted only after SetIgnoreAddData(false). The flag starts true and is forced back
 * to true every fixed step in the title scene; notices already queued stay and are shown later.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScenarioOpenNoticeManager : MonoBehaviour
{
    private static ScenarioOpenNoticeManager _instance = null;
	public static ScenarioOpenNoticeManager GetClass()
	{
		if (!_instance)
		{
			_instance = FindObjectOfType(typeof(ScenarioOpenNoticeManager)) as ScenarioOpenNoticeManager;
			if (!_instance)
			{
				var obj = new GameObject("ScenarioOpenNoticeManager");
				_instance = obj.AddComponent(typeof(ScenarioOpenNoticeManager)) as ScenarioOpenNoticeManager;
                DontDestroyOnLoad(obj);
			}
		}
		return _instance;
	}
    public static bool IsCreatedInstance()
    {
        if (_instance == null)
        {
            return false;
        }
        return true;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    private List<string>    m_listNotice = new List<string>();
    public bool             m_bIgnoreAddData = true;
    private float           m_fNowCheckTime = 0f;
    private bool            m_bShowNotice = false;
    void FixedUpdate()
    {
        if(Extern.m_CurScene == SCENE.TITLE)
        {
            GetClass().SetIgnoreAddData(true);
        }
        if (WorldMenuUI.IsCreatedInstance() || StageMenuUI.IsCreatedInstance())
        {
            if (m_bShowNotice)
            {
                m_fNowCheckTime += Time.fixedDeltaTime;
                // The next toast waits 3.1 seconds of fixed-step time, just past the 3-second
                // toast, and this timer only advances while a menu exists.
                if (m_fNowCheckTime >= 3.1f)
                {
                    m_bShowNotice = false;
                }
            }
            else
            {
                if (m_listNotice.Count >= 1)
                {
                    DefaultToast.Instance.Init(m_listNotice[0], 3f, 0, 0);
                    m_listNotice.RemoveAt(0);
                    m_bShowNotice = true;
                    m_fNowCheckTime = 0;
                }
            }
        }
    }

    public void AddNotice(string strText)
    {
        if (m_bIgnoreAddData) return;
        m_listNotice.Add(strText);
    }

    public void SetIgnoreAddData(bool bIgnore)
    {
        m_bIgnoreAddData = bIgnore;
    }
}
