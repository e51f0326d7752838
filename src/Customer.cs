/*
 * Drives one guest from arrival to departure. The guest walks in along a chair path with iTween
 * and may show a speech balloon before an order balloon built from goods images. Patience then
 * counts down each frame, served dishes are taken through the Collision methods, and at the end
 * the guest pays, reacts and walks back out before removing itself from CustomerManager and
 * ChairManager. Control moves mostly through callbacks: iTween oncomplete messages chain the path
 * legs, NGUI TweenScale finish messages move the balloons between states, Invoke timers hide and
 * reshow orders, and Spine Complete events on the one or two skeletons choose the next motion.
 * m_State gates these steps, and WAIT is the only state in which the patience bar runs and dishes
 * are accepted. Price, tip and wait values are held in byte arrays through MemEnc-backed
 * properties, and m_Data.Feature switches in extras such as sleeping, reordering, hiding the order
 * or buffing other guests.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using Spine;

public class Customer : MonoBehaviour
{
	/// <summary>
	/// Seconds an APPEAR-feature order stays visible before HideOrderBalloon swaps its cells for
	/// placeholders; used as an Invoke delay.
	/// </summary>
	const int ORDER_SHOW_TIME = 3;
	/// <summary>
	/// Seconds the placeholders stay up before ShowOrderBalloon brings the images back, for
	/// hidden-order guests other than C_2004, which use m_FeatureValue instead.
	/// </summary>
	const int ORDER_HIDE_TIME = 5;

	/// <summary>
	/// iTween "time" for every path leg, so each leg lasts 1.5 seconds whatever its length.
	/// </summary>
	const float MOVE_SPEED = 1.5f;
	/// <summary>
	/// Horizontal size of the spawn offset: odd chairs spawn at +1300 and even chairs at -1300,
	/// where they are also flipped (see CreateCustomer).
	/// </summary>
	const int START_XOS = 1300;
	const int START_YPOS = -410;

	/// <summary>
	/// Lifecycle gate read by Update, the collision methods and the buff methods; moves through
	/// ORDER, WAIT, MENT, SPECIAL_ACT and GET_OUT as balloons and motions finish.
	/// </summary>
	public CUSTOMER_STATE m_State;

	/// <summary>
	/// Selects the placeholder in HideOrderBalloon: C_2004 uses the "OrderHide" prefab and any
	/// other value uses "OrderHideMagic"; C_1014 also cancels pending show and hide invokes.
	/// </summary>
	public GuestItems HideOrderGuest{ get; set; }

	/// <summary>
	/// Guest definition loaded in CreateCustomer; nearly every method reads its ID or Feature, so
	/// CreateCustomer must run before anything else.
	/// </summary>
	public GuestStruct m_Data = null;
	/// <summary>
	/// Per-guest parameter whose meaning depends on the feature: hide seconds for C_2004, base wait
	/// for C_2009, the value passed to CustomerManager's wait buff or debuff, the tip multiplier
	/// for TIP_2X, energy for DEVLOPER, added play time for PLAYTIME_BUFF and extra sleep seconds
	/// for SLEEPYHEAD.
	/// </summary>
	public int m_FeatureValue = 0;

	/// <summary>
	/// Entry waypoints still to walk; GetInMove consumes the front entry on each leg, so the list
	/// is empty once a walking guest is seated.
	/// </summary>
	List<Vector3> m_GetInMoveList = null;
	/// <summary>
	/// Exit route built in reverse during entry: each waypoint is inserted at the front as it is
	/// walked, so walking from index 0 retraces the path to the spawn point. Example: spawn S and
	/// path A, B, C leave [C, B, A, S].
	/// </summary>
	List<Vector3> m_GetOutMoveList = new List<Vector3>();
	/// <summary>
	/// Order balloon under "UI Root"; null before Order and after ReleaseOrderBalloon, and several
	/// methods read null as "no active order".
	/// </summary>
	GameObject m_OrderBalloon = null;
	/// <summary>
	/// Speech balloon instance; while it is non-null the GOOD completion leaves DoneService to
	/// ReleaseMentBalloon.
	/// </summary>
	GameObject m_MentBalloon = null;
	/// <summary>
	/// Balloon type of the ment on screen, kept as Wrong even though Wrong is drawn with the Alert
	/// background, so ReleaseMentBalloon knows what follows.
	/// </summary>
	MentType m_MentType;
	/// <summary>
	/// Progress bar inside the order balloon, where 1 is full patience; its value also feeds SetTip
	/// and the master-mode score.
	/// </summary>
	UIProgressBar m_WaitBar = null;
	/// <summary>
	/// BarFront and BarBack sprites found in Order; UpdateWaitBar recolours them, and an enabled
	/// back gauge marks that a buff, debuff or non-neutral wait rate is in effect.
	/// </summary>
	UISprite m_FrontGauge = null;
	UISprite m_BgGauge = null;
	/// <summary>
	/// Backing arrays for MemEnc-stored values; every setter replaces the whole array, so compound
	/// assignments such as -= decode, compute and store again each time.
	/// </summary>
	private byte[] _maxwaittime = null;
	private byte[] _waittime = null;
	/// <summary>
	/// Total seconds of patience for an order, set once in CreateCustomer.
	/// </summary>
	private float m_MaxWaitTime
	{
		get
		{
			return MemEnc.GetFloat(_maxwaittime);
		}
		set
		{
			_maxwaittime = MemEnc.SetFloat(value);
		}
	}
	/// <summary>
	/// Seconds of patience used; the bar shows 1 - m_WaitTime/m_MaxWaitTime, so 0 is full and
	/// reaching m_MaxWaitTime is expired.
	/// </summary>
	private float m_WaitTime
	{
		get
		{
			return MemEnc.GetFloat(_waittime);
		}
		set
		{
			_waittime = MemEnc.SetFloat(value);
		}
	}
	/// <summary>
	/// Seat index; it also indexes the four-entry balloon position tables (so 0 to 3), and its
	/// parity picks the spawn side and facing.
	/// </summary>
	public int m_ChairID;
	/// <summary>
	/// Outcome of the order, set by DisAppearOrderBalloon: true when every item was served, false
	/// on timeout.
	/// </summary>
	public bool m_bService = false;
	private byte[] _goodsprice = null;
	/// <summary>
	/// Sum of the prices of served items, kept across both rounds for a repeater; SetTip multiplies
	/// it by the tip rate.
	/// </summary>
	public int m_GoodsPrice
	{
		get
		{
			return MemEnc.GetInt(_goodsprice);
		}
		set
		{
			_goodsprice = MemEnc.SetInt(value);
		}
	}
	private byte[] _goodstip = null;
	/// <summary>
	/// Tip in whole units, rounded up in SetTip and rewritten by the TIP_2X and TIP_FREE branches
	/// of DoneService.
	/// </summary>
	public int m_GoodsTip
	{
		get
		{
			return MemEnc.GetInt(_goodstip);
		}
		set
		{
			_goodstip = MemEnc.SetInt(value);
		}
	}
	private byte[] _costume_bonus = null;
	/// <summary>
	/// Costume bonus as a fraction (the upgrade total divided by 100), added to the tip rate.
	/// </summary>
	public float m_CostumeBonus
	{
		get
		{
			return MemEnc.GetFloat(_costume_bonus);
		}
		set
		{
			_costume_bonus = MemEnc.SetFloat(value);
		}
	}

	/// <summary>
	/// One or two skeletons: slot 0 holds the "Main" child and slot 1 the "Sub" child when there
	/// are several.
	/// </summary>
	List<SkeletonAnimation> m_AniList = new List<SkeletonAnimation>();
	/// <summary>
	/// Current motion per skeleton slot; each slot's Complete handler switches on its own entry.
	/// </summary>
	CUSTOMER_MOTION[] m_CurMotion = new CUSTOMER_MOTION[2];

	/// <summary>
	/// Items still wanted, kept in step with m_OrderCellList index by index, because
	/// ShowOrderBalloon rebuilds cell i from entry i.
	/// </summary>
	public List<GoodsItems> m_OrderList = new List<GoodsItems>();
	/// <summary>
	/// Set once a REPEATER has reordered, so the second DoneService finishes the visit.
	/// </summary>
	bool m_OneMoreOrder = false;
	/// <summary>
	/// Copy of the first order, reloaded by CheckOneMoreOrder.
	/// </summary>
	public List<GoodsItems> m_OneMoreOrderList = new List<GoodsItems>();
	/// <summary>
	/// Skeleton slot that receives wait-bar and serving motions; starts at 0 and becomes 1 when a
	/// repeater reorders.
	/// </summary>
	int m_Focus = 0;
	/// <summary>
	/// Counts completions of SONG or OPERA; the third completion ends the loop and the guest
	/// leaves.
	/// </summary>
	int m_SongCnt = 0;
	/// <summary>
	/// Counts ACT completions; the third forces the order to expire.
	/// </summary>
	int m_ActCnt = 0;
	/// <summary>
	/// Counts TACK completions; the second switches to RUN_AWAY.
	/// </summary>
	int m_TackCnt = 0;
	/// <summary>
	/// Index given to CreateCustomer and used as the key for StageLog entries.
	/// </summary>
	int m_Index = 0;

	/// <summary>
	/// Display cells of the order balloon; each cell's object name is the goods enum name, which
	/// DeleteOrderList and the B_ITEM paths parse back into GoodsItems.
	/// </summary>
	public List<ORDER_CELL> m_OrderCellList = new List<ORDER_CELL>();

	/// <summary>
	/// Balloon local positions by chair ID; even IDs sit on the negative x side, the same side even
	/// chairs spawn on.
	/// </summary>
	private Vector3[] m_BalloonPos = new Vector3[]
	{
		new Vector3(-250.0f, 400.0f, -13.0f),
		new Vector3(250.0f, 400.0f, -12.0f),
		new Vector3(-670.0f, 370.0f, -15.0f),
		new Vector3(670.0f, 370.0f, -14.0f),
	};

	/// <summary>
	/// Same table for areas A_0016 and A_0017; only the y of chairs 2 and 3 differs.
	/// </summary>
	private Vector3[] m_BalloonPos2 = new Vector3[]
	{
		new Vector3(-250.0f, 400.0f, -13.0f),
		new Vector3(250.0f, 400.0f, -12.0f),
		new Vector3(-670.0f, 400.0f, -15.0f),
		new Vector3(670.0f, 400.0f, -14.0f),
	};

	// Timer Effect
	private byte[] _addwaittime = null;
	/// <summary>
	/// Patience still to be given back by a buff; UpdateWaitBar hands it out in m_AddWaitTimeGap
	/// slices.
	/// </summary>
	private float m_AddWaitTime
	{
		get
		{
			return MemEnc.GetFloat(_addwaittime);
		}
		set
		{
			_addwaittime = MemEnc.SetFloat(value);
		}
	}
	private byte[] _addwaittimegap = null;
	/// <summary>
	/// Slice of the buff given per frame, one 400th of the total.
	/// </summary>
	private float m_AddWaitTimeGap
	{
		get
		{
			return MemEnc.GetFloat(_addwaittimegap);
		}
		set
		{
			_addwaittimegap = MemEnc.SetFloat(value);
		}
	}
	private byte[] _minuswaittime = null;
	/// <summary>
	/// Patience still to be taken by a debuff, consumed in m_MinusWaitTimeGap slices.
	/// </summary>
	private float m_MinusWaitTime
	{
		get 
		{
			return MemEnc.GetFloat(_minuswaittime);
		}
		set 
		{
			_minuswaittime = MemEnc.SetFloat(value);
		}

	}
	private byte[] _minuswaittimegap= null;
	private float m_MinusWaitTimeGap
	{
		get
		{
			return MemEnc.GetFloat(_minuswaittimegap);
		}
		set
		{
			_minuswaittimegap = MemEnc.SetFloat(value);
		}
	}

	// Feel Effect(Skeleton)
	private GameObject m_FeelEffect = null;
	/// <summary>
	/// Active feel effect, compared in CreateFeelEffect so the same effect is not rebuilt every
	/// frame.
	/// </summary>
	private FEEL_EFFECT_TYPE m_CurFeelEffect;

	/// <summary>
	/// Order balloon scale saved when a pause hides it, restored afterwards unless the guest is in
	/// WAIT.
	/// </summary>
	private Vector3 m_OldScale;

	private GameObject m_TimeEffect = null;

	/// <summary>
	/// Position saved by CreateTimeEffect for ShowTimeIcon, which runs later through Invoke.
	/// </summary>
	private Vector3 m_TimeEffectPos;

	/// <summary>
	/// Tip band from SetTip, reused by SetExitMotion and by later payouts.
	/// </summary>
	private MONEY_EFFECT m_MoneyType;

	/// <summary>
	/// Handles for C_1010's wait and angry sounds, started at most once each by Check_C_1010_Sound
	/// and paused or resumed with the game.
	/// </summary>
	private Sound m_C_1010_Wait_Snd = null;
	private Sound m_C_1010_Angry_Snd = null;

	/// <summary>
	/// Seconds left for a sleeping SLEEPYHEAD; counted down only while the focused motion is SLEEP.
	/// </summary>
	private float m_SleepTime = 0;

	/// <summary>
	/// Runs each frame unless the game is paused: advances patience only in WAIT, ticks the sleep
	/// timer, and on a left click checks whether this guest's own collider is under the cursor.
	/// </summary>
	void Update()
	{
		if(GameManager.Instance.m_bPause)
			return;
		if(m_State == CUSTOMER_STATE.WAIT)
			UpdateWaitBar();
		
		CheckSleepTime();
		
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A Raycast with zero direction returns the 2D collider at the point, which serves as
			// a point hit test.
			RaycastHit2D hit = Physics2D.Raycast((Vector2)wp,Vector2.zero);
			
			if(hit.collider != null && hit.collider.gameObject == this.gameObject)
			{
				ClickCustomer();
			}
		}
	}
	
	/// <summary>
	/// Handles a sleeping SLEEPYHEAD, whose payment is made here because DoneService skips paying
	/// unserved sleepers. At time over the guest pays and leaves at once; otherwise, when
	/// m_SleepTime runs out, DoneService runs again and, with m_State already SPECIAL_ACT, takes
	/// the exit branch instead of sleeping again.
	/// </summary>
	private void CheckSleepTime()
	{
		if(m_CurMotion[m_Focus] == CUSTOMER_MOTION.SLEEP)
		{
			if(GameManager.Instance.m_bTimeOver)
			{
				ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip,gameObject.transform.position);
				CustomerManager.Instance.SetService(m_bService);
				SetExitMotion(m_Focus);
				ExitCustomer();
				return;
			}
			
			m_SleepTime -= Time.deltaTime;
			if(m_SleepTime <= 0)
			{
				CustomerManager.Instance.SetService(m_bService);
				DoneService();
				ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip,gameObject.transform.position);
			}
		}
	}
	
	/// <summary>
	/// Only a JOBLESS guest during its TACK motion reacts: it pays price plus tip and plays TAKE,
	/// whose completion sends it out. If never clicked, two TACK plays lead to RUN_AWAY and the
	/// guest leaves without paying.
	/// </summary>
	private void ClickCustomer()
	{
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.JOBLESS && 
		   m_CurMotion[m_Focus] == CUSTOMER_MOTION.TACK)
		{
			m_State = CUSTOMER_STATE.SPECIAL_ACT;

			ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice+m_GoodsTip, m_GoodsTip, gameObject.transform.position);
			SetCustomerMotion(CUSTOMER_MOTION.TAKE, m_Focus);
			Sound.Play(SND.GUEST_EVENT_6_SND, false);
		}
	}


	/// <summary>
	/// Freezes the skeletons by zeroing their time scale and halts iTween movement on this object;
	/// Resume sets the scale back to 1 and restarts the tweens.
	/// </summary>
	public void Pause()
	{
		foreach(var skeletonAnimation in m_AniList)
		{
			skeletonAnimation.timeScale = 0;
		}
		iTween.Pause(gameObject);
	}
	
	public void Resume()
	{
		foreach(var skeletonAnimation in m_AniList)
		{
			skeletonAnimation.timeScale = 1.0f;
		}
		iTween.Resume(gameObject);
	}
	
	/// <summary>
	/// Advances patience for one frame and recolours the gauge. Tutorial guests never lose
	/// patience, and AIRHEAD guests only start once the game clock has run out. A pending buff or
	/// debuff takes priority and moves a fixed slice per frame; otherwise real time is scaled by
	/// the wait rate from CustomerManager. The resulting bar value then sets colour and mood, and
	/// reaching zero ends the order unserved.
	/// </summary>
	void UpdateWaitBar()
	{
		if(TutorialManager.Instance.m_IsTutorial) return;
		if(GameManager.Instance.m_GameUI.CheckTimeOver() == false && m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
		{
			return;
		}
		if(m_OrderBalloon == null)
			return;

		// Buff path: a 20% buff on a 40 s maximum sets m_AddWaitTime to 8 and the slice to 0.02,
		// so it is handed out over 400 frames, not 400 seconds, and no real time is charged
		// meanwhile.
		if(m_AddWaitTime > 0)
		{
			CreateFeelEffect(FEEL_EFFECT_TYPE.SONG);
			m_BgGauge.enabled = true;
			m_BgGauge.spriteName = "guest_gageback_blue";
			m_AddWaitTime -= m_AddWaitTimeGap;
			AddWaitTime(m_AddWaitTimeGap);
			m_FrontGauge.spriteName = "guest_gage_blue";
			if(m_AddWaitTime <= 0)
				DeleteFeelEffect();
		}
		else if(m_MinusWaitTime > 0)
		{
			CreateFeelEffect(FEEL_EFFECT_TYPE.SCARE);
			m_BgGauge.enabled = true;
			m_BgGauge.spriteName = "guest_gageback_red";
			m_MinusWaitTime -= m_MinusWaitTimeGap;
			MinusWaitTime(m_MinusWaitTimeGap);
			m_FrontGauge.spriteName = "guest_gage_red";
			if(m_MinusWaitTime <= 0)
				DeleteFeelEffect();
		}
		else
		{
			// A rate of 1 is neutral; below 1 slows the loss (blue back gauge) and above 1 speeds
			// it (red). Example: a rate of 0.5 at 60 fps adds about 0.0083 s per frame instead of
			// 0.0167.
			float control = CustomerManager.Instance.GetWaitTimeControl(this, m_Data.ID, m_Data.Gender, m_ChairID);
			if(control < 1.0f)
			{
				m_BgGauge.enabled = true;
				m_BgGauge.spriteName = "guest_gageback_blue";
				if(m_Data.ID == GuestItems.C_1002)
					m_FrontGauge.spriteName = "guest_gage_green";
			}
			else if(control > 1.0f)
			{
				m_BgGauge.enabled = true;
				m_BgGauge.spriteName = "guest_gageback_red";
				m_FrontGauge.spriteName = "guest_gage_red";
			}
			else
			{
				m_BgGauge.enabled = false;
				DeleteFeelEffect();
			}
			m_WaitTime += Time.deltaTime * control;
		}


		// Remaining patience as a fraction; m_WaitTime 30 of 40 gives 0.25, which falls in the
		// yellow band below.
		float gap = 1.0f - m_WaitTime/m_MaxWaitTime;
		m_WaitBar.value =  gap;

		// Expired: the order is hidden and recorded as not served.
		if(gap <= 0.0f)
		{
			DisAppearOrderBalloon(false);
		}
		else if(gap > 0.0f && gap < 0.25f)
		{
			// Below a quarter the gauge turns red and the guest turns angry, except AIRHEAD, which
			// plays GOOD, whose completion calls DoneService when no ment is up. This is skipped
			// while a buff runs or the back gauge shows a modifier.
			if(m_AddWaitTime <= 0)
			{
				if(!m_BgGauge.enabled)
				{
					m_FrontGauge.spriteName = "guest_gage_red";
					if(m_CurMotion[m_Focus] != CUSTOMER_MOTION.ANGRY)
					{
						if(m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
							SetCustomerMotion(CUSTOMER_MOTION.GOOD,m_Focus);
						else
							SetCustomerMotion(CUSTOMER_MOTION.ANGRY, m_Focus);
					}
				}
			}
		}
		else if(gap >= 0.25f && gap < 0.5f)
		{
			// Between a quarter and a half, C_1010 already turns red and angry and, when it first
			// enters ANGRY, calls CustomerManager.ZeroWaitTimeFromZico; other guests turn yellow
			// unless a modifier colour is showing.
			if(m_AddWaitTime <= 0)
			{
				if(!m_BgGauge.enabled)
				{
					if(m_Data.ID == GuestItems.C_1010)
					{
						m_FrontGauge.spriteName = "guest_gage_red";
						if(m_CurMotion[m_Focus] != CUSTOMER_MOTION.ANGRY)
						{
							SetCustomerMotion(CUSTOMER_MOTION.ANGRY, m_Focus);
							CustomerManager.Instance.ZeroWaitTimeFromZico();
						}
					}
					else
					{
						m_FrontGauge.spriteName = "guest_gage_yellow";
					}

				}
				else
				{
					if(m_Data.ID == GuestItems.C_1010)
					{
						m_FrontGauge.spriteName = "guest_gage_red";
						if(m_CurMotion[m_Focus] != CUSTOMER_MOTION.ANGRY)
						{
							SetCustomerMotion(CUSTOMER_MOTION.ANGRY, m_Focus);
							CustomerManager.Instance.ZeroWaitTimeFromZico();
						}
					}
				}
			}
		}
		else
		{
			// At half or more the gauge is green unless a buff or modifier colour is active.
			if(m_AddWaitTime <= 0)
			{
				if(!m_BgGauge.enabled)
				{
					m_FrontGauge.spriteName = "guest_gage_green";
				}
			}
		}
	}

	/// <summary>
	/// Reports patience to outside callers: 0 with no bar or when expired, 1 below half, 2 at half
	/// or more. It also writes the value into the bar.
	/// </summary>
	public int GetWarningGauge()
	{
		if(m_WaitBar == null)
			return 0;

		float gap = 1.0f - m_WaitTime/m_MaxWaitTime;
		m_WaitBar.value = gap;

		if(gap <= 0.0f)
			return 0;
		if(gap > 0.0f && gap < 0.5f)
			return 1;
		return 2;
	}

	/// <summary>
	/// Queues a buff as a percent of maximum patience. It is ignored once the guest is leaving and,
	/// for any guest but C_1010, during a special act. A new call replaces any remainder of an
	/// earlier buff rather than adding to it.
	/// </summary>
	public void AddWaitTimeFromBuff(int percent)
	{
		if(m_State == CUSTOMER_STATE.GET_OUT)
			return;
		
		if(m_Data.ID != GuestItems.C_1010 && m_State == CUSTOMER_STATE.SPECIAL_ACT)
			return;

		// Dividing by 100.0f keeps the fraction, so 25 gives 0.25 instead of integer 0.
		m_AddWaitTime = m_MaxWaitTime * (percent/100.0f);

		m_AddWaitTimeGap = m_AddWaitTime/400.0f;
		// GIVE plays once and its completion returns the slot to WAIT_0.
		SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
	}

	/// <summary>
	/// Same gating and 400-slice spread as AddWaitTimeFromBuff, but for lost patience and with no
	/// motion change.
	/// </summary>
	public void MinusWaitTimeFromBuff(int percent)
	{
		if(m_State == CUSTOMER_STATE.GET_OUT)
			return;
		
		if(m_Data.ID != GuestItems.C_1010 && m_State == CUSTOMER_STATE.SPECIAL_ACT)
			return;
		
		m_MinusWaitTime = m_MaxWaitTime* (percent/100.0f);

		m_MinusWaitTimeGap = m_MinusWaitTime/400.0f;
	}
	
	/// <summary>
	/// Drops any pending buff so no more patience is handed back; a debuff remainder is left as it
	/// is.
	/// </summary>
	public void ZeroWaitTimeFromZico()
	{
		m_AddWaitTime = 0;
		m_AddWaitTimeGap = 0;
	}

	/// <summary>
	/// Gives patience back by lowering m_WaitTime, clamped at 0. Nothing happens after game over,
	/// while leaving, with no items left, or once the bar has expired. An angry guest calms to
	/// WAIT_2 if the result is at least 30% patience: maximum 40, used 35, add 10 gives 25 used and
	/// 0.375 left, so it calms.
	/// </summary>
	public void AddWaitTime(float sec)
	{
		if(GameManager.Instance.m_bGameOver)
			return;
		if(m_State == CUSTOMER_STATE.GET_OUT)
			return;
		if(m_OrderList.Count <= 0)
			return;
		if(m_WaitTime >= m_MaxWaitTime)
			return;

		m_WaitTime -= sec;
		if(m_WaitTime <= 0)
			m_WaitTime = 0;

		if((int)m_CurMotion[m_Focus] == (int)CUSTOMER_MOTION.ANGRY)
		{
			float gap = 1.0f - m_WaitTime/m_MaxWaitTime;
			if(gap >= 0.3f)
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, m_Focus);
		}
	}
	
	/// <summary>
	/// Mirror of AddWaitTime that raises m_WaitTime, clamped at the maximum, which UpdateWaitBar
	/// then treats as expired.
	/// </summary>
	private void MinusWaitTime(float sec)
	{
		if(GameManager.Instance.m_bGameOver)
			return;
		if(m_State == CUSTOMER_STATE.GET_OUT)
			return;
		if(m_OrderList.Count <= 0)
			return;
		if(m_WaitTime >= m_MaxWaitTime)
			return;
		
		m_WaitTime += sec;
		if(m_WaitTime >= m_MaxWaitTime)
			m_WaitTime = m_MaxWaitTime;
	}
	
	/// <summary>
	/// Starts the ACT loop; after three ACT completions ZeroWaitTime runs and the order expires on
	/// the next wait-bar update.
	/// </summary>
	public void UseTrashCan()
	{
		m_State = CUSTOMER_STATE.SPECIAL_ACT;
		SetCustomerMotion(CUSTOMER_MOTION.ACT, m_Focus);
		Sound.Play(SND.GUEST_EVENT_4_SND, false);
	}

	/// <summary>
	/// Forces expiry by filling m_WaitTime. State returns to WAIT so Update calls UpdateWaitBar,
	/// which finds a gap of 0 and ends the order unserved; in other states nothing changes.
	/// </summary>
	public void ZeroWaitTime()
	{
		if(m_State == CUSTOMER_STATE.WAIT || m_State == CUSTOMER_STATE.MENT || m_State == CUSTOMER_STATE.SPECIAL_ACT)
		{
			m_State = CUSTOMER_STATE.WAIT;
			m_WaitTime = m_MaxWaitTime;
		}

	}

	//손님 생성
	public void CreateCustomer(int idx, GuestItems id, int chair_id, List<Vector3> move_list, List<GoodsItems> list, int feature_value)
	{
		// Sets up a freshly spawned guest and must run before the rest of the class is used, since
		// m_Data and the wait times are filled here. It copies the order twice (working and repeat
		// copies), computes maximum patience, places the guest off screen on its chair's side,
		// binds the skeletons' Complete events and starts the entry walk or magic appearance.
		m_Index = idx;
		// Set Common Condition
		m_CostumeBonus = ModelManager.Instance.GetCostumeData().GetTotalValue(UpgradeAttribute.Bonus,GameExtern.Instance.AreaItem)/100.0f;
		
		// Set Order List
		m_OrderList = new List<GoodsItems>(list);

		// Set One More List
		m_OneMoreOrderList = new List<GoodsItems>(list);

		// Set Info
		m_Data = JsonParse.Instance.GetItemInfo(id);
		m_FeatureValue = feature_value;

		// Set Chair Num
		m_ChairID = chair_id;
		m_GetInMoveList = move_list;
		m_GoodsPrice = 0;
		m_GoodsTip = 0;

		// Base wait comes from stage settings in NORMAL and MASTER, from CustomerManager in
		// RANKING, and stays 0 in any other mode.
		int custom_value = 0;
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			custom_value = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Waittime;
			break;
		case GameMode.MASTER:
			custom_value = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Waittime;
			break;
		case GameMode.RANKING:
			custom_value = CustomerManager.Instance.GetWaittime();
			break;
		default:
			break;
		}
		
		// 코스튬 대기시간 적용
		int CostumeWaitTime = ModelManager.Instance.GetCostumeData().GetTotalValue(UpgradeAttribute.WaitTime, GameExtern.Instance.AreaItem);

		int default_wait = 0;
		// C_2009 takes its feature value as the base and adds no goods, interior or costume time;
		// every other guest sums the corrected base, the goods' default wait, the interior upgrade
		// and the costume wait.
		if(m_Data.ID == GuestItems.C_2009)
		{
			m_MaxWaitTime = JsonParse.Instance.WaitTimeCorrection(GameExtern.Instance.AreaItem, m_FeatureValue);
		}
		else
		{
			default_wait = JsonParse.Instance.WaitTimeCorrection(GameExtern.Instance.AreaItem, custom_value);
			
			m_MaxWaitTime = default_wait + JsonParse.Instance.GetGoodsDefaultWaitTime(list) + GameManager.Instance.GetInteirorValue(UpgradeAttribute.WaitTime);
			m_MaxWaitTime += CostumeWaitTime;
		}
		
		// Set Order Gui
		if(m_ChairID % 2 != 0)
		{
			// Odd chairs start at +START_XOS; even chairs start on the negative side, turned 180
			// degrees about y. Subtracting the chair ID from the first waypoint's z gives each
			// chair its own depth. m_GetInMoveList must not be empty here.
			gameObject.transform.position = new Vector3(START_XOS,START_YPOS,m_GetInMoveList[0].z - m_ChairID);
		}
		else
		{
			gameObject.transform.position = new Vector3(-START_XOS,START_YPOS,m_GetInMoveList[0].z - m_ChairID);
			gameObject.transform.localRotation = Quaternion.Euler(0,180,0);
		}		
		
		// The spawn point becomes the last exit waypoint.
		m_GetOutMoveList.Insert(0, gameObject.transform.position);

		// Requires at least one SkeletonAnimation child. With several, the last child whose name
		// contains Main goes to slot 0 and the last containing Sub to slot 1; if none match, child
		// 0 is used.
		SkeletonAnimation[] skelList = gameObject.GetComponentsInChildren<SkeletonAnimation>();
		if(skelList.Length > 1)
		{
			int main = 0;
			int sub = 0;
			for(int i = 0; i < skelList.Length; i++)
			{
				if(skelList[i].gameObject.name.Contains("Main"))
				{
					main = i;
				}
				if(skelList[i].gameObject.name.Contains("Sub"))
				{
					sub = i;
				}
			}

			m_AniList.Add(skelList[main]);
			m_AniList.Add(skelList[sub]);
		}
		else
		{
			m_AniList.Add(skelList[0]);
		}

		// Slot 0 reports completions to CompleteCustomerMotion and slot 1 to
		// CompleteCustomerMotion2, so each slot runs its own motion chain.
		for(int i = 0; i < m_AniList.Count; i++)
		{
			if(i == 0)
			{
				m_AniList[i].state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteCustomerMotion);
			}
			else
			{
				m_AniList[i].state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteCustomerMotion2);
			}
			SetCustomerMotion(CUSTOMER_MOTION.MOVE, i);
		}

		// C_1014 skips walking and appears by magic at the final waypoint.
		if(m_Data.ID == GuestItems.C_1014)
		{
			GetInDirectPosition();
		}
		else
		{
			GetInMove();
		}

		Sound.Play(SND.GUEST_IN_SND, false);

		// Mission
		StageLog.Instance.AppendGuest(m_Index, id);
	}

	/// <summary>
	/// Builds the reversed exit route in one go, as GetInMove would leg by leg, then jumps to the
	/// last waypoint and plays APPEAR_MAGIC, whose completion continues in AppearMagicAfterOrder.
	/// </summary>
	void GetInDirectPosition()
	{
		for(int i = 0; i < m_GetInMoveList.Count; i++)
		{
			m_GetOutMoveList.Insert(0, m_GetInMoveList[i]);
		}

		gameObject.transform.position = m_GetInMoveList[m_GetInMoveList.Count - 1];

		for(int i = 0; i < m_AniList.Count; i++)
		{
			SetCustomerMotion(CUSTOMER_MOTION.APPEAR_MAGIC, i);
		}
	}

	/// <summary>
	/// Starts one entry leg to the front waypoint; iTween sends DoneGetInMove to this object on
	/// arrival, which starts the next leg or seats the guest.
	/// </summary>
	void GetInMove()
	{
		m_GetOutMoveList.Insert(0, m_GetInMoveList[0]);
		
		Hashtable ht = new Hashtable();
		ht.Add("x", m_GetInMoveList[0].x);
		ht.Add("y", m_GetInMoveList[0].y);	
		ht.Add("time", MOVE_SPEED);
		ht.Add("easetype", iTween.EaseType.linear);
		ht.Add("oncomplete", "DoneGetInMove");
		ht.Add("oncompletetarget", gameObject);
		iTween.MoveTo(gameObject, ht);
		
		
		// Removed after the tween is set up, since the hashtable already holds the coordinates;
		// only x and y are tweened, so z keeps the chair depth.
		m_GetInMoveList.RemoveAt(0);
	}
	
	//들어오는 움직임 완료
	void DoneGetInMove()
	{
		// When the path is used up: at time over the guest leaves without ordering; otherwise all
		// skeletons idle and a non-empty OrderMent is shown first, with ReleaseMentBalloon
		// choosing the next step by its balloon type, or the order opens directly.
		if(m_GetInMoveList.Count > 0)
		{
			GetInMove();
		}
		else
		{
			if(GameManager.Instance.m_GameUI.CheckTimeOver())
			{
				ExitCustomer();
			}
			else
			{
				for(int i = 0; i < m_AniList.Count; i++)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, i);
				}
				//멘트 받아오기
				GuestMentStruct ment = JsonParse.Instance.GetItemInfo(m_Data.ID).OrderMent;
				if(!ment.Ment.Equals(string.Empty))
				{
					Ment(ment);
				}
				else
				{
					Order();
				}
			}
		}
	}

	/// <summary>
	/// Exit counterpart of GetInMove: walks to the front of m_GetOutMoveList and chains through
	/// DoneGetOutMove.
	/// </summary>
	void GetOutMove()
	{
		if(m_GetOutMoveList.Count >= 0)
		{
			Hashtable ht = new Hashtable();
			ht.Add("x", m_GetOutMoveList[0].x);
			ht.Add("y", m_GetOutMoveList[0].y);	
			ht.Add("time", MOVE_SPEED);
			ht.Add("easetype", iTween.EaseType.linear);
			ht.Add("oncomplete", "DoneGetOutMove");
			ht.Add("oncompletetarget", gameObject);
			iTween.MoveTo(gameObject, ht);
			
			m_GetOutMoveList.RemoveAt(0);
		}
	}

	/// <summary>
	/// Plays DISAPPEAR_MAGIC on every skeleton; its completion calls DoneGetOutMove.
	/// </summary>
	void GetOutDirect()
	{
			for(int i = 0; i < m_AniList.Count; i++)
			{
				SetCustomerMotion(CUSTOMER_MOTION.DISAPPEAR_MAGIC, i);
			}
	}

	//나가는 움직임 완료
	void DoneGetOutMove()
	{
		// After the last exit leg the guest unregisters from CustomerManager, frees its chair and
		// destroys its own GameObject, so nothing may use this component afterwards.
		if(m_GetOutMoveList.Count > 0)
		{
			GetOutMove();
		}
		else
		{
			CustomerManager.Instance.DeleteCustomer(this);
			ChairManager.Instance.SetEmptyChair(m_ChairID);
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Keeps C_1010's two sounds apart: wait motions stop the angry sound, ANGRY stops the wait
	/// sound, and any other motion stops both. A sound starts only while its handle is still null,
	/// so each plays at most once per guest.
	/// </summary>
	private void Check_C_1010_Sound(CUSTOMER_MOTION motion)
	{
		switch(motion)
		{
			case CUSTOMER_MOTION.WAIT_0:
			case CUSTOMER_MOTION.WAIT_1:
			case CUSTOMER_MOTION.WAIT_2:
				if(m_C_1010_Angry_Snd)
				   m_C_1010_Angry_Snd.Stop();

				if(m_C_1010_Wait_Snd == null)
				   m_C_1010_Wait_Snd = Sound.Play(SND.GUEST_EVENT_7_1_SND, false);
				break;
			case CUSTOMER_MOTION.ANGRY:
				if(m_C_1010_Wait_Snd)
					m_C_1010_Wait_Snd.Stop();

				if(m_C_1010_Angry_Snd == null)
				   m_C_1010_Angry_Snd = Sound.Play(SND.GUEST_EVENT_7_2_SND, false);
				break;
			default:
				if(m_C_1010_Angry_Snd)
					m_C_1010_Angry_Snd.Stop();
				if(m_C_1010_Wait_Snd)
					m_C_1010_Wait_Snd.Stop();
				break;
		}
	}

	/// <summary>
	/// Pauses and resumes only the C_1010 sounds this guest holds.
	/// </summary>
	public void PauseSound()
	{
		if(m_C_1010_Wait_Snd)
			m_C_1010_Wait_Snd.Pause();
		if(m_C_1010_Angry_Snd)
			m_C_1010_Angry_Snd.Pause();
	}

	public void ResumeSound()
	{
		if(m_C_1010_Wait_Snd)
			m_C_1010_Wait_Snd.Resume();
		if(m_C_1010_Angry_Snd)
			m_C_1010_Angry_Snd.Resume();
	}

	/// <summary>
	/// Passes a reaction to the master figure only in master mode; other modes ignore it.
	/// </summary>
	void SetMasterMotion(MASTER_MOTION motion)
	{
		if(GameExtern.Instance.IsMasterMode)
			Master.Instance.SetMasterMotion(motion, m_ChairID);
	}

	/// <summary>
	/// Records the motion for the slot and restarts only that skeleton, on track 0, from its setup
	/// pose. Looping clips (angry, angry_move, happy, move, sleep) repeat until replaced, and their
	/// completions fall to the handlers' default case; the one-shot clips drive the next step
	/// through the completion handlers. Some motions have side effects: TACK and APPE change state,
	/// the magic motions hide all order balloons, and ANGRY_MOVE sends a master MISS.
	/// </summary>
	public void SetCustomerMotion(CUSTOMER_MOTION motion, int focus)
	{	                                                       	
		m_CurMotion[focus] = motion;

		// Sound switching runs before the slot filter, so it follows whichever slot is being set.
		if(m_Data.ID == GuestItems.C_1010)
			Check_C_1010_Sound(motion);

		for(int i = 0; i < m_AniList.Count; i++)
		{
			if(i != focus)
				continue;

			// Resetting to the setup pose and clearing the track keeps bone poses from the
			// previous clip out of the new one.
			m_AniList[i].skeleton.SetToSetupPose();
			m_AniList[i].state.ClearTrack(0);

			switch(m_CurMotion[i])
			{
				case CUSTOMER_MOTION.ANGRY:
				{
					m_AniList[i].state.SetAnimation(0,"angry", true);
					break;
				}
				case CUSTOMER_MOTION.ANGRY_MOVE:
				{
					SetMasterMotion(MASTER_MOTION.MISS);
					m_AniList[i].state.SetAnimation(0,"angry_move", true);
					break;
				}
				case CUSTOMER_MOTION.GOOD:
				{
					m_AniList[i].state.SetAnimation(0,"good", false);
					break;
				}
				case CUSTOMER_MOTION.GIVE:
				{
					m_AniList[i].state.SetAnimation(0,"good", false);
					break;
				}
				case CUSTOMER_MOTION.HAPPY:
				{
					m_AniList[i].state.SetAnimation(0,"happy", true);
					break;
				}
				case CUSTOMER_MOTION.MOVE:
				{
					m_AniList[i].state.SetAnimation(0,"move", true);
					break;
				}
				case CUSTOMER_MOTION.WAIT_0:
				{
					m_AniList[i].state.SetAnimation(0,"wait_0", false);
					break;
				}
				case CUSTOMER_MOTION.WAIT_1:
				{
					m_AniList[i].state.SetAnimation(0,"wait_1", false);
					break;
				}
				case CUSTOMER_MOTION.WAIT_2:
				{
					m_AniList[i].state.SetAnimation(0,"wait_2", false);
					break;
				}
				case CUSTOMER_MOTION.SONG:
				{
					m_AniList[i].state.SetAnimation(0,"song", false);
					break;
				}
				case CUSTOMER_MOTION.HAPPY_MAGIC:
				{
					m_AniList[i].state.SetAnimation(0,"magic", false);
					break;
				}
				case CUSTOMER_MOTION.APPEAR_MAGIC:
				{
					CustomerManager.Instance.HideAllOrderBalloon();
					m_AniList[i].state.SetAnimation(0,"move_magic", false);
					break;
				}
				case CUSTOMER_MOTION.DISAPPEAR_MAGIC:
				{
					CustomerManager.Instance.HideAllOrderBalloon();
					m_AniList[i].state.SetAnimation(0,"angry_move", false);
					break;
				}
				case CUSTOMER_MOTION.OPERA:
				{
					// OPERA plays at 1.5 speed; the completion handler sets the scale back to 1
					// when the loop ends.
					m_AniList[i].timeScale = 1.5f;
					m_AniList[i].state.SetAnimation(0,"opera", false);
					break;
				}
				case CUSTOMER_MOTION.TIP:
				{
					m_AniList[i].state.SetAnimation(0,"tip", false);
					break;
				}
				case CUSTOMER_MOTION.GIVE_VITAMIN:
				{
					m_AniList[i].state.SetAnimation(0,"vitamin", false);
					break;
				}
				case CUSTOMER_MOTION.TIME_MACHINE:
				{
					m_AniList[i].state.SetAnimation(0,"timeslip", false);
					break;
				}
				case CUSTOMER_MOTION.ACT:
				{
					m_AniList[i].state.SetAnimation(0,"act", false);
					break;
				}
				case CUSTOMER_MOTION.RUN_AWAY:
				{
					m_AniList[i].state.SetAnimation(0,"run", false);
					break;
				}
				case CUSTOMER_MOTION.TACK:
				{
					// TACK marks the guest as leaving, so buffs and dishes are refused while it
					// waits to be clicked.
					m_State = CUSTOMER_STATE.GET_OUT;
					m_AniList[i].state.SetAnimation(0,"tact", false);
					break;
				}
				case CUSTOMER_MOTION.TAKE:
				{
					m_AniList[i].state.SetAnimation(0,"take", false);
					break;
				}
				case CUSTOMER_MOTION.APPE:
				{
					m_State = CUSTOMER_STATE.GET_OUT;
					// The appetizer effect is scheduled 2.5 seconds into the appe clip.
					Invoke("CreateAppetizerEffect", 2.5f);
					m_AniList[i].state.SetAnimation(0,"appe", false);
					break;
				}
				case CUSTOMER_MOTION.SLEEP:
				{
					m_AniList[i].state.SetAnimation(0,"sleep", true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Scores a served item from the bar at the moment of serving. In MASTER, half or more scores
	/// perfect to perfect+4 and a quarter to half scores good to good+2 (integer Random.Range
	/// excludes the top); anything less scores 0 with a BAD reaction. RANKING only signals the
	/// referee, and other modes do nothing.
	/// </summary>
	void CheckScoreFromMasterAndRank()
	{
		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.MASTER:
			{
				int score = 0;

				if(m_WaitBar.value >= 0.5f)
				{
					int perfect = JsonParse.Instance.GetSettingValue(SettingType.MasterPerfectScore);
					score = UnityEngine.Random.Range(perfect, perfect + 5);
					SetMasterMotion(MASTER_MOTION.NORMAL);
				}
				else if(m_WaitBar.value < 0.5f && m_WaitBar.value >= 0.25f)
				{
					int good = JsonParse.Instance.GetSettingValue(SettingType.MasterGoodScore);
					score = UnityEngine.Random.Range(good, good + 3);
					SetMasterMotion(MASTER_MOTION.NORMAL);
				}
				else
				{
					SetMasterMotion(MASTER_MOTION.BAD);
				}

				GameManager.Instance.SetCheckScore(score, m_ChairID);
				break;
			}
		case GameMode.RANKING:
			{
				Referee.Instance.SetRefereeMotion(REFEREE_MOTION.GOOD, m_ChairID);
				break;
			}
		}
	}

	/// <summary>
	/// Invoked from the APPE motion; plays the event sound and spawns the appetizer effect at the
	/// guest.
	/// </summary>
	void CreateAppetizerEffect()
	{
		Sound.Play(SND.GUEST_EVENT_5_SND, false);
		ThemeManager.Instance.CreateAppetizerEffect(this.gameObject.transform.position, m_ChairID, false);
	}

	//손님 모션 완료
	public void CompleteCustomerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Spine Complete handler for slot 0. It picks the follow-up for the motion that just
		// ended, so motions chain without any central loop.
		switch(m_CurMotion[0])
		{
		case CUSTOMER_MOTION.WAIT_0:
		case CUSTOMER_MOTION.WAIT_1:
		case CUSTOMER_MOTION.WAIT_2:
			{
				// Idle variety: Range(0, 100) yields 0 to 99, so 0-69 (70%) replay WAIT_0, 70-84
				// (15%) play WAIT_1 and 85-99 (15%) play WAIT_2.
				int rand = UnityEngine.Random.Range(0, 100);
				if(rand < 70)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 0);
				}
				else if(rand >= 70 && rand < 85)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_1, 0);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, 0);
				}
				break;
			}
		case CUSTOMER_MOTION.GIVE:
			{
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 0);
				break;
			}
		case CUSTOMER_MOTION.GOOD:
			{
				// While a ment is up, ReleaseMentBalloon takes over instead.
				if(m_MentBalloon == null)
				{
					DoneService();
				}
				break;
			}
		case CUSTOMER_MOTION.SONG:
			{
				// Post-increment: counts 0 and 1 replay and count 2 leaves, so the song plays
				// three times.
				if(m_SongCnt++ >= 2)
				{
					SetExitMotion(0);
					ExitCustomer();
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.SONG, 0);
				break;
			}
		case CUSTOMER_MOTION.OPERA:
			{
				if(m_SongCnt++ >= 2)
				{
					m_AniList[0].timeScale = 1.0f;
					SetExitMotion(0);
					ExitCustomer();
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.OPERA, 0);
				break;
			}
		case CUSTOMER_MOTION.ACT:
			{
				// Three ACT plays, then the order is forced to expire.
				if(m_ActCnt++ >= 2)
					ZeroWaitTime();
				else
					SetCustomerMotion(CUSTOMER_MOTION.ACT, 0);
				break;
			}
		case CUSTOMER_MOTION.RUN_AWAY:
			{
				// Running away records a failed visit and removes the guest at once, with no exit
				// walk and no payment.
				GameManager.Instance.AppendResultData(m_Data.ID, false, 0);
				CustomerManager.Instance.DeleteCustomer(this);
				ChairManager.Instance.SetEmptyChair(m_ChairID);
				Destroy(gameObject);
				break;
			}
		case CUSTOMER_MOTION.TACK:
			{
				// TACK plays twice, waiting for a click, before the guest runs.
				if(m_TackCnt++ >= 1)
				{
					DeleteFeelEffect();
					SetCustomerMotion(CUSTOMER_MOTION.RUN_AWAY, 0);
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.TACK, 0);
				break;
			}
		case CUSTOMER_MOTION.TIP:
		case CUSTOMER_MOTION.TIME_MACHINE:
		case CUSTOMER_MOTION.TAKE:
		case CUSTOMER_MOTION.APPE:
		case CUSTOMER_MOTION.GIVE_VITAMIN:
		case CUSTOMER_MOTION.HAPPY_MAGIC:
			{
				// One-shot special acts end by leaving.
				SetExitMotion(0);
				ExitCustomer();
				break;
			}
		case CUSTOMER_MOTION.APPEAR_MAGIC:
			{
				AppearMagicAfterOrder();
				break;
			}
		case CUSTOMER_MOTION.DISAPPEAR_MAGIC:
			{
				DoneGetOutMove();
				break;
			}
		default:
			break;
		}
	}

	/// <summary>
	/// Same seating step as DoneGetInMove, run after the magic appearance instead of after a walk.
	/// </summary>
	private void AppearMagicAfterOrder()
	{
		if(GameManager.Instance.m_GameUI.CheckTimeOver())
		{
			ExitCustomer();
		}
		else
		{
			for(int i = 0; i < m_AniList.Count; i++)
			{
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, i);
			}
			//멘트 받아오기
			GuestMentStruct ment = JsonParse.Instance.GetItemInfo(m_Data.ID).OrderMent;
			if(!ment.Ment.Equals(string.Empty))
			{
				Ment(ment);
			}
			else
			{
				Order();
			}
		}
	}

	/// <summary>
	/// Chooses the leaving motion for a slot. Served guests look HAPPY when tipped and only MOVE
	/// otherwise; TIP_FREE reverses this and is happy when it earned no tip. Unserved guests walk
	/// off angry, except AIRHEAD, and in ranking mode the referee shows a miss unless the round is
	/// over.
	/// </summary>
	private void SetExitMotion(int idx)
	{
		DeleteFeelEffect();
		if(m_bService)
		{
			if(m_Data.Feature == (int)CUSTOMER_FEATURE.TIP_FREE)
			{
				if(m_MoneyType == MONEY_EFFECT.NOT_TIP)
				{
					SetCustomerMotion(CUSTOMER_MOTION.HAPPY,idx);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.MOVE,idx);
				}
			}
			else
			{
				if(m_GoodsTip > 0)
				{
					SetCustomerMotion(CUSTOMER_MOTION.HAPPY,idx);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.MOVE,idx);
				}
			}
		}
		else
		{
			if(m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
				SetCustomerMotion(CUSTOMER_MOTION.MOVE,idx);
			else
				SetCustomerMotion(CUSTOMER_MOTION.ANGRY_MOVE,idx);
			
			if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
			{
				if(GameManager.Instance.m_bTimeOver || GameManager.Instance.m_bGameOver)
					return;
				Referee.Instance.SetRefereeMotion(REFEREE_MOTION.MISS, m_ChairID);
			}
		}
	}

	/// <summary>
	/// Slot 1 copy of CompleteCustomerMotion; the song, act and tack counters are shared with slot
	/// 0.
	/// </summary>
	public void CompleteCustomerMotion2(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion[1])
		{
		case CUSTOMER_MOTION.WAIT_0:
		case CUSTOMER_MOTION.WAIT_1:
		case CUSTOMER_MOTION.WAIT_2:
			{
				int rand = UnityEngine.Random.Range(0, 100);
				if(rand < 70)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 1);
				}
				else if(rand >= 70 && rand < 85)
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_1, 1);
				}
				else
				{
					SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, 1);
				}
				break;
			}
		case CUSTOMER_MOTION.GIVE:
			{
				SetCustomerMotion(CUSTOMER_MOTION.WAIT_0, 1);
				break;
			}
		case CUSTOMER_MOTION.GOOD:
			{
				if(m_MentBalloon == null)
				{
					DoneService();
				}
				break;
			}
		case CUSTOMER_MOTION.SONG:
			{
				if(m_SongCnt++ >= 2)
				{
					SetExitMotion(1);
					ExitCustomer();
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.SONG, 1);
				break;
			}
		case CUSTOMER_MOTION.OPERA:
			{
				if(m_SongCnt++ >= 2)
				{
					m_AniList[1].timeScale = 1.0f;
					SetExitMotion(1);
					ExitCustomer();
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.OPERA, 1);
				break;
			}
		case CUSTOMER_MOTION.ACT:
			{
				if(m_ActCnt++ >= 2)
					ZeroWaitTime();
				else
					SetCustomerMotion(CUSTOMER_MOTION.ACT, 1);
				break;
			}
		case CUSTOMER_MOTION.RUN_AWAY:
			{
				GameManager.Instance.AppendResultData(m_Data.ID, false, 0);
				CustomerManager.Instance.DeleteCustomer(this);
				ChairManager.Instance.SetEmptyChair(m_ChairID);
				Destroy(gameObject);
				break;
			}
		case CUSTOMER_MOTION.TACK:
			{
				if(m_TackCnt++ >= 1)
				{
					DeleteFeelEffect();
					SetCustomerMotion(CUSTOMER_MOTION.RUN_AWAY, 1);
				}
				else
					SetCustomerMotion(CUSTOMER_MOTION.TACK, 1);
				break;
			}
		case CUSTOMER_MOTION.TIP:
		case CUSTOMER_MOTION.TIME_MACHINE:
		case CUSTOMER_MOTION.TAKE:
		case CUSTOMER_MOTION.APPE:
		case CUSTOMER_MOTION.GIVE_VITAMIN:
		case CUSTOMER_MOTION.HAPPY_MAGIC:
			{
				SetExitMotion(1);
				ExitCustomer();
				break;
			}
		case CUSTOMER_MOTION.APPEAR_MAGIC:
			{
				AppearMagicAfterOrder();
				break;
			}
		case CUSTOMER_MOTION.DISAPPEAR_MAGIC:
			{
				DoneGetOutMove();
				break;
			}
		default:
			break;
		}
	}

	//멘트 보여주기
	void Ment(GuestMentStruct ment)
	{
		// Shows a speech balloon at the chair's balloon position and sets state MENT, which stops
		// the wait bar and refuses dishes. The balloon scales in, stays for a second, scales out,
		// and ReleaseMentBalloon decides what follows.
		GameObject uiRoot = GameObject.Find("UI Root");
		
		//멘트 타입
		m_MentType = ment.Balloon;
		m_State = CUSTOMER_STATE.MENT;
		MentType type = ment.Balloon;

		// Only the drawn background changes; m_MentType was already stored as Wrong.
		if(type ==  MentType.Wrong)
			type = MentType.Alert;

		m_MentBalloon = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("Ment_UI"));
		m_MentBalloon.transform.parent = uiRoot.transform;
		m_MentBalloon.transform.localScale = new Vector3(1,1,1);
		m_MentBalloon.transform.localPosition = GetOrderPos();
		
		//풍선 나오는 시간
		AppearBalloon(m_MentBalloon, BALLOON_TYPE.MENT);
		
		UISprite[] sprlist = m_MentBalloon.GetComponentsInChildren<UISprite>();
		foreach(UISprite spr in sprlist)
		{
			if(spr.name.Equals("MentBg"))
			{
				// The background sprite name is balloon_ followed by the balloon type's integer
				// value.
				spr.spriteName = "balloon_"+ (int)type;
			}
		}
		
		UILabel mentLab = m_MentBalloon.GetComponentInChildren<UILabel>();
		mentLab.trueTypeFont = Config.Instance.FONT;
		mentLab.text = ment.Ment;
	}
	
	//오더 보여주기
	private void EnableOrderBalloon(bool show)
	{
		// Hides or shows the order by scale only, so the balloon, its cells and its gauges stay
		// alive while a wrong-dish ment is up.
		if(m_OrderBalloon)
		{
			if(show)
				m_OrderBalloon.transform.localScale = new Vector3(1,1,1);
			else
				m_OrderBalloon.transform.localScale = new Vector3(0,0,0);
		}
	}



	/// <summary>
	/// Opens the order balloon. State stays ORDER until the scale-in finishes and WaitTimeCount
	/// switches to WAIT, which starts patience loss and dish acceptance. It builds one cell per
	/// item, finds the gauge sprites by name (hidden for AIRHEAD) and, for APPEAR guests, schedules
	/// the first hide.
	/// </summary>
	void Order()
	{
		GameObject uiRoot = GameObject.Find("UI Root");
		
		m_State = CUSTOMER_STATE.ORDER;
		m_OrderBalloon = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("Order_UI"));
		m_OrderBalloon.name = "Order_UI";
		m_OrderBalloon.transform.parent = uiRoot.transform;
		m_OrderBalloon.transform.localScale = new Vector3(1,1,1);
		
		//포지션
		m_OrderBalloon.transform.localPosition = GetOrderPos();
		
		// The bar and the gauges found below must exist before WAIT begins, since UpdateWaitBar
		// and SetTip use them.
		m_WaitBar = m_OrderBalloon.GetComponentInChildren<UIProgressBar>();
		
		CreateOrderList();
		//풍선 나오는 시간
		AppearBalloon(m_OrderBalloon, BALLOON_TYPE.ORDER);
		
		//체인지
		UISprite[] sprlist = m_WaitBar.GetComponentsInChildren<UISprite>();
		foreach(UISprite spr in sprlist)
		{
			if(spr.name.Equals("BarFront"))
			{
				m_FrontGauge = spr;
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
					spr.enabled = false;
			}
			else if(spr.name.Equals("BarBack"))
			{
				m_BgGauge = spr;
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
					spr.enabled = false;
			}
			
			else if(spr.name.Equals("DefaultBg"))
			{
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.AIRHEAD)
					spr.enabled = false;
			}
		}

		//주문서 숨겨지는 손님
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.APPEAR)
		{
			// Hidden after ORDER_SHOW_TIME with C_2004 placeholders; ShowOrderBalloon schedules
			// the next hide, so the order keeps blinking while it lasts.
			HideOrderGuest = GuestItems.C_2004;
			Invoke("HideOrderBalloon", ORDER_SHOW_TIME);
		}

		// TUTORIAL
		if(TutorialManager.Instance.m_IsTutorial)
		{
			SetGoodsColor(TutorialManager.Instance.GetGoodsColor());
		}
	}

	/// <summary>
	/// Tints every visible tk2d sprite of the order; sprites with zero alpha keep their colour, so
	/// hidden parts stay hidden.
	/// </summary>
	public void SetGoodsColor( Color color)
	{
		if(m_OrderBalloon == null)
			return;
		tk2dSprite[] sprList = m_OrderBalloon.GetComponentsInChildren<tk2dSprite>();
		foreach(var spr in sprList)
		{
			if(spr.color.a == 0)
				continue;
			spr.color = color;
		}
	}

	//오더 숨기기
	public void HideOrderBalloon()
	{
		// Replaces each cell with a placeholder prefab that keeps the name, parent and local
		// position, so DeleteOrderList and serving still match by name while the images are
		// hidden. It then schedules ShowOrderBalloon.
		if(m_OrderBalloon == null)
			return;
		// For C_1014 any pending show or hide is cancelled first, so repeated calls do not stack
		// timers.
		if(HideOrderGuest == GuestItems.C_1014)
		{
			CancelInvoke("ShowOrderBalloon");
			CancelInvoke("HideOrderBalloon");
		}

		foreach(ORDER_CELL cell in m_OrderCellList)
		{
			GameObject parent = cell.m_Obj.transform.parent.gameObject;
			Vector3 pos = cell.m_Obj.transform.localPosition;			
			string cell_name = cell.m_Obj.name;
			Destroy(cell.m_Obj);
			
			if(HideOrderGuest == GuestItems.C_2004)
			{
				cell.m_Obj = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("OrderHide"));
			}
			else
			{
				cell.m_Obj = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("OrderHideMagic"));
			}

			cell.m_Obj.name = cell_name;

			cell.m_Obj.transform.parent = parent.transform;
			cell.m_Obj.transform.localPosition = pos;
			cell.m_Obj.transform.localScale = new Vector3(1,1,1);
		}
		
		// C_2004 stays hidden for m_FeatureValue seconds and every other guest for
		// ORDER_HIDE_TIME; this checks the guest ID, not HideOrderGuest.
		if(m_Data.ID == GuestItems.C_2004)
			Invoke("ShowOrderBalloon",m_FeatureValue);
		else
			Invoke("ShowOrderBalloon",ORDER_HIDE_TIME);
	}
	
	/// <summary>
	/// Rebuilds the real images over the placeholders. Cell i is rebuilt from m_OrderList[i], which
	/// depends on DeleteOrderList having shrunk both lists together. Image builders are chosen by
	/// area and bowl as in CreateOrderList, and GEEK guests get the generic OrderAll cell.
	/// </summary>
	void ShowOrderBalloon()
	{
		if(m_OrderBalloon == null)
			return;

		for(int i = 0 ; i < m_OrderCellList.Count ; i++)
		{
			ORDER_CELL cell = m_OrderCellList[i];
			GameObject parent = cell.m_Obj.transform.parent.gameObject;
			Vector3 pos = cell.m_Obj.transform.localPosition;
			string cell_name = cell.m_Obj.name;
			Destroy(cell.m_Obj);
			
			Vector3 orderscale = new Vector3();
			if(m_Data.Feature != (int)CUSTOMER_FEATURE.GEEK)
			{
				GoodsInfo info = GameManager.Instance.m_Info.GetInfo(m_OrderList[i]);
								
				//사이즈 체크 하는 곳
				//ORDER_SIZE
				if(info.GoodsType == GoodsType.Completion)
				{
					switch(GameExtern.Instance.AreaItem)
					{
					case AreaItems.A_0001:
						cell.m_Obj = GameExtern.Instance.GetCompletionImageFromA_0001(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					case AreaItems.A_0004:
						cell.m_Obj = GameExtern.Instance.GetCompletionImageFromA_0004(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					case AreaItems.A_0008:
					case AreaItems.A_0010:
						break;
					case AreaItems.A_0011:
						cell.m_Obj = GameExtern.Instance.GetCompletionImageFromA_0011(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					default:
						cell.m_Obj = GameExtern.Instance.GetCompletionImage(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					}
				}
				else
				{
					switch(GameExtern.Instance.AreaItem)
					{
					case AreaItems.A_0001:
						cell.m_Obj = GameExtern.Instance.GetCombineImageFromA_0001(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], out orderscale);
						break;
					case AreaItems.A_0004:
						break;
					case AreaItems.A_0011:
						if(info.BowlInfo.ID == BowlItems.B_11001) // SUSHI ORDER
						{
							cell.m_Obj = GameExtern.Instance.GetCombineImageFromA_0011(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						else
						{
							cell.m_Obj = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						break;
					case AreaItems.A_0016:
						if(info.BowlInfo.ID == BowlItems.B_16001) // BEER ORDER
						{
							cell.m_Obj = GameExtern.Instance.GetCombineImageFromA_0016(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						else
						{
							cell.m_Obj = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						break;
					default:
						cell.m_Obj = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						break;
					}
				}
				
				
				cell.m_Obj.name = cell_name;
				
				cell.m_Obj.transform.parent = parent.transform;
				cell.m_Obj.transform.localPosition = pos;
				// The builder's out scale is applied so the image matches its first showing.
				cell.m_Obj.transform.localScale = orderscale;
			}
			else
			{
				cell.m_Obj = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("OrderAll"));
				cell.m_Obj.name = cell_name;
				
				cell.m_Obj.transform.parent = parent.transform;
				cell.m_Obj.transform.localPosition = pos;
				cell.m_Obj.transform.localScale = new Vector3(1,1,1);
			}
		}

		//주문서 숨겨지는 손님
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.APPEAR)
		{
			HideOrderGuest = GuestItems.C_2004;
			Invoke("HideOrderBalloon", ORDER_SHOW_TIME);
		}

		// Layout runs again to restore positions and NICE scaling on the new objects.
		UpdateOrderObject();
	}

	/// <summary>
	/// Creates one cell per ordered item under the order balloon and records its object and scale.
	/// Each object is named with the goods enum name, which serves as its identity from then on.
	/// GEEK guests see only the generic OrderAll picture for every item.
	/// </summary>
	void CreateOrderList()
	{
		for(int i = 0; i < m_OrderList.Count; i++)
		{
			GameObject order = null;
			Vector3 orderscale = new Vector3();
			
			if(m_Data.Feature != (int)CUSTOMER_FEATURE.GEEK)
			{
				GoodsInfo info = GameManager.Instance.m_Info.GetInfo(m_OrderList[i]);
				
				//사이즈 체크 하는 곳
				//ORDER_SIZE
				if(info.GoodsType == GoodsType.Completion)
				{
					switch(GameExtern.Instance.AreaItem)
					{
					case AreaItems.A_0001:
						order = GameExtern.Instance.GetCompletionImageFromA_0001(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					case AreaItems.A_0004:
						order = GameExtern.Instance.GetCompletionImageFromA_0004(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					case AreaItems.A_0008:
					case AreaItems.A_0010:
						break;
					case AreaItems.A_0011:
						order = GameExtern.Instance.GetCompletionImageFromA_0011(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					default:
						order = GameExtern.Instance.GetCompletionImage(CustomerManager.Instance.m_CompletionOrder, info, m_OrderList[i],out orderscale);
						break;
					}
				}
				else
				{
					switch(GameExtern.Instance.AreaItem)
					{
					case AreaItems.A_0001:
						order = GameExtern.Instance.GetCombineImageFromA_0001(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], out orderscale);
						break;
					case AreaItems.A_0004:
						break;
					case AreaItems.A_0011:
						if(info.BowlInfo.ID == BowlItems.B_11001) // SUSHI ORDER
						{
							order = GameExtern.Instance.GetCombineImageFromA_0011(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						else
						{
							order = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						break;
					case AreaItems.A_0016:
						if(info.BowlInfo.ID == BowlItems.B_16001) // BEER ORDER
						{
							order = GameExtern.Instance.GetCombineImageFromA_0016(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						else
						{
							order = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						}
						break;
					default:
						order = GameExtern.Instance.GetCombineImage(CustomerManager.Instance.GetCombineBowl(info.BowlInfo.ID), info, m_OrderList[i], info.BowlInfo.ID, out orderscale);
						break;
					}
				}

				order.transform.parent = m_OrderBalloon.transform;
				order.name = m_OrderList[i].ToString();
				order.transform.localScale = orderscale;
			}
			else
			{
				order = (GameObject)Instantiate(CustomerManager.Instance.GetBalloonPrefab("OrderAll"));
				order.transform.parent = m_OrderBalloon.transform;
				order.name = m_OrderList[i].ToString();
				order.transform.localScale = new Vector3(1,1,1);
			}
			
			// The stored scale is reused by UpdateOrderObject for NICE guests; for OrderAll cells
			// it stays the zero vector.
			m_OrderCellList.Add(new ORDER_CELL(order,orderscale));
		}

		UpdateOrderObject();
	}


	/// <summary>
	/// Lays out the cells centred on the balloon, or ends the order as served when nothing is left.
	/// Spacing depends on the item count, and xos is the left offset. Example with 3 items and a
	/// gap of 110: 3*110/2 - 110/2 = 165 - 55 = 110, so cells sit at -110, 0 and 110; 2 items with
	/// a gap of 120 sit at -60 and 60.
	/// </summary>
	void UpdateOrderObject()
	{
		//주문서에 주문이 없으면 주문서 사라짐
		if(m_OrderList.Count <= 0)
		{
			DisAppearOrderBalloon(true);
			return;
		}
		
		//나누기
		int xos = 0;
		//gap
		int pos_gap = 0;
		switch(m_OrderList.Count)
		{
		case 3:
			if(GameExtern.Instance.AreaItem == AreaItems.A_0019)
				pos_gap = 115;
			else
				pos_gap = 110;
			break;	
		case 2:
			pos_gap = 120;
			break;
		default :
			pos_gap = 100;
			break;
		}
		
		xos = m_OrderList.Count * pos_gap / 2 - pos_gap / 2;
		
		//ORDER_SIZE
		for(int i = 0; i < m_OrderList.Count; i++)
		{
			if(m_OrderCellList[i].m_Obj == null)
				continue;
			
			//포지션
			m_OrderCellList[i].m_Obj.transform.localPosition = new Vector3(-xos + i * pos_gap, 0, 0);
			
			// NICE guests accept only the first item, so it is shown full size and the rest shrink
			// to 0.3.
			if(m_Data.Feature == (int)CUSTOMER_FEATURE.NICE)
			{
				
				if(i == 0)
				{
					m_OrderCellList[i].m_Obj.transform.localScale = m_OrderCellList[i].m_Scale;
				}
				else
				{
					m_OrderCellList[i].m_Obj.transform.localScale = new Vector3(0.3f,0.3f,1f);
				}
			}
		}
	}

	/// <summary>
	/// Removes one served item: the first cell whose name matches and one matching entry of
	/// m_OrderList. It then logs the sale and runs the layout again, which ends the order if that
	/// was the last item.
	/// </summary>
	private void DeleteOrderList(string goods, int price)
	{
		// GEEK accepts any dish, so the first cell is used whatever was served.
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.GEEK)
		{
			goods = m_OrderCellList[0].m_Obj.name;
		}

		foreach(ORDER_CELL cell in m_OrderCellList)
		{
			if(cell.m_Obj == null)
				continue;
			
			if(cell.m_Obj.name.Equals(goods))
			{
				GoodsItems item = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods);
				m_OrderList.Remove(item);
				m_OrderCellList.Remove(cell);
				Destroy(cell.m_Obj);

				// Mission
				StageLog.Instance.ServeGoods(m_Index, item, price);

				// The break is required: removing from m_OrderCellList inside foreach would make
				// the enumerator throw on its next step, and one dish may take only one item.
				break;
			}
		}
		
		UpdateOrderObject();
	}

	/// <summary>
	/// Returns the balloon slot for the chair; chair IDs outside 0 to 3 have no entry.
	/// </summary>
	Vector3 GetOrderPos()
	{
		Vector3 pos = Vector3.zero;
		
		switch(GameExtern.Instance.AreaItem)
		{
		case AreaItems.A_0016:
		case AreaItems.A_0017:
			pos = m_BalloonPos2[m_ChairID];
			break;
		default:
			pos = m_BalloonPos[m_ChairID];
			break;
		}
		
		return pos;
	}
	
	/// <summary>
	/// Adds an NGUI TweenScale from zero to full over 0.2 s, which messages this guest when done:
	/// WaitTimeCount for orders, ShowMentBalloon for ments.
	/// </summary>
	void AppearBalloon(GameObject obj, BALLOON_TYPE type)
	{
		TweenScale ts = obj.AddComponent<TweenScale>();
		ts.from = new Vector3(0,0,0);
		ts.to = new Vector3(1,1,1);
		ts.duration = 0.2f;
		
		//COMPLETE
		if(type == BALLOON_TYPE.ORDER)
		{
			ts.callWhenFinished = "WaitTimeCount";
		}
		else
		{
			ts.callWhenFinished = "ShowMentBalloon";
		}
		ts.eventReceiver = gameObject;
	}

	/// <summary>
	/// Keeps the ment up for one second before it shrinks away.
	/// </summary>
	void ShowMentBalloon()
	{
		Invoke("DisAppearMentBalloon", 1.0f);
	}
	
	/// <summary>
	/// Shrinks the ment over 0.1 s, after which ReleaseMentBalloon runs.
	/// </summary>
	void DisAppearMentBalloon()
	{
		if(m_MentBalloon != null)
		{
			TweenScale ts = m_MentBalloon.AddComponent<TweenScale>();
			ts.from = new Vector3(1,1,1);
			ts.to = new Vector3(0,0,0);
			ts.duration = 0.1f;
			
			//COMPLETE
			ts.callWhenFinished = "ReleaseMentBalloon";
			ts.eventReceiver = gameObject;
		}
	}
	
	/// <summary>
	/// Retries every 0.1 s while paused, so no follow-up starts during a pause. After the ment is
	/// destroyed, Normal and Alert open an order, Wrong shows the existing order again and resumes
	/// WAIT (the order stays hidden at time over), and any other type finishes the visit through
	/// DoneService.
	/// </summary>
	void ReleaseMentBalloon()
	{
		if(GameManager.Instance.m_bPause)
		{
			Invoke("ReleaseMentBalloon", 0.1f);
			return;
		}

		Destroy(m_MentBalloon);
		m_MentBalloon = null;
		
		switch(m_MentType)
		{
		case MentType.Normal:
		case MentType.Alert:
			Order();
			break;
		case MentType.Wrong:
			if(GameManager.Instance.m_GameUI.CheckTimeOver() == false)
				EnableOrderBalloon(true);
			m_State = CUSTOMER_STATE.WAIT;
			break;
		default:
			DoneService();
			break;
		}
	}
	
	/// <summary>
	/// The scale-in has finished, so patience starts counting and dishes are accepted.
	/// </summary>
	void WaitTimeCount()
	{
		m_State = CUSTOMER_STATE.WAIT;
	}
	
	/// <summary>
	/// Ends the order with the given outcome and marks the guest as leaving, which stops the wait
	/// bar and refuses further dishes and buffs. The shrink tween leads to ReleaseOrderBalloon;
	/// with no balloon nothing more is scheduled here.
	/// </summary>
	void DisAppearOrderBalloon(bool service)
	{
		m_bService = service;
		m_State = CUSTOMER_STATE.GET_OUT;
		if(m_OrderBalloon != null)
		{
			TweenScale ts = m_OrderBalloon.AddComponent<TweenScale>();
			ts.from = new Vector3(1,1,1);
			ts.to = new Vector3(0,0,0);
			ts.duration = 0.1f;
			
			//COMPLETE
			ts.callWhenFinished = "ReleaseOrderBalloon";
			ts.eventReceiver = gameObject;
		}

		DeleteFeelEffect();
	}
	
	/// <summary>
	/// Destroys the order, then shows the happy or angry ment. A served guest plays GOOD, whose
	/// completion calls DoneService when no ment is up; an unserved guest with no angry ment
	/// finishes at once through DoneService.
	/// </summary>
	void ReleaseOrderBalloon()
	{
		if(GameManager.Instance.m_bPause)
		{
			Invoke("ReleaseOrderBalloon", 0.1f);
			return;
		}

		Destroy(m_OrderBalloon);
		m_OrderBalloon = null;
		
		GuestMentStruct mentLabel = null;
		//멘트 받아오기
		if(m_bService)
		{
			mentLabel = JsonParse.Instance.GetItemInfo(m_Data.ID).HappyMent;
			SetCustomerMotion(CUSTOMER_MOTION.GOOD, m_Focus);
		}
		else
		{
			mentLabel = JsonParse.Instance.GetItemInfo(m_Data.ID).AngryMent;
		}
		
		// When a ment is shown, its release decides what comes next.
		if(!mentLabel.Ment.Equals(string.Empty))
		{
			m_State = CUSTOMER_STATE.MENT;
			Ment(mentLabel);
		}
		else
		{
			//멘트 비어있으면 다른 손님으로 넘어가기
			if(m_bService == false)
			{
				DoneService();
			}
		}
	}
	
	/// <summary>
	/// Settles the visit. SetTip picks the tip band, a tipped REPEATER may reorder once and return
	/// early, payment follows the feature, and then each skeleton gets its reaction, which mostly
	/// ends in SetExitMotion and ExitCustomer.
	/// </summary>
	void DoneService()
	{
		m_MoneyType = MONEY_EFFECT.NOT_TIP;
		//팁
		m_MoneyType = SetTip();

		// Only tipped visits (TIP_50 or TIP_100) can start the repeat order.
		if(m_MoneyType != MONEY_EFFECT.NOT_TIP)
		{
			if(CheckOneMoreOrder())
				return;
		}

		// JOBLESS is paid only when clicked during TACK, and an unserved SLEEPYHEAD is paid in
		// CheckSleepTime, so both skip the payment here.
		switch((CUSTOMER_FEATURE)m_Data.Feature)
		{
		case CUSTOMER_FEATURE.JOBLESS:
			CustomerManager.Instance.SetService(m_bService);
			break;
		// A served ARIA_DEBUFF with a full tip pays later in the loop, at a shifted position.
		case CUSTOMER_FEATURE.ARIA_DEBUFF:
			if(!(m_bService && m_MoneyType == MONEY_EFFECT.TIP_100))
				ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip,gameObject.transform.position);
			CustomerManager.Instance.SetService(m_bService);
			break;
		case CUSTOMER_FEATURE.SLEEPYHEAD:
			if(m_bService)
			{
				ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip,gameObject.transform.position);
				CustomerManager.Instance.SetService(true);
			}
			break;
		default:
			ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip,gameObject.transform.position);
			CustomerManager.Instance.SetService(m_bService);
			break;
		}

		// The loop runs once per skeleton, so per-slot actions repeat for two-skeleton guests;
		// ARIA_DEBUFF pays only on slot 0.
		for(int i = 0; i < m_AniList.Count; i++)
		{
			if(m_bService)
			{
				if(m_MoneyType == MONEY_EFFECT.TIP_100)
				{
					switch((CUSTOMER_FEATURE)m_Data.Feature)
					{
					case CUSTOMER_FEATURE.APPETIZER:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						SetCustomerMotion(CUSTOMER_MOTION.APPE, i);
						break;
					case CUSTOMER_FEATURE.MAGICIAN:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						SetCustomerMotion(CUSTOMER_MOTION.HAPPY_MAGIC, i);
						CustomerManager.Instance.WaitTimeBuff(m_FeatureValue, m_Data.ID);
						break;
					case CUSTOMER_FEATURE.ALL_WAITTIME_BUFF:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						SetCustomerMotion(CUSTOMER_MOTION.SONG, i);
						CustomerManager.Instance.WaitTimeBuff(m_FeatureValue, m_Data.ID);
						Sound.Play(SND.GUEST_EVENT_1_SND, false);
						break;
					case CUSTOMER_FEATURE.ARIA_DEBUFF:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						SetCustomerMotion(CUSTOMER_MOTION.OPERA, i);
						CustomerManager.Instance.WaitTimeDeBuff(m_FeatureValue, m_Data.ID);
						Vector3 tippos = gameObject.transform.position;
						tippos.x -= 120;
						if(i == 0)
							ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsPrice + m_GoodsTip,m_GoodsTip, tippos);
						Sound.Play(SND.GUEST_EVENT_8_SND, false);
						break;
					case CUSTOMER_FEATURE.TIP_2X:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						Vector3 tippos2 = gameObject.transform.position;
						tippos2.x -= 120;
						// TIP_2X adds (m_FeatureValue - 1) more tips as a second payment. Example
						// on one pass: a tip of 10 and a feature value of 3 make m_GoodsTip 20,
						// paid on top of the 10 already included with the price, for 30 in tips.
						m_GoodsTip *= ((int)m_FeatureValue - 1);
						ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsTip,m_GoodsTip, tippos2);
						SetCustomerMotion(CUSTOMER_MOTION.TIP, i);
						break;
					case CUSTOMER_FEATURE.DEVLOPER:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						Vector3 tippos3 = gameObject.transform.position;
						tippos3.x -= 120;
						ChairManager.Instance.SetEnergyToChair(m_ChairID, tippos3, m_FeatureValue);
						SetCustomerMotion(CUSTOMER_MOTION.GIVE_VITAMIN, i);
						break;
					case CUSTOMER_FEATURE.PLAYTIME_BUFF:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						SetCustomerMotion(CUSTOMER_MOTION.TIME_MACHINE, i);
						Vector3 timepos = gameObject.transform.position;
						
						// The time effect is placed 413 above the guest and shifted 95 in x, the
						// direction set by chair parity.
						if(m_ChairID % 2 == 0)
						{
							CreateTimeEffect(new Vector3(timepos.x + 95, timepos.y + 413, -10));
						}
						else
						{
							CreateTimeEffect(new Vector3(timepos.x - 95, timepos.y + 413, -10));
						}
						Sound.Play(SND.GUEST_EVENT_2_SND, false);
						break;
					case CUSTOMER_FEATURE.JOBLESS:
						SetCustomerMotion(CUSTOMER_MOTION.TACK, i);
						break;
					default:
						SetExitMotion(i);
						ExitCustomer();
						break;
					}
				}
				else if(m_MoneyType == MONEY_EFFECT.TIP_50)
				{
					switch(m_Data.Feature)
					{
					case (int)CUSTOMER_FEATURE.JOBLESS:
						SetCustomerMotion(CUSTOMER_MOTION.TACK, i);
						break;
					default:
						SetExitMotion(i);
						ExitCustomer();
						break;
					}
				}
				else
				{
					switch(m_Data.Feature)
					{
					case (int)CUSTOMER_FEATURE.JOBLESS:
						SetCustomerMotion(CUSTOMER_MOTION.TACK, i);
						break;
					// A TIP_FREE guest with no earned tip pays an extra amount equal to the price
					// as its tip.
					case (int)CUSTOMER_FEATURE.TIP_FREE:
						m_State = CUSTOMER_STATE.SPECIAL_ACT;
						Vector3 tippos2 = gameObject.transform.position;
						tippos2.x -= 120;
						m_GoodsTip = m_GoodsPrice;
						ChairManager.Instance.SetMoneyToChair(m_MoneyType,m_ChairID,m_GoodsTip,m_GoodsTip, tippos2);
						SetExitMotion(i);
						ExitCustomer();
						break;
					default:
						SetExitMotion(i);
						ExitCustomer();
						break;
					}
				}
			}
			else
			{
				// An unserved SLEEPYHEAD sleeps for m_FeatureValue plus the configured sleep time
				// instead of leaving; when CheckSleepTime calls back here, SPECIAL_ACT sends it to
				// the exit branch.
				if(m_Data.Feature == (int)CUSTOMER_FEATURE.SLEEPYHEAD && m_State != CUSTOMER_STATE.SPECIAL_ACT)
				{
					m_SleepTime = m_FeatureValue + JsonParse.Instance.GetSettingValue(SettingType.SleepTime);
					m_State = CUSTOMER_STATE.SPECIAL_ACT;
					SetCustomerMotion(CUSTOMER_MOTION.SLEEP, i);
				}
				else
				{
					SetExitMotion(i);
					ExitCustomer();
				}
			}
		}
	}


	/// <summary>
	/// Saves the position and waits for the item effect shown by GameManager.ShowItemEffect, whose
	/// returned delay schedules ShowTimeIcon.
	/// </summary>
	public void CreateTimeEffect(Vector3 pos)
	{
		m_TimeEffectPos = pos;
		Invoke("ShowTimeIcon", GameManager.Instance.ShowItemEffect(m_TimeEffectPos, "time"));
	}

	/// <summary>
	/// Creates the time icon under UI Root and flies it along a Bezier curve to a fixed point,
	/// passing this guest's object to the curve.
	/// </summary>
	void ShowTimeIcon()
	{
		GameObject uiRoot = GameObject.Find("UI Root");

	
		m_TimeEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Effect/TimeEffect")) as GameObject;
		m_TimeEffect.transform.parent = uiRoot.transform;
		m_TimeEffect.transform.localScale = new Vector3(1,1,1);
		m_TimeEffect.transform.localPosition = m_TimeEffectPos;

		Bezier bezier = new GameObject("Bezier").AddComponent<Bezier>();

		Vector2 start = new Vector2(m_TimeEffectPos.x, m_TimeEffectPos.y);
		Vector2 end = new Vector2(-904, 497);
		// The pivot sits below the start by half the vertical distance: start y 100 and end y 497
		// give a pivot y of 100 - 198.5 = -98.5.
		Vector2 pivot = new Vector2(m_TimeEffectPos.x, m_TimeEffectPos.y - Math.Abs(start.y - end.y) /2);

		bezier.InitBezier(gameObject, m_TimeEffect, start, pivot, end, 0.02f, true);
	}

	/// <summary>
	/// Swaps the icon sprite when the curve arrives.
	/// </summary>
	public void DoneBezierCurve(GameObject obj)
	{
		m_TimeEffect.GetComponentInChildren<UISprite>().spriteName = "time_effect_1";
	}

	/// <summary>
	/// Grants m_FeatureValue of play time through GameManager.AddPlayTime.
	/// </summary>
	public void DestroyBezier()
	{
		GameManager.Instance.AddPlayTime(m_FeatureValue);
	}

	//나가기
	void ExitCustomer()
	{
		// Records the visit result, logs any unserved items with price 0, then turns the guest
		// toward the way out and starts the exit. Odd chairs turn to 180 degrees and even chairs
		// back to 0, the reverse of their entry facing.
		GameManager.Instance.AppendResultData(m_Data.ID, m_bService, m_GoodsPrice + m_GoodsTip);
		//Mission
		for(int i = 0; i < m_OrderList.Count; i++)
		{
			StageLog.Instance.ServeGoods(m_Index, m_OrderList[i], 0);
		}
		
		StageLog.Instance.SetTotalTip(m_Index, m_GoodsTip);

		// A happy TIP_FREE guest keeps its current facing.
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.TIP_FREE)
		{
			if(m_CurMotion[m_Focus] != CUSTOMER_MOTION.HAPPY)
			{
				if(m_ChairID % 2 != 0)
				{
					gameObject.transform.localRotation = Quaternion.Euler(0,180,0);
				}
				else
				{
					gameObject.transform.localRotation = Quaternion.Euler(0,0,0);
				}
			}
		}
		else if(m_ChairID % 2 != 0)
		{
			gameObject.transform.localRotation = Quaternion.Euler(0,180,0);
		}
		else
		{
			gameObject.transform.localRotation = Quaternion.Euler(0,0,0);
		}

		// C_1014 vanishes by magic unless it is happy, in which case it walks out like the rest.
		if(m_Data.ID == GuestItems.C_1014)
		{
			if(m_CurMotion[m_Focus] != CUSTOMER_MOTION.HAPPY)
			{
				GetOutDirect();
			}
			else
			{
				GetOutMove();
			}
		}
		else
			GetOutMove();


		// Clears the 1.05 selection scale.
		UnSelected();
	}

	//다시주문 
	bool CheckOneMoreOrder()
	{
		// Gives a REPEATER one more round of the first order unless the clock is over. Patience
		// resets to full, the current slot plays WAIT_2, focus moves to slot 1 and a new order
		// balloon opens. m_GoodsPrice is not reset, so the second round's tip is computed on the
		// total of both rounds.
		if(GameManager.Instance.m_GameUI.CheckTimeOver())
			return false;
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.REPEATER && !m_OneMoreOrder)
		{
			m_OneMoreOrder = true;
			m_OrderList.Clear();
			m_OrderList = new List<GoodsItems>(m_OneMoreOrderList);
			m_WaitTime = 0;
			
			SetCustomerMotion(CUSTOMER_MOTION.WAIT_2, m_Focus);
			m_Focus = 1;
			Order();
			Sound.Play(SND.GUEST_EVENT_3_SND, false);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes a dish given by its goods name, only in WAIT and only if wanted, and returns whether
	/// it was taken. Taking it removes the item, adds the goods time bonus and the price, plays
	/// GIVE while items remain and scores the serve.
	/// </summary>
	public bool CollisionToRailDish(string goods_id)
	{
		if(m_State != CUSTOMER_STATE.WAIT)
			return false;
		
		if(!WantedGoods(goods_id))
			return false;
		
		GoodsItems def_goods = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), goods_id);
		GoodsInfo info = GameManager.Instance.m_Info.GetInfo(def_goods);
		DeleteOrderList(goods_id, info.Price);
		gameObject.transform.localScale = new Vector3(1,1,1);

		int add = JsonParse.Instance.GetGoodsTimeBonus(def_goods);
		// DeleteOrderList has already run, so for the last item m_OrderList is empty and
		// AddWaitTime gives no bonus.
		AddWaitTime(add);
		
		m_GoodsPrice += info.Price;
		if(m_OrderList.Count >= 1)
		{
			SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
		}

		CheckScoreFromMasterAndRank();
		return true;
	}

	/// <summary>
	/// Dough-bowl version: only B_ objects with a DoughBowl holding a finished dish count. A
	/// finished but unwanted dish shows the alert ment with the order hidden and returns false; a
	/// wanted one is served, and the bowl is cleared and removed through the shop object.
	/// </summary>
	public bool CollisionWithDough(GameObject obj)
	{
		if(m_State != CUSTOMER_STATE.WAIT)
			return false;
		
		//끼리끼리 보드
		if(obj.name.Contains("B_"))
		{
			DoughBowl bowl = obj.GetComponent<DoughBowl>();
			if(bowl == null)
				return false;

			
			if(bowl.m_CompleteGoods == GoodsItems.None)
				return false;
			
			if(!WantedGoods(bowl.m_CompleteGoods.ToString()))
			{
				//멘트 받아오기
				GuestMentStruct mentLabel = JsonParse.Instance.GetItemInfo(m_Data.ID).AletMent;
				EnableOrderBalloon(false);
				Ment( mentLabel);
				Sound.Play(SND.MISS_SERVING_SND, false);
				SetMasterMotion(MASTER_MOTION.BAD);
				gameObject.transform.localScale = new Vector3(1,1,1);
				return false;
			}

			DeleteOrderList(bowl.m_CompleteGoods.ToString(), bowl.m_MakeRecipe.CompleteGoods.Price);


			bowl.ClearDoughTable();
			ThemeManager.Instance.m_ObjShop.SendMessage("DeleteDoughBowl",bowl);
			gameObject.transform.localScale = new Vector3(1,1,1);

			int add = JsonParse.Instance.GetGoodsTimeBonus(bowl.m_CompleteGoods);
			AddWaitTime(add);

			m_GoodsPrice += bowl.m_MakeRecipe.CompleteGoods.Price;
			if(m_OrderList.Count >= 1)
			{
				SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
			}

			CheckScoreFromMasterAndRank();
			Sound.Play(SND.FOOD_SERVING_SND, false);
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// General serving entry for bowls and paella pots. A normal B_ bowl follows the same path as
	/// CollisionWithDough. B_ITEM fulfils the first remaining cell whatever it holds and counts
	/// toward GQ_1017. M_13001 objects serve the paella pot's dish, and anything else is refused.
	/// </summary>
	public bool Collision(GameObject obj)
	{
		if(m_State != CUSTOMER_STATE.WAIT)
			return false;

		//끼리끼리 보드
		if(obj.name.Contains("B_"))
		{
			Bowl bowl = obj.GetComponent<Bowl>();
			if(bowl == null)
				return false;
			if(!obj.name.Equals("B_ITEM"))
			{
				if(bowl.m_CompleteGoods == GoodsItems.None)
					return false;

				if(!WantedGoods(bowl.m_CompleteGoods.ToString()))
				{
					//멘트 받아오기
					GuestMentStruct mentLabel = JsonParse.Instance.GetItemInfo(m_Data.ID).AletMent;
					EnableOrderBalloon(false);
					Ment( mentLabel);
					Sound.Play(SND.MISS_SERVING_SND, false);
					SetMasterMotion(MASTER_MOTION.BAD);
					gameObject.transform.localScale = new Vector3(1,1,1);
					return false;
				}
				
				DeleteOrderList(bowl.m_CompleteGoods.ToString(), bowl.m_MakeRecipe.CompleteGoods.Price);
				
				bowl.ClearTable();
				ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl",bowl);
				gameObject.transform.localScale = new Vector3(1,1,1);

				int add_ = JsonParse.Instance.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add_);
				
				m_GoodsPrice += bowl.m_MakeRecipe.CompleteGoods.Price;
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}

				CheckScoreFromMasterAndRank();
				Sound.Play(SND.FOOD_SERVING_SND, false);
			}
			else // POT QUEST
			{
				// The cell name is the goods enum name, so it parses straight back into
				// GoodsItems; at least one cell must remain.
				bowl.m_CompleteGoods = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), m_OrderCellList[0].m_Obj.name);

				GoodsInfo info = GameManager.Instance.m_Info.GetInfo(bowl.m_CompleteGoods);
				DeleteOrderList(bowl.m_CompleteGoods.ToString(), info.Price);
				
				
				ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl",bowl);
				gameObject.transform.localScale = new Vector3(1,1,1);
				
				
				int add = JsonParse.Instance.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add);
				
				m_GoodsPrice += info.Price;
				
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}
				
				CheckScoreFromMasterAndRank();
				Sound.Play(SND.FOOD_SERVING_SND, false);
				ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1017, 1);
			}
		}
		else if(obj.name.Contains("M_13001"))
		{
			PaellaPot bowl = obj.GetComponent<PaellaPot>();
			if(bowl == null)
				return false;
			
			if(bowl.m_CompleteGoods == GoodsItems.None)
				return false;
			
			if(!WantedGoods(bowl.m_CompleteGoods.ToString()))
			{
				//멘트 받아오기
				GuestMentStruct mentLabel = JsonParse.Instance.GetItemInfo(m_Data.ID).AletMent;
				EnableOrderBalloon(false);
				Ment( mentLabel);
				Sound.Play(SND.MISS_SERVING_SND, false);
				SetMasterMotion(MASTER_MOTION.BAD);
				gameObject.transform.localScale = new Vector3(1,1,1);
				return false;
			}
			
			DeleteOrderList(bowl.m_CompleteGoods.ToString(), bowl.m_Goods.GetGoodsInfo().Price);
			
			
			gameObject.transform.localScale = new Vector3(1,1,1);
			
			int add = JsonParse.Instance.GetGoodsTimeBonus(bowl.m_CompleteGoods);
			AddWaitTime(add);
			
			m_GoodsPrice += bowl.m_Goods.GetGoodsInfo().Price;
			if(m_OrderList.Count >= 1)
			{
				SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
			}
			
			CheckScoreFromMasterAndRank();
			Sound.Play(SND.FOOD_SERVING_SND, false);
		}
		else
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Accepts only the B_ITEM object, which fulfils the first remaining cell as in Collision's pot
	/// path; the scale reset happens for every B_ object, including refused ones.
	/// </summary>
	public bool CollisionFromSushiShop(GameObject obj)
	{
		if(m_State != CUSTOMER_STATE.WAIT)
			return false;
		
		if(obj.name.Contains("B_"))
		{
			gameObject.transform.localScale = new Vector3(1,1,1);
			Bowl bowl = obj.GetComponent<Bowl>();
			
			if(!obj.name.Equals("B_ITEM"))
				return false;
			
			if(obj.name.Equals("B_ITEM"))
			{
				ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1017, 1);
				bowl.m_CompleteGoods = (GoodsItems)System.Enum.Parse(typeof(GoodsItems), m_OrderCellList[0].m_Obj.name);

				GoodsInfo info = GameManager.Instance.m_Info.GetInfo(bowl.m_CompleteGoods);
				DeleteOrderList(bowl.m_CompleteGoods.ToString(), info.Price);
				
				
				ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl",bowl);
				
				
				int add = JsonParse.Instance.GetGoodsTimeBonus(bowl.m_CompleteGoods);
				AddWaitTime(add);
				
				m_GoodsPrice += info.Price;
				
				if(m_OrderList.Count >= 1)
				{
					SetCustomerMotion(CUSTOMER_MOTION.GIVE, m_Focus);
				}
				
				CheckScoreFromMasterAndRank();
				Sound.Play(SND.FOOD_SERVING_SND, false);
			}
		}
		else
		{
			return false;
		}
		return true;
	}

	//팁
	private MONEY_EFFECT SetTip()
	{
		// Picks the tip band from the bar at serving time. With TipAble 0.6, a bar of 0.7 gives
		// TIP_100 at TipBonus plus the interior bonus percent plus the costume bonus; 0.4 gives
		// TIP_50 at half of TipBonus with the same additions; below 0.3 there is no tip and
		// m_GoodsTip stays as it was. The tip is m_GoodsPrice times the rate, rounded up: price
		// 100 at rate 0.155 gives 15.5, so 16.
		MONEY_EFFECT effectID = MONEY_EFFECT.NOT_TIP;
		AreaStructV2 area = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);
		float tipable = area.TipAble / 2.0f;
		if(m_WaitBar.value >= tipable)
		{
			float settingTip = 0;
			if(m_WaitBar.value >= area.TipAble)
			{
				effectID = MONEY_EFFECT.TIP_100;
				// Only the interior value is divided by 100; TipBonus is already used as a
				// fraction.
				settingTip = area.TipBonus + GameManager.Instance.GetInteirorValue(UpgradeAttribute.Bonus) / 100.0f;
				settingTip += m_CostumeBonus;

				// Full tips from certain guests also advance guest quests.
				if(m_Data.ID == GuestItems.C_1001)
				{
					ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1001, 1);
				}

				if(m_Data.ID == GuestItems.C_1004)
				{
					ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2005, 1);
				}

				if(m_Data.ID == GuestItems.C_2002)
				{
					ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1007, 1);
				}
				
				if(m_Data.ID == GuestItems.C_2003)
				{
					ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1008, 1);
				}

				if(m_Data.ID == GuestItems.C_0008)
				{
					ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1014, 1);
				}
			}
			else
			{
				effectID = MONEY_EFFECT.TIP_50;
				settingTip = area.TipBonus / 2.0f + GameManager.Instance.GetInteirorValue(UpgradeAttribute.Bonus) / 100.0f;
				settingTip += m_CostumeBonus;
			}

			float tip = m_GoodsPrice * settingTip;
			double tip_plus = System.Math.Ceiling(tip);
			
			m_GoodsTip = (int)tip_plus;
		}
		return effectID;
	}
	
	/// <summary>
	/// Tells GameManager that a servable object is over this guest, but only in WAIT, not while
	/// this guest is the selected object and not for plates (S_). B_ITEM passes with no further
	/// checks; other B_ objects need a finished dish, and in area A_0017 a dough bowl must also be
	/// in its DANGER or END motion. Paella pots need a finished dish, and any other object is
	/// ignored.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D col)
	{
		if(m_State != CUSTOMER_STATE.WAIT )
			return;
		
		//자신이면 처리 안함
		if(GameManager.Instance.m_SelectObj == this.gameObject)
			return;
		
		//접시면 처리 안함
		if(col.name.Contains("S_"))
			return;

		if(col.name.Contains("B_"))
		{
			if(!col.name.Equals("B_ITEM"))
			{
				if((GameExtern.Instance.AreaItem == AreaItems.A_0017))
				{
					DoughBowl dBow = col.gameObject.GetComponent<DoughBowl>();
					if(dBow != null)
					{
						if(dBow.m_CompleteGoods == GoodsItems.None)
							return;
						
						switch(dBow.m_CurMotion)
						{
						case DOUGH_BOWL_MOTION.DANGER:
						case DOUGH_BOWL_MOTION.END:
							break;
						default :
							return;
						}
					}
					else
					{
						Bowl bowl = col.gameObject.GetComponent<Bowl>();
						if(bowl == null)
							return;
						
						if(bowl.m_CompleteGoods == GoodsItems.None)
							return;
					}
				}
				else
				{
					Bowl bowl = col.gameObject.GetComponent<Bowl>();
					if(bowl == null)
						return;
					
					if(bowl.m_CompleteGoods == GoodsItems.None)
						return;
				}
			}
		}
		else if(col.name.Contains("M_13001"))
		{
			PaellaPot pot = col.gameObject.GetComponent<PaellaPot>();
			if(pot == null)
				return;
			
			if(pot.m_CompleteGoods == GoodsItems.None)
				return;
		}
		else
		{
			return;
		}
		GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
	}

	/// <summary>
	/// Any exit clears the pairing in GameManager, whichever object left.
	/// </summary>
	private void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(this.gameObject);
	}

	/// <summary>
	/// Repeats the entry check on each physics step until GameManager holds this guest as its
	/// collision object, so a dish that becomes finished while overlapping still registers.
	/// </summary>
	private void OnTriggerStay2D(Collider2D col)
	{
		if(GameManager.Instance.m_CollisionObj == this.gameObject)
			return;
		OnTriggerEnter2D(col);
	}
	
	/// <summary>
	/// Selected enlarges the guest to 1.05; UnSelected and the serving paths set the scale back to
	/// 1.
	/// </summary>
	private void Selected()
	{
		gameObject.transform.localScale = new Vector3(1.05f,1.05f,1);
	}
	
	private void UnSelected()
	{
		gameObject.transform.localScale = new Vector3(1,1,1);
	}
	
	//주문한지 체크
	bool WantedGoods(string goods)
	{
		// Checks whether the named goods would be accepted: false with no items left, true for any
		// dish from a GEEK, only the first item for NICE, and any remaining item for other guests.
		// A match also advances the guest quests tied to certain goods, and in the collision
		// methods each match is followed by serving.
		bool is_true = false;
		
		if(m_OrderList.Count <= 0)
			return false;
		
		if(m_Data.Feature == (int)CUSTOMER_FEATURE.GEEK)
		{
			is_true = true;
		}


		if(m_Data.Feature == (int)CUSTOMER_FEATURE.NICE)
		{
  			if(m_OrderList[0].ToString().Equals(goods))
			{
				is_true = true;
			}
		}
		else
		{
			for(int i = 0; i < m_OrderList.Count; i++)
			{
				if(m_OrderList[i].ToString().Equals(goods))
				{
					is_true = true;
					break;
				}
			}
		}

		if(is_true)
		{
			GoodsItems items = (GoodsItems)Enum.Parse(typeof(GoodsItems), goods);
			switch(items)
			{
			case GoodsItems.G_4011:
				ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1009, 1);
				break;
			case GoodsItems.G_2028:
			case GoodsItems.G_2029:
			case GoodsItems.G_14050:
			case GoodsItems.G_14051:
			case GoodsItems.G_3038:
				ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1018, 1);
				break;
			}
		}

		return is_true;
	}

	/// <summary>
	/// Shows a looping feel animation 400 units above the guest: guitar for SONG, scare otherwise.
	/// UpdateWaitBar calls it every frame during a buff, so it returns at once when the same effect
	/// is already up, and it is skipped while leaving or talking. Sorting order 10 draws it above
	/// default-ordered renderers.
	/// </summary>
	public void CreateFeelEffect(FEEL_EFFECT_TYPE type)
	{
		if(type == m_CurFeelEffect)
			return;
		if(m_State == CUSTOMER_STATE.GET_OUT || m_State == CUSTOMER_STATE.MENT)
			return;
		DeleteFeelEffect();
		m_CurFeelEffect = type;
		m_FeelEffect = (GameObject)Instantiate(CustomerManager.Instance.m_FeelEffectPrefab);
		SkeletonAnimation ani = m_FeelEffect.GetComponent<SkeletonAnimation>();
		ani.skeleton.SetToSetupPose();
		Vector3 pos = gameObject.transform.position;
		if(type == FEEL_EFFECT_TYPE.SONG)
		{
			pos.y += 400;
			ani.state.SetAnimation(0,"guitar", true);
		}
		else
		{
			pos.y += 400;
			ani.state.SetAnimation(0,"scare", true);
		}
		pos.z -= 1;
		
		m_FeelEffect.transform.localPosition = pos;
		m_FeelEffect.GetComponent<MeshRenderer>().sortingOrder = 10;
	}

	/// <summary>
	/// Clears the type first so CreateFeelEffect can build a new effect; the destroy is skipped if
	/// the object is already gone.
	/// </summary>
	private void DeleteFeelEffect()
	{
		if(m_CurFeelEffect == FEEL_EFFECT_TYPE.NONE)
			return;
		
		m_CurFeelEffect = FEEL_EFFECT_TYPE.NONE;
		if(m_FeelEffect != null)
			Destroy(m_FeelEffect);
	}

	/// <summary>
	/// A pause hides the order by scale and remembers the scale to restore.
	/// </summary>
	public void HideOrderBalloonFromPause()
	{
		if(m_OrderBalloon)
		{
			m_OldScale = m_OrderBalloon.transform.localScale;
			m_OrderBalloon.transform.localScale = new Vector3(0,0,0);
		}
	}

	/// <summary>
	/// In WAIT the balloon returns to full size; otherwise the saved scale is used, so an order
	/// hidden by a ment stays hidden.
	/// </summary>
	public void ShowOrderBalloonFromPause()
	{
		if(m_OrderBalloon)
		{
			if(m_State == CUSTOMER_STATE.WAIT)
				m_OrderBalloon.transform.localScale = new Vector3(1,1,1);
			else
				m_OrderBalloon.transform.localScale = m_OldScale;
		}
	}
}
