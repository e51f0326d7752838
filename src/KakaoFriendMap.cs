/*
 * Indexes friends by area and stage in two tables. m_Scores lists friends holding a score on a
 * stage. m_Map lists each friend at one current stage, capped at the area's normal stage count.
 * Init prebuilds empty lists for stages 1 to max in every area except NONE. AddFriend fills both
 * tables, UpdateFriend moves a friend, and GetFriendScore returns a stage's list sorted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KakaoFriendMap
{
	//	area		level	list
	Dictionary<AreaItems, Dictionary<int, List<KakaoFriend> > > m_Scores = new Dictionary<AreaItems, Dictionary<int, List<KakaoFriend> > >();
	Dictionary<AreaItems, Dictionary<int, List<KakaoFriend> > > m_Map = new Dictionary<AreaItems, Dictionary<int, List<KakaoFriend> > >();
	
	public KakaoFriendMap(){
		Init ();
	}
	
	private void Init(){
		JsonParse parser = JsonParse.Instance;
		foreach (AreaItems item in Enum.GetValues(typeof(AreaItems))) {
			if (item == AreaItems.NONE) {
				continue;
			}
			m_Scores [item] = new Dictionary<int, List<KakaoFriend>>();
			m_Map [item] = new Dictionary<int, List<KakaoFriend>>();
			// Stages are keyed 1 to max, so indexing stage 0 or a stage above max throws.
			int max = GameExtern.Instance.GetMaxNormalStage(item);
			for (int i = 1; i <= max; ++i) {
				m_Scores[item][i] = new List<KakaoFriend>();
				m_Map[item][i] = new List<KakaoFriend>();
			}
		}
	}

	public void Clear(){
		m_Scores.Clear();
		m_Map.Clear();
		Init ();
	}

	public void UpdateFriend(AreaItems area, KakaoFriend friend){
		try {
			// A missing area or stage key throws here or below; the empty catch then drops the
			// rest of the update, keeping any changes already made.
			Dictionary<int, int> scores = friend.Score[area];
			foreach(KeyValuePair<int, int> pair in scores) {
				if(!m_Scores[area][pair.Key].Contains(friend)){
					m_Scores[area][pair.Key].Add(friend);
				}
			}
			
			int curStage = friend.Map[area];
			int normalMax = JsonParse.Instance.GetNormalStageCount(area);
			// Example: normalMax 30 and curStage 35 lists the friend at stage 30.
			if(curStage >= normalMax){
				curStage = normalMax;
			}
			// Clears the friend from every existing stage up to curStage before re-adding, so the
			// friend ends at one stage.
			for(int i = 0; i <= curStage; ++i) {
				if(m_Map[area].ContainsKey(i) == false){
					continue;
				}
				if(m_Map[area][i].Contains(friend)){
					m_Map[area][i].Remove(friend);
				}
			}
			m_Map[area][curStage].Add(friend);
		} catch {
		}
	}
	
	/// <summary>
	/// Adds without a duplicate check, so adding the same friend twice lists it twice.
	/// </summary>
	public void AddFriend(KakaoFriend friend){
		foreach(KeyValuePair<AreaItems, Dictionary<int, int > > pair in friend.Score ){
			foreach(KeyValuePair<int, int> spair in pair.Value){
				m_Scores[pair.Key][spair.Key].Add(friend);
			}
		}
		foreach(KeyValuePair<AreaItems, int > pair in friend.Map ){
			int max = GameExtern.Instance.GetMaxNormalStage(pair.Key);
			int map = pair.Value;
			// Map values below 1 are not listed, since no stage-0 list exists.
			if(map < 1){
				continue;
			}
			if(map >= max){
				map = max;
			}
			m_Map[pair.Key][map].Add(friend);
		}
	}
	
	public Dictionary<int, List<KakaoFriend>> GetFriendMap(AreaItems area){
		return m_Map[area];
	}
	
	public List<KakaoFriend> GetFriendScore(AreaItems area, int stage){
		List<KakaoFriend> scores = m_Scores[area][stage];
		// Sorts the stored list in place, highest score first, by negating CompareTo.
		scores.Sort( delegate(KakaoFriend p1, KakaoFriend p2) {
			return -p1.GetScore(area, stage).CompareTo(p2.GetScore(area, stage));
		});
		
		return scores;
	}
};
