/*
 * Shows the pre-stage popup where the player reviews a stage, picks paid boosters and starts or
 * closes. Init loads the three in-game item definitions for the current mode, and CreatePopup
 * builds the UI from a prefab, finding children by name and wiring the buttons. The open animation
 * names CreateHelper as its callback, and CreateHelper's helper slide names HelperAct, which sets
 * isOpenCompleted; until then, item, start and close clicks are ignored. ClickStart writes the
 * chosen item IDs into GameExtern and sends a start request; on success StartGame sets isGoGame
 * and ClickClose loads the game scene. Otherwise ClickClose plays the close animation, which ends
 * in Release.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Spine.Unity;

public class StartPopup : MonoBehaviour 
{
    private static StartPopup _instance = null;

    /// <summary>
    /// Lazy accessor: returns the cached component, else the first StartPopup in the scene, else a
    /// new one on a fresh GameObject named "StartPopup". Unity's overloaded bool test also treats a
    /// destroyed component as missing, so a stale reference is replaced.
    /// </summary>
    public static StartPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType( typeof( StartPopup ) ) as StartPopup;
                if (!_instance)
                {
                    GameObject obj = new GameObject( "StartPopup" );
                    _instance = obj.AddComponent( typeof( StartPopup ) ) as StartPopup;
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Clearing the static here lets the next Instance call find or create a fresh popup. objPrefab
    /// is only dropped here; the prefab object itself is destroyed in Release.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    /// <summary>
    /// Energy change effect created from the start response and deleted in StartGame before leaving
    /// the popup.
    /// </summary>
    InGameMoney m_Effect; 

    /// <summary>
    /// Instantiated UI hierarchy under "UI Root"; it is separate from this component's GameObject,
    /// and every child lookup in CreatePopup searches under it.
    /// </summary>
    private GameObject objPrefab = null;

    private UILabel labelStageNumber = null;
    private UILabel labelMyScore = null;
    private UISprite sprNomaPopup = null;
    private UILabel labelItemExplain = null;
    private UILabel labelEnergyCount = null;

    private SkeletonAnimation skelaniNormalStar = null;
    private SkeletonAnimation skelaniMasterStar = null;

    private UIWidget widgetBg = null;
    private UIButton btnStart = null;

    private UIPanel _UIPanelNomaStat = null;

    /// <summary>
    /// The stat arrays are indexed by costume stat slot 0 to 2, matching FunctionId 3 to 5 in
    /// CreatePopup.
    /// </summary>
    private UISprite[] sprStat = new UISprite[3];
    private UILabel[] labelStat_0 = new UILabel[3];
    private UILabel[] labelStat_1 = new UILabel[3];
    /// <summary>
    /// Price labels and selection flags are indexed by item slot, which is parsed from the
    /// "ItemBtn_N" button name.
    /// </summary>
    private UILabel[] labelItemPrice = new UILabel[3];
    /// <summary>
    /// True while the paid booster in that slot is selected for this start; SetUseItemIDs turns the
    /// selected slots into m_szUseOnceItem.
    /// </summary>
    private bool[] isItemEnabled = new bool[3];

    /// <summary>
    /// Filled by name as GamSpine_0..2; in normal mode one is hidden per earned star, and in master
    /// mode all three are hidden.
    /// </summary>
    private SkeletonAnimation[] skelaniNormalGams = new SkeletonAnimation[3];

    private TweenScale tsNormaMentBg = null;
    private TweenAlpha taNormaMentBg = null;

    private GameObject objNorma = null;

    /// <summary>
    /// Set only in HelperAct; ClickItem, ClickStart and ClickClose return early until the open
    /// sequence has finished.
    /// </summary>
    private bool isOpenCompleted = false;
    /// <summary>
    /// True from SendStartPacket until the response reports an error or StartGame runs; while set,
    /// Start and Close clicks are ignored.
    /// </summary>
    private bool isWaitServerResponse = false;
    /// <summary>
    /// Set by StartGame so that ClickClose loads the game scene instead of playing the close
    /// animation.
    /// </summary>
    private bool isGoGame = false;

    /// <summary>
    /// SP_ItemID of each slot whose item is already bought (IsBuy), collected while CreatePopup
    /// wires the item buttons.
    /// </summary>
    private List<InGameItems> freeItemList = new List<InGameItems>();
    /// <summary>
    /// Item definitions for slots 0 to 2, loaded in Init for the current mode and read by
    /// CreatePopup, ClickItem and SetUseItemIDs.
    /// </summary>
    private InGameItemV3[] _InGameItemStruct = new InGameItemV3[3];

    /// <summary>
    /// Energy cost of the stage, read from the stage settings when CreatePopup finds StartBtn and
    /// checked in ClickStart.
    /// </summary>
    private int requireEngrgy = 0;

    /// <summary>
    /// Selects the shop tab in GoShop: ClickItem sets it true on a coin shortage, and ClickStart
    /// sets it false on an energy shortage.
    /// </summary>
    private bool isGoShopForCoin = false;

    /// <summary>
    /// Entry point. The item definitions must be loaded before CreatePopup, because CreatePopup
    /// reads their prices, IDs and flags. m_UseItemList is emptied so that only this start's free
    /// items and the server-reported items end up in it.
    /// </summary>
    public void Init() 
    {
        isOpenCompleted = false;
        isWaitServerResponse = false;
        isGoGame = false;

        PopupUIManager.Instance.AddPopup( gameObject );

        GameExtern.Instance.m_UseItemList.Clear();

        for( int i=0; i < isItemEnabled.Length; i++ ) isItemEnabled[i] = false;

        // Only NORMAL and MASTER fill the slots; any other mode leaves _InGameItemStruct
        // unchanged.
        switch( GameExtern.Instance.m_GameMode ) 
        {
            case GameMode.NORMAL : 
            {
                for( int i=0; i < _InGameItemStruct.Length; i++ )
                    _InGameItemStruct[i] = JsonParse.Instance.GetNormalIngameItem( GameExtern.Instance.AreaItem, i );
            }
            break;
            case GameMode.MASTER : 
            { 
                for( int i=0; i < _InGameItemStruct.Length; i++ ) 
                    _InGameItemStruct[i] = JsonParse.Instance.GetMasterIngameItem( GameExtern.Instance.AreaItem, i );
            }
            break;
        }

        CreatePopup();

        // The first widget named "Back" becomes widgetBg and starts the grow-edge open animation,
        // naming CreateHelper as its callback. If there is no such widget, no open animation is
        // started here.
        UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach( UIWidget wid in widgets )
        {
            if( wid.name.Equals( "Back" ) ) 
            {
                widgetBg = wid;
                PopupUIManager.Instance.StartOpenShow_GrowEdge( widgetBg.gameObject, gameObject, "CreateHelper" );
                break;
            }
        }

        // The booster guide is opened after the popup has started opening, and only for the three
        // stages that CheckBoosterGuidePopup maps to an index.
        int BoosterGuideIndex = CheckBoosterGuidePopup();
        if( BoosterGuideIndex != -1 )
        {
            BoosterGuidePopup.GetClass().InitData(BoosterGuideIndex);
        }
    }

    /// <summary>
    /// Returns 0, 1 or 2 for normal stages 3, 5 and 7 of area A_0003 while that stage has no stars
    /// yet, and -1 in every other case. For example, stage 5 with STAR 0 gives 1, and stage 5 with
    /// STAR 2 gives -1.
    /// </summary>
    private int CheckBoosterGuidePopup()
    {
        int index = -1;
        if( GameExtern.Instance.m_GameMode == GameMode.NORMAL &&
            GameExtern.Instance.AreaItem == AreaItems.A_0003 )
        {
            int stage = GameExtern.Instance.GetStage();
            int starCount = ModelManager.Instance.GetStageModel().GetNormalStage( stage ).STAR;
            if( starCount <= 0 )
            {
                switch( stage )
                {
                    case 3:
                        index = 0;
                        break;
                    case 5:
                        index = 1;
                        break;
                    case 7:
                        index = 2;
                        break;
                    default:
                        index = -1;
                        break;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// Builds the popup from the prefab. Each pass over GetComponentsInChildren picks out children
    /// by exact or partial name, and the mode-specific setup runs as each one is found. Later steps
    /// depend on earlier lookups, such as _UIPanelNomaStat in the master branch and the stat panel
    /// toggle.
    /// </summary>
    private void CreatePopup() 
    {
        objPrefab = Instantiate( Resources.Load( "Obnonex/StageUI/StartPopup" ) ) as GameObject;

        GameObject objRoot = GameObject.Find( "UI Root" );
        // Assigning transform.parent keeps the world position, so scale and local position are
        // reset afterwards. The popup sits at y 20, or at y -30 when CheckCreateUserRankScrollView
        // is false and no rank list will be added below it.
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        objPrefab.transform.localPosition = new Vector3( 0f, 20f, 0f );
        if( CheckCreateUserRankScrollView() == false )
        {
            objPrefab.transform.localPosition = new Vector3( 0f, -30f, 0f );
        }

        UIPanel[] uipanels = objPrefab.GetComponentsInChildren<UIPanel>();
        foreach( var v in uipanels )
        {
            if( v.name.Equals( "NomaStat" ) )
            {
                _UIPanelNomaStat = v;
                break;
            }
        }

        // In normal mode the normal star spine loops "wait_star" plus the star count; for example,
        // STAR 2 gives "wait_star2", and STAR 0 sets no animation. The master star spine works the
        // same way in master mode, and each spine is hidden in the other mode.
        SkeletonAnimation[] skelanis = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
        foreach( var v in skelanis )
        {
            if( v.name.Equals( "StarNormalSpine" ) )
            {
                skelaniNormalStar = v;
                switch( GameExtern.Instance.m_GameMode ) 
                {
                    case GameMode.NORMAL :
                    {
                        string strAni = "wait_star" + ModelManager.Instance.GetStageModel().GetNormalStage( GameExtern.Instance.NormalStage ).STAR;
                        if(ModelManager.Instance.GetStageModel().GetNormalStage( GameExtern.Instance.NormalStage ).STAR != 0)
                            skelaniNormalStar.state.SetAnimation(0, strAni, true);
                    }
                    break;
                    case GameMode.MASTER :
                    {
                        v.gameObject.SetActive( false );
                    }
                    break;
                }
            }
            else if( v.name.Equals( "StarMasterSpine" ) )
            {
                skelaniMasterStar = v;
                switch( GameExtern.Instance.m_GameMode ) 
                {
                    case GameMode.NORMAL :
                    {
                        v.gameObject.SetActive( false );
                    }
                    break;
                    case GameMode.MASTER :
                    {
                        string strAni = "wait_star" + ModelManager.Instance.GetStageModel().GetMasterStage( GameExtern.Instance.MasterStage ).STAR;
                        if(ModelManager.Instance.GetStageModel().GetMasterStage( GameExtern.Instance.MasterStage ).STAR != 0)
                            skelaniMasterStar.state.SetAnimation(0, strAni, true);
                    }
                    break;
                }
            }
            else if( v.name.Equals( "GamSpine_0" ) ) { skelaniNormalGams[0] = v; } 
            else if( v.name.Equals( "GamSpine_1" ) ) { skelaniNormalGams[1] = v; } 
            else if( v.name.Equals( "GamSpine_2" ) ) { skelaniNormalGams[2] = v; }
        }

        // Master mode swaps the background and text sprites for master art and hides all three
        // GamSpine objects. This needs _UIPanelNomaStat, which the earlier panel pass found.
        if( GameExtern.Instance.IsMasterMode ) 
        {
            UISprite sprTemp = objPrefab.transform.Find( "Back/Bg" ).gameObject.GetComponent<UISprite>();
            sprTemp.spriteName = "box_r_1";

            sprTemp = objPrefab.transform.Find( "Back/Bg_1" ).gameObject.GetComponent<UISprite>();
            sprTemp.spriteName = "box_r_3";
            sprTemp.transform.localPosition = new Vector3( 0f, 362.1f, 0f );
            
            for (int i = 0; i < skelaniNormalGams.Length; i++)  
            {
                skelaniNormalGams[i].gameObject.SetActive( false );
            }

            sprTemp = _UIPanelNomaStat.transform.Find( "Container/Sprite_bg" ).gameObject.GetComponent<UISprite>();
            sprTemp.spriteName = "master_box5";
            
            sprTemp = objPrefab.transform.Find( "Back/Container/Sprite_item_text" ).gameObject.GetComponent<UISprite>();
            sprTemp.spriteName = "master_box4";
        }
        else
        {
            // Hides one spine for each earned star, starting from index 0. For example, STAR 2
            // hides spines 0 and 1 and leaves 2 visible; STAR 3 or more hides all three.
            int nStarCount = ModelManager.Instance.GetStageModel().GetNormalStage( GameExtern.Instance.NormalStage ).STAR;
            for( int i = 0; i < skelaniNormalGams.Length ; i++ )
            {
                if( nStarCount > i )
                {
                    skelaniNormalGams[i].gameObject.SetActive(false);
                }
            }

            StartCoroutine( PlayGamAniFoNormalStage() );
        }

        // Item prices are written as soon as each price label is found, formatted through
        // GetByTheThousands. The lock check further down may replace a price with "-".
        UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
        foreach( var v in labels )
        {
            if( v.name.Equals( "StageNumber" ) )
            { 
                v.trueTypeFont = Config.Instance.FONT;
                labelStageNumber = v; 
            }
            else if( v.name.Equals( "MyScore" ) ) { labelMyScore = v; }
            else if( v.name.Equals( "ItemPrice_0" ) )
            {
                labelItemPrice[0] = v;
                labelItemPrice[0].text = Extern.GetByTheThousands( _InGameItemStruct[0].Price.Value );
            }
            else if( v.name.Equals( "ItemPrice_1" ) )
            {
                labelItemPrice[1] = v;
                labelItemPrice[1].text = Extern.GetByTheThousands( _InGameItemStruct[1].Price.Value );
            }
            else if( v.name.Equals( "ItemPrice_2" ) ) 
            {
                labelItemPrice[2] = v;
                labelItemPrice[2].text = Extern.GetByTheThousands( _InGameItemStruct[2].Price.Value );
            }
            else if( v.name.Equals( "ItemExplain" ) )
            {
                v.trueTypeFont = Config.Instance.FONT;
                labelItemExplain = v;
                labelItemExplain.text = string.Empty;
            }
            else if( v.name.Equals( "StatValue_0_0" ) ) { labelStat_0[0] = v; }
            else if( v.name.Equals( "StatValue_0_1" ) ) { labelStat_1[0] = v; }
            else if( v.name.Equals( "StatValue_1_0" ) ) { labelStat_0[1] = v; }
            else if( v.name.Equals( "StatValue_1_1" ) ) { labelStat_1[1] = v; }
            else if( v.name.Equals( "StatValue_2_0" ) ) { labelStat_0[2] = v; }
            else if( v.name.Equals( "StatValue_2_1" ) ) { labelStat_1[2] = v; }
            else if( v.name.Equals( "MyScore (1)" ) ) 
            { 
                v.trueTypeFont = Config.Instance.FONT; 
                v.text = Extern.GetMsg( "STAGE_START_TEXT1" );
            }
        }

        // The stage label becomes a localized prefix, a space and the stage number from GetStage,
        // for example the STAGE_START_TEXT2 message followed by " 12". Master mode also turns the
        // label white.
        if( GameExtern.Instance.IsNormalMode ) 
            labelStageNumber.text = Extern.GetMsg( "STAGE_START_TEXT2" ) + " ";
        else
        {
            labelStageNumber.text = Extern.GetMsg( "MASTER_TEXT1" ) + " "; 
            labelStageNumber.color = Color.white;
        }
        
        labelStageNumber.text += GameExtern.Instance.GetStage().ToString();

        switch( GameExtern.Instance.m_GameMode ) 
        {
            case GameMode.NORMAL :
            { 
                labelMyScore.text = Extern.GetByTheThousands( ModelManager.Instance.GetStageModel().GetNormalStage( GameExtern.Instance.NormalStage ).SCORE );
            }
            break;
            case GameMode.MASTER :
            {
                labelMyScore.text = Extern.GetByTheThousands( ModelManager.Instance.GetStageModel().GetMasterStage( GameExtern.Instance.MasterStage ).SCORE );
            }
            break;
        }

        // MentBack is the speech bubble for item descriptions. Its scale and alpha tweens are
        // cached for ShowItemExplain, and the bubble starts hidden.
        UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
        foreach( var v in sprites )
        {
            if( v.name.Equals( "MentBack" ) ) 
            { 
                sprNomaPopup = v; 
                tsNormaMentBg = sprNomaPopup.GetComponent<TweenScale>();
                taNormaMentBg = sprNomaPopup.GetComponent<TweenAlpha>();
                sprNomaPopup.gameObject.SetActive( false );
            }
        }

        // This pass matches with Contains, so any sprite whose name includes "StatBack_N" fits,
        // and the last match in hierarchy order wins.
        UISprite[] sprites_1 = objPrefab.GetComponentsInChildren<UISprite>();
        foreach( var v in sprites_1 )
        {
            if(v.name.Contains("StatBack_0")) { sprStat[0] = v; }
            else if(v.name.Contains("StatBack_1")) { sprStat[1] = v; }
            else if(v.name.Contains("StatBack_2")) { sprStat[2] = v; }
        }

        // Wires the buttons. CloseBtn calls ClickClose. StartBtn reads the energy cost and shows
        // "FREE" during free time. Each ItemBtn_N gets its slot sprite, a lock, a free state or a
        // ClickItem handler.
        UIButton[] btns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach( var v in btns )
        {
            if( v.name.Equals( "CloseBtn" ) ) 
            {
                if( GameExtern.Instance.IsMasterMode )
                {
                    v.normalSprite = "btn_b_1_x";
                }

                v.onClick.Add(new EventDelegate(ClickClose)); 
            }
            else if( v.name.Equals( "StartBtn" ) )
            {
                StageStruct ms = null;
                switch( GameExtern.Instance.m_GameMode ) 
                {
                    case GameMode.NORMAL : { ms = JsonParse.Instance.GetNormalStageSetting( GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage ); } break;
                    case GameMode.MASTER : { ms = JsonParse.Instance.GetMasterStageSetting( GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage ); } break;
                }
                // ms stays null for a mode other than NORMAL or MASTER, so this read needs one of
                // those two modes.
                requireEngrgy = ms.RequireEnergy;

                btnStart = v;
                v.onClick.Add(new EventDelegate(ClickStart));
                labelEnergyCount = v.GetComponentInChildren<UILabel>();
                if(ModelManager.Instance.GetUserData().IsFreeTime)
                {
                    labelEnergyCount.text = "FREE"; 
                }
                else
                {
                    labelEnergyCount.text = requireEngrgy.ToString();
                }
            }
            else if( v.name.Contains( "ItemBtn_" ) )
            {
                // The slot index is the name suffix, for example "ItemBtn_1" gives 1. Slot 2 uses
                // the fixed sprite "IT_0003_off", and the others use their ItemID plus "_off".
                int tmpIdx = Convert.ToInt32( v.name.Replace( "ItemBtn_", string.Empty ) );
                if( tmpIdx == 2 )
                {
                    v.normalSprite = "IT_0003_off";
                }
                else
                {
                    v.normalSprite = this._InGameItemStruct[tmpIdx].ItemID.ToString() + "_off";
                }
                v.GetComponent<UISprite>().MakePixelPerfect();
                
                // Locking applies in normal mode only, when the item's OpenStage is above the
                // current normal stage. A locked button shows "lock", its price shows "-", and it
                // gets no click handler.
                if( this._InGameItemStruct[tmpIdx].OpenStage > GameExtern.Instance.NormalStage && 
                    GameExtern.Instance.IsNormalMode )
                {
                    v.normalSprite = "lock";
                    v.GetComponent<UISprite>().MakePixelPerfect();
                    labelItemPrice[tmpIdx].text = "-";
                }
                else
                {
                    // The change is driven from the button's child named "Icon". A bought slot
                    // switches to its Icon "_on" sprite, shows the "item_free" badge, hides its
                    // price and records its SP_ItemID without a click handler. An unbought slot
                    // gets ClickItem with the button GameObject as its parameter, so ClickItem can
                    // read the slot from the name.
                    UISprite[] sprArr = v.GetComponentsInChildren<UISprite>();
                    foreach( var v2 in sprArr )
                    {
                        if( v2.name.Equals( "Icon" ) )
                        {
                            if( this._InGameItemStruct[tmpIdx].IsBuy )
                            {
                                v.normalSprite = Convert.ToString( _InGameItemStruct[tmpIdx].Icon ) + "_on";
                                v.GetComponent<UISprite>().MakePixelPerfect();

                                v2.spriteName = "item_free";
                                v2.MakePixelPerfect();
                                v2.transform.localPosition = new Vector3( 0f, -27.19f, 0f );

                                int idx = Convert.ToInt32( v.gameObject.name.Replace("ItemBtn_", string.Empty) );
                                labelItemPrice[idx].enabled = false;
                                freeItemList.Add( _InGameItemStruct[tmpIdx].SP_ItemID );
                            }
                            else
                            {
                                EventDelegate ed = new EventDelegate( this, "ClickItem" );
                                ed.parameters[0] = new EventDelegate.Parameter();
                                ed.parameters[0].obj = v.gameObject;
                                ed.parameters[0].expectedType = typeof( GameObject );
                                EventDelegate.Add( v.onClick, ed );
                            }
                        }
                    }
                }
            }
        }

        // Sums the stats of the costume worn on each CostumeParts value. FunctionId 3, 4 and 5 add
        // Value to stat slots 0, 1 and 2, and the bonus counts only when the costume's first
        // BonusArea is the current area; other FunctionIds add nothing.
        int[] nStat0 = new int[3];
        int[] nStat1 = new int[3];
        foreach( CostumeParts part in Enum.GetValues( typeof(CostumeParts) ) )
        {
            string wearID = ModelManager.Instance.GetCostumeData().GetWear( part ).ID;
            CostumeStructV2 cs = JsonParse.Instance.GetCostumeV2( part, wearID );

            switch( cs.FunctionId )
            {
                case 3:
                {
                    nStat0[0] += cs.Value;
                    if( cs.BonusArea[0] == GameExtern.Instance.AreaItem )
                    {
                        nStat1[0] += cs.BonusValue( cs.BonusArea[0] );
                    }
                }
                break;
                case 4:
                {
                    nStat0[1] += cs.Value;
                    if( cs.BonusArea[0] == GameExtern.Instance.AreaItem )
                    {
                        nStat1[1] += cs.BonusValue( cs.BonusArea[0] );
                    }
                }
                break;
                case 5:
                {
                    nStat0[2] += cs.Value;
                    if( cs.BonusArea[0] == GameExtern.Instance.AreaItem )
                    {
                        nStat1[2] += cs.BonusValue( cs.BonusArea[0] );
                    }
                }
                break;
            }
        }

        // A slot whose base and bonus are both zero is dimmed to half alpha, shows "-" and hides
        // its bonus label. Slot 2 is shown as a percentage, so base 5 with bonus 3 reads "5%" and
        // "+3%"; the other slots read "5" and "+3".
        for( int i = 0; i < 3; i++ )
        {
            if( nStat0[i] == 0 &&
                nStat1[i] == 0 )
            {
                sprStat[i].alpha = 0.5f;
                labelStat_0[i].text = "-";
                labelStat_0[i].transform.localPosition = new Vector3( 123f, -5f, 0f );
                labelStat_1[i].gameObject.SetActive( false );
                labelStat_0[i].effectDistance = new Vector2( 1f, 1f );
                labelStat_1[i].effectDistance = new Vector2( 1f, 1f );
            }
            else
            {
                if( i == 2 )
                {
                    labelStat_0[i].text = string.Format("{0}%", nStat0[i] );
                    labelStat_1[i].text = string.Format("+{0}%", nStat1[i] );
                }
                else 
                {
                    labelStat_0[i].text = string.Format("{0}", nStat0[i] );
                    labelStat_1[i].text = string.Format("+{0}", nStat1[i] );
                }
            }
        }

        // 의상 스탯표시 패널이 보일필요가 없을 때 비활성.
        bool isActivePanel = false;
        // The panel is visible when at least one of the three slots has a nonzero base or bonus.
        for( int i = 0; i < 3; i++ )
        {
            if( nStat0[i] != 0 ||
                nStat1[i] != 0 )
            {
                isActivePanel = true;
                break;
            }
        }

        if( isActivePanel )
        {
            _UIPanelNomaStat.gameObject.SetActive( true );
        }
        else
        {
            _UIPanelNomaStat.gameObject.SetActive( false );
        }
    }

    /// <summary>
    /// Runs as the open animation callback. In normal mode, visitor info is shown only past stage 1
    /// and only when the stage lists an OpenGuest; the first one is used. Master mode always shows
    /// guest C_0008. The helper then slides in from 500 units to the left over 0.15 seconds and
    /// names HelperAct as its callback. An exception anywhere in the block is caught and ignored,
    /// which also skips the steps after it.
    /// </summary>
    private void CreateHelper()
    {   
        try
        {
            switch( GameExtern.Instance.m_GameMode )
            {
                case GameMode.NORMAL :
                {
                    if( GameExtern.Instance.NormalStage > 1 &&
                        JsonParse.Instance.GetNormalStageSetting( GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage ).OpenGuest.Count > 0 )
                    {
                        GuestItems gi = JsonParse.Instance.GetNormalStageSetting( GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage ).OpenGuest[0];
                        StartVisitorInfoUI.Instance.Init( gi );
                    }
                }
                break;
                case GameMode.MASTER :
                {
                    StartVisitorInfoUI.Instance.Init( GuestItems.C_0008 );   
                }
                break;
            }

            objNorma = GameExtern.Instance.m_Norma.ShowNorma( new Vector3( -645.5f, -588.09f, 0f ), DIR.LEFT, 3, objPrefab.transform );
            if( objNorma != null )
            {
                Vector3 vTo = objNorma.transform.localPosition;
                Vector3 vFrom = vTo;
                vFrom.x -= 500f;

                Vector3 vTo_1 = vTo;
                PopupUIManager.Instance.HelperOpen_Move( objNorma, vFrom, vTo_1, gameObject, "HelperAct", UITweener.Method.EaseInOut, 0.15f );
            }
        }
        catch {} 
    }

    /// <summary>
    /// Completes the open sequence, and item, start and close clicks are accepted from this point.
    /// Normal mode adds the rank list 207 units below the start button, only when
    /// CheckCreateUserRankScrollView is true; master mode adds reward info 192 units below it.
    /// </summary>
    private void HelperAct()
    {
        isOpenCompleted = true;
        switch( GameExtern.Instance.m_GameMode ) 
        {
            case GameMode.NORMAL :
            {
                if( CheckCreateUserRankScrollView() == true )
                {
                    UserRankScrollView.Instance.Init( widgetBg.transform, btnStart.transform.localPosition + new Vector3( 0f, -207f, 0f ) );
                }
            }
            break;
            case GameMode.MASTER :
            {
                MasterModeRewardInfo.Instance.Init( widgetBg.transform, btnStart.transform.localPosition + new Vector3( 0f, -192f, 0f ) );
            }
            break;
        }
        GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.IDLE, true );
    }

    /// <summary>
    /// Toggles a paid booster. Deselecting passes +price to the coin animation. Selecting checks
    /// the total of the already selected prices plus this price against Coin: with Coin 500 and
    /// slot 0 selected at 200, slot 1 at 250 needs 450 and is selected; slot 2 at 100 would then
    /// need 550 and opens the coin shop prompt instead. This method never writes Coin itself.
    /// </summary>
    private void ClickItem( GameObject btnObj )
    {
        if( !isOpenCompleted ) return;

        int tmpIdx = Convert.ToInt32( btnObj.name.Replace( "ItemBtn_", string.Empty ) );
        // GetComponentInChildren also checks btnObj itself, which is where the UIButton is
        // registered in CreatePopup.
        UIButton btn = btnObj.GetComponentInChildren<UIButton>();
        int nPrice = _InGameItemStruct[tmpIdx].Price.Value;
        if( isItemEnabled[tmpIdx] )
        {
            UserMoneyUI.Instance.SetCoinNumberAni( nPrice );
            isItemEnabled[tmpIdx] = false;
            if( tmpIdx == 2 )
            {
                btn.normalSprite = "IT_0003_off";
            }
            else
            {
                btn.normalSprite = this._InGameItemStruct[tmpIdx].ItemID.ToString() + "_off";
            }
            btn.GetComponent<UISprite>().MakePixelPerfect();
        }
        else
        {
            int nSumPrice = 0;
            for( int i = 0; i < 3; i++ )
            {
                if( isItemEnabled[i] )
                {
                    nSumPrice += _InGameItemStruct[i].Price.Value;
                }
            }
            nSumPrice += nPrice;

            if( ModelManager.Instance.GetUserData().Coin >= nSumPrice )
            {
                UserMoneyUI.Instance.SetCoinNumberAni( -nPrice );
                isItemEnabled[tmpIdx] = true;
                if( tmpIdx == 2 )
                {
                    btn.normalSprite = "IT_0003_on";
                }
                else
                {
                    btn.normalSprite = this._InGameItemStruct[tmpIdx].ItemID.ToString() + "_on";
                }
                btn.GetComponent<UISprite>().MakePixelPerfect();

                ShowItemExplain( _InGameItemStruct[tmpIdx].Description1 );

                Sound.Play( SND.ITEM_ON_OFF_SND );
            }
            else
            {
                isGoShopForCoin = true;
                GameExtern.ConfirmBoxForShop( Extern.GetMsg( "NOT_ENOUGH_COIN" ), GoShop );
                Sound.Play( SND.LACK_SND );
            }
        }
    }

    /// <summary>
    /// Restarts both tweens from their first frame, so a second selection replays the bubble. When
    /// the scale tween finishes, HideItemExplain hides the bubble and returns the helper to IDLE.
    /// </summary>
    private void ShowItemExplain( string Explain )
    {
        labelItemExplain.text = Explain;
        sprNomaPopup.gameObject.SetActive( true );
        tsNormaMentBg.ResetToBeginning();
        tsNormaMentBg.PlayForward();
        tsNormaMentBg.SetOnFinished( HideItemExplain );
        taNormaMentBg.ResetToBeginning();
        taNormaMentBg.PlayForward();
        GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.REFER_0, true );
    }

    private void HideItemExplain()
    {
        sprNomaPopup.gameObject.SetActive( false );
        GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.IDLE, true );
    }

    /// <summary>
    /// Builds the pipe-joined ID strings that the start packets send, so it must run before
    /// SendStartPacket. Free items [A, B] give "A|B", because the trailing pipe is cut. Selected
    /// slots 0 and 2 give the BuyID of slot 0, a pipe, then the BuyID of slot 2. Either string is
    /// empty when its list is empty.
    /// </summary>
    private void SetUseItemIDs()
    {
        GameExtern.Instance.m_szUseFreeItem = string.Empty;
        for( int i = 0; i < freeItemList.Count; i++ )
        {
            GameExtern.Instance.m_szUseFreeItem += freeItemList[i].ToString()+"|";
            // Free items go into m_UseItemList at once. Init cleared that list, and an entry
            // already added by an earlier start within one popup is not added again.
            if( !GameExtern.Instance.m_UseItemList.Contains( freeItemList[i] ) )
                GameExtern.Instance.m_UseItemList.Add( freeItemList[i] );
        }
        if( GameExtern.Instance.m_szUseFreeItem.Length > 0 ) 
            GameExtern.Instance.m_szUseFreeItem = GameExtern.Instance.m_szUseFreeItem.Substring( 0, GameExtern.Instance.m_szUseFreeItem.Length - 1 );

        GameExtern.Instance.m_szUseOnceItem = string.Empty;
        for( int i = 0; i < isItemEnabled.Length; i++ )
        {
            if( isItemEnabled[i] ) 
            {
                GameExtern.Instance.m_szUseOnceItem += _InGameItemStruct[i].BuyID + "|";
            }
        }
        if( GameExtern.Instance.m_szUseOnceItem.Length > 0 ) 
            GameExtern.Instance.m_szUseOnceItem = GameExtern.Instance.m_szUseOnceItem.Substring( 0, GameExtern.Instance.m_szUseOnceItem.Length - 1 );
    }

    /// <summary>
    /// Sends the normal stage start request: session, area, stage and both item strings. The
    /// request is a component on a new GameObject, handed to VirtualServer, and its response comes
    /// back through RecvNormalStageStartPackect.
    /// </summary>
    private void SendNormalStageStartPackect()
    {
        var packetObj = new GameObject("Request").AddComponent < Request >();
        packetObj.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key" );
        packetObj.JsonInsertString( GameExtern.Instance.AreaItem.ToString(), "area_id" );
        packetObj.JsonInsertInt( GameExtern.Instance.NormalStage, "stage" );
        packetObj.JsonInsertString( GameExtern.Instance.m_szUseOnceItem, "item_id" );
        packetObj.JsonInsertString( GameExtern.Instance.m_szUseFreeItem, "spcial_id" );
        packetObj.DoneFun = RecvNormalStageStartPackect;
        packetObj.m_nCmd = Cmds.NORMAL_STAGE_START;       
        VirtualServer.Instance.PushPacket( packetObj );
    }

    /// <summary>
    /// On success, each name in "use_item" that is defined in InGameItems is added to
    /// m_UseItemList, and other names are skipped. The start is delayed by 1 second when energy
    /// changed, leaving time for the energy effect. On NOT_ENOUGHT_ENERGY or any other error, the
    /// wait flag is cleared so that Start and Close work again.
    /// </summary>
    private void RecvNormalStageStartPackect( JSONNode response, Errors error )
	{
        switch( error )
        {
            case Errors.NO_ERROR:
            {

                JSONNode item = response["use_item"];
                for( int i = 0; i < item.Count; i++ )
                {
                    // Enum.IsDefined with a string matches exact, case-sensitive member names, so
                    // Enum.Parse below only receives names it can resolve.
                    if( Enum.IsDefined(typeof(InGameItems), item[i].Value) == false ) continue;

                    InGameItems eInGameItems = (InGameItems)Enum.Parse(typeof(InGameItems), item[i].Value);
                    GameExtern.Instance.m_UseItemList.Add( eInGameItems );
                }

                UserMoneyUI.Instance.UpdateUserMoney( true );

                // Deltas are signed; only negative values are logged as spending, by their
                // absolute value. For example, add_energy -5 logs 5.
                int addEnergy = response["user"]["add_energy"].AsInt;
                int addCoin = response["user"]["add_coin"].AsInt;
                m_Effect = GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Energy, addEnergy, btnStart.transform.localPosition );

                if( addEnergy != 0 )
                {
                    Invoke( "StartGame", 1f );
                }
                else
                {
                    StartGame();
                }

                // 스테이지 시작.
                GameAnalyticsManager.Instance.GAStageStartLog( "normal", GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage );

                // 게임에 진입하여 게임하는 순간 에너지 차감
                if(addEnergy < 0)
                {
                    GameAnalyticsManager.Instance.GAMoenyUseLog( "start level", "NormalGame", "Vitamins", System.Math.Abs(addEnergy) );
                }

                // 아이템 사용시 코인 차감
                if(addCoin < 0)
                {
                    GameAnalyticsManager.Instance.GAMoenyUseLog( "boosts before level start", "Normal Booster", "Conys", System.Math.Abs(addCoin) );
                }

                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                eventValue.Add("Type", "Normal Game");
                eventValue.Add("Theme ID", Convert.ToString(GameExtern.Instance.AreaItem));
                eventValue.Add("Stage", Convert.ToString(GameExtern.Instance.NormalStage));
                AppsFlyerManager.Instance.SendEventForGlobal("Stage Start", eventValue);
            }
            break;
            case Errors.NOT_ENOUGHT_ENERGY : 
            {
                isWaitServerResponse = false;
                GameExtern.OkBox( Extern.GetMsg( "NOT_ENOUGH_ENERGY" ) );
            }
            break;
            default : isWaitServerResponse = false; break;
        }
	}

    /// <summary>
    /// Mirrors the normal start request, using MasterStage and MASTER_STAGE_START, with the
    /// response going to RecvMasterStageStartPackect.
    /// </summary>
    private void SendMasterStageStartPackect()
    {
        var packetObj = new GameObject("Request").AddComponent < Request >();
        packetObj.JsonInsertString( ModelManager.Instance.GetSessionKey(), "session_key" );
        packetObj.JsonInsertString( GameExtern.Instance.AreaItem.ToString(), "area_id" );
        packetObj.JsonInsertInt( GameExtern.Instance.MasterStage, "stage" );
        packetObj.JsonInsertString( GameExtern.Instance.m_szUseOnceItem, "item_id" );
        packetObj.JsonInsertString( GameExtern.Instance.m_szUseFreeItem, "spcial_id" );
        packetObj.DoneFun = RecvMasterStageStartPackect;
        packetObj.m_nCmd = Cmds.MASTER_STAGE_START;       
        VirtualServer.Instance.PushPacket( packetObj );
    }

    /// <summary>
    /// Same handling as the normal response; only the analytics labels use master and the stage
    /// comes from MasterStage.
    /// </summary>
    private void RecvMasterStageStartPackect( JSONNode response, Errors error )
    {
        switch( error )
        {
            case Errors.NO_ERROR:
            {
                JSONNode item = response["use_item"];
                for( int i = 0; i < item.Count; i++ )
                {
                    if( Enum.IsDefined(typeof(InGameItems), item[i].Value) == false ) continue;

                    InGameItems eInGameItems = (InGameItems)Enum.Parse(typeof(InGameItems), item[i].Value);
                    GameExtern.Instance.m_UseItemList.Add( eInGameItems );
                }

                UserMoneyUI.Instance.UpdateUserMoney( true );

                int addEnergy = response["user"]["add_energy"].AsInt;
                int addCoin = response["user"]["add_coin"].AsInt;
                m_Effect = GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Energy, addEnergy, btnStart.transform.localPosition );

                if( addEnergy != 0 )
                {
                    Invoke( "StartGame", 1f );
                }
                else
                {
                    StartGame();
                }

                // 스테이지 시작.
                GameAnalyticsManager.Instance.GAStageStartLog( "master", GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage );

                // 게임에 진입하여 게임하는 순간 에너지 차감
                if(addEnergy < 0)
                {
                    GameAnalyticsManager.Instance.GAMoenyUseLog( "start level", "MasterGame", "Vitamins", System.Math.Abs(addEnergy) );
                }

                // 아이템 사용시 코인 차감
                if(addCoin < 0)
                {
                    GameAnalyticsManager.Instance.GAMoenyUseLog( "boosts before level start", "Master Booster", "Conys", System.Math.Abs(addCoin) );
                }

                Dictionary<string, string> eventValue = new Dictionary<string, string>();
                eventValue.Add("Type", "Master Game");
                eventValue.Add("Theme ID", Convert.ToString(GameExtern.Instance.AreaItem));
                eventValue.Add("Stage", Convert.ToString(GameExtern.Instance.MasterStage));
                AppsFlyerManager.Instance.SendEventForGlobal("Stage Start", eventValue);
            }
            break;
            case Errors.NOT_ENOUGHT_ENERGY : 
            {
                isWaitServerResponse = false;
                GameExtern.OkBox( Extern.GetMsg( "NOT_ENOUGH_ENERGY" ) );
            }
            break;
            default : isWaitServerResponse = false; break;
        }
    }

    /// <summary>
    /// The wait flag must be cleared before ClickClose, which returns early while it is set.
    /// isGoGame sends ClickClose down the scene-load path.
    /// </summary>
    private void StartGame()
    {
        if( m_Effect != null )
        {
            m_Effect.DeleteInGameMoney();
        }

        isWaitServerResponse = false;
        isGoGame = true;
        ClickClose();
    }

    /// <summary>
    /// The energy check is skipped during free time. For example, cost 5 with Energy 3 opens the
    /// shop prompt on the energy tab, and nothing is sent.
    /// </summary>
    private void ClickStart()
    {
        if( !isOpenCompleted ) return;
        if( isWaitServerResponse ) return;

        if( ModelManager.Instance.GetUserData().IsFreeTime == false &&
            requireEngrgy > ModelManager.Instance.GetUserData().Energy )
        {
            isGoShopForCoin = false;
            GameExtern.ConfirmBoxForShop( Extern.GetMsg( "NOT_ENOUGH_ENERGY" ), GoShop );
            return;
        }
        else
        {
            SetUseItemIDs();
            SendStartPacket();
            Sound.Play( SND.SELECT_BT_SND );
        } 
    }

    /// <summary>
    /// Opens the coin tab after a coin shortage in ClickItem, and the energy tab after an energy
    /// shortage in ClickStart.
    /// </summary>
    private void GoShop()
    {
        if( isGoShopForCoin )
            StorePopupBase.Instance.Init( StoreTapKind.Coin );
        else
            StorePopupBase.Instance.Init( StoreTapKind.Energy );
    }

    /// <summary>
    /// The flag is set before sending, so repeated Start or Close clicks are ignored until the
    /// response handler clears it.
    /// </summary>
    private void SendStartPacket()
    {
        isWaitServerResponse = true;
        switch( GameExtern.Instance.m_GameMode )
        {
            case GameMode.NORMAL : { SendNormalStageStartPackect(); } break;
            case GameMode.MASTER : { SendMasterStageStartPackect(); } break;
        }
    }   

    /// <summary>
    /// True when at least one paid booster slot is selected.
    /// </summary>
    private bool UseItem()
    {
        for( int i = 0; i < isItemEnabled.Length; i++ )
        {
            if( isItemEnabled[i] ) return true;
        }
        return false;
    }

    /// <summary>
    /// Hides the stat panel and removes the popup from the manager. It refreshes the money display
    /// and resets the coin animation, which drops the price previews from ClickItem, and releases
    /// each sub-UI only if its instance exists. After a successful start it hides the helper and
    /// loads SCENE.GAME; otherwise it slides the helper 500 units left and plays the close
    /// animation, naming Release as its callback.
    /// </summary>
    private void ClickClose()
    {
        if( !isOpenCompleted ) return;
        if( isWaitServerResponse ) return;

        _UIPanelNomaStat.gameObject.SetActive( false );

        PopupUIManager.Instance.RemoveObject( gameObject );
        UserMoneyUI.Instance.UpdateUserMoney();
        UserMoneyUI.Instance.InitCoinNumberAni();
        if( StartVisitorInfoUI.IsCreatedInstance() )
            StartVisitorInfoUI.Instance.Release();
        if( UserRankScrollView.IsCreatedInstance() )
            UserRankScrollView.Instance.Release();
        if( MasterModeRewardInfo.IsCreatedInstance() )
            MasterModeRewardInfo.Instance.Release();
        Sound.Play( SND.SELECT_BT_SND );
       
        if( isGoGame )
        {
            GameExtern.Instance.m_Norma.HideNorma();
            Extern.GoScene( SCENE.GAME, SCENE.NONE );
        }
        else
        {
            if( objNorma != null )
            {
                Vector3 vFrom = objNorma.transform.localPosition;
                Vector3 vTo = objNorma.transform.localPosition + new Vector3( -500f, 0f, 0f );
                PopupUIManager.Instance.HelperOpen_Move( objNorma, vFrom, vTo, gameObject, string.Empty, UITweener.Method.EaseInOut, 0.15f );
            }

            PopupUIManager.Instance.StartCloseShow_GrowEdge( widgetBg.gameObject, gameObject, "Release" );
        }
    }

    /// <summary>
    /// Destroys the prefab hierarchy and then this GameObject; OnDestroy then clears the singleton,
    /// so the next Instance call starts fresh.
    /// </summary>
    private void Release()
    {
        GameExtern.Instance.m_Norma.HideNorma();
        Destroy( objPrefab );
        Destroy( gameObject );
    }

    /// <summary>
    /// Starts a looping "wait" animation on each of the three spines, 0.3 seconds apart, so the
    /// last one starts about 0.6 seconds after the first. Spines hidden for earned stars are also
    /// given the animation.
    /// </summary>
    public IEnumerator PlayGamAniFoNormalStage()
    {
        int nStarCount = ModelManager.Instance.GetStageModel().GetNormalStage( GameExtern.Instance.NormalStage ).STAR;
        float fDelay = 0.3f;
        for ( int i = 0; i < skelaniNormalGams.Length; i++) 
        {
            skelaniNormalGams[i].state.SetAnimation(0, "wait", true);
            yield return new WaitForSeconds( fDelay );
        }
        yield return null;
    }

    /// <summary>
    /// True only when the login platform is Facebook. It decides both the popup's vertical offset
    /// in CreatePopup and whether HelperAct adds the rank list.
    /// </summary>
    private bool CheckCreateUserRankScrollView()
    {
        bool bCreate = false;
        if( GameSetting.Instance.m_LoginPlatforms == LOGIN_PLATFORMS.FACEBOOK )
        {
            bCreate = true;
        }
        return bCreate;
    }
}
