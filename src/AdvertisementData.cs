/*
 * Copies daily and free advertisement reward state from SimpleJSON nodes into public fields, and
 * the daily class also builds per-step reward tables keyed from 1 up to the limit.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;


public class AdvertisementDataForDay
{
    public int m_nNowStep;
    public int m_nLimit;
    public Dictionary<int, int> m_dicMoneyAmount = new Dictionary<int, int>();
    public Dictionary<int, MoneyTypes> m_dicMoneyType = new Dictionary<int, MoneyTypes>();

    public AdvertisementDataForDay(JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        m_nNowStep = node["count"].AsInt;

        m_nLimit = node["limit"].AsInt;

        // "next"
        m_dicMoneyAmount.Clear();
        m_dicMoneyType.Clear();
        // Checking the runtime type name means that when "next" is not an object, both tables stay
        // empty instead of being filled with zeros.
        if ("JSONClass" == node["next"].GetType().Name)  // 빈 JSONNode였다면 "JSONLazyCreator"였을 것
        {
            for (int i = 1; i <= m_nLimit; ++i)
            {
                if (false == m_dicMoneyAmount.ContainsKey(i))
                {
                    // For a limit of 3, the entries under the keys "1", "2" and "3" are read.
                    m_dicMoneyAmount[i] = node["next"][i.ToString()]["moneyamount"].AsInt;
                    m_dicMoneyType[i] = (MoneyTypes)node["next"][i.ToString()]["moneytype"].AsInt;
                }
            }
        }
    }


    /// <summary>
    /// Only the counters are updated here, so the reward tables keep the values set by the
    /// constructor.
    /// </summary>
    public void RefreshAdvertisementDataForDay(JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        m_nNowStep = node["count"].AsInt;

        m_nLimit = node["limit"].AsInt;
    }
}


public class AdvertisementDataForFree
{
    public int m_nNowStep;
    public int m_nLimit;
    public int m_nPass;

    public AdvertisementDataForFree(JSONNode node)
    {
        if (node == null)
        {
            return;
        }

        m_nNowStep = node["count"].AsInt;
        m_nLimit = node["limit"].AsInt;
        m_nPass = node["pass"].AsInt;
    }
}
