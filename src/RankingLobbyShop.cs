/*
 * Drives one shop on the ranking lobby: a Spine-animated object that sits in one of three slots,
 * glides between slots, switches animations by lock state and reacts to taps. InitShop must run
 * first, since it caches the SkeletonAnimation, hooks the Complete event and builds the per-area
 * slot table that Update and ResetPos index by m_Area and m_nPosIndex. ResetPos then either snaps
 * the shop into place or starts a glide that Update advances each frame, and it reorders rendering
 * so the centre slot draws on top. A tap on a waiting shop plays the one-shot touch animation,
 * whose completion returns the shop to waiting and tells RankingLobbyManager which data entry was
 * chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
using Arr = GameDefine.Arrange;
using Spine;

public class RankingLobbyShop : MonoBehaviour {
	public AreaItems m_Area;
	/// <summary>
	/// Slot index into the three-entry arrays of RankingLobbyShopPosInfo: 0 is the centre slot, 1
	/// the left (negative x) and 2 the right; values outside 0..2 throw on lookup.
	/// </summary>
	public int m_nPosIndex;
	/// <summary>
	/// Passed back to RankingLobbyManager.SetNowSelectShow when the touch animation finishes.
	/// </summary>
	public int m_nDataListIndex;

	SkeletonAnimation m_Ani;
	
	/// <summary>
	/// Each value except NONE maps to one Spine animation in SetRankingLobbyShopMotion; ClickShop
	/// reacts only to WAIT and LOCK.
	/// </summary>
	enum SHOP_MOTION {
		NONE,
		LOCK,
		OPEN,
		WAIT,
		TOUCH,
	};
	SHOP_MOTION m_CurMotion;

	/// <summary>
	/// Screen-space press position, compared with the release position to tell a tap from a drag.
	/// </summary>
	Vector3 m_ClickPos;

	/// <summary>
	/// Per-area slot layout: index i of both arrays gives the uniform scale and the world position
	/// the shop takes in slot i.
	/// </summary>
	public class RankingLobbyShopPosInfo
	{
		public float[] m_fScales = new float[3];
		public Vector3[] m_postions = new Vector3[3];
	}

	/// <summary>
	/// Filled by MakeRankingLobbyShopPosInfo; if m_Area is not a key, every lookup in Update and
	/// ResetPos throws.
	/// </summary>
	Dictionary<AreaItems, RankingLobbyShopPosInfo> m_dicRankingLobbyShopPosInfo = new Dictionary<AreaItems, RankingLobbyShopPosInfo>();
	
	/// <summary>
	/// Glide state: m_fNowMoveingStep runs from 0 to 1, from the position and scale captured in
	/// ResetPos toward the current slot's target.
	/// </summary>
	bool m_bMoveing;
	float m_fNowMoveingStep;
	Vector3 m_posMoveStart = Vector3.zero;
	Vector3 m_scaleMoveStart = Vector3.zero;

	void Update()
	{
		if( m_bMoveing == true )
		{
			// A rate of 3 per second makes a glide last about a third of a second; at 60 fps each
			// frame adds 0.05, so it takes 20 frames. Clamping to 1 ends the glide exactly on the
			// target and stops it.
			m_fNowMoveingStep += Time.deltaTime * 3f;
			if( m_fNowMoveingStep >= 1f )
			{
				m_fNowMoveingStep = 1f;
				m_bMoveing = false;
			}

			// The target is read from the slot table every frame, so changing m_nPosIndex
			// mid-glide redirects the shop while the start point stays fixed.
			Vector3 scale = new Vector3(m_dicRankingLobbyShopPosInfo[m_Area].m_fScales[m_nPosIndex], m_dicRankingLobbyShopPosInfo[m_Area].m_fScales[m_nPosIndex], m_dicRankingLobbyShopPosInfo[m_Area].m_fScales[m_nPosIndex]);
			transform.position = Vector3.Lerp(m_posMoveStart, m_dicRankingLobbyShopPosInfo[m_Area].m_postions[m_nPosIndex], m_fNowMoveingStep);

			transform.localScale = Vector3.Lerp(m_scaleMoveStart, scale, m_fNowMoveingStep);
		}

		// Movement above runs first, so glides still finish while the pointer is over NGUI or a
		// popup is open; only the input handling below is skipped in those cases.
		if (UICamera.Raycast(Input.mousePosition)) return;

		if (PopupUIManager.Instance.IsShowPopup()) return;
		
		if( Input.GetMouseButtonDown(0) )
		{
			// Press and release go through the same transform, so only the distance between them
			// matters.
			m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
		}
		if( Input.GetMouseButtonUp(0) )
		{
			if (PopupUIManager.Instance.IsShowPopup()) return;

			Vector3 pos = Camera.main.WorldToScreenPoint(Input.mousePosition);
			Vector3 worldpos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			
			// A zero-direction Physics2D ray returns the collider under the point; it may belong
			// to another shop, so the object comparison below picks this one.
			var hit = Physics2D.Raycast(worldpos, Vector2.zero);
			
			if( hit.collider != null)
			{
				// A release within 10 units of the press counts as a tap; a longer move, such as a
				// swipe, does not click.
				float nTemp = Vector3.Distance(m_ClickPos, pos);
				if( transform.gameObject == hit.collider.gameObject && nTemp <= 10)
				{
					ClickShop();
				}
			}
		}
	}

	/// <summary>
	/// Does nothing until the lobby reports all ready, and outside the PLAY state it shows the
	/// closed message instead. While the touch animation plays, further taps are ignored so it
	/// cannot restart; a waiting shop starts it with a sound, and a locked shop shows a message.
	/// </summary>
	void ClickShop()
	{
		if( RankingLobbyManager.GetClass().m_bAllReady == false ) return;
		if (RankingEvent.Instance.State != RankingRunningState.PLAY)
		{
			GameExtern.OkBox(Extern.GetMsg("RANKING_CLOSE"));
			return;
		}

		if( m_CurMotion != SHOP_MOTION.TOUCH )
		{
			if( m_CurMotion == SHOP_MOTION.WAIT )
			{
				SetRankingLobbyShopMotion(SHOP_MOTION.TOUCH);
				Sound.Play(SND.RESTAURANT_BT_SND);
			}
			else if( m_CurMotion == SHOP_MOTION.LOCK )
			{
				GameExtern.OkBox( Extern.GetMsg("RANKING_ETCPOPUP_MENT2") );
			}
		}
	}
	
	/// <summary>
	/// Must run before ResetPos or Update moves the shop, because it fills the slot table they
	/// read. The starting motion follows bLock: WAIT when unlocked, LOCK when locked.
	/// </summary>
	public void InitShop(AreaItems item, bool bLock, int nDataListIndex, int nPosIndex)
	{
		m_nPosIndex = nPosIndex;
		m_nDataListIndex = nDataListIndex;
		
		m_Area = item;
		name = "Shop_" + item.ToString();
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Completion of any track entry reaches EndWorldShopMotion; for looping animations it
		// fires at the end of every loop.
		m_Ani.state.Complete += EndWorldShopMotion ;

		if( bLock == false )
		{
			SetRankingLobbyShopMotion(SHOP_MOTION.WAIT);
		}
		else
		{
			SetRankingLobbyShopMotion(SHOP_MOTION.LOCK);
		}

		MakeRankingLobbyShopPosInfo();
	}

	/// <summary>
	/// Resetting to the setup pose and clearing track 0 first keeps bones keyed by the previous
	/// animation from carrying into the new one. LOCK and WAIT loop; OPEN and TOUCH play once; NONE
	/// leaves the track empty.
	/// </summary>
	void SetRankingLobbyShopMotion(SHOP_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;
		
		switch (m_CurMotion) 
		{
		case SHOP_MOTION.LOCK:
				m_Ani.state.SetAnimation(0, "0_lock", true);
				break;
		case SHOP_MOTION.OPEN:
				m_Ani.state.SetAnimation(0, "1_open", false);
				break;
		case SHOP_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "2_wait_0", true);
				break;
		case SHOP_MOTION.TOUCH:
				m_Ani.state.SetAnimation(0, "2_wait_1", false);
				break;
		}
	}

	/// <summary>
	/// Only the end of the one-shot TOUCH animation acts: the shop goes back to WAIT and the
	/// manager gets this shop's data index, while loop ends of LOCK or WAIT fall through.
	/// </summary>
	void EndWorldShopMotion(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		
		switch (m_CurMotion) 
		{
			case SHOP_MOTION.TOUCH:
				{
					SetRankingLobbyShopMotion(SHOP_MOTION.WAIT);
					RankingLobbyManager.GetClass().SetNowSelectShow(m_nDataListIndex, false);
				}
				break;
		}
	}

	/// <summary>
	/// With bFirst the shop snaps to its slot; otherwise it records its current position and scale
	/// and lets Update glide it there. It then sets sortingOrder on the child MeshRenderers: slot 0
	/// always gets 31, the top. With bLeft, slot 2 gets 21 and slot 1 gets 11; without it the two
	/// swap, so the side shop at 21 draws over the one at 11.
	/// </summary>
	public void ResetPos(bool bLeft, bool bFirst = false)
	{
		MeshRenderer[] mesh = gameObject.GetComponentsInChildren<MeshRenderer>();

		if( bFirst == true )
		{
			float scale = m_dicRankingLobbyShopPosInfo[m_Area].m_fScales[m_nPosIndex];
			transform.position = m_dicRankingLobbyShopPosInfo[m_Area].m_postions[m_nPosIndex];
			transform.localScale = new Vector3(scale, scale, scale);
		}
		else
		{
			m_bMoveing = true;
			m_posMoveStart = transform.position;
			m_scaleMoveStart = transform.localScale;
			
			m_fNowMoveingStep = 0f;
		}

		if( bLeft == true)
		{
			if( m_nPosIndex == 0 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 31;
				}
				
			}
			else if( m_nPosIndex == 1 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 11;
				}
			}
			else if( m_nPosIndex == 2 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 21;
				}
			}
		}
		else
		{
			if( m_nPosIndex == 0 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 31;
				}
				
			}
			else if( m_nPosIndex == 1 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 21;
				}
			}
			else if( m_nPosIndex == 2 )
			{
				foreach(MeshRenderer m in mesh)
				{
					m.sortingOrder = 11;
				}
			}
		}
	}

	public void MakeRankingLobbyShopPosInfo()
	{
		// Cleared and refilled on each call, so calling it again only rewrites the same 21
		// entries, A_0001 to A_0021.
		m_dicRankingLobbyShopPosInfo.Clear();
		RankingLobbyShopPosInfo info = null;

		// For every area, slot 0 lies near the origin with the largest scale, slot 1 lies to the
		// left and slot 2 to the right, both at a smaller scale.
		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 0.9f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(-22.7f, 34.6f, 0);
		info.m_postions[1] = new Vector3(-597.56f, 65.1f, 0);
		info.m_postions[2] = new Vector3(581.8f, 65.1f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0001] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 0.9f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(0, 0, 0);
		info.m_postions[1] = new Vector3(-587.68f, 53.5f, 0);
		info.m_postions[2] = new Vector3(601.54f, 53.5f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0002] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 0.8f;
		info.m_fScales[1] = 0.45f;
		info.m_fScales[2] = 0.45f;
		info.m_postions[0] = new Vector3(35.69f, 0, 0);
		info.m_postions[1] = new Vector3(-570f, 49.2f, 0);
		info.m_postions[2] = new Vector3(616.2f, 49.2f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0003] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 0.9f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(-17.4f, -13.22f, 0);
		info.m_postions[1] = new Vector3(-593.5f, 40.9f, 0);
		info.m_postions[2] = new Vector3(582.57f, 40.9f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0004] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(0, -13.69f, 0);
		info.m_postions[1] = new Vector3(-582.14f, 24.6f, 0);
		info.m_postions[2] = new Vector3(599.35f, 24.6f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0005] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(4.35f, -20.4f, 0);
		info.m_postions[1] = new Vector3(-585.24f, 25.21f, 0);
		info.m_postions[2] = new Vector3(604.02f, 25.21f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0006] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.55f;
		info.m_fScales[2] = 0.55f;
		info.m_postions[0] = new Vector3(0, -90.95f, 0);
		info.m_postions[1] = new Vector3(-583.98f, 0, 0);
		info.m_postions[2] = new Vector3(600.18f, 0, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0007] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.55f;
		info.m_fScales[2] = 0.55f;
		info.m_postions[0] = new Vector3(0, -106.76f, 0);
		info.m_postions[1] = new Vector3(-576.8f, -16.7f, 0);
		info.m_postions[2] = new Vector3(609.5f, -16.7f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0008] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(-41.78f, -65.21f, 0);
		info.m_postions[1] = new Vector3(-606.6f, 0, 0);
		info.m_postions[2] = new Vector3(579f, 0, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0009] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(-30.13f, -66.79f, 0);
		info.m_postions[1] = new Vector3(-601.74f, 0, 0);
		info.m_postions[2] = new Vector3(582.4f, 0, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0010] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(32.25f, -81.1f, 0);
		info.m_postions[1] = new Vector3(-570f, 0, 0);
		info.m_postions[2] = new Vector3(619.6f, 0, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0011] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(-57.21f, 0, 0);
		info.m_postions[1] = new Vector3(-609.47f, 33.9f, 0);
		info.m_postions[2] = new Vector3(569.57f, 33.9f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0012] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 0.9f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(6.55f, -65.72f, 0);
		info.m_postions[1] = new Vector3(-577.8f, 0, 0);
		info.m_postions[2] = new Vector3(604, 0, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0013] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(0, -68.94f, 0);
		info.m_postions[1] = new Vector3(-580.03f, 0f, 0);
		info.m_postions[2] = new Vector3(599.9f, 0f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0014] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1f;
		info.m_fScales[1] = 0.5f;
		info.m_fScales[2] = 0.5f;
		info.m_postions[0] = new Vector3(4.7f, -32.84f, 0);
		info.m_postions[1] = new Vector3(-582.29f, 13.5f, 0);
		info.m_postions[2] = new Vector3(604.46f, 13.5f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0015] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.2f;
		info.m_fScales[1] = 0.7f;
		info.m_fScales[2] = 0.7f;
		info.m_postions[0] = new Vector3(-4.7f, 20.27f, 0);
		info.m_postions[1] = new Vector3(-582.29f, 13.5f, 0);
		info.m_postions[2] = new Vector3(600f, 13.5f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0016] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.1f;
		info.m_fScales[1] = 0.65f;
		info.m_fScales[2] = 0.65f;
		info.m_postions[0] = new Vector3(0, -50.9f, 0);
		info.m_postions[1] = new Vector3(-581f, 13.5f, 0);
		info.m_postions[2] = new Vector3(602f, 13.5f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0017] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.1f;
		info.m_fScales[1] = 0.65f;
		info.m_fScales[2] = 0.65f;
		info.m_postions[0] = new Vector3(0, -57.68f, 0);
		info.m_postions[1] = new Vector3(-581f, 0.73f, 0);
		info.m_postions[2] = new Vector3(602f, 0.73f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0018] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.1f;
		info.m_fScales[1] = 0.65f;
		info.m_fScales[2] = 0.65f;
		info.m_postions[0] = new Vector3(-14f, -42f, 0);
		info.m_postions[1] = new Vector3(-591f, 18f, 0);
		info.m_postions[2] = new Vector3(599f, 8f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0019] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.1f;
		info.m_fScales[1] = 0.65f;
		info.m_fScales[2] = 0.65f;
		info.m_postions[0] = new Vector3(-14f, -42f, 0);
		info.m_postions[1] = new Vector3(-591f, 18f, 0);
		info.m_postions[2] = new Vector3(599f, 8f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0020] = info;

		info = new RankingLobbyShopPosInfo();
		info.m_fScales[0] = 1.2f;
		info.m_fScales[1] = 0.75f;
		info.m_fScales[2] = 0.75f;
		info.m_postions[0] = new Vector3(-14f, -42f, 0);
		info.m_postions[1] = new Vector3(-591f, 18f, 0);
		info.m_postions[2] = new Vector3(599f, 8f, 0);
		m_dicRankingLobbyShopPosInfo[AreaItems.A_0021] = info;
	}

	/// <summary>
	/// Sets the shop's look and animation from RankingEvent's open check for m_Area. Only renderers
	/// on this object are changed, not those on children. Because sharedMaterial is edited, the
	/// shader swap reaches every object using that material, which is why OnDestroy puts the
	/// Spine/Skeleton shader back.
	/// </summary>
	public void RunCheckOpen()
	{
		MeshRenderer[] mesh = GetComponents<MeshRenderer>();
		if( RankingEvent.Instance.CheckAreaOpen(m_Area) == true )
		{
			for(int i=0; i<mesh.Length; i++)
			{
				mesh[i].sharedMaterial.shader = Shader.Find("Spine/Skeleton");
			}

			SetRankingLobbyShopMotion(SHOP_MOTION.WAIT);
		}
		else
		{
			SetRankingLobbyShopMotion(SHOP_MOTION.LOCK);

			for(int i=0; i<mesh.Length; i++)
			{
				mesh[i].sharedMaterial.shader = Shader.Find("Unlit/Gray");
				mesh[i].sharedMaterial.SetFloat("_EffectAmount", 1f);
			}
		}
	}

	/// <summary>
	/// Restores the Spine shader on the shared materials, so a gray shader set by RunCheckOpen does
	/// not outlive this shop.
	/// </summary>
	void OnDestroy()
	{
		MeshRenderer[] mesh = GetComponents<MeshRenderer>();
		
		for(int i=0; i<mesh.Length; i++)
		{
			mesh[i].sharedMaterial.shader = Shader.Find("Spine/Skeleton");
		}
	}
}
