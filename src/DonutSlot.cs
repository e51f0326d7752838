/*
 * Runs one frying slot. A raw piece dropped on the empty slot passes the checks in
 * OnTriggerEnter2D and is handed to GameManager. Collision then loads the machine, and CreateDonut
 * spawns the donut. Update moves a timer through three cooking steps, a done step, a danger step
 * and finally a burnt state; each ordinary step lasts a third of the operation time, and the burn
 * takes the time returned by Making. A "catch" message freezes the timer and the fry sound, and
 * the donut's "success" callback empties the slot for the next donut.
 */
using UnityEngine;
using SimpleJson;
using Spine.Unity;
using Spine;

public class DonutSlot : MonoBehaviour {

	SkeletonAnimation       m_Ani;

	DONUT_MOTION m_CurMotion = DONUT_MOTION.NONE;

	int m_SlotID;
	public GameObject	m_ProductObj;
	MachineInfo			m_MachineInfo;
	GameObject			m_DonutPrefab;

	private byte[] _maketime;
	/// <summary>
	/// Operation time taken from InitDonutSlot; GetMakeTime splits it into three.
	/// </summary>
	int m_MakeTime
	{
		get { return MemEnc.GetInt( _maketime ); }
		set { _maketime = MemEnc.SetInt( value ); }
	}

	/// <summary>
	/// Seconds spent in the current step, reset to 0 on every timed transition.
	/// </summary>
	private byte[] _time;
	float m_Time
	{
		get { return MemEnc.GetFloat( _time ); }
		set { _time = MemEnc.SetFloat( value ); }
	}
	
	private byte[] _burnime;
	/// <summary>
	/// Seconds the donut may stay in DANGER before it burns, set from Making in Collision.
	/// </summary>
	int m_BurnTime
	{
		get { return MemEnc.GetInt( _burnime ); }
		set { _burnime = MemEnc.SetInt( value ); }
	}


	public GameObject	m_DonutObj;
	Stuff				m_Stuff;

	/// <summary>
	/// True while the donut is held; all timers pause and no fry sound plays.
	/// </summary>
	bool				m_bCatch;

	CircleCollider2D	m_Collider;
	StuffItems			m_SelectItem;

	tk2dSprite			m_Spr;
	GameObject			m_FxEffect;
	Sound				m_Sound;
	/// <summary>
	/// Counts the donuts started in this slot; DonutFried sums these across all slots.
	/// </summary>
	public int			m_MakeCnt;
	
	void Start()
	{
	}
	
	void Update()
	{
		// Nothing advances while the game is paused or over.
		if( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver )
			return;

		CheckDonutTimer();
	}

	/// <summary>
	/// Example: an operation time of 9 gives 3 seconds per step, so the donut is ready 9 seconds
	/// after frying starts and turns dangerous 3 seconds later.
	/// </summary>
	float GetMakeTime()
	{
		float time = m_MakeTime;
		return time/3.0f;
	}

