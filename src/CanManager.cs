/*
 * Keeps the set of litter cans in the world. Init loads the fixed spawn positions, restores saved
 * cans and the clean counter from an encrypted save file, then spawns new cans for the time
 * elapsed since the last spawn. Cans are keyed by position index in m_CanDic, and each change to
 * that dictionary is followed by SaveCanInfo. Each tap on a waiting can goes through IsMaxClean,
 * which counts cleanings, reports a quest trigger and, once a random target is reached, asks the
 * server for a coin reward that RecvCleanCanPacket shows as a floating effect at the tapped can.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class CanManager : MonoBehaviour
{
    /// <summary>
    /// Lazy singleton: GetPtr returns the scene instance, or creates a GameObject carrying a new
    /// CanManager when none is found.
    /// </summary>
    private static CanManager m_Ptr = null;
    DateTime m_CreateTime;
    /// <summary>
    /// Cleanings needed for the next coin reward, drawn from 7 to 10.
    /// </summary>
    int m_MaxCleanCnt;
    int m_CleanCnt;
    /// <summary>
    /// Position of the last counted tap, read later when the asynchronous coin response arrives.
    /// </summary>
    Vector3 m_CoinEffectPos;

    Dictionary<int, Vector3> m_CanPosDic = new Dictionary<int, Vector3>();
    Dictionary<int, Can> m_CanDic = new Dictionary<int, Can>();

    public static CanManager GetPtr()
    {
        if (m_Ptr == null) 
        {
			m_Ptr = FindObjectOfType (typeof(CanManager)) as CanManager;
			if (m_Ptr == null) 
			{
				GameObject obj = new GameObject ("CanManager");
				m_Ptr = obj.AddComponent (typeof(CanManager)) as CanManager;
			}
        }
        return m_Ptr;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Order matters: LoadCanInfo looks up saved ids in m_CanPosDic, and CreateNewCan counts the
    /// cans already present, so positions load first and saved cans come before new ones.
    /// </summary>
    public void Init()
    {
        InitCanPos();
        LoadCanInfo();
        CreateNewCan();
    }

    void LoadCanInfo()
    {
        string path = Extern.GetFilePath("can.dat");
        if (!Extern.GetFileExists(path))
        {
            m_CreateTime = Extern.GetCurTime();
            m_CleanCnt = 0;
            // With no save file the spawn timer starts now, and integer Random.Range excludes 11,
            // so the first target is 7 to 10.
            m_MaxCleanCnt = UnityEngine.Random.Range(7, 11);
        }
        else
        {
            string decryptedText = Crypt.DecryptRJ256FromKey(Extern.LoadFile(path), Extern.SAVE_KEY, Extern.SAVE_IV);
            SimpleJSON.JSONNode json = SimpleJSON.JSONNode.Parse(decryptedText);

            // SaveCanInfo writes create_time as "yyyy-MM-dd HH:mm:ss", which DateTime.Parse reads
            // back.
            m_CreateTime = DateTime.Parse(json["create_time"]);
            m_CleanCnt = json["clean_cnt"].AsInt;
            m_MaxCleanCnt = json["max_clean_cnt"].AsInt;

            SimpleJSON.JSONArray arry = json["can"].AsArray;
            if(arry.Count > 0)
            {
                GameObject targetObj = Resources.Load("Prefabs/WorldObject/Can") as GameObject;
                for (int i = 0; i < arry.Count; i++)
                {
                    GameObject obj = Instantiate<GameObject>(targetObj);
                    Can can = obj.AddComponent<Can>();
                    int id = arry[i]["id"].AsInt;
                    // A repeated id in the save is skipped, so the first can restored at that slot
                    // stays.
                    if(m_CanDic.ContainsKey(id))
                    {
                        continue;
                    }
                    int kind = arry[i]["kind"].AsInt;
                    can.InitCan(id, m_CanPosDic[id], kind);
                    m_CanDic.Add(id, can);
                }
            }
        }
    }

    void SaveCanInfo()
    {
        string path = Extern.GetFilePath("can.dat");
        System.IO.File.Delete(path);
        SimpleJSON.JSONClass root = new SimpleJSON.JSONClass();
        root["create_time"] = m_CreateTime.ToString("yyyy-MM-dd HH:mm:ss");
        // Numbers are stored as strings; LoadCanInfo reads them back with AsInt.
        root["clean_cnt"] = m_CleanCnt.ToString();
        root["max_clean_cnt"] = m_MaxCleanCnt.ToString();
        
        SimpleJSON.JSONArray cans = new SimpleJSON.JSONArray();

        foreach (KeyValuePair<int, Can> item in m_CanDic)
        {
            SimpleJSON.JSONClass can = new SimpleJSON.JSONClass();
            can["id"] = item.Value.m_ID.ToString();
            can["kind"] = item.Value.m_Kind.ToString();
            cans.Add(can);
        }

        root["can"] = cans;
        Extern.SaveFile(path, Crypt.EncryptRJ256FromKey(root.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
    }

    void InitCanPos()
    {
        TextAsset targetFile = Resources.Load("Data/WorldCanPos") as TextAsset;
        string decryptedText = Crypt.DecryptRJ256FromKey(targetFile.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);
        SimpleJSON.JSONNode root = SimpleJSON.JSONNode.Parse(decryptedText);

        // Entry i becomes position slot i, which is also the id given to any can placed there.
        for (int i = 0; i < root.Count; i++)
        {
            Vector3 pos = new Vector3(root[i]["pos"]["x"].AsFloat, root[i]["pos"]["y"].AsFloat, root[i]["pos"]["z"].AsFloat);
            m_CanPosDic.Add(i, pos);
        }
    }

    void CreateNewCan()
    {
        int generate_time = JsonParse.GetInstance().GetSettingValue(SettingType.TrashGenerateTime) * 60;
        int max_cnt = JsonParse.GetInstance().GetSettingValue(SettingType.TrashMaxCount);
        double totalSecond = (DateTime.UtcNow - m_CreateTime).TotalSeconds;
        // One can per whole interval elapsed, capped by free room. E.g. a 30-minute setting gives
        // 1800 s; 4000 s elapsed gives cal 2; with max 5 and 4 cans present, create_cnt is min(2,
        // 1) = 1. A negative cap makes the loop below run zero times.
        int cal = (int)(totalSecond / generate_time);
        int current_cnt = m_CanDic.Count;
        int create_cnt = (cal < (max_cnt - current_cnt)) ? cal : (max_cnt - current_cnt);

        // The timer restarts from now only when at least one interval has passed, so time beyond
        // the last whole interval is not carried forward, while shorter gaps keep accumulating.
        if(cal > 0)
        {
            m_CreateTime = Extern.GetCurTime();
        }

        GameObject targetObj = Resources.Load("Prefabs/WorldObject/Can") as GameObject;

        // Free slots are all positions minus those already holding a can; each pick is removed
        // from the list so no slot is used twice in this pass.
        List<int> posKey = m_CanPosDic.Keys.ToList();
        foreach(int key in m_CanDic.Keys)
        {
            posKey.Remove(key);
        }

        for (int i = 0; i < create_cnt; i++)
        {
            int index = UnityEngine.Random.Range(0, posKey.Count);
            int pos_id = posKey[index];
            if(m_CanDic.ContainsKey(pos_id))
            {
                continue;
            }
            posKey.Remove(pos_id);

            GameObject obj = Instantiate<GameObject>(targetObj);
            Can can = obj.AddComponent<Can>();
            can.InitCan(pos_id, m_CanPosDic[pos_id], -1);
            m_CanDic.Add(pos_id, can);
        }
        // Saves even when nothing spawned, so a restarted m_CreateTime is stored.
        SaveCanInfo();
    }

    public bool IsMaxClean(Vector3 pos)
    {
        // Each call counts one cleaning and reports quest trigger C_2001 before the target check.
        // E.g. with target 8, the eighth call returns true, resets the count to 0, draws a new
        // target and requests the reward.
        pos.z = -200;
        m_CoinEffectPos = pos;
        m_CleanCnt++;

        ModelManager.GetInstance().GetGuestQuestManager().AddTrigger(GuestItems.C_2001, 1);
        SendTriggerPacket();

        if (m_CleanCnt >= m_MaxCleanCnt)
        {
            m_CleanCnt = 0;
            m_MaxCleanCnt = UnityEngine.Random.Range(7, 11);
            SendCleanCanPacket();
            return true;
        }
        return false;
    }

    public void DeleteCan(Can can)
    {
        m_CanDic.Remove(can.m_ID);
        can.Release();
        SaveCanInfo();
    }

    void SendCleanCanPacket()
    {
        GameObject obj = new GameObject ("Request");
		Request request = obj.AddComponent<Request> ();
		request.JsonInsertString (ModelManager.GetInstance().GetSessionKey(), "session_key");
		request.DoneFun = RecvCleanCanPacket;
		request.m_nCmd = Cmds.STREET_CLEANING;
		VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvCleanCanPacket(SimpleJSON.JSONNode response, Errors error)
    {
		if (error != Errors.ERROR_NONE)
		{
			return;
		}

        // The effect appears at m_CoinEffectPos from the most recent IsMaxClean call.
        CreateAddCoinFromCan(response["user"]["add_coin"].AsInt);
        UserMoneyUI.Instance.UpdateUserMoney();
    }

    public void SendTriggerPacket()
    {
        string trigger = ModelManager.GetInstance().GetGuestQuestManager().GetTriggerString();
        // An empty trigger string means nothing is pending, so no request is sent.
        if(trigger.Length == 0)
        {
            return;
        }

        GameObject obj = new GameObject ("Request");
        Request request = obj.AddComponent<Request> ();
        request.JsonInsertString(ModelManager.GetInstance().GetSessionKey(), "session_key");
        request.JsonInsertString(trigger, "trigger");
        request.DoneFun = RecvTriggerPacket;
        request.m_nCmd = Cmds.QUEST_TRIGGER;
        VirtualServer.GetPtr().PushPacket(request);
    }

    void RecvTriggerPacket(SimpleJSON.JSONNode response, Errors error)
    {
        if (error != Errors.ERROR_NONE)
        {
            return;
        }

        if(response["quest"].Count > 0)
        {
            List<GuestQuestItems> quests = new List<GuestQuestItems>();
            for(int i = 0; i < response["quest"].Count; i++)
            {
                // Each quest id string is parsed by name into a GuestQuestItems value.
                quests.Add((GuestQuestItems)Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"]));
            }
            QuestPopupManager.Instance.InitQuestManager(quests, GuestQuestStatus.NotEnought, true);
        }
    }

    void CreateAddCoinFromCan(int coin)
    {
        Vector3 pos = m_CoinEffectPos;
        // E.g. a tap at (300, 200, -200) starts the effect at (250, 200, -200) and moves it to
        // (250, 300, -200) over one second while alpha fades from 1 to 0.
        pos.x -= 50;
        
        GameObject effect = Instantiate(Resources.Load ("Prefabs/Effect/GetCoinEffect")) as GameObject;
        effect.transform.position = pos;
        UILabel labelCoin = effect.GetComponentInChildren<UILabel> ();
        labelCoin.text = "+" + coin.ToString ();
        
        TweenPosition tp = effect.AddComponent<TweenPosition> ();
        tp.from = pos;
        pos.y += 100;
        tp.to = pos;
        tp.duration = 1;
        tp.method = UITweener.Method.Linear;
        
        TweenAlpha ta = effect.AddComponent<TweenAlpha> ();
        ta.from = 1;
        ta.to = 0;
        ta.duration = 1;
        ta.method = UITweener.Method.Linear;
        
        // Removed when the one-second tween ends.
        Destroy (effect, tp.duration);
    }
}
