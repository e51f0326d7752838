/*
 * Builds and runs the popup where the player picks which friends join the friend competition. Init
 * instantiates the prefab under FriendsPopupBase's background and loads the cell template, then
 * CompletedList copies the saved allow list from FacebookSDKManager, prunes it, and builds
 * friendsList with listed friends first and all other non-ME friends after. ScrollListWrapper
 * draws the cells through OnItemRefresh and reports taps through OnItemClick. Taps and the
 * all-select button edit friendsAllowScoreList, capped at MAX_COMPETITION_COUNT. The OK button
 * writes that list back to FacebookSDKManager and saves it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// フレンド大会参加設定ポップアップ
/// </summary>
public class FriendsCompetitionPopup : MonoBehaviour {
	/// <summary>
	/// Caps the allow list in both the single-tap and all-select paths, and is the denominator of
	/// the count label.
	/// </summary>
	private const int MAX_COMPETITION_COUNT = 50;

	private static FriendsCompetitionPopup _instance = null;
	/// <summary>
	/// Returns the existing component, first searching the scene and then creating a new GameObject
	/// with the component attached, so callers never get null.
	/// </summary>
	public static FriendsCompetitionPopup Instance {
		get{
			if (!_instance) {
				_instance = FindObjectOfType(typeof(FriendsCompetitionPopup)) as FriendsCompetitionPopup;
				if (!_instance) {
					GameObject go = new GameObject ("FriendsCompetitionPopup");
					_instance = go.AddComponent(typeof(FriendsCompetitionPopup)) as FriendsCompetitionPopup;
				}
			}
			return _instance;
		}
	}
	/// <summary>
	/// Unlike Instance this never creates anything; Unity's overloaded == also reports a destroyed
	/// component as null.
	/// </summary>
	public static bool IsCreatedInstance(){
		if (_instance == null) {
			return false;
		} else {
			return true;
		}
	}

	private GameObject objPrefab;
	private GameObject objInviteSendCell;

	//****************************
	// リストビュー
	//****************************
	private bool					isOpenCompleted = false;		// dictionary構築完了
	private bool 					isWaitServerResponse =  false;	// サーバのレスポンス待ち
	private UIScrollView			_ScrollView;
	private UIPanel             	_ScrollViewUIPanel;

	private ScrollListWrapper	   	wrapper;
	private UILabel					labelCount;
	private UIButton				btnAllSelect;
	public List<string>				friendsAllowScoreList = new List<string>();	// フレンド大会参加希望
	private List<FacebookFriend>	friendsList = new List<FacebookFriend>();

	// 報酬表示用
	private UISprite[]				sprRewardIcon = new UISprite[3];
	private UISprite[]				sprRewardBallon = new UISprite[3];
	private UISprite[]				sprMailReward = new UISprite[5];


	void OnDestroy(){
		_instance = null;
		objPrefab = null;
		objInviteSendCell = null;
	}

	/// <summary>
	/// True while a server response is pending or the list is not yet built; callers use it to hold
	/// off input.
	/// </summary>
	public bool IsWait(){
		// サーバのレスポンス待ちと表示完了待ち
		if (isWaitServerResponse || !isOpenCompleted) {
			return true;
		}
		return false;
	}

	// セルの中身を変更
	private void OnItemRefresh(GameObject cell, int Index) {
		// フレンド情報を取得
		FacebookFriend friend = friendsList [Index];


		// 名前をオブジェクトIDにいれておく
		cell.name = "cell_" + friend.FacebookID;

		// アイコン画像
		UITexture img = cell.transform.Find ("bg/picture").GetComponent<UITexture> ();
		// AddMissingComponent keeps refreshes of the same cell from stacking several Photo
		// components.
		Photo photo = NGUITools.AddMissingComponent<Photo> (cell);

		photo.SetInfoFromUrl (friend.PictureUrl, img, LayerMask.NameToLayer ("NGUI"));


		// ユーザ名
		UILabel name = cell.GetComponentInChildren<UILabel> ();
		name.trueTypeFont = Config.Instance.FONT;
		name.text = friend.UserName;


		UIButton btn = cell.GetComponentInChildren<UIButton> ();

		if(friend.ALLOWED_MSG) {
			friend.INVITE = false;

			// Copies the template's icon sprite name back, so a cell that earlier showed icon_no
			// gets the normal mark again; ChangeButtonImage then shows or hides it by list
			// membership.
			UISprite mark = btn.transform.Find ("bg/icon").GetComponent<UISprite>();
			mark.spriteName = objInviteSendCell.GetComponentInChildren<UIButton> ().transform.Find ("bg/icon").GetComponent<UISprite>().spriteName;
			ChangeButtonImage (btn, friendsAllowScoreList.Contains (friend.FacebookID));
		}else{
			// 対象外なので、バツ印だす
			UISprite no = btn.transform.Find ("bg/icon").GetComponent<UISprite>();
			// Friends without ALLOWED_MSG always show this mark and cannot be added, since
			// ClickCompetition also checks ALLOWED_MSG.
			no.spriteName = "icon_no";
			no.gameObject.SetActive (true);
		}
	}

	// セルがクリックされた
	private void OnItemClick(GameObject go, int index) {
		string key = go.name.Replace ("cell_", string.Empty);
		// ClickCompetition reads the FacebookID from the cell name set in OnItemRefresh.
		ClickCompetition (go);
	}


	public void Show(){
		objPrefab.SetActive (true);
	}
	public void Hide(){
		objPrefab.SetActive (false);
		
		
		// Only the all-select checkmark is reset here; the selected IDs in friendsAllowScoreList
		// are kept.
		btnAllSelect.transform.Find ("Checker").gameObject.SetActive (false);
	}

	public void Init(){
		isOpenCompleted = true;
		// CreatePopup must come first because CompletedList uses _ScrollView and labelCount, which
		// it assigns, and the template must be loaded before SpawnNewList and OnItemRefresh read
		// it.
		CreatePopup ();
		objInviteSendCell = Resources.Load("Over100/SocialUI/FriendsCompetitionCell") as GameObject;


		isWaitServerResponse = true;
		// CompletedList clears the wait flag in this same call, so IsWait returns false once Init
		// returns.
		CompletedList (true);
	}

	public void CompletedList(bool flag){
		isWaitServerResponse = false;

		// フレンド情報から、リスト作ってリストで管理
		this.friendsAllowScoreList = new List<string>(FacebookSDKManager.Instance.friendsAllowScoreList);
		// Iterates over a ToList copy so the Remove calls inside do not change the collection
		// being enumerated. Entries are dropped when empty, unknown to myFriendDic, or marked ME.
		friendsAllowScoreList.ToList().ForEach((a)=> {
			if(string.IsNullOrEmpty(a)) {
				friendsAllowScoreList.Remove(a);
			}else{
				if(FacebookSDKManager.Instance.myFriendDic.ContainsKey(a)) {
					FacebookFriend fri = FacebookSDKManager.Instance.myFriendDic[a];
					if(!fri.ME) {
						friendsList.Add(fri);
					}else{
						friendsAllowScoreList.Remove(a);
					}
				}else{
					friendsAllowScoreList.Remove(a);
				}
			}
		});

		// Appends every remaining non-ME friend, skipping IDs already added, so unselected friends
		// follow the selected ones.
		foreach (KeyValuePair<string, FacebookFriend> fri in FacebookSDKManager.Instance.myFriendDic) {
			if( !fri.Value.ME && !friendsList.Exists(a => a.FacebookID.Equals(fri.Value.FacebookID)) ) {
				friendsList.Add(fri.Value);
			}
		}


		wrapper = _ScrollView.GetComponentInChildren<ScrollListWrapper>();
		wrapper.SetRefreshCallback (OnItemRefresh);
		wrapper.SetClickCallback (OnItemClick);
		// Creates one row per friend in friendsList; the wrapper calls OnItemRefresh to fill each
		// one.
		wrapper.SpawnNewList(objInviteSendCell, friendsList.Count, 0f);
		
		_ScrollView.ResetPosition();
		RefreshCount ();
	}

	//****************
	// ポップアップ生成
	//****************
	private void CreatePopup(){
		objPrefab = Instantiate (Resources.Load ("Over100/SocialUI/FriendsCompetitionPopup")) as GameObject;
		objPrefab.transform.parent = FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale = new Vector3 (1, 1, 1);
		objPrefab.transform.localPosition = new Vector3 (0, 0, 0);
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView> ();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel> ();
		foreach (var item in labels) {
			if (item.name.Equals ("Explain")) {
				// 説明
					item.trueTypeFont = Config.Instance.FONT;
					item.text = Extern.GetMsg ("FRIEND_COMPETITION_MENT2");
			} else if (item.name.Equals ("LabelCount")) {
				// 個数
				labelCount = item;
				labelCount.text = string.Empty;
			}
		}
		UIButton btn = objPrefab.transform.Find("Back/Panel/OkBtn").GetComponent<UIButton>();
		btn.onClick.Add (new EventDelegate (() => 
			                {
								// DefaultPopup クラスのインスタンスを生成する
								DefaultPopup popup = new GameObject ().AddComponent<DefaultPopup> ();
								popup.ShowOkBox (Extern.GetMsg ("FRIEND_COMPETITION_MENT3"), null, false); 

								// Adds the player's own PlatformID once before saving. lis is the
								// same list object, so the ID is also added to
								// friendsAllowScoreList. On the next load, CompletedList drops it
								// again if myFriendDic lacks it or marks it ME.
								string meInfo = friendsAllowScoreList.Find(a => a.Equals(GameSetting.Instance.PlatformID));
								var lis = friendsAllowScoreList;
								if(string.IsNullOrEmpty(meInfo)) {
									lis.Add(GameSetting.Instance.PlatformID);
								}
								FacebookSDKManager.Instance.friendsAllowScoreList = lis;
								FacebookSDKManager.Instance.SaveFriendScoreDic();
			                }
		));
		
		// 全候補選択ボタン

		btnAllSelect = objPrefab.transform.Find("Back/Panel/AllCheckBtn").GetComponent<UIButton>();
		GameObject checker = btnAllSelect.transform.Find ("Checker").gameObject;
		checker.gameObject.SetActive (false);
		
		btnAllSelect.onClick.Add (new EventDelegate (() => {
			// activeInHierarchy also depends on the parents being active. When checked, a tap
			// clears every selection. Otherwise the list is rebuilt from friendsList order. For
			// example, with 70 eligible friends only the first 50 are added and the label reads
			// 50/50.
			if (checker.activeInHierarchy) {
				// check 外す
				checker.gameObject.SetActive (false);
				friendsAllowScoreList.Clear ();
			} else {
				friendsAllowScoreList.Clear ();
				friendsList.ForEach ((pair) => {
					if (friendsAllowScoreList.Count < MAX_COMPETITION_COUNT && pair.ALLOWED_MSG && pair.FacebookID != GameSetting.Instance.PlatformID) {
						friendsAllowScoreList.Add (pair.FacebookID);
					}
				});
				// check付ける
				checker.gameObject.SetActive (true);
			}
			// Redraws the visible cells so their marks match the rewritten list.
			wrapper.RefreshAllItems();
			RefreshCount ();
		}));


	}

	private void ChangeButtonImage(UIButton btn, bool on){
		UISprite imgBack = btn.transform.Find("bg").GetComponent<UISprite>();
		UISprite imgMark = btn.transform.Find("bg/icon").GetComponent<UISprite>();
		
		// Only the icon's visibility changes; the sprite name is set in OnItemRefresh.
		imgMark.gameObject.SetActive( on );
	}


	//****************
	// セルのクリック処理
	//****************
	private void ClickCompetition(GameObject objCell){
		string id = objCell.name.Replace ("cell_", string.Empty);
		// Toggles the tapped friend. Removing always succeeds and clears the all-select checkmark.
		// Adding happens only below the cap and for a friend in friendsList with ALLOWED_MSG;
		// otherwise nothing changes.
		bool isAlloewd = friendsAllowScoreList.Contains (id);
		if (isAlloewd) {
			// フレンド大会に参加しない
			friendsAllowScoreList.Remove (id);
			GameObject checker = btnAllSelect.transform.Find ("Checker").gameObject;
			checker.gameObject.SetActive (false);
			// Passes false when removing and true when adding, so the mark follows the new
			// membership.
			ChangeButtonImage(objCell.GetComponent<UIButton>(), !isAlloewd );
		} else {
			// フレンド大会に参加する
			if (friendsAllowScoreList.Count < MAX_COMPETITION_COUNT && friendsList.Exists (a => a.FacebookID == id && a.ALLOWED_MSG)) {
				friendsAllowScoreList.Add (id);
				ChangeButtonImage(objCell.GetComponent<UIButton>(), !isAlloewd );
			}
		}

		RefreshCount ();
	}

	// 参加希望数の更新
	private void RefreshCount(){
		// For example, 12 selected friends gives "12/50".
		string str = string.Format("{0}/{1}", friendsAllowScoreList.Count(), MAX_COMPETITION_COUNT);
		labelCount.text = str;
	}

	public void Release(){
		// Destroy is deferred to the end of the frame. OnDestroy then clears _instance, so the
		// next Instance access builds a new popup.
		Destroy (objPrefab);
		Destroy (this.gameObject);
		objPrefab = null;
	}

	//レベルアップベースの表示が足される前に消すために呼ぶ
	public void DisablePrefab(){
		// Guarded because it may run before Init has created the prefab or after Release.
		if (objPrefab != null) {
			objPrefab.SetActive( false );
		}
	}
		
}

internal class CELL_INFO {
	public UISprite sprCheckBack;
	public UISprite sprCheck;
	public UISprite sprIcon;
	public UISprite sprBack;
}
