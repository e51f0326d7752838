/*
 * Runs the egg steamer as a click-started cycle driven by Spine completion events. The machine
 * idles in WAIT until ClickSteamEgg loads the input and jumps to PLAY, provided the tutorial
 * allows the press. Finished animations then move PLAY to END and END to COMPLETE, and at that
 * point CreateGoods places finished dishes on free third-type tables in the sushi shop. The
 * machine returns to WAIT when no table was free or when a placed dish reports "success". PLAY is
 * slowed to last the operation time and shows a steam effect, which WAIT removes.
 */
using UnityEngine;
using SimpleJson;
using Spine;
using Spine.Unity;

public class SteamEgg : MonoBehaviour {

	SkeletonAnimation       m_Ani;

	enum STEAM_EGG_MOTION
	{
		NONE,
		WAIT,
		START,
		PLAY,
		END,
		COMPLETE
	};
	
	/// <summary>
	/// START leads to PLAY when its animation finishes, but ClickSteamEgg goes straight to PLAY.
	/// </summary>
	STEAM_EGG_MOTION m_CurMotion;


	private byte[] _maketime;
	int m_MakeTime
	{
		get { return MemEnc.GetInt( _maketime ); }
		set { _maketime = MemEnc.SetInt( value ); }
	}

	private byte[] _timescale;
	/// <summary>
	/// Operation time divided by the play animation's length; PLAY uses the inverse of this value
	/// as its speed.
	/// </summary>
	float m_TimeScale
	{
		get { return MemEnc.GetFloat( _timescale ); }
		set { _timescale = MemEnc.SetFloat( value ); }
	}

	private byte[] _oldtimescale;
	float m_OldTimeScale
	{
		get { return MemEnc.GetFloat( _oldtimescale ); }
		set { _oldtimescale = MemEnc.SetFloat( value ); }
	}

	MachineInfo	m_MachineInfo;
	StuffInfo	m_InputStuff;
	GameObject	m_CompleteGoods;
	GameObject	m_GoodsPrefab;

