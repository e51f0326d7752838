/*
 * Builds a horizontally scrolling friend ranking under a given parent. Init stores the parent and
 * position, CreatePopup instantiates the frame and finds the explanation label and the two arrow
 * sprites, and CreateRankScroll fills the grid with one cell per ranked player. When the Facebook
 * login flag is false, only the login message is shown, and no cells, scroll view references or
 * drag handler are set up. After each drag, OnDragFinished shows or hides the arrows according to
 * the panel's constrain offset. The Instance getter creates a host object on demand, while
 * IsCreatedInstance only reports whether one exists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UserRankScrollView : MonoBehaviour {

	//Prefab
	private GameObject objPrefab;
	//UIScrollView
	private UIScrollView _UIScrollView;
	//UIGrid
	private UIGrid _UIGrid;
	//UIPanel
	private UIPanel _UIPanel;
	//button
	private UISprite sprLeftArrow;
	private UISprite sprRightArrow;

	private UILabel labelExplain;

	private Transform _ParentTranform;
	private Vector3 vecLocalPosition;

	//シングルトン
	private static UserRankScrollView _instance = null;
	public static UserRankScrollView Instance{
		get{
			// A destroyed instance counts as false here, so it is found again or recreated.
			if( _instance == false){
				_instance = (UserRankScrollView)FindObjectOfType(typeof(UserRankScrollView));
				if( _instance == false ){
					GameObject obj = new GameObject("UserRankScrollView");
					_instance = obj.AddComponent(typeof(UserRankScrollView)) as UserRankScrollView;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this never creates an object, so callers can test for an existing view
	/// without making one.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null) {
			return false;
		}
		return true;
	}

	void OnDestroy(){
		_instance = null;
		objPrefab = null;
	}

	public void Init(Transform Parent, Vector3 LocalPosition){
		_ParentTranform = Parent;
		vecLocalPosition = LocalPosition;

		CreatePopup();
		if (FacebookSDKManager.Instance.Login == false) {
			sprLeftArrow.enabled = false;
			sprRightArrow.enabled = false;
			labelExplain.text = Extern.GetMsg( "LET_IS_LOGIN");
			return;
		}
		CreateRankScroll ();
	}
	
	void CreatePopup(){
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/UserRankScrollView")) as GameObject;
		GameObject objUIRoot = GameObject.Find ("UI Root");

		// Parenting keeps the world scale, so the scale and the local position are applied after
		// the parent is set.
		objPrefab.transform.parent = _ParentTranform;
		objPrefab.transform.localScale = new Vector3(1,1,1);
		objPrefab.transform.localPosition = vecLocalPosition;

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();	//すべての子オブジェクトのUILabel取得
		foreach(UILabel label in labels){
			if( label.name.Equals( "Explain")){
				label.trueTypeFont = Config.Instance.FONT;
				labelExplain = label; 
				labelExplain.text = string.Empty;
			}
		}
		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites) {
			if( sprite.name.Equals( "LeftArrow")){
				sprLeftArrow = sprite;
			}else if( sprite.name.Equals( "RightArrow")){
				sprRightArrow = sprite;
			}
		}
	}

	//スクロールビューを作る
	void CreateRankScroll(){
		//フレンド情報を取得
		List<FacebookFriend> lstFriend = GameExtern.Instance.m_FaceBookFriend.GetFriendScore( GameExtern.Instance.AreaItem, GameExtern.Instance.m_GameMode == GameMode.MASTER ? GameExtern.Instance.MasterStage : GameExtern.Instance.NormalStage );

		//一度登録されたフレンドは表示しない
		List<FacebookFriend> lstFilter = new List<FacebookFriend>();
		// Keeps the player's own entry and friends in the allowed-score list, and drops later
		// entries that repeat a FacebookID, so the first occurrence keeps its place and its rank.
		lstFriend.ForEach(delegate(FacebookFriend _) {
			if( _.ME || FacebookSDKManager.Instance.friendsAllowScoreList.Contains(_.FacebookID)){ //フレンドに入っているユーザ
				if( lstFilter.Find (dd=>dd.FacebookID == _.FacebookID) == null ){	//リストに入っていなければ
					lstFilter.Add( _ );
				}
			}
		});

		//スコアリングビューの作成
		_UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = objPrefab.GetComponentInChildren<UIGrid>();
		_UIPanel = _UIScrollView.gameObject.GetComponent<UIPanel>();

		{
			int i;
			int imax = lstFilter.Count;
			FacebookFriend FBF;
			// Rank is the list position plus one. Only the first cell gets the rank_1_bg
			// background, and the player's own cell swaps its sprite to "p_me".
			for( i=0; i<imax; ++i ){
				FBF = lstFilter[ i];
				GameObject obj = Instantiate(Resources.Load("Over100/StageUI/UserRankCell")) as GameObject;
				obj.name = "cell_" + i;
				obj.transform.parent = _UIGrid.gameObject.transform;
				obj.transform.localScale = new Vector3(1,1,1);

				if( FBF.ME){
					UISprite sprite = obj.GetComponent<UISprite>();
					sprite.spriteName = "p_me";
					sprite.MakePixelPerfect();
				}else{
				}


				if( i == 0 ){
					obj.transform.Find("rank_1_bg").gameObject.SetActive(true);
					obj.transform.Find("rank_bg").gameObject.SetActive(false);
				}else{
					obj.transform.Find("rank_1_bg").gameObject.SetActive(false);
					obj.transform.Find("rank_bg").gameObject.SetActive(true);
				}

				UILabel[] labels = obj.GetComponentsInChildren<UILabel>();	//すべての子オブジェクトのUILabel取得
				foreach(UILabel label in labels){
					if( label.name.Equals("ranking")){
						label.text = (i+1).ToString();
					}else if( label.name.Equals("name")){
						label.trueTypeFont = Config.Instance.FONT;
						label.text = FBF.UserName;
					}else if( label.name.Equals("score")){
						label.trueTypeFont = Config.Instance.FONT;
						
						// Game modes other than NORMAL and MASTER leave the score label with the
						// prefab's text.
						switch( GameExtern.Instance.m_GameMode ){
						case GameMode.NORMAL:
							label.text = Extern.GetByTheThousands( FBF.GetScore( GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage));
							break;	
						case GameMode.MASTER:
							label.text = Extern.GetByTheThousands( FBF.GetScore( GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage));
							break;
						}
					}
				}
				
				//写真
				UITexture texture = obj.GetComponentInChildren<UITexture>();
				// Each cell gets its own Photo component, which is given the friend's picture URL,
				// the cell's texture and the NGUI layer.
				Photo photo = (Photo)obj.AddComponent(typeof(Photo));
				photo.SetInfoFromUrl ( FBF.PictureUrl, texture, LayerMask.NameToLayer ("NGUI"));
				
			}
		}

		// Cells are laid out only once all of them are added, and the panel refresh follows so the
		// scroll bounds include them.
		_UIGrid.Reposition();
		_UIPanel.Refresh();

		_UIScrollView.onDragFinished = OnDragFinished;

		sprLeftArrow.enabled = false;
		sprRightArrow.enabled = false;
		// The right arrow starts visible only with more than four cells: five friends show it,
		// four do not.
		if( _UIGrid.GetChildList().Count > 4){
			sprRightArrow.enabled = true;
		}
	}

	private void OnDragFinished(){
		sprLeftArrow.enabled = true;
		sprRightArrow.enabled = true;
		// A positive x offset hides the right arrow, a negative one hides the left, and zero
		// leaves both shown.
		Vector3 vecConstrainOffset = _UIPanel.CalculateConstrainOffset(_UIScrollView.bounds.min, _UIScrollView.bounds.max);
		if( vecConstrainOffset.x > 0 ){
			sprRightArrow.enabled = false;
		}else if( vecConstrainOffset.x < 0 ){
			sprLeftArrow.enabled = false;
		}
	}

	//削除
	public void Release() {
		Destroy (objPrefab);
		Destroy (gameObject);
	}
}
