/*
 * Fetches a remote notice file, may prompt for an app update, and otherwise shows a dated image
 * popup before reporting back through the callback given to InitNotice. The flow runs
 * CheckNoticeFile, AnalysisData, LoadPopupImage and CreateNoticePopup in that order. Each early
 * exit (a download failure, empty data, or a suppressed or out-of-range notice) goes straight to
 * CompleteNotice. Choosing to update opens the store link without calling the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class Notice : MonoBehaviour {

	private CallbackNotice m_Func;
	private string m_ImageUrl = string.Empty;
	private string m_LinkUrl = string.Empty;
	private string m_StoreUrl = string.Empty;
	private DateTime m_StartDate;
	private DateTime m_EndDate;
	private List<string> m_LanguageList = new List<string>();
	private string m_ID;
	private GameObject m_Box;
	private UIButton m_NotShowBtn;

	void Start () {}

	void Update () {
		
	}

	public void InitNotice(CallbackNotice func) {
		m_Func = func;
		StartCoroutine("CheckNoticeFile");
	}

	IEnumerator CheckNoticeFile() {
		string url = Network.GetPtr().GetNoticeUrl() + "/notice.txt";
		WWW www = new WWW (url);
		yield return www;

		if (www.error == null) {
			AnalysisData (www.text);
		} else {
			CompleteNotice();
		}
	}
	
	private void AnalysisData(string data) {
		JSONNode node = JSONNode.Parse (data);    
		if(node.Count <= 0) {
			CompleteNotice();
			return;
		}
		
		int lastestVersion = 0;
		lastestVersion = node["lastest_version"]["android"].AsInt;

		m_StoreUrl = node["store"]["android"].Value;

		GameExtern.GetPtr().m_EventCode = node["event_code"]["android"].AsInt;
		GameExtern.GetPtr().m_LastAppVersion = lastestVersion;
		// A latest version of 0 disables the check; with a latest version of 12 and a running
		// version of 11, the update prompt appears, and cancelling it calls CompleteNotice without
		// showing the notice.
		if(lastestVersion != 0 && lastestVersion > Extern.GetVersion()) {
			GameExtern.ConfirmBox(Extern.GetMsg("UPDATE_VERSION"), UpdateApplication, CompleteNotice);
			return;
		}

		JSONNode node2 = null;
		node2 = node ["notice"]["android"];

		if(node2.Count <= 0) {
			CompleteNotice();
			return;
		}

		m_ID = node2["id"].Value;

		// The notice is skipped only when its id matches the saved id and the saved not-show date
		// equals today's UTC date, so a new id or a new day shows it again.
		if (m_ID.Equals (Config.GetPtr ().m_NoticeID)) {
			string todayDate = DateTime.UtcNow.ToString("yyyy-MM-dd"); 
			if(todayDate.Equals(Config.GetPtr().m_NotShowNoticeTime)) {
				CompleteNotice();
				return;
			}
		}

		m_StartDate = DateTime.Parse (node2 ["start_date"].Value);
		m_EndDate = DateTime.Parse (node2 ["end_date"].Value);

		// The start date is inclusive and the end date exclusive, and both are compared against
		// the current UTC time.
		if (m_StartDate <= DateTime.UtcNow && DateTime.UtcNow < m_EndDate) {
			m_ImageUrl = node2 ["image"].Value;
			string lan = "english";
			JSONArray array = node2 ["language"] as JSONArray;
			for(int i=0; i<array.Count; i++) {
				string str = Config.GetPtr().LANGUAGE.ToString();
				if (array[i].Value.Equals(str)) {
					lan = str.ToLower();
					break;
				}
			}

			// The image url carries a format placeholder that is filled with the language: english
			// by default, or the lowercased Config language when the notice lists it, so
			// notice_{0}.png becomes notice_english.png.
			m_ImageUrl = String.Format(m_ImageUrl, lan);
			
			m_LinkUrl = node2 ["link"].Value;
			StartCoroutine("LoadPopupImage");
		} else {
			CompleteNotice();
		}
	}

	private void CompleteNotice() {
		if (m_Func != null) {
			m_Func ();
		}	
	}

	private void UpdateApplication() {
		Application.OpenURL (m_StoreUrl);
	}

	IEnumerator LoadPopupImage() {
		WWW www = new WWW (m_ImageUrl);
		yield return www;
		
		if (www.error == null) {
			CreateNoticePopup(www.texture, m_LinkUrl);
		} else {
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
		if (m_LinkUrl.Length <= 0) {
			return;
		}
		Application.OpenURL (m_LinkUrl);
	}
	
	private void ClickNotShow() {
		Config.GetPtr ().NotShowNoticeTime (m_ID);
		m_NotShowBtn.normalSprite = "notice_check_1";
		// The half-second delay leaves the checked sprite on screen before ClickExit closes the
		// popup.
		Invoke ("ClickExit", 0.5f);
	}
	
	private void ClickExit() {
		// Unity defers Destroy to the end of the frame, so the callback below still runs on this
		// component.
		Destroy (m_Box);
		Destroy (gameObject);
		CompleteNotice ();
	}
}
