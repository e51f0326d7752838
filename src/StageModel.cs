/*
 * Keeps per-area normal and master stage records, area star totals and the daily master challenge
 * state, and mirrors them into LocalData as compact JSON. Area data is loaded lazily. The first
 * getter touching an area calls LoadLocalData, which builds zeroed StageData for every stage count
 * JsonParse reports and then applies saved rows. SelectArea points m_NormalSelected and
 * m_MasterSelected at one loaded area's dictionaries, and the update, save and most getter methods
 * then work through those references and m_AreaId. Every change path ends by rewriting the
 * matching hash through the Update*Hash methods, whose row layout LoadLocalData and the
 * constructor read back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using Facebook.Unity;

public class StageModel
{
    /// <summary>
    /// Aliases of m_NormalStages[m_AreaId] and m_MasterStages[m_AreaId]; null until SelectArea
    /// runs.
    /// </summary>
    private Dictionary<int, StageData> m_NormalSelected;
    private Dictionary<int, StageData> m_MasterSelected;
    private AreaItems m_AreaId;
    private AreaItems m_TodayTryArea;
    /// <summary>
    /// Areas whose saved stage data has been applied; keeps LoadLocalData from running twice for an
    /// area.
    /// </summary>
    private List<AreaItems> m_LoadedArea = new List<AreaItems>();
    /// <summary>
    /// Star total per area; GetAreaStars returns -1 when an area has no entry.
    /// </summary>
    private Dictionary<AreaItems, int> m_AreaInfo = new Dictionary<AreaItems, int>();
    private Dictionary<AreaItems, Dictionary<int, StageData>> m_NormalStages = new Dictionary<AreaItems, Dictionary<int, StageData>>();
    private Dictionary<AreaItems, Dictionary<int, StageData>> m_MasterStages = new Dictionary<AreaItems, Dictionary<int, StageData>>();
    private Dictionary<AreaItems, bool> m_IsMasterCleared = new Dictionary<AreaItems, bool>();
    private LocalData m_LocalData = LocalData.Instance;
    private JsonParse m_Parser = JsonParse.Instance;


    //for Master stage
    private Dictionary<AreaItems, bool> m_IsMasterChallenge = new Dictionary<AreaItems, bool>();
    /// <summary>
    /// One list shared by all areas, while the challenge flag and reset count are kept per area.
    /// </summary>
    private List<Int32> MasterChallengeStageList = new List<Int32>();
    private Dictionary<AreaItems, int> m_ResetCount = new Dictionary<AreaItems, int>();

    public StageModel()
    {
        // Saved area rows are [name, stars] arrays. They are reshaped into objects with area and
        // stars keys so the JSONArray overload of SetAreaInfo can read them, and that overload
        // also saves them back.
        JSONNode json = m_LocalData.Load(HashItems.AREAS);
        JSONArray json2 = new JSONArray();
        for (int i = 0; i < json.Count; i++)
        {
            JSONClass class_ = new JSONClass();
            class_.Add("area", json[i][0].Value);
            class_.Add("stars", json[i][1].Value);

            json2.Add(class_);
        }

        SetAreaInfo(json2);
    }

    /// <summary>
    /// Rebuilds an area from scratch, resetting its master clear, challenge and reset-count state,
    /// then overlays saved rows. A saved stage number outside 1..count makes the indexer throw, and
    /// the area is then not marked as loaded.
    /// </summary>
    private void LoadLocalData(AreaItems item)
    {
        if (item == AreaItems.None)
        {
            return;
        }

        //Init
        m_NormalStages[item] = new Dictionary<int, StageData>();
        m_MasterStages[item] = new Dictionary<int, StageData>();
        for (int i = 1; i <= m_Parser.GetNormalStageCount(item); i++)
        {
            m_NormalStages[item].Add(i, new StageData(item, i, 0, 0));
        }

        m_IsMasterCleared[item] = false;
        for (int i = 1; i <= m_Parser.GetMasterStageCount(item); i++)
        {
            m_MasterStages[item].Add(i, new StageData(item, i, 0, 0));
        }

        m_IsMasterChallenge[item] = false;
        m_ResetCount[item] = 0;

        //Update normal local data
        JSONNode json = m_LocalData.Load(item, HashItems.STAGES);
        for (int i = 0; i < json.Count; i++)
        {
            // Normal rows are [stage, score, star], the layout UpdateNormalStageHash writes.
            int stage = json[i][0].AsInt;
            int score = json[i][1].AsInt;
            int star = json[i][2].AsInt;

            m_NormalStages[item][stage].Update(score, star);
        }

        //Update master local data
        json = m_LocalData.Load(item, HashItems.MSTAGES);
        for (int i = 0; i < json.Count; i++)
        {
            int stage = json[i][0].AsInt;
            int score = json[i][1].AsInt;
            int star = json[i][2].AsInt;
            // Master rows add a fourth field, the yyyy-MM-dd date UpdateMasterStageHash writes.
            DateTime last_play = DateTime.Parse(json[i][3].Value);

            m_MasterStages[item][stage].Update(score, star);
            m_MasterStages[item][stage].SetLastPlayDate(last_play);
        }

        // Marked last, so a load that fails is attempted again by the next getter.
        m_LoadedArea.Add(item);
    }

    public void SetMasterTodayArea(AreaItems area)
    {
        m_TodayTryArea = area;
    }

    /// <summary>
    /// Resets only areas already in m_NormalStages/m_MasterStages; an area never loaded is
    /// skipped.
    /// </summary>
    public void Clear()
    {
        foreach (AreaItems item in Enum.GetValues(typeof(AreaItems)))
        {
            if (item == AreaItems.None || !m_NormalStages.ContainsKey(item) || !m_MasterStages.ContainsKey(item))
            {
                continue;
            }

            // Dictionaries are emptied in place rather than replaced, so m_NormalSelected and
            // m_MasterSelected keep pointing at the reset data.
            m_NormalStages[item].Clear();
            for (int i = 1; i <= m_Parser.GetNormalStageCount(item); i++)
            {
                m_NormalStages[item].Add(i, new StageData(item, i, 0, 0));
            }

            m_MasterStages[item].Clear();
            for (int i = 1; i <= m_Parser.GetMasterStageCount(item); i++)
            {
                m_MasterStages[item].Add(i, new StageData(item, i, 0, 0));
            }
        }

        // Saves only the selected area, which requires SelectArea to have run; because every score
        // is now zero, both saves write an empty array. Master clear, challenge and area-star
        // state are left unchanged.
        UpdateNormalStageHash();
        UpdateMasterStageHash();
    }

    public void SelectArea(AreaItems area_id)
    {
        this.m_AreaId = area_id;
        // Throws KeyNotFoundException unless LoadLocalData has already built this area, as
        // GetAreaStars or the area-taking stage getters do.
        this.m_NormalSelected = m_NormalStages[area_id];
        this.m_MasterSelected = m_MasterStages[area_id];
    }

    public void AreaClear()
    {
        // Removes every area total and saves an empty array.
        m_AreaInfo.Clear();

        UpdateAreaHash();
    }

    public void SetAreaInfo(JSONArray json)
    {
        m_AreaInfo.Clear();
        for (int i = 0; i < json.Count; i++)
        {
            // Unknown area names are skipped; a repeated area name makes Add throw.
            if (!Enum.IsDefined(typeof(AreaItems), json[i]["area"].Value))
            {
                continue;
            }

            AreaItems area_id = (AreaItems)Enum.Parse(typeof(AreaItems), json[i]["area"].Value);
            int stars = json[i]["stars"].AsInt;

            m_AreaInfo.Add(area_id, stars);
        }

        UpdateAreaHash();
    }

    public void SetAreaInfo(JSONNode json)
    {
        // Unlike the array overload, an unknown name makes Enum.Parse throw; a known area is
        // inserted or overwritten.
        AreaItems area_id = (AreaItems)Enum.Parse(typeof(AreaItems), json["area"].Value);
        int stars = json["stars"].AsInt;

        if (m_AreaInfo.ContainsKey(area_id))
        {
            m_AreaInfo[area_id] = stars;
        }
        else
        {
            m_AreaInfo.Add(area_id, stars);
        }

        UpdateAreaHash();
    }

    public void ReCountStar()
    {
        // Sums stars over the selected area's normal stages and stores the sum as that area's
        // total; for example, stages with 3, 2 and 0 stars give 5.
        int star_sum = 0;
        foreach (KeyValuePair<int, StageData> item in m_NormalSelected)
        {
            star_sum += item.Value.STAR;
        }

        m_AreaInfo[m_AreaId] = star_sum;

        UpdateAreaHash();
    }

    public int GetAreaStars(AreaItems area)
    {
        // Loading here is what lets a later SelectArea find this area's dictionaries.
        if (!m_LoadedArea.Contains(area))
        {
            LoadLocalData(area);
        }

        if (m_AreaInfo.ContainsKey(area))
        {
            return m_AreaInfo[area];
        }

        return -1;
    }



    /// <summary>
    /// Mirrors a score to the signed-in player's Facebook record for the selected area; does
    /// nothing when not logged in or when no record is returned.
    /// </summary>
    private void ToPlatformScore(int stage, int score)
    {
        FacebookFriend myinfo = null;

        if (FacebookSDKManager.Instance.Login)
        {
            myinfo = FacebookSDKManager.Instance.GetFacebookMyInfo();
        }

        if (myinfo != null)
        {
            myinfo.SetScore(m_AreaId, stage, score, true);
        }
    }

    public Errors NormalStageUpdate(JSONNode json, Cmds cmd)
    {
        if (m_AreaId == AreaItems.None)
        {
            return Errors.NOT_SELECTED_AREA;
        }
        else if (cmd == Cmds.STAGE_INFO)
        {
            // STAGE_INFO is a full replace. Every stage is reset to zero, and zero is also pushed
            // to the platform record, before the JSON entries overwrite the stages they list.
            m_NormalSelected.Clear();
            //Create map
            for (int i = 1; i <= m_Parser.GetNormalStageCount(m_AreaId); i++)
            {
                m_NormalSelected.Add(i, new StageData(m_AreaId, i, 0, 0));
                ToPlatformScore(i, 0);
            }


            //Update from Json
            for (int i = 0; i < json.Count; i++)
            {
                int stage = json[i]["stage"].AsInt;
                int score = json[i]["score"].AsInt;
                int star = json[i]["star"].AsInt;

                // New StageData objects replace the old ones, so a StageData obtained earlier from
                // GetNormalStage no longer reflects the model.
                m_NormalSelected[stage] = new StageData(m_AreaId, stage, score, star);
                
                ToPlatformScore(stage, score);
            }

        }
        else //Update from components
        {
            // Any other command patches only the stages listed; a stage number not yet present is
            // added as a new key.
            for (int i = 0; i < json.Count; i++)
            {
                int stage = json[i]["stage"].AsInt;
                int score = json[i]["score"].AsInt;
                int star = json[i]["star"].AsInt;

                m_NormalSelected[stage] = new StageData(m_AreaId, stage, score, star);
                ToPlatformScore(stage, score);
            }
        }

        // Saving comes first; ReCountStar then rewrites the area totals from the new stars.
        UpdateNormalStageHash(); //Local Data Save
        ReCountStar();

        return Errors.NO_ERROR;
    }

    /// <summary>
    /// Always a full replace of the selected area's master stages, and each listed entry needs a
    /// parsable date. No platform score is sent.
    /// </summary>
    public Errors MasterStageUpdate(JSONNode json)
    {
        if (m_AreaId == AreaItems.None)
        {
            return Errors.NOT_SELECTED_AREA;
        }
        {
            //Init
            m_MasterSelected.Clear();
            for (int i = 1; i <= m_Parser.GetMasterStageCount(m_AreaId); i++)
            {
                m_MasterSelected.Add(i, new StageData(m_AreaId, i, 0, 0));
            }

            for (int i = 0; i < json.Count; i++)
            {
                int stage = json[i]["stage"].AsInt;
                int score = json[i]["score"].AsInt;
                int star = json[i]["star"].AsInt;
                DateTime last_date = DateTime.Parse(json[i]["date"].Value);

                m_MasterSelected[stage] = new StageData(m_AreaId, stage, score, star);
                m_MasterSelected[stage].SetLastPlayDate(last_date);
            }
        } 

        UpdateMasterStageHash(); //Local Data Save

        return Errors.NO_ERROR;
    }

    public void SetMasterClear(int clear)
    {
        // Any nonzero value counts as cleared; applies to the selected area.
        if (clear == 0)
        {
            m_IsMasterCleared[m_AreaId] = false;
        }
        else
        {
            m_IsMasterCleared[m_AreaId] = true;
        }
    }

    public void SetMasterChallenge(DateTime today, JSONNode json)
    {
        // An empty today field leaves all challenge state untouched.
        if (json["today"].Value.Equals(String.Empty))
        {
            return;
        }

        DateTime today_from_server = DateTime.Parse(json["today"].Value);
        // The reset count is stored before the date check, so it updates even when the server day
        // differs from today.
        m_ResetCount[m_AreaId] = json["reset_count"].AsInt;

        // Exact DateTime equality, so both values must carry the same time part, e.g. both
        // midnight.
        if (today != today_from_server)
        {
            return;
        }

        m_IsMasterChallenge[m_AreaId] = true;

        // Replaces the shared stage list with the server's stage numbers.
        MasterChallengeStageList.Clear();
        JSONArray masterStageList = json["stage"] as JSONArray;
        for (int i = 0; i < masterStageList.Count; ++i)
        {
            MasterChallengeStageList.Add(masterStageList[i].AsInt);
        }

    }

    public void SetClearMasterChallengeStage(int stage)
    {
        // Adds a stage at most once.
        if (!MasterChallengeStageList.Contains(stage))
        {
            MasterChallengeStageList.Add(stage);
        }
    }

    /// <summary>
    /// Throws KeyNotFoundException until the selected area has been loaded.
    /// </summary>
    public int ResetCount { get { return m_ResetCount[m_AreaId]; } }

    /// <summary>
    /// Looks up the selected area; a missing stage raises DataNotFoundException instead of
    /// returning null.
    /// </summary>
    public StageData GetNormalStage(int stage)
    {
        if (!m_LoadedArea.Contains(m_AreaId))
        {
            LoadLocalData(m_AreaId);
        }

        if (m_NormalSelected.ContainsKey(stage))
        {
            return m_NormalSelected[stage];
        }

        throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + m_AreaId);
    }

    public StageData GetMasterStage(int stage)
    {
        if (!m_LoadedArea.Contains(m_AreaId))
        {
            LoadLocalData(m_AreaId);
        }

        if (m_MasterSelected.ContainsKey(stage))
        {
            return m_MasterSelected[stage];
        }

        throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + m_AreaId);
    }

    /// <summary>
    /// Works on any area without selecting it, loading that area first if needed.
    /// </summary>
    public StageData GetNoramlStage(int stage, AreaItems item)
    {
        if (!m_LoadedArea.Contains(item))
        {
            LoadLocalData(item);
        }

        if (m_NormalStages[item].ContainsKey(stage))
        {
            return m_NormalStages[item][stage];
        }
        throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + m_AreaId);
    }

    public StageData GetMasterStage(int stage, AreaItems item)
    {
        if (!m_LoadedArea.Contains(item))
        {
            LoadLocalData(item);
        }

        if (m_MasterStages[item].ContainsKey(stage))
        {
            return m_MasterStages[item][stage];
        }
        throw new DataNotFoundException("Stage No." + stage + " is not in Area No." + m_AreaId);
    }

    /// <summary>
    /// Returns the last stage once it has stars; otherwise the first zero-star stage in the map's
    /// enumeration order. With four stages starred 3,0,1,0 the last has none, so the scan returns
    /// 2. Indexing the last stage throws if the area reports zero stages.
    /// </summary>
    public int GetNormalTryStage()
    {
        if (!m_LoadedArea.Contains(m_AreaId))
        {
            LoadLocalData(m_AreaId);
        }

        int last_stage = m_Parser.GetNormalStageCount(m_AreaId);
        if (m_NormalSelected[last_stage].STAR != 0)
        {
            return last_stage;
        }

        else
        {
            foreach (KeyValuePair<int, StageData> item in m_NormalSelected)
            {
                if (item.Value.STAR == 0)
                {
                    return item.Key;
                }
            }
        }
        return 1;
    }

    public bool GetMasterClear(AreaItems item)
    {
        if (m_IsMasterCleared.ContainsKey(item))
        {
            return m_IsMasterCleared[item];
        }

        return false;
    }

    /// <summary>
    /// Maps each master stage to whether it can be tried now. An area with no clear entry, or a
    /// cleared area without an active challenge, gets all false. In a cleared area with a
    /// challenge, stages not yet in the challenge list are true. Otherwise only the first stage
    /// with no stars is true.
    /// </summary>
    public Dictionary<int, bool> GetMasterTryStage()
    {
        if (!m_LoadedArea.Contains(m_AreaId))
        {
            LoadLocalData(m_AreaId);
        }

        Dictionary<int, bool> result = new Dictionary<int, bool>();
        foreach (KeyValuePair<int, StageData> data in m_MasterSelected)
        {
            result.Add(data.Key, false);
        }

        if (m_IsMasterCleared.ContainsKey(m_AreaId))
        {
            if (m_IsMasterCleared[m_AreaId])
            {
                if (m_IsMasterChallenge[m_AreaId])
                {
                    foreach (Int32 key in m_MasterSelected.Keys.ToList())
                    {
                        if (!MasterChallengeStageList.Contains(key))
                        {
                            result[key] = true;
                        }
                        else
                        {
                            result[key] = false;
                        }
                    }
                }
                else
                {

                }
            }
            else
            {
                int selected_stage = 0;
                foreach (int key in m_MasterSelected.Keys.ToList())
                {
                    StageData data = m_MasterSelected[key];
                    if (data.STAR == 0)
                    {
                        selected_stage = key;
                        break;
                    }
                }
                // If every stage has stars, selected_stage stays 0 and a key 0 is added outside
                // the stage range.
                result[selected_stage] = true;
            }
        }
        else
        {

        }
        return result;
    }

    /// <summary>
    /// Highest stage number in the unbroken starred run from the start, e.g. stars 3,2,0,1 give 2;
    /// the result is 0 when the first stage has none.
    /// </summary>
    public int GetClearStage()
    {
        if (!m_LoadedArea.Contains(m_AreaId))
        {
            LoadLocalData(m_AreaId);
        }

        int clear_stage = 0;
        foreach (KeyValuePair<int, StageData> data in m_NormalSelected)
        {
            if (data.Value.STAR == 0)
            {
                break;
            }
            clear_stage = data.Key;
        }

        return clear_stage;
    }

    private void UpdateAreaHash()
    {
        // Sorted by enum value so the saved text has a fixed order. Rows are [name, stars]
        // strings, the layout the constructor reads back, and spaces are stripped from the whole
        // JSON text before saving.
        List<AreaItems> ids = m_AreaInfo.Keys.ToList();
        ids.Sort();
        JSONArray json = new JSONArray();
        for (int i = 0; i < ids.Count; i++)
        {
            JSONArray json_data = new JSONArray();
            json_data.Add(ids[i].ToString());
            json_data.Add(m_AreaInfo[ids[i]].ToString());
            json.Add(json_data);
        }
        string result = json.ToString().Replace(" ", string.Empty);

        m_LocalData.Save(HashItems.AREAS, result);
    }

    public String GetAreaHash()
    {
        return m_LocalData.GetHash(HashItems.AREAS);
    }

    private void UpdateNormalStageHash()
    {
        List<int> nums = m_NormalSelected.Keys.ToList();
        nums.Sort();
        JSONArray json = new JSONArray();
        for (int i = 0; i < nums.Count; i++)
        {
            // add for avoiding empty data from json file
            if (m_NormalSelected[nums[i]].SCORE == 0)
            {
                // LoadLocalData recreates skipped stages as zeroed defaults, though a star count
                // on a zero-score stage is not kept.
                continue;
            }

            JSONArray json_data = new JSONArray();
            json_data.Add(nums[i].ToString());
            json_data.Add(m_NormalSelected[nums[i]].SCORE.ToString());
            json_data.Add(m_NormalSelected[nums[i]].STAR.ToString());
            json.Add(json_data);
        }
        string result = json.ToString().Replace(" ", string.Empty);

        // Saved under m_AreaId, which matches m_NormalSelected because SelectArea sets both
        // together.
        m_LocalData.Save(m_AreaId, HashItems.STAGES, result);
    }

    private void UpdateMasterStageHash()
    {
        List<int> nums = m_MasterSelected.Keys.ToList();
        nums.Sort();
        JSONArray json = null;
        {
            json = new JSONArray();
            for (int i = 0; i < nums.Count; i++)
            {
                // add for avoiding empty data from json file
                if (m_MasterSelected[nums[i]].SCORE == 0)
                {
                    continue;
                }

                JSONArray json_data = new JSONArray();
                json_data.Add(nums[i].ToString());
                json_data.Add(m_MasterSelected[nums[i]].SCORE.ToString());
                json_data.Add(m_MasterSelected[nums[i]].STAR.ToString());
                // Date only, so the time part is lost and a reloaded LastPlayDate is midnight, the
                // value IsPlayable compares with.
                json_data.Add(m_MasterSelected[nums[i]].LastPlayDate.ToString("yyyy-MM-dd"));
                json.Add(json_data);
            }
        }
        string result = json.ToString().Replace(" ", string.Empty);

        m_LocalData.Save(m_AreaId, HashItems.MSTAGES, result);
    }

    /// <summary>
    /// Returns LocalData's hash for the area's normal stage data without loading any stage data.
    /// </summary>
    public String GetStageHash(AreaItems area)
    {
        return m_LocalData.GetHash(area, HashItems.STAGES);
    }
}
