/*
 * Drives the in-stage HUD: it counts elapsed play time toward a limit and shows the time left,
 * shows coin progress against star thresholds, and keeps a queue of upcoming customer icons that
 * are let into the shop on a timer. InitGameInterface has to run first, because it loads the stage
 * limits for the current game mode, finds the child widgets by name and builds the icon queue that
 * Update, UpdateCoin and EnterShop rely on. Each frame, Update either advances the clock or, after
 * game over, turns leftover seconds into coins, and then advances the customer timer. Letting a
 * customer in chains through iTween callbacks, DoneEnterShop and then AddNextCustomerIcon, to
 * shift and refill the queue.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameInterface : MonoBehaviour {

	/// <summary>
	/// Elapsed seconds, counting up from zero; the time left is always derived as m_MaxPlayTime
	/// minus this value, and it is stored as bytes through MemEnc.
	/// </summary>
	byte [] _playtime;
	public float m_PlayTime { get {  return MemEnc.GetFloat(_playtime); } set { _playtime = MemEnc.SetFloat(value); } }

	/// <summary>
	/// Accumulates only in CheckPlayTime, and only on frames where the game is not paused.
	/// </summary>
	private byte [] _realplaytime;
	public float m_RealPlayTime { get {  return MemEnc.GetFloat(_realplaytime); } set { _realplaytime = MemEnc.SetFloat(value); } }

	private byte [] _maxplaytime;
	public float m_MaxPlayTime { get {  return MemEnc.GetFloat(_maxplaytime); } set { _maxplaytime = MemEnc.SetFloat(value); } }

	const int	MAX_NEXT_ICON = 4;

	private const int MAX_STAR = 5;

	private UILabel			m_labelPlayTime;
	private UILabel			m_labelMaxPlayer;
	private UILabel			m_labelCoin;
	private UIProgressBar 	m_CoinBar;
	private UIProgressBar 	m_CheckBar;
	private UIProgressBar 	m_CallTimeBar;
	private UISprite		m_ShopIcon;

	/// <summary>
	/// Coin thresholds, one per star; m_StarPos holds the matching x offsets along the coin bar.
	/// </summary>
	private List<int>		m_StarPoint = new List<int>();
	private List<float>		m_StarPos = new List<float>();
	private UISprite[]		m_StarImg = new UISprite[MAX_STAR];
	private bool[]			m_StarAni = new bool[MAX_STAR];
	private int 			m_MaxBarLen;
	

	private byte[] _maxcoin;
	public int m_MaxCoin { get { return MemEnc.GetInt(_maxcoin); } set { _maxcoin = MemEnc.SetInt(value); } }

	//손님 입장시간 조정
	private byte[] _addcustomertime;
	public float m_AddCustomerTime { get { return MemEnc.GetFloat(_addcustomertime); } set { _addcustomertime = MemEnc.SetFloat(value); } }
	
	private byte[] _customergentime;
	public int m_CustomerGenTime { get { return MemEnc.GetInt(_customergentime); } set { _customergentime = MemEnc.SetInt(value); } }

	List<GameObject> m_NextCustomerIcon = new List<GameObject>();

	const int WARNING_TIME = 10;

	bool		m_bWarning = false;
	GameObject	m_WarningObj;
	Sound 		m_WarningSnd;

	/// <summary>
	/// Pause and image tutorial freeze everything, including the customer timer; CheckAddCustomer
	/// still runs after game over but returns at once.
	/// </summary>
	void Update () 
	{
		if(GameManager.Instance.m_bPause)
			return;

		if(ImageTutorialManager.Instance.m_IsTutorial)
			return;

		if(!GameManager.Instance.m_bGameOver)
			CheckPlayTime();
		else
			TimeBonusEffect();

		CheckAddCustomer();
	}

	void CheckAddCustomer()
	{
		if(TutorialManager.Instance.m_IsTutorial && CustomerManager.Instance.m_CustomerCnt == 1)
			return;

		if(GameManager.Instance.m_bGameOver)
			return;

		if(GameManager.Instance.m_bTimeOver)
			return;

		// Customer C_2008 replaces the stage interval with a fixed 0.7 s. For example, with
		// m_CustomerGenTime 5, the bar fills after 5 s; if EnterShop then fails, the timer keeps
		// running, the bar stays full and entry is retried every frame.
		if(CustomerManager.Instance.GetNowCustomer() != GuestItems.C_2008)
		{
			m_AddCustomerTime += Time.deltaTime;
			if(m_AddCustomerTime/m_CustomerGenTime >= 1.0f)
			{
				m_CallTimeBar.value = 1.0f;
				if(EnterShop()) m_AddCustomerTime = 0.0f;
			}
			else
				m_CallTimeBar.value = m_AddCustomerTime/m_CustomerGenTime;
		}
		else
		{
			m_AddCustomerTime += Time.deltaTime;
			if(m_AddCustomerTime/0.7f >= 1.0f)
			{
				m_CallTimeBar.value = 1.0f;
				if(EnterShop()) m_AddCustomerTime = 0.0f;
			}
			else
			m_CallTimeBar.value = m_AddCustomerTime/0.7f;
		}
	}

	/// <summary>
	/// The order matters: the stage limits are loaded before the star positions are computed, and
	/// the widgets are found before UpdatePlayTimeUI and UpdateCoin use them.
	/// </summary>
	public void InitGameInterface(ModelManager model)
	{
		m_AddCustomerTime = 0.0f;

		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL:
			m_CustomerGenTime = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).NextGenTime;
			m_StarPoint = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Stars;
			m_MaxCoin = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).MaxCoin;
			m_MaxPlayTime = JsonParse.Instance.PlayTimeCorrection(GameExtern.Instance.AreaItem, JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage).Playtime); //normal에 level config
			break;
		case GameMode.MASTER:
			m_CustomerGenTime = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).NextGenTime;
			m_StarPoint = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Stars;
			m_MaxCoin = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).MaxCoin;
			m_MaxPlayTime = JsonParse.Instance.PlayTimeCorrection(GameExtern.Instance.AreaItem, JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage).Playtime);
			break;
		case GameMode.RANKING:
			m_CustomerGenTime = CustomerManager.Instance.GetIncomtime();
			m_StarPoint = RankingEvent.Instance.GetCurrentRankingStage().GoalScore;
			// In ranking mode the bar's maximum is the fifth goal score, so the bar is full
			// exactly at the last star.
			m_MaxCoin = RankingEvent.Instance.GetCurrentRankingStage().GoalScore[4];
			m_MaxPlayTime = JsonParse.Instance.PlayTimeCorrection(GameExtern.Instance.AreaItem, RankingEvent.Instance.GetCurrentRankingStage().PlayTime);
			break;
		default:
			break;
		}

		GameObject uiRoot = GameObject.Find("UI Root");
		gameObject.transform.parent = uiRoot.transform;
		gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );

		//PlayTime UI
		StageLog.Instance.SetMaxPlayTime((int)m_MaxPlayTime); //최초시간 로그
		StageLog.Instance.SetInteriorTime(GameManager.Instance.GetInteirorValue(UpgradeAttribute.PlayTime));
		StageLog.Instance.SetCostumeTime(ModelManager.Instance.GetCostumeData().GetTotalValue(UpgradeAttribute.PlayTime, GameExtern.Instance.AreaItem));

		m_MaxPlayTime += GameManager.Instance.GetInteirorValue(UpgradeAttribute.PlayTime);
		m_MaxPlayTime += ModelManager.Instance.GetCostumeData().GetTotalValue(UpgradeAttribute.PlayTime, GameExtern.Instance.AreaItem);
		

		UILabel[] Label = gameObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in Label)
		{
			if(label.name.Equals ("PlayTime"))
				m_labelPlayTime = label;
			if(label.name.Equals ("MaxPlayer"))
			{
				m_labelMaxPlayer = label;

				if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
				{
					m_labelMaxPlayer.GetComponentInChildren<UIWidget>().pivot = UIWidget.Pivot.Center;
				}
			}
			if(label.name.Equals ("Coin"))
				m_labelCoin = label;
		}

		//Coin UI
		UISprite[] Sprite = gameObject.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in Sprite)
		{
			if(sprite.name.Contains("Star_"))
			{
				int Idx = System.Convert.ToInt32(sprite.name.Replace("Star_", string.Empty));
				m_StarImg[Idx] = sprite;
			}
			if(sprite.name.Equals("CoinBar_Front"))
				m_MaxBarLen = sprite.width;
			if(sprite.name.Equals("ShopIcon"))
			{
				m_ShopIcon = sprite;
				sprite.spriteName = "thema_" + GameExtern.Instance.GetAreaString();
			}
		}

		//Pause Btn
		UIButton[] Button = gameObject.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in Button)
		{
			if(button.name.Equals ("PauseBtn"))
			{
				EventDelegate eventDel = new EventDelegate(ClickPauseBtn);
				EventDelegate.Add(button.onClick, eventDel);
			}

		}

		UIProgressBar[] progressbar = gameObject.GetComponentsInChildren<UIProgressBar>();
		foreach(UIProgressBar bar in progressbar)
		{
			if(bar.name.Equals("CoinBg"))
				m_CoinBar = bar;
			if(bar.name.Equals("CallTimeBg"))
				m_CallTimeBar = bar;
			if(bar.name.Equals("CheckBg"))
			{
				// The check bar is kept only in master mode; elsewhere it is hidden and m_CheckBar
				// stays null, which UpdatePlayTimeUI tests for.
				switch(GameExtern.Instance.m_GameMode)
				{
				case GameMode.NORMAL:
				case GameMode.RANKING:
					bar.gameObject.SetActive(false);
					break;
				case GameMode.MASTER:
					m_CheckBar = bar;
					break;
				default:
					break;
				}
			}
		}

		// This needs m_MaxBarLen from the sprite loop. For example, a 400 px bar, a star at 300
		// and m_MaxCoin 1000 give an offset of 120 px.
		for(int i = 0;i < m_StarPoint.Count;++i)
		{
			m_StarPos.Add(m_MaxBarLen * ((float)m_StarPoint[i]/(float)m_MaxCoin));
			SetStarReposition(i, (int)m_StarPos[i]);
		}


		UpdatePlayTimeUI();
		UpdateCoin();

		//ㅋ1, 2, 3, 4 ... 만큼 넌텀만들기
		for (int idx = 0; idx < GetNextIconMaxCount(); ++idx)
			CreateNextCustomerIcon(idx, new Vector3(1, 1, 1));
	}

	/// <summary>
	/// Returns the smaller of the stage's customer count and four, so the queue never shows more
	/// than four icons.
	/// </summary>
	int GetNextIconMaxCount()
	{
		int maxCount = CustomerManager.Instance.GetMaxCustomerCount();

		if (maxCount < MAX_NEXT_ICON)
			return maxCount;

		return MAX_NEXT_ICON;
	}

	/// <summary>
	/// Pausing is refused once the truncated time left reaches zero, which is why the last
	/// fractional second cannot be paused.
	/// </summary>
	public void ClickPauseBtn()
	{
		if(GameManager.Instance.m_bPause)
			return;

		if(CheckTimeOver())
			return;

		GameManager.Instance.m_bPause = true;

		//Pause에 있을 renterer를 찾아서 off해줌
		ThemeManager.Instance.m_ObjShop.SendMessage("PauseGame");

		//ready만들기
		CustomerManager.Instance.Pause();

		PausePopup.Instance.Init();
	}

	public void ResumeGame()
	{
		GameManager.Instance.m_bPause = false;

		ThemeManager.Instance.m_ObjShop.SendMessage("ResumeGame");

		//ready만들기
		CustomerManager.Instance.Resume();
	}

	void SetStarReposition(int idx, int pos)
	{
		Vector3 tempPos = m_StarImg[idx].transform.localPosition;
		
		// Offsets are measured from the bar's left edge, which sits at minus half the width around
		// a centred pivot. For example, width 400 and offset 120 give x = -80.
		tempPos.x = -(m_MaxBarLen/2)+pos;
		
		m_StarImg[idx].transform.localPosition = tempPos;
	}

	protected void CheckPlayTime()
	{
		if(TutorialManager.Instance.m_IsTutorial)
			return;

		// The time limit is checked after the label update, so the frame that crosses the limit
		// shows the clamped value only on the next refresh.
		m_PlayTime += Time.deltaTime;
		UpdatePlayTimeUI();

		if(m_PlayTime >= m_MaxPlayTime)
		{
			m_PlayTime = m_MaxPlayTime;
			GameManager.Instance.TimeOver();
		}

		// This is checked again here, after TimeOver has run.
		if(!GameManager.Instance.m_bPause)
			m_RealPlayTime += Time.deltaTime;
	}

	public bool CheckTimeOver()
	{
		// The cast truncates toward zero, so 0.9 s left already counts as time over.
		if((int)(m_MaxPlayTime - m_PlayTime) <= 0)
			return true;

		return false;
	}

	/// <summary>
	/// This runs once per frame after game over: each call spends one whole second and pays
	/// TimeBonus, until the limit is hit. For example, 3.5 s left pays three bonuses, and the
	/// fourth call clamps the time and ends the effect.
	/// </summary>
	public void TimeBonusEffect()
	{
		if(m_PlayTime >= m_MaxPlayTime)
		return;

		AreaStructV2 areaItemInfo = JsonParse.Instance.GetItemInfo(GameExtern.Instance.AreaItem);

		++m_PlayTime;
		UpdatePlayTimeUI();

		if(m_PlayTime >= m_MaxPlayTime)
		{
			m_PlayTime = m_MaxPlayTime;
			GameManager.Instance.EndTimeBonusEffect();
		}
		else
		{
			GameManager.Instance.m_TotalCoin += areaItemInfo.TimeBonus;
			GameManager.Instance.UpdateUI();
		}
	}
	public int GetRemainingTime()
	{
		return (int)(m_MaxPlayTime - m_PlayTime);
	}

	/// <summary>
	/// Bonus seconds are taken off the elapsed time. For example, with 3 s elapsed and sec 5, the
	/// elapsed time becomes -2, so fixSec = 5 - (-2) = 7 and the elapsed time is clamped to 0; the
	/// green highlight then lasts fixSec seconds.
	/// </summary>
	public void AddPlayTime(int sec)
	{
		StageLog.Instance.SetBonusTime(sec);

		int fixSec = sec;    //fixSec는 Play Time 시간을 나타내며 PlayTime이 음수가 되지 않으면 scale color를 조절한다

		m_PlayTime -= sec;

		if(m_PlayTime <= 0.0f)
		{
			fixSec = fixSec - (int)m_PlayTime;
			m_PlayTime = 0.0f;
		}

		m_labelPlayTime.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
		m_labelPlayTime.color = Color.green;
		Invoke("OrgColor", fixSec);

		// The warning is cleared only when the bonus lifts the time left back above ten seconds.
		if(m_MaxPlayTime - m_PlayTime > WARNING_TIME)
			DeleteWarning();
	}

	void OrgColor()
	{
		m_labelPlayTime.transform.localScale = new Vector3(1, 1, 1);
		m_labelPlayTime.color = Color.white;
	}

	void UpdatePlayTimeUI()
	{
		// For example, 125.4 s left shows as "02:05".
		float curPlayTime = (m_MaxPlayTime - m_PlayTime);

		int min = (int)(curPlayTime / 60.0f);
		int sec = (int)(curPlayTime % 60.0f);

		m_labelPlayTime.text = string.Format("{0:00}:{1:00}", min, sec);
		m_labelMaxPlayer.text = CustomerManager.Instance.GetCurrentCustomerCount();

		// This fires on every frame while the time left is between 9 and 10 s; CreateWarning's
		// flag makes sure only one warning object and one sound are created.
		if(curPlayTime >= (WARNING_TIME -1) && curPlayTime <= WARNING_TIME)
		{
			CreateWarning();

			//10초 남았을때 커튼 닫기, 불꽃놀이 마무리 짓기, UI강조하기
			switch(GameExtern.Instance.AreaItem)
			{
			
			case AreaItems.A_0016:BakeryCurtain.Instance.CurtainClose();break;
			case AreaItems.A_0017:FireworkManager.Instance.Finale();break;

			}
		}

		if(m_CheckBar != null)
			m_CheckBar.value = GameManager.Instance.GetCheckScorePercent();
	}

	void CreateWarning()
	{
		// The flag is cleared only by DeleteWarning, so a later drop below ten seconds can warn
		// again.
		if(m_bWarning || GameManager.Instance.m_bTimeOver || GameManager.Instance.m_bGameOver)
			return;

		m_bWarning = true;
		m_WarningObj = Instantiate(Resources.Load("Prefabs/Box/Warning")) as GameObject;
		m_WarningSnd = Sound.Play(SND.CLOSE_ALARM_SND);
	}

	public void DeleteWarning()
	{
		if(m_WarningSnd)
			m_WarningSnd.Stop();

		m_bWarning = false;
		Destroy(m_WarningObj);
	}

	public void UpdateCoin()
	{
		// The star loop resets every sprite on each call, but the pop animation is latched in
		// m_StarAni, so each star pops at most once per stage even if coins fall and rise again.
		m_CoinBar.value = (float)GameManager.Instance.m_TotalCoin / (float)m_MaxCoin;
		m_labelCoin.text = string.Format("{0:#,0}" , GameManager.Instance.m_TotalCoin);

		for(int i = 0;i < m_StarPoint.Count;++i)
		{
			if(GameManager.Instance.m_TotalCoin >= m_StarPoint[i])
			{
				if(!m_StarAni[i])
				{
					m_StarAni[i] = true;
					StarScaleAni(m_StarImg[i].gameObject);
				}

				//star image change (획득시 변경)
				if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
					m_StarImg[i].spriteName = "ui_18";
				else
					m_StarImg[i].spriteName = "ui_11";
			}
			else
			{
				//star image change(획득 미완시 변경)
				if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
					m_StarImg[i].spriteName = "ui_17";
				else
					m_StarImg[i].spriteName = "ui_10";
			}
		}
	}

	/// <summary>
	/// Scales by 2 and then, in DoneStarScaleAni, by 0.5, so the star ends at its starting size.
	/// </summary>
	void StarScaleAni(GameObject obj)
	{
		Hashtable initScale = new Hashtable();
		initScale.Add("x", 2);
		initScale.Add("y", 2);
		initScale.Add("time", 0.2f);
		initScale.Add("easetype", iTween.EaseType.linear);
		initScale.Add("oncomplete", "DoneStarScaleAni");
		initScale.Add("oncompletetarget", gameObject);
		initScale.Add("oncompleteparams", obj);

		iTween.ScaleBy(obj, initScale);
	}

	void DoneStarScaleAni(GameObject obj)
	{
		Hashtable initScale = new Hashtable();
		initScale.Add("x", 0.5f);
		initScale.Add("y", 0.5f);
		initScale.Add("time", 0.2f);
		initScale.Add("easetype", iTween.EaseType.linear);
		
		iTween.ScaleBy(obj, initScale);
	}

	/// <summary>
	/// Icons sit under the shop icon, 100 units apart starting at x 113; for example, idx 2 goes to
	/// x 313. Each icon takes the head of m_CustomerIconList and removes it, so the list drains as
	/// the icons are made.
	/// </summary>
	void CreateNextCustomerIcon(int idx, Vector3 scale)
	{
		GameObject useItem = Instantiate(Resources.Load("Prefabs/UI/NextCustomerIcon")) as GameObject;
		UISprite icon = useItem.GetComponent<UISprite>();

		useItem.transform.parent = m_ShopIcon.transform;
		useItem.transform.localScale = scale;
		useItem.transform.localPosition = new Vector3(113+(idx*100), 0.0f, -1.0f);

		string customerIcon = CustomerManager.Instance.m_CustomerIconList[0];
		icon.spriteName = customerIcon;
		CustomerManager.Instance.m_CustomerIconList.Remove(customerIcon);
		
		m_NextCustomerIcon.Add(useItem);
	}

	/// <summary>
	/// Returns false without side effects when the queue is empty or no chair is free, so the
	/// caller keeps the timer full and retries. On success, the front icon moves 0.2 left, shrinks
	/// and passes its starting x to DoneEnterShop.
	/// </summary>
	bool EnterShop()
	{
		if(m_NextCustomerIcon.Count <= 0)	//다음 손님이 없으면 exit
			return false;

		int emptyIdx = ChairManager.Instance.GetEmptyChairIndex();   //빈의자 확인후
		if(emptyIdx == -1)
			return false;

		GameObject moveObj = m_NextCustomerIcon[0];
		Hashtable enterShop = new Hashtable();    //나머지 icon들 한칸씩 앞으로 땡기고 못들어간 icon은 커졌다가 사라짐
		enterShop.Add("x", moveObj.transform.position.x - 0.2f);
		enterShop.Add("time", 0.3f);
		enterShop.Add("easetype", iTween.EaseType.linear);
		enterShop.Add("oncomplete", "DoneEnterShop");
		enterShop.Add("oncompletetarget", gameObject);
		enterShop.Add("oncompleteparams", moveObj.transform.position.x);

		iTween.MoveTo(moveObj, enterShop);

		Hashtable sclae = new Hashtable();
		sclae.Add("x", 0.2f);
		sclae.Add("y", 0.2f);
		sclae.Add("time", 0.3f);
		sclae.Add("easetype", iTween.EaseType.linear);

		iTween.ScaleBy(moveObj, sclae);

		CustomerManager.Instance.CreateCustomer(emptyIdx);  //다음 손님 직업, 표창식, panic 라벨 유무 만들기

		return true;
	}

	/// <summary>
	/// Each remaining icon slides to its predecessor's x, with the chain starting from the x the
	/// entered icon had, so the queue moves up one slot.
	/// </summary>
	void DoneEnterShop(float pos)
	{
		Destroy(m_NextCustomerIcon[0]);
		m_NextCustomerIcon.Remove(m_NextCustomerIcon[0]);

		float nextPos = pos;
		for (int i = 0; i < m_NextCustomerIcon.Count; ++i) 
		{
			iTween.MoveTo(m_NextCustomerIcon[i], iTween.Hash("x", nextPos, "time", 0.5f));			
			nextPos = m_NextCustomerIcon[i].transform.position.x;
		}

		Invoke("AddNextCustomerIcon", 0.5f);

		if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
			CustomerManager.Instance.AddRankingCustomer();
	}

	void AddNextCustomerIcon()
	{
		if(CustomerManager.Instance.m_CustomerIconList.Count <= 0)
			return;

		// The new icon fills the last slot at scale 0.2, and the ScaleBy of 5 below brings it back
		// to 1.
		int idx = GetNextIconMaxCount()-1;

		CreateNextCustomerIcon(idx, new Vector3(0.2f, 0.2f, 1.0f));

		GameObject obj = m_NextCustomerIcon[idx];

		Hashtable initScale = new Hashtable();
		initScale.Add("x", 5);
		initScale.Add("y", 5);
		initScale.Add("time", 0.2f);
		initScale.Add("easetype", iTween.EaseType.linear);

		iTween.ScaleBy(obj, initScale);
	}

	/// <summary>
	/// Setting the elapsed time to the limit makes TimeBonusEffect return at once, so no time bonus
	/// is paid.
	/// </summary>
	public void ZeroTimeBonus()
	{
		m_PlayTime = m_MaxPlayTime;
	}
}
