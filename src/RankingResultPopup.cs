/*
 * Shows the end-of-stage result for a ranking round. GetClass builds the popup from a prefab under
 * the UI Root, keeping one live instance, and InitData fills it with the server response, the
 * success flag, the scores and the medal count. InitData also slides the Norma character in from
 * the left. When that slide ends, CompleteMoveNorma starts the two-second total-score count-up in
 * Update, plays the medal or fail animation, and unlocks Release. The close, next and retry
 * buttons all end in Release, which picks the next popup or scene from the ranking stage, the
 * medal count and any pending medal missions, then destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class RankingResultPopup : MonoBehaviour
{
	// -----------------------------------------------
	public static RankingResultPopup GetClass ()
	{
		// Awake also sets _instance while Instantiate runs, and OnDestroy clears it, so a new
		// popup is built only when none is alive; otherwise the existing one is returned
		// unchanged.
		if (_instance == null) {
			GameObject prefObj = MyAssetBundle.LoadPrefab ("ranking", "RankingResultPopup");
			GameObject popup = GameObject.Instantiate (prefObj) as GameObject;
			_instance = popup.GetComponent<RankingResultPopup>();
			
			GameObject uiRoot = GameObject.Find ("UI Root");
			
			// Parenting to the UI Root at its origin with unit scale makes the prefab lay out in
			// UI coordinates.
			popup.transform.parent = uiRoot.transform;
			popup.transform.localPosition = Vector3.zero;
			popup.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		}
		
		return _instance;
	}

	void OnDestroy() {
		_instance = null;
	}

	void Awake() {
		_instance = this;
	}

	/// <summary>
	/// CompleteMoveNorma sets this flag; until then Release does nothing, so buttons pressed while
	/// Norma is still sliding in are ignored.
	/// </summary>
	private bool m_bCompleteMoveNorma = false;
	private bool m_bSuccess = false;
	/// <summary>
	/// This flag and m_fCountingScoreStep drive the total-score count-up in Update, with the step
	/// running from 0 to 1.
	/// </summary>
	private bool m_bCountingScore = false;
	private float m_fCountingScoreStep = 0.0f;
	private int m_nTotalScore = 0;
	private int m_nReceiptsScore = 0;
	private int m_nTipScore = 0;
	private int m_nMedalCount = 0;
	
	private GameObject m_objNorma = null;
	private UILabel m_labelTotlaScore = null;
	private UILabel m_labelReceiptsScore = null;
	private UILabel m_labelTipScore = null;
	private UIButton m_btnOk = null;
	private UIButton m_btnOkBig = null;
	private UIButton m_btnNext = null;
	private UIButton m_btnRetry = null;
	
	private Spine.Unity.SkeletonAnimation m_skelAniMedal = null;
	private Spine.Unity.SkeletonAnimation m_skelAniFailEffect = null;
	
	private JSONNode m_response = null;

	/// <summary>
	/// Release sets this once so its scene change runs only once; ClickNext reads it to learn
	/// whether its own Release call went through.
	/// </summary>
	private bool m_bDestory = false;
	
	/// <summary>
	/// Call this right after GetClass: it stores the result, wires the buttons, starts the open
	/// animation and Norma's slide, and runs the end-of-game log step, which reads m_response.
	/// </summary>
	public void InitData (JSONNode response, bool bSuccess, int nTotalScore, int nReceiptsScore, int nTipScore, int nMedalCount)
	{
		RankingEvent.Instance.m_fLeaderBoardRefreshTime = 0.0f;

		m_response = response;
		m_bSuccess = bSuccess;
		m_nTotalScore = nTotalScore;
		m_nReceiptsScore = nReceiptsScore;
		m_nTipScore = nTipScore;
		m_nMedalCount = nMedalCount;
		
		PopupUIManager.Instance.AddPopup (gameObject);
		
		GameObject uiRoot = GameObject.Find ("UI Root");

		UIPanel panel = this.gameObject.GetComponent <UIPanel> ();
		
		// Norma is shown two sorting orders above this popup's panel so she draws over it.
		m_objNorma = GameExtern.Instance.m_Norma.ShowNorma (new Vector3 (-677, -480, 0.0f), DIR.LEFT, panel.sortingOrder + 2, uiRoot.transform);
		
		if (m_objNorma != null) {
			Vector3 vCurPos = m_objNorma.transform.localPosition;
			
			Vector3 vStartPos = vCurPos;
			// She starts 500 units left of her resting spot and moves back to it; HelperOpen_Move
			// is given this object and the name "CompleteMoveNorma", so that method's name must
			// stay in step with this string.
			vStartPos.x -= 500.0f;
			
			Vector3 vEndPos = vCurPos;
			
			PopupUIManager.Instance.HelperOpen_Move (m_objNorma, vStartPos, vEndPos, this.gameObject, "CompleteMoveNorma");

			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.IDLE, true);
		}
		
		m_labelTotlaScore = transform.Find ("BasePanel/TotalScore").gameObject.GetComponent <UILabel> ();
		m_labelReceiptsScore = transform.Find ("BasePanel/ReceiptsScore").gameObject.GetComponent <UILabel> ();
		m_labelTipScore = transform.Find ("BasePanel/TipScore").gameObject.GetComponent <UILabel> ();
		
		m_btnOk = transform.Find ("BasePanel/btn_ok").gameObject.GetComponent <UIButton> ();
		m_btnOk.onClick.Add (new EventDelegate (ClickClose));

		m_btnOkBig = transform.Find ("BasePanel/btn_ok_big").gameObject.GetComponent <UIButton> ();
		m_btnOkBig.onClick.Add (new EventDelegate (ClickClose));
		
		m_btnNext = transform.Find ("BasePanel/btn_next").gameObject.GetComponent <UIButton> ();
		m_btnNext.onClick.Add (new EventDelegate (ClickNext));
	
		m_btnRetry = transform.Find ("BasePanel/btn_retry").gameObject.GetComponent <UIButton> ();
		m_btnRetry.onClick.Add (new EventDelegate (ClickRetry));
		
		m_skelAniMedal = transform.Find ("BasePanel/RankingSpineMedal").gameObject.GetComponent <Spine.Unity.SkeletonAnimation> ();
		MyAssetBundle.ChangeShader (m_skelAniMedal.gameObject);

		m_skelAniFailEffect = transform.Find ("BasePanel/FailEffect").gameObject.GetComponent <Spine.Unity.SkeletonAnimation> ();
		MyAssetBundle.ChangeShader (m_skelAniFailEffect.gameObject);
		// The fail effect stays hidden until CompleteMoveNorma finds no medals.
		m_skelAniFailEffect.gameObject.SetActive(false);

		if (!m_bSuccess) {
			Sound.Play(SND.RESULT_FALE_SND);
		}

		// The total starts at 0 and is counted up after the slide-in, while receipts and tip are
		// shown in full at once.
		m_labelTotlaScore.text = "0";
		m_labelReceiptsScore.text = Extern.GetByTheThousands (m_nReceiptsScore);
		m_labelTipScore.text = Extern.GetByTheThousands (m_nTipScore);
		
		PopupUIManager.Instance.StartOpenShow_GrowEdge (gameObject, this.gameObject);

		if (bSuccess)	Sound.Play(SND.RANKING_STAGE_PASS_SND, false, true);
		else			Sound.Play(SND.RANKING_STAGE_FAIL_SND, false, true);

		// Success on stage 5 shows only the big OK button; success on an earlier stage shows OK
		// and Next; failure shows OK and Retry.
		if (bSuccess) {
			if (GameExtern.Instance.RankingStage == 5) {
				m_btnOkBig.gameObject.SetActive (true);
				m_btnOk.gameObject.SetActive (false);
				m_btnRetry.gameObject.SetActive (false);
				m_btnNext.gameObject.SetActive (false);
			} else {
				m_btnOkBig.gameObject.SetActive (false);
				m_btnOk.gameObject.SetActive (true);
				m_btnRetry.gameObject.SetActive (false);
				m_btnNext.gameObject.SetActive (true);
			}
		} else {
			m_btnOk.gameObject.SetActive (true);
			m_btnRetry.gameObject.SetActive (true);
			m_btnOkBig.gameObject.SetActive(false);
			m_btnNext.gameObject.SetActive (false);
		}
	


		// -----------------------------------------------
		SendLogForEndRankingGame();
		SendLogForMedalInfo();
		SendLogForGetMedal();
	}

	void Start ()
	{
	}

	void Update ()
	{
		if (m_bCountingScore) {
			// The step grows by half the frame time, so the count-up lasts two seconds; clamping
			// the last step to exactly 1.0 makes the final frame show the full total before
			// counting stops.
			m_fCountingScoreStep += Time.deltaTime * 0.5f;
			if (m_fCountingScoreStep >= 1.0f) {
				m_fCountingScoreStep = 1.0f;
				m_bCountingScore = false;
			}
			
			long tempScore = UtilityEx.Lerp (0, m_nTotalScore, m_fCountingScoreStep);
			m_labelTotlaScore.text = Extern.GetByTheThousands ((int)tempScore);
		}
	}
	
	public void ClickClose ()
	{
		Sound.Play (SND.SELECT_BT_SND);

		Release ();
	}

	public void ClickNext ()
	{
		Sound.Play (SND.SELECT_BT_SND);

		GameExtern.Instance.m_IsStartPopup = true;
		// The stage advances only if this call's Release actually ran. A click during the
		// slide-in, where Release returns early, or after an earlier release leaves the flag
		// pattern unmatched, so RankingStage is not raised early or twice.
		bool bWasReleased = m_bDestory;
		Release ();
			
		if (!bWasReleased && m_bDestory)
			GameExtern.Instance.RankingStage++;
	}

	public void ClickRetry ()
	{
		Sound.Play (SND.SELECT_BT_SND);

		// If either the kitchen or the interior items are not fully upgraded, m_IsUpgradeShop is
		// set along with m_IsStartPopup before leaving.
		if (!CheckKitchenPercent (GameExtern.Instance.AreaItem)
		    || !CheckInteriorPercent (GameExtern.Instance.AreaItem)) {
			GameExtern.Instance.m_IsUpgradeShop = true;
		}	
		
		GameExtern.Instance.m_IsStartPopup = true;
		Release ();
	}
	
	private void Release ()
	{
		// These two guards make Release run at most once, and only after the slide-in, so
		// HideNorma and the destroy below do not repeat.
		if (!m_bCompleteMoveNorma) {
			return;
		}
		if (m_bDestory)
			return;
		m_bDestory = true;

		GameExtern.Instance.m_Norma.HideNorma ();
		
		// On stage 5 with at least one medal, this popup is hidden and RankingChangeKingPopup
		// takes over with the response and medal count. In every other case a pending medal
		// mission opens its popup, or else the game returns to the ranking lobby.
		if (GameExtern.Instance.RankingStage == 5) {
			if (m_nMedalCount <= 0) {
				if (RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0) {
					RankingMedalMissionPopup.GetClass ();
				} else {
					Extern.GoScene (SCENE.RANKING_LOBBY, SCENE.GAME);
				}

			} else {
				gameObject.SetActive(false);
				RankingChangeKingPopup.GetClass ().InitData (m_response, m_nMedalCount);
			}

		} else {
			if (RankingEvent.Instance.m_listNowMedalMissionStepInfo.Count > 0) {
				RankingMedalMissionPopup.GetClass ();
			} else {
				Extern.GoScene (SCENE.RANKING_LOBBY, SCENE.GAME);
			}
		}

		// Every path past the guards reaches the removal and destroy, including the hand-off to
		// RankingChangeKingPopup.
		PopupUIManager.Instance.RemoveObject (gameObject);
		GameObject.Destroy(this.gameObject);
	}

	public void CompleteMoveNorma ()
	{
		m_bCountingScore = true;

		m_bCompleteMoveNorma = true;

		Sound.Play(SND.RESULT_COUNT_SND);

		// Medal counts 3 to 5 share the STAR_3 motion; 0, negative or larger counts get FAIL.
		switch (m_nMedalCount) {
		case 1:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_1, true);
			break;
			
		case 2:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_2, true);
			break;
			
		case 3:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_3, true);
			break;

		case 4:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_3, true);
			break;

		case 5:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.STAR_3, true);
			break;
			
		default:
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.FAIL, true);
			break;
		}

		if (m_nMedalCount > 0) {
			// The animation name is built from the count, e.g. 2 medals plays "medal2".
			string strAniName = "medal" + m_nMedalCount.ToString ();
			m_skelAniMedal.state.SetAnimation(0, strAniName, false);
		} else {
			// Without medals the medal skeleton shows "wait_0", and the fail effect is shown and
			// restarted from its setup pose.
			m_skelAniMedal.state.SetAnimation(0, "wait_0", false);

			m_skelAniFailEffect.gameObject.SetActive(true);
			m_skelAniFailEffect.skeleton.SetToSetupPose();
			m_skelAniFailEffect.state.SetAnimation(0, "animation", false);
		}

	}


	// -----------------------------------------------
	private void SendLogForEndRankingGame()
	{
		int nTotalGem = m_response["user"]["add_gem"].AsInt;
		int nTotalCoin = m_response["user"]["add_coin"].AsInt;
		int nTotalTiara = m_response["user"]["add_tiara"].AsInt;
		int nTotalTicket = m_response["user"]["add_ticket"].AsInt;
		int nTotalEnergy = m_response["user"]["add_energy"].AsInt;
		int nTotalFreeEnergy = m_response["user"]["add_energy_free"].AsInt;
	}

	private void SendLogForMedalInfo()
	{
	}

	private void SendLogForGetMedal()
	{
	}

	/// <summary>
	/// Measures how far the M, T, B and S items are upgraded. Each level track whose max is above 1
	/// adds max-1 to the ceiling and, when the current level is at least 1, level-1 to the
	/// progress; e.g. max 5 at level 3 adds 4 and 2.
	/// </summary>
	private bool CheckKitchenPercent(AreaItems areaItems)
	{
		int nMaxLVCount = 0;
		int nMyLVCount = 0;
		
		// M CharItems
		List<ItemStruct> listM = JsonParse.Instance.GetItemList (areaItems, "M");
		foreach (ItemStruct data in listM) {
			int nLv = ModelManager.Instance.GetItemData ().GetSlotLv (data.ID);
			if (data.MaxSlotLevel > 1) {
				nMaxLVCount += (data.MaxSlotLevel - 1);
				if (nLv >= 1) {
					nMyLVCount += (nLv - 1);
				}
			}
			
			nLv = ModelManager.Instance.GetItemData ().GetOperationLv (data.ID);
			if (data.MaxOperationLevel > 1) {
				nMaxLVCount += (data.MaxOperationLevel - 1);
				if (nLv >= 1) {
					nMyLVCount += (nLv - 1);
				}
			}
		}
		
		
		// T TableItems
		List<ItemStruct> listT = JsonParse.Instance.GetItemList (areaItems, "T");
		foreach (ItemStruct data in listT) {
			int nLv = ModelManager.Instance.GetItemData ().GetSlotLv (data.ID);
			if (data.MaxSlotLevel > 1) {
				nMaxLVCount += (data.MaxSlotLevel - 1);
				if (nLv >= 1) {
					nMyLVCount += (nLv - 1);
				}
			}
		}
		
		
		// B FoodItems
		List<ItemStruct> listB = JsonParse.Instance.GetItemList (areaItems, "B");
		foreach (ItemStruct data in listB) {
			int nLv = ModelManager.Instance.GetItemData ().GetPriceLv (data.ID);
			if (data.MaxPriceLevel > 1) {
				nMaxLVCount += (data.MaxPriceLevel - 1);
				if (nLv >= 1) {
					nMyLVCount += (nLv - 1);
				}
			}
		}
		
		// S StampItems
		List<ItemStruct> listS = JsonParse.Instance.GetItemList (areaItems, "S");
		foreach (ItemStruct data in listS) {
			int nLv = ModelManager.Instance.GetItemData ().GetPriceLv (data.ID);
			if (data.MaxPriceLevel > 1) {
				nMaxLVCount += (data.MaxPriceLevel - 1);
				if (nLv >= 1) {
					nMyLVCount += (nLv - 1);
				}
			}
		}
		
		// The percent is truncated to an int, so only an exact match passes: 199 of 200 gives
		// 99.5, which becomes 99 and returns false.
		int nPercent = (int)((nMyLVCount * 100f) / nMaxLVCount);
		
		if (nPercent == 100) {
			return true;
		}
		
		return false;
	}
	
	private bool CheckInteriorPercent(AreaItems areaItems)
	{
		int nMaxLVCount = 0;
		int nMyLVCount = 0;
		
		// I OtherItems
		List<ItemStruct> listI = JsonParse.Instance.GetItemList (areaItems, "I");
		foreach (ItemStruct data in listI) {
			int nLv = ModelManager.Instance.GetItemData ().GetPlaytimeLv (data.ID);
			if (data.MaxPlaytimeLevel > 1) {
				nMaxLVCount += (data.MaxPlaytimeLevel - 1);
				nMyLVCount += (nLv - 1);
			}
			
			nLv = ModelManager.Instance.GetItemData ().GetWaittimeLv (data.ID);
			if (data.MaxWaittimeLevel > 1) {
				nMaxLVCount += (data.MaxWaittimeLevel - 1);
				nMyLVCount += (nLv - 1);
			}
			
			nLv = ModelManager.Instance.GetItemData ().GetBonusLv (data.ID);
			if (data.MaxBonusLevel > 1) {
				nMaxLVCount += (data.MaxBonusLevel - 1);
				nMyLVCount += (nLv - 1);
			}
		}	
		
		int nPercent = (int)((nMyLVCount * 100f) / nMaxLVCount);
		
		if (nPercent == 100) {
			return true;
		}
		
		return false;
	}

	private static RankingResultPopup _instance = null;
}
