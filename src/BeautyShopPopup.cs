/*
 * Runs the costume shop popup for four costume parts: players preview, equip and buy items for
 * each part. Init starts an asset-bundle load, and its callback builds the UI from a prefab, binds
 * buttons, sprites and labels by object name, and caches per-part costume lists. It then slides
 * the character in, and the end of that tween runs HelperAct, which builds the current tab's
 * scroll of cells. Cells are built one per coroutine step, event cells first and then regular
 * ones; after that the open counts as complete and the worn costume is selected. Clicking a cell
 * updates the info panel, the buttons and the character, and puts owned items on in the model.
 * Purchases go through a confirm box and a request pushed to VirtualServer, and
 * _IsWaitServerResponse blocks tab switches and closing until the reply arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using SimpleJSON;

public class BeautyShopPopup : MonoBehaviour {
	/// <summary>
	/// Cached singleton reference; OnDestroy resets it so the next Instance access searches or
	/// creates again.
	/// </summary>
	private static BeautyShopPopup _instance = null;
	
	public static BeautyShopPopup Instance {
		get {
			// The bool test uses Unity's object lifetime check, so a destroyed popup also counts
			// as missing. When none exists in the scene, a bare GameObject with this component is
			// created; Init still has to be called before any UI exists.
			if(!_instance) {
				_instance = FindObjectOfType(typeof(BeautyShopPopup)) as BeautyShopPopup;
				if(!_instance) {
					GameObject container = new GameObject("BeautyShopPopup");
					_instance = container.AddComponent(typeof(BeautyShopPopup)) as BeautyShopPopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reports only the cached reference and never searches or creates, so callers can test for an
	/// open popup without spawning one. Unity's == also treats a destroyed instance as null here.
	/// </summary>
	public static bool IsCreatedInstance() {
		if(_instance == null) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Clears the static and the prefab references so a later open starts from nothing.
	/// </summary>
	private void OnDestroy() {
		_instance = null;
		objPrefab = null;
		objBeautySkinCell = null;
		objBeautySkinEventCell = null;
	}

	/// <summary>
	/// The instantiated popup UI, parented under "UI Root". It is also the parent the character is
	/// shown under, so CreatePopup must run before InitCharacter. Release destroys it.
	/// </summary>
	private GameObject objPrefab = null;

	/// <summary>
	/// Cell templates loaded from the bundle; they are never shown themselves, only cloned once per
	/// cell.
	/// </summary>
	private GameObject objBeautySkinCell = null;
	private GameObject objBeautySkinEventCell = null;

	public UIPanel _UIPanel;
	private UIScrollView _UIScrollView;
	private UIPanel _scrollviewUIPanel;
	private UIScrollBar _UIScrollBar;

	private UIButton btnUndo;
	private UIButton btnBuy;
	private UIButton btnDefaultHelp;
	private UIButton btnAddHelp;
	private UIButton btnPriceHelp;

	private UIButton btnInfoShow;
	private UIWidget _InfoWidget;

	/// <summary>
	/// Tab buttons are stored at fixed slots (DressTap 0, HairTap 1, EyeTap 2, DollTap 3), while
	/// the other arrays are indexed by (int)CostumeParts. Highlighting and effects on the right tab
	/// therefore rely on the enum values matching that order.
	/// </summary>
	private UIButton[] btnTap = new UIButton[4];
	private UISprite[] sprTap = new UISprite[4];
	private UIGrid[] _UIGrid = new UIGrid[4];

	/// <summary>
	/// Per-part data filled by InitCostumeInfo: the display/shop entries, the items the player
	/// owns, the full costume table, and the event entries.
	/// </summary>
	private List<CostumeDisplayV2>[] costumeDisplayList = new List<CostumeDisplayV2>[4];
	private List<CostumeStructV2>[] costumeInvenList = new List<CostumeStructV2>[4];
	private List<CostumeStructV2>[] costumeTotalList = new List<CostumeStructV2>[4];
	private List<EventCostumeData>[] eventCostumeList = new List<EventCostumeData>[4];
	/// <summary>
	/// Next index to build in each part's regular and event lists. The build coroutines advance
	/// them one step at a time.
	/// </summary>
	private int[] curCellCount = new int[4];
	private int[] curEventCellCount = new int[4];

	/// <summary>
	/// Set true only when CreateScroll finishes a part's last cell. Until then SetTapAndCostume
	/// ignores tab clicks, so a half-built grid is never left behind.
	/// </summary>
	private bool _IsOpenCompleted = false;
	/// <summary>
	/// Set just before a buy request is pushed and cleared first thing in its reply handler. While
	/// set, tab switches and close are ignored.
	/// </summary>
	private bool _IsWaitServerResponse = false;

	private SkeletonAnimation skelaniBg;

	/// <summary>
	/// Id of the selected costume with any event prefix removed. The full event key is kept
	/// separately in eventCostumeKey.
	/// </summary>
	private string curClickCostumeName = string.Empty;
	/// <summary>
	/// Tab layout inputs read in CreatePopup before ChangeTapButton changes any sprite. The start x
	/// and the off width come from the dress tab, and the on width from the doll tab.
	/// </summary>
	private float tapButtonStartPos = 0f;
	private int onButtonWidth = 0;
	private int offButtonWidth = 0;

	/// <summary>
	/// True for a part whose event list is non-empty. It decides whether the build starts with
	/// event cells or goes straight to regular cells.
	/// </summary>
	private bool[] m_EventCostume = new bool[4];
	/// <summary>
	/// Filled from ids containing "Event": the key is the whole id and the code is its second
	/// dot-separated segment. A non-empty key sends BuyOk down the event purchase path.
	/// </summary>
	private string eventCostumeCode = string.Empty;
	private string eventCostumeKey = string.Empty;

	private bool isShowInfoWindow = false;
	private TweenPosition tpInfoWindow;

	/// <summary>
	/// Selected cell per part. It lets the previous cell get its normal look back when another is
	/// clicked, and lets a tab be re-selected when the player returns to it.
	/// </summary>
	private GameObject[] objClickedCell = new GameObject[4];

	/// <summary>
	/// Table and shop entries for the selected costume. A null display entry means the item has no
	/// price, so the price row shows "-" and BuyOk does nothing.
	/// </summary>
	private CostumeStructV2 curClickCostumeStruct;
	private CostumeDisplayV2 curClickCostumeDisplay;

	private UISprite sprBasicAbilityIcon = null;
	private UISprite sprAddAbilityIcon = null;
	private UISprite sprPriceIcon = null;

	private UISprite sprInfoDressIcon = null;
	private UISprite sprInfoHairIcon = null;
	private UISprite sprInfoEyeIcon = null;
	private UISprite sprInfoDollIcon = null;

	private UILabel labelCostumeName = null;
	private UILabel labelBasicAbilityText = null;
	private UILabel labelAddAbilityText = null;
	private UILabel labelPriceText = null;
	private UILabel labelBasicAbilityValue = null;
	private UILabel labelAddAbilityValue = null;
	private UILabel labelPriceValue = null;
	private UILabel label_InfoTimeValue = null;
	private UILabel label_InfoGuestValue = null;
	private UILabel label_InfoBonusValue = null;
	private UILabel label_InfoDressValue = null;
	private UILabel label_InfoEyeValue = null;
	private UILabel label_InfoHairValue = null;
	private UILabel label_InfoDollValue = null;

	private CostumeParts curTapKind = CostumeParts.DRESS;

	/// <summary>
	/// Worn ids snapshotted in SendCostumeBuyPacket just before a regular purchase request is sent.
	/// </summary>
	private string preHairID = string.Empty;
	private string preEyeID = string.Empty;
	private string preDressID = string.Empty;
	private string preDollID = string.Empty;

	/// <summary>
	/// Handle to the looping shop music started on open; ClickClose stops it before world sound
	/// resumes.
	/// </summary>
	private Sound m_BeautyShopBgm = null;

	/// <summary>
	/// Only starts the bundle load; every UI step waits for LoadDoneBeautyShopUI.
	/// </summary>
	public void Init()
	{
		LoadMyAssetBundle.Instance.Load("beautyshop", LoadDoneBeautyShopUI, true);
	}

	/// <summary>
	/// The order of calls matters here. CreatePopup must come first because ChangeTapButton needs
	/// the tab buttons and widths, InitCharacter needs objPrefab as parent, and SetInfoWindow needs
	/// the labels. InitCostumeInfo fills the lists before HelperAct's ShowCostumeList reads them,
	/// which can only happen after the character tween ends.
	/// </summary>
	private void LoadDoneBeautyShopUI()
	{
		_IsOpenCompleted = false;
		curTapKind = CostumeParts.DRESS;

		UserMoneyUI.Instance.MoveStorePosition();

		PopupUIManager.Instance.AddPopup(this.gameObject);

		objBeautySkinCell = MyAssetBundle.LoadPrefab("beautyshop", "BeautySkinCell");
		MyAssetBundle.ChangeShader(objBeautySkinCell);

		objBeautySkinEventCell = MyAssetBundle.LoadPrefab("beautyshop", "BeautySkinEventCell");
		MyAssetBundle.ChangeShader(objBeautySkinEventCell);

		CreatePopup();
		ChangeTapButton();
		InitCharacter();
		InitCostumeInfo();
		SetInfoWindow();

		WorldObjectManager.Instance.PauseSound();

        m_BeautyShopBgm = Sound.Play(SND.COSTUME_BGM_SND, true, false);

		// The intro info popup opens only while the config mark is set, and the mark is cleared
		// right after. It therefore shows on the first open only.
		if(Config.Instance.m_BeautyShopMark == true)
		{
			BeautyShopInfoPopup.Instance.Init();
		}

		Config.Instance.SetBeautyShopMark(false);

		GameAnalyticsManager.Instance.GAPurchaseBeautySalonLog("show page show");

		GameAnalyticsManager.Instance.GAPopupLog("1. beaty salon page show");
	}

	/// <summary>
	/// Shows the character under the popup and slides it in from 400 units to the left of where it
	/// appears. For example, at local x -640 it moves from -1040 to -640 in 0.15 s. If the
	/// character cannot be shown the method returns, HelperAct never runs and no costume list is
	/// built.
	/// </summary>
	private void InitCharacter()
	{
		GameObject NormaObj = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-640, -280, -100), DIR.LEFT, 4, objPrefab.transform);
		if(NormaObj == null)
		{
			return;
		}

		NormaObj.transform.localScale = new Vector3(0.76f, 0.76f, 0.76f);

		Vector3 startpos = NormaObj.transform.localPosition;

		Vector3 temppos = startpos;
		temppos.x -= 400f;

		Vector3 endpos = startpos;

		PopupUIManager.Instance.HelperOpen_Move(NormaObj, temppos, endpos, this.gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f);
	}

	/// <summary>
	/// Tween-finished callback reached by the string name "HelperAct", so renaming it breaks the
	/// open. It plays the background's "start" animation and queues "wait", then builds the first
	/// list.
	/// </summary>
	private void HelperAct()
	{
		GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, true);
        
		skelaniBg.state.SetAnimation(0, "start", false);

		skelaniBg.state.AddAnimation(0, "wait", false, 0f);

		ShowCostumeList();
	}

	/// <summary>
	/// Loops over every CostumeParts value and stores results at (int)parts. The value count and
	/// range must fit the four-slot arrays, or indexing throws.
	/// </summary>
	private void InitCostumeInfo()
	{
		foreach(CostumeParts parts in System.Enum.GetValues(typeof(CostumeParts)))
		{
			costumeDisplayList[(int)parts] = JsonParse.Instance.GetCostumeDisplayV2(parts);
			costumeTotalList[(int)parts] = JsonParse.Instance.GetCostumeV2(parts);
			costumeInvenList[(int)parts] = ModelManager.Instance.GetCostumeData().GetPossess(parts);
			eventCostumeList[(int)parts] = EventCostume.Instance.GetEventCostumeData(parts);

			if(eventCostumeList[(int)parts].Count > 0)
			{
				m_EventCostume[(int)parts] = true;
			}
			else
			{
				m_EventCostume[(int)parts] = false;
			}
		}
	}

	/// <summary>
	/// Builds the popup and binds every needed child by exact object name. A child renamed in the
	/// prefab silently stays unbound and later shows up as a null reference.
	/// </summary>
	private void CreatePopup()
	{
		objPrefab = (GameObject)Instantiate(MyAssetBundle.LoadPrefab("beautyshop", "BeautyShopPopup"));
		MyAssetBundle.ChangeShader(objPrefab);

		GameObject UI_Root = GameObject.Find("UI Root");
		objPrefab.transform.parent = UI_Root.transform;
		objPrefab.transform.localScale = new Vector3(1, 1, 1);

		_UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_scrollviewUIPanel = _UIScrollView.gameObject.GetComponent<UIPanel>();

		UIGrid[] grids = _UIScrollView.gameObject.GetComponentsInChildren<UIGrid>();
		foreach(UIGrid grid in grids)
		{
			if(grid.name.Contains("Grid_"))
			{
				// Grid "Grid_N" is stored at slot N. A name containing "Grid_" with a non-numeric
				// suffix makes Convert.ToInt32 throw.
				int num = System.Convert.ToInt32(grid.name.Replace("Grid_", string.Empty));
				_UIGrid[num] = grid;
			}
		}

		_UIScrollBar = objPrefab.GetComponentInChildren<UIScrollBar>();

		skelaniBg = objPrefab.GetComponentInChildren<SkeletonAnimation>();

		// Resets the skeleton and loops "wait" so the background idles until HelperAct plays
		// "start".
		skelaniBg.skeleton.SetToSetupPose();
		skelaniBg.state.SetAnimation(0, "wait", true);

		UIWidget[] Widgets = objPrefab.gameObject.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget obj in Widgets)
		{
			if(obj.name.Equals("Info_Container") == true)
			{
				_InfoWidget = obj;

				tpInfoWindow = _InfoWidget.GetComponent<TweenPosition>();
				// The info window tween stays disabled until the show button is clicked.
				tpInfoWindow.enabled = false;

				isShowInfoWindow = false;
			}
		}

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton obj in buttons)
		{
			if(obj.name.Equals("CloseBtn") == true)
			{
				obj.onClick.Add(new EventDelegate(ClickClose));
			}
			else if(obj.name.Equals("NameHelpBtn") == true)
			{
				obj.onClick.Add(new EventDelegate(ClickNameHelp));
			}
			else if(obj.name.Equals("DefaultHelpBtn") == true)
			{
				btnDefaultHelp = obj;
				obj.onClick.Add(new EventDelegate(ClickDefaultHelp));
			}
			else if(obj.name.Equals("AddHelpBtn") == true)
			{
				btnAddHelp = obj;
				obj.onClick.Add(new EventDelegate(ClickAddHelp));
			}
			else if(obj.name.Equals("PriceHelpBtn") == true)
			{
				btnPriceHelp = obj;
				obj.onClick.Add(new EventDelegate(ClickPriceHelp));
			}
			else if(obj.name.Equals("UndoBtn") == true)
			{
				btnUndo = obj;
				obj.onClick.Add(new EventDelegate(ClickUndo));
				obj.normalSprite = "btn_undo_en";
			}
			else if(obj.name.Equals("BuyBtn") == true)
			{
				btnBuy = obj;
				obj.onClick.Add(new EventDelegate(ClickBuy));
				obj.normalSprite = "btn_buy_en";
			}
			else if(obj.name.Equals("DressTap") == true)
			{
				btnTap[0] = obj;            
				obj.onClick.Add(new EventDelegate(ClickDressTap));

				sprTap[0] = btnTap[0].GetComponent<UISprite>();
				// The off width is read from the dress tab and the on width from the doll tab at
				// load time. ChangeTapButton later swaps their sprites and resizes them, so these
				// values must be taken now.
				offButtonWidth = sprTap[0].width;
				tapButtonStartPos = btnTap[0].transform.localPosition.x;
			}
			else if(obj.name.Equals("HairTap") == true)
			{
				btnTap[1] = obj;
				obj.onClick.Add(new EventDelegate(ClickHairTap));

				sprTap[1] = btnTap[1].GetComponent<UISprite>();
			}
			else if(obj.name.Equals("EyeTap") == true)
			{
				btnTap[2] = obj;
				obj.onClick.Add(new EventDelegate(ClickEyeTap));

				sprTap[2] = btnTap[2].GetComponent<UISprite>();
			}
			else if(obj.name.Equals("DollTap") == true)
			{
				btnTap[3] = obj;
				obj.onClick.Add(new EventDelegate(ClickDollTap));

				sprTap[3] = btnTap[3].GetComponent<UISprite>();

				onButtonWidth = sprTap[3].width;
			}
			else if(obj.name.Equals("Info_ShowBtn") == true)
			{
				btnInfoShow = obj;
				obj.onClick.Add(new EventDelegate(ClickInfoWindowShow));
			}
			else if(obj.name.Equals("ShowInfoBtn") == true)
			{
				obj.onClick.Add(new EventDelegate(ClickInfoWindowShow));
			}
			
			if(obj.name.Equals("BeautyShopInfoBtn") == true)
			{
				obj.onClick.Add(new EventDelegate(ClickBeautyShopInfo));
				obj.normalSprite = "info_btn_en";
			}
		}

		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite obj in sprites)
		{
			if(obj.name.Equals("BasicAbilityIcon") == true)
			{
				sprBasicAbilityIcon = obj;
			}
			else if(obj.name.Equals("AddAbilityIcon") == true)
			{
				sprAddAbilityIcon = obj;
			}
			else if(obj.name.Equals("PriceIcon") == true)
			{
				sprPriceIcon = obj;
			}
			else if(obj.name.Equals("Info_AddDressIcon") == true)
			{
				sprInfoDressIcon = obj;
			}
			else if(obj.name.Equals("Info_AddEyeIcon") == true)
			{
				sprInfoEyeIcon = obj;
			}
			else if(obj.name.Equals("Info_AddHairIcon") == true)
			{
				sprInfoHairIcon = obj;
			}
			else if(obj.name.Equals("Info_AddDollIcon") == true)
			{
				sprInfoDollIcon = obj;
			}
		}

		// Labels are bound here, and the static captions get the configured font and localized
		// text once; the value labels are filled later.
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel obj in labels)
		{
			if(obj.name.Equals("CostumeName") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				labelCostumeName = obj;
			}
			else if(obj.name.Equals("BasicAbilityText") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				labelBasicAbilityText = obj;
				labelBasicAbilityText.text = Extern.GetMsg("COSTUME_DEFAULT_ABILITY");
			}
			else if(obj.name.Equals("AddAbilityText") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				labelAddAbilityText = obj;
				labelAddAbilityText.text = Extern.GetMsg("COSTUME_ADD_ABILITY");
			}
			else if(obj.name.Equals("PriceText") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				labelPriceText = obj;
				labelPriceText.text = Extern.GetMsg("COSTUME_PRICE");
			}
			else if(obj.name.Equals("BasicAbilityValue") == true)
			{
				labelBasicAbilityValue = obj;
			}
			else if(obj.name.Equals("AddAbilityValue") == true)
			{
				labelAddAbilityValue = obj;
			}
			else if(obj.name.Equals("PriceValue") == true)
			{
				labelPriceValue = obj;
			}
			else if(obj.name.Equals("Info_BasicAbilityText") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				obj.text = Extern.GetMsg("COSTUME_DEFAULT_ABILITY");
			}
			else if(obj.name.Equals("Info_AddAbilityText") == true)
			{
				obj.trueTypeFont = Config.Instance.FONT;
				obj.text = Extern.GetMsg("COSTUME_ADD_ABILITY");
			}
			else if(obj.name.Equals("Info_TimeValue") == true)
			{
				label_InfoTimeValue = obj;
			}
			else if(obj.name.Equals("Info_GuestValue") == true)
			{
				label_InfoGuestValue = obj;
			}
			else if(obj.name.Equals("Info_BonusValue") == true)
			{
				label_InfoBonusValue = obj;
			}
			else if(obj.name.Equals("Info_DressValue") == true)
			{
				label_InfoDressValue = obj;
			}
			else if(obj.name.Equals("Info_EyeValue") == true)
			{
				label_InfoEyeValue = obj;
			}
			else if(obj.name.Equals("Info_HairValue") == true)
			{
				label_InfoHairValue = obj;
			}
			else if(obj.name.Equals("Info_DollValue") == true)
			{
				label_InfoDollValue = obj;
			}
		}
	}

	/// <summary>
	/// Shows only the current part's grid. A part's cells are built the first time its tab is
	/// shown; later visits only reposition and reset the scroll.
	/// </summary>
	private void ShowCostumeList()
	{
		for(int i = 0; i < 4; i++)
		{
			if(i == (int)curTapKind)
			{
				_UIGrid[i].gameObject.SetActive(true);
			}
			else
			{
				_UIGrid[i].gameObject.SetActive(false);
			}
		}

		if(_UIGrid[(int)curTapKind].GetChildList().Count < 1)
		{
			// Blocks tab switching while the coroutines fill this grid; CreateScroll sets it back
			// to true at the end.
			_IsOpenCompleted = false;
			if(m_EventCostume[(int)curTapKind] == true)
			{
				StartCoroutine("CreateEventCostumeScroll");
			}
			else
			{
				StartCoroutine("CreateScroll");
			}

			// Worn ids containing "Event" are split on '.': segment 1 is the code and segment 2
			// the plain costume id. For "a.b.c" the code is "b", the key "a.b.c" and the name "c".
			// Such an id needs at least three segments or the indexing throws.
			string currCostume = ModelManager.Instance.GetCostumeData().GetWear(curTapKind).ID;
			if(currCostume.Contains("Event") == true)
			{
				string[] tempStr = currCostume.Split('.');
				eventCostumeCode = tempStr[1];
				eventCostumeKey = currCostume;
				currCostume = tempStr[2];
			}
			else
			{
				eventCostumeKey = string.Empty;
				eventCostumeCode = string.Empty;
			}

			curClickCostumeName = currCostume;
			curClickCostumeStruct = JsonParse.Instance.GetCostumeV2(curTapKind, currCostume);
			curClickCostumeDisplay = JsonParse.Instance.GetCostumeDisplayV2(currCostume);

			// The info panel shows the worn costume at once. SetButtonState returns early here
			// because no cell is selected yet; SetCurrentCostume selects it once the build ends.
			SetCostumeInfo();
			SetButtonState();
		}

		_UIGrid[(int)curTapKind].Reposition();
		_scrollviewUIPanel.Refresh();
		_UIScrollView.ResetPosition();
	}

	/// <summary>
	/// Builds one event cell and then yields a bool, which Unity treats as waiting one frame. It
	/// then restarts itself by name for the next index, or hands off to CreateScroll after the last
	/// one. With three entries (max 2) it builds indices 0, 1 and 2, then switches.
	/// </summary>
	private IEnumerator CreateEventCostumeScroll()
	{
		bool load = CreateEventCostumeCell(curTapKind, curEventCellCount[(int)curTapKind]);
		yield return load;

		int max = eventCostumeList[(int)curTapKind].Count - 1;

		if(curEventCellCount[(int)curTapKind] < max)
		{
			curEventCellCount[(int)curTapKind]++;
			StartCoroutine("CreateEventCostumeScroll");
		}
		else
		{
			StartCoroutine("CreateScroll");
		}
	}

	/// <summary>
	/// Returns false without creating a cell for a null entry, or for an event that is not enabled
	/// and not owned. The cell is named "cell_" plus the event key, and later code recovers the key
	/// by removing "cell_".
	/// </summary>
	private bool CreateEventCostumeCell(CostumeParts curParts, int Index)
	{
		EventCostumeData eventCostumeData = eventCostumeList[(int)curParts][Index];
		if(eventCostumeData == null)
		{
			return false;
		}

		bool IsMyInven = ModelManager.Instance.GetCostumeData().GetEventCostume(curParts, eventCostumeData.GetKey());

		if(!eventCostumeData.Enable() && !IsMyInven)
		{
			return false;
		}

		GameObject objCell = (GameObject)Instantiate(objBeautySkinEventCell);
		objCell.name = "cell_" + eventCostumeData.GetKey();

		objCell.transform.parent = _UIGrid[(int)curTapKind].gameObject.transform;
		objCell.transform.localScale = new Vector3(1, 1, 1);

		UITexture icon = objCell.GetComponentInChildren<UITexture>();

		Texture tex = MyAssetBundle.LoadTexture("beautyshop", "Icon_" + eventCostumeData.CostumeID);
		GameExtern.ChangeUITextures(icon, tex);

		ChangeEventCellBg(objCell, IsMyInven);

		UIButton btnClick = objCell.GetComponentInChildren<UIButton>();
		// The click handler is bound by the method name "ClickCostume" with the cell itself as its
		// GameObject argument, so ClickCostume always receives the clicked cell.
		EventDelegate EevntDele = new EventDelegate(this, "ClickCostume");
		EevntDele.parameters[0] = new EventDelegate.Parameter();
		EevntDele.parameters[0].obj = objCell;
		EevntDele.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(btnClick.onClick, EevntDele);

		_UIGrid[(int)curTapKind].Reposition();
		_scrollviewUIPanel.Refresh();

		return true;
	}

	/// <summary>
	/// Same one-cell-per-frame loop over the full costume table. After the last index it marks the
	/// open complete and selects whatever the model says is worn.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool load = CreateCell(curTapKind, curCellCount[(int)curTapKind]);
		yield return load;

		int max = costumeTotalList[(int)curTapKind].Count - 1;

		if(curCellCount[(int)curTapKind] < max)
		{
			curCellCount[(int)curTapKind]++;
			StartCoroutine("CreateScroll");
		}
		else
		{
			_IsOpenCompleted = true;
			SetCurrentCostume(curTapKind);
		}
	}

	/// <summary>
	/// Skips a costume that is neither owned nor has a display entry, since it has no price to sell
	/// at. An owned costume without a display entry still gets a cell, with price 0.
	/// </summary>
	private bool CreateCell(CostumeParts curParts, int Index)
	{
		CostumeStructV2 costume_info = costumeTotalList[(int)curParts][Index];
		if(costume_info == null)
		{
			return false;
		}
		bool IsMyInven = true;
		if(costumeInvenList[(int)curParts].Find((CostumeStructV2 item) => item.ID.Equals(costume_info.ID)) == null)
		{
			IsMyInven = false;
		}

		int price = 0;
		CostumeDisplayV2 cd = JsonParse.Instance.GetCostumeDisplayV2(costume_info.ID);
		if(cd == null)
		{
			if(IsMyInven == false)
			{
				return false;
			}
		}
		else
		{
			price = cd.Price;
		}

		GameObject objCell = (GameObject)Instantiate(objBeautySkinCell);
		objCell.name = "cell_" + costume_info.ID;

		objCell.transform.parent = _UIGrid[(int)curTapKind].gameObject.transform;
		objCell.transform.localScale = new Vector3(1, 1, 1);

		UITexture icon = objCell.GetComponentInChildren<UITexture>();
		
		Texture tex = MyAssetBundle.LoadTexture("beautyshop", "Icon_" + costume_info.ID);
		GameExtern.ChangeUITextures(icon, tex);

		ChangeCellBg(objCell, IsMyInven, price);

		UIButton btnClick = objCell.GetComponentInChildren<UIButton>();
		EventDelegate EevntDele = new EventDelegate(this, "ClickCostume");
		EevntDele.parameters[0] = new EventDelegate.Parameter();
		EevntDele.parameters[0].obj = objCell;
		EevntDele.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(btnClick.onClick, EevntDele);

		_UIGrid[(int)curTapKind].Reposition();
		_scrollviewUIPanel.Refresh();

		return true;
	}

	/// <summary>
	/// Lays tabs out left to right with an 18-unit gap, giving the current tab the wider on width.
	/// With start 0, off 100, on 140 and slot 1 current, the x positions are 0, 118, 276 and 394.
	/// Each sprite is then resized to its atlas size, and the scroll bar goes back to the top.
	/// </summary>
	private void ChangeTapButton()
	{
		float startPos = tapButtonStartPos;

		for(int i = 0; i < 4; i++)
		{
			Vector3 pos = btnTap[i].transform.localPosition;
			pos.x = startPos;

			btnTap[i].transform.localPosition = pos;

			if(i == (int)curTapKind)
			{
				btnTap[i].normalSprite = "btn_" + i + "_on_en";
				startPos = startPos + onButtonWidth + 18;
			}
			else
			{
				btnTap[i].normalSprite = "btn_" + i + "_off";
				startPos = startPos + offButtonWidth + 18;
			}

			sprTap[i].width = sprTap[i].GetAtlasSprite().width;
			sprTap[i].height = sprTap[i].GetAtlasSprite().height;
		}

		_UIScrollBar.value = 0;
	}

	/// <summary>
	/// Finds the worn costume's cell by substring match on the name, so the first child whose name
	/// contains the id is taken. If none matches, nothing is selected.
	/// </summary>
	private void SetCurrentCostume(CostumeParts curParts)
	{
		string currCostume = ModelManager.Instance.GetCostumeData().GetWear(curParts).ID;

		Transform temp = _UIGrid[(int)curParts].GetChildList().Find((Transform item) => item.gameObject.name.Contains(currCostume));
		if(temp != null)
		{
			ClickCostume(temp.gameObject);
		}
	}

	/// <summary>
	/// Selected look: swaps to "itembox_2" and resizes to the atlas sprite. Callers apply it after
	/// SelectCell so it overrides the owned/unowned look.
	/// </summary>
	private void ChangeCellBg_Selected(GameObject Cell)
	{
		UIButton btn = Cell.GetComponentInChildren<UIButton>(true);
		btn.normalSprite = "itembox_2";

		UISprite spr = btn.GetComponent<UISprite>();

		spr.width = spr.GetAtlasSprite().width;
		spr.height = spr.GetAtlasSprite().height;
	}

	/// <summary>
	/// The sprite named "TiaraIcon" becomes the icon, and any other sprite found becomes the
	/// background (the last one wins). Unowned cells show the formatted price, coloured red when
	/// the player's Tiara balance is below it: price 1500 with balance 1200 is red, with balance
	/// 1500 white. Owned cells hide the price and show the hold icon.
	/// </summary>
	private void ChangeCellBg(GameObject Cell, bool IsMyInven, int Price)
	{
		UISprite Icon = null;
		UISprite Bg = null;

		UISprite[] sprites = Cell.GetComponentsInChildren<UISprite>(true);

		foreach(UISprite obj in sprites)
		{
			if(obj.name.Equals("TiaraIcon") == true)
			{
				Icon = obj;
			}
			else
			{
				Bg = obj;
			}
		}

		UILabel Price_Text = Cell.GetComponentInChildren<UILabel>(true);
		UIButton BtnClick = Cell.GetComponentInChildren<UIButton>(true);

		if(IsMyInven == false)
		{
			BtnClick.normalSprite = "itembox_0";
		}
		else
		{
			BtnClick.normalSprite = "itembox_1";
		}

		Bg.width = Bg.GetAtlasSprite().width;
		Bg.height = Bg.GetAtlasSprite().height;

		if(IsMyInven == false)
		{
			Icon.spriteName = "itembox_tiara";
			Price_Text.text = Extern.GetByTheThousands(Price);

			if(ModelManager.Instance.GetUserData().Tiara < Price)
			{
				Price_Text.color = new Color( 1f, 0.32f, 0.32f );
			}
			else
			{
				Price_Text.color = new Color( 255 / 255f, 255 / 255f, 255 / 255f ); 
			}
		}
		else
		{
			Price_Text.text = string.Empty;
			Icon.spriteName = "itembox_hold_en";
		}
	}

	/// <summary>
	/// Event cells have no price. Unowned ones show the free icon with empty text; owned ones show
	/// the time left until the model's expiry date, taken from the cell name without "cell_".
	/// </summary>
	private void ChangeEventCellBg(GameObject Cell, bool IsMyInven)
	{
		UISprite Icon = null;
		UISprite Bg = null;
		
		UISprite[] sprites = Cell.GetComponentsInChildren<UISprite>(true);
		
		foreach(UISprite obj in sprites)
		{
			if(obj.name.Equals("TimeIcon") == true)
			{
				Icon = obj;
			}
			else
			{
				Bg = obj;
			}
		}

		UILabel remainingTime = Cell.GetComponentInChildren<UILabel>(true);
		remainingTime.trueTypeFont = Config.Instance.FONT;
		UIButton BtnClick = Cell.GetComponentInChildren<UIButton>(true);
		if(IsMyInven == false)
		{
			BtnClick.normalSprite = "itembox_0";
		}
		else
		{
			BtnClick.normalSprite = "itembox_1";
		}
		
		Bg.width = Bg.GetAtlasSprite().width;
		Bg.height = Bg.GetAtlasSprite().height;

		if(IsMyInven == false)
		{
			Icon.spriteName = "itembox_free";
			remainingTime.text = string.Empty;
		}
		else
		{
			string cusID = Cell.name.Replace("cell_", string.Empty);
			System.TimeSpan timeSpan = ModelManager.Instance.GetCostumeData().GetEventCostumeExpireDay(cusID) - Extern.GetCurTime();
			remainingTime.text = GameExtern.Instance.GetRemainingTime(timeSpan);
			Icon.spriteName = "itembox_time";
		}

	}

	/// <summary>
	/// Restores a cell's normal owned/unowned look and drops the selected frame. Event and regular
	/// cells are told apart by "Event" in the cell name.
	/// </summary>
	private void SelectCell(GameObject Cell, CostumeParts CurrentParts, string ID)
	{
		if(Cell.name.Contains("Event") == true)
		{
			string cusID = Cell.name.Replace("cell_", string.Empty);
			bool IsMyInven = ModelManager.Instance.GetCostumeData().GetEventCostume(CurrentParts, cusID);
			ChangeEventCellBg(Cell, IsMyInven);
		}
		else
		{
			bool IsMyInven = true;
			if(costumeInvenList[(int)CurrentParts].Find((CostumeStructV2 item) => item.ID.Equals(ID)) == null)
			{
				IsMyInven = false;
			}

			int price = 0;
			CostumeDisplayV2 cd = JsonParse.Instance.GetCostumeDisplayV2(ID);
			if(cd != null)
			{
				price = cd.Price;
			}

			ChangeCellBg(Cell, IsMyInven, price);
		}
	}

	/// <summary>
	/// Runs 0.15 s after a click through Invoke by name. It strips any event prefix before changing
	/// the skin. The eye part plays the idle motion and the other parts play the wear motion.
	/// SetInfoWindow runs afterwards because it reads ids from the character, which only now wears
	/// the new item.
	/// </summary>
	private void WearCostume()
	{
		string costumeName = string.Empty;
		if(curClickCostumeName.Contains("Event") == true)
		{
			string[] tempStr = curClickCostumeName.Split('.');
			costumeName = tempStr[2];
		}
		else
		{
			costumeName = curClickCostumeName;
		}
		GameExtern.Instance.m_Norma.ChangeSkin(curTapKind, costumeName);

		if(curTapKind == CostumeParts.EYE)
		{
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, false);
		}
		else
		{
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.WEAR, false);
		}

		skelaniBg.state.SetAnimation(0, "start", false);

		skelaniBg.state.AddAnimation(0, "wait", false, 0f);

		SetInfoWindow();

        Sound.Play(SND.COSTUME_WEAR_SND, false, false);
	}

	/// <summary>
	/// Does nothing while no costume is selected. Only FunctionId 3, 4 and 5 set the icons; any
	/// other value leaves the previous icons in place. Values of 0 or below show "-" and hide the
	/// matching icon and help button. BonusArea must have at least one element.
	/// </summary>
	private void SetCostumeInfo()
	{
		if(curClickCostumeStruct == null)
		{
			return;
		}

		labelCostumeName.text = curClickCostumeStruct.Name;

		switch(curClickCostumeStruct.FunctionId)
		{
			case 3:
				sprBasicAbilityIcon.spriteName = "icon_time";
				sprAddAbilityIcon.spriteName = curClickCostumeStruct.BonusArea[0].ToString() + "_3";
				break;
			case 4:
				sprBasicAbilityIcon.spriteName = "icon_guest";
				sprAddAbilityIcon.spriteName = curClickCostumeStruct.BonusArea[0].ToString() + "_4";
				break;
			case 5:
				sprBasicAbilityIcon.spriteName = "icon_tip";
				sprAddAbilityIcon.spriteName = curClickCostumeStruct.BonusArea[0].ToString() + "_5";
				break;
		}

		int basicValue = curClickCostumeStruct.Value;
		if(basicValue > 0)
		{
			labelBasicAbilityValue.text = "+" + curClickCostumeStruct.Value;
			sprBasicAbilityIcon.gameObject.SetActive(true);
			btnDefaultHelp.gameObject.SetActive(true);
		}
		else
		{
			labelBasicAbilityValue.text = "-";
			sprBasicAbilityIcon.gameObject.SetActive(false);
			btnDefaultHelp.gameObject.SetActive(false);
		}

		int addValue = curClickCostumeStruct.BonusValue(curClickCostumeStruct.BonusArea[0]);
		if(addValue > 0)
		{
			labelAddAbilityValue.text = "+" + curClickCostumeStruct.BonusValue(curClickCostumeStruct.BonusArea[0]);
			sprAddAbilityIcon.gameObject.SetActive(true);
			btnAddHelp.gameObject.SetActive(true);
		}
		else
		{
			labelAddAbilityValue.text = "-";
			sprAddAbilityIcon.gameObject.SetActive(false);
			btnAddHelp.gameObject.SetActive(false);
		}

		if(curClickCostumeDisplay == null)
		{
			labelPriceValue.text = "-";
			btnPriceHelp.gameObject.SetActive(false);
			sprPriceIcon.gameObject.SetActive(false);
		}
		else
		{
			labelPriceValue.text = Extern.GetByTheThousands(curClickCostumeDisplay.Price);
			btnPriceHelp.gameObject.SetActive(true);
			sprPriceIcon.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Returns early until a cell is selected in this part. An owned event item disables Buy and
	/// shows its remaining time. An unowned one enables Buy and shows its duration, for example "7
	/// Days". An owned regular item disables Buy with the hold sprite. Undo is disabled only when
	/// the selected id equals the model's worn id.
	/// </summary>
	private void SetButtonState()
	{
		if(objClickedCell[(int)curTapKind] == null)
		{
			return;
		}
		string cusID = objClickedCell[(int)curTapKind].name.Replace("cell_", string.Empty);
		
		UILabel labelBuyBtn = btnBuy.GetComponentInChildren<UILabel>();
		labelBuyBtn.trueTypeFont = Config.Instance.FONT;
		labelBuyBtn.text = string.Empty;

		if(cusID.Contains("Event") == true)
		{
			EventCostumeData ecd = EventCostume.Instance.GetEventCostumeData(curTapKind, cusID);

			if(ModelManager.Instance.GetCostumeData().GetEventCostume(curTapKind, cusID) == true)
			{
				btnBuy.enabled = false;
				btnBuy.normalSprite = "btn_tryng_en";

				System.TimeSpan timeSpan = ModelManager.Instance.GetCostumeData().GetEventCostumeExpireDay(cusID) - Extern.GetCurTime();
				labelBuyBtn.text = GameExtern.Instance.GetRemainingTime(timeSpan);
			}
			else
			{
				btnBuy.enabled = true;
				btnBuy.normalSprite = "btn_try_en";

				labelBuyBtn.text = ecd.UseDay + " Days";
			}
		}
		else if(costumeInvenList[(int)curTapKind].Find((CostumeStructV2 item) => item.ID.Equals(cusID)) != null)
		{
			btnBuy.enabled = false;
			btnBuy.normalSprite = "btn_hold_en";
		}
		else
		{
			btnBuy.enabled = true;
			btnBuy.normalSprite = "btn_buy_en";
		}

		string currCostume = ModelManager.Instance.GetCostumeData().GetWear(curTapKind).ID;
		if(cusID.Equals(currCostume) == true)
		{
			btnUndo.enabled = false;
			btnUndo.normalSprite = "btn_undo2_en";
		}
		else
		{
			btnUndo.enabled = true;
			btnUndo.normalSprite = "btn_undo_en";
		}
	}

	/// <summary>
	/// Gives the previous selection back its normal look before recording the new cell, then
	/// applies the selected frame on top. The character goes idle now and changes skin 0.15 s
	/// later. Only owned items are put on in the model; unowned ones are previewed on the character
	/// until close restores the worn skins.
	/// </summary>
	private void ClickCostume(GameObject Cell)
	{
		if(Cell == null)
		{
			return;
		}

		if(objClickedCell[(int)curTapKind] != null)
		{
			string Pre_cusID = objClickedCell[(int)curTapKind].name.Replace("cell_", string.Empty);
			SelectCell(objClickedCell[(int)curTapKind], curTapKind, Pre_cusID);
		}
		objClickedCell[(int)curTapKind] = Cell;

		string cusID = Cell.name.Replace("cell_", string.Empty);
		if(cusID.Contains("Event") == true)
		{
			string[] tempStr = cusID.Split('.');
			eventCostumeCode = tempStr[1];
			eventCostumeKey = cusID;
			cusID = tempStr[2];
		}
		else
		{
			eventCostumeKey = string.Empty;
			eventCostumeCode = string.Empty;
		}

		curClickCostumeName = cusID;
		curClickCostumeStruct = JsonParse.Instance.GetCostumeV2(curTapKind, cusID);
		curClickCostumeDisplay = JsonParse.Instance.GetCostumeDisplayV2(cusID);

		SelectCell(Cell, curTapKind, cusID);
		ChangeCellBg_Selected(Cell);

		SetCostumeInfo();
		SetButtonState();

		GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, false);
		Invoke("WearCostume", 0.15f);

		if(eventCostumeCode.Length > 0)
		{
			string eventID = Cell.name.Replace("cell_", string.Empty);
			if(ModelManager.Instance.GetCostumeData().GetEventCostume(curTapKind, eventID) == true)
			{
				ModelManager.Instance.GetCostumeData().EventCostumePutOn(curTapKind, eventID);
			}
		}
		else if(costumeInvenList[(int)curTapKind].Find((CostumeStructV2 item) => item.ID.Equals(cusID)) != null)
		{
			ModelManager.Instance.GetCostumeData().PutOn(curTapKind, curClickCostumeStruct);
		}
	}
	
	/// <summary>
	/// Adds a new TweenScale to the tab on every call, shrinking it from 1.1 to 1 over 0.2 s.
	/// </summary>
	private void SetClickEffect(CostumeParts ClickTap)
	{
		TweenScale ts = btnTap[(int)ClickTap].gameObject.AddComponent<TweenScale>();
		ts.from = new Vector3(1.1f, 1.1f, 1f);
		ts.to = new Vector3(1f, 1f, 1f);
		ts.delay = 0f;
		ts.duration = 0.2f;
		ts.method = UITweener.Method.Linear;
	}

	/// <summary>
	/// Ignored while the current grid is still building or a purchase is pending. curCellCount is
	/// reset so an empty grid builds from index 0. A part with an earlier selection has it
	/// refreshed and re-clicked so the character and model follow it.
	/// </summary>
	private void SetTapAndCostume(CostumeParts Kind)
	{
		if(_IsOpenCompleted == false)
		{
			return;
		}

		if(_IsWaitServerResponse == true)
		{
			return;
		}

        Sound.Play(SND.SELECT_BT_SND, false, false);

		curTapKind = Kind;
		curCellCount[(int)curTapKind] = 0;
		ChangeTapButton();
		SetClickEffect(Kind);
		ShowCostumeList();

		if(objClickedCell[(int)curTapKind] != null)
		{
			string cusID = objClickedCell[(int)curTapKind].name.Replace("cell_", string.Empty);
			if(cusID.Contains("Event") == true)
			{
				string[] tempStr = cusID.Split('.');
				cusID = tempStr[2];
			}
			curClickCostumeName = cusID;
			curClickCostumeStruct = JsonParse.Instance.GetCostumeV2(curTapKind, cusID);
			curClickCostumeDisplay = JsonParse.Instance.GetCostumeDisplayV2(cusID);

			SetCostumeInfo();
			SetButtonState();

			ClickCostume(objClickedCell[(int)curTapKind]);
		}
	}

	/// <summary>
	/// Totals each ability across all four worn parts by FunctionId and shows each part's bonus
	/// value separately. For example, a dress with function 3 value 5 and hair with function 3
	/// value 2 give a time total of "+7". Parts with a bonus of 0 or below get empty text and a
	/// hidden icon.
	/// </summary>
	private void SetInfoWindow()
	{
		int InfoTimeValue = 0;
		int InfoGuestValue = 0;
		int InfoBonusValue = 0;

		UISprite Icon = null;
		UILabel Value = null;

		for (int i = 0 ; i < 4 ; ++i)
		{
			string costuemID = GameExtern.Instance.m_Norma.GetCurWearID((CostumeParts)i);
			CostumeStructV2 costumeStruct = JsonParse.Instance.GetCostumeV2((CostumeParts)i, costuemID);

			switch((CostumeParts)i)
			{
				case CostumeParts.DRESS:
					Icon = sprInfoDressIcon;
					Value = label_InfoDressValue;
					break;
				case CostumeParts.EYE:
					Icon = sprInfoEyeIcon;
					Value = label_InfoEyeValue;
					break;
				case CostumeParts.HAIR:
					Icon = sprInfoHairIcon;
					Value = label_InfoHairValue;
					break;
				case CostumeParts.DOLL:
					Icon = sprInfoDollIcon;
					Value = label_InfoDollValue;
					break;
			}

			switch(costumeStruct.FunctionId)
			{
				case 3:
					{
						InfoTimeValue = InfoTimeValue + costumeStruct.Value;
						Icon.spriteName = costumeStruct.BonusArea[0].ToString() + "_3";
					}
					break;
				case 4:
					{
						InfoGuestValue = InfoGuestValue + costumeStruct.Value;
						Icon.spriteName = costumeStruct.BonusArea[0].ToString() + "_4";
					}
					break;
				case 5:
					{
						InfoBonusValue = InfoBonusValue + costumeStruct.Value;
						Icon.spriteName = costumeStruct.BonusArea[0].ToString() + "_5";
					}
					break;
			}
			
			if(costumeStruct.BonusValue(costumeStruct.BonusArea[0]) > 0)
			{
				Value.text = "+" + costumeStruct.BonusValue(costumeStruct.BonusArea[0]);
				Icon.gameObject.SetActive(true);
			}
			else
			{
				Value.text = string.Empty;
				Icon.gameObject.SetActive(false);
			}
		}
		
		label_InfoTimeValue.text = "+" + InfoTimeValue;
		label_InfoGuestValue.text = "+" + InfoGuestValue;
		label_InfoBonusValue.text = "+" + InfoBonusValue;
	}

	/// <summary>
	/// Hides the toggle while the tween runs so it cannot be clicked again mid-move. The direction
	/// comes from the current open state.
	/// </summary>
	private void ClickInfoWindowShow()
	{
		btnInfoShow.gameObject.SetActive(false);

		tpInfoWindow.enabled = true;
		tpInfoWindow.SetOnFinished(CompletedInfoWindowMove);

		if(isShowInfoWindow == false)
		{
			tpInfoWindow.PlayForward();
		}
		else
		{
			tpInfoWindow.PlayReverse();
		}
	}

	/// <summary>
	/// The state flips only after the tween finishes. The toggle is rotated 180 degrees while the
	/// window is open so it points back.
	/// </summary>
	private void CompletedInfoWindowMove()
	{
		btnInfoShow.gameObject.SetActive(true);
		tpInfoWindow.enabled = false;		
		isShowInfoWindow = !isShowInfoWindow;

		if(isShowInfoWindow == true)
		{
			btnInfoShow.transform.rotation = Quaternion.Euler(0, 0, 180);
		}
		else
		{
			btnInfoShow.transform.rotation = Quaternion.Euler(0, 0, 0);
		}
	}

	private void ClickDressTap()
	{
		SetTapAndCostume(CostumeParts.DRESS);
	}

	private void ClickHairTap()
	{
		SetTapAndCostume(CostumeParts.HAIR);
	}

	private void ClickEyeTap()
	{
		SetTapAndCostume(CostumeParts.EYE);
	}

	private void ClickDollTap()
	{
		SetTapAndCostume(CostumeParts.DOLL);
	}

	/// <summary>
	/// Help buttons do nothing until a costume is selected.
	/// </summary>
	private void ClickNameHelp()
	{
		if(curClickCostumeStruct == null)
		{
			return;
		}

		CostumeInfoPopup.Instance.Init(curClickCostumeStruct);
	}

	/// <summary>
	/// The help text names the ability from FunctionId 3, 4 or 5; any other value leaves the name
	/// empty in the formatted message.
	/// </summary>
	private void ClickDefaultHelp()
	{
		if(curClickCostumeStruct == null)
		{
			return;
		}

		string funcName = string.Empty;

		switch(curClickCostumeStruct.FunctionId)
		{
			case 3:
				funcName = Extern.GetMsg("PLAY_TIME_LV");
				break;
			case 4:
				funcName = Extern.GetMsg("WAIT_TIME_LV");
				break;
			case 5:
				funcName = Extern.GetMsg("BONUS_LV");
				break;
		}

		string msg = string.Format(Extern.GetMsg("COSTUME_EXPLANATION1"), funcName);
		CreateToastMsg(btnDefaultHelp.transform, msg);
	}

	private void ClickAddHelp()
	{
		if(curClickCostumeStruct == null)
		{
			return;
		}

		string func = GameExtern.Instance.GetThemeName(curClickCostumeStruct.BonusArea[0]);

		string msg = string.Format(Extern.GetMsg("COSTUME_EXPLANATION2"), func);
		CreateToastMsg(btnAddHelp.transform, msg);
	}

	private void ClickPriceHelp()
	{
		CreateToastMsg(btnPriceHelp.transform, Extern.GetMsg("COSTUME_EXPLANATION3"));
	}

	/// <summary>
	/// Each help click creates a new toast object positioned from the given button.
	/// </summary>
	private void CreateToastMsg(Transform Trans, string Msg)
	{
		GameObject tempObj = new GameObject("CostumeHelpToast");
		CostumeHelpToast tempHelper = tempObj.AddComponent<CostumeHelpToast>();
		tempHelper.Init(Trans, Msg);
	}

	/// <summary>
	/// Puts every part's model-worn skin back on the character. The current tab goes through
	/// ClickCostume, so its info and buttons refresh too; other parts only get their highlight
	/// moved to the worn cell. Parts whose grid was never built have no children and only get the
	/// skin reset.
	/// </summary>
	private void ClickUndo()
	{
		for(CostumeParts i = CostumeParts.DRESS; i <= CostumeParts.DOLL; i++)
		{
			string costume_id = ModelManager.Instance.GetCostumeData().GetWear(i).ID;
			
			GameExtern.Instance.m_Norma.ChangeSkin(i, costume_id);

			Transform temp = _UIGrid[(int)i].GetChildList().Find((Transform item) => item.gameObject.name.Contains(costume_id));
			if(temp != null)
			{
				if(i == curTapKind)
				{
					ClickCostume(temp.gameObject);
				}
				else
				{
					if(objClickedCell[(int)i] != null)
					{
						string cusID = objClickedCell[(int)i].name.Replace("cell_", string.Empty);
						SelectCell(objClickedCell[(int)i], i, cusID);
					}
					objClickedCell[(int)i] = temp.gameObject;

					SelectCell(temp.gameObject, i, costume_id);
					ChangeCellBg_Selected(temp.gameObject);
				}
			}
		}

		GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, true);
        Sound.Play(SND.COSTUME_REVERT_SND, false, false);
	}

	/// <summary>
	/// The purchase runs only if the player accepts the confirm box.
	/// </summary>
	private void ClickBuy()
	{
		GameExtern.ConfirmBox(Extern.GetMsg("SALE_CONFIRM"), BuyOk);
        Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	/// <summary>
	/// Event items go straight to the request without a balance check. Regular items need a display
	/// entry, and a price above the Tiara balance opens the shop prompt instead of sending.
	/// </summary>
	private void BuyOk()
	{
		if(eventCostumeKey.Length > 0)
		{
			SendEventCostumeBuyPacket(eventCostumeKey, eventCostumeCode);
		}
		else
		{
			if(curClickCostumeDisplay == null)
			{
				return;
			}
			
			if(curClickCostumeDisplay.Price > ModelManager.Instance.GetUserData().Tiara)
			{
				GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_TIARA"), GoShop);
				return;
			}
			
			SendCostumeBuyPacket(curClickCostumeDisplay.Product, curClickCostumeDisplay.Version);
		}
	}

	/// <summary>
	/// Confirm callback of the not-enough prompt; it opens the store on its Tiara tab.
	/// </summary>
	private void GoShop()
	{
		StorePopupBase.Instance.Init(StoreTapKind.Tiara);
	}

	/// <summary>
	/// Re-applies the owned/unowned look and price colour to every cell, for example after a
	/// purchase changes the balance. Only grids holding more than one cell are refreshed, and the
	/// selected cell keeps its selected frame.
	/// </summary>
	public void UpdatePriceColor()
	{
		for(int i = 0; i < 4; i++)
		{
			if(_UIGrid[i].GetChildList().Count > 1)
			{
				for(int j = 0; j < _UIGrid[i].GetChildList().Count; j++)
				{
					GameObject obj = _UIGrid[i].GetChildList()[j].gameObject;
					string temp = obj.name.Replace("cell_", string.Empty);

					if(temp.Contains("Event") == true)
					{
						bool IsMyInven = ModelManager.Instance.GetCostumeData().GetEventCostume((CostumeParts)i, temp);
						ChangeEventCellBg(obj, IsMyInven);
					}
					else
					{
						bool IsMyInven = true;
						if(costumeInvenList[(int)i].Find((CostumeStructV2 item) => item.ID.Equals(temp)) == null)
						{
							IsMyInven = false;
						}

						int price = 0;
						CostumeDisplayV2 cd = JsonParse.Instance.GetCostumeDisplayV2(temp);
						if(cd != null)
						{
							price = cd.Price;
						}

						ChangeCellBg(obj, IsMyInven, price);
					}

					if(obj == objClickedCell[i])
					{
						ChangeCellBg_Selected(obj);
					}
				}
			}
		}
	}

	/// <summary>
	/// Refuses event keys not found in the current part's event data. The flag is set before
	/// pushing so the UI locks until RecvEventCostumeBuyPacket runs.
	/// </summary>
	private void SendEventCostumeBuyPacket(string event_key, string code)
	{
		if(CheckEventCostumeParts(curTapKind, event_key) == false)
		{
			GameExtern.OkBox(Extern.GetMsg("MISSMATCH_COSTUME"));
			return;
		}

		_IsWaitServerResponse = true;

		Request request = new GameObject("Request").AddComponent<Request>();
		
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(event_key, "cus_id");
		request.JsonInsertInt((int)curTapKind, "part");
		request.JsonInsertString(code, "event_code");

		request.DoneFun = RecvEventCostumeBuyPacket;
		request.m_nCmd = Cmds.EVENT_COSTUME_BUY;
		
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Clears the lock first so every outcome unlocks the UI. On success it puts the item on in the
	/// model, re-clicks the selected cell to refresh its look and buttons, and repaints all cells.
	/// The event key and code are cleared whatever the result, so the next BuyOk defaults to the
	/// regular path until a new event cell is clicked.
	/// </summary>
	private void RecvEventCostumeBuyPacket(JSONNode response, Errors error)
	{
		_IsWaitServerResponse = false;

		switch(error)
		{
			case Errors.NO_ERROR:
			{
                Sound.Play(SND.COSTUME_BUY_SND, false, false);

				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

				ModelManager.Instance.GetCostumeData().PutOn(curTapKind, curClickCostumeStruct);

				ClickCostume(objClickedCell[(int)curTapKind]);
				UpdatePriceColor();

				Dictionary<string, object> temp = new Dictionary<string, object>();
				temp.Clear();
				temp.Add("ID_" + curTapKind.ToString(), curClickCostumeStruct.ID);
				GameLog.Instance.LogEvent("BeautyShop Event", temp);
			}
			break;
		case Errors.NOT_ENOUGHT_TIARA:
            Sound.Play(SND.LACK_SND, false, false);
			
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"));
			break;
		}

		eventCostumeCode = string.Empty;
		eventCostumeKey = string.Empty;
	}

	/// <summary>
	/// True when the id exists in the costume table of the given part.
	/// </summary>
	private bool CheckCostumeParts(CostumeParts parts, string id)
	{
		if(JsonParse.Instance.GetCostumeV2(parts, id) == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// True when the id exists in the event data of the given part.
	/// </summary>
	private bool CheckEventCostumeParts(CostumeParts parts, string id)
	{
		if(EventCostume.Instance.GetEventCostumeData(parts, id) == null)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// Checks the product id against the current part's table before locking the UI. It snapshots
	/// the four worn ids, then sends the session key, product, part index and version.
	/// </summary>
	private void SendCostumeBuyPacket(string buy_product, string version)
	{
		if(CheckCostumeParts(curTapKind, buy_product) == false)
		{
			GameExtern.OkBox(Extern.GetMsg("MISSMATCH_COSTUME"));
			return;
		}

		_IsWaitServerResponse = true;

		preHairID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID;
		preEyeID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID;
		preDressID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID;
		preDollID = ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID;

		Request request = new GameObject("Request").AddComponent<Request>();
		
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(buy_product, "cus_id");
		request.JsonInsertInt((int)curTapKind, "part");
		request.JsonInsertString(version, "version");

		request.DoneFun = RecvCostumeBuyPacket;
		request.m_nCmd = Cmds.COSTUME_BUY;
		
		VirtualServer.Instance.PushPacket(request);
	}
	
	/// <summary>
	/// Clears the lock first. On success it refreshes the money display, puts the item on,
	/// refreshes the cells, and logs the spend using the absolute value of the shown price. Error
	/// codes other than NOT_ENOUGHT_TIARA only clear the lock.
	/// </summary>
	private void RecvCostumeBuyPacket(JSONNode response, Errors error)
	{
		_IsWaitServerResponse = false;

		switch(error)
		{
			case Errors.NO_ERROR:
			{
                Sound.Play(SND.COSTUME_BUY_SND, false, false);

				UserMoneyUI.Instance.UpdateUserMoney(true);
				
				DefaultToast.Instance.Init(Extern.GetMsg("PURCHASE_SUCCESS"), 2.0f);

				ModelManager.Instance.GetCostumeData().PutOn(curTapKind, curClickCostumeStruct);

                ClickCostume(objClickedCell[(int)curTapKind]);
				UpdatePriceColor();

				if(curTapKind == CostumeParts.DRESS)
				{
					GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_PLACEHOLDER");	
				}

				GameAnalyticsManager.Instance.GAPurchaseBeautySalonSuccess(curTapKind, curClickCostumeStruct.ID);

				GameAnalyticsManager.Instance.GAPurchaseBeautySalonLog("purchase succeed");

				GameAnalyticsManager.Instance.GAMoenyUseLog("beauty shop store", curClickCostumeStruct.ID, "Tiara", System.Math.Abs(curClickCostumeDisplay.Price));

				Dictionary<string, object> temp = new Dictionary<string, object>();
				temp.Clear();
				temp.Add("ID_" + curTapKind.ToString(), curClickCostumeStruct.ID);
				GameLog.Instance.LogEvent("BeautyShop Payment", temp);
			}
			break;
		case Errors.NOT_ENOUGHT_TIARA:
            Sound.Play(SND.LACK_SND, false, false);
			
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"));
			break;
		}
	}

	private void ClickBeautyShopInfo()
	{
		BeautyShopInfoPopup.Instance.Init();
	}
	
	/// <summary>
	/// Ignored while a purchase reply is pending. Re-applying the model's worn ids removes any
	/// unowned preview from the character before it is hidden and the world character is reskinned.
	/// </summary>
	private void ClickClose()
	{
		if(_IsWaitServerResponse == true)
		{
			return;
		}

		PopupUIManager.Instance.RemoveObject(this.gameObject);

		GameExtern.Instance.m_Norma.ChangeSkin(CostumeParts.HAIR, ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.HAIR).ID);
		GameExtern.Instance.m_Norma.ChangeSkin(CostumeParts.EYE, ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.EYE).ID);
		GameExtern.Instance.m_Norma.ChangeSkin(CostumeParts.DRESS, ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DRESS).ID);
		GameExtern.Instance.m_Norma.ChangeSkin(CostumeParts.DOLL, ModelManager.Instance.GetCostumeData().GetWear(CostumeParts.DOLL).ID);

		GameExtern.Instance.m_Norma.HideNorma();
		WorldManager.Instance.SetChangeSkinWorldNorma();

        Sound.Play(SND.SELECT_BT_SND, false, false);

        if(m_BeautyShopBgm)
        {
            m_BeautyShopBgm.Stop();
        }
        WorldObjectManager.Instance.ResumeSound();

		WorldManager.Instance.SendCostumeEquip();

		Release();
	}

	/// <summary>
	/// Destroying this GameObject triggers OnDestroy, which clears the singleton so a later
	/// Instance call builds a fresh popup.
	/// </summary>
	private void Release()
	{
		UserMoneyUI.Instance.ResetPosition(false);

		Destroy(objPrefab);
		Destroy(this.gameObject);
	}
}
