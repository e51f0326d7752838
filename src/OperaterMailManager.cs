using System;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// The mails the operators sent to the player (gifts and notices), as the server's last post list
/// gave them. Mails the player opened stay marked as read for the session, until taken or expired.
/// </summary>
public class OperaterMailManager
{
	private static OperaterMailManager _instance = null;
	public List<OperaterMail> m_OperaterMail = new List<OperaterMail>();
	// Read mails by post id, with the time each one expires.
	private Dictionary<string, DateTime> m_ReadMail = new Dictionary<string, DateTime>();

	public static OperaterMailManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new OperaterMailManager();
			return _instance;
		}
	}

	// The post list replaces the mails kept; no list means no mail.
	public void Init(JSONArray postList)
	{
		m_OperaterMail.Clear();
		List<string> expired = new List<string>();
		foreach (KeyValuePair<string, DateTime> read in m_ReadMail)
			if (read.Value < DateTime.UtcNow)
				expired.Add(read.Key);
		foreach (string id in expired)
			m_ReadMail.Remove(id);

		if (postList == null)
			return;
		for (int i = 0; i < postList.Count; i++)
		{
			OperaterMail mail = new OperaterMail(postList[i]);
			if (m_ReadMail.ContainsKey(mail.post_id))
				mail.isNew = false;
			m_OperaterMail.Add(mail);
		}
	}

	public void ReadMail(string post_id, DateTime expire_date)
	{
		m_ReadMail[post_id] = expire_date;
		OperaterMail mail = m_OperaterMail.Find(item => item.post_id.Equals(post_id));
		if (mail != null)
			mail.isNew = false;
	}

	public void DeleteMail(string post_id)
	{
		m_OperaterMail.RemoveAll(item => item.post_id.Equals(post_id));
	}

	// A taken mail is gone from the server, so its read mark is no longer needed.
	public void TakeMail(string post_id)
	{
		m_ReadMail.Remove(post_id);
	}
}
