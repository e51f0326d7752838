/*
 * Drives a pot that, when clicked in WAIT, feeds a fixed S_13012 stuff into MachineInfo. It plays
 * START once, and START's completion leads to PLAY. After OperationTime seconds of PLAY it plays
 * END. END's completion places one bowl of the first output on each free THIRD table of the
 * Spanish shop, then returns to WAIT and clears the machine.
 */
using UnityEngine;

using Spine.Unity;
using Spine;


public class Gambas : MonoBehaviour
{
	private SkeletonAnimation m_Ani;
	private GAMBAS_MOTION m_CurMotion;								// 현재 행동 상태

	private byte[] _maketime;										// 최대시간
	private int m_MakeTime											// 최대 시간
	{
		get
		{
			return MemEnc.GetInt( _maketime );
		}
		set
		{
			_maketime = MemEnc.SetInt( value );
		}
	}

	private byte[] _time;											// 횟수(새로 생성되는 경우 시간 변화)
	private float m_Time													// 시간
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

	private MachineInfo m_MachineInfo = null;
	private StuffInfo m_InputStuff;
	private GameObject m_GoodsPrefab;

	/// <summary>
	/// START and END finish on animation completion, PLAY on the timer; NONE holds only before
	/// init.
	/// </summary>
	private enum GAMBAS_MOTION
	{
		NONE = 0,
		WAIT,
		START,
		PLAY,
		END,
	}

	void Update()
	{
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver )
			return;

		CheckGambasTimer();
	}

	public void InitGambas(MachineInfo info)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3( 594f, -421f, -150f );
		m_Time = 0f;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndGambasMotion;

		int lv = ModelManager.Instance.GetItemData().GetPriceLv( StuffItems.S_13012.ToString() );
		// Skin follows S_13012's price level, e.g. level 1 gives "lv1".
		m_Ani.skeleton.SetSkin( "lv" + lv );
		
		m_InputStuff = GameExtern.InputSutff( StuffItems.S_13012 );
		
		SetGambasMotion( GAMBAS_MOTION.WAIT );
		MyAssetBundle.ChangeShader( gameObject );

		m_GoodsPrefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "B_13003" );
	}

	void SetGambasMotion(GAMBAS_MOTION motion)
	{
		// The setup pose is reset only on entering WAIT, so START, PLAY and END continue from the
		// current bones.
		m_Ani.state.ClearTrack( 0 );
		m_CurMotion = motion;
		int lv = m_MachineInfo.OperationLv;
		switch( m_CurMotion )
		{
		case GAMBAS_MOTION.WAIT:
			m_Time = 0f;
			m_MachineInfo.Clear();
			m_Ani.skeleton.SetToSetupPose();
			m_Ani.state.SetAnimation( 0, "1_wait_pot_lv" + lv, true );
			break;
		case GAMBAS_MOTION.START:
			Sound.Play( SND.SPAIN_PAN_CLOSE_SND );
			m_Ani.state.SetAnimation( 0, "2_start_pot_lv" + lv, false );
			break;
		case GAMBAS_MOTION.PLAY:
			Sound.Play( SND.SPAIN_BOIL_SND );
			m_Ani.state.SetAnimation( 0, "3_play_pot_lv" + lv, true );
			break;
		case GAMBAS_MOTION.END:
			Sound.Play( SND.SPAIN_PAN_OPEN_SND );
			m_Ani.state.SetAnimation( 0, "4_end_pot_lv" + lv, false );
			break;
		}
	}

	void EndGambasMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Completions of the looping WAIT and PLAY animations fall through the switch.
		switch( m_CurMotion )
		{
		case GAMBAS_MOTION.START:
			SetGambasMotion( GAMBAS_MOTION.PLAY );
			break;
		case GAMBAS_MOTION.END:
			// Bowls are made before WAIT, whose entry calls Clear on MachineInfo.
			CreateGoods();
			SetGambasMotion( GAMBAS_MOTION.WAIT );
			break;
		}
	}

	void CheckGambasTimer()
	{
		switch( m_CurMotion )
		{
		case GAMBAS_MOTION.PLAY:
			m_Time += Time.deltaTime;
			// m_MakeTime is whole seconds; 10 switches to END after 10 seconds of PLAY.
			if( m_Time >= m_MakeTime )
			{
				m_Time = 0f;
				SetGambasMotion( GAMBAS_MOTION.END );
			}
			break;
		}
	}

	public void ClickGambas()
	{
		if( TutorialManager.Instance.IsButtonDown( gameObject.name ) == false )
			return;

		if( m_CurMotion == GAMBAS_MOTION.WAIT )
		{
			int time = 0;
			m_MachineInfo.AddStuff( m_InputStuff );
			// The returned time is not used; only OperationTime sets the pot's duration.
			m_MachineInfo.Making( out time );
			SetGambasMotion( GAMBAS_MOTION.START );
		}
	}

	void CreateGoods()
	{
		for( int i = 0; i < m_MachineInfo.SlotCount; i++ )
		{
			int table_id = -1;

			// 슬롯의 수만큼 접시에 담아준다
			table_id = ThemeManager.Instance.m_SpanishShop.GetEmptyTableIndex( TABLE_TYPE.THIRD );
			if( table_id == -1 )
				continue;

			Vector3 pos = ThemeManager.Instance.m_SpanishShop.GetTablePos( TABLE_TYPE.THIRD, table_id );
			Vector3 scale = ThemeManager.Instance.m_SpanishShop.GetTableScale( TABLE_TYPE.THIRD, table_id );
			CreateBowl( m_MachineInfo.Output[0], table_id, pos, scale );
		}
	}

	void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
	{
		GameObject go = GameObject.Instantiate( m_GoodsPrefab ) as GameObject;
		MyAssetBundle.ChangeShader( go );

		go.transform.localPosition = pos;

		Bowl p = go.AddComponent<Bowl>();
		p.InitBowl( "B_13003", TABLE_TYPE.THIRD, table_id, go.transform.position, scale, GoodsType.Combine );
		p.AddStuff( stuff );

		tk2dSprite[] Spr = go.GetComponentsInChildren<tk2dSprite>();
		foreach( tk2dSprite sp in Spr )
		{
			if( sp.name.Contains( p.m_ID.ToString() ) )
			{
				// The sprite suffix uses the bowl's own m_Lv, unlike the potato, which reads a
				// price level.
				string name = p.m_ID.ToString() + "_" + p.m_Lv;
				sp.SetSprite( name );
			}
		}

		ThemeManager.Instance.m_ObjShop.SendMessage( "AddBowlList", p );
	}
}
