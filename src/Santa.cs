/*
 * Runs a clickable Spine-animated character that plays a start clip, then alternates between
 * action and wait clips, and opens a seasonal shop popup when clicked. InitSanta must run first:
 * it fetches the animator and hooks the clip-complete event that drives the motion cycle. Update
 * turns mouse press and release into clicks, and BuyComplete hides the object once a purchase
 * finishes.
 */
using UnityEngine;

public class Santa : MonoBehaviour
{
	enum SANTA_MOTION {
		NONE,
		START,
		WAIT,
		ACTION,
	}
	private Vector3 m_ClickPos;
	private Spine.Unity.SkeletonAnimation m_Ani;
	private SANTA_MOTION m_CurMotion;				// 산타 모션
	void Update()
	{
		// 터치 최적화
		if (UICamera.Raycast(Input.mousePosition) == true) return;
		if (WorldManager.Instance.m_bEnableClick == false) return;							// 클릭 할 수 있는 시간 아닐때 
		if (PopupUIManager.Instance.IsShowPopup() == true) return;
		// The press position is stored so that the release can check how far the pointer moved in
		// between.
		if (Input.GetMouseButtonDown (0)) 
		{
			m_ClickPos = Camera.main.WorldToScreenPoint (Input.mousePosition);
		}
		if(Input.GetMouseButtonUp(0))
		{
			Vector3 screenpos = Camera.main.WorldToScreenPoint(Input.mousePosition);
			Vector3 worldpos = Camera.main.ScreenToWorldPoint (Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(worldpos, Vector2.zero);
			if (hit.collider != null && this.gameObject == hit.collider.gameObject) {
				// A release counts as a click only if the pointer moved 20 or less, for example
				// from (100,100) to (110,115), a distance of about 18.
				float distance = Vector3.Distance (m_ClickPos, screenpos);
				if (distance <= 20f)
					ClickSanta ();
			}
		}
	}

	public void InitSanta()
	{
		this.gameObject.transform.localPosition = new Vector3 (150, -310, -200);
		m_Ani = this.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation> ();
		// Each finished clip calls EndSantaMotion, which chooses the next clip, so this
		// subscription keeps the loop running.
		m_Ani.state.Complete += EndSantaMotion;
		if (Extern.m_OldScene == SCENE.TITLE || Extern.m_OldScene == SCENE.FIRST_INTRO)
			SetSantaMotion (SANTA_MOTION.START);
		else {
			SetSantaMotion (SANTA_MOTION.ACTION);
		}
	}

	/// <summary>
	/// 산타모션 설정
	/// </summary>
	/// <param name="motion">Motion.</param>
	private void SetSantaMotion(SANTA_MOTION motion)
	{
		// The pose is reset and track 0 is cleared so that the new clip starts from the setup
		// pose.
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack (0);
		m_CurMotion = motion;
		switch (m_CurMotion) {
		case SANTA_MOTION.START:
			m_Ani.state.SetAnimation (0, "1_start", false);
			break;
		case SANTA_MOTION.WAIT:
			m_Ani.state.SetAnimation (0, "2_wait", false);
			break;
		case SANTA_MOTION.ACTION:
			m_Ani.state.SetAnimation (0, "3_action", false);
			break;
		}
	}
	private void EndSantaMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion) {
		case SANTA_MOTION.START:
			SetSantaMotion (SANTA_MOTION.ACTION);
			break;
		case SANTA_MOTION.ACTION:
			SetSantaMotion (SANTA_MOTION.WAIT);
			break;
		case SANTA_MOTION.WAIT:
			// Random.Range with int arguments returns 0 to 99, so each choice has a 50 percent
			// chance.
			if (Random.Range (0, 100) < 50) {
				SetSantaMotion (SANTA_MOTION.ACTION);	
			}else
				SetSantaMotion (SANTA_MOTION.WAIT);	
			break;
		}
	}

	/// <summary>
	/// 산타 클릭
	/// </summary>
	private void ClickSanta()
	{
		if (UITutorialManager.Instance.m_IsTutorial == true) return;					// 튜토리얼 중
		Sound.Play(SND.RESTAURANT_BT_SND, false, false);
		// In START or NONE the click plays the sound but opens nothing.
		switch (m_CurMotion) {
		case SANTA_MOTION.ACTION:
		case SANTA_MOTION.WAIT:
			CheerUpShopPopup.Instance.Init (E_CONDITION_SHOP.SEASON, new System.Action(BuyComplete));
			break;
		}	
	}
	/// <summary>
	/// 구매 완료 후 산타 끄기
	/// </summary>
	private void BuyComplete()
	{
		// Deactivating the object stops Update, so it ignores any further clicks.
		this.gameObject.SetActive (false);
	}
}