	void CheckDonutTimer()
	{
		switch( m_CurMotion )
		{
		case DONUT_MOTION.STEP_1:
			if( !m_bCatch )
			{
				m_Time += Time.deltaTime;

				if( m_Time >= GetMakeTime() )
				{
					m_Time = 0;
					SetDonutMotion( DONUT_MOTION.STEP_2 );
				}
			}
			break;
		case DONUT_MOTION.STEP_2:
			if( !m_bCatch )
			{
				m_Time += Time.deltaTime;
				if( m_Time >= GetMakeTime() )
				{
					m_Time = 0;
					SetDonutMotion( DONUT_MOTION.STEP_3 );
				}
			}
			break;
		case DONUT_MOTION.STEP_3:
			if( !m_bCatch )
			{
				m_Time += Time.deltaTime;
				if( m_Time >= GetMakeTime() )
				{
					m_Time = 0;
					SetDonutMotion( DONUT_MOTION.COMPLETE );
					// The cooked item replaces the raw one as soon as the donut reaches COMPLETE.
					CreateStuff();
					ThemeManager.Instance.m_DonutShop.CheckDonutFriedMotion();
				}
			}
			break;
		case DONUT_MOTION.COMPLETE:
			if( !m_bCatch )
			{
				m_Time += Time.deltaTime;
				if( m_Time >= GetMakeTime() )
				{
					m_Time = 0;
					SetDonutMotion( DONUT_MOTION.DANGER );
				}
			}
			break;
		case DONUT_MOTION.DANGER:
			// While either of these items is in use, the danger timer does not advance, so the
			// donut never burns.
			if( !GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0013) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0013) )
			{
				if( !m_bCatch )
				{
					m_Time += Time.deltaTime;
					if( m_Time >= m_BurnTime )
					{
						m_Time = 0;
						SetDonutMotion( DONUT_MOTION.FAIL );
						Sound.Play( SND.DONUT_FAIL_SND );
						// A burnt donut becomes the machine's Waste item.
						m_Stuff.SetStuffInfo( m_MachineInfo.Waste );
						CreateFxEffect( "NewGrillBlackSteam" );
					}
				}
			}
			break;
		}
	}

	void CreateStuff()
	{
		// Raw S_5001 becomes S_5003 and any other input becomes S_5005; GetStuffInfo returns null
		// if the machine output lacks that item.
		if( m_SelectItem == StuffItems.S_5001 )
		{
			m_Stuff.SetStuffInfo( GetStuffInfo( StuffItems.S_5003 ) );
		}
		else
		{
			m_Stuff.SetStuffInfo( GetStuffInfo( StuffItems.S_5005 ) );
		}
	}

	void CreateFxEffect( string name )
	{
		// Replaces any earlier effect, and does nothing when no donut exists to attach the effect
		// to.
		if( m_FxEffect )
		{
			Destroy( m_FxEffect );
		}

		if( m_DonutObj )
		{
			GameObject obj						= (GameObject)Resources.Load( "Prefabs/Effect/GrillBlackSteam" );

			m_FxEffect							= (GameObject)Instantiate( obj );
			m_FxEffect.transform.parent			= m_DonutObj.transform;
			m_FxEffect.transform.localPosition	= new Vector3( 0, -20, m_DonutObj.transform.localPosition.z-1 );
		}
	}
	
	public void InitDonutSlot( MachineInfo info, int id, bool show )
	{
		m_Spr = this.gameObject.GetComponent<tk2dSprite>();
		m_MachineInfo 			= info;

		m_CurMotion				= DONUT_MOTION.NONE;
		m_SlotID 				= id;
		m_Time					= 0;
		m_MakeTime				= info.OperationTime;
		MyAssetBundle.ChangeShader( this.gameObject );
		m_Collider	= this.GetComponent<CircleCollider2D>();

		// A shown slot keeps its collider and gets a fully transparent sprite; a hidden slot gets
		// an opaque sprite and loses its collider, so nothing can be dropped on it.
		if( show )
			m_Spr.color = new Color( 255, 255, 255, 0 );
		else
		{
			m_Collider.enabled = false;
			m_Spr.color = new Color( 255, 255, 255, 255 );
		}
		
		m_DonutPrefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "DonutStuff" );
	}

	void CreateDonut(  )
	{
		m_DonutObj			= (GameObject)Instantiate( m_DonutPrefab );
		m_DonutObj.transform.parent = this.gameObject.transform;
		Vector3 pos			= this.gameObject.transform.position;
		// Places the donut 10 units left of the slot in world space.
		pos.x -= 10;
		m_DonutObj.transform.position = pos;

		StuffInfo info;
		info = GameExtern.InputSutff( m_SelectItem );

		m_Stuff		= m_DonutObj.AddComponent<Stuff>();
		m_Stuff.InitStuffWithSpine( info, "S_5001_Raw" ); 
		// Slots 0 to 2 keep full size, and slots 3 to 5 are scaled to 0.9.
		if( m_SlotID <= 2 )
		{
			m_DonutObj.transform.localScale = new Vector3( 1, 1, 1 );
		}
		else
		{
			m_DonutObj.transform.localScale	= new Vector3( 0.9f, 0.9f, 1 );
		}

		m_Ani 		= this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndDonutMotion );
		if( m_SelectItem == StuffItems.S_5001 )
		{
			m_Ani.skeleton.SetSkin( "1" );
		}
		else
		{
			m_Ani.skeleton.SetSkin( "2" );
		}

		SetDonutMotion( DONUT_MOTION.STEP_1 );
		// Turning off the collider keeps further pieces from landing on the slot while this donut
		// fries.
		m_Collider.enabled = false;

		MyCallBack cb = m_DonutObj.AddComponent<MyCallBack>();
		cb.SetCallBack( Moving );

		Sound.Play( SND.DONUT_IN_SND );
		MyAssetBundle.ChangeShader( m_DonutObj );

		m_MakeCnt++;
	}

	public void Moving( string str )
	{
		if( str.Equals("catch") )
		{
			m_bCatch = true;
			StopSound();
		}
		else
		{
			// Any message other than "catch", including "success", clears the held flag and
			// restarts the fry sound; the success branch then stops the sound again.
			m_bCatch = false;
			PlaySound();
		}

		if( str.Equals("success") )
		{
			StopSound();
			m_Time 			= 0;
			// Sets the state directly rather than through SetDonutMotion, so no animation changes;
			// the next CreateDonut starts STEP_1.
			m_CurMotion 	= DONUT_MOTION.NONE;
			m_Collider.enabled = true;
			m_MachineInfo.Clear();
			Destroy( m_DonutObj );
			m_DonutObj		= null;

			ThemeManager.Instance.m_DonutShop.CheckDonutFriedMotion();
		}
	}

	void SetDonutMotion( DONUT_MOTION motion )
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion	= motion;
		switch( m_CurMotion )
		{
		case DONUT_MOTION.STEP_1:
			m_Time = 0;
			PlaySound();
			m_Ani.state.SetAnimation( 0, "0_donut", true );
			break;
		case DONUT_MOTION.STEP_2:
			m_Ani.state.SetAnimation( 0, "1_donut", true );
			break;
		case DONUT_MOTION.STEP_3:
			m_Ani.state.SetAnimation( 0, "2_donut", true );
			break;
		case DONUT_MOTION.COMPLETE:
			m_Ani.state.SetAnimation( 0, "3_donut", true );
			break;
		case DONUT_MOTION.DANGER:
			m_Ani.state.SetAnimation( 0, "4_donut_danger", true );
			break;
		case DONUT_MOTION.FAIL:
			m_Ani.state.SetAnimation( 0, "5_donut_fail", true );
			break;
		}
	}

	void PlaySound()
	{
		if( !m_bCatch )
			m_Sound = Sound.Play( SND.DONUT_FRY_SND );
	}

	void StopSound()
	{
		if( m_Sound )
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}

	public void PauseSound()
	{
		if( m_Sound )
		{
			m_Sound.Pause();
		}
	}
	
	public void ResumeSound()
	{
		if( m_Sound )
		{
			m_Sound.Resume();
			return;
		}

		// NONE and FAIL are left silent.
		switch( m_CurMotion )
		{
		case DONUT_MOTION.STEP_1:
		case DONUT_MOTION.STEP_2:
		case DONUT_MOTION.STEP_3:
		case DONUT_MOTION.COMPLETE:
		case DONUT_MOTION.DANGER:
			PlaySound();
			break;
		}
	}

	void EndDonutMotion( Spine.AnimationState state, int trackIndex, int loopCount )
	{
	}

	StuffInfo GetStuffInfo( StuffItems item )
	{
		// Linear search by ID in which the first match wins.
		for( int i=0; i<m_MachineInfo.Output.Count; i++ )
		{
			if( m_MachineInfo.Output[i].ID == item )
			{
				return 	m_MachineInfo.Output[i];
			}
		}
		return null;
	}

	public bool Collision( string name )
	{
		// The machine is cleared before the empty check, so a call on an occupied slot also
		// empties its MachineInfo.
		m_MachineInfo.Clear();
		StuffInfo info = GameExtern.InputSutff( m_SelectItem );

		if( m_DonutObj == null )
		{
			m_MachineInfo.AddStuff( info );

			int burntime;
			// A false result returns without creating a donut or changing the burn time.
			if( !m_MachineInfo.Making(out burntime) )
				return false;

			m_BurnTime = burntime;
			CreateDonut();
			this.gameObject.transform.localScale = new Vector3( 1,1,1 );

			return true;
		}

		return false;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// Only objects whose names contain "S_" are considered, and Spine-typed stuff is ignored.
		if( !col.name.Contains( "S_" ) )
			return;

		Stuff stuff = col.GetComponent<Stuff>();
		if( stuff.m_Type == STUFF_TYPE.SPINE )
			return ;

		if( m_DonutObj == null )
		{
			// The object name must equal a StuffItems member, because Enum.Parse throws otherwise.
			m_SelectItem = (StuffItems)System.Enum.Parse( typeof( StuffItems ), col.gameObject.name );
			if( m_MachineInfo.IsAddStuff( m_SelectItem ) )
			{
				GameManager.Instance.TriggerEnter( col.gameObject,this.gameObject );
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit( this.gameObject );
	}
	
	void OnTriggerStay2D(Collider2D col)
	{
		// Re-runs the enter checks for a piece that stays on the slot, until this slot becomes
		// GameManager's current collision target.
		if( GameManager.Instance.m_CollisionObj == this.gameObject )
			return;
		
		OnTriggerEnter2D(col);
	}
	

	void Selected()
	{
		// The enlargement highlights only an empty slot; UnSelected always restores normal size.
		if( m_DonutObj == null )
		{
			this.gameObject.transform.localScale = new Vector3( 1.1f, 1.1f, 1 );
		}
	}

	void UnSelected()
	{
		this.gameObject.transform.localScale = new Vector3( 1,1,1 );
	}
}
