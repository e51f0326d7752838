/*
 * Builds and runs the upgrade popup, whose two tabs list the current area's item upgrades, one
 * scrolling grid of cells per tab. Init turns item tables and the player's levels into
 * per-attribute dictionaries and two ordered lists. It then builds the popup and plays its open
 * animation. EndOpen starts a coroutine that builds one cell per frame. An upgrade click goes
 * through a confirm box, a money check and a server request. The reply raises the stored level and
 * plays a Spine effect, and isWaitServerResponse blocks further input until that effect completes.
 * ClickClose saves the last stage seen, and Release destroys everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Spine.Unity; 


/// <summary>
/// 업그레이드 UI
/// </summary>
public class UpgradePopup : MonoBehaviour
{
	private static UpgradePopup _instance = null;
	/// <summary>
	/// Lazy singleton: returns the cached component, else the first UpgradePopup found in the
	/// scene, else a new GameObject named "UpgradePopup" with the component added.
	/// </summary>
	public static UpgradePopup Instance
	{
		get
		{
			// Unity's overloaded bool test treats a destroyed component as false, so a popup
			// destroyed earlier is replaced here rather than returned.
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof( UpgradePopup )) as UpgradePopup;
				if (!_instance) {
					GameObject tmpObj = new GameObject ("UpgradePopup");
					_instance = tmpObj.AddComponent (typeof( UpgradePopup )) as UpgradePopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Reports whether an instance is cached without creating one, unlike Instance. Unity's == also
	/// treats a destroyed object as null.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	private GameObject			objPrefab = null;
	private UIButton			btnKitchenTap = null;
	private UIButton			btnInteriorTap = null;
	private UIScrollBar			_UIScrollBar = null;
	private UILabel				labelKitchenTitle = null;
	private UILabel				labelInteriorTitle = null;
	private UISprite			sprTypeIcon = null;
	private UISprite			sprCoinIcon = null;
	private UISprite			sprGemIcon = null;
	private UILabel				labelExplain = null;
	private UIPanel				_ScrollViewUIPanel = null;
	private UIScrollView		_UIScrollView = null;
	/// <summary>
	/// Index 0 is the kitchen grid and index 1 the interior grid; CreatePopup fills them by
	/// GameObject name, and iCurTapKind selects between them.
	/// </summary>
	private UIGrid[]			_UIGrid = new UIGrid[2];
	private UIWidget			widgetBg = null;

	/// <summary>
	/// Current tab index; it indexes both _UIGrid and _UpgradeList and decides which grid
	/// CreateCell, UpdateCell and RunUpgrade work on.
	/// </summary>
	private int                             iCurTapKind = 0;

	/// <summary>
	/// Six lookup tables keyed by item ID string, one per upgrade attribute; RecvItemUpgradePacket
	/// uses the reply's func_id to pick the table and item_id to find the entry.
	/// </summary>
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellSlotDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellTimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellPriceDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellPlaytimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellWaittimeDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	private Dictionary<string,UPGRADE_CELL_INFOMATION>	m_CellBonusDic = new Dictionary<string, UPGRADE_CELL_INFOMATION>();
	/// <summary>
	/// Ordered cell data per tab: index 0 is built by SetKitchenData and index 1 by
	/// SetInteriorData; the cell order in each grid follows this order.
	/// </summary>
	private List<UPGRADE_CELL_INFOMATION>[] _UpgradeList = new List<UPGRADE_CELL_INFOMATION>[2];

	/// <summary>
	/// Set only when the open animation calls EndOpen; upgrade clicks and closing are ignored until
	/// then.
	/// </summary>
	private bool				isOpenCompleted = false;
	/// <summary>
	/// True from sending an upgrade request until the effect finishes or the request fails; while
	/// set, tab, upgrade and close clicks all return early.
	/// </summary>
	private bool				isWaitServerResponse = false;
    
	/// <summary>
	/// Progress of the CreateScroll coroutine: the index of the next cell to build and the cell
	/// count of the tab being built.
	/// </summary>
	private int					curCellCount = 0;
    private int					maxCellCount = 0;

	/// <summary>
	/// Highest stage the player had seen when the popup last closed, per area; kitchen cells with a
	/// higher OpenStage get the "new" marks.
	/// </summary>
	private int					lastLookStage = 0;

	/// <summary>
	/// Cell being refreshed after a successful upgrade, kept so EndUpdateEffect can run later by
	/// Invoke with no arguments.
	/// </summary>
	private UPGRADE_CELL_INFOMATION curUpgradeCellInfo = null;
	private GameObject			curUpgradeCellObject = null;
	private SkeletonAnimation	upgradeAni = null;

	private GameObject			objUpgradeCell_Close_Resource = null;
	private GameObject			objUpgradeCell_Open_Resource = null;
	private GameObject			objUpgradeBtn_Max_Resource = null;
	private GameObject			objUpgradeBtn_CoinGem_Resource = null;
	private GameObject			objUpgradeBtn_Gem_Resource = null;
	private GameObject			objUpgradeBtn_Coin_Resource = null;
	/// <summary>
	/// Cell whose upgrade button was pressed, kept across the confirm box because the RunUpgrade
	/// callback takes no parameters.
	/// </summary>
	private GameObject			m_objSelectCellBuffer = null;

	/// <summary>
	/// Stage passed to Init; in tutorial mode it picks the tutorial sequence and how far the
	/// kitchen list is scrolled.
	/// </summary>
	private int					focusStage = 0;
	private bool				isTutorial = false;
	/// <summary>
	/// Remembers which shortfall opened the shop prompt, so GoShop opens the coin tab (true) or the
	/// gem tab (false).
	/// </summary>
	private bool				bGoCoinShop = false;

	/// <summary>
	/// 팝업이 생성된 후 초기화 필요시 이걸 사용하지 마시고 {popup_name}Popup.Instance.Init() 을 만들어서 사용해주세요.
	/// </summary>
	void OnDestroy()
	{
		// Clearing the static lets the next Instance access create a fresh popup instead of
		// returning a destroyed one.
		_instance = null;
		objPrefab = null;
		objUpgradeCell_Close_Resource = null;
		objUpgradeCell_Open_Resource = null;
		objUpgradeBtn_Max_Resource = null;
		objUpgradeBtn_CoinGem_Resource = null;
		objUpgradeBtn_Gem_Resource = null;
		objUpgradeBtn_Coin_Resource = null;
	}

	/// <summary>
	/// Opens the popup on tab Tap. Data must be built before CreatePopup and the cell prefabs
	/// loaded before the scroll starts. Cells are not built here: building waits for the open
	/// animation's EndOpen callback, which also loads the button prefabs.
	/// </summary>
	public void Init(int Tap, bool tutorial, int stage)
	{
        isOpenCompleted = false;
        isTutorial = tutorial;
		iCurTapKind = Tap;
		focusStage = stage;
		// The per-area look stage is stored in Config under the area's name, and ClickClose
		// updates it.
		lastLookStage = Config.Instance.m_UpgradeLookStage[GameExtern.Instance.AreaItem.ToString()].AsInt;

		PopupUIManager.Instance.AddPopup(this.gameObject);

		UserMoneyUI.Instance.UpdateUserMoney(true);

		// Data Init
		SetKitchenData();
		// Both tabs' data are built up front, so switching tabs later only has to create cell
		// objects.
		SetInteriorData();

		// Object Create
		CreatePopup();

		objUpgradeCell_Close_Resource = Resources.Load("Over100/StageUI/UpgradeCell_Close") as GameObject;
		objUpgradeCell_Open_Resource = Resources.Load("Over100/StageUI/UpgradeCell_Open") as GameObject;

        UIWidget[] components = this.objPrefab.GetComponentsInChildren<UIWidget>();
        // Only the first widget named "Bg" is animated; its grow animation calls "EndOpen" on this
        // object when it finishes, and widgetBg keeps it for the close animation.
        foreach (UIWidget tmpCompo in components)
        {
            if (tmpCompo.name.Equals("Bg"))
            {
                this.widgetBg = tmpCompo;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(tmpCompo.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }
        
		Sound.Play(SND.UPGRADE_BT_SND);

		if (isTutorial) 
		{
            // Delayed by 0.3 seconds through Invoke, so the tutorial starts a moment after the
            // popup has appeared.
            Invoke("CheckTutorial", 0.3f);
        }

        // The kitchen tab's "new" badge stays visible only when some opened kitchen cell unlocked
        // after the last stage seen; see CheckNewMark.
        if (!CheckNewMark(UPGRADE_TAP_KIND.Kitchen))
        {
            objPrefab.transform.Find("Bg/Panel/new_kitchen").gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Starts one of two tutorial sequences: focusStage 2 picks the first, and any other value
	/// picks the second.
	/// </summary>
	void CheckTutorial()
	{
		if (focusStage == 2) 
		{
            UITutorialManager.Instance.InitUITutorialManager("Upgrade_T_3001", true);
        }
        else
        {
            UITutorialManager.Instance.InitUITutorialManager("Upgrade_S_3007", true);
        }
    }

	/// <summary>
	/// Callback of the open animation. It loads the upgrade button prefabs that SetUpgradeBtn
	/// needs, then starts building the current tab's cells from index 0.
	/// </summary>
	void EndOpen()
	{
		isOpenCompleted = true;

		objUpgradeBtn_Max_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Max") as GameObject;
		objUpgradeBtn_CoinGem_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_CoinGem") as GameObject;
		objUpgradeBtn_Gem_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Gem") as GameObject ;
		objUpgradeBtn_Coin_Resource = Resources.Load("Over100/StageUI/UpgradeBtn_Coin") as GameObject ;

        curCellCount = 0;
        maxCellCount = this._UpgradeList[iCurTapKind].Count;

        StartCoroutine("CreateScroll");
    }

	/// <summary>
	/// Instantiates the popup prefab under "UI Root" and finds its scroll view, scroll bar, grids,
	/// tab buttons and tab labels by child name. Both tabs stay disabled until CreateScroll
	/// finishes building cells.
	/// </summary>
	private void CreatePopup()
	{
		this.objPrefab = Instantiate(Resources.Load("Over100/StageUI/UpgradePopup")) as GameObject ;
		GameObject uiRoot = GameObject.Find("UI Root");
		this.objPrefab.transform.parent = uiRoot.transform;
		this.objPrefab.transform.localScale = new Vector3(1, 1, 1);
		// The popup sits 58.63 units below the root's centre.
		this.objPrefab.transform.localPosition = new Vector3(0, -58.63f, 0);

		this._UIScrollView = this.objPrefab.GetComponentInChildren<UIScrollView>();
		this._ScrollViewUIPanel = this._UIScrollView.GetComponent<UIPanel>();

		this._UIScrollBar = this.objPrefab.GetComponentInChildren<UIScrollBar>();

		UIGrid[] _uigrids = this.objPrefab.GetComponentsInChildren<UIGrid>();
		foreach (UIGrid _tmpgrid in _uigrids)
		{
			if( _tmpgrid.name.Equals("KitchenGrid") ) 
			{
				this._UIGrid[0] = _tmpgrid;
			}
			else if( _tmpgrid.name.Equals("InteriorGrid") ) 
			{
				this._UIGrid[1] = _tmpgrid;
			}
		}

		UIButton[] btns = this.objPrefab.GetComponentsInChildren<UIButton>() ;
		foreach( UIButton tmpBtn in btns )
		{
			if( tmpBtn.name.Equals("CloseBtn") ) 
			{
				// The close button is wired here, but its handler is not kept in a field.
				tmpBtn.onClick.Add(new EventDelegate(ClickClose));
			}
			else if( tmpBtn.name.Equals("KitchenTapBtn") ) 
			{
				this.btnKitchenTap = tmpBtn;
				this.btnKitchenTap.onClick.Add(new EventDelegate(ClickKitchenTap));
			}
			else if( tmpBtn.name.Equals("InteriorTapBtn") ) 
			{
				this.btnInteriorTap = tmpBtn;
				this.btnInteriorTap.onClick.Add(new EventDelegate(ClickInteriorTap));
			}
		}

		(this.btnKitchenTap.enabled) = false;
		(this.btnInteriorTap.enabled) = false;

		UILabel[] labels = this.objPrefab.GetComponentsInChildren<UILabel>() ;
		foreach( UILabel label in labels )
		{
			if( label.name.Equals("KitchenLabel") )
			{
				label.trueTypeFont = Config.Instance.FONT;
				this.labelKitchenTitle = label;
				label.text = Extern.GetMsg("STAGE_SCREEN_TEXT12");
			}
			else if( label.name.Equals("InteriorLabel") ) 
			{
				label.trueTypeFont = Config.Instance.FONT;
				this.labelInteriorTitle = label;
				label.text = Extern.GetMsg("STAGE_SCREEN_TEXT13");
			}
		}

		// Draws the starting tab as selected and resets the scroll bar.
		this.ChangeTapButton();
    }

    /// <summary>
    /// Builds one cell, then yields one frame by returning a bool, then restarts itself by name for
    /// the next index. With 3 cells, indices 0, 1 and 2 are built over three frames; at index 2 the
    /// test 2 &lt; 2 fails and the else branch runs. With 0 cells, CreateCell(0) returns at once
    /// and the tabs are re-enabled.
    /// </summary>
    private IEnumerator CreateScroll()
    {
        bool load = CreateCell(curCellCount);

        yield return load;

        if ( this.curCellCount < this.maxCellCount - 1 )
        {
            this.curCellCount++;

            this.StartCoroutine("CreateScroll");
        }
        else
        {
            (this.btnKitchenTap.enabled) = true;
            (this.btnInteriorTap.enabled) = true;

            // On the kitchen tab in the tutorial, the list is scrolled to a quarter for stage 2 or
            // three quarters for stage 4. Scrolling is then locked until the tutorial's upgrade
            // press in RunUpgrade.
            if (iCurTapKind == 0 && isTutorial)
            {
                if (focusStage == 2)
                {
                    this._UIScrollView.SetDragAmount(0.25f, 0f, false);
                    this._UIScrollBar.value = 0.25f;
                }
                else if (focusStage == 4)
                {
                    this._UIScrollView.SetDragAmount(0.75f, 0f, false);
                    this._UIScrollBar.value = 0.75f;
                }
                this._UIScrollView.enabled = false;
            }
        }
    }

	/// <summary>
	/// Creates the cell for Index on the current tab, named "cell_" + KEY; RunUpgrade, UpdateCell
	/// and UpdatePriceColor later find the data by stripping that prefix. Level 0 uses the closed
	/// prefab and shows the opening stage; otherwise it shows values and an upgrade button. An
	/// out-of-range Index does nothing and still returns true.
	/// </summary>
	private bool CreateCell( int Index )
	{
		List<UPGRADE_CELL_INFOMATION> tmpList = this._UpgradeList[iCurTapKind];
		if( Index >= tmpList.Count )
		{
			return true;
		}
		UPGRADE_CELL_INFOMATION tmpInfo = tmpList[Index];

		GameObject tmpCellObj ;
		if (tmpInfo.Lv == 0)
		{
			tmpCellObj = Instantiate<GameObject>(objUpgradeCell_Close_Resource);
		}
		else
		{
			tmpCellObj = Instantiate<GameObject>(objUpgradeCell_Open_Resource);
		}

		tmpCellObj.name = "cell_" + tmpInfo.KEY ;
		tmpCellObj.transform.parent = _UIGrid[iCurTapKind].gameObject.transform;
		tmpCellObj.transform.localScale = new Vector3(1, 1, 1 );

		UILabel[] labels = tmpCellObj.GetComponentsInChildren<UILabel>();
		foreach (UILabel tmpLabel in labels)
		{
			if (tmpLabel.name.Equals("Name"))
			{
				tmpLabel.trueTypeFont = Config.Instance.FONT;
				tmpLabel.text = tmpInfo.Name;
			}
			else if (tmpLabel.name.Equals("Explain"))
			{
				tmpLabel.trueTypeFont = Config.Instance.FONT;
				// labelExplain, sprTypeIcon, sprCoinIcon and sprGemIcon are shared fields
				// overwritten for each new cell; SetTypeAndValue writes through sprTypeIcon, so it
				// must run right after the cell's sprites are captured here.
				labelExplain = tmpLabel;
			}
		}

		UISprite[] sprites = tmpCellObj.GetComponentsInChildren<UISprite>();
		foreach (UISprite tmpSpr in sprites)
		{
			if (tmpSpr.name.Equals("TypeIcon"))
			{
				sprTypeIcon = tmpSpr;
			}
			if (tmpSpr.name.Equals("coin_icon"))
			{
				sprCoinIcon = tmpSpr;
			}
			if (tmpSpr.name.Equals("gem_icon"))
			{
				sprGemIcon = tmpSpr;
			}
			if (tmpSpr.name.Equals("NewIcon"))
			{
                tmpSpr.gameObject.SetActive(false);
                // The "new" icon is hidden first and shown again only on the kitchen tab for items
                // whose OpenStage is above lastLookStage, whatever their level.
                if( iCurTapKind == 0 && tmpInfo.OpenStage > lastLookStage ) {
                    tmpSpr.gameObject.SetActive(true);
                }                
			}			
		}

		this.SetGrade(tmpCellObj, tmpInfo);

		if (tmpInfo.Lv == 0)
		{
			// A locked cell's icon is drawn at alpha 0.65 with the percent argument left at 1.
			this.SetIconImage(tmpCellObj, tmpInfo, 1f, 0.65f);

			this.labelExplain.text = string.Format(Extern.GetMsg("OPEN_STAGE"), tmpInfo.OpenStage);
		}
		else
		{
			this.SetIconImage(tmpCellObj, tmpInfo);

			this.SetTypeAndValue(tmpCellObj, tmpInfo);

			this.SetUpgradeBtn(tmpCellObj, tmpInfo);
		}

		// The grid is repositioned and the panel refreshed after every added cell, so cells appear
		// one by one as the coroutine runs.
		this._UIGrid[iCurTapKind].Reposition();
		this._ScrollViewUIPanel.Refresh();

		return true;
	}

	/// <summary>
	/// The selected tab uses the "tab" sprite at y 307, and its icon and label move up by 13 units;
	/// the other uses "tab2" at y 320. The scroll bar is reset to the top on each tab change.
	/// </summary>
	private void ChangeTapButton()
	{
		UISprite tmpSpr = this.btnKitchenTap.gameObject.GetComponent<UISprite>();
		if (this.iCurTapKind == (int)UPGRADE_TAP_KIND.Kitchen)
		{
			this.btnKitchenTap.normalSprite = "tab";
			tmpSpr.spriteName = "tab";
			tmpSpr.MakePixelPerfect();
			tmpSpr.transform.localPosition = new Vector3(-395, 307, 0);
			tmpSpr.transform.Find("KitchenIcon").localPosition = new Vector3(-75.21f, 63f);
			tmpSpr.transform.Find("KitchenLabel").localPosition = new Vector3(10f, 58f);
		}
		else
		{
			this.btnKitchenTap.normalSprite = "tab2";
			tmpSpr.spriteName = "tab2";
			tmpSpr.MakePixelPerfect();
			tmpSpr.transform.localPosition = new Vector3(-395, 320, 0);
			tmpSpr.transform.Find("KitchenIcon").localPosition = new Vector3(-75.21f, 50f);
			tmpSpr.transform.Find("KitchenLabel").localPosition = new Vector3(10f, 45.1f);
		}

		UISprite tmpSpr2 = this.btnInteriorTap.gameObject.GetComponent<UISprite>();
		if (this.iCurTapKind == (int)UPGRADE_TAP_KIND.Interior)
		{
			this.btnInteriorTap.normalSprite = "tab";
			tmpSpr2.spriteName = "tab";
			tmpSpr2.MakePixelPerfect();
			tmpSpr2.transform.localPosition = new Vector3(404, 307, 0);
			tmpSpr2.transform.Find("InteriorIcon").localPosition = new Vector3(-75.21f, 63f);
			tmpSpr2.transform.Find("InteriorLabel").localPosition = new Vector3(-22.79f, 58f);
		}
		else
		{
			this.btnInteriorTap.normalSprite = "tab2";
			tmpSpr2.spriteName = "tab2";
			tmpSpr2.MakePixelPerfect();
			tmpSpr2.transform.localPosition = new Vector3(404, 320, 0);
			tmpSpr2.transform.Find("InteriorIcon").localPosition = new Vector3(-75.21f, 50f);
			tmpSpr2.transform.Find("InteriorLabel").localPosition = new Vector3(-22.79f, 45f);
		}

		this._UIScrollBar.value = 0f;
	}

	/// <summary>
	/// Passes the cell data to the cell's UpgradeSlotCtrl, if the prefab has one; cells without it
	/// are left unchanged.
	/// </summary>
	private void SetGrade(GameObject cellObejct, UPGRADE_CELL_INFOMATION Info)
	{
		UpgradeSlotCtrl slotCtrl = cellObejct.GetComponentInChildren<UpgradeSlotCtrl>();
		if (slotCtrl != null)
		{
			slotCtrl.InitData(Info);
		}
	}

	/// <summary>
	/// Loads the item's icon texture from the current area's asset bundle. Percent and Alpha are
	/// passed to ChangeUITextures; locked cells use alpha 0.65.
	/// </summary>
	private void SetIconImage(GameObject cellObject, UPGRADE_CELL_INFOMATION Info, float Percent = 1f, float Alpha =  1f)
	{
		UITexture tmpIcon = cellObject.GetComponentInChildren<UITexture>();

		Texture imageTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), Info.ImageIcon);
        
		GameExtern.ChangeUITextures(tmpIcon, imageTexture, Percent, Alpha);
	}

	/// <summary>
	/// Chooses the type icon sprite and the localized type caption from the item's attribute, then
	/// fills the current and next values. An attribute not in the switch leaves the caption empty
	/// and the sprite unchanged.
	/// </summary>
	private void SetTypeAndValue(GameObject cellObject, UPGRADE_CELL_INFOMATION Info)
	{
		string tmpTypeStr = string.Empty;
		switch( Info.m_ItemAttribute.Attr )
		{
			case UpgradeAttribute.OperationTime:
				this.sprTypeIcon.spriteName = "type_icon_time";
				tmpTypeStr = Extern.GetMsg("OPERATION_LV");
				break;
			case UpgradeAttribute.PlayTime:
				this.sprTypeIcon.spriteName = "type_icon_playtime";
				tmpTypeStr = Extern.GetMsg("PLAY_TIME_LV");
				break;
			case UpgradeAttribute.WaitTime:
				this.sprTypeIcon.spriteName = "type_icon_time_waiting";
				tmpTypeStr = Extern.GetMsg("WAIT_TIME_LV");
				break;
			case UpgradeAttribute.Bonus:
				this.sprTypeIcon.spriteName = "type_icon_tip";
				tmpTypeStr = Extern.GetMsg("BONUS_LV");
				break;
			case UpgradeAttribute.Price:
				this.sprTypeIcon.spriteName = "type_icon_price";
				tmpTypeStr = Extern.GetMsg("PRICE_LV");
				break;
			case UpgradeAttribute.Slot:
				this.sprTypeIcon.spriteName = "type_icon_slot";
				tmpTypeStr = Extern.GetMsg("SLOT_LV");
				break;
		}
		sprTypeIcon.MakePixelPerfect();

		UILabel[] labels = cellObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel tmpLabel in labels)
		{
			if (tmpLabel.name.Equals("CurValue"))
			{				
				tmpLabel.text = Info.m_ItemAttribute.Now.ToString();
			}
			else if (tmpLabel.name.Equals("NextValue"))
			{							
				tmpLabel.text = Info.m_ItemAttribute.Next.ToString();
			}
			else if (tmpLabel.name.Equals("TypeName"))
			{
				tmpLabel.trueTypeFont = Config.Instance.FONT;
				tmpLabel.text = tmpTypeStr;
			}
		}
	}

	/// <summary>
	/// Replaces the cell's upgrade button. The first UIButton already under the cell is destroyed,
	/// so running this again after an upgrade leaves one button. A max-level item gets the MAX
	/// button. Otherwise the prefab depends on the cost: coin and gem, gem only, or coin only.
	/// </summary>
	private void SetUpgradeBtn( GameObject objCell, UPGRADE_CELL_INFOMATION Info )
	{
		UIButton prevBtn = objCell.GetComponentInChildren<UIButton>();
		if( prevBtn != null ) {
			Destroy(prevBtn.gameObject);
		}
		
        GameObject objUpgradeBtn = null;

        if (Info.Lv == Info.MaxLv )
        {
			objUpgradeBtn = Instantiate<GameObject>(objUpgradeBtn_Max_Resource);
			UILabel tmpLabel = objUpgradeBtn.gameObject.transform.Find("Label").gameObject.GetComponent<UILabel>();
			tmpLabel.trueTypeFont = Config.Instance.FONT;
			tmpLabel.text = Extern.GetMsg( "UPGRADE_MAXLEVEL" );
        }
        else
        {
            if (Info.Coin > 0 && Info.Gem > 0)
            {
				objUpgradeBtn = Instantiate<GameObject>(objUpgradeBtn_CoinGem_Resource);
			}
			else if (Info.Coin == 0 && Info.Gem > 0)
			{
				objUpgradeBtn = Instantiate<GameObject>(objUpgradeBtn_Gem_Resource);
			}
			else if (Info.Coin > 0 && Info.Gem == 0)
			{
				objUpgradeBtn = Instantiate<GameObject>(objUpgradeBtn_Coin_Resource);
			}
		}
		// The button is named "UpgradeBtn_" + ID because the tutorial check in RunUpgrade looks
		// for a press on that name.
		objUpgradeBtn.name = "UpgradeBtn_" + Info.ID;
		objUpgradeBtn.transform.parent = objCell.transform;
		objUpgradeBtn.transform.localPosition = new Vector3(0, -230, -1);
		objUpgradeBtn.transform.localScale = new Vector3(1, 1, 1);

		UIButton tmpBtn = objUpgradeBtn.GetComponent<UIButton>();
		if( tmpBtn != null )
		{
			// The click calls ClickUpgrade by name, with the cell GameObject as its one parameter,
			// so the handler knows which cell was pressed.
			EventDelegate tmpDelegate = new EventDelegate(this, "ClickUpgrade");
			tmpDelegate.parameters[0] = new EventDelegate.Parameter();
			tmpDelegate.parameters[0].obj = objCell;
			tmpDelegate.parameters[0].expectedType = typeof(GameObject);
			EventDelegate.Add(tmpBtn.onClick, tmpDelegate);
		}       
		this.UpgradeBtnPriceColor(objUpgradeBtn, Info);
	}

	/// <summary>
	/// Writes the coin and gem costs with thousands separators and turns each one red when the
	/// player holds less than it, white otherwise.
	/// </summary>
	private void UpgradeBtnPriceColor( GameObject objUpgradeBtn, UPGRADE_CELL_INFOMATION Info )
	{
		UILabel[] labels = objUpgradeBtn.GetComponentsInChildren<UILabel>();
		foreach( UILabel label in labels )
		{
			if (label.name.Equals("coin_count"))
			{
				label.text = Extern.GetByTheThousands(Info.Coin);
				label.color = Color.white;
				if (ModelManager.Instance.GetUserData().Coin < Info.Coin)
				{
					label.color = Color.red;
				}
			}
			else if (label.name.Equals("gem_count"))
			{
				label.text = Extern.GetByTheThousands(Info.Gem);
				label.color = Color.white;
				if (ModelManager.Instance.GetUserData().Gem < Info.Gem)
				{
					label.color = Color.red;
				}
			}
		}
	}
   
	/// <summary>
	/// Builds the kitchen list. Items of type "M" give slot and operation-time entries, "T" gives
	/// slot entries, and "B" and "S" give price entries, each only when that attribute's max level
	/// is above 1. Dictionary.Add throws on a repeated key, so an ID must not appear twice for the
	/// same attribute. The final order is slots, then times, then prices.
	/// </summary>
	private void SetKitchenData()
	{
		List<ItemStruct> tmpList = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "M");
		foreach (ItemStruct tmpItem in tmpList)
		{
			int tmpSlotLv = ModelManager.Instance.GetItemData().GetSlotLv(tmpItem.ID);
			if (tmpItem.MaxSlotLevel > 1) { // 1보다 클때만 생성
				this.m_CellSlotDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpSlotLv, tmpItem.MaxSlotLevel, UpgradeAttribute.Slot));
			}

			int tmpTimeLv = ModelManager.Instance.GetItemData().GetOperationLv(tmpItem.ID);
			if (tmpItem.MaxOperationLevel > 1) { // 1보다 클때만 생성
				this.m_CellTimeDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpTimeLv, tmpItem.MaxOperationLevel, UpgradeAttribute.OperationTime));
			}
		}

		tmpList = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "T");
		foreach (ItemStruct tmpItem in tmpList)
		{
			int tmpSlotLv = ModelManager.Instance.GetItemData().GetSlotLv(tmpItem.ID);
			if (tmpItem.MaxSlotLevel > 1) { // 1보다 클때만 생성
				this.m_CellSlotDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpSlotLv, tmpItem.MaxSlotLevel, UpgradeAttribute.Slot));
			}
		}

		tmpList = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "B");
		foreach (ItemStruct tmpItem in tmpList)
		{
			int tmpPriceLv = ModelManager.Instance.GetItemData().GetPriceLv(tmpItem.ID);
			if (tmpItem.MaxPriceLevel > 1) { // 1보다 클때만 생성
				this.m_CellPriceDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpPriceLv, tmpItem.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}

		tmpList = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "S");
		foreach (ItemStruct tmpItem in tmpList)
		{
			int tmpPriceLv = ModelManager.Instance.GetItemData().GetPriceLv(tmpItem.ID);
			if (tmpItem.MaxPriceLevel > 1) { // 1보다 클때만 생성
				this.m_CellPriceDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpPriceLv, tmpItem.MaxPriceLevel, UpgradeAttribute.Price));
			}
		}

		List<UPGRADE_CELL_INFOMATION> Slotlist = this.m_CellSlotDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> Timelist = this.m_CellTimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> Pricelist = this.m_CellPriceDic.Values.ToList();

		// In area A_0016 the last price entry moves to index 1 of the price list, and the entries
		// after it shift down one place.
		if (GameExtern.Instance.AreaItem == AreaItems.A_0016)
		{
			Insert<UPGRADE_CELL_INFOMATION>(Pricelist, 1, Pricelist.Count - 1);
		}

		_UpgradeList[0] = Slotlist.Concat(Timelist).Concat(Pricelist).ToList();
	}

	/// <summary>
	/// Moves list[value] to index focus and shifts list[focus..] one place later, writing over
	/// list[value]. The result is a move only when value is the last index. Example: [a,b,c,d] with
	/// focus 1 and value 3 gives [a,d,b,c].
	/// </summary>
	public static void Insert<T>(IList<T> list, int focus, int value) 
	{
		T temp = list[value];
		
		for (int i = focus; i < list.Count; i++)
		{	
			T temp2 = list[i];	
			list[i] = temp;		
			temp = temp2;	
		}
	}

	/// <summary>
	/// Builds the interior list from items of type "I". Unlike the kitchen, an entry is added only
	/// when the player's current level for that attribute is above 0, and max levels do not decide
	/// inclusion. The order is playtime, then wait time, then bonus entries.
	/// </summary>
	private void SetInteriorData()
	{
		List<ItemStruct> tmpList = JsonParse.Instance.GetItemList(GameExtern.Instance.AreaItem, "I");
		foreach (ItemStruct tmpItem in tmpList)
		{
			int tmpPlaytimeLv = ModelManager.Instance.GetItemData().GetPlaytimeLv(tmpItem.ID);
			if( tmpPlaytimeLv > 0 )
			{
				this.m_CellPlaytimeDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpPlaytimeLv, tmpItem.MaxPlaytimeLevel, UpgradeAttribute.PlayTime));
			}

			int tmpWaittimeLv = ModelManager.Instance.GetItemData().GetWaittimeLv(tmpItem.ID);
			if( tmpWaittimeLv > 0 )
			{
				this.m_CellWaittimeDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpWaittimeLv, tmpItem.MaxWaittimeLevel, UpgradeAttribute.WaitTime));
			}

			int tmpBonusLv = ModelManager.Instance.GetItemData().GetBonusLv(tmpItem.ID);
			if( tmpBonusLv > 0 )
			{
				this.m_CellBonusDic.Add(tmpItem.ID.ToString(), new UPGRADE_CELL_INFOMATION(tmpItem.ID, tmpItem.Name, tmpBonusLv, tmpItem.MaxBonusLevel, UpgradeAttribute.Bonus));
			}
		}

		List<UPGRADE_CELL_INFOMATION> Playlist = this.m_CellPlaytimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> Waitlist = this.m_CellWaittimeDic.Values.ToList();
		List<UPGRADE_CELL_INFOMATION> Bonuslist = this.m_CellBonusDic.Values.ToList();

		_UpgradeList[1] = Playlist.Concat(Waitlist).Concat(Bonuslist).ToList();
	}

	/// <summary>
	/// Shows the kitchen grid and hides the interior grid. The kitchen cells are built the first
	/// time the grid is empty, with both tabs disabled until CreateScroll finishes. Ignored while
	/// the popup manager blocks clicks or an upgrade is pending.
	/// </summary>
	private void ClickKitchenTap()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
		{
			return;
		}
		if (isWaitServerResponse)
		{
			return;
		}

		this.iCurTapKind = (int)UPGRADE_TAP_KIND.Kitchen;

		this._UIGrid[(int)UPGRADE_TAP_KIND.Kitchen].gameObject.SetActive(true);
		this._UIGrid[(int)UPGRADE_TAP_KIND.Interior].gameObject.SetActive(false);

		if (this._UIGrid[(int)UPGRADE_TAP_KIND.Kitchen].GetChildList().Count < 1)
		{
			this.curCellCount = 0;
			this.maxCellCount = this._UpgradeList[(int)UPGRADE_TAP_KIND.Kitchen].Count;
			(this.btnKitchenTap.enabled) = false;
			(this.btnInteriorTap.enabled) = false;

			this.StartCoroutine("CreateScroll");
		}

		this.ChangeTapButton();

		Sound.Play(SND.SELECT_BT_SND);
	}

	/// <summary>
	/// Interior counterpart of ClickKitchenTap, with the same guards and the same lazy first build.
	/// </summary>
	private void ClickInteriorTap()
	{
		if (PopupUIManager.Instance.CanNotClickButton())
		{
			return;
		}
		if (isWaitServerResponse)
		{
			return;
		}

		this.iCurTapKind = (int)UPGRADE_TAP_KIND.Interior;

		this._UIGrid[(int)UPGRADE_TAP_KIND.Interior].gameObject.SetActive(true);
		this._UIGrid[(int)UPGRADE_TAP_KIND.Kitchen].gameObject.SetActive(false);

		if (this._UIGrid[(int)UPGRADE_TAP_KIND.Interior].GetChildList().Count < 1)
		{
			this.curCellCount = 0;
			this.maxCellCount = this._UpgradeList[(int)UPGRADE_TAP_KIND.Interior].Count;
			(this.btnKitchenTap.enabled) = false;
			(this.btnInteriorTap.enabled) = false;

			this.StartCoroutine("CreateScroll");
		}

		this.ChangeTapButton();

		Sound.Play(SND.SELECT_BT_SND);
	}

	/// <summary>
	/// Ignored until the open animation ends or while a request is pending. Otherwise it stores the
	/// cell and asks for confirmation, and RunUpgrade runs only if the player confirms.
	/// </summary>
	private void ClickUpgrade(GameObject cellObj )
	{
		if (!isOpenCompleted)
		{
			return;
		}

		if (isWaitServerResponse) {
			return;
		}

		this.m_objSelectCellBuffer = cellObj;

        GameExtern.ConfirmBox(Extern.GetMsg("UPGRADE_CONFIRM"), RunUpgrade, null);
        
	}

	/// <summary>
	/// Finds the stored cell's data by matching its name suffix against KEY on the current tab. In
	/// the tutorial, it proceeds only if the tutorial reports a press on this item's button, and
	/// then sends the free request. Otherwise it checks gems first and then coins, and offers the
	/// matching shop on a shortfall.
	/// </summary>
	private void RunUpgrade()
	{
		if (!isOpenCompleted) {
			return;
		}

		if (isWaitServerResponse) {
			return;
		}

		// The guards are repeated because the confirm box can be answered after state has changed.
		string tmpID = this.m_objSelectCellBuffer.name.Replace("cell_", String.Empty);
		UPGRADE_CELL_INFOMATION[] tmpArray = _UpgradeList[iCurTapKind].ToArray();
		foreach(UPGRADE_CELL_INFOMATION tmpInfo in tmpArray)
		{
			if( tmpID.Equals(tmpInfo.KEY) )
			{
				if (UITutorialManager.Instance.m_IsTutorial) {
					if (!(UITutorialManager.Instance.IsButtonDown("UpgradeBtn_" + tmpInfo.ID)))
					{
						return;
					}
					// The tutorial locked scrolling in CreateScroll; it is unlocked here before
					// the request disables it again until the effect ends.
					this._UIScrollView.enabled = true;
					this.SendItemUpgradePacketFromFree(tmpInfo);
				} else {
					if( ModelManager.Instance.GetUserData().Gem < tmpInfo.Gem )
					{
						bGoCoinShop = false;
						GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_GEM"), GoShop);
						return;
					}
					if( ModelManager.Instance.GetUserData().Coin >= tmpInfo.Coin)
					{
						this.SendItemUpgradePacket(tmpInfo);
					}
					else
					{
						bGoCoinShop = true;
						GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"), GoShop);
					}
				}

				return;
			}
		}		
	}

	/// <summary>
	/// Opens the store on the coin or gem tab, depending on which check in RunUpgrade failed last.
	/// </summary>
	private void GoShop()
	{
		if (bGoCoinShop)
		{
			StorePopupBase.Instance.Init(StoreTapKind.Coin);
		}
		else
		{
			StorePopupBase.Instance.Init(StoreTapKind.Gem);
		}
	}

	/// <summary>
	/// Finds the current tab's cell whose name suffix equals info.KEY and starts its upgrade
	/// effect. It keeps the cell and its data for EndUpdateEffect. The search only covers the
	/// current tab's grid.
	/// </summary>
	private void UpdateCell( UPGRADE_CELL_INFOMATION info )
	{
		Transform[] tmpList = this._UIGrid[iCurTapKind].GetChildList().ToArray();
		if (tmpList == null) {
			return;
		}
		
		foreach( Transform tmpTran in tmpList )
		{
			string tmpID = tmpTran.gameObject.name.Replace("cell_", String.Empty);
			if( tmpID.Equals(info.KEY) )
			{
				this.curUpgradeCellInfo = info;
				this.curUpgradeCellObject = tmpTran.gameObject;

				this.SetUpdateEffect(tmpTran.gameObject, info);
				return;
			}
		}
	}

	/// <summary>
	/// Plays the upgrade or max-level Spine animation on the cell's icon at 1.5x speed. The cell is
	/// refreshed at half the animation's length, and the effect object is destroyed when it
	/// completes. Example: a 3 s animation gives an Invoke after 3 × 0.5 / 1.5 = 1.0 s. The icon
	/// scale tween starts after (1.5 − 0.2) / 1.5 ≈ 0.87 s and lasts 1.5 × 0.3 / 1.5 = 0.3 s.
	/// </summary>
	private void SetUpdateEffect(GameObject obj, UPGRADE_CELL_INFOMATION info)
	{
		GameObject tmpObj = Instantiate(Resources.Load("Prefabs/Effect/Upgrade")) as GameObject;
		UITexture texImage = obj.GetComponentInChildren<UITexture>();
		
		tmpObj.transform.parent = texImage.transform;
		tmpObj.transform.localPosition = new Vector3(0f, -440f, 0f);	//(0,0,0) 으로 수정시 다른 효과와 어우러지지 않음 그래서 변경
		tmpObj.transform.localScale = new Vector3(1, 1, 1);
		
		this.upgradeAni = tmpObj.GetComponent<SkeletonAnimation>();
        // The Complete handler is attached to this effect's own animation state, so it fires when
        // this non-looping track finishes and ends the pending state.
        this.upgradeAni.state.Complete += this.DeleteUpdateEffect;           
		this.upgradeAni.state.ClearTrack(0);
        this.upgradeAni.skeleton.SetToSetupPose();

        this.upgradeAni.state.TimeScale = 1.5f;

        Spine.Animation anim;
        if (info.MaxLv == info.Lv)
        {
            this.upgradeAni.state.SetAnimation(0, "maxlevel", false);
            anim = this.upgradeAni.Skeleton.Data.FindAnimation("maxlevel");
        }
        else
        {
            this.upgradeAni.state.SetAnimation(0, "upgrade", false);
            anim = this.upgradeAni.Skeleton.Data.FindAnimation("upgrade");
        }

        // Animation times are divided by TimeScale because the state plays 1.5 times faster than
        // the clip's stored duration.
        float duration = anim.duration;
        
		this.Invoke("EndUpdateEffect", anim.duration * 0.5f / this.upgradeAni.state.TimeScale);

		TweenScale tmpTween = texImage.gameObject.AddComponent<TweenScale>();
		tmpTween.delay = (anim.duration * 0.5f - 0.2f) / this.upgradeAni.state.TimeScale; //(떄가리고 뺏다 들어너는 시간 - 페이드효과 유지 시간) / 재생속도
		tmpTween.from = new Vector3(1.5f, 1.5f, 1);
		tmpTween.to = new Vector3(1, 1, 1);
		tmpTween.duration = (anim.duration * 0.5f) * 0.3f / this.upgradeAni.state.TimeScale;
		tmpTween.method = UITweener.Method.EaseInOut;
	}

	/// <summary>
	/// Ends the upgrade cycle: it destroys the effect, unlocks scrolling and clears the pending
	/// flag. Until this runs, upgrade, tab and close clicks are ignored even after a successful
	/// reply.
	/// </summary>
	private void DeleteUpdateEffect(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		Destroy(this.upgradeAni.gameObject);
		this._UIScrollView.enabled = true;
		this.isWaitServerResponse = false;
	}

	/// <summary>
	/// Runs halfway through the effect. It first points the shared sprite fields at the upgraded
	/// cell, because SetTypeAndValue writes through sprTypeIcon. It then redraws the cell from its
	/// new level. Finally it recolors every cell's prices, since the player's money has changed.
	/// </summary>
	private void EndUpdateEffect()
	{
		UISprite[] sprites = this.curUpgradeCellObject.GetComponentsInChildren<UISprite>();
		foreach( UISprite spr in sprites )
		{
			if( spr.name.Equals("TypeIcon") )
			{
				this.sprTypeIcon = spr;
			}
			else if( spr.name.Equals("coin_icon") ) {
				this.sprCoinIcon = spr;
			}
			else if( spr.name.Equals("gem_icon") ) {
				this.sprGemIcon = spr;
			}
		}
		this.SetGrade(this.curUpgradeCellObject, this.curUpgradeCellInfo);
		this.SetIconImage(this.curUpgradeCellObject, this.curUpgradeCellInfo);
		this.SetTypeAndValue(this.curUpgradeCellObject, this.curUpgradeCellInfo);
		this.SetUpgradeBtn(this.curUpgradeCellObject, this.curUpgradeCellInfo);
		this.UpdatePriceColor();
	}

	/// <summary>
	/// Walks both grids and recolors the price labels of each cell that has an upgrade button. Each
	/// cell's data comes from matching its name suffix against KEY in the same tab's list.
	/// </summary>
	public void UpdatePriceColor()
	{
		for( int j=0; j<_UIGrid.Length; j++ )
		{
			for( int i=0; i<_UIGrid[j].GetChildList().Count; i++ )
			{
				GameObject objCell = _UIGrid[j].GetChildList()[i].gameObject;
				UIButton btn_upgrade = objCell.GetComponentInChildren<UIButton>();
				if( btn_upgrade == null )
				{
					continue;
				}
				string Key = objCell.name.Replace( "cell_", string.Empty );
				UPGRADE_CELL_INFOMATION info = _UpgradeList[j].Find(item=>item.KEY.Equals(Key));
				this.UpgradeBtnPriceColor(btn_upgrade.gameObject, info);
			}
		}
	}

	/// <summary>
	/// Marks the popup as pending and locks scrolling, then queues an ITEM_UPGRADE request. The
	/// request carries the session key, area, item ID and the attribute as an int func_id. The
	/// reply goes to RecvItemUpgradePacket.
	/// </summary>
	private void SendItemUpgradePacket(UPGRADE_CELL_INFOMATION info)
	{
		Sound.Play(SND.SELECT_BT_SND);

		this.isWaitServerResponse = true;
		this._UIScrollView.enabled = false;

		ModelManager mm = ModelManager.Instance;

		Request request = new GameObject("Request").AddComponent<Request>();

		request.JsonInsertString(mm.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)info.UpgradeAttr, "func_id");

		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE;

		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// Same request as SendItemUpgradePacket with the ITEM_UPGRADE_FREE command; RunUpgrade sends
	/// it only in the tutorial.
	/// </summary>
	private void SendItemUpgradePacketFromFree(UPGRADE_CELL_INFOMATION info)
	{
        Sound.Play(SND.SELECT_BT_SND);

		this.isWaitServerResponse = true;
		this._UIScrollView.enabled = false;

		ModelManager mm = ModelManager.Instance;

		Request request = new GameObject("Request").AddComponent<Request>();

		request.JsonInsertString(mm.GetSessionKey(), "session_key");
		request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
		request.JsonInsertString(info.ID, "item_id");
		request.JsonInsertInt((int)info.UpgradeAttr, "func_id");

		request.DoneFun = RecvItemUpgradePacket;
		request.m_nCmd = Cmds.ITEM_UPGRADE_FREE;

		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// On success, func_id picks the attribute table and item_id the entry. Spending is logged
	/// under the current tab, the new level is stored, and the cell effect starts; the pending flag
	/// stays set until that effect completes. On any error the popup is unlocked at once and a
	/// not-enough-money box is shown.
	/// </summary>
	private void RecvItemUpgradePacket(SimpleJSON.JSONNode response, Errors error)
	{
		if( error==Errors.OK  )
		{
            Sound.Play(SND.UPGRADE_SND);

			string itemID = response["upgrade"]["item_id"].Value;

			int itemLv = response["upgrade"]["item_lv"].AsInt;
			UpgradeAttribute tmpAttr = (UpgradeAttribute)response["upgrade"]["func_id"].AsInt;

			UPGRADE_CELL_INFOMATION tmpCellInfo = null;

			switch( tmpAttr )
			{
				case UpgradeAttribute.Slot:
					tmpCellInfo = this.m_CellSlotDic[itemID];
					break;
				case UpgradeAttribute.OperationTime:
					tmpCellInfo = this.m_CellTimeDic[itemID];
					break;
				case UpgradeAttribute.Price:
					tmpCellInfo = this.m_CellPriceDic[itemID];
					break;
				case UpgradeAttribute.PlayTime:
					tmpCellInfo = this.m_CellPlaytimeDic[itemID];
					break;
				case UpgradeAttribute.WaitTime:
					tmpCellInfo = this.m_CellWaittimeDic[itemID];
					break;
				case UpgradeAttribute.Bonus:
					tmpCellInfo = this.m_CellBonusDic[itemID];
					break;
			}

			// Costs are read before SetLevel, so the logged amounts are the prices of the upgrade
			// just bought.
			if (iCurTapKind == (int)UPGRADE_TAP_KIND.Kitchen)
			{
				if (tmpCellInfo.Gem > 0)	{
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", itemID, "Gems", Math.Abs( tmpCellInfo.Gem ));
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", "total", "Gems", Math.Abs( tmpCellInfo.Gem ));
				}
				if (tmpCellInfo.Coin > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", itemID, "Conys", Math.Abs( tmpCellInfo.Coin ));
					GameAnalyticsManager.Instance.GAMoenyUseLog("kitchen upgrade page", "total", "Conys", Math.Abs( tmpCellInfo.Coin ));
				}
			}
			else if (iCurTapKind == (int)UPGRADE_TAP_KIND.Interior)
			{
				if (tmpCellInfo.Gem > 0)	{
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", itemID, "Gems", Math.Abs( tmpCellInfo.Gem )); 
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", "total", "Gems", Math.Abs( tmpCellInfo.Gem )); 
				}
				if (tmpCellInfo.Coin > 0) {
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", itemID, "Conys", Math.Abs( tmpCellInfo.Coin ));
					GameAnalyticsManager.Instance.GAMoenyUseLog("interior upgrade page", "total", "Conys", Math.Abs( tmpCellInfo.Coin ));
				}
			}

			// The level is stored on the same object held in the tab list, so the redraw in
			// EndUpdateEffect reads the new level.
			tmpCellInfo.SetLevel(itemLv);

			this.UpdateCell(tmpCellInfo);

			UserMoneyUI.Instance.UpdateUserMoney(true);

			ModelManager.Instance.GetGuestQuestManager().AddTrigger( GuestItems.C_1002, 1 );

			Dictionary<string, object> eventMap = new Dictionary<string, object>();
			eventMap.Clear();
			eventMap.Add("Item ID", itemID);
			eventMap.Add("Item Level", itemLv);
			GameLog.Instance.LogEvent("Item Upgrade", eventMap);
        }
        else
        {
			this._UIScrollView.enabled = true;
			this.isWaitServerResponse = false;
			Sound.Play(SND.LACK_SND);
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_MONEY"));
		}
	}

	/// <summary>
	/// Ignored during the tutorial, before the open animation ends, or while an upgrade is pending.
	/// It saves the stage now reached as the last one seen, so the "new" marks clear next time.
	/// Then it starts the close animation, which calls Release.
	/// </summary>
	private void ClickClose()
	{
		if (UITutorialManager.Instance.m_IsTutorial)
		{
			return;
		}
		if (!isOpenCompleted)
		{
			return;
		}

		if (isWaitServerResponse)
		{
			return;
		}

		Config.Instance.SetUpgradeLookStage(GameExtern.Instance.AreaItem, ModelManager.Instance.GetStageModel().GetNormalTryStage());
		
		PopupUIManager.Instance.RemoveObject(this.gameObject);

		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");

        // The stage menu's kitchen and interior percentages and the circle triggers are refreshed
        // only outside ranking mode.
        if (GameExtern.Instance.m_GameMode != GameMode.RANKING)
        {
            StageMenuUI.Instance.SetKitchenPercent();
            StageMenuUI.Instance.SetInteriorPercent();

			CircleManager.Instance.SendTriggerPacket();
			CircleManager.Instance.ShowStageHand();
		}

        Sound.Play(SND.SELECT_BT_SND);
	}

	/// <summary>
	/// Runs at the end of the close animation. In ranking mode it unloads the selected area's
	/// bundle and updates the lobby. It then destroys the popup objects and, if the start-popup
	/// flag is set, clears the flag and reopens the start popup for the current mode.
	/// </summary>
	private void Release()
	{
		if( GameExtern.Instance.m_GameMode == GameMode.RANKING ) {
			MyAssetBundle.UnloadAssetBundle(RankingEvent.Instance.m_nowSelectAreaItem.ToString());
			RankingLobbyManager.GetClass().UpdateItemInfo();
		}
			

		Destroy(objPrefab);
        Destroy(this.gameObject);
		
		if (GameExtern.Instance.m_IsStartPopup)
		{
			GameExtern.Instance.m_IsStartPopup = false;
			if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
			{
				RankingStartPopup.GetClass();
			}
			else
			{
				StartPopup.Instance.Init();
			}
		}
	}	

	/// <summary>
	/// Returns true when some kitchen entry is already opened (level above 0) and has an OpenStage
	/// above the last stage seen. Any other tab kind returns false.
	/// </summary>
	private bool CheckNewMark(UPGRADE_TAP_KIND type)
	{
		switch(type)
		{
			case UPGRADE_TAP_KIND.Kitchen:
				for (int i = 0; i < _UpgradeList[0].Count; i++)
				{
					UPGRADE_CELL_INFOMATION base_info = _UpgradeList[0][i];
					if (base_info.Lv > 0 && base_info.OpenStage > lastLookStage)
					{
						return true;
					}
				}
                break;
            default:
                break;
		}
        return false;
    }
}
