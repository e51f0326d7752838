/*
 * Shows a 28-day calendar of daily rewards in four rows of seven, stamps today's cell with an
 * animation, plays its reward effect, and on close moves on the flow that opened it. Init clears
 * other popups, registers this one, loads the cell template and calls CreatePopup, which builds
 * the grid, commits today's bonus and stores its reward. EndOpen, called when the open animation
 * ends, shows the helper and, if a today cell exists, hides the close button and runs
 * StartStampEffect after one second. That tween's end calls CreateRewardEffect, which shows the
 * money effect, logs it and brings the close button back. ClickClose proceeds once, after both
 * stages finish, and Release may then open the comeback popup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyRewardPopup : MonoBehaviour
{
	private static DailyRewardPopup _instance = null;
	GameObject objPrefab	= null;

	GameObject objNorma			= null;
	/// <summary>
	/// Cell template loaded in Init; CreatePopup instantiates it once for each of the 28 days.
	/// </summary>
	GameObject objDailyCell		= null;
	UIWidget widgetBg = null;
	
	/// <summary>
	/// Set by CreatePopup for the cell whose IsNew is 1; they stay null when there is no such day,
	/// and EndOpen then skips the stamp effect.
	/// </summary>
	UISprite sprTodayStamp		= null;
	UISprite sprTodayIcon		= null;

	bool isOpenCompleted	= false;
	bool isEffectCompleted	= false;
	/// <summary>
	/// True when opened from a UI button; it selects the analytics calls and the SendTriggerPacket
	/// argument in ClickClose.
	/// </summary>
	bool isUIBtn;

	/// <summary>
	/// Lets ClickClose run its body only once.
	/// </summary>
	bool isCloseStart		= false;

	int iRewardCount;
	MoneyTypes _RewardMoneyType;

	UIButton btnClose = null;

	public static DailyRewardPopup Instance
	{
		get
		{
			if( _instance == null)
			{
				_instance = FindObjectOfType(typeof(DailyRewardPopup)) as DailyRewardPopup;
				if (_instance == null)
				{
					GameObject go = new GameObject();
					go.name = "DailyRewardPopup";
					_instance = go.AddComponent( typeof( DailyRewardPopup ) ) as DailyRewardPopup;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objDailyCell = null;
	}
	
	public void Init(bool ui_btn)
	{
		isUIBtn = ui_btn;

		isOpenCompleted		= false;
		isEffectCompleted	= false;
		isCloseStart		= false;

		// Other popups are cleared before this one is registered.
		PopupUIManager.Instance.Clear();
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		objDailyCell = Resources.Load("Over100/WorldUI/DailyCell") as GameObject;
		CreatePopup();

		UIWidget [] lisSprite = objPrefab.GetComponentsInChildren<UIWidget>();
		for(int i=0; i<lisSprite.Length; i++)
		{
			if(lisSprite[i].name.Equals("Container"))
			{
				widgetBg = lisSprite[i];

				// The "Container" widget drives the open animation and is reused for the close
				// animation and the reward effect position.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}

		if (isUIBtn == false) 
		{
			GameAnalyticsManager.Instance.GAGameStartLog("open daily reward");
			GameAnalyticsManager.Instance.GAPopupLog ("2. daily reward show");
		}
	}

	void EndOpen()
	{
		isOpenCompleted = true;

		// norma
		CreateHelper();

		Sound.Play(SND.DAILY_CHECK_SND, false, false);

		if(sprTodayStamp != null)
		{
			btnClose.gameObject.SetActive(false);
			// The close button stays hidden until CreateRewardEffect shows it again.
			Invoke("StartStampEffect", 1.0f);
		}
		else
		{
			isEffectCompleted = true;
		}
	}

	/// <summary>
	/// Scales the stamp from 2.5 to 1 over 0.5 s with a bounce, then calls CreateRewardEffect by
	/// name on this object.
	/// </summary>
	void StartStampEffect()
	{
		sprTodayStamp.enabled = true;

		TweenScale tween = sprTodayStamp.gameObject.AddComponent<TweenScale>();
		tween.from = new Vector3(2.5f, 2.5f, 1.0f);
		tween.to = new Vector3(1.0f, 1.0f, 1.0f);
		tween.duration = 0.5f;
		tween.method = UITweener.Method.BounceIn;
		tween.callWhenFinished = "CreateRewardEffect";
		tween.eventReceiver = this.gameObject;
	}

	void CreateRewardEffect()
	{
		// The effect starts at the sum of the local positions of the icon's parent and the
		// container, placing it at today's cell in popup space.
		GameExtern.Instance.CreateInGameMoneyEffect(_RewardMoneyType, iRewardCount, sprTodayIcon.parent.transform.localPosition + widgetBg.transform.localPosition, null);
		UserMoneyUI.Instance.UpdateUserMoney(true);

		isEffectCompleted = true;
		btnClose.gameObject.SetActive(true);

		// Energy rewards have no case, so they are not logged here.
		switch(_RewardMoneyType)
		{
		case MoneyTypes.Gem:
			GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Gems", iRewardCount);
			break;
		case MoneyTypes.Coin:
			GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Conys", iRewardCount);
			break;
		case MoneyTypes.Tiara:
			GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Tiara", iRewardCount);
			break;
		case MoneyTypes.Ticket:
			GameAnalyticsManager.Instance.GAMoenyGetLog("daily reward", "DailyReward", "Ticket", iRewardCount);
			break;
		}
	}

	void CreateHelper()
	{
		// The helper may not appear; when ShowNorma returns null, no motion is set.
		objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-677.0f, -540.0f, 0.0f), 
		                                                 DIR.LEFT, 
		                                                 25, 
		                                                 objPrefab.transform);
		
		if(objNorma != null) {
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.HELLO, false);
		}
	}

	void CreatePopup()
	{
		int iOpenDay = 0;
		objPrefab	= Instantiate(Resources.Load("Over100/WorldUI/DailyRewardPopup")) as GameObject;
		GameObject obj = GameObject.Find("UI Root");
		objPrefab.transform.parent = obj.transform;
		objPrefab.transform.localScale = new Vector3(1f,1f,1f);

		List<DailyBonus> bonusList	= new List<DailyBonus>();
		// Indexed by iDay from 0 to 27, so the list must hold at least 28 entries.
		bonusList	= ModelManager.Instance.GetDailyData().GetBonusList();
		
		UI2DSprite spr = objPrefab.GetComponentInChildren<UI2DSprite>();
		
		const int iTotalDay = 28; // column 7, row 4
		
		for(int i=0; i<4; i++)
		{
			for(int j=0; j<7; j++)
			{
				GameObject objCell	= Instantiate(objDailyCell) as GameObject;
				// Cell (i, j) holds day i*7+j at x = -500 + 166j, y = 220 - 180i; for example, day
				// 9 (i=1, j=2) sits at (-168, 40).
				int iDay = i*7+j;
				objCell.name = "Day_" + iDay.ToString();
				objCell.transform.parent = spr.gameObject.transform;
				objCell.transform.localScale = new Vector3(1f,1f,1f);
				objCell.transform.localPosition = new Vector3(-500 + (j*166), 220 - (i*180), 0);
				
				UILabel [] lisLabel = objCell.GetComponentsInChildren<UILabel>();
				for(int x=0; x<lisLabel.Length; x++)
				{
					if(lisLabel[x].name.Equals("RewardCount"))
					{
						lisLabel[x].text = Extern.GetByTheThousands(bonusList[iDay].RewardCount);
						
						// IsNew 2 marks a claimed day (faded count, "off" icon, visible stamp), 1
						// marks today and any other value an upcoming day.
						if(bonusList[iDay].IsNew == 2)
						{
							Color col = lisLabel[x].color;
							col.a = 0.5f;
							lisLabel[x].color = col;
						}
					}
				}
				
				UISprite [] lisSprite = objCell.GetComponentsInChildren<UISprite>();
				for(int x=0; x<lisSprite.Length; x++)
				{
					if(lisSprite[x].name.Equals("Icon"))
					{
						int iIcon = (int)bonusList[iDay].Reward;
						if(bonusList[iDay].IsNew == 2)
						{
							lisSprite[x].spriteName = "icon_" + iIcon.ToString() + "_off";
						}
						else
						{
							lisSprite[x].spriteName = "icon_" + iIcon.ToString() + "_on";	
						}
						
						if(bonusList[iDay].IsNew == 1)
						{
							sprTodayIcon = lisSprite[x];
						}
					}
					else if(lisSprite[x].name.Equals("Stamp"))
					{
						lisSprite[x].spriteName = "stemp_en";
						
						if(bonusList[iDay].IsNew == 2) 
						{	
							lisSprite[x].enabled = true;
							
							// The integer Random.Range excludes its maximum, so each offset falls
							// from -10 to 9.
							int movePower = UnityEngine.Random.Range(-10, 10); // randomize
							int movePower2 = UnityEngine.Random.Range(-10, 10);
							lisSprite[x].transform.localPosition = new Vector3(movePower, movePower2, 0);
						}
						else if(bonusList[iDay].IsNew == 1) 	// today checked
						{	
							lisSprite[x].enabled = false;
							sprTodayStamp = lisSprite[x];
							// Today's bonus is committed while the grid is built; the stamp stays
							// hidden until StartStampEffect.
							ModelManager.Instance.GetDailyData().DoCommitBonus();
							iOpenDay = iDay;

							_RewardMoneyType = bonusList[iDay].Reward;
							iRewardCount = bonusList[iDay].RewardCount;
						}
						else // new
						{	
							lisSprite[x].enabled = false;
						}
					}
				}
			}
		}
		
		UIButton [] lisButton = objPrefab.GetComponentsInChildren<UIButton>();
		for(int i=0; i<lisButton.Length; i++)
		{			
			if(lisButton[i].name.Equals("CloseBtn"))
			{
				lisButton[i].onClick.Add(new EventDelegate(ClickClose));
				btnClose = lisButton[i];
				continue;
			}
		}
		
		// The prefab must contain this exact path, or the Find call yields null.
		UILabel text = objPrefab.transform.Find("Container/Bg/Label").gameObject.GetComponent<UILabel>();
		text.trueTypeFont = Config.Instance.FONT;
		text.text = Extern.GetMsg("WORLD_TEXT7");

		Dictionary<string, object> dicParam = new Dictionary<string, object>();
		dicParam.Clear();

		// Logs the 0-based index of today's cell, or 0 when there is none.
		dicParam.Add("Day", iOpenDay);
		GameLog.Instance.LogEvent("Daily Reward", dicParam);

		iOpenDay++;
	}
	
	// 닫기 버튼 클릭
	void ClickClose()
	{
		// Blocks closing until the open animation and the reward effect have both finished, and
		// ignores repeat clicks after the first close.
		if(!isOpenCompleted) {
			return;
		}
		
		if(!isEffectCompleted) {
			return;
		}
		
		if(isCloseStart) {
			return;
		}

		isCloseStart = true;
		GameExtern.Instance.m_Norma.HideNorma();
		
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");

		// If a CircleManager exists it takes the next step; otherwise the trigger packet is sent,
		// with true for an automatic open and false for a UI button open.
		if (CircleManager.IsCreatedInstance()) 
		{
			CircleManager.Instance.NextStep ();
		} else if (isUIBtn == false) {
			WorldManager.Instance.SendTriggerPacket(true);
		} else {
			WorldManager.Instance.SendTriggerPacket(false);
		}
		
		Sound.Play(SND.SELECT_BT_SND, false, false);

		if (isUIBtn == false) 
		{
			GameAnalyticsManager.Instance.GAGameStartLog("close daily reward");
		}
	}

	/// <summary>
	/// Runs after the close animation; once both objects are destroyed, the comeback reward popup
	/// opens if the daily data calls for it.
	/// </summary>
	void Release()
	{
		Destroy(objPrefab);
		Destroy(this.gameObject);

		if (ModelManager.Instance.GetDailyData ().ShowComebackBonusPopup ()) {
			ComeBackRewardPopup.Instance.Init();
		}
	}
}
