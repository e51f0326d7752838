/*
 * Sets up one master-mode stage icon on a circular stage map and drives its Spine icon animation.
 * InitMasterStageObj must run first, because it fetches the SkeletonAnimation that every other
 * method uses. It picks the starting motion from try, clear and progress state, then adds a star
 * badge or a gift marker. m_CurMotion is shared by SetStageIconMotion, ChallengeStageReset and the
 * Complete callback, which together move a finished ON_START on to a looping ON.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;
public class MasterStageObj : MonoBehaviour {
	
	public 	int					m_StageID		=	0;
	public	float				m_Angle			=	0f;
	/// <summary>
	/// Read per area, so it is the same for every icon in the area; it affects both the starting
	/// motion and whether a gift marker can appear.
	/// </summary>
	bool						m_IsClearMasterMode	=	false;

	SkeletonAnimation			m_IconAni		=	null;
	MASTER_STAGE_ICON_MOTION	m_CurMotion		=	MASTER_STAGE_ICON_MOTION.OFF;

	/// <summary>
	/// id is zero-based, and the 1-based m_StageID also serves as the Spine skin name. The
	/// try-stage dictionary must hold m_StageID, since its indexer throws on a missing key.
	/// </summary>
	public	void	InitMasterStageObj( int id ,float angle , int cur_stage ) {
		m_StageID = id + 1;
		m_Angle = angle;
		this.gameObject.name = "Stage_" + m_StageID;

		m_IconAni = this.gameObject.GetComponent<SkeletonAnimation>();
		m_IconAni.skeleton.SetSkin( m_StageID.ToString() );
		m_IconAni.state.Complete += CompleteStageIconMotion;

		// 達人ステージクリア済み
		m_IsClearMasterMode = ModelManager.Instance.GetStageModel().GetMasterClear( GameExtern.Instance.AreaItem );

		UISprite sp = this.gameObject.GetComponentInChildren<UISprite>();
		Dictionary<int,bool>	check_try_stages = ModelManager.Instance.GetStageModel().GetMasterTryStage();
		// 達人ステージ挑戦して失敗したステージ
		if( check_try_stages[m_StageID] == true ) {
			// 達人ステージクリア前
			if( m_IsClearMasterMode == false ) {
				GameObject go = Instantiate( Resources.Load("Customer/Master_Prefab") ) as GameObject;
				SkeletonAnimation [] Sk = go.GetComponentsInChildren<SkeletonAnimation>();
				foreach( SkeletonAnimation ani in Sk ) {
					ani.state.SetAnimation( 0 , "idle" , true );
					ani.GetComponent<MeshRenderer>().sortingOrder = 10;
				}
				go.transform.parent = this.gameObject.transform;
				go.transform.localPosition = new Vector3( 150 ,-70f ,0 );
				go.transform.localScale = new Vector3( 1f ,1f ,1f );
				SetStageIconMotion( MASTER_STAGE_ICON_MOTION.CHALLENGE );
			} 
			// 達人ステージクリア後
			else {
				SetStageIconMotion( MASTER_STAGE_ICON_MOTION.ON );
			}
		} 
		// 達人ステージのクリア状態を消した
		else if( m_IsClearMasterMode == true ) {
			SetStageIconMotion( MASTER_STAGE_ICON_MOTION.OFF );
		}
		// ステージクリア済み
		else if( m_StageID < cur_stage ) {
			// Reached only for never-tried stages in an uncleared area; with cur_stage 4, stages 1
			// to 3 get OFF and stage 4 onward get OFF_LOCK.
			SetStageIconMotion( MASTER_STAGE_ICON_MOTION.OFF );
		}
		// ステージ解放済み
		else {
			SetStageIconMotion( MASTER_STAGE_ICON_MOTION.OFF_LOCK );
		}

		// A positive count picks a badge sprite named with it, e.g. 2 gives master_star_2.
		int star = ModelManager.Instance.GetStageModel().GetMasterStage( m_StageID ).STAR;
		if( star > 0 ) {
			GameObject st = UnityEngine.Object.Instantiate( CircleManager.Instance.m_MasterStageStarPrefab ) as GameObject;
			UISprite star_sp = st.GetComponentInChildren<UISprite>();
			star_sp.spriteName = "master_star_" + star;
			st.transform.parent = this.gameObject.transform;
			st.transform.localPosition = new Vector3( 0 ,100f ,0 );
			st.transform.localScale = new Vector3( 1f ,1f ,1f );
			st.GetComponent<UIPanel>().depth = 3;
		} else {
			if( m_IsClearMasterMode == false ) {
				// Indexed by the 1-based stage number; a GB_0000 entry means no marker is shown.
				StageGiftBox box = CircleManager.Instance.m_MasterGiftBox[m_StageID];
				if( box != StageGiftBox.GB_0000 ) {
					GameObject eve = Instantiate( CircleManager.Instance.m_OpenEventPrefab ) as GameObject;
					SkeletonAnimation skull = eve.GetComponent<SkeletonAnimation>();
					skull.state.SetAnimation( 0 , "animation" , true );
					skull.skeleton.SetSkin( "master" );
					eve.transform.parent = this.gameObject.transform;
					eve.transform.localPosition = new Vector3( 0 ,80f ,0 );
				}
			}
		}
	}

	/// <summary>
	/// There is no wrapping: m_Angle 30 with angle 10 gives 20 going left and 40 going right.
	/// </summary>
	public void Rotation( float angle , bool left ) {
		if( left ) {
			m_Angle -= angle;
		} else {
			m_Angle += angle;
		}
	}

/************************************************
	ステージアイコンアニメーション制御用
************************************************/
	public	void	ChallengeStageReset() {
		// Only an icon resting in OFF restarts; any other motion is left as it is.
		if( m_CurMotion == MASTER_STAGE_ICON_MOTION.OFF ) {
			SetStageIconMotion( MASTER_STAGE_ICON_MOTION.ON_START );
		}
	}

	private void SetStageIconMotion( MASTER_STAGE_ICON_MOTION motion ) {
		// Resetting to the setup pose first keeps bones and slots keyed by the previous animation
		// from carrying into the new one.
		m_IconAni.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch( m_CurMotion ) {
		case MASTER_STAGE_ICON_MOTION.ON:
			int ram = Random.Range(1,4);	// 1～3
			m_IconAni.state.SetAnimation( 0 , "on_"+ram , true );
			break;
		case MASTER_STAGE_ICON_MOTION.OFF:
			m_IconAni.state.SetAnimation( 0 , "off" , true );
			break;
		case MASTER_STAGE_ICON_MOTION.ON_START:
			// This is not looped, so its Complete event lets CompleteStageIconMotion switch to a
			// looping ON.
			m_IconAni.state.SetAnimation( 0 , "on_start" , false );
			break;
		case MASTER_STAGE_ICON_MOTION.CHALLENGE:
			m_IconAni.state.SetAnimation( 0 , "challenge" , true );
			break;
		case MASTER_STAGE_ICON_MOTION.OFF_LOCK:
			m_IconAni.state.SetAnimation( 0 , "off_lock" , true );
			break;
		}
	}

	/// <summary>
	/// Spine raises Complete at the end of each loop of looping animations too. Only ON_START
	/// reacts, and the switch sets m_CurMotion to ON, so later events are ignored.
	/// </summary>
	private void CompleteStageIconMotion( Spine.AnimationState state , int trackIndex , int loopcnt ) {
		switch( m_CurMotion ) {
		case MASTER_STAGE_ICON_MOTION.ON_START:
			SetStageIconMotion( MASTER_STAGE_ICON_MOTION.ON );
			break;
		}
	}
}
