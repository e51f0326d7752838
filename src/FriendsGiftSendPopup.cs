/*
 * Builds a popup that lists the player's friends, leaving out the player's own entry, in a
 * recycled scroll list and lets the player mark friends to receive a gift. Each friend's
 * SEND_TICKET field holds its state: NONE, CHECK (selected) or SEND (already sent). Cell clicks,
 * select-all and OK all rewrite that field, and the wrapper then redraws cells from it. Init must
 * run before Show, because it instantiates the prefab, builds the list, wires the wrapper
 * callbacks and spawns the cells. ClickOk raises a wait flag that CompletedServerResponse or
 * ErrorServerResponse clears, and IsWait reports that flag.
 */
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;
using DefaultNamespace;


// 친구 보내기
public class FriendsGiftSendPopup : MonoBehaviour
{
	/// <summary>
	/// Friends in the order myFriendDic enumerates them. A wrapper cell index maps straight into
	/// this list, or mirrored when the reverse toggle is on.
	/// </summary>
	private List<FacebookFriend> giftFriendsList = new List<FacebookFriend>();

	private GameObject objPrefab;
	private GameObject objGiftSendCell;

	private bool isOpenCompleted;
	private bool isWaitServerResponse;

	private UIScrollView _ScrollView;
	private UIGrid _UIGrid;
	private UIPanel _ScrollViewUIPanel;
	private UIScrollBar _UIScrollBar;

	private UIButton btnAllSelect;
	private UIButton btnOk;

	private int iCurCellCount;
	/// <summary>
	/// Friend count, set in Init. The reverse mapping and every state-reset loop use it as the
	/// bound.
	/// </summary>
	private int iMaxCellCount;

	private UILabel labelSendLimitCount;
	/// <summary>
	/// Daily send cap read from settings. ClickAllCheck subtracts today's sends from it to decide
	/// how many friends it may select.
	/// </summary>
	private int iMaxSocialSendCount;

	private UIButton btnNextPage;
	private UIButton btnPreviousPage;
	private int iCurPage;

	/// <summary>
	/// Number of friends that were checked when OK was pressed. It is kept so
	/// CompletedServerResponse can credit the quest with that count after the server confirms.
	/// </summary>
	private int sendCount;

	private static FriendsGiftSendPopup _instance = null;

	// Cell Sprite 정보를 저장해둔다. Sprite 대상이 많지 않아 효율를 위해 Dictionary 만 사용한다.
	Dictionary<string, CELL_INFO> dicCellList = new Dictionary<string, CELL_INFO>();

