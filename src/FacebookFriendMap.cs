/*
 * Indexes friends per area and stage in two tables: one lists the friends holding a score on each
 * stage, the other the friends whose map position is that stage. Init creates empty lists for
 * stages 1 up to each area's max normal stage. FacebookFriend feeds the index through AddFriend
 * and UpdateFriend, and the getters return the live lists.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class FacebookFriendMap
{
	private Dictionary<AreaItems, Dictionary<int, List<FacebookFriend> > > m_Scores = new Dictionary<AreaItems, Dictionary<int, List<FacebookFriend> > >();
	private Dictionary<AreaItems, Dictionary<int, List<FacebookFriend> > > m_Map = new Dictionary<AreaItems, Dictionary<int, List<FacebookFriend> > >();
	

	public FacebookFriendMap()
	{
		Init();
	}

	private void Init()
	{
		JsonParse json = JsonParse.Instance;
		foreach (AreaItems area in System.Enum.GetValues(typeof(AreaItems))) {
			if(area == AreaItems.NONE ) continue;
			m_Scores[area] = new Dictionary<int, List<FacebookFriend>>();
			m_Map[area] = new Dictionary<int, List<FacebookFriend>>();

			int max = GameExtern.Instance.GetMaxNormalStage(area);
			for(int i=1; i<=max; i++){
				m_Scores[area][i] = new List<FacebookFriend>();
				m_Map[area][i] = new List<FacebookFriend>();
			}
		}
	}

	public void Clear()
	{
		// After Clear every area lookup fails, so the getters and AddFriend throw until a new map
		// is built.
		m_Scores.Clear();
		m_Map.Clear();
	}

	public void UpdateFriend( AreaItems area, FacebookFriend friend )
	{
		// Any failure, such as a stage without a list or a position of 0, is swallowed and can
		// leave the update half done.
		try {
			Dictionary<int, int> score = friend.Score[area];
			
			foreach( KeyValuePair<int, int> pair in score ) {
				if( !m_Scores[area][pair.Key].Contains(friend) ) {
					m_Scores[area][pair.Key].Add(friend);
				}
			}
			int map = friend.Map[area];
			int nMaxStage= JsonParse.Instance.GetNormalStageCount(area);
			if(map >= nMaxStage )
				map = nMaxStage;


			// Only positions 0 up to the new one are scanned. With a map of 7 and 5 stages, the
			// friend is taken off lists 1 to 5 (0 has no list) and put on list 5.
			for( int i = 0; i <= map; i++) {
				if( !m_Map[area].ContainsKey(i) ) continue;
				if( m_Map[area][i].Contains(friend) ) {
					m_Map[area][i].Remove(friend);
				}
			}
			m_Map[area][map].Add(friend);
		}
		catch {
		}
	}
	public void AddFriend( FacebookFriend friend )
	{
		foreach (KeyValuePair<AreaItems, Dictionary<int, int> > pair1 in friend.Score) {
			foreach (KeyValuePair<int, int> pair2 in pair1.Value) {
				m_Scores[pair1.Key][pair2.Key].Add(friend);
			}
		}
		foreach (KeyValuePair<AreaItems, int> pair in friend.Map) {
			int n = GameExtern.Instance.GetMaxNormalStage(pair.Key), n2 = pair.Value;
			// Positions below 1 are not placed, so friends seeded with 0 appear only in the score
			// lists; unlike UpdateFriend, nothing here checks for duplicates.
			if(n2 < 1) continue;
			if(n2 >= n) n2 = n;
			m_Map[pair.Key][n2].Add(friend);
			
		}
	}

	public Dictionary<int, List<FacebookFriend> > GetFriendMap( AreaItems area )
	{
		return m_Map[area];
	}
	public List<FacebookFriend> GetFriendScore( AreaItems area, int stage )
	{
		List<FacebookFriend> tmp = m_Scores[area][stage];
		// Sorts the shared list in place, highest score first, and returns that same list: scores
		// 100 and 300 become [300, 100].
		tmp.Sort(delegate(FacebookFriend p1, FacebookFriend p2) { return -p1.GetScore(area, stage).CompareTo(p2.GetScore(area, stage)); } );
				
		return tmp;
	}
}
