/*
 * Runs a popup where the player spends coins, or uses an ad slot, on a server request, then plays
 * a Spine character animation that reveals the reward. Init builds the UI prefab and then the
 * character, wires the button callbacks, and may add an ad button. A click reaches
 * SendLoolooPacket, whose response handler RecvLoolooPacket picks a reward and starts the TAKE
 * motion. The Spine Complete callback EndLoolooMotion then chains the motions: TAKE leads to a
 * reward or empty clip. A reward clip ends in a money effect and, one second later, DoneEffect,
 * which either plays the heart box sequence or restores the buttons through SetData. m_EnbleClick
 * blocks new requests and closing while a sequence runs.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Spine.Unity;
using Spine;

public class LoolooPopup : MonoBehaviour {
	
	/// <summary>
	/// Coin cost of one paid attempt; compared with the user's Coin in ClickFishBtn and
	/// UpdatePriceColor, and shown formatted in the FishCost label.
	/// </summary>
	private const int		FISH_PRICE		=	10000;

	/// <summary>
	/// Filled lazily by Instance and cleared in OnDestroy, so the next access after Release finds
	/// or creates a fresh component.
	/// </summary>
	private static LoolooPopup _instance = null;

	/// <summary>
	/// EndLoolooMotion reads the current value to decide which motion follows when a clip
	/// completes.
	/// </summary>
	enum LOOLOO_MOTION
	{
		NONE = 0,
		TAKE,
		GET_GEM,
		GET_TICKET,
		GET_TIARA,
		GET_HEART,
		IDLE_0,
		IDLE_1,
		GET_EMPYT_0,
		GET_EMPYT_1,
		GET_EMPYT_2,
	};

	/// <summary>
	/// Set from the server response; EMPTY is the default when no add_* field is positive.
	/// </summary>
	enum LOOLOO_REWARD
	{
		NONE = 0,
		EMPTY,
		GEM,
		TICKET,
		TIARA,
		HEART,
	}

	
	/// <summary>
	/// Returns the scene's existing component, or creates a new GameObject carrying one; Init must
	/// still be called to build the UI.
	/// </summary>
	public static LoolooPopup Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType (typeof(LoolooPopup)) as LoolooPopup;
			
				if (!_instance) {
					GameObject container = new GameObject("LoolooPopup");
					_instance = container.AddComponent (typeof(LoolooPopup)) as LoolooPopup;
				}
			}
			
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if(_instance == null)
		{
			return false;
		}

		return true;
	}

	private void OnDestroy () {
		_instance = null;
		
		objPrefab = null;
		objLooloo = null;
	}
	
	private GameObject 		objPrefab;
	private GameObject 		objLooloo;
	private UIPanel			_UIPanel;

	/// <summary>
	/// Current heart box stage, read by EndHeartBoxMotion to step START, PLAY, COMPLETE, WAIT.
	/// </summary>
	private HEART_BOX_MOTION			m_CurBoxMotion;
	private SkeletonAnimation			m_HeartBoxAni;
	
	private UIProgressBar				m_HeartBar;
	private UILabel						m_labelHeartPoint;
	/// <summary>
	/// Gem count from box_gem; a positive value makes DoneEffect play the heart box sequence, and
	/// SetData resets it to 0.
	/// </summary>
	private int							m_GetBoxGem;

	private LOOLOO_MOTION				m_CurMotion;
	private SkeletonAnimation			m_Ani;
	private LOOLOO_REWARD				m_Reward;

	private	UIButton					m_FishBtn;
	private UIButton					m_ExitBtn;
	/// <summary>
	/// False from the moment a request is sent until the buttons are restored; SendLoolooPacket and
	/// ClickClose both check it.
	/// </summary>
	private bool						m_EnbleClick			=	true;
	private AdsViewCtrl					m_adsBtn			=	null;

	private UILabel						m_labelFishPrice;
	private int							m_GetCount;
	/// <summary>
	/// Price of the current attempt, 0 for a free one; only positive values are logged as coin use.
	/// </summary>
	private int							m_UsePrice;

	public void Init()
	{
		WorldMenuUI.Instance.IsShow (false);
		PopupUIManager.Instance.AddPopup (gameObject);

		// CreatePopup must run first, because CreateLooloo parents the character to objPrefab and
		// sorts it against _UIPanel.
		CreatePopup ();
		CreateLooloo ();

		// With ads on, the ad button sits at x 250 and the fish button moves to x -250 so both fit
		// on the same row; ad clicks go to ClickFishBtnForAds.
		if(GameSetting.Instance.CheckAdsModule())
		{
			UIPanel panel = objPrefab.transform.Find ("Panel").gameObject.GetComponent<UIPanel> ();
			// Sorting order and depth one above the panel so the button draws over it.
			AdsViewCtrl ADScript = AdsViewCtrl.CreateClass( panel.transform,panel.sortingOrder+1,panel.depth+1,3);
			ADScript.transform.localPosition	=	new Vector3( 250f,-442f);
			ADScript.InitData(CompensationAdsType.AD_1003,ClickFishBtnForAds);
			
			if (m_FishBtn != null)
			{
				m_FishBtn.transform.localPosition	=	new Vector3( -250f,-442f);
			}
			
			m_adsBtn	=	ADScript;
		}

		Sound.Play (SND.MAIL_SND);
		GameAnalyticsManager.Instance.GAPopupLog ("12.cat looloo page show");
	}

	void CreateLooloo()
	{
		GameObject	loobject		= MyAssetBundle.LoadPrefab("secondworld","Looloo_Prefab");
		MyAssetBundle.ChangeShader( loobject );

		objLooloo 					= Instantiate( loobject ) as GameObject;
		// Parented to the popup so it is positioned with it; the layer is copied so the same
		// camera renders it.
		objLooloo.transform.parent 	= objPrefab.transform;
		objLooloo.layer				= objPrefab.layer;

		objLooloo.transform.localScale		=	new Vector3 (1.0f, 1.0f, 1.0f);
		objLooloo.transform.localPosition	=	new Vector3 (0f, -307f, 0f);

		m_Ani				=	objLooloo.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.gameObject.layer = objPrefab.layer;

		// One above the panel's sorting order so the skeleton draws over the UI.
		objLooloo.GetComponent<MeshRenderer> ().sortingOrder	=	_UIPanel.sortingOrder + 1;

		// Every completed clip calls EndLoolooMotion, which drives the whole motion chain; clips
		// are played without looping.
		m_Ani.state.Complete				+=	EndLoolooMotion;

		SetLoolooMotion( LOOLOO_MOTION.IDLE_1 );
	}

	/// <summary>
	/// Records the motion, clears track 0 and resets the skeleton to its setup pose so nothing from
	/// the previous clip carries over, then plays the matching clip once and schedules its sound
	/// with Invoke; NONE plays nothing.
	/// </summary>
	void SetLoolooMotion( LOOLOO_MOTION motion )
	{
		m_CurMotion			=	motion;

		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();
		switch( m_CurMotion )
		{
		case LOOLOO_MOTION.GET_EMPYT_0:
			Invoke("PlaySoundFail",3.0f);
			m_Ani.state.SetAnimation( 0 , "bad1" , false );
			break;
		case LOOLOO_MOTION.GET_EMPYT_1:
			Invoke("PlaySoundFail",3.0f);
			m_Ani.state.SetAnimation( 0 , "bad2" , false );
			break;
		case LOOLOO_MOTION.GET_EMPYT_2:
			Invoke("PlaySoundFail",3.0f);
			m_Ani.state.SetAnimation( 0 , "bad3" , false );
			break;
		case LOOLOO_MOTION.TAKE:
			Sound.Play(SND.DOG_FEED_SND);
			// The feed sound plays at once; PlaySoundRun follows 2.5 s later and itself queues
			// PlaySoundHouse 0.5 s after that, 3.0 s in total.
			Invoke("PlaySoundRun",2.5f);
			m_Ani.state.SetAnimation( 0 , "take" , false );
			break;
		case LOOLOO_MOTION.GET_TICKET:
			Invoke("PlaySoundSuccess",4.3f);
			m_Ani.state.SetAnimation( 0 , "ticket" , false );
			break;
		case LOOLOO_MOTION.GET_GEM:
			Invoke("PlaySoundSuccess",4.3f);
			m_Ani.state.SetAnimation( 0 , "gem" , false );
			break;
		case LOOLOO_MOTION.GET_TIARA:
			Invoke("PlaySoundSuccess",4.3f);
			m_Ani.state.SetAnimation( 0 , "tiara" , false );
			break;
		case LOOLOO_MOTION.GET_HEART:
			Invoke("PlaySoundHeart",4.3f);
			m_Ani.state.SetAnimation( 0 , "heart" , false );
			break;
		case LOOLOO_MOTION.IDLE_0:
			m_Ani.state.SetAnimation( 0 , "idle" , false );
			break;
		case LOOLOO_MOTION.IDLE_1:
			m_Ani.state.SetAnimation( 0 , "idle2" , false );
			break;
		}
	}
	
	void PlaySoundHeart()
	{
		Sound.Play (SND.LULU_HEART_SND);
	}

	void PlaySoundSuccess()
	{
		Sound.Play (SND.DOG_GOOD_SND);
	}

	void PlaySoundFail()
	{
		Sound.Play (SND.DOG_FAIL_SND);
	}

	void PlaySoundRun()
	{
		Sound.Play (SND.LULU_RUN_SND);
		Invoke ("PlaySoundHouse", 0.5f);
	}

	void PlaySoundHouse()
	{
		// Slowed to 0.8 speed only when Sound.Play returns an instance.
		Sound		tSound = Sound.Play (SND.LULU_HOUSE_SND);

		if (tSound) {
			tSound.Speed (0.8f);
		}
	}

	/// <summary>
	/// The idle pair loops by itself: IDLE_1 always falls back to IDLE_0, and IDLE_0 repeats when
	/// rnd is 0 to 69 (70 of 100 values) and switches to IDLE_1 otherwise.
	/// </summary>
	void EndLoolooMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch( m_CurMotion )
		{
		case LOOLOO_MOTION.IDLE_1:
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			break;
		case LOOLOO_MOTION.IDLE_0:
			int			rnd = Random.Range (0, 100);
			
			if (rnd < 70) {
				SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			} else {
				SetLoolooMotion( LOOLOO_MOTION.IDLE_1 );
			}
			break;
		case LOOLOO_MOTION.TAKE:
			switch( m_Reward )
			{
			case LOOLOO_REWARD.EMPTY:
				// The integer overload excludes the upper bound, so 0, 1 and 2 are the only
				// results, each equally likely.
				switch( Random.Range(0,3) )
				{
				case 0:
					SetLoolooMotion( LOOLOO_MOTION.GET_EMPYT_0 );
					break;
				case 1:
					SetLoolooMotion( LOOLOO_MOTION.GET_EMPYT_1 );
					break;
				case 2:
					SetLoolooMotion( LOOLOO_MOTION.GET_EMPYT_2 );
					break;
				}
				break;
			case LOOLOO_REWARD.GEM:
				SetLoolooMotion( LOOLOO_MOTION.GET_GEM );
				break;
			case LOOLOO_REWARD.TICKET:
				SetLoolooMotion( LOOLOO_MOTION.GET_TICKET );
				break;
			case LOOLOO_REWARD.TIARA:
				SetLoolooMotion( LOOLOO_MOTION.GET_TIARA );
				break;
			case LOOLOO_REWARD.HEART:
				SetLoolooMotion( LOOLOO_MOTION.GET_HEART );
				break;
			}
			break;
		// An empty result spawns no money effect and restores buttons and input here directly, so
		// this path skips DoneEffect and its heart box check.
		case LOOLOO_MOTION.GET_EMPYT_0:
		case LOOLOO_MOTION.GET_EMPYT_1:
		case LOOLOO_MOTION.GET_EMPYT_2:	
			if (m_adsBtn != null)
			{
				m_adsBtn.gameObject.SetActive(true);
			}
			
			m_FishBtn.gameObject.SetActive (true);
			m_ExitBtn.gameObject.SetActive (true);
			m_EnbleClick					=	true;
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			
			UpdatePriceColor ();
			UserMoneyUI.Instance.EnableButton(true);
			break;
		case LOOLOO_MOTION.GET_TICKET:
			// Each reward case spawns the money effect for m_GetCount at a fixed position, returns
			// to idle, and calls DoneEffect one second later.
			GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Ticket,m_GetCount,new Vector3( -173f,-150f,0.0f),null);
			Invoke("DoneEffect",1.0f);
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			break;
		case LOOLOO_MOTION.GET_GEM:
			GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Gem,m_GetCount,new Vector3( -173f,-150f,0.0f),null);
			Invoke("DoneEffect",1.0f);
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			break;
		case LOOLOO_MOTION.GET_TIARA:
			GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Tiara,m_GetCount,new Vector3( -173f,-150f,0.0f),null);
			Invoke("DoneEffect",1.0f);
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			break;
		case LOOLOO_MOTION.GET_HEART:
			GameExtern.Instance.CreateInGameMoneyEffect( MoneyTypes.Heart,m_GetCount,new Vector3( -173f,-150f,0.0f),null);
			Invoke("DoneEffect",1.0f);
			SetLoolooMotion( LOOLOO_MOTION.IDLE_0 );
			break;
		}
	}

	/// <summary>
	/// Instantiates the prefab from Resources under UI Root and finds its buttons and labels by
	/// child name; a name that is not found leaves its field null.
	/// </summary>
	void CreatePopup()
	{
		GameObject	mainObj			=	GameObject.Find ("Main Camera");

		objPrefab = Instantiate(Resources.Load ("Over100/WorldUI/LoolooPopup")) as GameObject;
		
		GameObject 	uiRootObj						= GameObject.Find("UI Root");
		objPrefab.transform.parent					= uiRootObj.transform; 
		objPrefab.transform.localScale				= new Vector3(1f,1f,1f);

		_UIPanel		=	objPrefab.GetComponent<UIPanel>();

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton btn in buttons)
		{
			if(btn.name.Equals("FishBtn"))
			{
				m_FishBtn	=	btn;
				btn.onClick.Add( new EventDelegate( ClickFishBtn ) );
			}
			else if(btn.name.Equals("ExitBtn"))
			{
				m_ExitBtn	=	btn;
				btn.onClick.Add( new EventDelegate( ClickClose ) );
			}
		}

		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if(label.name.Equals("FishCost"))
			{
				m_labelFishPrice	=	label;
				label.text			=	Extern.GetByTheThousands(FISH_PRICE);
			}
			if(label.name.Equals("GageCnt"))
			{
				m_labelHeartPoint	=	label;
			}
		}

		m_HeartBar			=	objPrefab.GetComponentInChildren<UIProgressBar>();

		// CreateLooloo runs after this, so the only SkeletonAnimation found here is the prefab's
		// own heart box, kept hidden until DoneEffect shows it.
		m_HeartBoxAni			=	objPrefab.GetComponentInChildren<SkeletonAnimation>();
		m_HeartBoxAni.state.Complete		+=	EndHeartBoxMotion;
		m_HeartBoxAni.gameObject.SetActive(false);

		UpdatePriceColor ();
		UpdateHeartPoint (ModelManager.Instance.GetUserData ().Heart);
	}

	/// <summary>
	/// Red when Coin is below 10000, white otherwise; called again after each attempt because coins
	/// have changed.
	/// </summary>
	public void UpdatePriceColor()
	{
		if (ModelManager.Instance.GetUserData ().Coin < FISH_PRICE) {
			m_labelFishPrice.color		=	Color.red;
		} else {
			m_labelFishPrice.color		=	Color.white;
		}
	}

	private void ClickFishBtn()
	{
		// Clicks are ignored while an ad is playing.
		if (m_adsBtn != null && m_adsBtn.m_bPlayingAds)
		{
			return;
		}

		Sound.Play (SND.SELECT_BT_SND);

		if( ModelManager.Instance.GetUserData().Coin >= FISH_PRICE )
		{
			SendLoolooPacket( FISH_PRICE,PetPlayTypes.Looloo_10000);
		}else
		{
			// With too few coins, a confirm box offers GoShop instead of sending a request.
			GameExtern.ConfirmBoxForShop( Extern.GetMsg("NOT_ENOUGH_COIN"), GoShop );
		}
	}

	private void ClickFishBtnForAds()
	{
		AdvertisementInfo		tAdInfo		=	ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForFree	freeData = tAdInfo.GetAdvertisementDataForFree( CompensationAdsType.AD_1003 );
		
		// Returns only when an ad entry exists with m_nPass 0; a null entry lets the free request
		// go ahead.
		if (freeData != null && freeData.m_nPass == 0)
		{
			return;
		}
		SendLoolooPacket( 0,PetPlayTypes.Looloo_FREE);
		WorldObjectManager.Instance.GetLooloo().SetWorldLoolooMotion(WORLD_LOOLOO_MOTION.WAIT_2);
	}
	
	private void ClickClose()
	{
		if(m_EnbleClick)
		{
			Release ();
		}
	}
	
	/// <summary>
	/// Restores the world menu, unregisters the popup, and destroys the character, the prefab and
	/// this object; OnDestroy then clears the singleton.
	/// </summary>
	private void Release()
	{
		UserMoneyUI.Instance.UpdateUserMoney(false);
		WorldMenuUI.Instance.IsShow (true);
		PopupUIManager.Instance.RemoveObject (gameObject);
		Destroy (objLooloo);
		Destroy (objPrefab);
		Destroy (gameObject);
	}

	/// <summary>
	/// Runs one second after a reward effect, and directly on a request error. With box gems the
	/// gauge is shown full at 1000/1000 and the heart box starts, ending later in SetData;
	/// otherwise SetData runs now.
	/// </summary>
	void DoneEffect()
	{
		if (m_GetBoxGem > 0) {
			UpdateHeartPoint( 1000 );
			m_HeartBoxAni.gameObject.SetActive(true);
			SetHeartBoxMotion( HEART_BOX_MOTION.START );
		} else {
			SetData();
		}
	}

	/// <summary>
	/// Returns the popup to its ready state: buttons and input back on, money display refreshed,
	/// price color and heart gauge redrawn.
	/// </summary>
	void SetData()
	{
		m_GetBoxGem			=	0;
		if (m_adsBtn != null)
		{
			m_adsBtn.gameObject.SetActive(true);
		}
		
		m_FishBtn.gameObject.SetActive (true);
		m_ExitBtn.gameObject.SetActive (true);
		m_EnbleClick					=	true;
		
		UserMoneyUI.Instance.EnableButton(true);
		UserMoneyUI.Instance.UpdateUserMoney(true);
		
		UpdatePriceColor ();
		UpdateHeartPoint ( ModelManager.Instance.GetUserData ().Heart );
	}
	
	/// <summary>
	/// Maps the point onto a 0 to 1 bar out of 1000, e.g. 250 gives a value of 0.25 and the label
	/// "250/1000".
	/// </summary>
	void UpdateHeartPoint(int point)
	{
		m_HeartBar.value	=	(float)point / 1000.0f;
		m_labelHeartPoint.text		=	point.ToString () + "/1000";
	}

	/// <summary>
	/// START and WAIT share one clip; PLAY and COMPLETE build clip names from m_GetBoxGem, e.g. 3
	/// gives "1_jem_3" then "2_jem_3", so the skeleton needs a clip for each count the server
	/// sends.
	/// </summary>
	void SetHeartBoxMotion( HEART_BOX_MOTION motion )
	{
		m_CurBoxMotion			=	motion;
		
		m_HeartBoxAni.state.ClearTrack (0);
		m_HeartBoxAni.skeleton.SetToSetupPose ();
		switch( m_CurBoxMotion )
		{
		case HEART_BOX_MOTION.WAIT:
		case HEART_BOX_MOTION.START:
			m_HeartBoxAni.state.SetAnimation (0, "0_wait", false);
			break;
		case HEART_BOX_MOTION.PLAY:
			Sound.Play(SND.GIFT_GET_SND);
			m_HeartBoxAni.state.SetAnimation (0, "1_jem_"+m_GetBoxGem, false);
			break;
		case HEART_BOX_MOTION.COMPLETE:
			m_HeartBoxAni.state.SetAnimation (0, "2_jem_"+m_GetBoxGem, false);
			break;
		}
	}
		
	/// <summary>
	/// WAIT has no case, so once COMPLETE has hidden the box and called SetData the chain stops.
	/// </summary>
	void EndHeartBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch( m_CurBoxMotion )
		{
		case HEART_BOX_MOTION.START:
			SetHeartBoxMotion( HEART_BOX_MOTION.PLAY );
			break;
		case HEART_BOX_MOTION.PLAY:
			SetHeartBoxMotion( HEART_BOX_MOTION.COMPLETE );
			break;
		case HEART_BOX_MOTION.COMPLETE:
			SetHeartBoxMotion( HEART_BOX_MOTION.WAIT );
			m_HeartBoxAni.gameObject.SetActive(false);
			SetData();
			break;
		}
	}

	/// <summary>
	/// Drops the call while a sequence runs; otherwise it locks input, counts the coin display down
	/// by the price for paid types, hides the buttons and queues a PUPPY request with session key
	/// and type, answered in RecvLoolooPacket.
	/// </summary>
	void SendLoolooPacket( int price,PetPlayTypes type )
	{
		if (!m_EnbleClick)
		{
			return;
		}
		
		m_EnbleClick					=	false;
		
		m_UsePrice						=	price;
		
		UserMoneyUI.Instance.EnableButton(false);
		
		if (type != PetPlayTypes.Looloo_FREE)
		{
			UserMoneyUI.Instance.SetCoinNumberAni(-price);
		}

		if (m_adsBtn != null)
		{
			m_adsBtn.gameObject.SetActive(false);
		}
		
		m_FishBtn.gameObject.SetActive (false);
		m_ExitBtn.gameObject.SetActive (false);
		
		var req = new GameObject ("Request").AddComponent<Request> ();
		req.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
		req.JsonInsertInt ((int)type, "type");
		
		req.DoneFun = RecvLoolooPacket;
		req.m_nCmd = Cmds.PUPPY;
		
		VirtualServer.Instance.PushPacket (req);
	}
	
	void RecvLoolooPacket( SimpleJSON.JSONNode response, Errors error )
	{
		// On error, DoneEffect brings the buttons back, through SetData when m_GetBoxGem is 0.
		if (error != Errors.NONE)
		{
			DoneEffect();
			return;
		}				

		m_GetCount			=	0;
		m_Reward			=	LOOLOO_REWARD.EMPTY;
		
		// Checks run gem, ticket, tiara, heart, and a later positive field overrides an earlier
		// one: add_gem 5 with add_tiara 1 yields TIARA with count 1.
		int			tAddHeartPoint	=	0;
		if( response ["user"] ["add_gem"].AsInt > 0 )
		{
			m_Reward		=	LOOLOO_REWARD.GEM;
			m_GetCount		=	response ["user"] ["add_gem"].AsInt;
		}
		if( response ["user"] ["add_ticket"].AsInt > 0 )
		{
			m_Reward		=	LOOLOO_REWARD.TICKET;
			m_GetCount		=	response ["user"] ["add_ticket"].AsInt;
		}
		if( response ["user"] ["add_tiara"].AsInt > 0 )
		{
			m_Reward		=	LOOLOO_REWARD.TIARA;
			m_GetCount		=	response ["user"] ["add_tiara"].AsInt;
		}
		if( response ["user"] ["add_heart_point"].AsInt > 0 )
		{
			m_Reward		=	LOOLOO_REWARD.HEART;

			tAddHeartPoint	=	m_GetCount		=	response ["user"] ["add_heart_point"].AsInt;
		}

		// Only a positive box_gem overwrites the stored count.
		if (response["user"]["box_gem"].AsInt > 0)
		{
			m_GetBoxGem			=	response ["user"] ["box_gem"].AsInt;
		}

		// The reward clip is chosen in EndLoolooMotion once TAKE completes.
		SetLoolooMotion( LOOLOO_MOTION.TAKE );

		// HEART and EMPTY results are not logged as money gains.
		switch( m_Reward )
		{
		case LOOLOO_REWARD.GEM:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Gems", m_GetCount);
			break;
		case LOOLOO_REWARD.TICKET:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Ticket", m_GetCount);
			break;
		case LOOLOO_REWARD.TIARA:
			GameAnalyticsManager.Instance.GAMoenyGetLog ("cat looloo", "LooLoo", "Tiara", m_GetCount);
			break;
		}
		
		if(m_UsePrice > 0)
		{
			GameAnalyticsManager.Instance.GAMoenyUseLog ("cat looloo", "LooLoo", "Conys", System.Math.Abs(m_UsePrice));
		}

		Dictionary<string, object> EventParams = new Dictionary<string, object>();
		
		EventParams.Clear ();
		EventParams.Add ("Reward Type", m_Reward.ToString ());
		EventParams.Add ("Reward Cnt", m_GetCount);
		GameLog.Instance.LogEvent ("Looloo", EventParams);
	}


	/// <summary>
	/// Opens the store on its coin tab.
	/// </summary>
	void GoShop()
	{
		StorePopupBase.Instance.Init (StoreTapKind.Coin);
	}
}
