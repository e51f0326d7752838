/*
 * Runs three pieces of the world map: an animated shop building with a floating star icon and a
 * daily income countdown, a waste object that plays a touch animation when clicked, and a holder
 * for per-ad-type limit data sent by the server. Both MonoBehaviours poll the mouse in Update.
 * They ignore presses over NGUI, while WorldManager has clicks disabled, or while a popup is open.
 * They then raycast in 2D and count a press and release as a click only if the two points are
 * close. Spine Complete events drive the animation state changes. AdvertisementInfo is filled from
 * JSON and asks the server for fresh data once its reset times pass.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

#region WorldShop

/// <summary>
/// Must be set up with InitWorldShop before use. That call sets the area, the animation and the
/// icon that Update, UpdateTime and the effect methods read.
/// </summary>
public class WorldShop : MonoBehaviour
{
	#region Private Variables

	/// <summary>
	/// NONE holds only until InitWorldShop picks LOCK or WAIT. The current value decides what a
	/// click does and which icon prefab CreateIcon loads.
	/// </summary>
	private enum WORLDSHOP_MOTION { NONE = 0, LOCK, OPEN, WAIT, TOUCH }
	/// <summary>
	/// 1*60*60*24 = 86400 seconds. UpdateTime divides the seconds still remaining by this, so the
	/// bar reads the fraction of a one-day cooldown that is left.
	/// </summary>
	private const float RESTAURANT_COOLTIME = 1 * 60 * 60 * 24;

	private AreaItems				m_Area;
	private Spine.Unity.SkeletonAnimation	m_Ani;
	private WORLDSHOP_MOTION		m_CurMotion	= WORLDSHOP_MOTION.NONE;
	/// <summary>
	/// Child object rebuilt by every CreateIcon call. Update compares it against the raycast hit to
	/// tell an icon click from a building click.
	/// </summary>
	private GameObject				m_Icon;
	/// <summary>
	/// Set on mouse press and compared with the release position to reject drags.
	/// </summary>
	private Vector3					m_ClickPos	= Vector3.zero;

	private UIProgressBar			m_Bar;
	private UILabel					m_labelTime;
	private UISprite				m_sprCoin;
	/// <summary>
	/// Bumped on each UpdateTime tick where the coin shows. Its parity alternates the coin sprite,
	/// which makes it blink once per second.
	/// </summary>
	private int						m_changeFrame;
	/// <summary>
	/// Collects frame time so that UpdateTime runs about once per second, not every frame.
	/// </summary>
	private float					m_Time = 0;
	#endregion

	#region Unity Functions

	void Update()
	{
		// These early returns also skip the timer at the end of the method, so the countdown label
		// stops refreshing while UI is under the cursor, clicks are disabled or a popup is open.
		if (UICamera.Raycast(Input.mousePosition))
		{
			return;
		}

		if (WorldManager.Instance.m_bEnableClick == false)
		{
			return;
		}

		if (PopupUIManager.Instance.IsShowPopup())
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
            m_ClickPos	= Camera.main.WorldToScreenPoint(Input.mousePosition);
		}

		if (Input.GetMouseButtonUp(0))
		{
			// Checked again at release because a popup may have opened between press and release.
			if (PopupUIManager.Instance.IsShowPopup())
			{
				return;		
			}

			Vector3 cPos = Camera.main.WorldToScreenPoint(Input.mousePosition);

            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector2.zero);

            if (hit.collider != null)
            {
				// Icon and building use different drag tolerances. A release 15 units from the
				// press counts for the icon (≤20) but not for the building (≤10).
				float distance = Vector3.Distance(m_ClickPos, cPos);

				if (m_Icon == hit.collider.gameObject && distance <= 20f)
				{
					ClickStarIcon(gameObject);
				}

				// This test is separate from the icon test above. Only the collider that was hit
				// can match, so at most one of the two runs per release.
				if (gameObject == hit.collider.gameObject && distance <= 10f)
				{
					ClickShop();
				}
            }
		}

		m_Time += Time.deltaTime;

		if(1 <= m_Time)
		{
			m_Time = 0f;
			UpdateTime();
		}
	}

	#endregion

	#region General Functions

	/// <summary>
	/// Does nothing while WorldObjectManager has a packet in flight. Otherwise it turns world
	/// clicks off before branching. From WAIT it plays the touch animation, and EndWorldShopMotion
	/// reports the collision once that finishes. A second click during TOUCH adds nothing. LOCK,
	/// OPEN or NONE report the collision at once.
	/// </summary>
	private void ClickShop()
	{			
		if (WorldObjectManager.Instance.m_SendPacket)
		{
			return;
		}

		WorldManager.Instance.m_bEnableClick = false;

        if (m_CurMotion == WORLDSHOP_MOTION.TOUCH)
		{
		}
        else if (m_CurMotion == WORLDSHOP_MOTION.WAIT)
		{
			SetWorldShopMotion(WORLDSHOP_MOTION.TOUCH);
		}
		else
		{
            WorldManager.Instance.CollisionObject(gameObject);
		}
	}

	// 
	// Utils
	// 
	public void InitWorldShop(AreaItems item, int star)
	{		 
		// The star argument picks WAIT for values ≥0 and LOCK otherwise. The stage model then has
		// the last word: a negative star count there forces LOCK. For example, star = 2 with stage
		// stars −1 still ends locked. The icon is built last because CreateIcon reads the chosen
		// motion.
		m_Area			= item;

		// Concatenating the enum gives names like "Shop_A_0002".
		gameObject.name = "Shop_" + item;

		gameObject.transform.localScale = GetShopScale(item);

        m_Ani			= gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// Subscribed before the first SetWorldShopMotion, so the completion of the first animation
		// already reaches the handler.
		m_Ani.state.Complete += EndWorldShopMotion;

		if (star >= 0)
		{
			SetWorldShopMotion(WORLDSHOP_MOTION.WAIT);
		}
		else 
		{
			SetWorldShopMotion(WORLDSHOP_MOTION.LOCK);
		}

		if (ModelManager.Instance.GetStageModel().GetAreaStars(item) < 0)
		{
			SetWorldShopMotion (WORLDSHOP_MOTION.LOCK);	
		}

		CreateIcon();
	}

	/// <summary>
	/// Per-area sprite scale with z kept at 1. A_0015, A_0019 and A_0020 use unequal x and y. Any
	/// area not listed gets 0.75.
	/// </summary>
	private Vector3 GetShopScale(AreaItems item)
	{
		Vector3 scale = Vector3.zero;

		switch(item)
		{
		case AreaItems.A_0002:
			scale = new Vector3(0.65f, 0.65f, 1f);
			break;
		case AreaItems.A_0003:
			scale = new Vector3(0.6f, 0.6f, 1f);
			break;
		case AreaItems.A_0004:
			scale = new Vector3(0.7f, 0.7f, 1f);
			break;
		case AreaItems.A_0005:
			scale = new Vector3(0.7f, 0.7f, 1f);
			break;
		case AreaItems.A_0006:
			scale = new Vector3(0.72f, 0.72f, 1f);
			break;
		case AreaItems.A_0013:
			scale = new Vector3(0.65f, 0.65f, 1f);
			break;
		case AreaItems.A_0014:
			scale = new Vector3(0.65f, 0.65f, 1f);
			break;
		case AreaItems.A_0015:
			scale = new Vector3(0.73f, 0.77f, 1f);
			break;
		case AreaItems.A_0016:
			scale = new Vector3(0.82f, 0.82f, 1f);
			break;
		case AreaItems.A_0017:
			scale = new Vector3(0.8f, 0.8f, 1f);
			break;
		case AreaItems.A_0018:
			scale = new Vector3(0.84f, 0.84f, 1f);
			break;
		case AreaItems.A_0019:
			scale = new Vector3(0.9f, 0.88f, 1f);
			break;
		case AreaItems.A_0020:
			scale = new Vector3(0.88f, 0.8f, 1f);
			break;
		case AreaItems.A_0021:
			scale = new Vector3(1f, 1f, 1f);
			break;
		default:
			scale = new Vector3(0.75f, 0.75f, 1f);
			break;
		}

		return scale;
	}

	private void SetWorldShopMotion(WORLDSHOP_MOTION motion)
	{
		// Clearing track 0 first drops the old animation so the new one starts at once rather than
		// blending or queueing. LOCK and WAIT loop, while OPEN and TOUCH play once.
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case WORLDSHOP_MOTION.LOCK:
				m_Ani.state.SetAnimation(0, "0_lock", true);
				break;
			case WORLDSHOP_MOTION.OPEN:
				m_Ani.state.SetAnimation(0, "1_open", false);
				break;
			case WORLDSHOP_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "2_wait_0", true);
				break;
			case WORLDSHOP_MOTION.TOUCH:
				m_Ani.state.SetAnimation(0, "2_wait_1", false);
				break;
		}
	}

	/// <summary>
	/// Moves to WAIT and rebuilds the icon, so the lock prefab gives way to the world's star prefab
	/// with its timer.
	/// </summary>
	public void BuyShop()
	{
		SetWorldShopMotion(WORLDSHOP_MOTION.WAIT);
		CreateIcon();			
	}

	/// <summary>
	/// Spine raises Complete at the end of every loop as well, so looping LOCK and WAIT also land
	/// here. Only a finished TOUCH acts: it reports the collision and returns to the idle loop.
	/// </summary>
	private void EndWorldShopMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case WORLDSHOP_MOTION.TOUCH:
			{
				WorldManager.Instance.CollisionObject(gameObject);
				SetWorldShopMotion(WORLDSHOP_MOTION.WAIT);
			}
			break;
		}
	}

	/// <summary>
	/// Always destroys the previous icon first, so only one icon stays attached. The prefab is
	/// chosen by lock state and current world and placed at the per-area star offset. Unlocked
	/// icons get a full bar, a cached time label, a grade sprite and a coin sprite. Locked icons
	/// only show the theme index. UpdateTime at the end fills the label at once instead of waiting
	/// up to a second.
	/// </summary>
	private void CreateIcon()
	{
		if (m_Icon != null)
		{
			Destroy(m_Icon);
			m_Icon = null;
		}

		GameObject prefab = null;

		if (m_CurMotion == WORLDSHOP_MOTION.LOCK)
		{
			prefab = Resources.Load("Prefabs/WorldObject/WorldLock") as GameObject;
		}
		else
		{
			if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
			{
				prefab = Resources.Load("Prefabs/WorldObject/FirstWorldStar") as GameObject;
			}
			else
			{
				prefab = Resources.Load("Prefabs/WorldObject/SecondWorldStar") as GameObject;
			}
		}

		m_Icon = Instantiate(prefab) as GameObject;
		m_Icon.transform.parent = gameObject.transform;
		m_Icon.transform.localPosition = WorldObjectManager.Instance.GetWorldStarPos(m_Area);
		m_Icon.name = "StarIcon";
		
		if (m_CurMotion != WORLDSHOP_MOTION.LOCK)
		{
			m_Bar			= m_Icon.GetComponentInChildren<UIProgressBar>();
			
			if(m_Bar != null)
			{
				m_Bar.value		= 1f;
			}

			m_labelTime		= m_Icon.GetComponentInChildren<UILabel>();

			List<AreaItems> areaList = new List<AreaItems>();
			areaList.Add(m_Area);
			// The open star count of this single area selects the sales group whose Grade names
			// the star sprite.
			int star = GameExtern.Instance.GetThemeOpenStar(areaList);
			AreaStructReward reward = JsonParse.Instance.GetItemInfo(m_Area).GetSalesGroup(star);

			{
				UISprite[] sprs = m_Icon.GetComponentsInChildren<UISprite>();

				foreach(UISprite spr in sprs)
				{
                    if (spr.name.Equals("Icon")) // is star level icon?
					{
						// With no sales group for the current star count, the grade icon is hidden
						// rather than showing a made-up name.
						if (reward == null)
						{
							spr.enabled = false;
						}
						else
						{
							spr.spriteName = "world_star_" + reward.Grade;
						}
					}

                    if (spr.name.Equals("FullCoin"))
					{
						// Kept for UpdateTime, which shows and blinks this sprite when income can
						// be collected.
						m_sprCoin = spr;
					}
				}
			}
		}
		else
		{
			UILabel shopIndex = m_Icon.GetComponentInChildren<UILabel>();
			shopIndex.text =  GameExtern.Instance.GetThemeIndex (m_Area).ToString();		
		}

		UpdateTime();
	}

	/// <summary>
	/// Locked areas ignore icon clicks. A DateTime with zero ticks means no next collection time is
	/// stored. In that case income is sent once the open stars reach the first auto-sales
	/// requirement; otherwise the shop popup opens. With a stored time, any remaining seconds open
	/// the popup, and an expired time sends income.
	/// </summary>
	private void ClickStarIcon(GameObject obj)
	{
		if(ModelManager.Instance.GetStageModel().GetAreaStars(m_Area) < 0)
		{
			return;
		}
		
		int starIndex			= JsonParse.Instance.GetItemInfo(m_Area).AutoSales1.RequireStars;
		System.DateTime time	= ModelManager.Instance.GetUserData().GetNextRestaurantTime(m_Area);
		List<AreaItems> themeList = new List<AreaItems>();
		themeList.Add(m_Area);
		if (time.Ticks == 0)
		{
            int starCount = GameExtern.Instance.GetThemeOpenStar(themeList);

			if (starCount >= starIndex)
			{
				SendIncomePacket(m_Area);
			}
			else
			{
				ClickShop (); // 해금 조건이 충족되지 않았으므로 팝업창 띄우기
			}
		}
		else if (Extern.GetRemainderTimeFromSecond(time) > 0)
		{
			ClickShop (); // 보상을 받지 못하는 상태이므로 팝업창 띄우기
		}
		else
		{
			// 보상 가능 상태
			SendIncomePacket(m_Area);
		}
	}

	/// <summary>
	/// Only the first world collects here, and the second world opens the shop instead. In the
	/// first world it stops while buttons are blocked or world clicks are off. With the ads module
	/// on, an ad bonus popup chooses the path: None sends the income packet at once, and Bonus
	/// plays a rewarded ad first. Both paths close the popup after the packet's callback.
	/// </summary>
	private void SendIncomePacket(AreaItems area)
	{
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			if(PopupUIManager.Instance.CanNotClickButton())
			{
				return;
			}

			if(WorldManager.Instance.m_bEnableClick == false)
			{
				return;
			}		

			if(GameSetting.Instance.CheckAdsModule())
			{
				// An open ad popup blocks a second one, so repeated clicks don't stack popups.
				if(SingletonObject<AdsBonusPopup>.HasInstance())
				{
					return;
				}
				
				SingletonObject<AdsBonusPopup>.Instance.Init(area, (result) =>
				{
					switch(result)
					{
						case AdsBonusPopup.AdsIncomeType.None:
						{
		                    WorldObjectManager.Instance.SendDailyInComePacket(area, () =>
		                    {
		                    	if(SingletonObject<AdsBonusPopup>.HasInstance())
		                    	{
		                    		SingletonObject<AdsBonusPopup>.Instance.Close();
		                    	}
		                	});
						}
						break;
						
						case AdsBonusPopup.AdsIncomeType.Bonus:
						{
							CompensationAdsType compensationType = JsonParse.Instance.GetItemInfo(area).AdvertiseID;
							
							if(compensationType != CompensationAdsType.NONE)
                            {
								// The first callback takes the reward node and does nothing with
								// it. The income packet is sent only from the second callback.
								UnityAdsManager.Instance.ShowRewardedAdForCompensation(JsonParse.Instance.GetItemInfo(area).AdvertiseID, (node) =>
			                    {
			                        
			                    },() => 
			                    {               
			                        WorldObjectManager.Instance.SendDailyInComePacket(area, () =>
			                        {
			                        	if(SingletonObject<AdsBonusPopup>.HasInstance())
			                        	{
			                        	    SingletonObject<AdsBonusPopup>.Instance.Close();
			                        	}
			                        });
			                    });            
							}
						}
						break;
					}
				});
			}
			else 
			{
                // Without the ads module the packet goes out with no completion callback.
                WorldObjectManager.Instance.SendDailyInComePacket(area, null);
			}
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			this.ClickShop ();
		}
	}

    /// <summary>
    /// Runs from Update about once a second and from CreateIcon. It returns at once for locked
    /// icons, which never cache a label. Zero ticks means no stored time: the label is blank and
    /// the coin blinks once the theme's stars reach the requirement. Otherwise the label shows the
    /// countdown, the bar drains, and the coin blinks once the time has passed.
    /// </summary>
    void UpdateTime()
	{
		if (m_labelTime == null)
		{
			return;
		}

		System.DateTime remainderTime = ModelManager.Instance.GetUserData().GetNextRestaurantTime (m_Area);
		int needStar = JsonParse.Instance.GetItemInfo (m_Area).AutoSales1.RequireStars;

        if (remainderTime.Ticks == 0)
		{
			m_labelTime.text = string.Empty;

			m_sprCoin.enabled = false;

			int star = GameExtern.Instance.GetThemeStar (m_Area);

			if(star >= needStar) 
			{
				m_sprCoin.enabled = true;

				// Pre-increment then parity check: successive ticks alternate between sprites 3
				// and 4.
				if((++m_changeFrame) % 2 == 0)
				{
					m_sprCoin.spriteName = "world_ui_3";
				}
				else
				{
					m_sprCoin.spriteName = "world_ui_4";
				}
			}
			return;
		}
		else
		{
            m_labelTime.text		= Extern.GetRemainderTimeFromString(remainderTime);
            // Example: 21600 seconds (six hours) left gives 21600 / 86400 = 0.25. After the time
            // passes the value goes negative.
            m_Bar.value				= (float)(remainderTime - Extern.GetCurTime()).TotalSeconds / RESTAURANT_COOLTIME;


            if (Extern.GetRemainderTimeFromSecond(remainderTime) > 0)
			{
				m_sprCoin.enabled = false;
			}
			else
			{
				m_sprCoin.enabled = true;
				
				if((++m_changeFrame) % 2 == 0)
				{
					m_sprCoin.spriteName = "world_ui_3";
				}
				else
				{
					m_sprCoin.spriteName = "world_ui_4";
				}

				m_labelTime.text	= string.Empty;
			}
		}
	}

	/// <summary>
	/// Plays the sound and floating coin text, then spawns an effect at the icon. Its star
	/// animation is named by the sales-group grade for the theme's current stars. The listed areas
	/// turn it 180° about the Y axis. The effect removes itself after three seconds.
	/// </summary>
	public void CreateInComeEffect(int coin)
	{
		Sound.Play (SND.REST_GET_MONEY_SND);
		CoinEffect (coin);

		int star				= GameExtern.Instance.GetThemeStar(m_Area);
		AreaStructReward reward = JsonParse.Instance.GetItemInfo(m_Area).GetSalesGroup(star);


		GameObject eff	= Instantiate(Resources.Load("Prefabs/Effect/ComeInEffect")) as GameObject;
		eff.transform.position			= m_Icon.transform.position;

		switch(m_Area)
		{
		case AreaItems.A_0001:
		case AreaItems.A_0002:
		case AreaItems.A_0004:
		case AreaItems.A_0006:
		case AreaItems.A_0007:
		case AreaItems.A_0009:
		case AreaItems.A_0010:
			eff.transform.localRotation		= Quaternion.Euler(0, 180, 0);
			break;
		}

		Spine.Unity.SkeletonAnimation ani	= eff.GetComponent<Spine.Unity.SkeletonAnimation>();
		// Resets the skeleton before the grade animation so it starts from the setup pose.
		ani.skeleton.SetToSetupPose();
		ani.state.SetAnimation(0, "star_" + reward.Grade, true);

		Destroy(eff, 3f);
	}

	/// <summary>
	/// Spawns "+amount" text 50 units left of the icon and 10 nearer in z. It rises 100 units while
	/// fading out over one second and is destroyed when the tween ends.
	/// </summary>
	void CoinEffect(int coin)
	{
		Vector3 ePos					= m_Icon.transform.position;
		ePos.x							-= 50;
		ePos.z							-= 10;

		GameObject obj					= Instantiate(Resources.Load("Prefabs/Effect/GetCoinEffect")) as GameObject;
		obj.transform.position			= ePos;

		UILabel coinLabel				= obj.GetComponentInChildren<UILabel>();
		coinLabel.text					= "+" + Extern.GetByTheThousands(coin);

		TweenPosition tPos				= obj.AddComponent<TweenPosition>();
		tPos.from 						= ePos;
		// Vector3 is a value type, so from keeps the start point and only to gets the raised y.
		ePos.y							+= 100;
		tPos.to							= ePos;
		tPos.duration					= 1;
		tPos.method						= UITweener.Method.Linear;

		TweenAlpha tAlpha				= obj.AddComponent<TweenAlpha>();
		tAlpha.from						= 1;
		tAlpha.to						= 0;
		tAlpha.duration					= 1;
		tAlpha.method					= UITweener.Method.Linear;

		Destroy	(obj , tPos.duration);
	}

	#endregion
}

#endregion

#region WorldWaste

/// <summary>
/// Must be set up with InitWorldWaste before clicks or animation events arrive. It has no server
/// side. A click only queues the touch animation, and then the object goes back to its idle cycle.
/// </summary>
public class WorldWaste : MonoBehaviour
{
	#region Private Variables

	enum WORLD_WASTE_MOTION { NONE = 0, WAIT, TOUCH}

	private Spine.Unity.SkeletonAnimation		m_Ani;
	private WORLD_WASTE_MOTION					m_CurMotion = WORLD_WASTE_MOTION.NONE;
	/// <summary>
	/// Set when a touch is queued behind the current wait. The next Complete event ends that wait
	/// and must not cancel the touch.
	/// </summary>
	private bool								m_bTouchQueued = false;
	private Vector3								m_ClickPos	= Vector3.zero;

	#endregion
	
	#region Unity Functions

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
		{
			return;
		}

		if (WorldManager.Instance.m_bEnableClick == false)
		{
			return;
		}

		if (PopupUIManager.Instance.IsShowPopup())
		{
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
            m_ClickPos	= Camera.main.WorldToScreenPoint(Input.mousePosition);
		}

		if (Input.GetMouseButtonUp(0))
		{
			Vector3 cPos = Camera.main.WorldToScreenPoint(Input.mousePosition);

            Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(worldPos, Vector2.zero);

			// Only this object's own collider counts, with a single 20-unit drag tolerance.
			if (hit.collider != null && gameObject == hit.collider.gameObject)
			{
				float distance = Vector3.Distance(m_ClickPos, cPos);

				if (distance <= 20f)
				{
					ClickWorldWaste();
				}
			}
		}
	}

	#endregion

	#region General Functions

	public void InitWorldWaste()
	{
		// Placed at a fixed world position, whatever the scene put there.
		gameObject.transform.position		= new Vector3(1886f, -312f, -5f);
		m_Ani					= gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete	+= EndWorldWasteMotion;

		SetWorldWasteMotion(WORLD_WASTE_MOTION.WAIT);
	}

	/// <summary>
	/// WAIT resets the pose and plays once without looping. EndWorldWasteMotion restarts it on each
	/// completion, which makes a manual loop. TOUCH appends its animation after the current one
	/// with no delay instead of cutting it off.
	/// </summary>
	private void SetWorldWasteMotion(WORLD_WASTE_MOTION motion)
	{
		m_CurMotion = motion;

		switch(m_CurMotion)
		{
			case WORLD_WASTE_MOTION.WAIT:
				m_Ani.skeleton.SetToSetupPose();
				m_Ani.state.SetAnimation(0, "waste_wait", false);
				break;
			case WORLD_WASTE_MOTION.TOUCH:
				m_Ani.state.AddAnimation(0, "waste_touch", false, 0);
				m_bTouchQueued = true;
				break;
		}
	}

	/// <summary>
	/// A finished WAIT restarts itself. For TOUCH the first completion belongs to the wait being
	/// ended and is skipped via the flag. The second completion ends the touch and returns to WAIT.
	/// </summary>
	private void EndWorldWasteMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
			case WORLD_WASTE_MOTION.WAIT:
				SetWorldWasteMotion(WORLD_WASTE_MOTION.WAIT);
				break;
			case WORLD_WASTE_MOTION.TOUCH:
				// The first completion ends the wait cycle before the queued touch; let the touch play.
				if (m_bTouchQueued)
				{
					m_bTouchQueued = false;
					break;
				}
				SetWorldWasteMotion(WORLD_WASTE_MOTION.WAIT);
				break;
		}
	}

	private void ClickWorldWaste()
	{
		// Touches are ignored while the tutorial runs.
		if (UITutorialManager.Instance.m_IsTutorial)
		{
			return;
		}
		
		SetWorldWasteMotion(WORLD_WASTE_MOTION.TOUCH);
	}

	#endregion
}

#endregion

#region AdvertisementInfo

/// <summary>
/// 광고 정보
/// </summary>
public class AdvertisementInfo
{
    // 남아있는 광고 횟수 정보
    Dictionary<CompensationAdsType, AdvertisementDataForDay> m_dicDataDay = new Dictionary<CompensationAdsType, AdvertisementDataForDay>();

    // 남아있는 자유 광고 횟수 정보
    Dictionary<CompensationAdsType, AdvertisementDataForFree> m_dicDataFree = new Dictionary<CompensationAdsType, AdvertisementDataForFree>();

    // 하루 제한이 초기화되는 시간
    DateTime m_resetTimeForDay = new DateTime();

    // 자유 광고 제한이 초기화되는 시간
    DateTime m_resetTimeForFree = new DateTime();

    /// <summary>
    /// Blocks duplicate ad-info requests. RecvAdvertisementInfo clears it, whatever the error
    /// value.
    /// </summary>
    bool m_bSendData = false;

    // 남은 시간 확인하여 광고 정보 보낼 타이밍 체크하기 위한 Gap
    float m_fNowCheckGap = 0;


    /// <summary>
    /// A null node or a section that isn't a JSON object leaves the stored data as it is. A valid
    /// section clears its map, adds one entry per enum name present as an object, then parses that
    /// section's "resettime". DateTime.Parse throws if that value isn't a date.
    /// </summary>
    public void SetAdvertisementInfo(SimpleJSON.JSONNode node)
    {
        if (node == null)
            return;

        // 남아있는 광고 횟수 정보
        if(node["days"].GetType().Name == "JSONClass")
        {
            m_dicDataDay.Clear();

            foreach(CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
            {
                if(node["days"][type.ToString()].GetType().Name == "JSONClass")
                {
                    if(!m_dicDataDay.ContainsKey(type))
                    {
                        AdvertisementDataForDay data = new AdvertisementDataForDay(node["days"][type.ToString()]);

                        m_dicDataDay[type] = data;
                    }
                }
            }

            m_resetTimeForDay   = DateTime.Parse(node["days"]["resettime"].Value);
        }

        // 남아있는 자유 광고 횟수 정보
        if(node["free"].GetType().Name == "JSONClass")
        {
            m_dicDataFree.Clear();

            foreach (CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
            {
                if (node["free"][type.ToString()].GetType().Name == "JSONClass")
                {
                    if (!m_dicDataFree.ContainsKey(type))
                    {
                        AdvertisementDataForFree data = new AdvertisementDataForFree(node["free"][type.ToString()]);

                        m_dicDataFree[type] = data;
                    }
                }
            }

            m_resetTimeForFree = DateTime.Parse(node["free"]["resettime"].Value);
        }
    }


    // 1분마다 하루 제한 또는 자유 광고 제한의 초기화 시간이 지났는지 확인하여 데이터 새로 받도록 체크
	public void CheckRefreshData()
    {
		// Counts real frame time, so the check runs about once every 60 seconds whatever the frame
		// rate.
		m_fNowCheckGap += Time.deltaTime;
        if(m_fNowCheckGap >= 60)
        {
			m_fNowCheckGap = 0;

            if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD || GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
            {
                // Passing either reset time is enough to ask for fresh data.
                if (Extern.GetCurTime() > m_resetTimeForDay || Extern.GetCurTime() > m_resetTimeForFree)
                    SendAdvertisementInfo();
            }
        }
    }

    /// <summary>
    /// Builds a Request with the session key and queues it on VirtualServer. The flag stays set
    /// until the response callback runs.
    /// </summary>
    public void SendAdvertisementInfo()
    {
        if (m_bSendData)
            return;

        m_bSendData = true;

        GameObject obj = new GameObject("Request");

        Request req = obj.AddComponent<Request>();

        req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        req.DoneFun = RecvAdvertisementInfo;
        req.m_nCmd = Cmds.ADVERTISEMENT_INFO;

        VirtualServer.Instance.PushPacket(req);
    }

    /// <summary>
    /// Only releases the send guard. The response node and error are not read here.
    /// </summary>
    void RecvAdvertisementInfo(SimpleJSON.JSONNode node, Errors error)
    {
        m_bSendData = false;
    }

    /// <summary>
    /// Returns null for types the last SetAdvertisementInfo didn't include.
    /// </summary>
    public AdvertisementDataForDay GetAdvertisementDataForDay(CompensationAdsType type)
    {
        if(m_dicDataDay.ContainsKey(type))
        {
            return m_dicDataDay[type];
        }

        return null;
    }

    public AdvertisementDataForFree GetAdvertisementDataForFree(CompensationAdsType type)
    {
        if (m_dicDataFree.ContainsKey(type))
        {
            return m_dicDataFree[type];
        }

        return null;
    }


    public DateTime GetResetTimeForDay()
    {
        return m_resetTimeForDay;
    }

    public DateTime GetResetTimeForFree()
    {
        return m_resetTimeForFree;
    }


    /// <summary>
    /// Updates only types already stored: new types in the node are ignored and the reset times
    /// stay the same. Day entries are refreshed in place, while free entries are replaced by new
    /// objects. A caller holding an old free entry therefore keeps seeing stale values.
    /// </summary>
    public void ChangeAdvertisementInfo(SimpleJSON.JSONNode node)
    {
        if (node == null)
            return;

        // 남아있는 광고 횟수 정보
        if (node["days"].GetType().Name == "JSONClass")
        {
            foreach (CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
            {
                if (node["days"][type.ToString()].GetType().Name == "JSONClass")
                {
                    if (m_dicDataDay.ContainsKey(type))
                    {
                        m_dicDataDay[type].RefreshAdvertisementDataForDay(node["days"][type.ToString()]);
                    }
                }
            }
        }

        // 남아있는 자유 광고 횟수 정보
        if (node["free"].GetType().Name == "JSONClass")
        {
            foreach (CompensationAdsType type in Enum.GetValues(typeof(CompensationAdsType)))
            {
                if (node["free"][type.ToString()].GetType().Name == "JSONClass")
                {
                    if (m_dicDataFree.ContainsKey(type))
                    {
                        AdvertisementDataForFree data = new AdvertisementDataForFree(node["free"][type.ToString()]);

                        m_dicDataFree[type] = data;
                    }
                }
            }
        }
    }
}

#endregion