	/// <summary>
	/// Looks for an existing component in the scene first. If there is none, it creates a new
	/// GameObject carrying one, so this getter never returns null but can create an empty popup
	/// object.
	/// </summary>
	public static FriendsGiftSendPopup Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FriendsGiftSendPopup)) as FriendsGiftSendPopup;

				if (!_instance)
				{
					var obj = new GameObject("FriendsGiftSendPopup");
					_instance = obj.AddComponent(typeof(FriendsGiftSendPopup)) as FriendsGiftSendPopup;
				}
			}

			return _instance;
		}
	}

	/// <summary>
	/// Reads only the static field, so unlike Instance it never finds or creates an object.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		else
			return true;
	}

	private ScrollListWrapper wrapper;
	private UIToggle reverseToggle;
	private bool reversed = false;

	// 역순 토글이 바뀔 때 호출된다.
	private void OnReverseToggleChange()
	{
		// Redraws only when the toggle value actually differs from the stored flag, so an onChange
		// that leaves the value unchanged costs no refresh.
		if (reversed != reverseToggle.value)
		{
			reversed = reverseToggle.value;
			wrapper.RefreshAllItems();
		}
	}

	// Cell이 Refresh 될 때 호출된다.
	private void OnItemRefresh(GameObject cell, int index)
	{
		if (reversed)
		{
			// Mirrors the index. With 5 friends, cell 0 shows friend 4 and cell 4 shows friend 0.
			index = iMaxCellCount - 1 - index;
		}

		FacebookFriend user_info = giftFriendsList[index];


		// The cell name carries the friend's ID. ClickFriendCheck strips the "cell_" prefix to
		// find the friend again, so this naming and that parsing must stay in step.
		cell.name = "cell_" + user_info.FacebookID;
		CELL_INFO cell_info = new CELL_INFO();
		UISprite[] sprList = cell.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprTemp in sprList)
		{
			// The background sprite is matched by the cell's own name, which was set just above.
			if (sprTemp.name.Equals(cell.name))
				cell_info.sprBack = sprTemp;
			else if (sprTemp.name.Equals("check_button"))
				cell_info.sprCheckBack = sprTemp;
			else if (sprTemp.name.Equals("check_mark"))
				cell_info.sprCheck = sprTemp;
			else if (sprTemp.name.Equals("icon"))
				cell_info.sprIcon = sprTemp;
		} // : end (sprList

		// The latest CELL_INFO stored for an ID is kept. Later refreshes of the same friend
		// replace it.
		dicCellList[user_info.FacebookID] = cell_info;

		UITexture picture = cell.GetComponentInChildren<UITexture>();

		// AddMissingComponent reuses the Photo already on a recycled cell instead of stacking a
		// new one.
		Photo photo 		= NGUITools.AddMissingComponent<Photo>(cell);
		photo.SetInfoFromUrl(user_info.PictureUrl, picture, LayerMask.NameToLayer("NGUI"));

		UILabel name 		= cell.GetComponentInChildren<UILabel>();
		name.trueTypeFont	= Config.Instance.FONT;
		name.text = user_info.UserName;

		UIButton btnCell	= cell.GetComponent<UIButton>();
		// Friends already sent get dimmed widgets, a hidden icon and a disabled collider, so their
		// cells cannot be clicked. SetFriendCell always sets the check sprite to selected for
		// active cells, so the next line then overrides it with the real CHECK state.
		SetFriendCell(cell_info, user_info.SEND_TICKET != (int)TICKET_GIFT_STATE.SEND);
		btnCell.gameObject.GetComponent<BoxCollider>().enabled = user_info.SEND_TICKET != (int)TICKET_GIFT_STATE.SEND;
		ChangeCellSprite(cell_info, user_info.SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK);
	}

	// Cell이 Click 될 때 호출된다.
	private void OnItemClick(GameObject go, int index)
	{
		if (reversed)
		{
			index = iMaxCellCount - 1 - index;
		}

		// The click is resolved from the cell's name, not from the index.
		ClickFriendCheck(go);
	}

	private void OnDestroy()
	{
		// Clearing the static field makes IsCreatedInstance report false once this popup is
		// destroyed.
		_instance = null;
		wrapper.Clear();

		objPrefab			= null;
		objGiftSendCell 	= null;
	}

	// ////////////////////////////////////////
	// Public Function

	public bool IsWait()
	{
		// Reports busy while a send awaits the server or before Init has run.
		if (isWaitServerResponse || isOpenCompleted == false)
			return true;

		return false;
	}

	// Initialize
	public void Init()
	{
		isOpenCompleted 	= true;
		isWaitServerResponse= false;
		iCurPage 			= 0;

		CreatePopup();

		// Cap read once per Init; ClickAllCheck uses it later.
		iMaxSocialSendCount = JsonParse.Instance.GetSettingValue(SettingType.FaceBookSendCount);

		giftFriendsList.Clear();

		foreach (KeyValuePair<string, FacebookFriend> kvp in FacebookSDKManager.Instance.myFriendDic)
		{
			// Skips the player's own entry so the player cannot gift themselves.
			if (kvp.Value.ME)
				continue;

			giftFriendsList.Add(kvp.Value);
		} // : end foreach (KeyValuePair<string, FaceFriend

		objGiftSendCell = Resources.Load("Over100/SocialUI/FriendsGiftSendCell") as GameObject;

		iCurCellCount = 0;
		iMaxCellCount = giftFriendsList.Count;

		// Clears selections left from an earlier opening. Friends marked SEND keep that state.
		for (int i = 0; i < iMaxCellCount; ++i)
		{
			if (giftFriendsList[i].SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK)
				giftFriendsList[i].SEND_TICKET = (int)TICKET_GIFT_STATE.NONE;
		} // : end for (i



		// The scroll view is only known after CreatePopup. The callbacks are set before
		// SpawnNewList so the spawned cells get filled.
		wrapper = _ScrollView.GetComponentInChildren<ScrollListWrapper>();
		reverseToggle = objPrefab.transform.Find("Back/Panel/ToggleReverse").GetComponent<UIToggle>();
		EventDelegate.Add(reverseToggle.onChange, OnReverseToggleChange);
		wrapper.SetRefreshCallback(OnItemRefresh);
		wrapper.SetClickCallback(OnItemClick);
		wrapper.SpawnNewList(objGiftSendCell, iMaxCellCount, 0f);
		_ScrollView.ResetPosition();

		// Needs the label and OK button that CreatePopup located.
		SetSendLimitCount();
	}

	// Message Receive Popup을 화면에 보여주고 필요한 정보를 화면에 보이게 만든다.
	public void Show()
	{
		objPrefab.SetActive(true);

		// Reopening starts with nothing selected: the select-all marker is hidden and CHECK
		// returns to NONE, while SEND stays.
		btnAllSelect.transform.Find("Checker").gameObject.SetActive(false);
		for (int i = 0; i < iMaxCellCount; ++i)
		{
			if (giftFriendsList[i].SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK)
				giftFriendsList[i].SEND_TICKET = (int)TICKET_GIFT_STATE.NONE;
		}

		wrapper.RefreshAllItems();
	}

	// Message Receive Popup을 화면에 보이지 않게 만든다.
	public void Hide()
	{
		// Guarded so Hide is harmless before Init has created the prefab.
		if (objPrefab != null)
			objPrefab.SetActive(false);
	}

	// ////////////////////////////////////////
	// Create Function - Popup 생성 시작

	// Popup 생성
	private void CreatePopup()
	{
		// The prefab is parented under the shared popup background, then its local scale and
		// position are reset so it sits at the parent's origin at normal size.
		objPrefab						= Instantiate(Resources.Load("Over100/SocialUI/FriendsGiftSendPopup")) as GameObject;

		objPrefab.transform.parent		= FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale	= new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition	= new Vector3(0.0f, 0.0f, 0.0f);

		_ScrollView							= objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid								= _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel					= _ScrollView.GetComponent<UIPanel>();
		_UIScrollBar 						= objPrefab.GetComponentInChildren<UIScrollBar>();

		// 버튼 처리
		UIButton[] btnArray 				= objPrefab.GetComponentsInChildren<UIButton>();

		// Buttons are identified only by their object names in the prefab.
		foreach (UIButton btnTemp in btnArray)
		{
			if (btnTemp.name.Equals("OkBtn"))
			{
				btnOk = btnTemp;
				btnOk.onClick.Add(new EventDelegate(ClickOk));

				UISprite[]	sprArray   	= btnTemp.gameObject.GetComponentsInChildren<UISprite>();
				UISprite	sprTemp		= System.Array.Find(sprArray,
				delegate(UISprite a)
				{
					return a.name.Equals("OkName");
				});

				if(sprTemp != null)
				{
					sprTemp.spriteName	= "btn_send_en";
				}
			}
			else if (btnTemp.name.Equals("AllCheckBtn"))
			{
				btnAllSelect = btnTemp;
				btnTemp.onClick.Add(new EventDelegate(ClickAllCheck));
				btnAllSelect.transform.Find("Checker").gameObject.SetActive(false);
			}
		} // : end foreach (UIButton


		// 라벨 처리
		UILabel[] labels 					= objPrefab.GetComponentsInChildren<UILabel>();

		foreach (UILabel labelTemp in labels)
		{
			if (labelTemp.name.Equals("Explain"))
			{
				labelTemp.trueTypeFont	= Config.Instance.FONT;
				labelTemp.text = Extern.GetMsg("FRIEND_GIFTSEND_MENT");
			}
			else if (labelTemp.name.Equals("SendLimitCount"))
			{
				labelSendLimitCount = labelTemp;
			}
		} // : end foreach (UILabel
	}

	private void SetSendLimitCount()
	{
		// The label shows the sends made today plus the current selection over the friend count.
		// For example, 3 sent today, 2 checked and 10 friends give "5/10".
		int todayCnt = FacebookSDKManager.Instance.m_GiftTodayCnt;
		List<FacebookFriend> find_list = giftFriendsList.FindAll(item => item.SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK);
		int selectCnt = find_list.Count;

		labelSendLimitCount.text = (todayCnt + selectCnt) + "/" + giftFriendsList.Count;

		ChangeOkBtnImage(selectCnt);
	}

	private void ChangeOkBtnImage(int Count)
	{
		// OK is hidden while nothing is selected, so an empty send cannot be pressed.
		if (Count < 1)
		{
			btnOk.gameObject.SetActive(false);
		}
		else
		{
			btnOk.gameObject.SetActive(true);
		}
	}

	void SetFriendCell(CELL_INFO curCell, bool IsActive)
	{
		// A null cell info is ignored. Otherwise every widget under the check mark's parent gets
		// alpha 1 when active or 0.5 when dimmed.
		if (curCell != null)
		{
			UIWidget[] ui_widget_list;

			if (IsActive)
			{
				ChangeCellSprite(curCell, true);
				ui_widget_list = curCell.sprCheck.transform.parent.GetComponentsInChildren<UIWidget>();
				foreach (UIWidget ui_widget in ui_widget_list)
					ui_widget.alpha = 1.0f;

				if (curCell.sprIcon != null)
				{
					curCell.sprIcon.gameObject.SetActive(true);
				}
			}
			else
			{
				ChangeCellSprite(curCell, false);
				ui_widget_list = curCell.sprCheck.transform.parent.GetComponentsInChildren<UIWidget>();
				foreach (UIWidget ui_widget in ui_widget_list)
					ui_widget.alpha = 0.5f;

				if (curCell.sprIcon != null)
				{
					curCell.sprIcon.gameObject.SetActive(false);
				}
			}
		} // : end if (curCell != null
	}

	// 친구 Message 보내기 - 보낼 사람 모두 체크 버튼을 눌렀을 때
	private void ClickAllCheck()
	{
		// Selections still allowed today. For example, a cap of 5 with 3 already sent leaves 2.
		int RemainCnt = iMaxSocialSendCount - FacebookSDKManager.Instance.m_GiftTodayCnt;

		UnityEngine.Transform checker = btnAllSelect.transform.Find("Checker");

		// The marker's visibility is the select-all state. Deselect only clears CHECK, and select
		// checks the friends not yet sent, as many as today's sends have left, so sent friends are
		// never touched.
		if (checker.gameObject.activeInHierarchy)
		{
			// 전체 선택 해제
			checker.gameObject.SetActive(false);

			for (int i = 0; i < iMaxCellCount; ++i)
			{
				if (giftFriendsList[i].SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK)
					giftFriendsList[i].SEND_TICKET = (int)TICKET_GIFT_STATE.NONE;
			}
		}
		else
		{
			// 전체 선택
			checker.gameObject.SetActive(true);

			for (int i = 0; i < iMaxCellCount; ++i)
			{
				// Post-decrement in list order. With RemainCnt 2, the first two unsent friends
				// become CHECK and every later one NONE. If RemainCnt starts at 0 or below, all of
				// them become NONE.
				if (giftFriendsList[i].SEND_TICKET != (int)TICKET_GIFT_STATE.SEND)
					giftFriendsList[i].SEND_TICKET = (int)(RemainCnt-- > 0 ? TICKET_GIFT_STATE.CHECK : TICKET_GIFT_STATE.NONE);
			}
		}

		// Redraw first, then recount so the label and OK button match the new states.
		wrapper.RefreshAllItems();
		SetSendLimitCount();
	}

	private void ChangeCellSprite(CELL_INFO cell_info, bool selected)
	{
		// Only the check mark's sprite name changes with selection.
		cell_info.sprCheck.spriteName = (selected == true ? "profile_select" : "profile_box");
	}



	// 친구 Message 보내기 - 보낼 사람을 선택했을 때
	private void ClickFriendCheck(GameObject objCell)
	{
		// The dictionary entry exists because OnItemRefresh stored it when it gave the cell this
		// name.
		string user_id = objCell.name.Replace("cell_", string.Empty);

		CELL_INFO cell_info= dicCellList[user_id];
		FacebookFriend findItem = giftFriendsList.Find(item => item.FacebookID.Equals(user_id));

		// SEND is a no-op. CHECK toggles back to NONE, and any other value is handled like NONE
		// and becomes CHECK.
		switch ((TICKET_GIFT_STATE)findItem.SEND_TICKET)
		{
		case TICKET_GIFT_STATE.SEND:
			break;

		case TICKET_GIFT_STATE.CHECK:
			findItem.SEND_TICKET = (int)TICKET_GIFT_STATE.NONE;
			ChangeCellSprite(cell_info, false);
			break;

		default:
		case TICKET_GIFT_STATE.NONE:
			findItem.SEND_TICKET = (int)TICKET_GIFT_STATE.CHECK;
			ChangeCellSprite(cell_info, true);
			break;
		}

		SetSendLimitCount();
	}

	// OK 버튼을 클릭 했을 경우
	private void ClickOk()
	{
		// Ignored before Init or while an earlier send is still pending.
		if (isOpenCompleted == false)
			return;

		if (isWaitServerResponse)
			return;

		// Counted here and kept in sendCount for the later quest credit.
		sendCount = giftFriendsList.FindAll(item => item.SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK).Count;
		if (sendCount < 1)
			return;


		// 선물을 보냈음을 알려준다.
		isWaitServerResponse = true;

		// The whole list is handed over, and the entries marked CHECK are the ones selected. The
		// wait flag is raised first so repeated presses are dropped.
		FacebookSDKManager.Instance.SendSocialGiftPacket(giftFriendsList);

		Sound.Play(SND.SELECT_BT_SND, false, false);

		// Selected friends turn SEND right away, before the reply, so the redraw shows them dimmed
		// and unclickable.
		for (int i = 0; i < iMaxCellCount; ++i)
		{
			if (giftFriendsList[i].SEND_TICKET == (int)TICKET_GIFT_STATE.CHECK)
				giftFriendsList[i].SEND_TICKET = (int)TICKET_GIFT_STATE.SEND;
		}

		wrapper.RefreshAllItems();
	} // : end ClickOk



	//////////////////////////////////
	// Callback

	// 서버에서 성공 응답을 받았다.
	public void CompletedServerResponse(int add_coin)
	{
		// Clears the wait flag and recounts. The selection was already turned into SEND, so the
		// label now shows only confirmed-style counts.
		isWaitServerResponse = false;
		SetSendLimitCount();
		UserMoneyUI.Instance.UpdateUserMoney(true);

		DefaultToast.Instance.Init(Extern.GetMsg("FRIEND_TICKET_OKMENT"), 2f, 0, 0);

		// The coin effect starts from the OK button's local position.
		Vector3 targetPos 		= btnOk.gameObject.transform.localPosition;
		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Coin,add_coin,targetPos,null);

		// Credits the guest quest with the number of friends sent in this batch, then sends the
		// quest packet.
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1001, sendCount);
		WorldManager.Instance.SendQuestPacket(true);
	}

	// 서버에서 실패 응답을 받았다.
	public void ErrorServerResponse()
	{
		// Only clears the flag. Friends that ClickOk switched to SEND are not put back.
		isWaitServerResponse = false;
	}

	//////////////////////////////////
	//
	//
	//////////////////////////////////
	public void Release()
	{
		// Destroys the instantiated prefab and this object; OnDestroy then clears the static
		// instance.
		Destroy(objPrefab);
		Destroy(gameObject);
	}
}
