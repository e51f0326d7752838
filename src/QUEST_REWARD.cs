/*
 * One quest reward: a currency type and a count, both set by the constructor.
 */
using UnityEngine;
using SimpleJSON;

public class QUEST_REWARD
{
    public MoneyTypes m_Type;       //화폐 타입
    public int m_Cnt;               //갯수

    public QUEST_REWARD(MoneyTypes type, int cnt)
    {
        m_Type = type;
        m_Cnt = cnt;
    }
}
