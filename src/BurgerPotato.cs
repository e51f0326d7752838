/*
 * Drives a fryer that, when clicked in WAIT, feeds a fixed S_12014 stuff into MachineInfo and frys
 * in two timed phases. PLAY_1 and PLAY_2 each wait half of OperationTime in Update. It then places
 * one bowl of the first output on each free SECOND table and returns to WAIT, which clears the
 * machine for the next click.
 */
using UnityEngine;

using Spine.Unity;
using Spine;


public class BurgerPotato : MonoBehaviour
{
	private SkeletonAnimation m_Ani;
	private BURGER_POTATO_MOTION m_CurMotion;						// 버거팬 머쉰 행동 상태

	private byte[] _maketime;										// 버거팬 최대시간
	/// <summary>
	/// Integer seconds; halving uses integer division, so 7 gives 3 seconds per phase and 6 in
	/// total.
	/// </summary>
	private int m_MakeTime											// 버거팬 최대 시간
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

	private byte[] _time;											// 버거팬 횟수(새로 생성되는 경우 시간 변화)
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

	private MachineInfo m_MachineInfo = null;
	private StuffInfo m_InputStuff;

	private GameObject m_GoodsPrefab;

	/// <summary>
	/// Cycle is WAIT, PLAY_1, PLAY_2, then WAIT again; NONE holds only before init.
	/// </summary>
	private enum BURGER_POTATO_MOTION
	{
		NONE = 0,
		WAIT,
		PLAY_1,
		PLAY_2,
	}

	void Update() 
	{
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver )
			return;

		CheckBurgerPotatoTimer();
	}

	public void InitBurgerPotato(MachineInfo info)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3( 673f, -472f, -150f );
		m_Time = 0f;
		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndBurgerPotatoMotion;

		int lv = ModelManager.Instance.GetItemData().GetPriceLv( StuffItems.S_12014.ToString() );
		// Skin follows S_12014's price level, e.g. level 2 gives "potato2".
		m_Ani.skeleton.SetSkin( "potato" + lv );
		
		m_InputStuff = GameExtern.InputSutff( StuffItems.S_12014 );
		
		SetBurgerPotatoMotion( BURGER_POTATO_MOTION.WAIT );
		MyAssetBundle.ChangeShader( gameObject );

		m_GoodsPrefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "B_12002" );
	}

	void SetBurgerPotatoMotion(BURGER_POTATO_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack( 0 );
		m_CurMotion = motion;
		int lv = m_MachineInfo.OperationLv;
		switch( m_CurMotion )
		{
		case BURGER_POTATO_MOTION.WAIT:
			m_Time = 0f;
			// Entering WAIT clears MachineInfo, so each click starts from empty input.
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation( 0, "1_wait_lv" + lv, true );
			break;
		case BURGER_POTATO_MOTION.PLAY_1:
			Sound.Play( SND.BURGER_FRENCH_SND );
			m_Ani.state.SetAnimation( 0, "2_play_1nd_lv" + lv, true );
			break;
		case BURGER_POTATO_MOTION.PLAY_2:
			m_Ani.state.SetAnimation( 0, "3_play_2nd_lv" + lv, true );
			break;
		}
	}

	/// <summary>
	/// Left empty because every potato transition is timer-driven.
	/// </summary>
	void EndBurgerPotatoMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
	}

	void CheckBurgerPotatoTimer()
	{
		switch( m_CurMotion )
		{
		case BURGER_POTATO_MOTION.PLAY_1:
			m_Time += Time.deltaTime;
			if( m_Time >= ( m_MakeTime / 2 ) )
			{
				m_Time = 0f;
				SetBurgerPotatoMotion( BURGER_POTATO_MOTION.PLAY_2 );
			}
			break;
		case BURGER_POTATO_MOTION.PLAY_2:
			m_Time += Time.deltaTime;
			if( m_Time >= ( m_MakeTime / 2 ) )
			{
				// Goods are made before switching to WAIT, whose entry calls Clear on MachineInfo.
				CreateGoods();
				m_Time = 0f;
				SetBurgerPotatoMotion( BURGER_POTATO_MOTION.WAIT );
			}
			break;
		}
	}

	public void ClickBurgerPotato()
	{
		// Clicks are dropped when the tutorial blocks this object's name.
		if( TutorialManager.Instance.IsButtonDown( gameObject.name ) == false )
			return;

		if( m_CurMotion == BURGER_POTATO_MOTION.WAIT )
		{
			int time = 0;
			m_MachineInfo.AddStuff( m_InputStuff );
			// The returned time is not used; phase lengths come from OperationTime.
			m_MachineInfo.Making( out time );
			SetBurgerPotatoMotion( BURGER_POTATO_MOTION.PLAY_1 );
		}
	}

	void CreateGoods()
	{
		// One bowl per slot; a slot finding no empty table is skipped without retry.
		for( int i = 0; i < m_MachineInfo.SlotCount; i++ )
		{
			int table_id = -1;

			// 슬롯의 수만큼 접시에 담아준다
			table_id = ThemeManager.Instance.m_BurgerShop.GetEmptyTableIndex( TABLE_TYPE.SECOND );
			if( table_id == -1 )
				continue;

			Vector3 pos = ThemeManager.Instance.m_BurgerShop.GetTablePos( TABLE_TYPE.SECOND, table_id );
			Vector3 scale = ThemeManager.Instance.m_BurgerShop.GetTableScale( TABLE_TYPE.SECOND, table_id );
			CreateBowl( m_MachineInfo.Output[0], table_id, pos, scale );
		}
	}

	void CreateBowl(StuffInfo stuff, int table_id, Vector3 pos, Vector3 scale)
	{
		GameObject go = GameObject.Instantiate( m_GoodsPrefab ) as GameObject;
		MyAssetBundle.ChangeShader( go );

		// Position is set before InitBowl, which reads go.transform.position.
		go.transform.localPosition = pos;

		Bowl p = go.AddComponent<Bowl>();
		p.InitBowl( "B_12002", TABLE_TYPE.SECOND, table_id, go.transform.position, scale, GoodsType.Combine );
		p.AddStuff( stuff );

		tk2dSprite[] Spr = go.GetComponentsInChildren<tk2dSprite>();
		foreach( tk2dSprite sp in Spr )
		{
			if( sp.name.Contains( p.m_ID.ToString() ) )
			{
				int lv = ModelManager.Instance.GetItemData().GetPriceLv( StuffItems.S_12014.ToString() );
				// Sprite name joins the bowl ID with S_12014's price level, e.g. level 3 appends
				// "_3".
				string name = p.m_ID.ToString() + "_" + lv;
				sp.SetSprite( name );
			}
		}

		// Registers the bowl with the shop object through SendMessage.
		ThemeManager.Instance.m_ObjShop.SendMessage( "AddBowlList", p );
	}
}
