/*
 * Builds a per-stage play record and serializes it to a JSON string with SimpleJSON. Init stores
 * the stage settings and clears the guest entries. AppendGuest then registers each guest by index.
 * ServeGoods and SetTotalTip update only indices that are already registered and ignore the rest.
 * Result combines the settings, four time values, GameManager's real play time and each guest's
 * StageLogDetail.Output. StageResultData separately tallies successful and failed services and
 * earnings.
 */
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;

public class StageLog : MonoBehaviour
{
    private static StageLog _instance = null;
    /// <summary>
    /// Lazily finds an existing StageLog in the scene, or creates a GameObject named StageLog
    /// holding a new one.
    /// </summary>
    public static StageLog Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(StageLog)) as StageLog;

                if (_instance == null)
                {
                    GameObject obj = new GameObject("StageLog");
                    _instance = obj.AddComponent(typeof(StageLog)) as StageLog;
                }
            }
            return _instance;
        }
    }

    private AreaItems _areaitem;
    private int _stage;
    private GameMode _mode;
    private float _tip;

    private int _maxplaytime;
    private int _interiortime;
    private int _coustumtime;
    private int _bonustime;

    private Dictionary<int, StageLogDetail> _stageLogDetails = new Dictionary<int, StageLogDetail>();

    public void Init(GameMode mode, AreaItems area, int stage, float tip)
    {
        _mode = mode;
        _areaitem = area;
        _stage = stage;
        _tip = tip;

        // Init clears only the guest entries; the time fields keep their previous values.
        _stageLogDetails.Clear();
    }

    // 스테이지 최대 플레이 시간
    public void SetMaxPlayTime(int sec)
    {
        _maxplaytime = sec;
    }

    // 스테이지 인테리어 시간
    public void SetInteriorTime(int sec)
    {
        _interiortime = sec;
    }

    // 스테이지 코스튬 시간
    public void SetCostumeTime(int sec)
    {
        _coustumtime = sec;
    }

    // bonus 시간 + 값
    public void SetBonusTime(int sec)
    {
        // This adds to the total instead of replacing it, so calls of 10 then 5 give 15.
        _bonustime += sec;
    }

    public void AppendGuest(int idx, GuestItems guest)
    {
        // A second AppendGuest with the same idx is ignored, so the first guest recorded stays.
        if (_stageLogDetails.ContainsKey(idx) == false)
        {
            _stageLogDetails.Add(idx, new StageLogDetail(idx, guest));
        }
    }

    public void ServeGoods(int idx, GoodsItems goods, int score)
    {
        if (_stageLogDetails.ContainsKey(idx) == false)
        {
            return;
        }
        _stageLogDetails[idx].AppendGoods(goods, score);
    }

    public void SetTotalTip(int idx, int tip)
    {
        if (_stageLogDetails.ContainsKey(idx) == false)
        {
            return;
        }
        _stageLogDetails[idx].AppendTip(tip);
    }

    public string Result()
    {
        // Every value is written as a string, in the order max, interior, costume, bonus.
        JSONArray timearray = new JSONArray();
        timearray.Add(_maxplaytime.ToString());     // 최대 시간
        timearray.Add(_interiortime.ToString());    // 꾸미기 시간
        timearray.Add(_coustumtime.ToString());     // 코스튬 시간
        timearray.Add(_bonustime.ToString());       // bonus 시간

        JSONClass objClass = new JSONClass();
        objClass["mode"] = _mode.ToString();
        objClass["area"] = _areaitem.ToString();
        objClass["stage"] = _stage.ToString();
        objClass["tipbonus"] = _tip.ToString();
        objClass["time"] = timearray;
        // This is read live when Result runs, so GameManager.Instance and its m_GameUI must exist
        // then.
        objClass["realtime"] = GameManager.Instance.m_GameUI.m_RealPlayTime.ToString();

        JSONClass Inputarray = new JSONClass();
        foreach (var item in _stageLogDetails)
        {
            // Each guest's entry is keyed by its index as text; idx 2 becomes "2".
            Inputarray.Add(item.Key.ToString(), item.Value.Output());
        }
        objClass["result"] = Inputarray;

        return objClass.ToString();
    }
}

/// <summary>
/// Holds one guest's record: the guest type, goods in the order served, the summed score and a tip.
/// </summary>
class StageLogDetail
{
    private int _idx;
    private GuestItems _guest;
    private List<GoodsItems> _goods;
    private int _score;

    private int _tip;

    public StageLogDetail(int idx, GuestItems guest)
    {
        _idx = idx;
        _guest = guest;
        _goods = new List<GoodsItems>();
        _score = 0;
    }

    public void AppendGoods(GoodsItems goods, int score)
    {
        _goods.Add(goods);
        // Scores accumulate, so serving goods worth 10 and then 5 gives a score of 15 with two
        // goods listed.
        _score += score;
    }

    public void AppendTip(int tip)
    {
        // Unlike the score, the tip is overwritten, so only the last value set is kept.
        _tip = tip;
    }

    public JSONClass Output()
    {
        JSONClass objClass = new JSONClass();
        objClass["idx"] = _idx.ToString();
        objClass["guest"] = _guest.ToString();
        objClass["score"] = _score.ToString();
        objClass["tip"] = _tip.ToString();

        JSONArray array = new JSONArray();
        for (int i = 0; i < _goods.Count; i++)
        {
            array.Add(_goods[i].ToString());
        }
        objClass["goods"] = array;

        return objClass;
    }
}

public class StageResultData
{
    private GuestItems _guest;
    private int _success;
    private int _fail;
    private int _cony;

    public StageResultData(GuestItems guest)
    {
        _guest = guest;
        _success = 0;
        _fail = 0;
        _cony = 0;
    }

    public void SetData(bool service, int cony)
    {
        // Each call counts one service as either a success or a fail, and cony is added either
        // way. For example, SetData(true, 30) then SetData(false, 0) gives success 1, fail 1 and
        // earn 30.
        if (service == true)
            _success++;
        else _fail++;

        _cony += cony;
    }

    public SimpleJSON.JSONNode GetData()
    {
        JSONClass obj_class = new JSONClass();
        obj_class["success"] = _success.ToString();
        obj_class["fail"] = _fail.ToString();
        obj_class["earn"] = _cony.ToString();

        return obj_class;
    }
}
