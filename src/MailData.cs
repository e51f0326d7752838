/*
 * Holds one local mail message and its read state. It is built from a LocalMailStruct either fresh
 * (sent now, state NEW) or restored from a saved date and numeric state. Read moves NEW to READ
 * and Remove sets REMOVE. Export produces the ID, the UTC date and the integer state, which the
 * restoring constructor takes back.
 */
using System;
using SimpleJSON;
public class MailData {
	private MailTypes m_MailType;
	
	private LocalMailID m_ID;
	private string m_Icon;
	private string m_Name;
	private string m_Title;
	private string m_Content;
	
	private DateTime m_SendDate;
	
	private LocalMailChecker m_IsChecked;
	
	public MailTypes			Type { get{ return m_MailType;   } }
	public LocalMailID				ID { get{ return m_ID;   } }
	public string				Icon { get{ return m_Icon;   } }
	public string				Name { get{ return m_Name;   } }
	public string				Title { get{ return m_Title;   } }
	public string				Content { get{ return m_Content;   } }
	
	/// <summary>
	/// Stored in UTC, returned in local time.
	/// </summary>
	public DateTime				SendDate { get{ return m_SendDate.ToLocalTime();   } }
	

	
	/// <summary>
	/// Any state other than NEW counts as checked, so a removed mail is checked as well.
	/// </summary>
	public bool					IsChecked { get{ return (m_IsChecked == LocalMailChecker.NEW)? false : true;   } }
	public bool					IsRemoved { get{ return (m_IsChecked == LocalMailChecker.REMOVE)? true : false;   } }

	
	public MailData( LocalMailStruct body ) {
		m_MailType      = MailTypes.LOCAL;
		m_ID	        = body.ID ;
		m_Icon          = body.Icon ;
		m_Name		    = body.Name;
		m_Title         = body.Title;
		m_Content       = body.Content;
		m_SendDate      = System.DateTime.UtcNow;
		m_IsChecked     = LocalMailChecker.NEW;
	}
	
	/// <summary>
	/// ischecked is cast straight to LocalMailChecker, matching the integer string Export writes.
	/// </summary>
	public MailData( LocalMailStruct body, string sendDate, int ischecked ) {
		m_MailType  = MailTypes.LOCAL;
		m_ID		= body.ID ;
		m_Icon      = body.Icon ;
		m_Name		= body.Name;
		m_Title     = body.Title;
		m_Content   = body.Content;

		m_SendDate	= System.DateTime.Parse( sendDate ).ToUniversalTime();
		m_IsChecked	= (LocalMailChecker)ischecked;
	}
	
	public void Read() {
		if( m_IsChecked != LocalMailChecker.NEW ) return;
		m_IsChecked = LocalMailChecker.READ;
	}
	
	public void Remove() {
		m_IsChecked = LocalMailChecker.REMOVE;
	}
	
	public override string ToString() {
		JSONArray data = new JSONArray();
		data.Add( ID.ToString() );
		// Uses the local-time date and the state's name, whereas Export uses UTC and the state's
		// integer value.
		data.Add( SendDate.ToString() );
		data.Add( m_IsChecked.ToString() );
		return data.ToString();
	}
	
	public JSONArray Export() {
		JSONArray data = new JSONArray();
		data.Add( ID.ToString() );
		data.Add( m_SendDate.ToString( "yyyy-MM-ddTHH:mm:ssZ" ) );
		data.Add( ( (int)m_IsChecked ).ToString() );
		return data;
	}
	
}
