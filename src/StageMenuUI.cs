/*
 * Builds and runs the stage screen's menu. Init instantiates three NGUI prefabs (center, left and
 * right) under the "UI Root" object, wires each named button to a click handler, and caches the
 * buttons, labels and sprites it later changes. Each frame, Update moves the kitchen and interior
 * buttons around small ellipses and points a line sprite at each of them. The center part shows
 * upgrade completion percentages and a new-upgrade icon, computed from item data in JsonParse and
 * owned levels in ModelManager. The left part tracks the game mode and the master-mode reset
 * button and its price; click handlers open popups, switch modes, leave the scene or send a reset
 * request whose reply refreshes that button.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;


public class StageMenuUI : MonoBehaviour {

	/// <summary>
	/// Cached singleton; OnDestroy sets it back to null so the next Instance access searches again.
	/// </summary>
	private static StageMenuUI _instance = null;
	

	
	/// <summary>
	/// Reports whether an instance is cached, without the find-or-create side effect of Instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(null == _instance)
			return false;
		return true;
	}
	void OnDestroy()
	{
		_instance = null; 

		objLeftPrefab = null; 
		objRightPrefab = null; 
		objCenterPrefab = null; 
	}	

	public static StageMenuUI Instance {
		get {
			// The comparison uses UnityEngine.Object's bool conversion, so a destroyed but still
			// referenced component also counts as missing; a scene search is tried before creating
			// a new GameObject with this component.
			if(false == _instance)
			{
				_instance = FindObjectOfType(typeof(StageMenuUI)) as StageMenuUI;
				if(false == _instance)
				{
					GameObject obj = new GameObject("StageMenuUI");
					// A component created here has not had Init called, so its buttons stay null
					// and Update does nothing until Init runs.
					_instance = obj.AddComponent(typeof(StageMenuUI)) as StageMenuUI;
				}
			}
			return _instance;
		}
	}


	// 프리팹 게임오브젝트
	GameObject objLeftPrefab;
	GameObject objRightPrefab;
	GameObject objCenterPrefab;

	// UIButton
	UIButton btnKitchen;
	UIButton btnInterior;
	UIButton btnSpecialStore;
	UIButton btnInfo;
	UIButton btnMode;
	UIButton btnReset;

	// Label
	UILabel labelResetCount;
	UILabel labelKitchenPer;
	UILabel labelInteriorPer;

	GameObject objKitchenNewIcon;

	// SPRITE
	UISprite[] sprGameMode = new UISprite[2];
	/// <summary>
	/// Index 0 is the front face of the mode button and shows the current mode; index 1 is the back
	/// face and shows the other mode, as set in SetGameModeInfo.
	/// </summary>
	UILabel[] labelGameMode = new UILabel[2];

	// 주방, 인테리어 라인
	UISprite sprKitchenLine;
	UISprite sprInteriorLine;

	UISprite sprInfoName;

	// Spine Animation
	Spine.Unity.SkeletonAnimation skaniSpecialStoreBtn;

	// 각도
	float kitchenMoveAngle;
	/// <summary>
	/// Current angles in degrees of the two buttons on their ellipses; the Move methods advance
	/// them every frame and wrap them back to 0 after 360.
	/// </summary>
	float interiorMoveAngle;
	
	// 원래 위치
	Vector3 originInteriorPos;

	/// <summary>
	/// Button positions captured in InitCenterUI; the ellipses are centered on these fixed points,
	/// so the buttons do not drift over time.
	/// </summary>
	Vector3 originKitchenPos;

	// 업그레이드 버튼 높이
	int upgradeButtonHeight;

	/// <summary>
	/// Set by the first accepted exit click so that later clicks do not start a second scene
	/// change.
	/// </summary>
	private bool m_bRunDestory = false;

	private GameObject m_objVisitorNewMark;
	void Update()
	{
		// Both blocks run only after InitCenterUI has found the buttons; the line sprites are
		// expected to be found along with them.
		if(btnKitchen!=null)
		{
			// The Move helper returns this frame's position and also advances the angle, so it
			// must be called once per frame per button.
			Vector3 kitchenPos = GetKitchenMovePos(originKitchenPos);
			btnKitchen.gameObject.transform.localPosition = kitchenPos;

			// The line's local position is its fixed end; the angle from that end to the button,
			// in degrees, turns the line to point at the button.
			float angle = GetAngle(sprKitchenLine.transform.localPosition.x, sprKitchenLine.transform.localPosition.y, 
			                       kitchenPos.x, kitchenPos.y);

			sprKitchenLine.transform.rotation= Quaternion.Euler(0, 0, angle);
			
			float distance = GetDistance(sprKitchenLine.transform.localPosition.x, sprKitchenLine.transform.localPosition.y, 
			                             kitchenPos.x, kitchenPos.y);
			
			// Subtracting half the kitchen button's sprite height stops the line at the button's
			// edge instead of its center. With a distance of 120.7 and a height of 81, the width
			// is 120 - 40 = 80, since both the cast and the integer halving truncate.
			sprKitchenLine.width = (int)distance-(upgradeButtonHeight/2);
		}
		
		if(btnInterior!=null)
		{
			// Same steps as the kitchen block, with the interior's own ellipse and angle; the
			// button height measured from the kitchen button is reused for this line.
			Vector3 interiorPos = GetInteriorMovePos(originInteriorPos);
			btnInterior.gameObject.transform.localPosition = interiorPos;
			
			float angle = GetAngle(sprInteriorLine.transform.localPosition.x, sprInteriorLine.transform.localPosition.y, 
			                       interiorPos.x, interiorPos.y);
			
			sprInteriorLine.transform.rotation= Quaternion.Euler(0, 0, angle);
			
			float distance = GetDistance(sprInteriorLine.transform.localPosition.x, sprInteriorLine.transform.localPosition.y, 
			                             interiorPos.x, interiorPos.y);
			// 높이/2 는 버튼의 센터이므로 버튼의 반지름 만큼을 빼준다.
			sprInteriorLine.width = (int)distance-(upgradeButtonHeight/2);
		}
	}




	/// <summary>
	/// Returns the direction from (x1, y1) to (x2, y2) in degrees, from -180 to 180 as given by
	/// Atan2; 57.29578 is degrees per radian. For (0,0) to (0,10), Atan2(10, 0) is π/2, which gives
	/// 90.
	/// </summary>
	public float GetAngle(float x1, float y1, float x2, float y2)
	{
		float dx = x2-x1;
		float dy = y2-y1;
		
		float rad = Mathf.Atan2(dy, dx);
		float ang = 57.29578F*rad;
		
		return ang;
	}

	/// <summary>
	/// Euclidean distance; (0,0) to (30,40) gives sqrt(900 + 1600) = 50.
	/// </summary>
	public float GetDistance(float x1, float y1, float x2, float y2)
	{
		float dx = x2-x1;
		float dy = y2-y1;
		return Mathf.Sqrt(Mathf.Pow(dx, 2.0F)+Mathf.Pow(dy, 2.0F));
		
	}


	/// <summary>
	/// 스테이지 메뉴 UI를 초기화합니다.
	/// </summary>
	public void Init()
	{
		// InitLeftUI must run before anything calls SetGameModeInfo, UpdateResetButton or
		// RefreshVisitorNewMark, because those use the fields it assigns.
		InitCenterUI();
		InitLeftUI();
		InitRightUI();
	}


	/// <summary>
	/// Container 안에 들어가는 CenterUI를 초기화합니다.
	/// </summary>
	void InitCenterUI()
	{
		objCenterPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuCenter")) as GameObject;
		GameObject parentObj = GameObject.Find("UI Root");
		// Assigning the parent keeps the world transform, which can change the local scale, so the
		// scale is reset to 1 afterward.
		objCenterPrefab.transform.parent = parentObj.transform;
		objCenterPrefab.transform.localScale = new Vector3 (1, 1, 1);

		UIButton[] buttons = objCenterPrefab.GetComponentsInChildren<UIButton>(); 

		// Buttons are matched by GameObject name; if a prefab name differs from these strings, the
		// matching field stays null.
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("KitchenBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickKitchen));
				btnKitchen = button;
				originKitchenPos = btnKitchen.gameObject.transform.localPosition;

				// The kitchen button's sprite height is used as the button diameter for both
				// connecting lines.
				upgradeButtonHeight = btnKitchen.GetComponent<UISprite>().height;

				UILabel labelName = button.transform.Find("Label_name").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT5");
			}
			else if(button.name.Equals("InteriorBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickInterior));
				btnInterior = button;
				originInteriorPos = btnInterior.gameObject.transform.localPosition;
				
				UILabel labelName = button.transform.Find("Label_name").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT6");
			}
		}

		UILabel[] labels = objCenterPrefab.GetComponentsInChildren<UILabel>();

		foreach(UILabel label in labels)
		{
			if(label.name.Equals("KitchenPer"))
			{
				// Left empty until SetKitchenPercent and SetInteriorPercent fill it below.
				label.text = string.Empty;
				labelKitchenPer = label;
			}
			else if(label.name.Equals("InteriorPer"))
			{
				label.text = string.Empty;
				labelInteriorPer = label;
			}
		}

		objKitchenNewIcon = objCenterPrefab.transform.Find ("Container/KitchenBtn/KitchenNewIcon").gameObject;
		objKitchenNewIcon.gameObject.SetActive (false);

		// The last stage at which the upgrade screen was viewed for this area, read from a JSON
		// object keyed by the area's name string; it is the lower bound passed to
		// IsNewMark_Kitchen.
		int subStagelookStage = ((JSONNode)Config.Instance.m_UpgradeLookStage)[GameExtern.Instance.AreaItem.ToString()].AsInt;
		if (IsNewMark_Kitchen (subStagelookStage)) {
			objKitchenNewIcon.gameObject.SetActive(true);
		}

		UISprite[] sprites = objCenterPrefab.GetComponentsInChildren<UISprite>();

		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("KitchenLine"))
			{
				sprKitchenLine = sprite;
			}
			else if(sprite.name.Equals("InteriorLine"))
			{
				sprInteriorLine = sprite;
			}
		}

		// These write to labelKitchenPer and labelInteriorPer, so they run after the label search.
		SetKitchenPercent();
		SetInteriorPercent();

		// 시작 각도
		kitchenMoveAngle = 0.0F;
		// Starting 180 degrees apart puts the interior button on the left of its ellipse while the
		// kitchen button starts on the right, so the two move out of step.
		interiorMoveAngle = 180.0F;
	}


	/// <summary>
	/// Returns a point on an ellipse around Pos, with a horizontal radius of 50 and a vertical
	/// radius of 30, at the current angle; 0.017453292 converts degrees to radians. At angle 90 the
	/// result is Pos plus (0, 30). The angle then advances by one full turn every 13 seconds.
	/// </summary>
	Vector3 GetKitchenMovePos(Vector3 Pos)
	{
		Vector3 destPos = Pos;
		float distance = 50.0F;
		float width = 30.0F;

		destPos.x = destPos.x + (Mathf.Cos((0.017453292F)*kitchenMoveAngle)*distance);
		destPos.y = destPos.y + (Mathf.Sin((0.017453292F)*kitchenMoveAngle)*width);

		// 한바퀴가 도는데 몇초가 걸릴지
		float timePerDegree = (360.0F*Time.deltaTime)/13.0F;
		kitchenMoveAngle += timePerDegree;

		// Resetting to 0 instead of subtracting 360 drops the small overshoot past a full turn.
		if(kitchenMoveAngle > 360.0F)
			kitchenMoveAngle = 0.0F;	

		return destPos;
	}
	
	/// <summary>
	/// Same motion on a 60 by 10 ellipse, with one turn every 15 seconds.
	/// </summary>
	Vector3 GetInteriorMovePos(Vector3 Pos)
	{
		Vector3 destPos = Pos;
		float distance = 60.0F;
		float width = 10.0F;
		
		destPos.x = destPos.x + (Mathf.Cos((0.017453292F)*interiorMoveAngle)*distance);
		destPos.y = destPos.y + (Mathf.Sin((0.017453292F)*interiorMoveAngle)*width);
		
		// 한바퀴가 도는데 몇초가 걸릴지
		float timePerDegree = (360.0F*Time.deltaTime)/15.0F;
		interiorMoveAngle += timePerDegree;
		
		if(interiorMoveAngle > 360.0F)
			interiorMoveAngle = 0.0F;	
		
		return destPos;
	}

	/// <summary>
	/// Returns true as soon as any upgradeable kitchen item opens at a stage after lastLookStage
	/// and no later than the player's current normal try stage. It checks the same groups and level
	/// fields as SetKitchenPercent: M by slot and operation level, T by slot level, and B and S by
	/// price level, skipping stats whose max level is 1 or less. Example: a lastLookStage of 10 and
	/// a try stage of 15 flag an item opening at 12, but not one opening at 10 or at 16.
	/// </summary>
	bool IsNewMark_Kitchen(int lastLookStage){

		int nowMaxStage = ModelManager.Instance.GetStageModel().GetNormalTryStage ();

		List<ItemStruct> mainMachine = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
		
		foreach (ItemStruct item in mainMachine) {
			if(item.MaxSlotLevel>1){
				int nowItemOpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, item.ID);
				if(nowItemOpenStage > lastLookStage && nowItemOpenStage <= nowMaxStage ){
					return true;
				}
			}
			if(item.MaxOperationLevel>1){
				int nowItemOpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, item.ID);
				if(nowItemOpenStage > lastLookStage && nowItemOpenStage <= nowMaxStage ){
					return true;
				}
			}
		}	

		List<ItemStruct> tray = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
		
		foreach (ItemStruct item in tray) {
			if(item.MaxSlotLevel<=1)
				continue;
			int nowItemOpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, item.ID);
			if(nowItemOpenStage > lastLookStage && nowItemOpenStage <= nowMaxStage ){
				return true;
			}
		}	
		
		List<ItemStruct> bag = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
		
		foreach (ItemStruct item in bag) {
			if(item.MaxPriceLevel<=1)
				continue;
			int nowItemOpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, item.ID);
			if(nowItemOpenStage > lastLookStage && nowItemOpenStage <= nowMaxStage ){
				return true;
			}
		}	
		
		List<ItemStruct> seasoningBowl = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
		
		foreach (ItemStruct item in seasoningBowl) {
			if(item.MaxPriceLevel<=1)
				continue;
			int nowItemOpenStage = JsonParse.Instance.GetItemOpenStage(GameExtern.Instance.AreaItem, item.ID);
			if(nowItemOpenStage > lastLookStage && nowItemOpenStage <= nowMaxStage ){
				return true;
			}
		}	

		return false;
	}


	/// <summary>
	/// Completion percentage over all upgradeable kitchen stats. Each stat whose max level is above
	/// 1 adds max-1 to the total and owned-1 to the progress, so level 1 counts as no progress and
	/// an owned level of 0 adds nothing. Example: a machine slot at 3 of 5 and a tray at 3 of 3
	/// give (2+2)/(4+2) = 66.67, which is truncated to 66%.
	/// </summary>
	public void SetKitchenPercent()
	{
		int totalMainMachineLv = 0;
		int myMainMachineLv = 0;
		
		List<ItemStruct> mainMachine = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
		
		foreach (ItemStruct item in mainMachine) {
			
			int myItemLv = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
			
			if(item.MaxSlotLevel>1)
			{
				totalMainMachineLv += item.MaxSlotLevel-1;
				
				if(myItemLv>=1)
					myMainMachineLv += myItemLv-1;
			}
			
			// The variable is reused for the operation level; slot and operation count as separate
			// stats of one machine.
			myItemLv = ModelManager.Instance.GetItemData().GetOperationLv(item.ID);
			
			if(item.MaxOperationLevel>1)
			{
				totalMainMachineLv += item.MaxOperationLevel-1;
				
				if(myItemLv>=1)
					myMainMachineLv += myItemLv-1;
			}
		}
		
		List<ItemStruct> tray = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
		
		foreach (ItemStruct item in tray) {
			int myItemLv = ModelManager.Instance.GetItemData().GetSlotLv(item.ID);
			
			if(item.MaxSlotLevel>1)
			{
				totalMainMachineLv += item.MaxSlotLevel-1;
				
				if(myItemLv>=1)
					myMainMachineLv += myItemLv-1;
			}
		}	
		
		
		List<ItemStruct> bag = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
		
		foreach (ItemStruct item in bag) {
			int myItemLv = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
		
			if(item.MaxPriceLevel>1)
			{
				totalMainMachineLv += item.MaxPriceLevel-1;
				
				if(myItemLv>=1)
					myMainMachineLv += myItemLv-1;
			}
		}	
		
		List<ItemStruct> seasoningBowl = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
		
		foreach (ItemStruct item in seasoningBowl) {
			int myItemLv = ModelManager.Instance.GetItemData().GetPriceLv(item.ID);
			
			if(item.MaxPriceLevel>1)
			{
				totalMainMachineLv += item.MaxPriceLevel-1;
				
				if(myItemLv>=1)
					myMainMachineLv += myItemLv-1;
			}
		}	
		
		// Float division followed by an int cast truncates, so 99.9 shows as 99% and only full
		// completion shows 100%.
		int chipPercent = (int)((((float)myMainMachineLv*100)/(float)totalMainMachineLv));
		labelKitchenPer.text = chipPercent.ToString() + "%";
	}


	public void SetInteriorPercent()
	{
		int totalLv  = 0;
		int myTotalLv = 0;
		
		List<ItemStruct> interior = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I");
		
		foreach (ItemStruct item in interior) {
			int myItemLv  = ModelManager.Instance.GetItemData().GetPlaytimeLv(item.ID);
			
			if(item.MaxPlaytimeLevel>1)
			{
				totalLv += item.MaxPlaytimeLevel-1;
				myTotalLv += myItemLv-1;
			}
			
			myItemLv  = ModelManager.Instance.GetItemData().GetWaittimeLv(item.ID);
			
			if(item.MaxWaittimeLevel>1)
			{
				totalLv += item.MaxWaittimeLevel-1;
				myTotalLv += myItemLv-1;
			}
			
			myItemLv  = ModelManager.Instance.GetItemData().GetBonusLv(item.ID);
			
			if(item.MaxBonusLevel>1)
			{
				totalLv += item.MaxBonusLevel-1;
				myTotalLv += myItemLv-1;
			}
		}			
		
		
		int totalPercent  = (int)((((float)myTotalLv*100)/(float)totalLv));
		labelInteriorPer.text = totalPercent.ToString() + "%";
	}


	/// <summary>
	/// Maps a percent to one of three colors: light red below 30, yellow from 30 through 69, and
	/// green from 70 up; 29 and 30 fall on either side of the first boundary, 69 and 70 on the
	/// second.
	/// </summary>
	Color GetLabelColor(int Percent)
	{
		Color LabelColor;
		
		if (Percent < 30) {
			LabelColor = new Color (1.0F, 0.38F, 0.38F, 1.0F);
		} else if (Percent >= 30 && Percent < 70) {
			LabelColor = new Color (1.0F, 0.91F, 0.0F, 1.0F);
		} else {
			LabelColor = new Color (0.0F, 1.0F, 0.14F, 1.0F);
		}
		
		return LabelColor;
	}

	/// <summary>
	/// Container 안에 들어가는 LeftUI를 초기화합니다.
	/// </summary>
	void InitLeftUI()
	{
		objLeftPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuLeft")) as GameObject;
		GameObject parentObj = GameObject.Find("UI Root");
		objLeftPrefab.transform.parent = parentObj.transform;
		objLeftPrefab.transform.localScale = new Vector3 (1, 1, 1);

		// Front and back faces of the mode button; SetGameModeInfo fills them, so it must run
		// after these lookups.
		sprGameMode[0] = objLeftPrefab.transform.Find("Container/ModeBtn/Sprite_Front").gameObject.GetComponent<UISprite>();
		sprGameMode[1] = objLeftPrefab.transform.Find("Container/ModeBtn/Sprite_Back").gameObject.GetComponent<UISprite>();
		labelGameMode[0] = objLeftPrefab.transform.Find("Container/ModeBtn/Sprite_Front/Label").gameObject.GetComponent<UILabel>();
		labelGameMode[1] = objLeftPrefab.transform.Find("Container/ModeBtn/Sprite_Back/Label").gameObject.GetComponent<UILabel>();
		
		labelGameMode[0].trueTypeFont = Config.Instance.FONT;
		labelGameMode[1].trueTypeFont = Config.Instance.FONT;

		// GetComponentInChildren also checks the ResetCount object itself, so the label may sit on
		// it or on a child.
		labelResetCount = objLeftPrefab.transform.Find("Container/ResetBtn/ResetCount").gameObject.GetComponentInChildren<UILabel>();
		labelResetCount.text = string.Empty;

		UIButton[] buttons = objLeftPrefab.GetComponentsInChildren<UIButton>(); 
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("InfoBtn"))
			{
				btnInfo = button;
				button.onClick.Add(new EventDelegate(ClickInfo));
			}
			else if(button.name.Equals("RecipeBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickRecipe));
				
				UILabel labelName = button.transform.Find("Label").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT2");
			}
			else if(button.name.Equals("VisitorBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickVisitor));

				m_objVisitorNewMark = button.transform.Find("NewMark").gameObject;
				// Needs m_objVisitorNewMark, so it is called right after that lookup.
				RefreshVisitorNewMark();

				UILabel labelName = button.transform.Find("Label").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT3");
			}
			else if(button.name.Equals("ModeBtn"))
			{
				btnMode = button;
				button.onClick.Add(new EventDelegate(ClickMode));
			}	
			else if(button.name.Equals("ResetBtn"))
			{
				btnReset = button;
				button.onClick.Add(new EventDelegate(ClickReset));
				UILabel labelName = button.transform.Find("Label").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("MASTER_TEXT4");

				// Hidden by default; UpdateResetButton below shows it only in master mode when its
				// conditions hold.
				btnReset.gameObject.SetActive(false);
			}	
		}
		// Both read btnInfo, btnReset and the mode sprites assigned above, so they run after the
		// button loop.
		SetGameModeInfo();
		UpdateResetButton();
	}

	/// <summary>
	/// 초기화를 위한 가격을 가져와 세팅합니다.
	/// </summary>
	/// <param name="Count">Count.</param>
	void SetResetPrice(int Count)
	{
		// Callers pass the gem price from ResetPrice, which is shown as plain text.
		labelResetCount.text = Count.ToString ();
	}

	/// <summary>
	/// Container 안에 들어가는 RightUI 초기화합니다.
	/// </summary>
	void InitRightUI()
	{
		objRightPrefab = Instantiate(Resources.Load("Over100/StageUI/StageMenuRight")) as GameObject;
		GameObject parentObj = GameObject.Find("UI Root");
		objRightPrefab.transform.parent = parentObj.transform;
		objRightPrefab.transform.localScale = new Vector3 (1, 1, 1);
		
		
		UIButton[] buttons = objRightPrefab.GetComponentsInChildren<UIButton>(); 
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("ExitBtn"))
			{
				button.onClick.Add(new EventDelegate(ClickExit));
				UILabel labelName = button.transform.Find("Label").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT7");
			}
			else if(button.name.Equals("SpecialBtn"))
			{
				btnSpecialStore = button;
				button.onClick.Add(new EventDelegate(ClickSpecial));
				// Takes the first SkeletonAnimation found anywhere under the right prefab, not
				// only under this button.
				skaniSpecialStoreBtn = objRightPrefab.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
				// Plays "wait" once; EndAnimation then switches it to a looping "wait".
				SetSpecialStoreIconAnimation("wait");
				
				UILabel labelName = button.transform.Find("Label").gameObject.GetComponent<UILabel>();
				labelName.trueTypeFont = Config.Instance.FONT;
				labelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT9");
			}
		}	
	}

	/// <summary>
	/// 물음표 애니메이션 
	/// </summary>
	/// <param name="Action">Action.</param>
	void SetSpecialStoreIconAnimation(string Action)
	{
		// Resetting to the setup pose and clearing track 0 drops any running animation, so the new
		// one starts from a clean pose. It plays once, and Complete then calls EndAnimation.
		skaniSpecialStoreBtn.skeleton.SetToSetupPose();
		skaniSpecialStoreBtn.state.ClearTrack(0);
		skaniSpecialStoreBtn.state.SetAnimation(0, Action, false);
		skaniSpecialStoreBtn.state.Complete += EndAnimation;
		
	}
	
	/// <summary>
	/// 물음표 애니메이션 재생이 끝나면 호출한다.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopcnt">Loopcnt.</param>
	void EndAnimation(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		skaniSpecialStoreBtn.skeleton.SetToSetupPose();
		skaniSpecialStoreBtn.state.ClearTrack(0);
		skaniSpecialStoreBtn.state.SetAnimation(0, "wait", true);
		// Unsubscribing stops this handler from restarting the animation each time the looping
		// "wait" completes a cycle.
		skaniSpecialStoreBtn.state.Complete -= EndAnimation;
		
	}

	/// <summary>
	/// 주방 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickKitchen()
	{
		// Kitchen clicks are gated by the tutorial manager rather than PopupUIManager, so the
		// tutorial decides whether this press counts.
		if (!UITutorialManager.Instance.IsButtonDown ("KitchenBtn"))
			return;

		// The icon is hidden as soon as the upgrade popup is opened from this button.
		objKitchenNewIcon.gameObject.SetActive (false);

		int nowMaxStageIdx = ModelManager.Instance.GetStageModel().GetNormalTryStage ();

		// Passes 0 where ClickInterior passes 1, together with the tutorial flag and the current
		// normal try stage.
		UpgradePopup.Instance.Init (0, UITutorialManager.Instance.m_IsTutorial, nowMaxStageIdx);
	}

	/// <summary>
	/// 인테리어 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickInterior()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		int nowMaxStageIdx = ModelManager.Instance.GetStageModel().GetNormalTryStage ();

		UpgradePopup.Instance.Init (1, UITutorialManager.Instance.m_IsTutorial, nowMaxStageIdx);
	}
	
	/// <summary>
	/// 레시피 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickRecipe()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		RecipesPopup.Instance.Init();
	}
	
	/// <summary>
	/// 손님 이야기 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickVisitor()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		// Opens the popup only when none exists, so a second click does not run Init on one that
		// is already open.
		if(!ScenarioPopup.IsCreatedInstance())
		{
			// 항상초기화해주지않습니다.
			ScenarioPopup.Instance.Init(ScenarioTapKind.Visitor);
		}
	}
	
	/// <summary>
	/// 일반모드, 마스터모드 변경버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickMode()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		// Ignores clicks while CycleStageManager is still switching modes.
		if (CycleStageManager.Instance.m_ModeChanging)
			return;

		// Only the switch from normal to master is gated; switching from master back to normal
		// always proceeds.
		if (GameExtern.Instance.m_GameMode == GameMode.NORMAL)
		{
			int maxClearNormalStage = ModelManager.Instance.GetStageModel ().GetNormalTryStage ();
			int nowMaxNormalStage = JsonParse.Instance.GetNormalStageCount (GameExtern.Instance.AreaItem);
			int nowStageStar = ModelManager.Instance.GetStageModel ().GetNoramlStage (GameExtern.Instance.NormalStage, GameExtern.Instance.AreaItem).STAR;

			// Example: with 30 normal stages in the area, a try stage of 28 shows the notice; at
			// 30 it shows the notice only while the current normal stage has 0 stars.
			if(nowMaxNormalStage > maxClearNormalStage)
			{
				MasterModeNotice.Instance.Init ();
				return;
			}
			else if(nowMaxNormalStage == maxClearNormalStage && nowStageStar == 0)
			{
				MasterModeNotice.Instance.Init ();
				return;
			}
		}

		Sound.Play(SND.SELECT_BT_SND);

		// 현재 모드 바꾸기
		CycleStageManager.Instance.ClickChangeModeButton ();
	}
	

	/// <summary>
	/// Refreshes both mode-dependent parts of the left UI; call it after m_GameMode has changed.
	/// </summary>
	public void UpdateChangeMode()
	{
		UpdateResetButton ();
		SetGameModeInfo ();
	}


	public void UpdateResetButton()
	{
		//기간제로 되어 있는 서버에 대응하기 위해서 전체 체력자가 아닌, 마스터 영역 보스를 잡았는지를 검사해서 초기화 아이콘을 보이게
		//또한 현재 모드가 일반 모드라면 해당 아이콘을 가리는 제어를 추가함

		if (!ModelManager.Instance.GetStageModel ().GetMasterClear (GameExtern.Instance.AreaItem))
			return;

		// These early returns leave the reset button as it was, so it is turned on only when the
		// area's master mode is cleared, IsClearStage holds and the mode is master.
		if (!IsClearStage())
			return;

		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			btnReset.gameObject.SetActive(false);
			break;
		case GameMode.MASTER:
			btnReset.gameObject.SetActive(true);
			int resetCount = ModelManager.Instance.GetStageModel().ResetCount;
			// The price is looked up from the area's item info using the model's current reset
			// count.
			int price = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(resetCount);
			SetResetPrice(price);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Returns true only when today's master area is the current area and at least one entry in the
	/// master try dictionary is false; an empty dictionary gives false.
	/// </summary>
	bool IsClearStage()
	{
		AreaItems nowMasterArea = ModelManager.Instance.GetDailyData ().GetMasterArea ();
		if (nowMasterArea != GameExtern.Instance.AreaItem)
			return false;
		
		Dictionary<int, bool> list = ModelManager.Instance.GetStageModel().GetMasterTryStage ();
		foreach(KeyValuePair<int, bool> _itData in list)
		{
			if(false == _itData.Value)
				return true;
		}

		return false;
	}


	/// <summary>
	/// 마스터 모드 초기화 버튼이 클릭되었을때 호출됩니다.
	/// </summary>
	void ClickReset()
	{
		if (CycleStageManager.Instance.m_ModeChanging)
			return;

		// Recomputes the same price UpdateResetButton showed and checks the gem balance locally;
		// the request is sent only from the confirm box's callback.
		int resetCount = ModelManager.Instance.GetStageModel().ResetCount;
		int price = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(resetCount);
		
		if(ModelManager.Instance.GetUserData ().Gem < price)
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_GEM"), null);
			return;
		}
		GameExtern.ConfirmBox(Extern.GetMsg("MASTER_MODE_RESET"), SendStageChallengeResetPacket, null);
	}
	
	/// <summary>
	/// 나가기(홈) 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickExit()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		if (m_bRunDestory == true)
		{
			return;
		}

		// Set before the scene change so a repeated click is ignored; nothing in this class clears
		// it, so exit runs once per instance.
		m_bRunDestory = true;
		Sound.Play(SND.SELECT_BT_SND);
		// Only FIRST_WORLD and SECOND_WORLD start a scene change; any other world value still
		// resets the mode below.
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.NONE);
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.NONE);
		}
		// Leaving always returns the game mode to NORMAL, after GoScene has been called.
		GameExtern.Instance.m_GameMode = GameMode.NORMAL;
	}
	
	/// <summary>
	/// 정보 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickInfo()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		// Normal mode opens the level-up popup and master mode opens the master info popup; any
		// other value does nothing.
		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL:
				LevelUpPopup.Instance.Init(true);
			break;
			case GameMode.MASTER:
				MasterModeInfoPopup.Instance.Init();
			break;
			default:
			break;
		}
	}
	
	/// <summary>
	/// 스페셜스토어 버튼을 클릭하였을때 호출됩니다.
	/// </summary>
	void ClickSpecial()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return;

		// Plays the one-shot "push" animation; EndAnimation then returns it to the looping "wait".
		SetSpecialStoreIconAnimation("push");

		SpecialStorePopup.Instance.Init();
	}
	
	
	/// <summary>
	/// 마스터 모드 초기화 버튼을 클릭했을때 호출되는 메서드 
	/// 초기화 합니다.
	/// </summary>
	void SendStageChallengeResetPacket()
	{
		// Each request is a new GameObject with a Request component, filled with the session key
		// and area id and handed to VirtualServer; the reply arrives in
		// RecvStageChallengeResetPacket through DoneFun.
		Request request = new GameObject("Request").AddComponent<Request>();
		
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(),  "session_key");
		request.JsonInsertString(GameExtern.Instance.GetAreaString(),  "area_id");
		request.DoneFun = RecvStageChallengeResetPacket;
		request.m_nCmd = Cmds.STAGE_CHALLENGE_RESET;
		VirtualServer.Instance.PushPacket(request);
	}


	/// <summary>
	/// 마스터 모드 초기화의 응답을 받은 후에 수행됩니다.
	/// </summary>
	/// <param name="node">Node.</param>
	/// <param name="error">Error.</param>
	void RecvStageChallengeResetPacket(JSONNode node, Errors error)
	{
		// Only success and not-enough-gem are handled; any other error code does nothing here.
		switch (error)
		{
			case Errors.NO_ERROR:
			
				// Each master stage object held by CircleManager resets its own challenge state.
				foreach(MasterStageObj data in CircleManager.Instance.m_MasterStageObjList)
				{
					data.ChallengeStageReset();
				}
				
				// Refreshes the price label from the model's current ResetCount.
				int resetCount = ModelManager.Instance.GetStageModel().ResetCount;
				int price = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).ResetPrice(resetCount);
				
				SetResetPrice(price);
				
				// Hidden after a successful reset; a later UpdateResetButton shows it again once
				// its conditions hold.
				btnReset.gameObject.SetActive(false);
				
				// Refreshes the displayed money after the reset.
				UserMoneyUI.Instance.UpdateUserMoney(true);

				DefaultToast.Instance.Init(Extern.GetMsg("MASTER_MODE_RESET_FINISH"), 2.0f);
				
			break;
			
			// 1:젬부족
			case Errors.NOT_ENOUGHT_GEM:
				Sound.Play (SND.LACK_SND);
				GameExtern.OkBox (Extern.GetMsg ("NOT_ENOUGH_GEM"), null);
			break;
		}
	}


	/// <summary>
	/// Public so other code can update the visitor mark; InitLeftUI must first have found the
	/// NewMark child of VisitorBtn.
	/// </summary>
	public void RefreshVisitorNewMark(){

		if (ModelManager.Instance.GetScenarioData ().CheckNewStoryForTotal() == true) {
			m_objVisitorNewMark.SetActive (true);
		} else {
			m_objVisitorNewMark.SetActive (false);
		}
	}



	/// <summary>
	/// The front face (index 0) shows the current mode and the back face shows the other, and the
	/// info button's sprite and label switch with them. MakePixelPerfect resizes the info sprite to
	/// the new image's native size.
	/// </summary>
	public void SetGameModeInfo()
	{
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			btnInfo.normalSprite = "stage_info";
			btnInfo.GetComponent<UISprite>().MakePixelPerfect();
			
			UILabel infoLabelName = btnInfo.transform.Find("Label").gameObject.GetComponent<UILabel>();
			infoLabelName.trueTypeFont = Config.Instance.FONT;
			infoLabelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT1");
			
			sprGameMode[0].spriteName = "stage_NormalMode";
			sprGameMode[1].spriteName = "stage_MasterMode";
			
			labelGameMode[0].text = Extern.GetMsg("STAGE_SCREEN_TEXT8");
			labelGameMode[1].text = Extern.GetMsg("STAGE_SCREEN_TEXT11");
			
			break;
		case GameMode.MASTER:

			btnInfo.normalSprite = "stage_info_master";
			btnInfo.GetComponent<UISprite>().MakePixelPerfect();
			
			UILabel masterinfoLabelName = btnInfo.transform.Find("Label").gameObject.GetComponent<UILabel>();
			masterinfoLabelName.trueTypeFont = Config.Instance.FONT;
			masterinfoLabelName.text = Extern.GetMsg("STAGE_SCREEN_TEXT10");
			
			sprGameMode[0].spriteName = "stage_MasterMode";
			sprGameMode[1].spriteName = "stage_NormalMode";
			
			labelGameMode[0].text = Extern.GetMsg("STAGE_SCREEN_TEXT11");
			labelGameMode[1].text = Extern.GetMsg("STAGE_SCREEN_TEXT8");
			
			break;
		default:
			break;
		}
	}
}
