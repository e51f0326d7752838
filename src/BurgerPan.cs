/*
 * Runs one frying-pan slot as a state machine that pairs each BURGER_PAN_MOTION state with a Spine
 * animation. InitBurgerPan places the pan, subscribes to animation completion and to MyCallBack
 * messages, and starts in WAIT. Selected enlarges a WAIT pan into READY. Collision then gives a
 * dropped stuff to MachineInfo and either starts cooking (START) or falls back to WAIT. START's
 * completion chains to PLAY, and Update's timer moves PLAY to DANGER and DANGER to FAIL_PLAY,
 * whose completion ends in FAIL. A "success" message hands the pan to BurgerPanManager, which
 * replaces it in the same slot.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

using System.Collections.Generic;

public class BurgerPan : MonoBehaviour
{
	private SkeletonAnimation m_Ani;
	public int m_SlotID = 0;										// 슬롯 위치
	private BURGER_PAN_MOTION m_CurMotion;							// 버거팬 행동 상태

	/// <summary>
	/// Backing bytes for m_Time, written through MemEnc.SetFloat and read back through
	/// MemEnc.GetFloat on every access.
	/// </summary>
	private byte[] _time;											// 버거팬 횟수(새로 생성되는 경우 시간 변화)
	/// <summary>
	/// Seconds spent in the current timed state; reset to zero on entering WAIT and on each
	/// PLAY-to-DANGER or DANGER-to-FAIL_PLAY switch.
	/// </summary>
	private float m_Time													// 버거팬 시간
	{
		get
		{
			return MemEnc.GetFloat( _time );
		}
		set
		{
			_time = MemEnc.SetFloat( value );
		}
	}

	private byte[] _maketime;										// 버거팬 최대시간
	private float m_MakeTime											// 버거팬 최대 시간
	{
		get
		{
			return MemEnc.GetFloat( _maketime );
		}
		set
		{
			_maketime = MemEnc.SetFloat( value );
		}
	}

	private byte[] _burntime;										// 버거팬 Danger 최대시간
	/// <summary>
	/// Seconds DANGER may last before the pan burns, taken from MachineInfo.Making when cooking
	/// starts; for example 5 moves to FAIL_PLAY once m_Time reaches 5.0.
	/// </summary>
	private int m_BurnTime												// 버거팬 Danger 최대 시간
	{
		get
		{
			return MemEnc.GetInt( _burntime );
		}
		set
		{
			_burntime = MemEnc.SetInt( value );
		}
	}

	private MachineInfo m_MachineInfo = null;

																	// 선택된 상태(원상복구할 크기)
	private Vector3 m_OrgScale = new Vector3( 0f, 0f, 0f );
	private bool m_bCatch = false;									// 잡았을 때

	private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
	private GameObject m_FxEffect;

	// Update is called once per frame
	void Update()
	{
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver )
			return;

		CheckBurgerPanTimer();
	}

	void CheckBurgerPanTimer()
	{
		// While the pan is held ("catch" from Moving), neither timer advances, so a held DANGER
		// pan does not burn.
		if( m_bCatch )
			return;

		switch( m_CurMotion )
		{
		case BURGER_PAN_MOTION.PLAY:
			m_Time += Time.deltaTime;
			if( m_Time >= m_MakeTime )
			{
				m_Time = 0f;
				SetBurgerPanMotion( BURGER_PAN_MOTION.DANGER );
			}
			break;
		case BURGER_PAN_MOTION.DANGER:
			// The DANGER timer runs only when neither IT_0034 nor ITI_0034 is in the use list and
			// no tutorial is active; otherwise the pan stays in DANGER.
			if( !GameExtern.Instance.m_UseItemList.Contains( InGameItems.IT_0034 ) && !GameExtern.Instance.m_UseItemList.Contains( InGameItems.ITI_0034 ) && !TutorialManager.Instance.m_IsTutorial )
			{
				m_Time += Time.deltaTime;
				if( m_Time >= m_BurnTime )
				{
					m_Time = 0f;
					SetBurgerPanMotion( BURGER_PAN_MOTION.FAIL_PLAY );
				}
			}
			break;
		}
	}

	public void InitBurgerPan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
	{
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		m_MachineInfo = info;
		m_SlotID = id;
		m_Time = 0f;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Lets the non-looping START and FAIL_PLAY animations chain to their next state when they
		// finish.
		m_Ani.state.Complete += EndBurgerPanMotion;
		gameObject.name = info.ID + "_" + m_SlotID;
		// Read after localScale is assigned, so the restore scale equals the slot scale passed in.
		m_OrgScale = gameObject.transform.localScale;
		SetBurgerPanMotion( BURGER_PAN_MOTION.WAIT );

		m_MachineInfo.Clear();
		MyAssetBundle.ChangeShader( gameObject );
		MyCallBack callBack = gameObject.AddComponent<MyCallBack>();
		callBack.SetCallBack( Moving );

		LoadEffectPrefabs();
	}

	void LoadEffectPrefabs()
	{
		string[] prefabs = new string[] { "WhiteSteam", "NewBlackSteam" };

		for( int i = 0; i < prefabs.Length; i++ )
		{
			GameObject go = Resources.Load( "Prefabs/Effect/" + prefabs[i] ) as GameObject;
			m_EffectPrefabsDic.Add( prefabs[i], go );
		}
	}

	void SetBurgerPanMotion(BURGER_PAN_MOTION motion)
	{
		// Resets bones and track 0 before each change so nothing from the previous animation
		// carries over.
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack( 0 );
		m_CurMotion = motion;
		int lv = m_MachineInfo.OperationLv;
		switch( m_CurMotion )
		{
		case BURGER_PAN_MOTION.WAIT:
			// WAIT also clears the timer and the hold flag, so a pan returning here starts fresh;
			// names append OperationLv, e.g. level 2 gives "0_wait_lv2".
			m_Time = 0f;
			m_bCatch = false;
			m_Ani.state.SetAnimation( 0, "0_wait_lv" + lv, false );
			break;
		case BURGER_PAN_MOTION.READY:
			// READY reuses the wait animation; only the enlarged scale set by Selected tells it
			// apart.
			m_Ani.state.SetAnimation( 0, "0_wait_lv" + lv, false );
			break;
		case BURGER_PAN_MOTION.START:
			Sound.Play( SND.BURGER_FRY_SND );
			CreateFxEffect( "WhiteSteam" );
			m_Ani.state.SetAnimation( 0, "1_start_lv" + lv, false );
			break;
		case BURGER_PAN_MOTION.PLAY:
			m_Ani.state.SetAnimation( 0, "2_play_lv" + lv, true );
			break;
		case BURGER_PAN_MOTION.DANGER:
			m_Ani.state.SetAnimation( 0, "3_danger_lv" + lv, true );
			break;
		case BURGER_PAN_MOTION.FAIL_PLAY:
			CreateFxEffect( "NewBlackSteam" );
			m_Ani.state.SetAnimation( 0, "4_fail_start_lv" + lv, false );
			break;
		case BURGER_PAN_MOTION.FAIL:
			m_Ani.state.SetAnimation( 0, "5_fail_lv" + lv, true );
			break;
		}
	}

	void EndBurgerPanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Only START and FAIL_PLAY chain onward; completions of the looping PLAY, DANGER and FAIL
		// animations fall through the switch.
		switch( m_CurMotion )
		{
		case BURGER_PAN_MOTION.START:
			SetBurgerPanMotion( BURGER_PAN_MOTION.PLAY );
			break;
		case BURGER_PAN_MOTION.FAIL_PLAY:
			SetBurgerPanMotion( BURGER_PAN_MOTION.FAIL );
			break;
		}
	}

	public void Moving(string str)
	{
		// Any message other than "catch" releases the hold.
		if( str.Equals( "catch" ) )
			m_bCatch = true;
		else
			m_bCatch = false;

		// "success" removes this pan from the manager, which builds a new one in the same slot.
		if(str.Equals("success"))
			BurgerPanManager.Instance.DeleteBurgerPan( this );
	}

	public bool IsCollision()
	{
		if(m_CurMotion == BURGER_PAN_MOTION.DANGER)
			return true;

		return false;
	}

	public StuffInfo GetCompleteStuff()
	{
		return m_MachineInfo.Output[0];
	}

	public bool Collision(GameObject obj)
	{
		bool ret = false;
		switch( m_CurMotion )
		{
		// Only a READY pan accepts the dropped stuff; every other state returns false.
		case BURGER_PAN_MOTION.READY:
			Stuff stuff = obj.GetComponent<Stuff>();
			gameObject.transform.localScale = m_OrgScale;
			m_MachineInfo.AddStuff( stuff.m_StuffInfo );
			// A non-null result means the recipe is complete; the stuff ID then picks a skin, e.g.
			// S_12011 at Lv 3 sets "bacon_3".
			if( m_MachineInfo.IsCompleteStuff() != null )
			{
				switch( stuff.m_StuffInfo.ID )
				{
				case StuffItems.S_12011:
					m_Ani.skeleton.SetSkin( "bacon_" + stuff.m_StuffInfo.Lv );
					break;
				case StuffItems.S_12008:
					m_Ani.skeleton.SetSkin( "egg_" + stuff.m_StuffInfo.Lv );
					break;
				}
				SetBurgerPanMotion( BURGER_PAN_MOTION.START );
				int time;
				// Making supplies the DANGER duration; on false the method returns before storing
				// it.
				if( m_MachineInfo.Making( out time ) == false )
					return false;

				m_BurnTime = time;
			}
			else
				SetBurgerPanMotion( BURGER_PAN_MOTION.WAIT );
			// True for both complete and partial additions, so the caller deletes the dropped
			// stuff either way.
			ret = true;

			break;
		}
		return ret;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// Ignores overlaps while this pan is itself the selected object.
		if( GameManager.Instance.m_SelectObj == gameObject )
			return;

		// Only colliders named with "S_" and without "UI_" count; the name must then parse as a
		// StuffItems value.
		if( col.name.Contains( "UI_" ) || !col.name.Contains( "S_" ) )
			return;

		Stuff s = col.GetComponent<Stuff>();
		if( s.m_Type == STUFF_TYPE.SPINE )
			return;

		StuffItems itemID = (StuffItems)System.Enum.Parse( typeof( StuffItems ), col.gameObject.name );

		switch( m_CurMotion )
		{
		// Only a WAIT pan offers itself as the drop target, and only for stuff MachineInfo
		// accepts.
		case BURGER_PAN_MOTION.WAIT:
			if( m_MachineInfo.IsAddStuff( itemID ) )
				GameManager.Instance.TriggerEnter( col.gameObject, gameObject );
			break;
		}
	}


	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit( gameObject );
	}

	void OnTriggerStay2D(Collider2D col)
	{
		// Re-runs the enter logic each frame until this pan is the collision object, so a pan that
		// returns to WAIT while still overlapped can still become the target.
		if( GameManager.Instance.m_CollisionObj == gameObject )
			return;

		OnTriggerEnter2D( col );
	}

										                            // 버거팬 선택될때 터치판넬 크기의 증가함수
	void Selected()
	{
		switch( m_CurMotion )
		{
		case BURGER_PAN_MOTION.WAIT:
			float tempScale = gameObject.transform.localScale.x;
			// Multiplies the x scale by 1.2 and uses it for x and y, e.g. 0.9 becomes 1.08; z is
			// forced to 1.
			tempScale *= 1.2f;
			gameObject.transform.localScale = new Vector3( tempScale, tempScale, 1 );
			SetBurgerPanMotion( BURGER_PAN_MOTION.READY );
			break;
		}
	}

										                            // 버거팬 선택 해제될때  원래크기로 돌려놓는 함수
	void UnSelected()
	{
		switch( m_CurMotion )
		{
		case BURGER_PAN_MOTION.READY:
			gameObject.transform.localScale = m_OrgScale;
			SetBurgerPanMotion( BURGER_PAN_MOTION.WAIT );
			break;
		}
	}

	void CreateFxEffect(string name)
	{
		// Keeps at most one effect per pan by destroying the previous one first.
		if( m_FxEffect )
		{
			GameObject.Destroy( m_FxEffect );
		}

		m_FxEffect = GameObject.Instantiate( m_EffectPrefabsDic[name] ) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		// Offsets the effect 20 units left of the pan and one unit closer than the pan's local z.
		m_FxEffect.transform.localPosition = new Vector3( -20f, 0f, gameObject.transform.localPosition.z - 1f );
	}
}
