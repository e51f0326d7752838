/*
 * Runs the end-of-stage result popup. Init takes the round's scores, compares the total against
 * the stage's star thresholds to get success and a star count, records quest triggers and
 * analytics, and then builds the prefab through CreatePopup and SetResultState. When the open
 * tween finishes, EndOpen starts the count-up that Update advances each frame. When the counter
 * reaches the first threshold, the star animation and the gem effects begin. HelperAct marks the
 * popup as open, which lets the buttons act. OK, next stage and retry all close through
 * PopupUIManager, which calls CloseResultPopup; that either fades to the stage scene or opens
 * master mode. A gift-box event hides the buttons until its open and reward animations have
 * played.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class ResultPopup : MonoBehaviour {

	private static ResultPopup _instance = null;
	/// <summary>
	/// Lazy singleton. It returns the cached component, otherwise finds one in the scene, otherwise
	/// creates a GameObject named "ResultPopup" and adds this component. The Unity bool check also
	/// treats a destroyed instance as missing.
	/// </summary>
	public static ResultPopup Instance
	{ get {
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(ResultPopup)) as ResultPopup;
				if(!_instance)
				{
					GameObject container = new GameObject("ResultPopup");
					_instance = container.AddComponent(typeof(ResultPopup)) as ResultPopup;
				}
			}
			return _instance;
		}
	}

	/// <summary>
	/// Instantiated popup hierarchy. Every widget field below is located inside it by child name in
	/// CreatePopup, and Release destroys it.
	/// </summary>
	private GameObject objPrefab;

	private SkeletonAnimation skelaniNormalStarEffect;
	private SkeletonAnimation skelaniMasterStarEffect;
	private SkeletonAnimation skelaniFailEffect;

	private SkeletonAnimation saNewRecordEffect;

	/// <summary>
	/// Gem effects indexed by the number after "GemEffect_" in the child's name. They are filled
	/// only in normal mode.
	/// </summary>
	private SkeletonAnimation[] saGem = new SkeletonAnimation[3];

	private SkeletonAnimation saGiftBox;

	private UILabel labelReceipts;
	private UILabel labelTip;
	private UILabel labelTimeBonus;
	private UILabel labelTotal;

	private UILabel labelTiara;

	private UIButton btnOk;
	private UIButton btnNextStage;
	private UIButton btnGiftBox;
	private UIButton btnRetry;

	private UISprite sprMentBack;

	private UIWidget	widgetBg;

	private GameObject	objNorma;
	private GameObject	objFlowerEffect;

	/// <summary>
	/// True when the total reaches the first star threshold. CreatePopup, SetResultState and the
	/// count-up all branch on it.
	/// </summary>
	private bool	isSuccess = false;

	private int receiptsScore = 0;
	private int tipScore = 0;
	private int timeBonusScore = 0;
	private int tiaraScore = 0;
	private int totalScore = 0;
	private int addEnergy = 0;
	private bool isNewRecord = false;

	/// <summary>
	/// Seconds elapsed in the score count-up. Init resets it, and UpdateScoreEffect advances it.
	/// </summary>
	private float changAniTime = 0f;

	private bool isScoreAni = false;

	/// <summary>
	/// Gift-box reward picked in Init. GB_0000 means no gift box, and eventName feeds the box
	/// animation names.
	/// </summary>
	private StageGiftBox eventType = StageGiftBox.GB_0000;
	private int eventValue = 0;
	private string eventName =string.Empty;

	private bool[] isGemEffectStart = new bool[3];

	private SkeletonAnimation boxEventAni;
	private BOX_MOTION curBoxMotion;

	/// <summary>
	/// Length of the count-up in seconds, set in SetResultState from the star or fail animation.
	/// </summary>
	private float scoreAniTime = 0f;

	private string curAniName = string.Empty;

	private bool isNonService = false;

	/// <summary>
	/// Set in HelperAct. ClickOK and ClickNextStage ignore clicks until then, and isCloseStart
	/// stops ClickOK from starting a second close.
	/// </summary>
	private bool isOpenCompleted = false;
	private bool isCloseStart = false;

	private int oldStarCount = 0;
	private int curStarCount = 0;

	/// <summary>
	/// Per-star score thresholds from the stage settings. Index 0 is the score needed to succeed.
	/// </summary>
	private List<int> starScoreList;

	private float[] positionStarBack = new float[3];

	/// <summary>
	/// Set by ClickRetry. It blocks repeated retries and makes CheckMasterOpen return false, so the
	/// close goes to the stage scene.
	/// </summary>
	private bool m_bRunRetry = false;

	/// <summary>
	/// Clearing the static field makes the next Instance access search the scene or create a new
	/// popup.
	/// </summary>
	void OnDestroy(){
		_instance = null;
		objPrefab = null;
		objFlowerEffect = null;
	}

	// Update is called once per frame
	void Update () {
		// Only the score count-up runs per frame, and it does nothing until EndOpen sets
		// isScoreAni.
		UpdateScoreEffect();
	}

	/// <summary>
	/// Call once per result. The fields set here must be ready before CreatePopup, which reads
	/// isSuccess, curStarCount, oldStarCount and eventType. Returns whether the stage was cleared.
	/// </summary>
	public bool Init(int Receipts, int Tip, int TimeBonus, int Tiara, int OldStar, int OldScore, int EventGem, int EventCoin, int EventTiara, bool IsNonService, int energy){
		// When several event amounts are positive, later checks overwrite earlier ones, so tiara
		// beats coin and coin beats gem. For example, EventGem 2 and EventCoin 5 give GB_0002 with
		// name "cony_5".
		if(EventGem > 0){
			eventType = StageGiftBox.GB_0001;
			eventValue = EventGem;
			eventName = "jem_"+eventValue;
		}

		if(EventCoin > 0){
			eventType = StageGiftBox.GB_0002;
			eventValue = EventCoin;
			eventName = "cony_"+EventCoin;
		}

		if(EventTiara > 0){
			eventType = StageGiftBox.GB_0005;
			eventValue = EventTiara;
			eventName = "tiara_"+EventTiara;
		}

		addEnergy = energy;

		isOpenCompleted = false;
		isCloseStart = false;

		isNonService = IsNonService;

		PopupUIManager.Instance.AddPopup(gameObject);

		receiptsScore = Receipts;
		tipScore = Tip;
		timeBonusScore = TimeBonus;
		tiaraScore = Tiara;

		// The tiara score is not added to the total; it only fills its own label in master mode.
		totalScore = receiptsScore + tipScore + timeBonusScore;

		changAniTime = 0f;

		isScoreAni = false;
		isNewRecord = false;

		// Thresholds come from the current area's normal or master stage settings.
		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL :
				starScoreList = JsonParse.Instance.GetNormalStageSetting(GameExtern.Instance.AreaItem,GameExtern.Instance.NormalStage).Stars;
				break;
			case GameMode.MASTER :
				starScoreList = JsonParse.Instance.GetMasterStageSetting(GameExtern.Instance.AreaItem,GameExtern.Instance.MasterStage).Stars;
				break;
		}

		// Example: thresholds [100, 200, 300] with a total of 250 give success and two stars,
		// because 100 and 200 are both at or below 250.
		if(totalScore < starScoreList[0])
		{
			isSuccess = false;
			curStarCount = 0;
			Sound.Play(SND.RESULT_FALE_SND);
		}
		else
		{
			isSuccess = true;
			for(int i=0; i<starScoreList.Count; i++)
			{
				if(starScoreList[i] <= totalScore)
				{
					curStarCount++;	
				}
			}

			// Next stage is clamped to the area's stage count. In normal mode, reaching the end
			// sends ranking info when a ranking event is in play and the area is not open in it.
			int areaMaxStage = 0;
			int nextFocusStage = 0;

			switch(GameExtern.Instance.m_GameMode)
			{
			case GameMode.NORMAL :

				areaMaxStage = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
				nextFocusStage = GameExtern.Instance.NormalStage + 1;

				if(nextFocusStage >= areaMaxStage)
				{
					if((RankingEvent.Instance.State == RankingRunningState.PLAY) && (false == RankingEvent.Instance.CheckAreaOpen(GameExtern.Instance.AreaItem)))
						RankingEvent.Instance.SendRankingInfoPacket();

					nextFocusStage = areaMaxStage;
				}
				break;
			case GameMode.MASTER :

				areaMaxStage = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);
				nextFocusStage = GameExtern.Instance.MasterStage + 1;

				if(nextFocusStage >= areaMaxStage)
				{
					nextFocusStage = areaMaxStage;
				}
				break;
			}
		}
		// Set before CreatePopup, which hides the gems for stars already earned in earlier plays.
		oldStarCount = OldStar;

		CreatePopup();

		// The open tween runs on the "Back" widget, and PopupUIManager calls EndOpen by name when
		// it ends. widgetBg is later the close-tween target and the anchor for the rank and reward
		// views.
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		UIWidget bgWidget = System.Array.Find(widgets, a => a.name.Equals("Back"));
		if(bgWidget != null){
			widgetBg = bgWidget;	
			PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, gameObject, "EndOpen");
		}

		// Quest triggers: 0 stars, the first star on this stage, time bonus, and newly gained
		// stars. For example, old 1 and current 3 add 2 to C_2003.
		if (curStarCount == 0) {
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1006,1);
		}
		if (oldStarCount == 0 && curStarCount >= 1) {
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1004,1);
		}
		if (TimeBonus > 0) {
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_1007,TimeBonus);
		}
		if (oldStarCount < curStarCount) {
			ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2003,curStarCount-oldStarCount);
		}
		if (GameManager.Instance.m_TimeBonus > 0) {
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1011, GameManager.Instance.m_TimeBonus);
		}
		if (!GameManager.Instance.m_UseTrashCan) {
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1013,1);
		}
		// Play time is truncated to whole units before it is reported.
		int stagePlayTime = (int)GameManager.Instance.m_GameUI.m_PlayTime;
		ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1012,stagePlayTime);
		//stage
		if (totalScore > 0) {
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1015,totalScore);
		}
		if (Tip > 0) {
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1016,Tip);
		}
		// A new record needs a total strictly above the previous score. The flag later plays the
		// new-record effect after the star animation.
		if (OldScore < totalScore) {
			isNewRecord = true;
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1019, 1);
		}
		//star
		if (curStarCount >= 3) {
			ModelManager.Instance.GetGuestQuestManager().AddQuest(GuestQuestItems.GQ_1023, 1);
		}



		// Sent after all AddTrigger and AddQuest calls, so the accumulated quest string goes out
		// in one packet.
		SendQuestPacket();

		// Analytics payload. Each used item adds a key "Use Item ID_0", "Use Item ID_1" and so on,
		// after the count.
		Dictionary<string, object> endParam = new Dictionary<string, object>();
		endParam.Clear();
		endParam.Add("Current Theme", GameExtern.Instance.GetAreaString());
		endParam.Add("Current Mode", GameExtern.Instance.m_GameMode.ToString());
		endParam.Add("Current Stage", GameExtern.Instance.GetStage());
		endParam.Add("Previous Star", OldStar);
		endParam.Add("Current Star", curStarCount);
		endParam.Add("Bonus Time", TimeBonus);
		endParam.Add("Previous Coin", OldScore);
		endParam.Add("Curent Coin", totalScore);
		endParam.Add("Use Item Count", GameExtern.Instance.m_UseItemList.Count);
		for(int i=0;i<GameExtern.Instance.m_UseItemList.Count;i++)
			endParam.Add("Use Item ID_"+i, GameExtern.Instance.m_UseItemList[i].ToString());

		GameLog.Instance.LogEvent("Game Result", endParam);

		return isSuccess;
	}

	private void CreatePopup(){
		// Loads the popup prefab, parents it under "UI Root" at unit scale, and raises it 50
		// units.
		objPrefab = Instantiate (Resources.Load ("Obnonex/GameUI/ResultPopup")) as GameObject;
		GameObject rootObj = GameObject.Find ("UI Root");
		objPrefab.transform.parent = rootObj.transform;
		objPrefab.transform.localScale = new Vector3 (1f, 1f, 1f);

		objPrefab.transform.localPosition = new Vector3 (0f, 50f, 0f);


		UISprite Bg = objPrefab.transform.Find("Back/Bg").gameObject.GetComponent<UISprite>();
		UISprite Bg_1 = objPrefab.transform.Find("Back/Bg_1").gameObject.GetComponent<UISprite>();
		// Master mode swaps both background sprites; normal mode keeps the prefab's sprites.
		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL :
			break;
			case GameMode.MASTER :
				Bg.spriteName = "box_r_1";
				Bg_1.spriteName = "box_r_3";
			break;
		}

		// Each Spine child is routed by name. The star effect of the mode not being played is
		// hidden.
		SkeletonAnimation[] saStar = objPrefab.GetComponentsInChildren<SkeletonAnimation>();
		foreach(SkeletonAnimation star in saStar)
		{
			if(star.name.Equals("NormalStarSpine"))
			{
				skelaniNormalStarEffect = star;

				if(GameExtern.Instance.IsMasterMode)
					skelaniNormalStarEffect.gameObject.SetActive(false);
			}
			else if(star.name.Equals("MasterStarSpine"))
			{
				skelaniMasterStarEffect = star;
				if(GameExtern.Instance.IsNormalMode)
					skelaniMasterStarEffect.gameObject.SetActive(false);
			}
			else if(star.name.Contains("GemEffect_"))
			{
				switch(GameExtern.Instance.m_GameMode)
				{
				case GameMode.NORMAL :
					// The index comes from the name suffix, so "GemEffect_1" gives 1. Each gem
					// gets its own completion handler that hides it.
					int index = System.Convert.ToInt32(star.name.Replace("GemEffect_",string.Empty));
					saGem[index] = star;
					saGem[index].skeleton.SetSlotsToSetupPose();
					saGem[index].state.ClearTrack(0);
					if(index == 0)
					{
						saGem[index].state.Complete += new Spine.AnimationState.CompleteDelegate(GemEndMotion_0);
					}
					else if(index == 1)
					{
						saGem[index].state.Complete += new Spine.AnimationState.CompleteDelegate(GemEndMotion_1);
					}
					else
					{
						saGem[index].state.Complete += new Spine.AnimationState.CompleteDelegate(GemEndMotion_2);
					}
					isGemEffectStart[index] = false;
					// Gems are hidden on failure and for stars earned before. With oldStarCount 1,
					// gem 0 is hidden and gems 1 and 2 stay.
					if(!isSuccess)
					{
						saGem[index].gameObject.SetActive(false);
					}
					else
					{
						if(index < oldStarCount)
						{
							saGem[index].gameObject.SetActive(false);
						}
					}
					break;
				case GameMode.MASTER :
					star.gameObject.SetActive(false);
					break;
				}

			}
			else if(star.name.Equals("NewRecordEffect"))
			{
				saNewRecordEffect = star;
				saNewRecordEffect.gameObject.SetActive(false);
			}
			else if(star.name.Equals("FailEffect"))
			{
				skelaniFailEffect = star;
				skelaniFailEffect.gameObject.SetActive(false);
			}
		}


		// The message under MentBack depends on the star count and isNonService. Three or more
		// stars hide it, and so does a successful round with a gift-box event.
		UISprite[] sprTemp = objPrefab.GetComponentsInChildren<UISprite>();
		foreach(UISprite spr in sprTemp)
		{
			if(spr.name.Equals("MentBack"))
			{
				sprMentBack = spr;
				UILabel mentLabel = sprMentBack.gameObject.GetComponentInChildren<UILabel>();
				mentLabel.trueTypeFont = Config.Instance.FONT;
				switch(curStarCount)
				{
				case 0:
					if(isNonService)
						mentLabel.text = Extern.GetMsg("RESULT_MENT_0");
					else
						mentLabel.text = Extern.GetMsg("RESULT_MENT_3");
					break;

				case 1:
					if(isNonService)
						mentLabel.text = Extern.GetMsg("RESULT_MENT_1");
					else
						mentLabel.text = Extern.GetMsg("RESULT_MENT_4");
					break;

				case 2:
					if(isNonService)
						mentLabel.text = Extern.GetMsg("RESULT_MENT_2");
					else
						mentLabel.text = Extern.GetMsg("RESULT_MENT_5");
					break;

				default:
					sprMentBack.gameObject.SetActive(false);
					break;
				}

				if(isSuccess)
				{
					if(eventType != StageGiftBox.GB_0000)
						sprMentBack.gameObject.SetActive(false);
				}

				// Only a message still visible is scheduled to close by name, 4 seconds later.
				if(sprMentBack.gameObject.activeSelf)
					Invoke("CloseMent",4f);
			}

			// The energy icon is hidden when no energy was granted.
			if(spr.name.Equals("AddEnergy") && addEnergy <= 0)
				spr.gameObject.SetActive(false);
		}

		// Labels are routed by name. Master mode tints the score labels with one fixed colour,
		// normal mode moves the total label, and the tiara label shows only in master mode.
		UILabel[] lblTemp = objPrefab.GetComponentsInChildren<UILabel>();
		foreach(UILabel lbl in lblTemp)
		{
			if(lbl.name.Equals("ReceiptsScore")){
				labelReceipts = lbl;
				if(GameExtern.Instance.IsMasterMode)
					lbl.color = new Color(0.5098f,0.098f,0.098f);

			}
			else if(lbl.name.Equals("TipScore")){
				labelTip = lbl;
				if(GameExtern.Instance.IsMasterMode)
					lbl.color = new Color(0.5098f,0.098f,0.098f);
			}
			else if(lbl.name.Equals("TimeBonusScore")){
				labelTimeBonus = lbl;
				if(GameExtern.Instance.IsMasterMode)
					lbl.color = new Color(0.5098f,0.098f,0.098f);
			}
			else if(lbl.name.Equals("TotalScore")){
				labelTotal = lbl;
				if(GameExtern.Instance.IsNormalMode)
				{
					Vector3 pos = new Vector3(0,41.39f,0);
					lbl.gameObject.transform.localPosition = pos;
				}
				else
				{
					labelTotal.color = new Color(0.5098f,0.098f,0.098f);
				}
			}
			else if(lbl.name.Equals("TiaraScore")){
				labelTiara = lbl;
				labelTiara.text = tiaraScore.ToString();

				if(GameExtern.Instance.IsNormalMode)
					labelTiara.gameObject.SetActive(false);
			}
			else if(lbl.name.Contains("EnergyCnt")){
				if(addEnergy > 0)
					lbl.text = "+"+addEnergy;
				else
					lbl.text = string.Empty;

			}
			else if(lbl.name.Equals("title_name")){
				lbl.trueTypeFont = Config.Instance.FONT;
				if(GameExtern.Instance.IsNormalMode)
					lbl.text = Extern.GetMsg("STAGE_START_TEXT2") + " ";
				else
					lbl.text = Extern.GetMsg("MASTER_TEXT1") + " ";

				lbl.text += GameExtern.Instance.GetStage().ToString();
			}
		}
		// Scores use thousands formatting. The total starts at "0" and is counted up by
		// UpdateScoreEffect.
		labelReceipts.text = Extern.GetByTheThousands(receiptsScore);
		labelTip.text = Extern.GetByTheThousands(tipScore);
		labelTimeBonus.text = Extern.GetByTheThousands(timeBonusScore);
		labelTotal.text = "0";

		// Button click callbacks are wired here. The gift box stays hidden until SetResultState
		// enables it for an event.
		UIButton[] btnTemp = objPrefab.GetComponentsInChildren<UIButton>();
		foreach(UIButton btn in btnTemp)
		{
			if(btn.name.Equals("OKBtn"))
			{
				btnOk = btn;
				btnOk.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickOK)));
			}
			else if(btn.name.Equals("NextStageBtn"))
			{
				btnNextStage = btn;
				btnNextStage.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickNextStage)));
			}
			else if(btn.name.Equals("GiftBoxBtn"))
			{
				btnGiftBox = btn;
				btnGiftBox.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickGiftBox)));

				saGiftBox = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
				btnGiftBox.gameObject.SetActive(false);
			}
			else if(btn.name.Equals("RetryBtn"))
			{
				btnRetry = btn;
				btnRetry.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickRetry)));
			}
		}


		// Must run last, since it uses the buttons and Spine references gathered above.
		SetResultState();
	}

	private void CloseMent()
	{
		sprMentBack.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called by name when the open tween ends. It starts the count-up, slides in the helper, and
	/// reports achievements on stage 45 in normal mode or stage 5 in master mode when at least one
	/// star was earned.
	/// </summary>
	private void EndOpen(){
		isScoreAni = true;
		Sound.Play(SND.RESULT_COUNT_SND);

		CreateHelper();

		string tempAreaValue = string.Empty;
		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL :
				if(curStarCount >= 1 && GameExtern.Instance.GetStage() == 45)
				{
					GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.NORMAL);
				}
				break;
			case GameMode.MASTER :
				if(curStarCount >= 1 && GameExtern.Instance.GetStage() == 5)
				{
					GooglePlayManager.Instance.Achievements(GameExtern.Instance.AreaItem, GameMode.MASTER);
	
				}
				break;

		}
	}

	/// <summary>
	/// Completion handler on the normal star effect. When the new-record flag is set, it plays
	/// "start" and then loops "wait". Three stars spawn the flower effect, which Release destroys.
	/// </summary>
	private void NormalEffectEndMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if(isNewRecord)
		{
			saNewRecordEffect.gameObject.SetActive(true);
			saNewRecordEffect.skeleton.SetToSetupPose();
			saNewRecordEffect.state.SetAnimation(0,"start",false);
			saNewRecordEffect.state.AddAnimation (0, "wait", true,0f);
		}

		if(curStarCount == 3){
			objFlowerEffect = Instantiate (Resources.Load ("Prefabs/Effect/ResultStarEffect")) as GameObject;
		}
	}

	/// <summary>
	/// Linear count-up. For example, a total of 1000 and scoreAniTime 2 show 250 after 0.5 s. Once
	/// the integer value reaches the total, counting stops and the value is clamped; a total of 0
	/// stops on the first frame.
	/// </summary>
	private void UpdateScoreEffect(){
		
		if(!isScoreAni)
			return;
		
		changAniTime += Time.deltaTime;
		
		float scoreTemp = (changAniTime * totalScore) / scoreAniTime;
		
		if((int)scoreTemp >= totalScore)
		{
			isScoreAni = false;
			scoreTemp = totalScore;
		}

		if(isSuccess)
		{
			// The normal star effect waits paused at timeScale 0. The first time the shown score
			// passes threshold 0, it plays and unpauses, and the timeScale of 1 keeps this from
			// repeating.
			if(skelaniNormalStarEffect.timeScale == 0 && (int)scoreTemp >= starScoreList[0])
			{
				skelaniNormalStarEffect.state.SetAnimation(0,curAniName,false);
				skelaniNormalStarEffect.timeScale = 1f;
				StartGemEffect();
			}
		}

		labelTotal.text = Extern.GetByTheThousands((int)scoreTemp);
	}
	/// <summary>
	/// For each earned star whose gem is still active, GemEffect_i is scheduled by name at 1.0, 1.3
	/// and 1.6 s. One toast is shown if any gem was scheduled.
	/// </summary>
	void StartGemEffect()
	{
		bool isGemTemp = false;
		for(int i=0; i<3; i++)
		{
			if(i >= curStarCount)
				continue;
			
			if(!saGem[i].gameObject.activeSelf)
				continue;
			
			isGemEffectStart[i] = true;
			Invoke ("GemEffect_"+i,1f + (i*0.3f));
			isGemTemp = true;
		}
		
		if(isGemTemp)
		{
			DefaultToast.Instance.Init(Extern.GetMsg("STAGE_RESULT_GEMGET"),2f,0,0);
		}
	}
	/// <summary>
	/// Resets the gem pose and plays "result" once. Its completion handler then hides the gem.
	/// </summary>
	void GemEffect_0(){
		Sound.Play(SND.RESULT_STAR_SND);
		saGem[0].skeleton.SetSlotsToSetupPose();
		saGem[0].state.ClearTrack(0);
		saGem[0].state.SetAnimation(0,"result",false);
	}
	void GemEffect_1(){
		Sound.Play(SND.RESULT_STAR_SND);
		saGem[1].skeleton.SetSlotsToSetupPose();
		saGem[1].state.ClearTrack(0);
		saGem[1].state.SetAnimation(0,"result",false);
	}
	void GemEffect_2(){
		Sound.Play(SND.RESULT_STAR_SND);
		saGem[2].skeleton.SetSlotsToSetupPose();
		saGem[2].state.ClearTrack(0);
		saGem[2].state.SetAnimation(0,"result",false);
	}

	/// <summary>
	/// Lays out the buttons by mode and outcome. The "_big" suffix picks a larger sprite variant, x
	/// ±137.97 places two buttons side by side, and x 0 centres one.
	/// </summary>
	private void SetResultState(){

		if(GameExtern.Instance.IsMasterMode)
		{
			btnOk.normalSprite = "btn_m_stage";
			btnOk.GetComponent<UISprite>().MakePixelPerfect();
			
			btnRetry.normalSprite = "btn_m_retry";
			btnRetry.GetComponent<UISprite>().MakePixelPerfect();
		}

		// Master success hides retry. At the last stage, or when master is already cleared, only
		// OK is shown, centred; otherwise OK and next stage sit side by side.
		if(isSuccess)
		{
			if(GameExtern.Instance.IsMasterMode)
			{
				btnRetry.gameObject.SetActive(false);

				if(CheckEndStage())
				{
					btnNextStage.gameObject.SetActive(false);
					btnOk.normalSprite = btnOk.normalSprite + "_big";
					btnOk.transform.localPosition = new Vector3(0,-274f,0);
					btnOk.GetComponent<UISprite>().MakePixelPerfect();
				}
				else if(!ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem))
				{
					btnOk.transform.localPosition = new Vector3(-137.97f,-274f,0f);
					btnNextStage.normalSprite = btnNextStage.normalSprite + "_big";
					btnNextStage.transform.localPosition = new Vector3(137.97f,-274f,0f);
					btnNextStage.GetComponent<UISprite>().MakePixelPerfect();
				}
				else
				{
					btnNextStage.gameObject.SetActive(false);
					btnOk.normalSprite = btnOk.normalSprite + "_big";
					btnOk.transform.localPosition = new Vector3(0,-274f,0);
					btnOk.GetComponent<UISprite>().MakePixelPerfect();
				}
			}
			else
			{
				// Normal success at the last stage hides next stage and puts OK and retry side by
				// side; otherwise the prefab layout stays.
				if(CheckEndStage())
				{
					btnNextStage.gameObject.SetActive(false);
					btnRetry.normalSprite = btnRetry.normalSprite + "_big";
					btnRetry.transform.localPosition = new Vector3(137.97f,-274f,0f);
					btnRetry.GetComponent<UISprite>().MakePixelPerfect();
					btnOk.normalSprite = btnOk.normalSprite + "_big";
					btnOk.transform.localPosition = new Vector3(-137.97f,-274f,0f);
					btnOk.GetComponent<UISprite>().MakePixelPerfect();
				}
			}

			#region TUTORIAL
			// When a tutorial applies to the next stage, next stage and retry are greyed out and
			// their colliders are disabled.
			if(CheckTutorial())
			{
				btnNextStage.SetState(UIButtonColor.State.Disabled, true);
				btnNextStage.GetComponent<BoxCollider>().enabled = false;

				btnRetry.SetState(UIButtonColor.State.Disabled, true);
				btnRetry.GetComponent<BoxCollider>().enabled = false;
			}
			#endregion



			// A gift-box event hides all three buttons. EndBoxMotion restores them after the
			// reward animation.
			if(eventType != StageGiftBox.GB_0000){
				btnNextStage.gameObject.SetActive(false);
				btnRetry.gameObject.SetActive(false);
				btnOk.gameObject.SetActive(false);

				btnGiftBox.gameObject.SetActive(true);
				boxEventAni = btnGiftBox.GetComponentInChildren<SkeletonAnimation>();
				boxEventAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndBoxMotion);

				switch(GameExtern.Instance.m_GameMode)
				{
					case GameMode.NORMAL :
						boxEventAni.skeleton.SetSkin("nomal");
						break;
					case GameMode.MASTER :
						boxEventAni.skeleton.SetSkin("master");
						break;
				}

				SetBoxMotion(BOX_MOTION.WAIT);
			}

			// Animation name by star count, for example "result_star2".
			curAniName = "result_star"+curStarCount;

			switch(GameExtern.Instance.m_GameMode)
			{
			// The count-up takes (animation duration + 1) × 0.7, so a 2 s animation gives 2.1 s.
			// Master mode plays at once and uses duration + 1.
			case GameMode.NORMAL :
				skelaniNormalStarEffect.skeleton.SetToSetupPose();
				skelaniNormalStarEffect.timeScale = 0f;

				skelaniNormalStarEffect.state.Complete += new Spine.AnimationState.CompleteDelegate(NormalEffectEndMotion);
				
				Spine.Animation animation = skelaniNormalStarEffect.Skeleton.Data.FindAnimation(curAniName);
				
				scoreAniTime = animation.Duration + 1f;
				scoreAniTime *= 0.7f;

				break;
				
			case GameMode.MASTER :
				skelaniMasterStarEffect.skeleton.SetToSetupPose();
				skelaniMasterStarEffect.state.SetAnimation(0,curAniName,false);
			
				Spine.Animation masterAnimation = skelaniMasterStarEffect.Skeleton.Data.FindAnimation(curAniName);
				
				scoreAniTime = masterAnimation.Duration + 1f;
				break;

			}
		}
		else
		{
			// Failure plays the fail animation, puts retry on the right and OK on the left, and
			// counts up for a fixed 1.5 s.
			skelaniFailEffect.gameObject.SetActive(true);
			skelaniFailEffect.skeleton.SetToSetupPose();
			skelaniFailEffect.state.SetAnimation(0,"animation",false);
			
			btnNextStage.gameObject.SetActive(false);
			btnRetry.normalSprite = btnRetry.normalSprite + "_big";
			btnRetry.transform.localPosition = new Vector3(137.97f,-274f,0f);
			btnRetry.GetComponent<UISprite>().MakePixelPerfect();

			if(GameExtern.Instance.IsNormalMode)
			{
				btnOk.normalSprite = btnOk.normalSprite + "_big";
				btnOk.transform.localPosition = new Vector3(-137.97f,-274f,0f);
				btnOk.GetComponent<UISprite>().MakePixelPerfect();
			}
			
			if(GameExtern.Instance.IsMasterMode)		{
				btnOk.transform.localPosition = new Vector3(-137.97f,-274f,0f);
			}
			
			switch(GameExtern.Instance.m_GameMode)
			{
			case GameMode.NORMAL :
				break;
			case GameMode.MASTER :
				break;
			}
			
			scoreAniTime = 1.5f;
			
		}
	}

	/// <summary>
	/// Shows the helper under the popup. If ShowNorma returns null, no tween starts.
	/// </summary>
	private void CreateHelper()
	{
		objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-645.5f,-615.6f,0f), DIR.LEFT, 4, objPrefab.transform);
		if(objNorma == null)
			return;

		// The helper slides in from 400 units left of its spot over 0.15 s, then HelperAct is
		// called by name.
		Vector3 targetPosition = objNorma.transform.localPosition;
		Vector3 startPosition = targetPosition;
		startPosition.x = startPosition.x - 400.0f;
		Vector3 endPosition = targetPosition;
		
		PopupUIManager.Instance.HelperOpen_Move(objNorma,startPosition,endPosition,gameObject,"HelperAct",UITweener.Method.EaseInOut,0.15f);
	}

	/// <summary>
	/// Marks the popup open so the buttons act, and plays the helper motion for 1 to 3 stars, with
	/// FAIL otherwise. It then attaches the rank list in normal mode or the master reward info in
	/// master mode under the background.
	/// </summary>
	private void HelperAct(){
		isOpenCompleted = true;
		switch(curStarCount)
		{
		case 1:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_1, true);
			break;
		case 2:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_2, true);
			break;
		case 3:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_3, true);
			break;
		default :
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.FAIL,true);
			break;	
		}

		switch(GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL:
				UserRankScrollView.Instance.Init(widgetBg.transform, new Vector3(0f,-515.88f,0f));
				break;
			case GameMode.MASTER:
				MasterModeRewardInfo.Instance.Init(widgetBg.transform, new Vector3(0f,-496.37f,0f));
				break;
		}
	}

	/// <summary>
	/// The collider is disabled so the open animation starts only once.
	/// </summary>
	private void ClickGiftBox()
	{
		btnGiftBox.GetComponent<BoxCollider>().enabled = false;
		SetBoxMotion(BOX_MOTION.OPEN);
	}
	/// <summary>
	/// Ignored until HelperAct has run and after a close has started. The popup is removed from the
	/// manager, and the close tween then calls CloseResultPopup.
	/// </summary>
	private void ClickOK(){
		if(!isOpenCompleted)
			return;

		if(isCloseStart)
			return;

		isCloseStart = true;
		
		Sound.Play(SND.SELECT_BT_SND);

		if(UserRankScrollView.IsCreatedInstance())
		{
			UserRankScrollView.Instance.Release();
		}
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "CloseResultPopup");
	}
	private void ClickClose(){
		ClickOK();
	}

	/// <summary>
	/// Called by name after the close tween. A first master-mode unlock releases the popup and
	/// opens MasterModeOpen; otherwise it fades to black over 1 s and switches scenes 1 s later.
	/// </summary>
	private void 	CloseResultPopup(){
		if(!CheckMasterOpen())
		{
			FadeInOut.Instance.StartAlphaFade(Color.black,false,1f,0f,null);
			Invoke("GoStageScene",1f);	
		}
		else
		{
			//MASTER MODE RUN
			Release();
			MasterModeOpen.Instance.Init();
		}
	}

	private void GoStageScene(){
		Release();
		
		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);	
	}
	
	/// <summary>
	/// True only for a normal round on the area's last normal stage, earning its first star,
	/// without a retry.
	/// </summary>
	private bool CheckMasterOpen()
	{
		int areaMaxStage = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
		// Only a normal round opens master mode.
		if(GameExtern.Instance.m_GameMode == GameMode.NORMAL &&
		   GameExtern.Instance.GetStage() == areaMaxStage &&
		   oldStarCount == 0 && 
		   curStarCount >= 1 && 
		   m_bRunRetry == false)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Sets the start-popup flag and closes. Unless this was the last stage, the next stage is
	/// stored as the focus.
	/// </summary>
	private void ClickNextStage(){
		if(!isOpenCompleted)
			return;

		Sound.Play(SND.SELECT_BT_SND);
		GameExtern.Instance.m_IsStartPopup = true;

		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "CloseResultPopup");

		if(!CheckEndStage()){
			int stage = GameExtern.Instance.GetStage();
			SetAddStageInfo();
		}
	}

	/// <summary>
	/// Destroys the flower effect, resets and hides the helper, then destroys the prefab and this
	/// object; OnDestroy then clears the singleton.
	/// </summary>
	private void Release(){
		if(objFlowerEffect != null)
			Destroy(objFlowerEffect);

		GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE,false);
		GameExtern.Instance.m_Norma.HideNorma();

		Destroy(objPrefab);
		Destroy(gameObject);
	}

	/// <summary>
	/// WAIT loops "0_wait". OPEN plays "1_" plus eventName, for example "1_jem_3", and REWARD plays
	/// "2_" plus eventName. A name of one character or less plays nothing.
	/// </summary>
	private void SetBoxMotion(BOX_MOTION motion){
		boxEventAni.skeleton.SetToSetupPose();
		curBoxMotion = motion;
		switch (curBoxMotion) {
		case BOX_MOTION.WAIT:
			boxEventAni.state.SetAnimation (0, "0_wait", true);
			break;
		case BOX_MOTION.OPEN:
			Sound.Play(SND.GIFT_GET_SND);
			if(eventName.Length > 1)
				boxEventAni.state.SetAnimation (0, "1_"+eventName, false);
			break;
		case BOX_MOTION.REWARD:
			if(eventName.Length > 1)
				boxEventAni.state.SetAnimation (0, "2_"+eventName, false);
			break;
		}
	}
	/// <summary>
	/// Completion handler on the box. OPEN chains into REWARD, WAIT completions are ignored, and
	/// the end of REWARD removes the box and brings back the buttons.
	/// </summary>
	private void EndBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt){
		switch (curBoxMotion) {
		case BOX_MOTION.OPEN:
			SetBoxMotion(BOX_MOTION.REWARD);
			break;
		case BOX_MOTION.REWARD:
			Destroy(boxEventAni.gameObject);
			
			btnGiftBox.gameObject.SetActive(false);
			btnOk.gameObject.SetActive(true);
			// Normal mode shows retry, plus next stage unless this is the last stage. Master mode
			// shows next stage only when not at the end and master is not yet cleared.
			if(GameExtern.Instance.IsNormalMode)
			{
				btnRetry.gameObject.SetActive(true);
				if(!CheckEndStage())
					btnNextStage.gameObject.SetActive(true);
			}
			else
			{
				if(CheckEndStage())
				{
					btnRetry.gameObject.SetActive(false);
					btnNextStage.gameObject.SetActive(false);
				}
				else if(!ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem))
				{
					btnNextStage.gameObject.SetActive(true);
				}
			}
				
			break;
		}
	}

	/// <summary>
	/// Does nothing when no quest progress is queued. Otherwise it pushes a QUEST_UPDATE request
	/// with the session key and quest string and no completion callback.
	/// </summary>
	public void SendQuestPacket(){
		string sendStr = ModelManager.Instance.GetGuestQuestManager().GetQuestString();
		if(sendStr.Length == 0)
			return;
		
		Request qreq = new GameObject ("Request").AddComponent<Request> ();
		qreq.JsonInsertString (ModelManager.Instance.GetSessionKey (), "session_key");
		qreq.JsonInsertString (sendStr, "quest");
		qreq.DoneFun = null;
		qreq.m_nCmd = Cmds.QUEST_UPDATE;
		VirtualServer.Instance.PushPacket (qreq);		
	}

	void GemEndMotion_0(Spine.AnimationState state, int trackIndex, int loopcnt){
		saGem[0].gameObject.SetActive(false);
	}
	void GemEndMotion_1(Spine.AnimationState state, int trackIndex, int loopcnt){
		saGem[1].gameObject.SetActive(false);
	}
	void GemEndMotion_2(Spine.AnimationState state, int trackIndex, int loopcnt){
		saGem[2].gameObject.SetActive(false);
	}

	/// <summary>
	/// Runs once. It flags the upgrade shop when kitchen or interior upgrades are not complete for
	/// the area, then closes through CloseResultPopup; m_bRunRetry keeps that close off the
	/// master-open branch.
	/// </summary>
	void ClickRetry()
	{
		if(m_bRunRetry)
			return;
		
		m_bRunRetry = true;
		
		Sound.Play(SND.SELECT_BT_SND);

		if(!CheckKitchenPercent(GameExtern.Instance.AreaItem) || !CheckInteriorPercent(GameExtern.Instance.AreaItem))
		{
			GameExtern.Instance.m_IsUpgradeShop = true;
		}


		GameExtern.Instance.m_IsStartPopup = true;
		
		PopupUIManager.Instance.RemoveObject(gameObject);
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, gameObject, "CloseResultPopup");

	}

	/// <summary>
	/// Looks at the next stage (current + 1). It returns true only in normal mode in area A_0003:
	/// next stage 2 with "T_3001" at slot level 1, or next stage 4 with "S_3007" at price level 0.
	/// </summary>
	private bool CheckTutorial()
	{
		int stage = GameExtern.Instance.GetStage() + 1;

		bool isTutorialOn = false;
		if(GameExtern.Instance.IsNormalMode)
		{
			if(GameExtern.Instance.AreaItem == AreaItems.A_0003)
			{
				switch(stage)
				{
				case 2 :
					int slotLv = ModelManager.Instance.GetItemData().GetSlotLv("T_3001");
					if(slotLv == 1)
						isTutorialOn = true;

					break;
				case 4 :
					int priceLv = ModelManager.Instance.GetItemData().GetPriceLv("S_3007");
					if(priceLv == 0)
						isTutorialOn = true;

					break;

				}
			}
			
		}


		return isTutorialOn;
	}
	/// <summary>
	/// True when the current stage number is at or above the stage count for the current mode's
	/// area.
	/// </summary>
	private bool CheckEndStage(){
		int curStage = GameExtern.Instance.GetStage();

		int areaStageMaxValue = 0;

		if(GameExtern.Instance.IsNormalMode){
			areaStageMaxValue = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
		}else{
			areaStageMaxValue = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);
		}
		
		if(curStage >= areaStageMaxValue)
			return true;
		else
			return false;
	}
	/// <summary>
	/// Stores the next stage, clamped to the area count, as the focus stage. For example, stage 9
	/// of 10 stores 10, and stage 10 of 10 also stores 10.
	/// </summary>
	private void SetAddStageInfo(){
		int areaMaxStage = 0;
		int nextFocusStage = 0;
		
		switch(GameExtern.Instance.m_GameMode)
		{
		case GameMode.NORMAL :
			
			areaMaxStage = JsonParse.Instance.GetNormalStageCount(GameExtern.Instance.AreaItem);
			nextFocusStage = GameExtern.Instance.NormalStage + 1;
			
			if(nextFocusStage >= areaMaxStage)
				nextFocusStage = areaMaxStage;
			
			Config.Instance.SetNormalFocusStage(GameExtern.Instance.AreaItem, nextFocusStage);
			break;
		case GameMode.MASTER :
			
			areaMaxStage = JsonParse.Instance.GetMasterStageCount(GameExtern.Instance.AreaItem);
			nextFocusStage = GameExtern.Instance.MasterStage + 1;
			
			if(nextFocusStage >= areaMaxStage)
				nextFocusStage = areaMaxStage;
			
			Config.Instance.SetMasterFocusStage(GameExtern.Instance.AreaItem, nextFocusStage);
			break;
		}
	}

	//업그레이드 체크
	bool CheckKitchenPercent(AreaItems areaItems) {
		
		// Counts upgrade steps above level 1: slot and operation levels for "M" items, slot levels
		// for "T" items, and price levels for "B" and "S" items. Items with a max of 1 add
		// nothing, and a current level below 1 adds nothing. A max of 5 at level 3 adds 4 and 2.
		int maxValue = 0;
		int nowValue = 0;
		
		var motolist = JsonParse.Instance.GetItemList(areaItems,"M");
		foreach(var d in motolist)
		{
			var slotLv = ModelManager.Instance.GetItemData().GetSlotLv(d.ID);
			if(d.MaxSlotLevel > 1)
			{
				maxValue += d.MaxSlotLevel - 1;
				if(slotLv >= 1)
				{
					nowValue += slotLv - 1;
				}
			}
			slotLv = ModelManager.Instance.GetItemData().GetOperationLv(d.ID);
			if(d.MaxOperationLevel > 1)
			{
				maxValue += d.MaxOperationLevel - 1;
				if(slotLv >= 1)
				{
					nowValue += slotLv - 1;
				}
			}
		}
		
		var tanklist = JsonParse.Instance.GetItemList(areaItems,"T");
		foreach(var d in tanklist)
		{
			var slotLv = ModelManager.Instance.GetItemData().GetSlotLv(d.ID);
			if(d.MaxSlotLevel > 1)
			{
				maxValue += d.MaxSlotLevel - 1;
				if(slotLv >= 1)
				{
					nowValue += slotLv - 1;
				}
			}
		}
		
		var buylist = JsonParse.Instance.GetItemList(areaItems,"B");
		foreach(var d in buylist)
		{
			var priceLv = ModelManager.Instance.GetItemData().GetPriceLv(d.ID);
			if(d.MaxPriceLevel > 1)
			{
				maxValue += d.MaxPriceLevel - 1;
				if(priceLv >= 1)
				{
					nowValue += priceLv - 1;
				}
			}
		}
		var sellList = JsonParse.Instance.GetItemList(areaItems, "S");
		foreach(var d in sellList)
		{
			var priceLv = ModelManager.Instance.GetItemData().GetPriceLv(d.ID);
			if(d.MaxPriceLevel > 1)
			{
				maxValue += d.MaxPriceLevel - 1;
				if(priceLv >= 1)
				{
					nowValue += priceLv - 1;
				}
			}
		}
		
		// The percent is truncated, so 199 of 200 gives 99 and returns false; only exactly 100
		// passes.
		var kitchenPercent  = (int)((nowValue*100.0f)/maxValue);
		if(kitchenPercent == 100){
			return true;
		}
		return false;
	}
	
	bool CheckInteriorPercent(AreaItems areaItems){
		
		int maxValue = 0;
		int nowValue = 0;
		// Sums playtime, waittime and bonus levels of "I" items the same way, each as steps above
		// level 1.
		var l = JsonParse.Instance.GetItemList(areaItems, "I");
		foreach(var d in l)
		{
			var playTimeLv = ModelManager.Instance.GetItemData().GetPlaytimeLv(d.ID);
			if(d.MaxPlaytimeLevel > 1)
			{
				maxValue += d.MaxPlaytimeLevel - 1;
				nowValue += playTimeLv - 1;
			}
			playTimeLv = ModelManager.Instance.GetItemData().GetWaittimeLv(d.ID);
			if(d.MaxWaittimeLevel > 1)
			{
				maxValue += d.MaxWaittimeLevel - 1;
				nowValue += playTimeLv - 1;
			}
			playTimeLv = ModelManager.Instance.GetItemData().GetBonusLv(d.ID);
			if(d.MaxBonusLevel > 1)
			{
				maxValue += d.MaxBonusLevel - 1;
				nowValue += playTimeLv - 1;
			}
		}
		
		// As in the kitchen check, only a truncated percent of exactly 100 returns true.
		var interiorPercent = (int)((nowValue*100.0f)/maxValue);
		if(interiorPercent == 100){
			return true;
		}
		return false;
	}
}
