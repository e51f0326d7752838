/*
 * Shows a Spine-animated ticket that loops a wait animation until the player taps it, then plays a
 * one-shot touch animation, offers a rewarded ad through a confirm box and destroys itself.
 * InitFreeTicket must run before anything else, because it fetches the SkeletonAnimation and hooks
 * the Complete event that drives the rest.
 */
using UnityEngine;

public class FreeTicket : MonoBehaviour {
	public int m_ID;
	private Spine.Unity.SkeletonAnimation m_Ani;
	private FREE_TICKET_MOTION m_CurMotion;
	private Vector3 m_ClickPos;

	void Start() {}

	/// <summary>
	/// Input is ignored while the pointer is over NGUI, while a popup is open or blocking clicks,
	/// or while world clicks are disabled; a tap counts only when the press and release positions
	/// are within 20 units and the release lands on this object's collider.
	/// </summary>
	void Update() {
		if (UICamera.Raycast (Input.mousePosition)) {
			return;
		}
		
		if(PopupUIManager.Instance.CanNotClickButton()) {
			return;
		}
		
		if(!WorldManager.GetPtr().m_bEnableClick) {
			return;
		}

		if (PopupUIManager.Instance.IsShowPopup() == true) {
			return;
		}

		if(Input.GetMouseButtonDown(0)) {
			m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
		}

		if (Input.GetMouseButtonUp (0)) {
			Vector3 touchPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
			Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			Vector2 touchPos2D = new Vector2(wp.x, wp.y);
			// A zero direction makes this a point query at the release position.
			RaycastHit2D hit = Physics2D.Raycast(touchPos2D,Vector2.zero);
			if (hit.collider != null) {
				if(gameObject == hit.collider.gameObject) {
					float dis = Vector3.Distance(m_ClickPos, touchPos);
					if(dis <= 20f) {
						SetFreeTicketMotion(FREE_TICKET_MOTION.TOUCH);
					}
				}
			}
		}
	}

	public void Release() {
		Destroy (gameObject);
	}

	public void InitFreeTicket(int id, Vector3 pos) {
		m_ID = id;
		gameObject.transform.position = pos;

		m_Ani = gameObject.GetComponent<Spine.Unity.SkeletonAnimation> ();
		m_Ani.state.Complete += EndFreeTicketMotion;
		
		SetFreeTicketMotion (FREE_TICKET_MOTION.WAIT);
	}

	private void SetFreeTicketMotion(FREE_TICKET_MOTION motion) {
		m_CurMotion = motion;
		// Resetting to the setup pose stops bone values from the previous animation from carrying
		// into the next one.
		m_Ani.skeleton.SetToSetupPose ();
		switch(m_CurMotion) {
		case FREE_TICKET_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "ticket_wait", true);
			break;
		case FREE_TICKET_MOTION.TOUCH:
			m_Ani.state.SetAnimation(0, "ticket_touch", false);
			break;
		}
	}

	private void EndFreeTicketMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
		// Complete also fires at the end of each wait loop, so only the one-shot touch motion
		// reacts here.
		switch (m_CurMotion) {
		case FREE_TICKET_MOTION.TOUCH:
			GameExtern.ConfirmBox(Extern.GetMsg("TICKET_AD_WATCH"), ShowAds, null);
			Release();
			break;
		}
	}

	private void ShowAds() {
		UnityAdsManager.Instance.ShowRewardedAd(ADS_KIND.FREE_TICKET);
	}
}
