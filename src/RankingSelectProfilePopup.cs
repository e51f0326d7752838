/*
 * Lets the player pick one of 35 profile icons and register for the ranking event with it. Awake
 * runs InitData during Instantiate, so the popup is ready as soon as GetClass returns, with all
 * slots collected, the first one selected and the open animation playing. The OK button sends a
 * registration request through VirtualServer, guarded against repeats. RecvRigist then either
 * closes the popup and refreshes the ranking lobby, or shows a message whose OK reloads ranking
 * data and then switches to the current world's scene.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class RankingSelectProfilePopup : MonoBehaviour
{
	// -----------------------------------------------
	public static RankingSelectProfilePopup GetClass ()
	{
		if (_instance == null) {
			GameObject prefObj = MyAssetBundle.LoadPrefab ("ranking", "RankingSelectProfilePopup");
			GameObject popup = GameObject.Instantiate (prefObj) as GameObject;
			_instance = popup.GetComponent<RankingSelectProfilePopup>();
			
			GameObject uiRoot = GameObject.Find ("UI Root");
			
			popup.transform.parent = uiRoot.transform;
			popup.transform.localPosition = Vector3.zero;
			popup.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		
		return _instance;
	}

	void OnDestroy() {
		_instance = null;
	}

	void Awake() {
		_instance = this;
		// Setup runs here, so callers of GetClass need no separate init step.
		InitData ();
	}
	
	private List<RankingProfileSlot> m_listProfileSlot = new List<RankingProfileSlot>();
	
	private readonly int m_nProfileMaxCount = 35;
	private int m_nNowSelectProfileIndex = -1;
	
	private UILabel m_labelTitleF = null;
	private UILabel m_labelTitleB = null;
	
	private bool m_bSendPacket = false;

	void InitData ()
	{
		PopupUIManager.Instance.AddPopup (gameObject);
		
		m_labelTitleF = transform.Find ("BasePanel/Label_Ranking_text_f").gameObject.GetComponent <UILabel> ();
		m_labelTitleF.trueTypeFont = Config.Instance.FONT;

		m_labelTitleF.text = Extern.GetMsg ("RANKING_ETCPOPUP_MENT3");

		// The slots must exist at btn_profile_Slot_0 through btn_profile_Slot_34; slot i shows
		// icon i, so a list position equals an icon index.
		for (int i = 0; i < m_nProfileMaxCount; ++i) {
			string strPath = "BasePanel/Panel/Panel_line/btn_profile_Slot_" + i.ToString ();	// 경로

			RankingProfileSlot comProfileSlot = transform.Find (strPath).gameObject.GetComponent <RankingProfileSlot> ();
			comProfileSlot.SetIconIndex (i);
			comProfileSlot.SetSelect (false);

			m_listProfileSlot.Add (comProfileSlot);
		}
		

		// 버튼
		UIButton btnOk = transform.Find ("BasePanel/btn_ok").gameObject.GetComponent <UIButton> ();
		btnOk.onClick.Add (new EventDelegate (OnBtnOk));

		// 애니매이션
		PopupUIManager.Instance.StartOpenShow_GrowEdge (gameObject, this.gameObject);

		// Selecting icon 0 replaces the initial -1 before any OK press.
		SetNowSelectProfileIndex (0);
	}

	void Start ()
	{
	}
	
	public void ClickClose ()
	{
		Sound.Play (SND.SELECT_BT_SND);
		
		// Only the first and second worlds change scene; the popup is released either way.
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			Extern.GoScene (SCENE.FIRST_WORLD, SCENE.NONE);			
		} else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			Extern.GoScene (SCENE.SECOND_WORLD, SCENE.NONE);
		}
		
		Release ();
	}
	
	private void Release ()
	{
		PopupUIManager.Instance.RemoveObject (gameObject);
		
		GameObject.Destroy(this.gameObject);
	}


	public void SetNowSelectProfileIndex(int nIndex) 
	{
		m_nNowSelectProfileIndex = nIndex;

		// This marks exactly one slot as selected; an index outside 0 to 34 leaves every slot
		// unselected but is still stored and sent as the photo.
		for (int i = 0; i < m_listProfileSlot.Count; ++i) {
			if (i == m_nNowSelectProfileIndex) {
				m_listProfileSlot[i].SetSelect(true);
			} else {
				m_listProfileSlot[i].SetSelect(false);
			}
		}
	}	
	
	// OK 버튼
	// -----------------------------------------------
	private void OnBtnOk ()
	{
		this.SendRankingRegist ();
	}

	private void SendRankingRegist ()
	{
		// This flag blocks repeat requests until RecvRigist answers.
		if (m_bSendPacket)	return;
		m_bSendPacket = true;

		Request request = new GameObject ("Request").AddComponent<Request> ();
		request.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
		request.JsonInsertString (RankingEvent.Instance.EventCode, "event_code");
		
		string strNickName = string.Empty;
		if (strNickName.Length == 0) {
			strNickName = ModelManager.Instance.GetUserData ().UserID;
		}

		request.JsonInsertString (strNickName, "nickname");
		// The selected icon index is sent as the photo.
		request.JsonInsertInt (m_nNowSelectProfileIndex, "photo");

		request.DoneFun = RecvRigist;
		request.m_nCmd = Cmds.RANKING_REGIST;
		VirtualServer.Instance.PushPacket(request);

		Sound.Play(SND.SELECT_BT_SND);
	}

	private void RecvRigist (JSONNode response, Errors error)
	{
		// The flag is cleared for each reply so a later OK can send again; RANKING_CLOSE sets it
		// back so the closed event gets no further requests.
		m_bSendPacket = false;

		switch (error) {
		case Errors.NO_ERROR:
			// The popup is removed first, then the lobby's base data is rebuilt.
			Release ();

			// 엘리베이터 갱신
			RankingLobbyManager.GetClass ().InitDataForBase ();

			break;
		case Errors.RANKING_CLOSE:
			m_bSendPacket = true;
			GameExtern.OkBox (Extern.GetMsg("RANKING_CLOSE"), GoRefreshRankingData);
			break;
		case Errors.RANKING_FINSHED:
			GameExtern.OkBox (Extern.GetMsg("RANKING_ETCPOPUP_MENT8"), GoRefreshRankingData);
			break;
		case Errors.RANKING_REGISTERED:
			GameExtern.OkBox (Extern.GetMsg("RANKING_REGISTERED"), GoRefreshRankingData);
			break;
		}
		
	}

	// -----------------------------------------------
	private void GoRefreshRankingData()
	{
		// Ranking data is reloaded before GoWorldScene runs as its callback.
		NoticeManager.Instance.InitForOnlyRankingEvent (GoWorldScene);
	}

	private void GoWorldScene()
	{
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD) {
			// RANKING_LOBBY is passed as the second scene argument here, whereas ClickClose passes
			// NONE.
			Extern.GoScene (SCENE.FIRST_WORLD, SCENE.RANKING_LOBBY);
		} else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD) {
			Extern.GoScene (SCENE.SECOND_WORLD, SCENE.RANKING_LOBBY);	
		}
	}






	private static RankingSelectProfilePopup _instance = null;
}
