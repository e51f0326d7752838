/*
 * Shows the restaurant level-up popup for the current area. Init reads the area's star total,
 * picks the matching reward grade and then either calls Show directly (first world) or asks the
 * server first (second world), where RecvRestaurantLevelUp fills oldStamp and newStampList before
 * calling Show. Show builds the prefab and building and starts the open animation, whose callback
 * EndStartEffect adds the grade star and starts the stamp chain. In that chain, NewStampEffect,
 * StartStampEffect and CreateRewardEffect call one another until newStampList is empty, which
 * reveals the close button. ClickClose is ignored while the open animation runs and ends in
 * Release, which destroys every created object.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class LevelUpPopup : MonoBehaviour
{
	#region -----SingleTon-----
	
	/// <summary>
	/// Returns the popup already in the scene, or creates a new GameObject carrying one; OnDestroy
	/// clears the cached reference so the next access finds or builds a fresh one.
	/// </summary>
	public static LevelUpPopup Instance
	{
		get{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(LevelUpPopup)) as LevelUpPopup;
				
				if(!_instance) 
				{
					GameObject obj = new GameObject("LevelUpPopup");
					_instance = obj.AddComponent(typeof(LevelUpPopup)) as LevelUpPopup;
				}
			}
			return _instance;
		}
	}
	
	private static LevelUpPopup _instance = null;
	
	#endregion
	
	//별 최대 갯수
	private const int MIN_GRADE = 1;
	private const int MAX_GRADE = 5;
	
	private GameObject	objPrefab	= null;
	private GameObject	objShop		= null;
	private GameObject	objStar		= null;
	
	/// <summary>
	/// Indexed by the number after "Star_" in the prefab's sprite names, so entry N belongs to
	/// grade N+1 (see SetLevelUpReward's i - 1).
	/// </summary>
	private UISprite[]			sprStar				= new UISprite[5];
	private UISprite[]			sprStarRewardIcon	= new UISprite[5];
	private UILabel[]			labelStarMoney		= new UILabel[5];
	private UILabel[]			labelStarGrade		= new UILabel[5];
	private Spine.Unity.SkeletonAnimation[]	aniStemp	= new Spine.Unity.SkeletonAnimation[5];
	
	private UILabel 			labelTitle	= null;
	
	private UIPanel	_UIPanel	= null;
	private UIWidget widgetBg	= null;	
	
	private AreaStructReward salesInfo 	= null;
	private int	curGrade = 0;
	
	//새로 찍을 스템프
	private int 				newStampGrade = 0;
	/// <summary>
	/// Grades still to be stamped with animation, consumed front first by NewStampEffect; only the
	/// server reply adds to it.
	/// </summary>
	private List<int>			newStampList = new List<int>();
	/// <summary>
	/// True from Show until EndStartEffect, so ClickClose does nothing while the popup is still
	/// opening.
	/// </summary>
	private bool				isOpenShowing = false;
	private bool				isInfo = false;
	/// <summary>
	/// Count of stamps shown without animation when the popup is built; it stays 0 unless a server
	/// reply set it.
	/// </summary>
	private int					oldStamp = 0;
	
	private UIButton			btnClose = null;
	private GameObject			objStempCell = null;
	
	private GameObject			objTransBg = null;
	
	void OnDestroy()
	{
		_instance = null;
		
		objPrefab = null;
		objShop = null;
		objStar = null;
	}
	
	public void Init(bool IsInfo = false)
	{	
		isInfo = IsInfo;
		// The grade comes from the area's star total, so the reward group is chosen by stars
		// rather than by a stored level.
		int star = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);
		salesInfo = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroup(star);

		GameExtern.Instance.SetThemeStar(GameExtern.Instance.AreaItem, star);
		
		if(salesInfo != null)
			curGrade = salesInfo.Grade;
		else
			curGrade = 0;
				
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
			Show(curGrade);
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			// Backdrop that stays only until the server answers; RecvRestaurantLevelUp destroys it
			// whether or not the request failed.
			objTransBg = Instantiate(Resources.Load("Over100/StageUI/LevelUpPopupBack")) as GameObject;
			GameObject objRoot = GameObject.Find("UI Root");
			objTransBg.transform.parent	= objRoot.transform;
			objTransBg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			SendRestaurantLevelUp(curGrade);
		}
		
		
		// Info mode suppresses the toast, matching how it also suppresses the sound and analytics
		// in Show.
		if(!isInfo && GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
			DefaultToast.Instance.Init( Extern.GetMsg("WORLD2_INFO1"), 3.0f, 0, 0 );
	}
	
	/// <summary>
	/// CreatePopup must run before the widget search, since objPrefab is only set there;
	/// CreateBuilding needs widgetBg, so it runs after the "Bg" widget is found.
	/// </summary>
	private void Show(int curGrade)
	{
		if(!isInfo)
			Sound.Play(SND.REST_LEVELUP_SND, false, false);
		
		isOpenShowing = true;
		
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup();
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{	
			if(widget.name.Equals("Bg"))
			{
				widgetBg = widget;
				// When the grow animation ends, EndStartEffect is called on this object, and the
				// star and stamps follow from there.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndStartEffect");
				break;
			}
		}
	
		CreateBuilding();


		if(!isInfo)
		{
			if(GameExtern.Instance.IsNormalMode)
			{
				Dictionary<string, object> dics = new Dictionary<string, object>();
				dics.Add("Current Theme", GameExtern.Instance.GetAreaString());
				dics.Add("Current Stage", GameExtern.Instance.NormalStage);
				dics.Add("Current Level", curGrade);
				GameLog.Instance.LogEvent("Level Up Popup", dics);
			}
		}
	}
	
	/// <summary>
	/// Local offset of the building inside the background, tuned per area; any area without a case
	/// uses the same y as A_0002 (-81).
	/// </summary>
	Vector3 GetBuildingPos()
	{
		Vector3 pos = Vector3.zero;
		
		switch(GameExtern.Instance.AreaItem)
		{
		case AreaItems.A_0001:
			pos = new Vector3(0.0f, -61.0f, 0.0f);
			break;
		case AreaItems.A_0002:
			pos = new Vector3(0.0f, -81.0f, 0.0f);
			break;
		case AreaItems.A_0003:
			pos = new Vector3(0.0f, -63.0f, 0.0f);
			break;
		case AreaItems.A_0004:
			pos = new Vector3(0.0f, -99.0f, 0.0f);
			break;
		case AreaItems.A_0005:
			pos = new Vector3(0.0f, -121.0f, 0.0f);
			break;
		case AreaItems.A_0006:
			pos = new Vector3(0.0f, -148.0f, 0.0f);
			break;
			
		case AreaItems.A_0007:
			pos = new Vector3(0.0f, -215.0f, 0.0f);
			break;
		case AreaItems.A_0008:
			pos = new Vector3(0.0f, -239.0f, 0.0f);
			break;
		case AreaItems.A_0009:
			pos = new Vector3(0.0f, -179.0f, 0.0f);
			break;
		case AreaItems.A_0010:
			pos = new Vector3(0.0f, -195.0f, 0.0f);
			break;
		case AreaItems.A_0011:
			pos = new Vector3(0.0f, -212.0f, 0.0f);
			break;
		case AreaItems.A_0012:
			pos = new Vector3(0.0f, -139.0f, 0.0f);
			break;
		case AreaItems.A_0013:
			pos = new Vector3(0.0f, -183.0f, 0.0f);
			break;
		case AreaItems.A_0014:
			pos = new Vector3(0.0f, -197.0f, 0.0f);
			break;
		case AreaItems.A_0015:
			pos = new Vector3(0.0f, -123.4f, 0.0f);
			break;
			
		case AreaItems.A_0016:
			pos = new Vector3(0.0f, -131.0f, 0.0f);
			break;
		case AreaItems.A_0017:
			pos = new Vector3(0.0f, -132.7f, 0.0f);
			break;
		case AreaItems.A_0018:
			pos = new Vector3(0.0f, -138.7f, 0.0f);
			break;
		case AreaItems.A_0019:
			pos = new Vector3(0.0f, -145.0f, 0.0f);
			break;
		case AreaItems.A_0020:
			pos = new Vector3(17.0f, -124.0f, 0.0f);
			break;
		case AreaItems.A_0021:
			pos = new Vector3(0.0f, -126.0f, 0.0f);
			break;
			
		default:
			pos = new Vector3(0.0f, -81.0f, 0.0f);
			break;
		}
		
		return pos;
	}
	
	void CreatePopup()
	{		
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/LevelUpPopup")) as GameObject;
		
		GameObject objRoot	= GameObject.Find ( "UI Root" );
		
		objPrefab.transform.parent	= objRoot.transform;

		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);		
		
		_UIPanel = objPrefab.GetComponent<UIPanel>();
		
		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite spr in sprites)
		{
			if(spr.name.Contains("Star_"))
			{
				// For a sprite named "Star_3" this gives index 3; the rest of the name must be
				// digits or Convert.ToInt32 throws.
				int curgrade = System.Convert.ToInt32(spr.name.Replace("Star_", string.Empty));
				
				sprStar[curgrade] = spr;
				
				UILabel[] labels = spr.gameObject.GetComponentsInChildren<UILabel>();
				foreach(UILabel lbl in labels)
				{
					if(lbl.name.Equals("Money"))
						labelStarMoney[curgrade] = lbl;
					else if(lbl.name.Equals("Grade"))
						labelStarGrade[curgrade] = lbl;
				}
				
				UISprite[] iconSprites = spr.gameObject.GetComponentsInChildren<UISprite>();
				foreach(UISprite spriteIcon in iconSprites)
				{
					if(spriteIcon.name.Equals("Sprite_icon"))
					{
						sprStarRewardIcon[curgrade] = spriteIcon;
					}
				}
				
				Spine.Unity.SkeletonAnimation[] aniStemps = spr.gameObject.GetComponentsInChildren<Spine.Unity.SkeletonAnimation>();
				foreach(Spine.Unity.SkeletonAnimation aniStemp in aniStemps)
				{
					if(aniStemp.name.Equals("stemp"))
					{
						this.aniStemp[curgrade] = aniStemp;
						// Every stamp starts hidden; CreateStamp shows the ones already earned and
						// the ones earned now.
						this.aniStemp[curgrade].gameObject.SetActive(false);
					}
				}
			}
		}
				
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton button in buttons)
		{
			if(button.name.Equals("CloseBtn"))
			{
				button.onClick.Add( new EventDelegate( ClickClose ) );
				
				btnClose = button;
				// Stays hidden until NewStampEffect finds no stamps left.
				btnClose.gameObject.SetActive(false);
			}
		}
		
		UILabel[] lables = objPrefab.GetComponentsInChildren<UILabel>();		
		foreach(UILabel label in lables)
		{	
			if(label.name.Equals("Label_title"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				labelTitle = label;
			}
			else if(label.name.Equals("StarCount"))
			{
				if(isInfo)
				{
					int myStarCount = ModelManager.Instance.GetStageModel().GetAreaStars(GameExtern.Instance.AreaItem);
					// The maximum assumes three stars per normal stage, e.g. 10 stages and 17
					// stars give "17/30".
					int maxStarCount = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem) * 3;
						
					label.text = string.Format("{0}/{1}", myStarCount, maxStarCount);
					label.AssumeNaturalSize();
					
					Spine.Unity.SkeletonAnimation ani = label.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
					
					Vector3 pos = label.transform.localPosition;
					pos.y = ani.transform.localPosition.y;
					// Puts the animation 35 units beyond the label's width to its left, e.g. a
					// width of 60 gives x = -95, while keeping the animation's own y.
					pos.x = ((int)label.width + 35) * -1;
					ani.transform.localPosition = pos;
				}
				else
					label.gameObject.SetActive(false);
			}
			
		}
		
		if(!isInfo)
			labelTitle.text = GameExtern.Instance.GetThemeName(GameExtern.Instance.AreaItem);
		else
		{
			labelTitle.text = GameExtern.Instance.GetThemeName(GameExtern.Instance.AreaItem);
		}
		
		SetLevelUpReward();
		
		// Stamps for grades reached earlier appear at once, without the stamp animation.
		for(int i = 0; i < oldStamp; i++)
			CreateStamp(i, false);
	}
	
	
	void CreateStar()
	{
		objStar = Instantiate(Resources.Load("Prefabs/WorldObject/LevelUpStar")) as GameObject;
		
		objStar.transform.parent = widgetBg.gameObject.transform;
		objStar.layer = widgetBg.gameObject.layer;
		// One sorting order above the panel so the star is drawn on top of the popup's widgets.
		objStar.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder+1;
		objStar.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objStar.transform.localPosition = new Vector3(0.0f, 84.0f, -10.0f);
		
		Spine.Unity.SkeletonAnimation ani = objStar.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		ani.gameObject.layer = objPrefab.layer;
		
		ani.state.Complete += EndMotion;
		
		ani.skeleton.SetToSetupPose();
		
		// At grade 0 no animation is set, so the star stays in its setup pose; e.g. grade 3 plays
		// "3_start" once, and EndMotion then loops "3_wait".
		if(curGrade > 0)
		{
			if(isInfo)
			{
				ani.state.SetAnimation(0,curGrade+"_wait", true);
			}
			else
				ani.state.SetAnimation (0, curGrade+"_start", false);
		}
	}
	
	/// <summary>
	/// Called on each animation completion; it keeps the star on the looping wait animation for the
	/// current grade.
	/// </summary>
	void EndMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		Spine.Unity.SkeletonAnimation ani = objStar.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		
		if(curGrade > 0)
		{
			if(isInfo)
			{
				ani.state.SetAnimation (0, curGrade+"_wait", true);
			}
			else
			{	
				ani.state.SetAnimation(0,curGrade+"_wait", true);
			}
		}
	}
	
	void CreateBuilding()
	{
		GameObject theme = GameExtern.Instance.GetThemeObject( GameExtern.Instance.AreaItem );
		objShop = (GameObject)Instantiate(theme);			// 필요 에적 객체를 생성한다.
		
		objShop.transform.parent = widgetBg.gameObject.transform;
		objShop.layer = widgetBg.gameObject.layer;
		objShop.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder+1;
		objShop.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objShop.transform.localPosition = GetBuildingPos();
		
		Spine.Unity.SkeletonAnimation ani = objShop.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		ani.gameObject.layer = objPrefab.layer;
		
		ani.skeleton.SetToSetupPose();
		ani.state.SetAnimation(0,"2_wait_0", true);
	}
	
	/// <summary>
	/// Fills all five grade slots, from grade 1 in slot 0 to grade 5 in slot 4, with the reward
	/// amount and the stars required; the icon is chosen by world.
	/// </summary>
	void SetLevelUpReward()
	{
		for(int i = MIN_GRADE; i <= MAX_GRADE; ++i) 
		{
			AreaStructReward info = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroupFromGarde(i);
			
			if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
				sprStarRewardIcon[i - 1].spriteName = "levelup_cony";
			else
				sprStarRewardIcon[i - 1].spriteName = "levelup_gem";
			
			SetTextIconCenter sc = sprStar[i-1].gameObject.GetComponent<SetTextIconCenter>();
			sc.SetText(Extern.GetByTheThousands( info.NormalReward ), false);
			
			labelStarGrade[i - 1].text = "x" + Extern.GetByTheThousands(info.RequireStars);
		}		
	}
	
	/// <summary>
	/// Index is zero-based, one less than the grade it stands for.
	/// </summary>
	void CreateStamp(int Index, bool IsAni)
	{
		aniStemp[Index].gameObject.SetActive(true);
		
		if(IsAni)
			StartStampEffect(Index);
	}
	
	void StartStampEffect(int Index)
	{
		//SetAnimation
		aniStemp[Index].skeleton.SetToSetupPose();
		aniStemp[Index].state.SetAnimation(0,"start", false);
		aniStemp[Index].state.AddAnimation(0,"wait", true, 0.00f);
		
		// The reward effect follows half a second after the stamp starts; it also continues the
		// chain by calling NewStampEffect.
		Invoke("CreateRewardEffect", 0.5f);
      
        Sound.Play(SND.DAILY_CHECK_SND, false, false);

	}
	
	void CreateRewardEffect()
	{
		AreaStructReward info = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem).GetSalesGroupFromGarde(newStampGrade);
		// The effect always uses the Gem money type and starts at the position of the star for
		// newStampGrade.
		GameExtern.Instance.CreateInGameMoneyEffect(MoneyTypes.Gem, info.NormalReward, sprStar[newStampGrade - 1].transform.localPosition, null);
		NewStampEffect();
	}
	
	/// <summary>
	/// Each call takes one grade from the front of newStampList and stamps it; with new_level [2,3]
	/// it stamps slot 1, then 0.5 s later rewards grade 2, then stamps slot 2, then rewards grade
	/// 3, then shows the close button. With an empty list, as in the first world, the button
	/// appears at once.
	/// </summary>
	void NewStampEffect()
	{
		if(newStampList.Count <= 0)
		{
			btnClose.gameObject.SetActive(true);
			UserMoneyUI.Instance.UpdateUserMoney(true);
			
			return;
		}
		
		newStampGrade = newStampList[0]; newStampList.RemoveAt(0);
		
		CreateStamp(newStampGrade - 1, true);
	}
	
	//Open모션 끝
	void EndStartEffect()
	{
		isOpenShowing = false;
		
		CreateStar ();
		
		NewStampEffect();
		
        // Outside info mode, reaching grade 1 sends an achievement keyed by the area.
        if (!isInfo && curGrade == 1)
            GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem);
  	}
	
	void ClickClose()
	{
		if( isOpenShowing )
		{
			return;
		}
		
		if(!isInfo)
		{
			// The welcome-shop popup is only a candidate after grade 1 of area A_0003; every other
			// level-up goes to the share and quest check instead.
			if(curGrade == 1 && GameExtern.Instance.AreaItem == AreaItems.A_0003)
			{
				if(JsonParse.Instance.GetWelcomeShopV3().CheckStatus())
					CheerUpShopPopup.Instance.Init(E_CONDITION_SHOP.WELCOME, null);
			}
			else
			{
				CircleManager.Instance.CheckShareAndQuestPopup();
			}
		}
		
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Release runs when the close animation finishes, so the objects stay alive until then.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
	}
	
	void Release()
	{
		Destroy(objShop);
		Destroy(objStar);
		Destroy(objPrefab);
		Destroy (this.gameObject);
	}
	
	/// <summary>
	/// Sends the new level with the session key and area id; the reply goes to
	/// RecvRestaurantLevelUp.
	/// </summary>
	void SendRestaurantLevelUp(int lv)
	{
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(GameExtern.Instance.GetAreaString(), "area_id");
		req.JsonInsertInt(lv, "level");
		req.DoneFun = RecvRestaurantLevelUp;
		req.m_nCmd = Cmds.RESTAURANT_LEVELUP;
		
		VirtualServer.Instance.PushPacket(req);
	}
	
	void RecvRestaurantLevelUp(JSONNode response, Errors error)
	{
		Destroy(objTransBg);
		
		// On an error the popup is never shown, though the backdrop has already been removed.
		if(error != Errors.NONE)
		{
			return;
		}
		
		JSONArray oldJsonArr = response["user"]["restaurant_level"]["old_level"].AsArray;
		// Only the last entry of old_level sets how many stamps are shown as already earned, e.g.
		// [0,1] gives 1.
		oldStamp = oldJsonArr[oldJsonArr.Count-1].AsInt;
		
		JSONArray newJsonArr = response["user"]["restaurant_level"]["new_level"].AsArray;
		for(int i = 0; i < newJsonArr.Count; ++i)
		{
			newStampList.Add(newJsonArr[i].AsInt);
		}
		
		Show(curGrade);
	}
}
