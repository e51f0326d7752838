/*
 * Runs a popup where the player spends coins, or watches an ad, to feed a bone to a dog and
 * receive a random reward. Init builds the popup and the dog, then wires the bone buttons to
 * SendPuppyPacket, which locks the UI and sends a request. RecvSendPuppyPacket stores the reward
 * in shared fields and starts the dog's take animation. From there, each Spine Complete event in
 * EndDogMotion picks the next motion, shows the money effect and calls DoneEffect, and DoneEffect
 * either plays the heart box sequence or goes straight to SetData, which unlocks the UI.
 * m_EnbleClick blocks new requests and closing until that chain finishes.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Spine.Unity;

public class DogPopup : MonoBehaviour
{
	private static DogPopup _instance = null;
	/// <summary>
	/// Returns an existing DogPopup in the scene if there is one; otherwise it creates a new
	/// GameObject with the component, so reading Instance can add an object to the scene.
	/// </summary>
	public static DogPopup Instance 
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType(typeof(DogPopup)) as DogPopup;
				
				if( _instance == null )
				{
					GameObject obj = new GameObject("DogPopup");
					_instance = obj.AddComponent(typeof(DogPopup)) as DogPopup;
				}
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Checks for a live instance without creating one, unlike Instance.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if( _instance == null )
		{
			return false;
		}
		return true;	
	}

	private const int NORMAL_BONE_PRICE  = 1000;
	private const int GOLD_BONE_PRICE    = 5000;

	private GameObject objPrefab;
	private GameObject objDog;

	private UIPanel _UIPanel;

	private DOG_MOTION m_CurMotion;
	private SkeletonAnimation m_Ani;

	private HEART_BOX_MOTION m_CurBoxMotion;
	private SkeletonAnimation m_HeartBoxAni;

	private UIProgressBar    m_HeartBar;
	private UILabel          m_labelHeartPoint;

	private int m_GetBoxGem;
	private DOG_REWARD       m_Reward;

	private UIButton         m_NormalBoneBtn;
	private UIButton         m_GoldBoneBtn;
	private UIButton         m_ExitBtn;

	private AdsViewCtrl		 m_adsBtn;

	private UILabel          m_labelNormalBonePrice;
	private UILabel          m_labelGoldBonePrice;

	private int              m_GetCount;
	private bool             m_bGoldBone;

	private int              m_UsePrice;
	
	/// <summary>
	/// Cleared by SendPuppyPacket and set again only by SetData, so the bone buttons and close are
	/// ignored while a request and its animations are in progress.
	/// </summary>
	private bool			 m_EnbleClick = true;

	void OnDestroy()
	{
		// Clearing the static reference lets the next Instance call find or create a fresh popup.
		_instance  = null;
		objPrefab = null;
		objDog    = null;
	}

	/// <summary>
	/// CreatePopup must run before CreateDog, because CreateDog parents the dog under objPrefab and
	/// reads _UIPanel.sortingOrder.
	/// </summary>
	public void Init()
	{
		WorldMenuUI.Instance.IsShow(false);
		PopupUIManager.Instance.AddPopup(gameObject);

		CreatePopup();
		CreateDog();
		// 광고 모듈
		if( GameSetting.Instance.CheckAdsModule() == true){
			// The ad button is placed one sorting order and depth above the panel so it draws on
			// top. The two bone buttons are moved left to make room for it.
			UIPanel panel = objPrefab.transform.Find("Panel").gameObject.GetComponent<UIPanel>();
			AdsViewCtrl adsViewCtrl = AdsViewCtrl.CreateClass(panel.transform, panel.sortingOrder + 1, panel.depth + 1,2);
			adsViewCtrl.transform.localPosition = new Vector3(500, -419.3f, 0) ;
			adsViewCtrl.InitData(CompensationAdsType.AD_1002, ClickNormalBoneForAds);
			m_adsBtn = adsViewCtrl;
			
			if(m_NormalBoneBtn != null)m_NormalBoneBtn.transform.localPosition = new Vector3(-500, -424, -1f);	
			
			if(m_GoldBoneBtn != null	)m_GoldBoneBtn.transform.localPosition	 = new Vector3(0, -424, -1f); 
		}	

		Sound.Play(SND.MAIL_SND);

		// 게임 로그
		GameAnalyticsManager.Instance.GAPopupLog("7.dogwilly page show");
	}

	/// <summary>
	/// The dog is sorted one above the popup panel so it draws over the popup background.
	/// </summary>
	void CreateDog()
	{
		objDog = Instantiate(Resources.Load("World/Dog_Prefab")) as GameObject;
		objDog.transform.parent     = objPrefab.transform;
		objDog.gameObject.layer     = objPrefab.layer;
		objDog.transform.localScale = new Vector3(1, 1, 1);
		objDog.transform.localPosition = new Vector3(0,-220,0);

		m_Ani = objDog.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.gameObject.layer = objPrefab.layer;
		objDog.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1 ;

		// Each dog animation is set with loop false, so Complete fires once per motion and
		// EndDogMotion chains the next one.
		m_Ani.state.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
			EndDogMotion(state,trackIndex,loopCount);
		};

		SetDogMotion(DOG_MOTION.IDLE_1);
	}

	/// <summary>
	/// Clearing track 0 and resetting to the setup pose keeps bones from the previous animation
	/// from leaking into the new one. Sounds are delayed with Invoke, and a later animation does
	/// not cancel them.
	/// </summary>
	void SetDogMotion(DOG_MOTION motion)
	{
		m_CurMotion = motion;

		m_Ani.state.ClearTrack(0);		
		m_Ani.skeleton.SetToSetupPose();

		switch(m_CurMotion)
		{
		case DOG_MOTION.GET_EMPYT_0:
			Invoke("PlaySoundFail",2);
			m_Ani.state.SetAnimation(0,"bad1",false);
			break;
		case DOG_MOTION.GET_EMPYT_1:
			Invoke("PlaySoundFail",2);
			m_Ani.state.SetAnimation(0,"bad2",false);
			break;
		case DOG_MOTION.GET_EMPYT_2:
			Invoke("PlaySoundFail",2);
			m_Ani.state.SetAnimation(0,"bad3",false);
			break;
		case DOG_MOTION.GET_EMPYT_3:
			Invoke("PlaySoundFail",2);
			m_Ani.state.SetAnimation(0,"bad4",false);
			break;
		case DOG_MOTION.HEART:				
			Invoke("PlaySoundFail",2);
			m_Ani.state.SetAnimation(0,"bad1",false);
			break;
		case DOG_MOTION.TAKE:
			Sound.Play(SND.DOG_FEED_SND);
			Invoke("PlaySoundRun",2.5f);
			m_Ani.state.SetAnimation(0,"take",false);
			break;
		case DOG_MOTION.TAKE_GLOD:
			Sound.Play(SND.DOG_FEED_SND);
			Invoke("PlaySoundRun",2.5f);
			m_Ani.state.SetAnimation(0,"takegold",false);
			break;
		case DOG_MOTION.GET_TICKET:
			Invoke("PlaySoundSuccess",2);
			m_Ani.state.SetAnimation(0,"tiket",false);
			break;
		case DOG_MOTION.GET_GEM:
			Invoke("PlaySoundSuccess",2);
			m_Ani.state.SetAnimation(0,"jem",false);
			break;
		case DOG_MOTION.GET_TIARA:
			Invoke("PlaySoundSuccess",2);
			m_Ani.state.SetAnimation(0,"tiara",false);
			break;
		case DOG_MOTION.IDLE_0:
			m_Ani.state.SetAnimation(0,"idle",false); 
			break;
		case DOG_MOTION.IDLE_1:
			m_Ani.state.SetAnimation(0,"idle2",false); 
			break;		
		}
	}

	void PlaySoundSuccess()
	{
		Sound.Play(SND.DOG_GOOD_SND);
	}

	void PlaySoundFail()
	{
		Sound.Play(SND.DOG_FAIL_SND);
	}

	/// <summary>
	/// Chains the house sound 0.5 s after the run sound, at 0.8 playback speed.
	/// </summary>
	void PlaySoundRun()
	{
		Sound.Play (SND.DOG_RUN_SNG);
		Invoke("PlaySoundHouse",0.5f);
	}

	void PlaySoundHouse()
	{
		Sound act = Sound.Play (SND.DOG_HOUSE_SND);
		if(act){
			act.Speed(0.8f);
		}	
	}

	/// <summary>
	/// Dispatches on the motion that just ended, not on the event arguments. Idle alternates by
	/// itself. Take moves into the motion for the stored m_Reward. Every reward motion shows its
	/// money effect, schedules DoneEffect after one second and returns to idle.
	/// </summary>
	void EndDogMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case DOG_MOTION.IDLE_1:
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		case DOG_MOTION.IDLE_0:
			// Random.Range with ints excludes the upper bound, so meta is 0..99: IDLE_0 repeats
			// with 70% chance and IDLE_1 plays with 30%.
			int meta = Random.Range(0,100);
			if(meta < 70){
				SetDogMotion(DOG_MOTION.IDLE_0);
			}else{
				SetDogMotion(DOG_MOTION.IDLE_1);
			}
			break;
		case DOG_MOTION.TAKE_GLOD:
		case DOG_MOTION.TAKE:
			switch(m_Reward)
			{
			case DOG_REWARD.EMPTY:
				// Picks one of four empty-result animations with equal chance (0..3).
				switch(Random.Range(0,4))
				{
				case 0: SetDogMotion(DOG_MOTION.GET_EMPYT_0); break;
				case 1: SetDogMotion(DOG_MOTION.GET_EMPYT_1); break;
				case 2: SetDogMotion(DOG_MOTION.GET_EMPYT_2); break;
				case 3: SetDogMotion(DOG_MOTION.GET_EMPYT_3); break;
				}
				break;
			case DOG_REWARD.HEART:   SetDogMotion(DOG_MOTION.HEART);     break;
			case DOG_REWARD.GEM:     SetDogMotion(DOG_MOTION.GET_GEM);   break;
			case DOG_REWARD.TICKET:  SetDogMotion(DOG_MOTION.GET_TICKET);break;
			case DOG_REWARD.TIARA:   SetDogMotion(DOG_MOTION.GET_TIARA); break;
			}			
			break;
		case DOG_MOTION.GET_EMPYT_0:
		case DOG_MOTION.GET_EMPYT_1:
		case DOG_MOTION.GET_EMPYT_2:
		case DOG_MOTION.GET_EMPYT_3:
		case DOG_MOTION.HEART:
			// The empty results share the heart effect with the HEART reward. For EMPTY,
			// m_GetCount was reset to 0 in RecvSendPuppyPacket.
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Heart, m_GetCount, new Vector3(-173,-150,0), null);
			Invoke("DoneEffect",1);
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		case DOG_MOTION.GET_TICKET:
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Ticket, m_GetCount, new Vector3(-173,-150,0), null);
			Invoke("DoneEffect",1);
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		case DOG_MOTION.GET_GEM:
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, m_GetCount, new Vector3(-173,-150,0), null);
			Invoke("DoneEffect",1);
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		case DOG_MOTION.GET_TIARA:
			GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Tiara, m_GetCount, new Vector3(-173,-150,0), null);
			Invoke("DoneEffect",1);
			SetDogMotion(DOG_MOTION.IDLE_0);
			break;
		}
	}

	/// <summary>
	/// Finds the buttons and labels by exact GameObject name. If a name is missing, its field stays
	/// null and later code that uses it, such as SetData or UpdatePriceColor, would throw.
	/// </summary>
	void CreatePopup()
	{
		GameObject MainCamera = GameObject.Find( "Main Camera" ) ;

		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/DogPopup")) as GameObject;

		GameObject uiroot = GameObject.Find( "UI Root" ) ;
		objPrefab.transform.parent     = uiroot.transform;
		objPrefab.transform.localScale = new Vector3(1,1,1);

		_UIPanel    = objPrefab.GetComponent<UIPanel>();

		UIButton[] buttonCmp = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttonCmp)
		{			
			if(button.name.Equals("NormalBoneBtn"))
			{
				m_NormalBoneBtn = button;
				button.onClick.Add(new EventDelegate(ClickNormalBone));
			}
			else if(button.name.Equals("GoldBoneBtn"))
			{
				m_GoldBoneBtn = button;
				button.onClick.Add(new EventDelegate(ClickGoldBone));
			}
			else if(button.name.Equals("ExitBtn"))
			{
				m_ExitBtn = button;
				button.onClick.Add(new EventDelegate(ClickClose));
			}			
		}

		UILabel[] labelCmp = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel item in labelCmp)
		{			
			if(item.name.Equals("NormalBoneCost"))
			{
				m_labelNormalBonePrice = item;
				m_labelNormalBonePrice.text = Extern.GetByTheThousands(NORMAL_BONE_PRICE);
			}
			else if(item.name.Equals("GoldBoneCost"))
			{
				m_labelGoldBonePrice = item;
				m_labelGoldBonePrice.text = Extern.GetByTheThousands(GOLD_BONE_PRICE);
			}
			
			if(item.name.Equals("GageCnt"))
			{
				m_labelHeartPoint = item;
			}			
		}

		m_HeartBar = objPrefab.GetComponentInChildren<UIProgressBar>();
		// This runs before CreateDog adds the dog under objPrefab, so the first SkeletonAnimation
		// found here is the heart box, not the dog.
		m_HeartBoxAni = objPrefab.GetComponentInChildren<SkeletonAnimation>();
		m_HeartBoxAni.state.Complete += delegate (Spine.AnimationState state, int trackIndex, int loopCount) {
			EndHeartBoxMotion(state,trackIndex,loopCount);
		};
		m_HeartBoxAni.gameObject.SetActive(false);

		UpdatePriceColor();
		UpdateHeartPoint( ModelManager.Instance.GetUserData().Heart );
	}

	/// <summary>
	/// A price label turns red when the current coin total is below that bone's price. For example,
	/// with 3000 coins the normal bone is white and the gold bone is red.
	/// </summary>
	public void UpdatePriceColor()
	{
		if(ModelManager.Instance.GetUserData().Coin < NORMAL_BONE_PRICE)
			m_labelNormalBonePrice.color = Color.red;
		else
			m_labelNormalBonePrice.color = Color.white;
		
		if(ModelManager.Instance.GetUserData().Coin < GOLD_BONE_PRICE)
			m_labelGoldBonePrice.color = Color.red;
		else
			m_labelGoldBonePrice.color = Color.white;		
	}

	void ClickNormalBone()
	{
		// Ignores the click while an ad is playing, so a paid request can't overlap the ad reward.
		if (m_adsBtn != null && m_adsBtn.m_bPlayingAds == true) return ;
		
		m_bGoldBone = false;
		Sound.Play(SND.SELECT_BT_SND);
		if(ModelManager.Instance.GetUserData().Coin >= NORMAL_BONE_PRICE)
		{
			SendPuppyPacket(0 , NORMAL_BONE_PRICE);
		}
		else
		{
			GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"),GoShop,null);
		}
	}
	
	/// <summary>
	/// Ad-rewarded feed: sends type 3 with price 0. If free-ad data exists for AD_1002 and m_nPass
	/// is 0, nothing is sent.
	/// </summary>
	public void ClickNormalBoneForAds()
	{
		AdvertisementInfo info = ModelManager.Instance.GetAdvertisementInfo();
		AdvertisementDataForFree data = info.GetAdvertisementDataForFree(CompensationAdsType.AD_1002);
		if(data != null)
		{
			if( data.m_nPass == 0)
			{
				return;
			}
		}
			
		m_bGoldBone = false;
		Sound.Play(SND.SELECT_BT_SND);

		SendPuppyPacket(3 ,0);
		WorldObjectManager.Instance.GetDog().SetDogMotion(WORLD_DOG_MOTION.WAIT_0);
	}

	/// <summary>
	/// Same flow as the normal bone, but sends type 1 and marks the gold take animation.
	/// </summary>
	void ClickGoldBone()
	{
		if (m_adsBtn != null && m_adsBtn.m_bPlayingAds == true) return ;

		m_bGoldBone = true;
		Sound.Play(SND.SELECT_BT_SND);
		if(ModelManager.Instance.GetUserData().Coin >= GOLD_BONE_PRICE)
		{
			SendPuppyPacket(1 , GOLD_BONE_PRICE);
		}
		else
		{
			GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"),GoShop,null);
		}
	}

	void ClickClose()
	{		
		if(m_EnbleClick == true)
			Release();
	}

	/// <summary>
	/// Restores the world menu, unregisters from PopupUIManager, and destroys the dog, the popup
	/// prefab and this object; OnDestroy then clears _instance.
	/// </summary>
	void Release()
	{
		UserMoneyUI.Instance.UpdateUserMoney(false);
		WorldMenuUI.Instance.IsShow(true);
		PopupUIManager.Instance.RemoveObject(gameObject);
		Destroy(objDog);
		Destroy(objPrefab);
		Destroy(gameObject);
	}

	/// <summary>
	/// Called after each reward effect and on request error. A pending box gem first fills the bar
	/// (1000 gives value 1.0 and "1000/1000") and plays the box sequence, which ends in SetData.
	/// </summary>
	void DoneEffect()
	{		
		if(m_GetBoxGem > 0)
		{
			UpdateHeartPoint(NORMAL_BONE_PRICE);

			m_HeartBoxAni.gameObject.SetActive(true);
			SetHeartBoxMotion(HEART_BOX_MOTION.START);
		}
		else
		{
			SetData();
		}
	}

	/// <summary>
	/// Resetting m_GetBoxGem here keeps a box reward from replaying on the next feed.
	/// </summary>
	void SetData()
	{
		m_GetBoxGem = 0;
						
		m_NormalBoneBtn.gameObject.SetActive(true);
		m_GoldBoneBtn.gameObject.SetActive(true);
		m_ExitBtn.gameObject.SetActive(true);			
		if(m_adsBtn != null)
			m_adsBtn.gameObject.SetActive(true);

		m_EnbleClick = true;

		UserMoneyUI.Instance.EnableButton(true);
		UserMoneyUI.Instance.UpdateUserMoney(true);

		UpdatePriceColor();
		UpdateHeartPoint( ModelManager.Instance.GetUserData().Heart );
	}

	/// <summary>
	/// Type 0 is the normal bone, 1 the gold bone and 3 the ad feed. Type 3 skips the coin-decrease
	/// animation because no coins are spent.
	/// </summary>
	void SendPuppyPacket(int type , int price )
	{
		if(m_EnbleClick == false)
		{
			return;
		}

		m_UsePrice = price;
		m_EnbleClick = false;

		UserMoneyUI.Instance.EnableButton(false);

		// Animates the coin display by -price as soon as the request is sent, before the response
		// arrives.
		if( type != 3)
			UserMoneyUI.Instance.SetCoinNumberAni(-price);

		// Hides every action button, including exit, until SetData shows them again.
		m_NormalBoneBtn.gameObject.SetActive(false);
		m_GoldBoneBtn.gameObject.SetActive(false);
		m_ExitBtn.gameObject.SetActive(false);	
		if(m_adsBtn != null)
			m_adsBtn.gameObject.SetActive(false);

		Request request = new GameObject("Request").AddComponent<Request>();

		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertInt(type, "type");
		request.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");

		// The response is handled asynchronously in RecvSendPuppyPacket.
		request.DoneFun   = RecvSendPuppyPacket;
		request.m_nCmd = Cmds.PUPPY;

		VirtualServer.Instance.PushPacket( request );		
	}

	/// <summary>
	/// On error, DoneEffect is the only path that unlocks the UI; with no pending box gem it calls
	/// SetData directly.
	/// </summary>
	void RecvSendPuppyPacket(JSONNode response, Errors error)
	{
		if(error != Errors.OK)
		{
			DoneEffect();
			return;
		}
		int heart = 0;
		m_GetCount  = 0;
		m_Reward = DOG_REWARD.EMPTY;

		// The checks run in order and each one overwrites the last, so the last positive field
		// wins. For example, add_gem 5 and add_ticket 2 give TICKET with count 2. Heart points
		// have the highest priority.
		if(response["user"]["add_gem"].AsInt > 0)
		{
			m_Reward   = DOG_REWARD.GEM;
			m_GetCount = response["user"]["add_gem"].AsInt;

			GooglePlayManager.Instance.Achievements("ACHIEVEMENT_ID_PLACEHOLDER");
		}
		if(response["user"]["add_ticket"].AsInt > 0)
		{
			m_Reward   = DOG_REWARD.TICKET;
			m_GetCount = response["user"]["add_ticket"].AsInt;
		}
		if(response["user"]["add_tiara"].AsInt > 0)
		{
			m_Reward   = DOG_REWARD.TIARA;
			m_GetCount = response["user"]["add_tiara"].AsInt;
		}
		if(response["user"]["add_heart_point"].AsInt > 0)
		{
			m_Reward   = DOG_REWARD.HEART;
			heart = m_GetCount = response["user"]["add_heart_point"].AsInt;
		}
		// m_GetBoxGem is only ever raised here. It stays set until SetData clears it, and
		// DoneEffect reads it after the reward animation.
		if(response["user"]["box_gem"].AsInt > 0)
		{
			m_GetBoxGem = response["user"]["box_gem"].AsInt;
		}

		// The reward motion only starts after this take animation completes, via EndDogMotion.
		if(m_bGoldBone)
			SetDogMotion(DOG_MOTION.TAKE_GLOD);
		else
			SetDogMotion(DOG_MOTION.TAKE);

		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1010,1);
		WorldManager.Instance.SendQuestPacket(false);

		switch(m_Reward)
		{
		case DOG_REWARD.GEM:    GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Gems", m_GetCount); break;
		case DOG_REWARD.TICKET: GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Ticket", m_GetCount); break;
		case DOG_REWARD.TIARA:  GameAnalyticsManager.Instance.GAMoenyGetLog("dog willy", "Willy", "Tiara", m_GetCount); break;
		}
		// The coin spend is logged only for paid feeds; the ad feed has m_UsePrice 0.
		if(m_UsePrice > 0) GameAnalyticsManager.Instance.GAMoenyUseLog("dog willy", "Willy", "Conys", System.Math.Abs(m_UsePrice));

		Dictionary<string,object> param = new Dictionary<string,object>();
		param.Clear();
		param.Add("Reward Type", m_Reward.ToString());                    
		param.Add("Reward Cnt", m_GetCount);
		GameLog.Instance.LogEvent("Willy", param);
	}

	/// <summary>
	/// Assumes a 1000-point maximum. For example, 250 gives bar value 0.25 and label "250/1000".
	/// </summary>
	void UpdateHeartPoint( int point )
	{
		m_HeartBar.value      = point / 1000.0f;			
		m_labelHeartPoint.text = point + "/1000";		
	}

	/// <summary>
	/// PLAY and COMPLETE build the animation name from the box gem count. For example, 3 gives
	/// "1_jem_3" and then "2_jem_3", so the skeleton needs an animation for each count the server
	/// can send.
	/// </summary>
	void SetHeartBoxMotion(HEART_BOX_MOTION motion)
	{
		m_CurBoxMotion = motion;
		m_HeartBoxAni.state.ClearTrack(0);		
		m_HeartBoxAni.skeleton.SetToSetupPose();

		switch(m_CurBoxMotion)
		{
		case HEART_BOX_MOTION.WAIT:
		case HEART_BOX_MOTION.START:
			m_HeartBoxAni.state.SetAnimation(0,"0_wait",false);
			break;
		case HEART_BOX_MOTION.PLAY:
			Sound.Play(SND.GIFT_GET_SND);
			m_HeartBoxAni.state.SetAnimation(0,"1_jem_"+m_GetBoxGem,false);
			break;
		case HEART_BOX_MOTION.COMPLETE:
			m_HeartBoxAni.state.SetAnimation(0,"2_jem_"+m_GetBoxGem,false);
			break;
		}
	}

	/// <summary>
	/// Sequence is START, then PLAY, then COMPLETE, then WAIT. WAIT has no case here, so the chain
	/// stops there, and the box is hidden before SetData unlocks the UI.
	/// </summary>
	void EndHeartBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurBoxMotion)
		{
		case HEART_BOX_MOTION.START:
			SetHeartBoxMotion(HEART_BOX_MOTION.PLAY);
			break;
		case HEART_BOX_MOTION.PLAY:
			SetHeartBoxMotion(HEART_BOX_MOTION.COMPLETE);
			break;
		case HEART_BOX_MOTION.COMPLETE:
			SetHeartBoxMotion(HEART_BOX_MOTION.WAIT);
			m_HeartBoxAni.gameObject.SetActive(false);
			// set active
			SetData();
			break;
		}
	}

	/// <summary>
	/// Shown through the not-enough-coin confirm box; opens the store on the coin tab.
	/// </summary>
	void GoShop()
	{
		StorePopupBase.Instance.Init(StoreTapKind.Coin);
	}
}
