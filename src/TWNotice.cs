/*
 * Fetches country-specific notices from the account server and shows them one popup at a time,
 * skipping any that Config.IsCountryNotice rejects. The entries form a queue in m_NoticeInfo.
 * m_Count is not assigned anywhere in this class and stays 0, so loading, linking and saving all
 * use the head entry, and ClickExit removes that entry before loading the next. CompleteNotice
 * fires the callback and destroys this object, which ends the sequence when the queue empties or
 * any step fails.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Plain holder for one notice's image url, link url and id, filled from the parsed JSON.
/// </summary>
public class COUNTRY_NOTICE {
	public COUNTRY_NOTICE(string img, string link, string id) {
		Img = img;
		Link = link;
		ID = id;
	}

	public string Img {get;set;}
	public string Link {get;set;}
	public string ID {get;set;}
}

public class TWNotice : MonoBehaviour {
	private CallbackTWNotice m_Func;

	private List<COUNTRY_NOTICE> m_NoticeInfo = new List<COUNTRY_NOTICE> ();
	private int m_Count;

	GameObject m_Box;
	UIButton m_NotShowBtn;

	void Start () {}

	void Update () {}
	
	public void InitNotice(CallbackTWNotice func) {
		m_Func = func;
		StartCoroutine("CheckNoticeFile");
	}

	IEnumerator CheckNoticeFile() {
		string url = Network.GetPtr().GetHttps() + "account/notice";
		WWW www = new WWW (url);
		yield return www;
		
		if (www.error == null) {
			AnalysisData (www.text);
		} else {
			CompleteNotice();
		}
	}
	
	private void CompleteNotice() {
		if(m_Func != null) {
			m_Func();
		}
		Destroy (gameObject);
	}
	
	private void AnalysisData(string data) {
		JSONNode node = JSONNode.Parse (data);    
		if(node.Count <= 0) {
			CompleteNotice();
			return;
		}

		// Test and dev builds read the country code with a T prefix, so the code KR reads node
		// TKR; other builds read the code itself.
		switch(Network.GetPtr().GetCompile()) {
		case COMPILE.AWS_TEST:
		case COMPILE.AWS_DEV:
		case COMPILE.AWS_CANVAS_DEV:
			string data2 = "T" + Extern.m_CountryCode;
			Parser (node[data2]);
			break;
		default:
			Parser (node[Extern.m_CountryCode]);
			break;
		}
	}

	private void Parser(JSONNode node) {
		int cnt = node.Count;

		if (cnt <= 0) {
			CompleteNotice ();
			return;
		}

		for (int i=0; i<cnt; i++) {
			// Entries for which IsCountryNotice returns false are left out of the queue.
			if(!Config.GetPtr().IsCountryNotice(node[i]["id"].Value)) {
				continue;
			}
			COUNTRY_NOTICE notice = new COUNTRY_NOTICE(node[i]["img"].Value, node[i]["link"].Value, node[i]["id"].Value);
			m_NoticeInfo.Add(notice);
		}

		if (m_NoticeInfo.Count <= 0) {
			CompleteNotice();
		} else {
			StartCoroutine("LoadPopupImage");
		}
	}

	IEnumerator LoadPopupImage() {
		WWW www = new WWW (m_NoticeInfo[m_Count].Img);
		yield return www;
		
		if (www.error == null) {
			CreateNoticePopup(www.texture, m_NoticeInfo[m_Count].Link);
		} else {
			// A failed image download ends the whole sequence and drops any notices still queued.
			CompleteNotice();
		}
	}

	private void CreateNoticePopup(Texture2D txt, string link) {
		GameObject root = GameObject.Find ("UI Root");
		m_Box = Instantiate (Resources.Load ("Prefabs/Box/NoticePopup")) as GameObject;
		m_Box.transform.parent = root.transform;
		m_Box.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		
		UITexture tx = m_Box.GetComponentInChildren<UITexture> ();
		tx.mainTexture = txt;
		
		UIButton[] btns = m_Box.GetComponentsInChildren<UIButton> ();
		foreach(UIButton btn in btns) {
			if(btn.name.Equals("CloseBtn")) {
				btn.onClick.Add(new EventDelegate(ClickExit));
			}
			
			if(btn.name.Equals("Bg")) {
				btn.onClick.Add(new EventDelegate(ClickBg));
			}
			
			if(btn.name.Equals("NetShowBtn")) {
				btn.onClick.Add(new EventDelegate(ClickNotShow));
				m_NotShowBtn = btn;
			}
		}
	}
	
	private void ClickBg() {
		if (m_NoticeInfo [m_Count].Link.Length <= 0) {
			return;
		}
		Application.OpenURL (m_NoticeInfo [m_Count].Link);
	}
	
	private void ClickNotShow() {
		Config.GetPtr ().SaveCountryNotice(m_NoticeInfo [m_Count].ID);
		m_NotShowBtn.normalSprite = "notice_check_1";
		// The 0.5 s Invoke delay keeps the checked sprite visible before ClickExit removes this
		// notice from the queue.
		Invoke ("ClickExit", 0.5f);
	}
	
	private void ClickExit() {
		m_NoticeInfo.RemoveAt (0);
		Destroy (m_Box);

		if (m_NoticeInfo.Count <= 0) {
			CompleteNotice();
		} else {
			StartCoroutine("LoadPopupImage");
		}
	}
}
