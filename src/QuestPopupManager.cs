/*
 * Queues guest quests and shows them one at a time through QuestPopup. New quests are appended,
 * logged as started, and the front one is shown. QuestPopup calls CheckNextQuest after closing an
 * unfinished quest's popup. When the queue is empty, the next step goes to the cheer-up popup
 * check.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestPopupManager : MonoBehaviour
{
    private static QuestPopupManager _instance = null;
    public static QuestPopupManager Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(QuestPopupManager)) as QuestPopupManager;
                if (!_instance)
                {
                    GameObject container = new GameObject();
                    container.name = "QuestPopupManager";
                    _instance = container.AddComponent(typeof(QuestPopupManager)) as QuestPopupManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    GuestQuestStatus m_Status;
    List<GuestQuestStruct> m_QuestList = new List<GuestQuestStruct>();
    Dictionary<string, System.Object> logParams = new Dictionary<string, System.Object> { };
    /// <summary>
    /// With create true, a world character is first added for each quest's guest. Only the quests
    /// added by this call are logged: if the queue held 2 and 3 arrive, the count becomes 5 and
    /// entries 2 to 4 are logged.
    /// </summary>
    public void InitQuestManager(List<GuestQuestItems> new_quest, GuestQuestStatus status, bool create = false)
    {
        if(create == true)
        {
            for (int idx = 0; idx < new_quest.Count; ++idx)
            {
                GuestItems guest = JsonParse.Instance.GetGuestByQuestID(new_quest[idx]);
                WorldObjectManager.Instance.AddWorldChar(guest, GuestQuestStatus.NotEnought);
            }
        }
        
        m_Status = status;
        for(int idx = 0; idx < new_quest.Count; ++idx)
        {
            m_QuestList.Add(ModelManager.Instance.GetGuestQuestManager().GetQuest(new_quest[idx]));
        }

        for (int idx = m_QuestList.Count - new_quest.Count; idx < m_QuestList.Count; ++idx)
        {
            logParams.Clear();
            logParams.Add("Quest ID", m_QuestList[idx].ID.ToString());
            GameLog.Instance.LogEvent("Quest Start", logParams);
        }
        NextQuest();
    }

    /// <summary>
    /// Takes the front quest off the queue and shows it.
    /// </summary>
    public void NextQuest()
    {
        if (m_QuestList.Count <= 0)
        {
            // 마지막까지 응원팝업 체크
            if (CircleManager.IsCreatedInstance() == true)
                CircleManager.Instance.CheckCheerUpPopup();
            return;
        }
        GuestQuestStruct quest = m_QuestList[0];
        m_QuestList.RemoveAt(0);
        QuestPopup.Instance.Init(quest);
    }

    public void CheckNextQuest()
    {
        // Runs NextQuest by name 0.1 seconds later instead of right away.
        Invoke("NextQuest", 0.1f);
    }

    /// <summary>
    /// Shows one quest directly, bypassing the queue.
    /// </summary>
    public void InitQuestManager(GuestQuestStruct quest)
    {
        if (WorldMenuUI.IsCreatedInstance() == true)
            WorldMenuUI.Instance.CheckCloseQuestIcon();
        QuestPopup.Instance.Init(quest);
    }
}
