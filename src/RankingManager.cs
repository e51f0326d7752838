/*
 * Parses server JSON for ranking mode into stage, phase, reward, leaderboard and winner-history
 * objects, and generates the customer orders a ranking stage plays through. RankingStageInfo owns
 * one RankingPhaseInfo per phase key. Each phase expands its goods counts into a pool and its
 * per-guest order counts into RankingPhaseGuest entries, and each entry holds its own copy of that
 * pool. Reading NextOrder on the stage asks the current phase for a random order, moves on to the
 * next phase once the current one has issued its guest count, and tallies the guests and goods
 * shown per phase. InitOrder resets all phases to the start and draws the opening eight orders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RankingWinnerHistory
{
    public string m_strUserID;
    public string m_strNickName;
    public int m_nProfileIndex;


    public RankingWinnerHistory( SimpleJSON.JSONNode node )
    {
        // An object with no keys marks an empty slot: only the profile index is set, to -1, and
        // the ID and nickname stay null.
        if( node.Keys.ToList().Count == 0 )
        {
            m_nProfileIndex = -1;

            return;
        }

        m_strUserID = node["id"].Value;
        // Dashes become zeros before the ID is compared with the signed-in user's ID below, so the
        // match only succeeds if that ID is in the same form.
        m_strUserID = m_strUserID.Replace( "-", "0" );
        m_strNickName = node["nickname"].Value;

        // Only another player's nickname is masked; the player's own entry keeps it in full.
        if (ModelManager.Instance.GetUserData().UserID.CompareTo(m_strUserID) != 0)
        {
            m_strNickName = UtilityEx.MakePrivateNickName(m_strNickName);
        }

        m_nProfileIndex = node["photo"].AsInt;
    }
}

public class RankingStageInfo
{
    AreaItems _AreaID;

    List<int> _GoalScore;

    Dictionary<int, RankingPhaseInfo> _Phase;

    List<GoodsItems> _InitGoods;
    List<GuestItems> _InitGuest;
    int _GuestCount;
    int _PlayTime;
    int _AcceptMiss;

    /// <summary>
    /// Key of the phase that orders are drawn from. It starts at 0, so the phases object needs a
    /// key 0. CurrentPhaseInfo advances it one key at a time, so with keys 0, 1 and 3, phase 3 is
    /// never reached.
    /// </summary>
    public int _PhaseNo;
    /// <summary>
    /// Holds the enum's default value until the first order is drawn.
    /// </summary>
    GuestItems _LastGuest;

    /// <summary>
    /// Per-phase tallies of how often each guest and each good has appeared in an order. The inner
    /// dictionaries are created for every phase key in the constructor.
    /// </summary>
    Dictionary<int, Dictionary<GuestItems, int>> __ShowGuest = new Dictionary<int, Dictionary<GuestItems, int>>();
    Dictionary<int, Dictionary<GoodsItems, int>> __ShowGoods = new Dictionary<int, Dictionary<GoodsItems, int>>();

    public RankingStageInfo(SimpleJSON.JSONNode node)
    {
        _PhaseNo = 0;
        _GuestCount = 0;

        _InitGoods = new List<GoodsItems>();
        _InitGuest = new List<GuestItems>();

        // Enum.Parse throws if area_id does not name an AreaItems member.
        _AreaID = (AreaItems)Enum.Parse(typeof(AreaItems), node["area_id"].Value);

        SimpleJSON.JSONArray jsonarry = node["goal"].AsArray;
        _GoalScore = new List<int>();
        for (int i = 0; i < jsonarry.Count; i++)
        {
            _GoalScore.Add(jsonarry[i].AsInt);
        }

        _PlayTime = node["playtime"].AsInt;
        _AcceptMiss = node["miss"].AsInt;

        _Phase = new Dictionary<int, RankingPhaseInfo>();
        // Phase keys are strings in the JSON and are converted to ints; a non-numeric key makes
        // Convert.ToInt32 throw.
        foreach (string k in node["phases"].Keys)
        {
            RankingPhaseInfo pinfo = new RankingPhaseInfo(k, node["phases"][k]);
            _Phase.Add(Convert.ToInt32(k), pinfo);

            InitGoods.AddRange(pinfo.InitGoods);
            _InitGuest.AddRange(pinfo.InitGuest);

            // The stage's guest total is the sum of every phase's income_count.
            _GuestCount += pinfo.GuestCount;

            __ShowGuest[Convert.ToInt32(k)] = new Dictionary<GuestItems, int>();
            __ShowGoods[Convert.ToInt32(k)] = new Dictionary<GoodsItems, int>();
        }

        // Phases can share goods and guests, so the merged lists are de-duplicated; Distinct keeps
        // the order in which items were first seen.
        _InitGoods = InitGoods.Distinct().ToList();
        _InitGuest = _InitGuest.Distinct().ToList();
    }

    public int PlayTime
    {
        get { return _PlayTime; }
    }
    public int AcceptMiss
    {
        get { return _AcceptMiss; }
    }

    public string RefereeName
    {
        get
        {
            // The text key is CR_100 followed by the miss allowance, so 3 allowed misses reads key
            // CR_1003.
            return JsonParse.Instance.GetText("CR_100" + _AcceptMiss.ToString())["name"];
        }
    }

    public List<int> GoalScore
    {
        get { return _GoalScore; }
    }

    /// <summary>
    /// Reading this goes through CurrentPhaseInfo, which can advance the phase as a side effect.
    /// </summary>
    public int IncomeTime
    {
        get { return CurrentPhaseInfo.IncomeTime;}
    }

    public int WaitTime
    {
        get { return CurrentPhaseInfo.WaitTime;}
    }

    public List<GoodsItems> InitGoods
    {
        get { return _InitGoods; }
    }
    public List<GuestItems> InitGuest
    {
        get { return _InitGuest; }
    }
    public int GuestCount
    {
        get { return _GuestCount; }
    }

    public OrderStruct NextOrder
    {
        get
        {
            // The previous guest is passed so the same guest does not appear twice in a row when another is available.
            OrderStruct tempOrder = CurrentPhaseInfo.NextOrder(_LastGuest);
            // CurrentPhaseInfo was read just above, so _PhaseNo already reflects any phase
            // advance, and the tallies below land under the phase that produced this order.
            _LastGuest = tempOrder.Guest;

            if(!__ShowGuest[_PhaseNo].ContainsKey(_LastGuest))
                __ShowGuest[_PhaseNo][_LastGuest] = 0;

            __ShowGuest[_PhaseNo][_LastGuest]++;

            // Each good in the order is counted, repeats included: an order holding the same good
            // twice adds 2.
            for (int i = 0; i < tempOrder.Order.Count; i++)
            {
                if (!__ShowGoods[_PhaseNo].ContainsKey(tempOrder.Order[i]))
                    __ShowGoods[_PhaseNo][tempOrder.Order[i]] = 0;

                __ShowGoods[_PhaseNo][tempOrder.Order[i]]++;
            }
            return tempOrder;
        }
    }

    public List<OrderStruct> InitOrder
    {
        get {
            // Resets every phase's sequence and restarts at phase 0; the show tallies are not
            // cleared. The eight orders go through NextOrder, so if phase 0 has income_count 5,
            // orders 6 to 8 already come from phase 1.
            foreach (KeyValuePair<int, RankingPhaseInfo> kvp in _Phase)
                kvp.Value.Clear();

            _PhaseNo = 0;
            List<OrderStruct> orders = new List<OrderStruct>();
            for (int i = 0; i < 8; i++)
                orders.Add(NextOrder);
            return orders;
        }
    }

    public RankingPhaseInfo CurrentPhaseInfo
    {
        get {
            // Once the current phase has issued its guest count, the code moves to the next key if
            // it exists. Otherwise the last phase restarts its sequence and keeps supplying orders
            // with no end.
            if (_Phase[_PhaseNo].IsFinsh)
            {
                if (_Phase.ContainsKey(_PhaseNo + 1))
                {
                    _PhaseNo++;
                }
                else
                    _Phase[_PhaseNo].Clear();
            }
            return _Phase[_PhaseNo];
        }
    }
}

public class RankingPhaseInfo
{
    string _id;

    /// <summary>
    /// _GoodsRange holds how many copies of each good go into the pool, _GuestHurdle the hurdle per
    /// guest, and _GuestOrder how many pool entries per guest ask for 1, 2 and 3 goods.
    /// </summary>
    Dictionary<GoodsItems, int> _GoodsRange;
    Dictionary<GuestItems, int> _GuestHurdle;
    Dictionary<GuestItems, List<int>> _GuestOrder;


    List<GoodsItems> _GoodSPool;
    List<RankingPhaseGuest> _GuestPool;


    List<GoodsItems> _InitGoods;
    List<GuestItems> _InitGuest;
    int _GuestCount;
    int _IncomeTime;
    int _WaitTime;

    /// <summary>
    /// Orders issued in this phase since the last Clear; IsFinsh compares it with _GuestCount, and
    /// each order is stamped with it.
    /// </summary>
    int _Seq;

    public RankingPhaseInfo(string id,SimpleJSON.JSONNode node)
    {
        _id = id;
        _Seq = 0;

        _InitGoods = new List<GoodsItems>();
        _InitGuest = new List<GuestItems>();

        _GoodSPool = new List<GoodsItems>();
        _GuestPool = new List<RankingPhaseGuest>();

        _GuestCount = node["income_count"].AsInt;
        _IncomeTime = node["income_time"].AsInt;
        _WaitTime = node["wait_time"].AsInt;

        _GoodsRange = new Dictionary<GoodsItems, int>();
        foreach (String k in node["goods"].Keys)
        {
            // Enum.Parse throws if a goods key or guest id does not name a member of its enum.
            GoodsItems temp = (GoodsItems)Enum.Parse(typeof(GoodsItems), k);
            _GoodsRange.Add(temp, node["goods"][k].AsInt);

            if(!_InitGoods.Contains( temp ) )
            {
                _InitGoods.Add( temp );
            }
        }


        _GuestOrder = new Dictionary<GuestItems, List<int>>();
        _GuestHurdle = new Dictionary<GuestItems, int>();
        
        foreach (SimpleJSON.JSONNode k in node["guests"].AsArray)
        {
            int order1 = k["order1"].AsInt;
            int order2 = k["order2"].AsInt;
            int order3 = k["order3"].AsInt;
            int hurdle = k["hurdle"].AsInt;
            
            GuestItems guestId = (GuestItems)Enum.Parse(typeof(GuestItems), k["id"].Value);
            // A repeated guest id overwrites its order counts but makes _GuestHurdle.Add throw.
            _GuestOrder[guestId] = new List<int>(new int[] { order1, order2, order3 });
            _GuestHurdle.Add(guestId, hurdle);

            if( !_InitGuest.Contains( guestId ) )
            {
                _InitGuest.Add( guestId );
            }
        }

        // The goods pool is built first because every guest pool entry copies it.
        CreateGoodsPool();
        CreateGusetPool();
    }

    /// <summary>
    /// Expands the counts into a flat list, so goods X with 2 and Y with 1 give [X, X, Y], and
    /// shuffling then draws goods weighted by count. A count of 0 or below adds nothing.
    /// </summary>
    void CreateGoodsPool()
    {
        _GoodSPool = new List<GoodsItems>();
        List<GoodsItems> Keys = _GoodsRange.Keys.ToList();
        for (int i = 0; i < Keys.Count; i++)
        {
            int val = _GoodsRange[Keys[i]];
            for (int k = 0; k < val; k++)
            {
                _GoodSPool.Add(Keys[i]);
            }
        }
    }
    /// <summary>
    /// Adds one RankingPhaseGuest per unit of each order count. A guest with order1 2, order2 1 and
    /// order3 0 gets two one-good entries and one two-good entry; a guest whose counts are all zero
    /// is absent from the pool.
    /// </summary>
    void CreateGusetPool()
    {
        _GuestPool = new List<RankingPhaseGuest>();
        List<GuestItems> keys = _GuestOrder.Keys.ToList();

        int cnt = 0;

        for (int i = 0; i < keys.Count; i++)
        {
            cnt = _GuestOrder[keys[i]][0];
            
            for (int k = 0; k < cnt; k++)
                _GuestPool.Add(new RankingPhaseGuest(keys[i], _GuestHurdle[keys[i]], 1,_GoodSPool,_IncomeTime,_WaitTime));
            
            cnt = _GuestOrder[keys[i]][1];
            for (int k = 0; k < cnt; k++)
                _GuestPool.Add(new RankingPhaseGuest(keys[i], _GuestHurdle[keys[i]], 2,_GoodSPool,_IncomeTime,_WaitTime));
            
            cnt = _GuestOrder[keys[i]][2];
            for (int k = 0; k < cnt; k++)
                _GuestPool.Add(new RankingPhaseGuest(keys[i], _GuestHurdle[keys[i]], 3,_GoodSPool,_IncomeTime,_WaitTime));

        }
    }

    public int GuestCount
    {
        get { return _GuestCount; }
    }

    public List<GoodsItems> InitGoods
    {
        get { return _InitGoods; }
    }
    public List<GuestItems> InitGuest
    {
        get { return _InitGuest; }
    }
    public int IncomeTime
    {
        get { return _IncomeTime; }
    }

    public int WaitTime
    {
        get { return _WaitTime; }
    }

    public bool IsFinsh
    {
        get
        {
            // A phase with income_count of 0 or below counts as finished from the start.
            if (_Seq >= _GuestCount)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Repeats shuffling until the guest differs from the last one, unless the pool holds no other
    /// guest.
    /// </summary>
    public OrderStruct NextOrder(GuestItems _LastGuest)
    {
        // Takes the first entry after a shuffle, so a guest's chance is its number of pool entries
        // over the pool size. The loop condition looks at order counts, not at the pool itself,
        // and an empty pool makes the indexing throw.
        OrderStruct tempOrder;
        do
        {
            Extern.ShuffleList<RankingPhaseGuest>(_GuestPool);
            tempOrder = _GuestPool[0].Order(_Seq);
        }
        while (_LastGuest == tempOrder.Guest && _GuestOrder.Any(kv => kv.Key != _LastGuest && kv.Value.Any(c => c > 0)));

        // The order carries the sequence value from before this increment, starting at 0.
        _Seq++;

        return tempOrder;
    }

    /// <summary>
    /// Resets only the sequence; the pools are left as they are, so a restarted phase draws from
    /// the same entries.
    /// </summary>
    public void Clear()
    {
        _Seq = 0;
    }
}

public class RankingPhaseGuest
{
    GuestItems _Guest;
    int _Hurdle;
    int _OrderCount;

    List<GoodsItems> _GoodSPool;
    int _IncomeTime;
    int _WaitTime;

    public RankingPhaseGuest(GuestItems guset, int hurdle, int cnt,List<GoodsItems> pool,int IncomeTime,int WaitTime)
    {
        _Guest = guset;
        _Hurdle = hurdle;
        _OrderCount = cnt;
        _IncomeTime = IncomeTime;
        _WaitTime = WaitTime;

        // Copies the pool so that shuffling here does not reorder the phase's list or other
        // guests' copies.
        _GoodSPool = new List<GoodsItems>(pool);
    }

    public OrderStruct Order(int seq)
    {
        Extern.ShuffleList<GoodsItems>(_GoodSPool);
        // Takes the first _OrderCount goods after shuffling. The pool needs at least that many
        // entries or GetRange throws, and the same good can appear more than once when the pool
        // repeats it.
        List<GoodsItems> resultList = _GoodSPool.GetRange(0, _OrderCount);

        return new OrderStruct(_Guest, seq, _Hurdle, resultList,_IncomeTime,_WaitTime);
    }
}

public class RankingRewardTable
{
    /// <summary>
    /// Keyed by reward slot. Key -1 holds the reward for ranks beyond every listed slot, and
    /// RankReward skips negative keys.
    /// </summary>
    Dictionary<int, RankingReward> _RankingReward;


    public RankingRewardTable()
    {
        _RankingReward = new Dictionary<int, RankingReward>();
    }

    public void Clear()
    {
        _RankingReward.Clear();
    }

    /// <summary>
    /// Only positive amounts become reward entries: gem as type 0, coin as 1, ticket as 2, tiara as
    /// 4. Add throws on a key that is already present, so Clear has to run before a reload.
    /// </summary>
    public void AppendReward(int key, SimpleJSON.JSONNode node )
    {
        List<RewardStruct> temp = new List<RewardStruct>();

        if (node["gem"].AsInt > 0)
            temp.Add(new RewardStruct(0, node["gem"].AsInt));
        if (node["coin"].AsInt > 0)
            temp.Add(new RewardStruct(1, node["coin"].AsInt));
        if (node["ticket"].AsInt > 0)
            temp.Add(new RewardStruct(2, node["ticket"].AsInt));
        if (node["tiara"].AsInt > 0)
            temp.Add(new RewardStruct(4, node["tiara"].AsInt));

        _RankingReward.Add(key, new RankingReward(node["rank"].AsInt, temp));
    }
    /// <summary>
    /// Returns the non-negative slots in ascending key order, which MyReward relies on to find the
    /// first matching rank.
    /// </summary>
    public List<RankingReward> RankReward()
    {
        List<int> keys = _RankingReward.Keys.ToList();
        keys.Sort();

        List<RankingReward> temp = new List<RankingReward>();

        for (int i = 0; i < keys.Count; i++)
        {
            if (keys[i] < 0)
                continue;
            temp.Add(_RankingReward[keys[i]]);
        }

        return temp;
    }
    /// <summary>
    /// Throws KeyNotFoundException if no entry with key -1 was appended.
    /// </summary>
    public RankingReward OtherReward()
    {
        return _RankingReward[-1];
    }

    /// <summary>
    /// Picks the first slot whose Rank is at least the given rank. With slots of Rank 1, 3 and 10,
    /// rank 2 gets the Rank 3 slot and rank 11 falls through to OtherReward.
    /// </summary>
    public RankingReward MyReward(int rank)
    {
        List<RankingReward> rankreward = RankReward();

        RankingReward ret = null;

        for (int i = 0; i < rankreward.Count; i++)
        {
            if (rank <= rankreward[i].Rank)
            {
                ret = rankreward[i];
                break;
            }
        }

        if (ret != null)
            return ret;

        return OtherReward();
    }
}

public class RankingReward
{
    int _Rank;
    List<RewardStruct> _Reward;

    public RankingReward(int rank, List<RewardStruct> reward)
    {
        _Rank = rank;
        _Reward = reward;
    }

    public int Rank
    {
        get { return _Rank; }
    }
    public List<RewardStruct> Reward
    {
        get { return _Reward; }
    }
}

public class RankingLeaderBoardInfo
{
    public int m_nRankNum;
    public int m_nMedalCount;
    public int m_nProfileIndex;

    public string m_strNickName;
    public string m_strID;

    public RankingLeaderBoardInfo( SimpleJSON.JSONNode node )
    {
        // A null node gives a blank entry with rank 0 and a null ID and nickname.
        if( node == null )
        {
            m_nRankNum = 0;

            return;
        }

        m_strID = node["id"].Value;
        // Uses the same dash-to-zero ID form and nickname masking as RankingWinnerHistory.
        m_strID = m_strID.Replace( "-", "0" );
        m_nRankNum = node["rank"].AsInt;
        // The medal count is read from the score field.
        m_nMedalCount = node["score"].AsInt;
        m_nProfileIndex = node["photo"].AsInt;

        m_strNickName = node["nickname"].Value;

        if (ModelManager.Instance.GetUserData().UserID.CompareTo(m_strID) != 0)
        {
            m_strNickName = UtilityEx.MakePrivateNickName(m_strNickName);
        }
    }
}

public class RankingMedalReward
{
    public RankingMedalReward( int seq, int goal, SimpleJSON.JSONNode reward )
    {
        Seq = seq;
        Reward = new List< RewardStruct >();
        Goal = goal;

        // Uses the same mapping as AppendReward: only positive amounts, with gem 0, coin 1, ticket
        // 2 and tiara 4.
        if (reward["gem"].AsInt > 0)
            Reward.Add(new RewardStruct(0, reward["gem"].AsInt));
        if (reward["coin"].AsInt > 0)
            Reward.Add(new RewardStruct(1, reward["coin"].AsInt));
        if (reward["ticket"].AsInt > 0)
            Reward.Add(new RewardStruct(2, reward["ticket"].AsInt));
        if (reward["tiara"].AsInt > 0)
            Reward.Add(new RewardStruct(4, reward["tiara"].AsInt));
    }

    public int Seq { get; private set; }

    public List<RewardStruct> Reward { get; private set; }

    public int Goal { get; private set; }
}
