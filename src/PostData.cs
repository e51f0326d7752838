/*
 * Holds one post message with an optional reward. It is built either from a MailStruct (type CDN)
 * or from a server JSON object (type SERVER), both with the fixed icon "C_0000" and sender "GM".
 * Read moves NEW to READ, Remove sets REMOVE, and Export keeps only the ID and the numeric state.
 * SendDate and ExpireDate are returned through ToLocalTime.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
public class PostData {
	private MailTypes m_MailType = MailTypes.CDN;
	
	private string m_ID;
	private string m_Icon;
	private string m_Name;
	private string m_Title;
	private string m_Content;
	private string m_Link;
	
	private string m_RewardCode = String.Empty;
    private Dictionary<MoneyTypes, int> m_RewardCount = new Dictionary<MoneyTypes, int>();
	
	private DateTime m_SendDate;
	private DateTime m_ExpireDate;
	
	private LocalMailChecker m_IsChecked;
	
	public MailTypes			Type { get{ return m_MailType;   } }
	public string				ID { get{ return m_ID;   } }
	public string				Icon { get{ return m_Icon;   } }
	public string				Name { get{ return m_Name;   } }
	public string				Title { get{ return m_Title;   } }
	public string				Content { get{ return m_Content;   } }
	public string				Link { get{ return m_Link;   } }
	
	public DateTime				SendDate { get{ return m_SendDate.ToLocalTime();   } }
	public DateTime				ExpireDate { get{ return m_ExpireDate.ToLocalTime();   } }

	
	public string				RewardCode { get{ return m_RewardCode;   } }
    /// <summary>
    /// Throws for None. For other types the dictionary indexer throws KeyNotFoundException when no
    /// count was stored, e.g. a server post whose reward_code was "null".
    /// </summary>
    public int                  RewardCount (MoneyTypes item) { 
		if (item == MoneyTypes.None) throw new Exception("Invalid MoneyTypes"); 
		return this.m_RewardCount[item];   
	}
	
	/// <summary>
	/// Any state other than NEW counts as checked, so a removed post is checked as well.
	/// </summary>
	public bool					IsChecked { get{ return (m_IsChecked == LocalMailChecker.NEW)? false : true;   } }
	public bool					IsRemoved { get{ return (m_IsChecked == LocalMailChecker.REMOVE)? true : false;   } }

	
	public PostData( MailStruct body, LocalMailChecker checker ) {
		m_MailType      = MailTypes.CDN;
		m_ID			= body.ID;
		m_Icon          = "C_0000";
		m_Name		    = "GM";
        m_Title = body.Title;
		m_Content       = body.Content;
		m_Link          = body.Link;
		m_SendDate		= body.CreatDate;
		m_ExpireDate    = body.ExpireDate;
		m_RewardCode    = body.RewardCode;
        m_RewardCount   = body.RewardCount;
		m_IsChecked		        = checker;
	}
	
	public PostData( JSONNode body, LocalMailChecker checker ) {
		m_MailType      = MailTypes.SERVER;
		m_ID			= body["post_id"].Value;
		m_Icon          = "C_0000";
		m_Name		    = "GM";
		m_Title         = body["title"].Value;
		m_Content       = body["content"].Value;
		//필드가 있으나 내용이 없으면 null serverr에서 null로 값을 줌
		if(!body["link"].Value.Equals("null"))			
			m_Link      = body["link"].Value;
		else
			m_Link      = String.Empty;
		
		// Both dates are parsed exactly as the server sends them; only the getters convert them to
		// local time.
		m_SendDate		= System.DateTime.Parse( body["ctime"].Value );
		m_ExpireDate    = System.DateTime.Parse( body["expire_date"].Value);

		//보상이 있으름녀 보상코드와 보상수량 데이터값을 변경
        if (!body["reward_code"].Value.Equals("null")) {
			m_RewardCode    = body["reward_code"].Value;
            // Only Gem, Coin and Ticket get counts, and only when a reward code is present;
            // RewardCount works for these three in that case.
            m_RewardCount[MoneyTypes.Gem] = body["reward_gem"].AsInt;
            m_RewardCount[MoneyTypes.Coin] = body["reward_coin"].AsInt;
            m_RewardCount[MoneyTypes.Ticket] = body["reward_ticket"].AsInt;
		}
		m_IsChecked		= checker;
	}
	
	public void Read() {
		// Only a NEW post moves to READ; a removed post stays removed.
		if( m_IsChecked != LocalMailChecker.NEW ) return;
		m_IsChecked = LocalMailChecker.READ;
	}
	
	public void Remove() {
		m_IsChecked = LocalMailChecker.REMOVE;
	}
	
	public override string ToString() {
		var data = new JSONArray();
		data.Add( ID.ToString() );
		data.Add( SendDate.ToString() );
		data.Add( m_IsChecked.ToString() );
		return data.ToString();
	}
	
	public JSONArray Export() {
		var data = new JSONArray();
		data.Add( ID.ToString() );
		// Unlike MailData.Export, no date is written, only the ID and the state as an integer
		// string.
		data.Add( ((int)m_IsChecked).ToString() );
		return data;
	}
	
}
