/*
 * Builds the popup listing friends who have sent gifts and lets the player claim them all at once.
 * Init gathers friends with Gift above zero from myFriendDic (skipping ME) and from
 * myUnknownFriendDic. It then builds one cell per frame through the CreateScroll coroutine chain.
 * The OK ("Get") button sends a receive packet. CompletedServerResponse zeroes the gifts, empties
 * the list and grid, plays the ticket effect and updates money and quest state. _isOpenCompleted
 * blocks OK while cells are being built, and _IsWaitServerResponse blocks repeat sends until
 * CompletedServerResponse or ErrorServerResponse runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// フレンドギフト受け取りポップアップ
/// </summary>
public class FriendsGiftReceivePopup : MonoBehaviour {

	private static FriendsGiftReceivePopup _instance = null;
	/// <summary>
	/// Finds the component in the scene or creates a host GameObject for it, so the result is never
	/// null.
	/// </summary>
	public static FriendsGiftReceivePopup Instance {
		get{
			if (!_instance) {
				_instance = FindObjectOfType(typeof(FriendsGiftReceivePopup)) as FriendsGiftReceivePopup;
				if (!_instance) {
					GameObject go = new GameObject ("FriendsGiftReceivePopup");
					_instance = go.AddComponent(typeof(FriendsGiftReceivePopup)) as FriendsGiftReceivePopup;
				}
			}
			return _instance;
		}
	}
	/// <summary>
	/// Does not create an instance; a destroyed component also compares equal to null here.
	/// </summary>
	public static bool IsCreatedInstance(){
		if (_instance == null) {
			return false;
		} else {
			return true;
		}
	}

	private GameObject objPrefab;
	private GameObject objGiftReceiveCell;

	//****************************
	// リストビュー
	//****************************
	private bool _isOpenCompleted = false;		// dictionary構築完了
	private bool _IsWaitServerResponse = false;	// サーバのレスポンス待ち
	
	private UIScrollView			_ScrollView;
	private UIGrid              	_UIGrid;
	private UIPanel             	_ScrollViewUIPanel;

	private UIButton				btnOk;

	private List<FacebookFriend>	giftFriendsList = new List<FacebookFriend>();

	// スクロール構築時間短縮
	private int curCellCount = 0;
	/// <summary>
	/// Total cells to build; curCellCount is the index CreateScroll builds next.
	/// </summary>
	private int maxCellCount = 0;

	void OnDestroy(){
		_instance = null;
		objPrefab = null;
		objGiftReceiveCell = null;
	}



	/// <summary>
	/// True while a claim request is pending or while cells are still being built.
	/// </summary>
	public bool IsWait(){
		// サーバのレスポンス待ちと表示完了待ち
		if (_IsWaitServerResponse || !_isOpenCompleted) {
			return true;
		}
		return false;
	}

	public void Init(){
		_isOpenCompleted = true;

		CreatePopup ();


		_IsWaitServerResponse = false;

		// 受け取っていない仲間を探す
		foreach (KeyValuePair<string, FacebookFriend> pair in FacebookSDKManager.Instance.myFriendDic){

			if (pair.Value.ME) {
				continue;
			}

			if (pair.Value.Gift > 0) {
				giftFriendsList.Add (pair.Value);
			}
		}
		foreach (KeyValuePair<string, FacebookFriend> pair in FacebookSDKManager.Instance.myUnknownFriendDic){
			if (pair.Value.Gift > 0) {
				giftFriendsList.Add (pair.Value);
			}
		}




		objGiftReceiveCell = Resources.Load("Over100/SocialUI/FriendsGiftReceiveCell") as GameObject;


		// [workaround] 表示中に別シーンに飛ばされた対策
		// 表示が正常に戻るまでボタン操作を受け付けない

		curCellCount = 0;
		maxCellCount = giftFriendsList.Count;

		// 1以上、リスト作る
		if (maxCellCount > 0) {
			// Marked incomplete until the last cell is built, so ClickOk ignores taps during the
			// build.
			_isOpenCompleted = false;
			// Started by name, so CreateScroll can restart itself the same way for the next cell.
			StartCoroutine ("CreateScroll");
		} else {
			// ギフトリストがない場合
			ChangeOkBtnImage();
		}
	}





	public void Show(){
		objPrefab.SetActive (true);
	}
	public void Hide(){
		objPrefab.SetActive (false);
	}



	//****************
	// ポップアップ生成
	//****************
	private void CreatePopup(){
		objPrefab = Instantiate( Resources.Load ("Over100/SocialUI/FriendsGiftReceivePopup") ) as GameObject;
		objPrefab.transform.parent = FriendsPopupBase.Instance.widgetBg.transform;
		objPrefab.transform.localScale = new Vector3 (1, 1, 1);
		objPrefab.transform.localPosition = new Vector3 (0, 0, 0);
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton btn in buttons) {
			if (btn.name.Equals ("OkBtn")) {
				btnOk = btn;
				btnOk.onClick.Add (new EventDelegate (ClickOk));


				UILabel l = btn.transform.Find("Label").GetComponent<UILabel>();
				l.text = "Get";
			}
		}
	}


	/// <summary>
	/// The button is hidden whenever there is nothing to claim, both when the list starts empty and
	/// after a successful claim.
	/// </summary>
	private void ChangeOkBtnImage(){
		if (giftFriendsList.Count < 1) {
			btnOk.gameObject.SetActive (false);
		}else{
			btnOk.gameObject.SetActive (true);
		}
	}

	// スクロールの構築がフレームレートに依存しないように
	private IEnumerator CreateScroll() {
		bool load = CreateCell (curCellCount);
		// A bool is not a special yield instruction, so this just waits one frame and spreads cell
		// creation over frames.
		yield return load;

		// For example, with 3 gifts the cells at index 0, 1 and 2 are built on successive runs.
		// After index 2, the test 2 < 2 fails and the popup is marked complete.
		if (curCellCount < maxCellCount - 1) {
			++curCellCount;
			StartCoroutine ("CreateScroll");
		} else {
			_isOpenCompleted = true;
			ChangeOkBtnImage ();
		}
	}

	private bool CreateCell(int Index){
		if (Index >= giftFriendsList.Count) {
			return true;
		}
		// セルを生成しUIGridに突っ込む
		GameObject objCell = GameObject.Instantiate(objGiftReceiveCell) as GameObject;
		// The name holds the list index, not the FacebookID.
		objCell.name = "cell_" + Index;
		objCell.transform.parent =  _UIGrid.gameObject.transform;
		objCell.transform.localScale = new Vector3(1,1,1);
		FacebookFriend data =  giftFriendsList[Index];
		UITexture img = objCell.GetComponentInChildren<UITexture>();
		Photo photo = ( Photo )objCell.AddComponent( typeof( Photo ) );
		photo.SetInfoFromUrl (data.PictureUrl, img, LayerMask.NameToLayer ("NGUI"));
		
		UILabel[] labels = objCell.GetComponentsInChildren<UILabel>();
		foreach (UILabel item in labels) {
			if (item.name.Equals ("name")) {
				item.trueTypeFont = Config.Instance.FONT;
				item.text = data.UserName;
			} else if (item.name.Equals ("count")) {
				item.text = data.Gift.ToString ();
			}
		}
		
		// The layout is refreshed after every cell, so the grid grows visibly while the coroutine
		// runs.
		_UIGrid.Reposition();
		_ScrollViewUIPanel.Refresh();
		_ScrollView.ResetPosition();

		return true;
	}

	void ClickOk() {
		if(!_isOpenCompleted) {
			return;
		}
		if (_IsWaitServerResponse) {
			return;
		}
		// 受けとりパケットをサーバーに渡す
		_IsWaitServerResponse = true;
		// One packet claims every listed gift. The server answer comes back through
		// CompletedServerResponse or ErrorServerResponse, which clear the wait flag.
		FacebookSDKManager.Instance.SendRecvSocialGiftPacket ();
		Sound.Play (SND.SELECT_BT_SND, false, false);
	}



	public void CompletedServerResponse(int add_ticket){
		_IsWaitServerResponse = false;

		foreach (FacebookFriend friend in giftFriendsList) {
			if( FacebookSDKManager.Instance.myFriendDic.ContainsKey( friend.FacebookID ) ){
				// A friend may sit in either dictionary, so both are checked and zeroed.
				FacebookSDKManager.Instance.myFriendDic[friend.FacebookID].Gift = 0;
			}
			if( FacebookSDKManager.Instance.myUnknownFriendDic.ContainsKey( friend.FacebookID ) ){
				FacebookSDKManager.Instance.myUnknownFriendDic[friend.FacebookID].Gift = 0;
			}
		}
		giftFriendsList.Clear ();
		ChangeOkBtnImage();

		// Clear items
		List<Transform> currentChildren = _UIGrid.GetChildList();
		for (int i=0; i<currentChildren.Count; i++)
		{
			Transform child = currentChildren[i];
			Destroy(child.gameObject);
		}

		// Destroy only takes effect at the end of the frame, so detaching removes the children
		// from the grid immediately.
		_UIGrid.transform.DetachChildren();
		
		// チケット取得エフェクト
		Vector3 pos = btnOk.gameObject.transform.localPosition;
		// The ticket effect starts at the OK button's local position; add_ticket is also added to
		// guest quest GQ_1002 below.
		GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Ticket, add_ticket, pos, null);

		if( WorldMenuUI.IsCreatedInstance() ){
			WorldMenuUI.Instance.CheckNewMark();
		}

		UserMoneyUI.Instance.UpdateUserMoney(true);

		//クエストチケット加算
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1002,add_ticket);
		//クエストに使うチケット取得量を送る
		WorldManager.Instance.SendQuestPacket(true);
	}

	/// <summary>
	/// Clears the wait flag so OK works again; gifts and cells stay as they were, so the claim can
	/// be retried.
	/// </summary>
	public void ErrorServerResponse(){
		_IsWaitServerResponse = false;
	}



	public void Release(){
		Destroy (objPrefab);
		Destroy (this.gameObject);
		// Updates WorldMenuUI's new-gift mark only when that menu already exists.
		if( WorldMenuUI.IsCreatedInstance() ){
			WorldMenuUI.Instance.CheckNewMark();
		}
	}

}
