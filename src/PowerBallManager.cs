/*
 * Runs the lucky-ball mini-game screen: it loads the "powerball" asset bundle, builds the
 * background, paper, host character, prize table and heart gauge, and wires the buttons. A spin
 * starts from a coin, ticket, free or ad button, but only once the paper has at least four chosen
 * numbers; the server reply then drives a chain of Spine animation-complete callbacks. The chain
 * plays the host's OUT motion, creates the ball machine, counts matches as numbers are drawn,
 * plays the IN motion and reward, optionally plays the heart-box sequence, and finally resets the
 * paper. Two flags, m_bSendPacket and m_bPlayLuckBall, block new spins and exit while a request or
 * a round is in progress.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class PowerBallManager : MonoBehaviour
{
	/// <summary>
	/// Backing field for Instance; OnDestroy resets it to null so a later access finds or builds a
	/// fresh component.
	/// </summary>
	private static PowerBallManager _instance = null;
	/// <summary>
	/// Lazy singleton: it first searches the scene for an existing component and only creates a new
	/// "PowerBallManager" GameObject when none is found.
	/// </summary>
	public static PowerBallManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(PowerBallManager)) as PowerBallManager;
				if (_instance == null)
				{
					GameObject go = new GameObject ("PowerBallManager");
					_instance = go.AddComponent (typeof(PowerBallManager)) as PowerBallManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy ()
	{
		_instance = null;
	}
	
	/// <summary>
	/// Lets callers check for a live instance without Instance creating one as a side effect.
	/// </summary>
	public static bool IsCreatedInstance ()
	{
		if (_instance == null)
			return false;
		else
			return true;
	}


	/// <summary>
	/// Root of the screen's UI; the paper, host and prize table are built from it or parented to
	/// it, and Release destroys it.
	/// </summary>
	private GameObject m_Bg;
	private PowerBallPaper m_Paper;
	private PowerBallMachine m_Machine;
	
	//배경 캐릭터 모션 관련
	private Spine.Unity.SkeletonAnimation m_McAni;
	private Spine.Unity.SkeletonAnimation m_BgAni;
	/// <summary>
	/// Current host motion. Both SetBgMotion and EndMcMotion switch on this field, so it must be
	/// updated before those run.
	/// </summary>
	private MC_MOTION m_CurMcMotion;
	
	//소비품 조절 컨트롤
	private GameObject m_SpinControl;
	/// <summary>
	/// Position captured once at load, so the ±300 tween targets stay relative to the original spot
	/// even after repeated slides.
	/// </summary>
	private Vector3 m_OrgPosSpinControl;
	
	//상품표 관련 변수
	private Spine.Unity.SkeletonAnimation m_WinningTabelAni;
	private WINNING_TABLE_MOTION m_CurTableMotion;

	/// <summary>
	/// Storage for the int and float properties below. Each setter replaces the array with the
	/// result of MemEnc.SetInt or MemEnc.SetFloat, and each getter reads it back through MemEnc.
	/// </summary>
	byte[] _matchcount;
    byte[] _coin;
	byte[] _gem;
	byte[] _ticket;
	byte[] _tiara;
	byte[] _energy;
	byte[] _coincost;
	byte[] _ticketcost;
	byte[] _time;

	/// <summary>
	/// Winning numbers from the last spin reply, in draw order; GetWinnigNumber indexes into this
	/// list.
	/// </summary>
	private List<int> m_WinningNumbers = new List<int>();
	/// <summary>
	/// Count of drawn numbers found on the paper. It is reset to 0 on each successful reply and
	/// raised by GetWinnigNumber, and CheckReward and EndMcMotion read it.
	/// </summary>
	private int m_MatchCount { get { return MemEnc.GetInt(_matchcount); } set { _matchcount = MemEnc.SetInt(value); } } //매치
	private int m_Coin { get { return MemEnc.GetInt(_coin); } set { _coin = MemEnc.SetInt(value); } } //현재 보유금
	private int m_Gem { get { return MemEnc.GetInt(_gem); } set { _gem = MemEnc.SetInt(value); } } //현재 보유 젬
	private int m_Ticket { get { return MemEnc.GetInt(_ticket); } set { _ticket = MemEnc.SetInt(value); } } //현재 보유 티켓
	private int m_Tiara { get { return MemEnc.GetInt(_tiara); } set { _tiara = MemEnc.SetInt(value); } } //현재 보유 티아라
	private int m_Energy { get { return MemEnc.GetInt(_energy); } set { _energy = MemEnc.SetInt(value); } } //현재 보유 에너지
	private int m_CoinCost { get { return MemEnc.GetInt(_coincost); } set { _coincost = MemEnc.SetInt(value); } } //현재 코인 가격
	private int m_TicketCost { get { return MemEnc.GetInt(_ticketcost); } set { _ticketcost = MemEnc.SetInt(value); } } //현재 티켓 가격
	/// <summary>
	/// Seconds accumulated since the free-spin label was last refreshed; Update resets it once it
	/// reaches 1.
	/// </summary>
	private float m_Time { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } } //무료 남은 시간
	/// <summary>
	/// Time at which the free spin becomes available again; a remaining time of zero or less means
	/// the free spin can be used.
	/// </summary>
	private DateTime m_FreeSpinTime;
	
	//Label관련
	private UILabel m_labelEnergy;
	private UILabel m_labelCoin;
	private UILabel m_labelGem;
	private UILabel m_labelTicket;
	private UILabel m_labelFreeTime;
	private UILabel m_labelCoinCost;
	private UILabel m_labelTicketCost;
	private UIButton m_btnFreeTime;

	//카운팅 패킷 못보내게
	private bool m_bSendPacket = false;

	//하트 박스 관련 변수
	private bool m_bPlayLuckBall = false;
	private Sound m_PowerBallBgm;
	private HEART_BOX_MOTION m_CurBoxMotion;
	private Spine.Unity.SkeletonAnimation m_HeartBoxAni;
	private UIProgressBar m_HeartBar;
	private UILabel m_labelHeartPoint;
	/// <summary>
	/// Gems from the heart box in the last reply. A value above zero makes EndSpinGame play the box
	/// sequence, and SetData clears it back to 0.
	/// </summary>
	private int m_GetBoxGem = 0;
	/// <summary>
	/// Heart points from the last reply, shown by the money effect during the BAD motion.
	/// </summary>
	private int m_GetCount = 0;
	private GameObject m_HeartGage;

	//기타
	private bool m_LoadDone = false;
	private UILabel m_labelFreeBtnActive;
	private UILabel m_labelFreeBtnDisable;
	private UILabel m_lableMatch;

	/// <summary>
	/// Reused for every spin log; it is cleared before each fill so keys are not added twice.
	/// </summary>
	Dictionary<string, object> logParams = new Dictionary<string, object>();

	void Start()
	{
		System.GC.Collect();
	}

	/// <summary>
	/// Starts loading the bundle; all UI setup happens in LoadDonePowerBallUI once the load
	/// callback fires.
	/// </summary>
	public void Init()
	{
		LoadMyAssetBundle.Instance.Load("powerball", LoadDonePowerBallUI, true);
	}
	
	/// <summary>
	/// Builds the screen in dependency order. m_Bg must exist before GameObject.Find("SpinControl")
	/// and the Create methods run, because they parent to it or search under it. Money and prices
	/// are read before the label loop, since that loop prints the costs. UpdateUI runs only after
	/// the loops have assigned the labels it writes to.
	/// </summary>
	private void LoadDonePowerBallUI()
	{
		WorldMenuUI.Instance.IsShow(false);
		UserMoneyUI.Instance.Hide();
		PopupUIManager.Instance.AddPopup(gameObject);
		
		GameObject uiRoot = GameObject.Find("UI Root");
		GameObject bgObj = MyAssetBundle.LoadPrefab("powerball", "BackGround");
		m_HeartGage = Instantiate(Resources.Load("Over100/WorldUI/PowerBall_HeartGage")) as GameObject;
		m_HeartGage.transform.parent = uiRoot.transform;
		m_HeartGage.transform.localScale = new Vector3(1f, 1f, 1f);

		m_Bg = Instantiate(bgObj) as GameObject;
		MyAssetBundle.ChangeShader(m_Bg);
		m_Bg.transform.parent = uiRoot.transform;
		m_Bg.transform.localScale = new Vector3(1f, 1f, 1f);
		
		UILabel label = null;
		m_lableMatch = m_Bg.transform.Find("Label_Match").gameObject.GetComponent<UILabel>();
		m_lableMatch.trueTypeFont = Config.Instance.FONT;
		m_lableMatch.text = Extern.GetMsg ("LUCKY_TEXT1");
		label = m_Bg.transform.Find ("Label_Prize").gameObject.GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Extern.GetMsg ("LUCKY_TEXT2");
		
		m_BgAni = (m_Bg.GetComponentInChildren<Spine.Unity.SkeletonAnimation>());
		
		m_SpinControl = GameObject.Find("SpinControl");
		// Recorded before GetInSpinControl adds its first tween, so the baseline is the untouched
		// layout position.
		m_OrgPosSpinControl = m_SpinControl.transform.localPosition;
		
		//파워볼 관련
		SetPowerBallMoney();
		CreatePaper();
		CreateMc();
		CreateWinningTable();
		GetInSpinControl();
		
		//버튼 설정
		UIButton[] btnList = m_Bg.GetComponentsInChildren<UIButton>();
		// Binds buttons by GameObject name. ExitBtn is tested in its own if, so it is handled
		// independently of the coin, ticket and free chain.
		for(int i=0; i<btnList.Length; ++i)
		{
			if(btnList[i].name.Equals("ExitBtn"))
				btnList[i].onClick.Add(new EventDelegate(ClickExit));
			
			if(btnList[i].name.Equals("CoinBtn"))
			{
				label = btnList[i].transform.Find("Label").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg ("LUCKY_TEXT3");
				btnList[i].onClick.Add(new EventDelegate(ClickCoinSpin));
			}
			else if(btnList[i].name.Equals("TicketBtn"))
			{
				label = btnList[i].transform.Find("Label").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg ("LUCKY_TEXT3");
				btnList[i].onClick.Add(new EventDelegate(ClickTicketSpin));
			}
			else if(btnList[i].name.Equals("FreeBtn"))
			{
				m_labelFreeBtnActive = btnList[i].transform.Find("Label_Active").gameObject.GetComponent<UILabel>();
				m_labelFreeBtnActive.trueTypeFont = Config.Instance.FONT;
				m_labelFreeBtnActive.text = Extern.GetMsg ("LUCKY_TEXT4");
				m_labelFreeBtnDisable = btnList[i].transform.Find("Label_Disable").gameObject.GetComponent<UILabel>();
				m_labelFreeBtnDisable.trueTypeFont = Config.Instance.FONT;
				m_labelFreeBtnDisable.text = Extern.GetMsg ("LUCKY_TEXT4");
				m_btnFreeTime = btnList[i];
				btnList[i].onClick.Add(new EventDelegate(ClickFreeSpin));
				
				// When the ads module is on, the timer-based free button is hidden and the ad slot
				// below provides the free spin instead.
				if(GameSetting.Instance.CheckAdsModule())
					btnList[i].gameObject.SetActive(false);
			}
		}
		
		//라벨 설정
		UILabel[] labelList = m_Bg.GetComponentsInChildren<UILabel>();
		
		// Caches the labels by name; any name that is not found leaves its field null, and
		// UpdateUI would then fail on it.
		for(int i=0; i<labelList.Length; ++i)
		{
			if(labelList[i].name.Equals("CoinLabel"))	
			{
				m_labelCoinCost = labelList[i];
				labelList[i].text = Extern.GetByTheThousands(m_CoinCost);
			}
			
			if(labelList[i].name.Equals("TicketLabel"))	
			{
				m_labelTicketCost = labelList[i];
				labelList[i].text = Extern.GetByTheThousands(m_TicketCost);
			}
			
			if(labelList[i].name.Equals("FreeLabel"))	m_labelFreeTime = labelList[i];
			if(labelList[i].name.Equals("CoinCnt"))	m_labelCoin = labelList[i];
			if(labelList[i].name.Equals("GemCnt"))	m_labelGem = labelList[i];
			if(labelList[i].name.Equals("TicketCnt"))	m_labelTicket = labelList[i];
			if(labelList[i].name.Equals("EnergyCnt"))	m_labelEnergy = labelList[i];
		}

		labelList = m_HeartGage.GetComponentsInChildren<UILabel>();
		for(int i=0; i<labelList.Length; ++i)
		{
			if(labelList[i].name.Equals("GageCnt"))	m_labelHeartPoint = labelList[i];
		}
		
		//광고 설정
		AdsViewCtrlViewSlotPowerBall adsControlP = m_Bg.transform.Find("SpinControl/StoreItemSlotAds_powerball").GetComponent<AdsViewCtrlViewSlotPowerBall>();
		// The ad slot is the alternative to the free button: it is hidden when ads are off and
		// wired up when they are on.
		if (adsControlP != null)
		{
			if (GameSetting.Instance.CheckAdsModule() == false)
			{
				adsControlP.gameObject.SetActive(false);
			}
			else
			{
				adsControlP.Init (delegate ()
				                  {
					// Same four-number rule as the other spin buttons. With too few numbers chosen
					// it sends the player back to the paper instead of showing an ad.
					if(m_Paper.GetChoiceNumberList().Count >= 4)
					{
						UnityAdsManager.Instance.ShowRewardedAdForCompensation (CompensationAdsType.AD_1001, delegate (SimpleJSON.JSONNode json)
						                                                        {
							adsControlP.OnAdsReward (json);
						},
						                                                        delegate ()
						                                                        {
							// The spin is sent only after the ad ends, as a FREE spin through the
							// generic sender.
							adsControlP.OnAdsEnd ();
							SendPowerBallSpinPacket(SPIN_KIND.FREE);
							WorldObjectManager.Instance.GetLuckMan().SetLuckManMotion(LUCKMAN_MOTION.WAIT);
						});
					}
					else m_Paper.ClickPaper();
				},
				                   delegate ()
				                   {
				}
				                   );
				
				adsControlP.InitData(CompensationAdsType.AD_1001, null);
			}
		}
		
		//하트박스배경 관련 변수
		m_HeartBar = m_HeartGage.GetComponentInChildren<UIProgressBar>();
		m_HeartBoxAni = m_HeartGage.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// The handler is subscribed before the box object is hidden; it drives the START, PLAY and
		// COMPLETE chain when EndSpinGame shows the box.
		m_HeartBoxAni.state.Complete += EndHeartBoxMotion;
		m_HeartBoxAni.gameObject.SetActive(false);
		UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);
		
		UpdateUI();

		// The free-time countdown label is used only without the ads module, which matches the
		// condition in Update.
		if(GameSetting.Instance.CheckAdsModule() == false)
		{
			UpdateFreeTime();
		}
		
		WorldObjectManager.Instance.PauseSound();
		m_PowerBallBgm = Sound.Play(SND.LUCKYBALL_SND, true, false);
		// Set last so Update does not refresh the free-time labels before they are assigned.
		m_LoadDone = true;

		GameAnalyticsManager.Instance.GAPopupLog ("3. luckyball page show");
	}
	
	/// <summary>
	/// Refreshes balances and turns a price red when the player cannot afford it. For example, 900
	/// coins against a cost of 1000 shows the coin cost in red.
	/// </summary>
	private void UpdateUI()
	{
		m_labelCoin.text = Extern.GetByTheThousands(m_Coin);
		m_labelGem.text = Extern.GetByTheThousands(m_Gem);
		m_labelTicket.text = Extern.GetByTheThousands(m_Ticket);
		m_labelEnergy.text = Extern.GetByTheThousands(m_Energy);
		
		if(m_Coin < m_CoinCost)	m_labelCoinCost.color = Color.red;
		else	m_labelCoinCost.color = Color.white;
		
		if(m_Ticket < m_TicketCost)	m_labelTicketCost.color = Color.red;
		else	m_labelTicketCost.color = Color.white;
		
		//상단 돈 표시 업데이트
		UserMoneyUI.Instance.UpdateUserMoney(true);
	}
	
	/// <summary>
	/// Copies balances and the free-spin time from the user model into local fields; the local
	/// copies are then adjusted per spin by SetCostMoeny and by box gems.
	/// </summary>
	private void SetPowerBallMoney()
  	{
      	m_Coin = ModelManager.Instance.GetUserData().Coin;
	  	m_Gem = ModelManager.Instance.GetUserData().Gem;
	  	m_Ticket = ModelManager.Instance.GetUserData().Ticket;
	  	m_Energy = ModelManager.Instance.GetUserData().Energy;
	  	m_FreeSpinTime = ModelManager.Instance.GetUserData().PowerBallSpinTime;
      	m_CoinCost = JsonParse.Instance.GetPowerBallV2Price(PowerBallItems.SPIN_COIN);
      	m_TicketCost = JsonParse.Instance.GetPowerBallV2Price(PowerBallItems.SPIN_TICKET);
  	}
	
	/// <summary>
	/// Applies a confirmed spin's cost locally, for the kind reported by the server. A FREE spin
	/// re-reads the next free time from the user model instead of subtracting anything.
	/// </summary>
	private void SetCostMoeny(SPIN_KIND kind)
  	{
      	switch(kind)
        {
        case SPIN_KIND.FREE:	m_FreeSpinTime = ModelManager.Instance.GetUserData().PowerBallSpinTime;	break;
        case SPIN_KIND.COIN:	m_Coin -= m_CoinCost; break;
        case SPIN_KIND.TICKET:	m_Ticket -= m_TicketCost; break;
        }
		UpdateUI();
  	}
  	
  	/// <summary>
  	/// Ignored while a request is pending or a round is playing, so the screen cannot be torn down
  	/// mid-spin.
  	/// </summary>
  	private void ClickExit()
  	{
		if(m_bPlayLuckBall || m_bSendPacket)	return;
    	Release();
  	}
	
	private void ClickClose()
	{
		ClickExit();
	}

  	/// <summary>
  	/// Restores the world UI and sound, then destroys the gauge, the background and this object.
  	/// OnDestroy then clears the singleton.
  	/// </summary>
  	private void Release()
  	{
      	UserMoneyUI.Instance.UpdateUserMoney(true);
		WorldMenuUI.Instance.IsShow(true);
		UserMoneyUI.Instance.Show();
		
		PopupUIManager.Instance.RemoveObject(gameObject);

		if(m_PowerBallBgm)
			m_PowerBallBgm.Stop();
		
		WorldObjectManager.Instance.ResumeSound();
		WorldManager.Instance.SendTriggerPacket(false);
		
		Destroy(m_HeartGage);
		Destroy(m_Bg);
		Destroy(gameObject);
  	}

	/// <summary>
	/// A spin needs enough coins and at least four chosen numbers. If the numbers are missing it
	/// opens the paper; if the coins are missing it offers the shop.
	/// </summary>
	private void ClickCoinSpin()
	{
		if(m_Coin >= m_CoinCost)
		{
			if(m_Paper.GetChoiceNumberList().Count >= 4)	SendPowerBallSpinPacket(SPIN_KIND.COIN);
			else m_Paper.ClickPaper();
		}
		else
		{
			GameExtern.ConfirmBoxForShop (Extern.GetMsg("NOT_ENOUGH_COIN"), GoShop, null);
		}
	}

  	private void ClickTicketSpin()
  	{
	  	if(m_Ticket >= m_TicketCost)
		{
		  	if(m_Paper.GetChoiceNumberList().Count >= 4)	SendPowerBallSpinPacket(SPIN_KIND.TICKET);
			else m_Paper.ClickPaper();
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"));
		}
  	}

  	/// <summary>
  	/// The free spin is allowed once the remaining seconds reach zero or less; it uses the
  	/// dedicated free command.
  	/// </summary>
  	private void ClickFreeSpin()
  	{
	  	if(Extern.GetRemainderTimeFromSecond(m_FreeSpinTime) <= 0)
		{
			if(m_Paper.GetChoiceNumberList().Count >= 4)
			{
				SendPowerBallSpinPacketFree();
				WorldObjectManager.Instance.GetLuckMan().SetLuckManMotion(LUCKMAN_MOTION.WAIT);
			}
			else m_Paper.ClickPaper();
		}
		else
		{
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TIME"));
		}
  	}
	
	/// <summary>
	/// Slides the spin controls to 300 units above the original position over 0.2 s, starting from
	/// wherever they are now. A new tween component is added on each call.
	/// </summary>
	public void GetInSpinControl()
	{
		TweenPosition tPos = m_SpinControl.AddComponent<TweenPosition>() as TweenPosition;
		tPos.from = m_SpinControl.transform.localPosition;
		Vector3 pos = m_OrgPosSpinControl;
		pos.y += 300f;
		tPos.to = pos;
		tPos.duration = 0.2f;
		tPos.style = UITweener.Style.Once;
		tPos.method = UITweener.Method.Linear;
	}
	
	/// <summary>
	/// Mirror of GetInSpinControl: it slides to 300 units below the original position, hiding the
	/// controls while a round plays.
	/// </summary>
	public void GetOutSpinControl()
	{
		TweenPosition tPos = m_SpinControl.AddComponent<TweenPosition>() as TweenPosition;
		tPos.from = m_SpinControl.transform.localPosition;
		Vector3 pos = m_OrgPosSpinControl;
		pos.y -= 300f;
		tPos.to = pos;
		tPos.duration = 0.2f;
		tPos.style = UITweener.Style.Once;
		tPos.method = UITweener.Method.Linear;
	}

	private void CreatePaper()
	{
		GameObject paper = MyAssetBundle.LoadPrefab("powerball", "Paper");
		GameObject paperObj = Instantiate(paper) as GameObject;
		MyAssetBundle.ChangeShader(paperObj);
		
		m_Paper = paperObj.AddComponent<PowerBallPaper>();
		m_Paper.Init(m_Bg);
		UILabel label = paperObj.gameObject.transform.Find("Label_text").gameObject.GetComponent<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Extern.GetMsg ("LUCKY_TEXT5");
	}
	
	private void CreateMc()
	{
		GameObject mc = MyAssetBundle.LoadPrefab("powerball", "Mc");
		GameObject mcObj = Instantiate(mc) as GameObject;
		MyAssetBundle.ChangeShader(mcObj);
		mcObj.transform.parent = m_Bg.transform;
		mcObj.transform.localScale = new Vector3(1f, 1f, 1f);
		mcObj.transform.localPosition = new Vector3(-590, -510f, -10f);
		
		m_McAni = mcObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_McAni.state.Complete += EndMcMotion;
		SetMcMotion(MC_MOTION.HI_1);
	}
	
	private void CreateWinningTable()
	{
		GameObject wtable = MyAssetBundle.LoadPrefab("powerball", "WinningTable");
		GameObject wtableObj = Instantiate(wtable) as GameObject;
		MyAssetBundle.ChangeShader(wtableObj);
		wtableObj.transform.parent = m_Bg.transform;
		wtableObj.transform.localScale = new Vector3(1f, 1f, 1f);
		wtableObj.transform.localPosition = new Vector3(630, 40, -110f);
		
		m_WinningTabelAni = wtableObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_WinningTabelAni.state.Complete += EndWinningTabelMotion;
		SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_1);
	}
	
	/// <summary>
	/// Created by EndMcMotion when the host's OUT motion finishes, so the machine appears only
	/// after the spin reply has been received.
	/// </summary>
	private void CreateBallMachine()
	{
		GameObject ball = MyAssetBundle.LoadPrefab("powerball", "PowerBall_Machine");
		GameObject ballObj = Instantiate(ball) as GameObject;
		MyAssetBundle.ChangeShader(ballObj);
		
		m_Machine = ballObj.AddComponent<PowerBallMachine>();
		m_Machine.Init(m_Bg);
	}

	/// <summary>
	/// Clearing m_bPlayLuckBall here is what re-enables spins and exit after a successful round.
	/// </summary>
	public void DeleteBallMachine()
	{
		m_bPlayLuckBall = false;
		Destroy(m_Machine.gameObject);
	}
	
	/// <summary>
	/// The switch reads m_CurMcMotion rather than the parameter, which is why SetMcMotion stores
	/// the new motion before calling this. The background plays the same clip names as the host.
	/// </summary>
	public void SetBgMotion(MC_MOTION motion)
	{
		m_BgAni.skeleton.SetToSetupPose(); //초기화
		
		// Track 0 is replaced each time, so the new clip interrupts whatever was playing.
		switch(m_CurMcMotion)
		{
		case MC_MOTION.HI_1	:	m_BgAni.state.SetAnimation(0, "0_hi_1", false);	break;
		case MC_MOTION.HI_2	:	m_BgAni.state.SetAnimation(0, "0_hi_2", false);	break;
		case MC_MOTION.WAIT_0:	m_BgAni.state.SetAnimation(0, "1_wait_1", false);	break;
		case MC_MOTION.WAIT_1:	m_BgAni.state.SetAnimation(0, "1_wait_2", false);	break;
		case MC_MOTION.WAIT_2:	m_BgAni.state.SetAnimation(0, "1_wait_3", false);	break;
		case MC_MOTION.TOUCH:	m_BgAni.state.SetAnimation(0, "2_touch", false);	break;
		case MC_MOTION.TOUCH_WAIT	:	m_BgAni.state.SetAnimation(0, "2_touch_wait", true); break;
		case MC_MOTION.IN	:	m_BgAni.state.SetAnimation(0, "3_in", false); break;
		case MC_MOTION.OUT	:	m_BgAni.state.SetAnimation(0, "3_out", false); break;
		case MC_MOTION.GOOD	:	m_BgAni.state.SetAnimation(0, "4_good", false); break;
		case MC_MOTION.BAD	:	m_BgAni.state.SetAnimation(0, "5_bad", false); break;
		}
	}
	
	//배경 캐릭터 모션 관련
	public void SetMcMotion(MC_MOTION motion)
	{
		m_McAni.skeleton.SetToSetupPose(); //초기화
		m_CurMcMotion = motion;
		SetBgMotion(motion);
		
		switch(m_CurMcMotion)
		{
		case MC_MOTION.HI_1	:	m_McAni.state.SetAnimation(0, "0_hi_1", false);	break;
		case MC_MOTION.HI_2	:	m_McAni.state.SetAnimation(0, "0_hi_2", false);	break;
		case MC_MOTION.WAIT_0:	m_McAni.state.SetAnimation(0, "1_wait_1", false);	break;
		case MC_MOTION.WAIT_1:	m_McAni.state.SetAnimation(0, "1_wait_2", false);	break;
		case MC_MOTION.WAIT_2:	m_McAni.state.SetAnimation(0, "1_wait_3", false);	break;
		case MC_MOTION.TOUCH:	m_McAni.state.SetAnimation(0, "2_touch", false);	break;
		case MC_MOTION.TOUCH_WAIT	:	m_McAni.state.SetAnimation(0, "2_touch_wait", true); break;
		case MC_MOTION.IN	:	CheckReward(m_MatchCount); SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT); m_McAni.state.SetAnimation(0, "3_in", false); break;
		case MC_MOTION.OUT	:	SetWinningTabelMotion(WINNING_TABLE_MOTION.ZERO); m_Paper.PlayBall(); m_McAni.state.SetAnimation(0, "3_out", false); break;
		case MC_MOTION.GOOD	:	m_McAni.state.SetAnimation(0, "4_good", false); break;
		case MC_MOTION.BAD	:	GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Heart, m_GetCount, new Vector3(-615f, -150f, 0f)); Sound.Play(SND.LUCKYBALL_SORRY_SND, false, false); m_McAni.state.SetAnimation(0, "5_bad", false); break;
		}
	}
	
	/// <summary>
	/// Animation-complete state machine. HI_1 leads to HI_2 and then to the idle loop. IN branches
	/// on the match count, and OUT hands over to the ball machine. TOUCH_WAIT loops on its own, so
	/// it has no case here.
	/// </summary>
	private void EndMcMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMcMotion)
		{
		case MC_MOTION.HI_1	:	SetMcMotion(MC_MOTION.HI_2); break;
		case MC_MOTION.HI_2	:	SetMcMotion(MC_MOTION.WAIT_0);	break;	
		// Random.Range with ints excludes 100, so values 0–49 pick WAIT_0 (50%), 50–74 pick WAIT_1
		// (25%) and 75–99 pick WAIT_2 (25%).
		case MC_MOTION.WAIT_0:	int motion = UnityEngine.Random.Range(0, 100);
                           		if(motion < 50)	SetMcMotion(MC_MOTION.WAIT_0);
                           		else if(motion >= 50 && motion < 75)	SetMcMotion(MC_MOTION.WAIT_1);
                           		else	SetMcMotion(MC_MOTION.WAIT_2);	
								break;
		case MC_MOTION.WAIT_1:	SetMcMotion(MC_MOTION.WAIT_0);	break;	
		case MC_MOTION.WAIT_2:	SetMcMotion(MC_MOTION.WAIT_0);	break;	
		case MC_MOTION.TOUCH:	SetMcMotion(MC_MOTION.TOUCH_WAIT);	break;	
		case MC_MOTION.IN:		if(m_MatchCount > 0)	SetMcMotion(MC_MOTION.GOOD);	else SetMcMotion(MC_MOTION.BAD);	break;
		case MC_MOTION.OUT:		CreateBallMachine();	break;
		case MC_MOTION.GOOD:	SetMcMotion(MC_MOTION.WAIT_0);	break;	
		case MC_MOTION.BAD:		SetMcMotion(MC_MOTION.WAIT_0);	break;		
		}
	}
	
	/// <summary>
	/// Only ZERO loops natively. WAIT is replayed by EndWinningTabelMotion, and ONE through FOUR
	/// play once with the prize sound.
	/// </summary>
	private void SetWinningTabelMotion(WINNING_TABLE_MOTION motion)
	{
		m_WinningTabelAni.skeleton.SetToSetupPose(); //초기화
		m_CurTableMotion = motion;
		
		switch(m_CurTableMotion)
		{
		case WINNING_TABLE_MOTION.HI_1		:	m_WinningTabelAni.state.SetAnimation(0, "0_hi_1", false);	break;
		case WINNING_TABLE_MOTION.HI_2		:	m_WinningTabelAni.state.SetAnimation(0, "0_hi_2", false);	break;
		case WINNING_TABLE_MOTION.WAIT		:	m_WinningTabelAni.state.SetAnimation(0, "1_wait", false);	break;
		case WINNING_TABLE_MOTION.ZERO		:	m_WinningTabelAni.state.SetAnimation(0, "2_0of4", true);	break;
		case WINNING_TABLE_MOTION.ONE		:	Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);	m_WinningTabelAni.state.SetAnimation(0, "2_1of4", false);	break;
		case WINNING_TABLE_MOTION.TWO		:	Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);	m_WinningTabelAni.state.SetAnimation(0, "2_2of4", false);	break;
		case WINNING_TABLE_MOTION.THREE		:	Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);	m_WinningTabelAni.state.SetAnimation(0, "2_3of4", false);	break;
		case WINNING_TABLE_MOTION.FOUR		:	Sound.Play(SND.LUCKYBALL_PRIZE_SND, false, false);	m_WinningTabelAni.state.SetAnimation(0, "2_4of4", false);	break;
		}
	}
	
	/// <summary>
	/// ZERO and ONE through FOUR have no case, so the table stays on them until SetMcMotion moves
	/// it to ZERO or WAIT.
	/// </summary>
	private void EndWinningTabelMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurTableMotion)
		{
		case WINNING_TABLE_MOTION.HI_1		:	SetWinningTabelMotion(WINNING_TABLE_MOTION.HI_2); break;
		case WINNING_TABLE_MOTION.HI_2		:	SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT); break;	
		case WINNING_TABLE_MOTION.WAIT		:	SetWinningTabelMotion(WINNING_TABLE_MOTION.WAIT);	break;	
		}
	}
	
	/// <summary>
	/// Looks up the reward for 1 to 4 matches. A match of 0 takes the default branch, which
	/// schedules EndSpinGame once, and then returns before any reward or social packet.
	/// </summary>
	private void CheckReward(int match)
	{
		KeyValuePair<MoneyTypes, int> reward = new KeyValuePair<MoneyTypes, int>();
		//외부 데이타 참조 해보자
		switch(match)
		{
		case 1: reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_1);	break;
		case 2: reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_2);	break;
		case 3: reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_3);	break;
		case 4: reward = JsonParse.Instance.GetPowerBallV2Reward(PowerBallItems.MATCH_4);	break;
		default	:	Invoke("EndSpinGame", 1.0f);	break;
		}

		if(match == 0) return;
			
		SendSocialPacket();
		// The effect rises 80 units per match tier. For example, match 3 gives y = -250 + 240 =
		// -10, which lines the effect up with that row of the table.
		GameExtern.Instance.CreateInGameMoneyEffect(reward.Key, reward.Value, new Vector3(660f, -250 + (match * 80), 0f));
		// The 1 s delay lets the reward effect show before the heart box or the reset begins.
		Invoke("EndSpinGame", 1.0f);
	}
	
	/// <summary>
	/// If the reply included box gems, it fills the gauge to 1000 and plays the box sequence, whose
	/// COMPLETE step calls SetData; otherwise it resets right away.
	/// </summary>
	private void EndSpinGame()
	{
		if(m_GetBoxGem > 0)
		{
			UpdateHeartPoint(1000);
			m_HeartBoxAni.gameObject.SetActive(true);
			SetHeartBoxMotion(HEART_BOX_MOTION.START);
		}
		else	SetData();
	}

	/// <summary>
	/// Prepares the next round: it clears box gems, readies the paper, slides the controls back in
	/// and shows the user model's current heart points.
	/// </summary>
	private void SetData()
	{
		m_GetBoxGem = 0;
		UpdateUI();
		m_Paper.ReadyBall();
		GetInSpinControl();
		UpdateUI();
		UpdateHeartPoint(ModelManager.Instance.GetUserData().Heart);
	}

	/// <summary>
	/// Returns the winning number at draw position cnt; an index beyond the reply's list throws.
	/// The table motion is switched only when the tier changes, so the prize sound plays once per
	/// new match level.
	/// </summary>
	public int GetWinnigNumber(int cnt)
	{
		int number = m_WinningNumbers[cnt];
		
		if(m_Paper.GetChoiceNumberList().Contains(number))	++m_MatchCount;
		
		switch(m_MatchCount)
		{
		case 1:	if(m_CurTableMotion != WINNING_TABLE_MOTION.ONE)	SetWinningTabelMotion(WINNING_TABLE_MOTION.ONE); break;
		case 2:	if(m_CurTableMotion != WINNING_TABLE_MOTION.TWO)	SetWinningTabelMotion(WINNING_TABLE_MOTION.TWO); break;
		case 3:	if(m_CurTableMotion != WINNING_TABLE_MOTION.THREE)	SetWinningTabelMotion(WINNING_TABLE_MOTION.THREE); break;
		case 4:	if(m_CurTableMotion != WINNING_TABLE_MOTION.FOUR)	SetWinningTabelMotion(WINNING_TABLE_MOTION.FOUR); break;
		}
		return number;
	}

	/// <summary>
	/// Both flags are raised together. m_bSendPacket clears when any reply arrives, while
	/// m_bPlayLuckBall stays set on success until DeleteBallMachine and is cleared right away on
	/// errors.
	/// </summary>
	private void SendPowerBallSpinPacket(SPIN_KIND kind)
	{
		if(m_bSendPacket || m_bPlayLuckBall)	return;
		
		m_bSendPacket = true;
		m_bPlayLuckBall = true;
		ModelManager gameInfo = ModelManager.Instance;
		Request pakcet = new GameObject("Request").AddComponent<Request>();
		pakcet.JsonInsertString(gameInfo.GetSessionKey(), "session_key");
		pakcet.JsonInsertInt((int)kind, "kind");
		pakcet.JsonInsertString(m_Paper.GetChoiceNumber(), "numbers");
		pakcet.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
		pakcet.DoneFun = RecvPowerBallSpinPacket;
		pakcet.m_nCmd = Cmds.POWERBALL_SPIN;
		VirtualServer.Instance.PushPacket(pakcet);
	}
	
	/// <summary>
	/// Same as SendPowerBallSpinPacket but with kind 0 and the free-spin command.
	/// </summary>
	private void SendPowerBallSpinPacketFree()
	{
		if(m_bSendPacket || m_bPlayLuckBall)	return;
		
		m_bSendPacket = true;
		m_bPlayLuckBall = true;
		ModelManager gameInfo = ModelManager.Instance;
		Request pakcet = new GameObject("Request").AddComponent<Request>();
		pakcet.JsonInsertString(gameInfo.GetSessionKey(), "session_key");
		pakcet.JsonInsertInt(0, "kind");
		pakcet.JsonInsertString(m_Paper.GetChoiceNumber(), "numbers");
		pakcet.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
		pakcet.DoneFun = RecvPowerBallSpinPacket;
		pakcet.m_nCmd = Cmds.POWERBALL_SPIN_FREE;
		VirtualServer.Instance.PushPacket(pakcet);
	}
	
	/// <summary>
	/// On success, the kind, match count and winning numbers come from the reply rather than the
	/// request. Costs are deducted locally, the match counter is reset and the animation chain
	/// starts with the OUT motion.
	/// </summary>
	private void RecvPowerBallSpinPacket(SimpleJSON.JSONNode response, Errors error)
	{
		m_bSendPacket = false;
		
		switch (error)
		{
		case Errors.NO_ERROR:
			int boxCnt = 0;
			GetOutSpinControl();
			
			SetMcMotion(MC_MOTION.OUT);
			
			// The reply's kind decides which balance SetCostMoeny adjusts.
			SPIN_KIND type = (SPIN_KIND)response["spin"]["kind"].AsInt;
			int match = response["spin"]["match"].AsInt;
			
			SetCostMoeny(type);
			// Reset before the machine draws, because GetWinnigNumber increments from this value.
			m_MatchCount = 0;
			m_WinningNumbers.Clear();
			SimpleJSON.JSONNode numbers = response["spin"]["result"];
			
			for(int i=0; i<numbers.Count; ++i)
				m_WinningNumbers.Add(numbers[i].AsInt);
			
			// Saved only when positive; the BAD motion later shows this value.
			if(response["user"]["add_heart_point"].AsInt > 0)
			{
				boxCnt = m_GetCount = response["user"]["add_heart_point"].AsInt;
			}
			
			// Stored for EndSpinGame and added to the local gem count now, so the next UpdateUI
			// shows it.
			if(response["user"]["box_gem"].AsInt > 0)
			{
				m_GetBoxGem = response["user"]["box_gem"].AsInt;
				m_Gem += m_GetBoxGem;
			}

			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2004, 1);

			if(type == SPIN_KIND.FREE)
				ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1022, 1);
			
			switch(match)
			{
			case 0: ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1021, 1); break;	// 0 매치
			case 1: ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1020, 1); break; //1 매치
			}

			WorldManager.Instance.SendQuestPacket(false);
			
			switch(type)
			{
				case SPIN_KIND.COIN:
					GameAnalyticsManager.Instance.GAMoenyUseLog("luckball", "Luckball", "Conys", Mathf.Abs(m_CoinCost));
				break;
				
				case SPIN_KIND.TICKET:
					GameAnalyticsManager.Instance.GAMoenyUseLog("luckball", "Luckball", "Ticket", 1);
				break;
			}

			if(match == 4)
			{
				GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_MATCH_4");
			}
			else if(match == 3)
			{
				GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_MATCH_3");
			}

			// The logged ranking inverts the match count: 4 matches log 1, and 0 matches log 5.
			int ranking = response["spin"]["match"].AsInt;
			logParams.Clear();
			logParams.Add("SpinType", type.ToString());
			logParams.Add("Ranking", 5-ranking);
			GameLog.Instance.LogEvent("LuckBall", logParams);
			break;
			
		// A network failure shows a message and then returns to the title scene.
		case Errors.UNSTABLE_NETWORK:
			m_bPlayLuckBall = false;
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), ExitApp);
			break;

		case Errors.NOT_ENOUGHT_COIN:
      		m_bPlayLuckBall = false;
      		GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_COIN"));
      		break;

		case Errors.NOT_ENOUGHT_TICKET:
			m_bPlayLuckBall = false;
			GameExtern.OkBox(Extern.GetMsg("NOT_ENOUGH_TICKET"));
      		break;

		// Any other error silently allows a new spin.
		default:	m_bPlayLuckBall = false;	break;
		}
	}

	private void ExitApp()
	{
		Extern.GoTitleScene();
	}

	//소셜 보너스 보내는 패킷
	private void SendSocialPacket()
	{
		m_bSendPacket = true;
		ModelManager gameInfo = ModelManager.Instance;
		Request pakcet = new GameObject("Request").AddComponent<Request>();
		pakcet.JsonInsertString(gameInfo.GetSessionKey(), "session_key");
		pakcet.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
		pakcet.DoneFun = RecvSocialPacket;
		pakcet.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(pakcet);
	}
	
	/// <summary>
	/// On success it shows a toast, loads the returned mail list, and refreshes the mail badge only
	/// in the two world scenes when the menu exists.
	/// </summary>
	private void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error)
	{
		m_bSendPacket = false;
		
		switch (error)
		{
		case Errors.NO_ERROR:
			{
				DefaultToast.Instance.Init(Extern.GetMsg("LUCKYBALL_REWARD_INFO"), 3f);
				OperaterMailManager.Instance.Init(response["gift"]["post_list"] as SimpleJSON.JSONArray);
				if(Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
				{
					if(WorldMenuUI.IsCreatedInstance()) WorldMenuUI.Instance.CheckNewMail();
				}
			}
		break;
		
		default:	break;
		}
	}
	
	/// <summary>
	/// Maps points onto a 0–1000 bar. For example, 250 gives a bar value of 0.25 and the label
	/// "250/1000".
	/// </summary>
	private void UpdateHeartPoint(int point)
	{
		m_HeartBar.value = point / 1000f;
		m_labelHeartPoint.text = point + "/1000";
	}
	
	/// <summary>
	/// The track is cleared before the pose reset so the next clip starts cleanly. The PLAY and
	/// COMPLETE clip names include the gem amount, so each amount needs matching clips.
	/// </summary>
	private void SetHeartBoxMotion(HEART_BOX_MOTION motion)
	{
		m_CurBoxMotion = motion;
		m_HeartBoxAni.state.ClearTrack(0);
		m_HeartBoxAni.skeleton.SetToSetupPose(); //초기화
		
		switch(m_CurBoxMotion)
		{
		case HEART_BOX_MOTION.WAIT:	
		case HEART_BOX_MOTION.START	:	m_HeartBoxAni.state.SetAnimation(0, "0_wait", false); break;
		case HEART_BOX_MOTION.PLAY	:	Sound.Play(SND.GIFT_GET_SND, false, false); m_HeartBoxAni.state.SetAnimation(0, "1_jem_"+m_GetBoxGem, false); break;
		case HEART_BOX_MOTION.COMPLETE:	m_HeartBoxAni.state.SetAnimation(0, "2_jem_"+m_GetBoxGem, false); break;
		}
	}
	
	/// <summary>
	/// START leads to PLAY, then to COMPLETE. After COMPLETE the box is hidden and SetData ends the
	/// round; the WAIT state set just before has no follow-up.
	/// </summary>
	private void EndHeartBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurBoxMotion)
		{
		case HEART_BOX_MOTION.START	:	SetHeartBoxMotion(HEART_BOX_MOTION.PLAY); break;
		case HEART_BOX_MOTION.PLAY	:	SetHeartBoxMotion(HEART_BOX_MOTION.COMPLETE); break;
		case HEART_BOX_MOTION.COMPLETE:	SetHeartBoxMotion(HEART_BOX_MOTION.WAIT);	m_HeartBoxAni.gameObject.SetActive(false); SetData(); break;	
		}
	}
	
	public void SetActiveLableMatch(bool bShow)
	{
		m_lableMatch.gameObject.SetActive(bShow);
	}

	private void GoShop()
	{
		StorePopupBase.Instance.Init(StoreTapKind.Coin);
	}

	/// <summary>
	/// Shows the countdown with the disabled label while time remains, and the active label with
	/// empty text once it is free.
	/// </summary>
	private void UpdateFreeTime()
  	{
      	if(Extern.GetRemainderTimeFromSecond(m_FreeSpinTime) > 0)
      	{
        	m_btnFreeTime.normalSprite = "btn_2";
        	m_labelFreeTime.text = Extern.GetRemainderTimeFromString(m_FreeSpinTime, false);
			m_labelFreeBtnActive.gameObject.SetActive(false);
			m_labelFreeBtnDisable.gameObject.SetActive(true);
      	}
      	else
      	{
			m_btnFreeTime.normalSprite = "btn_3";
        	m_labelFreeTime.text = string.Empty;
			m_labelFreeBtnActive.gameObject.SetActive(true);
			m_labelFreeBtnDisable.gameObject.SetActive(false);
      	}
  	}
  	
  	/// <summary>
  	/// Refreshes the free-time display about once per second. The remainder past one second is
  	/// dropped, so with 0.4 s frames the refresh happens at 1.2 s and the count restarts from 0.
  	/// </summary>
  	void Update()
  	{
		if(GameSetting.Instance.CheckAdsModule() == false && m_LoadDone)
		{
			m_Time += Time.deltaTime;
			
			if(m_Time >= 1.0f)
			{
				m_Time = 0;
				UpdateFreeTime();
			}
		}
  	}
}
