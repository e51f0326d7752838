/*
 * Holds the progress of one Facebook friend, or of the player: for each area, a stage-to-score
 * table and a map position. The constructors seed every area except NONE. InitScore, SetScore and
 * SetMap then fill these from server data. InitScore, AddFriend and UpdateStages push this object
 * into the shared FacebookFriendMap held by GameExtern.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// class <c>FacebookFriend</c> facebook friend class contains facebook id and user name and points.
/// </summary>
public class FacebookFriend
{
	private string _FacebookID = string.Empty;
	private string _UserName = string.Empty;
	private string _PictureUrl = string.Empty;

	private bool _AllowedMsg = false;
	private int _SendTicket = 0;
	private bool _Me = false;
	private int _Gift = 0;
	private bool _Invite = false;
	
	public string _InviteTempID = string.Empty;
	
	private Dictionary<AreaItems, Dictionary<int, int>> m_Scores = new Dictionary<AreaItems, Dictionary<int, int> >();
	private Dictionary<AreaItems, int> m_Maps = new Dictionary<AreaItems, int >();



	public FacebookFriend(string ID,string Name,string Picture,bool me)
	{
		// _Me must be set before Init, because Init seeds the map position with 1 for the player
		// and 0 for everyone else.
		_Me = me;
		Init();
		
		ALLOWED_MSG = true;
		FacebookID  = ID;
		UserName    = Extern.EscapeUnicode(Name);
		PictureUrl  = Picture;
		
		// Friends listed in sendGiftFriendData get 3 in SEND_TICKET; all others get 1.
		if( FacebookSDKManager.Instance.sendGiftFriendData.Contains(FacebookID) )
			SEND_TICKET = 3;
		else
			SEND_TICKET = 1;
		
		if( FacebookSDKManager.Instance.recvGiftFriendData.ContainsKey(FacebookID) )
			Gift = FacebookSDKManager.Instance.recvGiftFriendData[FacebookID];
	}
	/// <summary>
	/// Used for invite entries: _Me stays false, tickets and gift are zero, and the temporary
	/// invite ID is kept.
	/// </summary>
	public FacebookFriend(string ID,string Name,string Picture,string InviteTempID)
	{
		Init();
		
		ALLOWED_MSG = true;
		FacebookID  = ID;
		UserName    = Extern.EscapeUnicode(Name);
		PictureUrl  = Picture;
		
		SEND_TICKET = 0;
		Gift = 0;
		
		_InviteTempID = InviteTempID;


	}

	public bool INVITE{
		get {return _Invite;}
		set {_Invite = value;}
	}
	
	public bool ME{
		get {return _Me;}
	}
	
	public bool ALLOWED_MSG{
		get {return _AllowedMsg;}
		set {_AllowedMsg = value;}
	}
	public int  SEND_TICKET{
		get {return _SendTicket;}
		set {_SendTicket = value;}
	}	
	public string FacebookID{
		get {return _FacebookID;}
		set {_FacebookID = value;}
	}
	
	public string UserName {
		get {return _UserName;}
		set {_UserName = value;}
	}
	
	public string PictureUrl{
		get {return _PictureUrl;}
		set {_PictureUrl = value;}
	}
	public Dictionary<AreaItems, Dictionary<int, int> > Score{
		get{
			return m_Scores;
		}
	}
	public Dictionary<AreaItems, int> Map{
		get{
			return m_Maps;
		}
	}
	public int Gift{
		get{
			return _Gift;
		}
		set{
			_Gift = value;
		}
	}
	/// <summary>
	/// Throws KeyNotFoundException if the area or the stage has no score.
	/// </summary>
	public int GetScore( AreaItems area, int stage )
	{
		return m_Scores[area][stage];
	}
	
	private void Init()
	{
		foreach (AreaItems area in System.Enum.GetValues(typeof(AreaItems))) {
			if(area == AreaItems.NONE ) continue;
			m_Scores[area] = new Dictionary<int, int>();
			if(_Me)	m_Maps[area] = 1;
			else {
				m_Maps[area] = 0;
			}
		}
		Gift = 0;
	}
	/// <summary>
	/// Keys that are not an exact AreaItems name are skipped. For an area whose complete_stage is
	/// 3, the map becomes 3 and scores are read from stage_1 to stage_3. Unlike SetMap, no 1 is
	/// added for the player.
	/// </summary>
	public void InitScore(JSONNode json)
	{
		foreach (string key in json.Keys) {
			if( !System.Enum.IsDefined(typeof(AreaItems), key) ) continue;
			AreaItems area = (AreaItems)System.Enum.Parse(typeof(AreaItems), key);
			m_Scores[area] = new Dictionary<int, int>();
			int map = json[key]["complete_stage"].AsInt;


			m_Maps[area] = map;
			for(int i = 1; i <= map; i++) {
				m_Scores[area].Add(i, json[key]["stage_"+i.ToString()]["score"].AsInt);
			}
		}
		GameExtern.Instance.m_FaceBookFriend.AddFriend(this);

	}
	/// <summary>
	/// Each element is read as a [stage, score] pair, and stages already present are left
	/// unchanged. The area must already have a table, which Init provides.
	/// </summary>
	public void SetScore(AreaItems item, JSONNode tmp)
	{
		for (int i = 0; i < tmp.Count; i++) {
			if( !m_Scores[item].ContainsKey(tmp[i][0].AsInt) ) {
				m_Scores[item].Add(tmp[i][0].AsInt,tmp[i][1].AsInt);
			}
		}
	}
	public void SetScore(AreaItems item, int stage, int score, bool force = false)
	{
		if( !m_Scores.ContainsKey(item) ) {
			m_Scores[item] = new Dictionary<int, int>();
		}
		if( !m_Scores[item].ContainsKey(stage) ) {
			m_Scores[item].Add( stage, 0);
		}
		// Without force only a higher score is kept: a stored 500 stays when 300 arrives, while
		// force writes 300.
		if(force)
			m_Scores[item][stage] = score;
		else {
			if(m_Scores[item][stage] < score)
				m_Scores[item][stage] = score;
		}

	}
	public void SetMap(AreaItems item, int clear_stage)
	{
		// The player's position is one past the cleared stage, so clearing stage 4 gives 5;
		// friends are placed on the cleared stage itself.
		if( _Me == true){
			m_Maps[item] = clear_stage+1;
		}
		else {
			m_Maps[item] = clear_stage;
		}
	}

	public void UpdateStages(AreaItems area)
	{
		GameExtern.Instance.m_FaceBookFriend.UpdateFriend(area, this);
	}
	public void AddFriend()
	{
		GameExtern.Instance.m_FaceBookFriend.AddFriend(this);
	}


}
