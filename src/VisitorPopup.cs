/*
 * Shows a gallery of visitor characters: a scroll strip of selectable cells, plus the selected
 * visitor's name, texts and animated figure. Init gathers the visitors through SetVisitorData,
 * builds the frame in CreatePopup, then starts the CreateScroll coroutine, which adds one cell per
 * frame through CreateCell. The first cell selects itself. Any cell click runs ClickVisitor, which
 * moves the selection arrow, restyles the old and new cells and replaces the spawned figure. The
 * action buttons call ClickAction to play a Spine animation once, and EndAction returns the figure
 * to a looping idle. The figure in objVisitor is destroyed on reselection, in Release and in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class VisitorPopup : MonoBehaviour {
	//シングルトン
	private static VisitorPopup _instance = null;
	public static VisitorPopup Instance{
		get{
			if( _instance == false){
				_instance = (VisitorPopup)FindObjectOfType(typeof(VisitorPopup));
				if( _instance == false ){
					GameObject obj = new GameObject("VisitorPopup");
					_instance = obj.AddComponent(typeof(VisitorPopup)) as VisitorPopup;
				}
			}
			return _instance;
		}
	}
	
	void OnDestroy(){
		// The spawned figure is parented under objPrefab rather than this host, so it is destroyed
		// explicitly here.
		if (objVisitor != null) {
			Destroy( objVisitor);
		}
		_instance = null;
		objPrefab = null;
		
		objVisitor = null;
		objVisitorCell = null;
	}
	
	//表示非表示  
	public static bool IsCreatedInstance(){
		if (_instance == null) {
			return false;
		}
		return true;
	}

	//Prefabs
	private GameObject objPrefab;
	private GameObject objVisitor;

	/// <summary>
	/// Indexed by the number after "ActionBtn_" in each button name, so the buttons must be
	/// numbered 0 to 3.
	/// </summary>
	private UIButton[] btnAction = new UIButton[4];

	private UISprite sprMentBack;

	//animation

	private TweenAlpha taMentBack;
	private TweenScale tsMentBack;

	//position

	private UIPanel _UIPanel;
	private UIWidget widgetBg;
	private UIScrollView _UIScrollView;
	private UIGrid _UIGrid;
	private UIPanel _ScrollViewUIPanel;
	private UILabel labelVisitorName;
	private UILabel labelVisitorExplain;
	private UILabel labelVisitorMent;
	private Vector3 selectedVisitorPos;
	private string curSelectID;
	/// <summary>
	/// curSelectID holds the GuestItems name of the shown visitor and is compared against later
	/// clicks.
	/// </summary>
	int curSelectedIndex = 0;

	private float showMentTime;

	private List<GuestStruct> cellVisitorList = new List<GuestStruct>();
	private GameObject objVisitorCell;

	private GameObject spriteSelectArrow;

	private const float cellDefaultAlpha = 0.5f;
	private const float cellFocusAlpha = 1.0f;
	/// <summary>
	/// Unfocused cells are drawn at 130x130 with half alpha, and the selected cell at 150x150 with
	/// full alpha.
	/// </summary>
	private Vector2 cellDefaultSize = new Vector2(130, 130);
	private Vector2 cellFocusSize = new Vector2(150, 150);

	/// <summary>
	/// curCellCount is the index of the next cell that CreateScroll builds, and maxCellCount is the
	/// visitor count fixed in Init.
	/// </summary>
	int curCellCount = 0;
	int maxCellCount = 0;

	public GameObject Init(Transform ScenarioPanel) {
		SetVisitorData();
		CreatePopup();

		objPrefab.transform.parent = ScenarioPanel;
		objPrefab.transform.localScale = new Vector3( 1, 1, 1);

		// The cell prefab is loaded before the coroutine starts because CreateCell clones it.
		objVisitorCell = MyAssetBundle.LoadPrefab("secnario", "VisitorCell");

		curCellCount = 0;
		maxCellCount = cellVisitorList.Count;

		StartCoroutine("CreateScroll");

		return gameObject;
	}

	public void Show()
	{
		objPrefab.SetActive (true);
	}

	public void Hide()
	{
		objPrefab.SetActive (false);
	}
	
	void CreatePopup(){
		objPrefab = Instantiate(MyAssetBundle.LoadPrefab("secnario", "VisitorPopup")) as GameObject;

		GameObject objUIRoot = GameObject.Find ("UI Root");
		
		objPrefab.transform.parent = objUIRoot.transform;
		objPrefab.transform.localScale = new Vector3( 1, 1, 1);
		objPrefab.transform.localPosition = new Vector3( 0, -110, 0);

		_UIPanel = objPrefab.GetComponent<UIPanel>();

		_UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _UIScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();	//すべての子オブジェクトのUIButton取得
		foreach(UIButton button in buttons){
			if( button.name.Equals( "VisitorBack")){
				button.onClick.Add( new EventDelegate(ClickVisitorBack));
			}else if( button.name.Contains( "ActionBtn_")){

				int nNo = System.Convert.ToInt32( button.name.Replace( "ActionBtn_", string.Empty));
				btnAction[nNo] = button;
				
				// Each action button passes its own GameObject to ClickAction, which reads the
				// same name suffix to pick an animation.
				EventDelegate TmpDelegate = new EventDelegate( this, "ClickAction");
				TmpDelegate.parameters[0] = new EventDelegate.Parameter();
				TmpDelegate.parameters[0].obj = button.gameObject;
				TmpDelegate.parameters[0].expectedType = typeof(GameObject);
				
				EventDelegate.Add(button.onClick, TmpDelegate);
			}
		}

		UISprite[] theSprites = objPrefab.GetComponentsInChildren<UISprite>();	//すべての子オブジェクトのUISprite取得
		foreach(UISprite sprite in theSprites){
			if( sprite.name.Equals( "MentBack")){
				sprMentBack = sprite;
				taMentBack = sprMentBack.gameObject.GetComponent<TweenAlpha>();
				tsMentBack = sprMentBack.gameObject.GetComponent<TweenScale>();
			}
			else if( sprite.name.Equals( "VisitorTitle")){
				sprite.spriteName = "title_visitor_1_en";
			}
		}
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();	//すべての子オブジェクトのUILabel取得
		foreach(UILabel label in labels){
			if( label.name.Equals( "Name")){
				label.trueTypeFont = Config.Instance.FONT;
				labelVisitorName = label;	
			}else if( label.name.Equals( "Explain")){
				label.trueTypeFont = Config.Instance.FONT;
				labelVisitorExplain = label;
			}else if( label.name.Equals( "VisitorMent")){
				label.trueTypeFont = Config.Instance.FONT;
				labelVisitorMent = label;
			}
		}
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();	//すべての子オブジェクトのUIWidget取得
		foreach(UIWidget widget in widgets){
	
			//来客の表示位置
			if( widget.name.Equals("VisitorPos")){
				// The selected visitor's figure is later placed at this widget's local position.
				selectedVisitorPos = widget.transform.localPosition;
			}
		}

		// The arrow starts under the Panel child, and ClickVisitor moves it into the selected
		// cell.
		spriteSelectArrow = objPrefab.transform.Find ("Panel/SpriteSelectArrow").gameObject;
		spriteSelectArrow.gameObject.SetActive (true);

	}

	private IEnumerator CreateScroll()
	{
		ScenarioPopup.Instance.AssetLoading ();

		bool load = CreateCell (curCellCount);
		// Yielding a plain value makes Unity resume the coroutine on the next frame, so one cell
		// is built per frame.
		yield return load;


		//カウンターが最大値未満のとき値を１増やして次を作る
		if (curCellCount < maxCellCount - 1) {
			curCellCount++;
			StartCoroutine("CreateScroll");
		}

		ScenarioPopup.Instance.DeleteAssetLoading();
	}

	//スクロールビューを作る
	bool CreateCell(int Index){
		// With no visitors, index 0 returns here at once and no cell is made.
		if (Index >= cellVisitorList.Count) {
			//画面外の場合何もしない
			return true;
		}
		
		GuestStruct item = cellVisitorList [Index];
		
		GameObject obj = Instantiate(objVisitorCell) as GameObject;
		// The cell name carries the visitor ID, which ClickVisitor strips back out to find the
		// GuestItems value.
		obj.name = "cell_" + item.ID;
		obj.transform.parent = _UIGrid.gameObject.transform;
		obj.transform.localScale = new Vector3(1,1,1);

		UISprite sprite = obj.transform.Find( "SpriteVisitor").GetComponent<UISprite>();
		sprite.spriteName = item.ID.ToString();
		sprite.alpha = cellDefaultAlpha;

		UIButton button = obj.GetComponent<UIButton>();
		EventDelegate TmpDelegate = new EventDelegate( this, "ClickVisitor");
		TmpDelegate.parameters[0] = new EventDelegate.Parameter();
		TmpDelegate.parameters[0].obj = obj;
		TmpDelegate.parameters[0].expectedType = typeof(GameObject);
		
		EventDelegate.Add(button.onClick, TmpDelegate);
		
		// The grid is laid out again after each cell, so the strip grows as cells arrive.
		_UIGrid.Reposition();
		_ScrollViewUIPanel.Refresh();

		if (Index == 0) {
			//一番左の来客者を表示
			ClickVisitor( obj);
		}

		return true;
	}

	void SetVisitorData(){
		// Skips the zero value, values at or past END and visitors flagged as scenario ones. The
		// remaining visitors keep the enum's order in the strip.
		foreach (GuestItems item in System.Enum.GetValues(typeof(GuestItems))) {
			if( item == 0){
				continue;
			}
			if( item >= GuestItems.END){
				continue;
			}
			//ベニーは出さない
			if( item == GuestItems.C_1014){
				continue;
			}
			GuestStruct guestStruct = JsonParse.Instance.GetItemInfo(item);
			
			if (guestStruct.IsScenario) {
				continue;
			}

			cellVisitorList.Add(guestStruct);
		}
	}

	void ClickVisitor(GameObject cellObj){

		// Re-clicking the selected cell does nothing, and names that are not GuestItems members
		// are ignored.
		string id = cellObj.name.Replace("cell_", string.Empty);

		if (id.Equals (curSelectID)) {
			return;
		}

		if (System.Enum.IsDefined (typeof(GuestItems), id) == false) {
			return;
		}

		// Only when the arrow already sits in a cell is that previous cell shrunk and dimmed back
		// to the default look.
		if (spriteSelectArrow.transform.parent.name.Contains ("cell_")) {
			UISprite sprite = spriteSelectArrow.transform.parent.Find( "SpriteVisitor").GetComponent<UISprite>();
			sprite.width = (int)cellDefaultSize.x;
			sprite.height = (int)cellDefaultSize.y;
			sprite.alpha = cellDefaultAlpha;
				
		}
		spriteSelectArrow.transform.parent = cellObj.transform;
		spriteSelectArrow.transform.localPosition = Vector3.up * 80;

		UISprite spriteVisitor = cellObj.transform.Find("SpriteVisitor").GetComponent<UISprite>();
		spriteVisitor.alpha = cellFocusAlpha;
		spriteVisitor.width = (int)cellFocusSize.x;
		spriteVisitor.height = (int)cellFocusSize.y;

		// NGUI is told that the arrow's parent changed, so its widgets update for the new cell.
		NGUITools.MarkParentAsChanged(spriteSelectArrow);
		
		if (objVisitor != null) {
			Destroy( objVisitor);
			objVisitor = null;
		}
		curSelectID = id;
		
		GuestItems gi = (GuestItems)System.Enum.Parse (typeof(GuestItems), id);
		GuestStruct guestStruct= JsonParse.Instance.GetItemInfo (gi);
		
		//来客者のデータを設定
		labelVisitorName.text = guestStruct.Name;
		labelVisitorExplain.text = guestStruct.Description1;
		labelVisitorMent.text = guestStruct.Description2;
		
		//来客者を表示
		objVisitor = Instantiate(Resources.Load("Customer/" + guestStruct.ID + "_Prefab")) as GameObject;
		
		//来客者のスケールを合わせる 
		objVisitor.transform.parent = objPrefab.transform;
		objVisitor.gameObject.layer = objPrefab.layer;

		//来客者のスプライトを表示優先順位を変更
		MeshRenderer[] VisitorRenderers = objVisitor.GetComponentsInChildren<MeshRenderer> ();
		foreach (MeshRenderer rendererVisitor in VisitorRenderers) {	
			// Puts the figure's meshes two sorting steps above the popup panel, so they draw over
			// it.
			rendererVisitor.sortingOrder = _UIPanel.sortingOrder + 2;
		}
		objVisitor.transform.localScale = new Vector3(1.1f,1.1f,1.1f);
		objVisitor.transform.localPosition = selectedVisitorPos;
		
		// A null button gives action -1, which plays the default "wait_0" once as the entry
		// animation.
		ClickAction (null);


		//MENUに戻らずそのままにします
		ClickVisitorBack ();

		//効果音
		Sound.Play( SND.SELECT_BT_SND);
	}
	
	void ClickVisitorBack(){
	}

	///来客者のActionをする
	void ClickAction(GameObject objButton){
		// ActionBtn_0 to ActionBtn_3 map to wait_1, good, star2 and angry, and any other number
		// falls to wait_0.
		int nActionNo;
		if( objButton == null) {
			nActionNo = -1;
		} else {
			nActionNo = System.Convert.ToInt32( objButton.name.Replace( "ActionBtn_", string.Empty));
		}

		int SkelCount = 0;
		Spine.Unity.SkeletonAnimation[] theSprites = objVisitor.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>();
		foreach (Spine.Unity.SkeletonAnimation skelAnimation in theSprites) {
			skelAnimation.gameObject.layer = objVisitor.layer;
			skelAnimation.skeleton.SetToSetupPose();
			skelAnimation.state.ClearTrack(0);
			switch (nActionNo) {
					case 0:
						skelAnimation.state.SetAnimation( 0, "wait_1", false);
						break;
					case 1:
						skelAnimation.state.SetAnimation( 0, "good", false);
						break;
					case 2:
						skelAnimation.state.SetAnimation( 0, "star2", false);
						break;
					case 3:
						skelAnimation.state.SetAnimation( 0, "angry", false);
						break;
					default:
						skelAnimation.state.SetAnimation( 0, "wait_0", false);
						break;
			}
		
			// Only the first skeleton gets the Complete handler, so one finished track triggers
			// EndAction, which then resets every skeleton of the figure.
			if(SkelCount == 0){
				skelAnimation.state.Complete += new Spine.AnimationState.CompleteDelegate( EndAction);
			}
			SkelCount ++;
		}

	}

	///アクション終了
	void EndAction( Spine.AnimationState state, int trackIndex, int loopCount){
		Spine.Unity.SkeletonAnimation[] skelAnimations = objVisitor.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>();
		foreach( Spine.Unity.SkeletonAnimation skelAnimation in skelAnimations){
			skelAnimation.gameObject.layer = objVisitor.layer;
			skelAnimation.skeleton.SetToSetupPose();
			skelAnimation.state.ClearTrack(0);
			// The loop flag keeps the figure idling until the next action.
			skelAnimation.state.SetAnimation( 0, "wait_0", true);
		}
	}
	
	//削除
	public void Release() {
		// Release destroys the figure, the frame and the host, and OnDestroy then clears the
		// static reference.
		if (objVisitor != null) {
			Destroy( objVisitor);
		}
		
		Destroy (objPrefab);
		Destroy (gameObject);
	}
}
