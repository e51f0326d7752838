/*
 * Holds one stage's area, number, score and stars, keeping the three numbers only as
 * MemEnc-encoded bytes that are decoded on each read, plus a last play date that IsPlayable
 * compares with the current day.
 */
using UnityEngine;
using System;
using SimpleJSON;
using Facebook.Unity;

public class StageData
{
    private AreaItems m_area;
    private byte[] m_stage;
    private byte[] m_score, m_stars;
    /// <summary>
    /// MinValue until set, so a stage never played is playable.
    /// </summary>
    private DateTime m_last_playtime = DateTime.MinValue;

    public StageData(AreaItems area, int stage, int score, int star)
    {
        m_area = area;
        m_stage = MemEnc.SetInt(stage);
        m_score = MemEnc.SetInt(score);
        m_stars = MemEnc.SetInt(star);
    }

    public void SetLastPlayDate(DateTime date)
    {
        m_last_playtime = date;
    }

    public void Update(int score, int star)
    {
        m_score = MemEnc.SetInt(score);
        m_stars = MemEnc.SetInt(star);
    }

    public void SetFriend(JSONNode json)
    {
    }


    //Read only
    public int SCORE
    {
        get { return MemEnc.GetInt(m_score); }
    }

    public int STAR
    {
        get { return MemEnc.GetInt(m_stars); }
    }

    public DateTime LastPlayDate
    {
        get { return m_last_playtime; }
    }

    public bool IsPlayable
    {
        get
        {
            // Exact DateTime comparison against midnight today, so only a stored date with no time
            // part, such as one parsed from a yyyy-MM-dd string, blocks play.
            if (LastPlayDate == Extern.GetCurTime().Date)
            {
                return false;
            }

            return true;
        }
    }

    public override string ToString()
    {
        // Produces a JSON object with area, stage, SCORE and STAR, all as strings.
        JSONClass class_ = new JSONClass();
        class_["area"] = m_area.ToString();
        class_["stage"] = MemEnc.GetInt(m_stage).ToString();
        class_["SCORE"] = SCORE.ToString();
        class_["STAR"] = STAR.ToString();

        return class_.ToString();
    }
}
