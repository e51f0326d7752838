using System.Collections.Generic;

/// <summary>
/// A Kakao friend's progress: the score of each cleared stage and the stage reached, per area.
/// </summary>
public class KakaoFriend
{
	private Dictionary<AreaItems, Dictionary<int, int>> m_Scores = new Dictionary<AreaItems, Dictionary<int, int>>();
	private Dictionary<AreaItems, int> m_Maps = new Dictionary<AreaItems, int>();

	public KakaoFriend()
	{
		foreach (AreaItems area in System.Enum.GetValues(typeof(AreaItems)))
		{
			if (area == AreaItems.None) continue;
			m_Scores[area] = new Dictionary<int, int>();
			m_Maps[area] = 0;
		}
	}

	public Dictionary<AreaItems, Dictionary<int, int>> Score { get { return m_Scores; } }
	public Dictionary<AreaItems, int> Map { get { return m_Maps; } }

	public int GetScore(AreaItems area, int stage)
	{
		return m_Scores[area][stage];
	}
}