	/// <summary>
	/// Each Pause overwrites the saved speed, so calls must alternate with Resume.
	/// </summary>
	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}

	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}


	public void InitSteamEgg( MachineInfo info )
	{
		StuffInfo steam = GameManager.Instance.m_Info.GetInfo( StuffItems.S_4012 );
		m_MachineInfo = info;

		this.gameObject.name = info.ID.ToString();
		this.gameObject.transform.position	= new Vector3(-432, -310, -150);
		m_MakeTime							= info.OperationTime;

		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		// The skin level comes from the steam item's info, while the animation names use the
		// machine's operation level.
		m_Ani.skeleton.SetSkin( steam.Lv.ToString() );
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndSteamEggMotion );

		Spine.Animation pAnimation = m_Ani.Skeleton.Data.FindAnimation( "3_play_lv"+m_MachineInfo.OperationLv );
		// Example: a 4-second play animation and an operation time of 12 give 3, so PLAY runs at
		// 1/3 speed and lasts 12 seconds.
		float v = ( info.OperationTime ) / pAnimation.duration;
		m_TimeScale = v;

		m_InputStuff = GameExtern.InputSutff( StuffItems.S_4012 );

		SetSteamEggMotion( STEAM_EGG_MOTION.WAIT );
		MyAssetBundle.ChangeShader( this.gameObject );

		m_GoodsPrefab	= MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), StuffItems.S_4013.ToString() );

	}


	void SetSteamEggMotion( STEAM_EGG_MOTION motion )
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;

		int lv = m_MachineInfo.OperationLv;

		switch( m_CurMotion )
		{
		case STEAM_EGG_MOTION.WAIT:
			DeleteFxEffect();
			m_Ani.timeScale = 1;
			// This animation does not loop, and EndSteamEggMotion has no WAIT case, so the machine
			// stays here until it is clicked.
			m_Ani.state.SetAnimation( 0, "1_wait_lv"+lv, false );
			break;
		case STEAM_EGG_MOTION.START:
			m_Ani.state.SetAnimation( 0, "2_start_lv"+lv, false );
			break;
		case STEAM_EGG_MOTION.PLAY:
			CreateFxEffect();
			m_Ani.timeScale = 1.0f / m_TimeScale;
			m_Ani.state.SetAnimation( 0, "3_play_lv"+lv, false );
			break;
		case STEAM_EGG_MOTION.END:
			m_Ani.timeScale = 1;
			m_Ani.state.SetAnimation( 0, "4_end_lv"+lv, false );
			break;
		case STEAM_EGG_MOTION.COMPLETE:
			// Reuses the wait animation while goods are out; only DeleteGoods or a CreateGoods
			// call that places nothing leaves this state.
			m_Ani.state.SetAnimation( 0, "1_wait_lv"+lv, false );
			break;
		}
	}
	
	void EndSteamEggMotion( Spine.AnimationState state, int trackIndex, int loopCount )
	{
		switch( m_CurMotion )
		{
		case STEAM_EGG_MOTION.START:
			SetSteamEggMotion( STEAM_EGG_MOTION.PLAY );
			break;
		case STEAM_EGG_MOTION.PLAY:
			SetSteamEggMotion( STEAM_EGG_MOTION.END );
			break;
		case STEAM_EGG_MOTION.END:
			// COMPLETE is set first so that CreateGoods can override it with WAIT when nothing was
			// placed.
			SetSteamEggMotion( STEAM_EGG_MOTION.COMPLETE );
			CreateGoods();
			break;
		}
	}


	public void ClickSteamEgg()
	{	
		// Clicks are ignored unless the tutorial manager permits this object's name.
		if( !TutorialManager.Instance.IsButtonDown( this.gameObject.name ) )
			return;

		if( m_CurMotion == STEAM_EGG_MOTION.WAIT )
		{
			int make;
			m_MachineInfo.Clear();
			m_MachineInfo.AddStuff( m_InputStuff );
			m_MachineInfo.Making( out make );

			SetSteamEggMotion( STEAM_EGG_MOTION.PLAY );
		}
	}
	
	void CreateGoods()
	{
		int made = 0;
		// Tries once per machine slot and skips any attempt with no free table, so fewer dishes
		// than SlotCount may appear.
		for( int i=0; i<m_MachineInfo.SlotCount; i++ )
		{
			int empty = -1;
			empty = ThemeManager.Instance.m_SushiShop.GetEmptyTableIndex( TABLE_TYPE.THIRD );
			if( empty == -1 )
				continue;

			// Holds only the most recently created dish.
			m_CompleteGoods		 = (GameObject)Instantiate( m_GoodsPrefab );
			MyAssetBundle.ChangeShader(m_CompleteGoods);
			Vector3 pos			 = ThemeManager.Instance.m_SushiShop.GetTablePos( TABLE_TYPE.THIRD, empty );

			Bowl dot	 = m_CompleteGoods.AddComponent<Bowl>();
			dot.InitBowl( m_MachineInfo.Output[0], TABLE_TYPE.THIRD, empty, pos, ThemeManager.Instance.m_SushiShop.GetTableScale( TABLE_TYPE.THIRD, empty ), string.Empty );

			ThemeManager.Instance.m_ObjShop.SendMessage( "AddBowlList", dot );

			MyCallBack cb		 = m_CompleteGoods.AddComponent<MyCallBack>();
			cb.SetCallBack(DeleteGoods);
			made++;
		}

		if( made == 0 )
			SetSteamEggMotion( STEAM_EGG_MOTION.WAIT );
	}

	void DeleteGoods( string str )
	{
		// A success in any other state is ignored, for example a second dish taken after the reset
		// to WAIT.
		if( str.Equals("success") && m_CurMotion == STEAM_EGG_MOTION.COMPLETE )
		{
			// A dish taken successfully while goods wait returns the machine to WAIT.
			SetSteamEggMotion( STEAM_EGG_MOTION.WAIT );
		}
	}

	GameObject	m_FxEffect;

	void CreateFxEffect()
	{
		// Any previous effect is destroyed, so at most one follows the machine.
		if( m_FxEffect )
		{
			Destroy( m_FxEffect );
		}

		m_FxEffect							 = (GameObject)Instantiate( Resources.Load( "Prefabs/Effect/EggSteam" ) );
		m_FxEffect.transform.parent			 = this.gameObject.transform;
		m_FxEffect.transform.localPosition	 = new Vector3( -10, 70, this.gameObject.transform.localPosition.z - 1 );
	}

	void DeleteFxEffect()
	{
		if( m_FxEffect )
		{
			Destroy( m_FxEffect );
		}
	}
}
