/*
 * Runs one coffee machine slot as a repeating cycle driven by Spine completion events.
 * InitDonutCoffee places the machine and enters START. Each finished non-looping animation moves
 * START to PLAY and PLAY to END, and when END finishes the product is spawned and the machine
 * parks in a looping wait animation. The cycle restarts only when the spawned product reports
 * "success" through its callback. PLAY is slowed so that it lasts the machine's operation time,
 * and Pause, Resume and the sound methods let the caller freeze and restore the machine.
 */
using UnityEngine;
using SimpleJson;
using Spine;
using Spine.Unity;

public class DonutCoffee : MonoBehaviour {

	int m_SlotID;

	SkeletonAnimation       m_Ani;
	enum DONUTCOFFEE_MOTION
	{
		NONE,
		COMPLETE,
		START,
		PLAY,
		END
	};
	
	DONUTCOFFEE_MOTION m_CurMotion;
	/// <summary>
	/// World positions indexed by the slot number, so InitDonutCoffee accepts only slots 0 to 2.
	/// </summary>
	Vector3[] m_CoffeePos = { new Vector3( -500, -270, -160 ), new Vector3( -610, -270, -150 ), new Vector3( -720, -270, -140 ) };

	private byte[] _timescale;
	/// <summary>
	/// Ratio of the machine's operation time to the play animation's length, computed once in
	/// InitDonutCoffee and inverted when PLAY starts.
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
	GameObject	m_GoodsPrefab;
	Sound		m_Sound;

	/// <summary>
	/// Each Pause overwrites the saved speed, so calls must alternate with Resume; two Pauses in a
	/// row would save 0.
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


	public void InitDonutCoffee( MachineInfo info, int slot )
	{
		m_MachineInfo							= info;
		m_SlotID								= slot;

		this.gameObject.name					= info.ID.ToString();
		this.gameObject.transform.position		= m_CoffeePos[m_SlotID];

		m_InputStuff = GameExtern.InputSutff( StuffItems.S_5016 );

		m_Ani									= this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		// After START, only EndDonutCoffeeMotion moves the cycle forward.
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndDonutCoffeeMotion );
		m_Ani.skeleton.SetSkin( info.OperationLv.ToString() );

		// Animation names are the input item's image name with underscores removed, plus a step
		// suffix.
		string strAniName						= m_InputStuff.Image.Replace( "_", string.Empty );
		Spine.Animation pAnimation				= m_Ani.Skeleton.Data.FindAnimation( strAniName+"_2_play" );
		// Example: a 2-second play animation and an operation time of 6 give 3, so PLAY later runs
		// at 1/3 speed and the animation spans 6 seconds.
		float v									= ( info.OperationTime ) / pAnimation.duration;
		m_TimeScale								= v;

		SetDonutCoffeeMotion( DONUTCOFFEE_MOTION.START );
		MyAssetBundle.ChangeShader( this.gameObject );

		m_GoodsPrefab							= MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), StuffItems.S_5017.ToString() );
	}

	void SetDonutCoffeeMotion( DONUTCOFFEE_MOTION motion )
	{
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion					= motion;

		string strAniName		= m_InputStuff.Image.Replace( "_", string.Empty );

		switch( m_CurMotion )
		{
		case DONUTCOFFEE_MOTION.START:
			// Refills the machine with its single input before every cycle; the out value of
			// Making is not used here, and Output[0] is read when END finishes.
			m_MachineInfo.Clear();
			int make;
			m_MachineInfo.AddStuff( m_InputStuff );
			m_MachineInfo.Making( out make );

			m_Ani.timeScale		= 1;
			m_Ani.state.SetAnimation( 0, strAniName+"_1_start", false );
			break;
		case DONUTCOFFEE_MOTION.PLAY:
			m_Sound = Sound.Play( SND.DONUT_COFFEE_SND );

			m_Ani.timeScale = 1.0f / m_TimeScale;
			m_Ani.state.SetAnimation( 0, strAniName+"_2_play", false );
			break;
		case DONUTCOFFEE_MOTION.END:
			m_Ani.timeScale	= 1;
			m_Ani.state.SetAnimation( 0, strAniName+"_3_end", false );
			break;
		case DONUTCOFFEE_MOTION.COMPLETE:
			StopSound();
			m_Ani.timeScale = 1;
			// This animation loops, and EndDonutCoffeeMotion has no COMPLETE case, so the machine
			// idles here until DeleteGoods restarts it.
			m_Ani.state.SetAnimation( 0, "0_wait", true );
			break;
		}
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
		
		// Starts a new brewing sound only when none exists and the play step is still running.
		if( m_CurMotion == DONUTCOFFEE_MOTION.PLAY )
		{
			m_Sound = Sound.Play( SND.DONUT_COFFEE_SND );
		}
	}
	
	
	void EndDonutCoffeeMotion( Spine.AnimationState state, int trackIndex, int loopCount )
	{
		switch( m_CurMotion )
		{
		case DONUTCOFFEE_MOTION.START:
			SetDonutCoffeeMotion( DONUTCOFFEE_MOTION.PLAY );
			break;
		case DONUTCOFFEE_MOTION.PLAY:
			SetDonutCoffeeMotion( DONUTCOFFEE_MOTION.END );
			break;
		case DONUTCOFFEE_MOTION.END:
			// The goods are spawned before the switch to COMPLETE, which also stops the sound.
			CreateGoods( m_MachineInfo.Output[0] );
			SetDonutCoffeeMotion( DONUTCOFFEE_MOTION.COMPLETE );
			break;
		}
	}

	void CreateGoods( StuffInfo stuff )
	{
		GameObject goods = (GameObject)Instantiate( m_GoodsPrefab );
		MyAssetBundle.ChangeShader( goods );

		goods.transform.parent = this.gameObject.transform;
		// goods.transform.position is read after this local offset is set, so the bowl receives
		// the resulting world position.
		goods.transform.localPosition = new Vector3( -16.87164f, 63.32883f, -1 );

		Bowl dot = goods.AddComponent<Bowl>();
		dot.InitBowl( stuff, TABLE_TYPE.NONE, 0, goods.transform.position, new Vector3( 1, 1, 1 ), string.Empty );

		ThemeManager.Instance.m_ObjShop.SendMessage( "AddBowlList", dot );

		MyCallBack cb = goods.AddComponent<MyCallBack>();
		cb.SetCallBack(DeleteGoods);
	}

	void DeleteGoods( string str )
	{
		// Any other callback string is ignored, which leaves the machine in COMPLETE.
		if( str.Equals("success") )
		{
			SetDonutCoffeeMotion( DONUTCOFFEE_MOTION.START );
		}
	}
}
