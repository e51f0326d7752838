/*
 * Builds one normal-mode stage icon on the circular stage map from the stage's star count, the
 * current stage and per-stage data held by CircleManager. InitNormalStageObj sets the icon sprite
 * and number, then attaches optional children: a tutorial pointing hand, a photo, an unlock
 * character, a star badge or, with no stars, unlock goods or an event marker. The hand is kept in
 * m_PointHand so ShowPointHand and DeletePointHand can reveal or remove it later.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
public class	NormalStageObj : MonoBehaviour {
	
	public 	int				m_StageID		=	0;
	public	float			m_Angle			=	0f;
	/// <summary>
	/// This stays null unless init created the hand; DeletePointHand sets it back to null.
	/// </summary>
	public	GameObject		m_PointHand		=	null;

	public	void	InitNormalStageObj( int id ,float angle , int cur_stage ) {
		m_StageID = id + 1;
		m_Angle = angle;
		this.gameObject.name = "Stage_" + m_StageID;

		// 所持数
		int star = ModelManager.Instance.GetStageModel().GetNormalStage( m_StageID ).STAR;

		// チュートリアル中の案内の手表示
		if( GameExtern.Instance.AreaItem == AreaItems.A_0003 &&
			cur_stage > 1 && cur_stage <= 5 && m_StageID == cur_stage && star == 0 ) {
			// Created only in area A_0003, for the current stage, when cur_stage is 2 to 5 and no
			// stars are held; e.g. cur_stage 3 puts it on stage 3 alone.
			m_PointHand = Instantiate( Resources.Load( "Prefabs/Tutorial/PointHand" ) ) as GameObject;
			m_PointHand.transform.parent = this.gameObject.transform;
			m_PointHand.transform.localScale = new Vector3( 1f ,1f ,1f );
			m_PointHand.transform.localPosition = new Vector3( 0 ,0 ,0 );
			m_PointHand.GetComponent<MeshRenderer>().sortingOrder = 4;
			// Hidden while a tutorial runs; ShowPointHand turns it back on.
			if( UITutorialManager.Instance.m_IsTutorial == true ) { m_PointHand.SetActive( false ); }
		}

		UISprite sp = this.gameObject.GetComponentInChildren<UISprite>();
		// With cur_stage 5, stage 5 shows icon_2, stage 3 shows icon_1 and stage 7 shows icon_0.
		if( cur_stage == m_StageID ) {
			sp.spriteName = "icon_2";
		}
		else if( cur_stage > m_StageID ) {
			sp.spriteName = "icon_1";
		} else {
			sp.spriteName = "icon_0";
		}
		UILabel la = this.gameObject.GetComponentInChildren<UILabel>();
		la.text = m_StageID.ToString();

		// 画像
		if( CircleManager.Instance.m_PictureDic.ContainsKey( m_StageID ) ) {
			GameObject go = Instantiate( Resources.Load("Prefabs/CircleStage/StagePicture") ) as GameObject;
			go.transform.parent = this.gameObject.transform;
			go.transform.localPosition = new Vector3( 0 ,-130f ,0 );
			go.transform.localScale = new Vector3( 1f ,1f ,1f );
			UITexture tex = go.GetComponentInChildren<UITexture>();
			Photo ph = go.AddComponent( typeof( Photo ) ) as Photo;
			// The dictionary value is handed to the Photo component as the URL it loads into the
			// child UITexture.
			ph.SetInfoFromUrl( CircleManager.Instance.m_PictureDic[m_StageID] , tex , LayerMask.NameToLayer("Default") );
		}

		// 解放
		if( CircleManager.Instance.m_StageOpenDic.ContainsKey( m_StageID ) ) {
			StageOpen open = CircleManager.Instance.m_StageOpenDic[m_StageID];
			if( open.Type == STAGE_OPEN_TYPE.CUSTOMER ) {
				// This check runs whatever the star count, so a customer can sit alongside a star
				// badge.
				GameObject go = Instantiate( Resources.Load("Customer/" + open.ID + "_Prefab") ) as GameObject;
				SkeletonAnimation [] Sk = go.GetComponentsInChildren<SkeletonAnimation>();
				foreach( SkeletonAnimation ani in Sk ) {
					ani.state.SetAnimation( 0 , "wait_0" , true );
					ani.GetComponent<MeshRenderer>().sortingOrder = 10;
				}
				go.transform.parent = this.gameObject.transform;
				// With stars held, the character is moved off the icon's centre to (135, -70).
				if( star > 0 ) {
					go.transform.localPosition = new Vector3( 135f ,-70f ,0 );
				} else {
					go.transform.localPosition = new Vector3( 0 ,0 ,0 );
				}
				go.transform.localScale = new Vector3( 0.7f ,0.7f ,1f );
			}
		}

		// 所持数
		if( star > 0 ) {
			// The sprite name carries the count, e.g. 3 stars gives star_3.
			GameObject st = UnityEngine.Object.Instantiate( CircleManager.Instance.m_NormalStageStarPrefab ) as GameObject;
			UISprite star_sp = st.GetComponentInChildren<UISprite>();
			star_sp.spriteName = "star_" + star;
			st.transform.parent = this.gameObject.transform;
			st.transform.localPosition = new Vector3( 0 ,100f ,0 );
			st.transform.localScale = new Vector3( 1f ,1f ,1f );
			st.GetComponent<UIPanel>().depth = 3;
		}
		// 所動対策箱
		else {
			// 監督のリュック
			if( ( GameExtern.Instance.AreaItem == AreaItems.A_0014 ) && ( m_StageID == 7 ) ) {
				// This check is separate from m_StageOpenDic, so stage 7 of area A_0014 can also
				// get a STUFF or EVENT marker at the same place.
				GameObject go = UnityEngine.Object.Instantiate( CircleManager.Instance.m_OpenGoodsPrefab ) as GameObject;
				UITexture tex = go.GetComponentInChildren<UITexture>();
				Texture tex_2d = MyAssetBundle.LoadTexture( GameExtern.Instance.GetAreaString() , "open_14002" );
				GameExtern.ChangeUITextures( tex , tex_2d , 1f , 1f );
				go.transform.parent = this.gameObject.transform;
				go.transform.localPosition = new Vector3( 0 ,150f ,0 );
				// Moves the goods between y 150 and 170 over one second, back and forth without
				// end.
				TweenPosition red = go.AddComponent<TweenPosition>();
				red.from = new Vector3( 0 , 150f ,0 );
				red.to = new Vector3( 0 , 170f ,0 );
				red.duration = 1f;
				red.method = UITweener.Method.Linear;
				red.style = UITweener.Style.PingPong;
			}

			if( CircleManager.Instance.m_StageOpenDic.ContainsKey( m_StageID ) ) {
				StageOpen open = CircleManager.Instance.m_StageOpenDic[m_StageID];
				// CUSTOMER has no case here because it was handled above regardless of stars.
				switch( open.Type ) {
				case STAGE_OPEN_TYPE.STUFF:
					GameObject go = UnityEngine.Object.Instantiate( CircleManager.Instance.m_OpenGoodsPrefab ) as GameObject;
					UITexture tex = go.GetComponentInChildren<UITexture>();
					// The texture name is the unlock ID with S_ replaced by open_, e.g. S_200
					// becomes open_200.
					Texture tex_2d = MyAssetBundle.LoadTexture( GameExtern.Instance.GetAreaString() , open.ID.Replace("S_","open_") );
					GameExtern.ChangeUITextures( tex , tex_2d , 1f , 1f );
					go.transform.parent = this.gameObject.transform;
					go.transform.localPosition = new Vector3( 0 ,150f ,0 );
					TweenPosition red = go.AddComponent<TweenPosition>();
					red.from = new Vector3( 0 , 150f ,0 );
					red.to = new Vector3( 0 , 170f ,0 );
					red.duration = 1f;
					red.method = UITweener.Method.Linear;
					red.style = UITweener.Style.PingPong;
					break;
				case STAGE_OPEN_TYPE.EVENT:
					GameObject eve = Instantiate( CircleManager.Instance.m_OpenEventPrefab ) as GameObject;
					SkeletonAnimation skull = eve.GetComponent<SkeletonAnimation>();
					skull.state.SetAnimation( 0 , "animation" , true );
					skull.skeleton.SetSkin( "nomal" );
					eve.transform.parent = this.gameObject.transform;
					eve.transform.localPosition = new Vector3( 0 ,80f ,0 );
					break;
				}
			}
		}
	}

	/// <summary>
	/// Left subtracts and right adds, unbounded, as in the master icon.
	/// </summary>
	public void Rotation( float angle , bool left ) {
		if( left ) {
			m_Angle -= angle;
		} else {
			m_Angle += angle;
		}
	}

	/// <summary>
	/// Clearing the field after Destroy makes repeated calls, and later ShowPointHand calls, do
	/// nothing.
	/// </summary>
	public void DeletePointHand() {
		if( m_PointHand != null ) {
			GameObject.Destroy( m_PointHand );
			m_PointHand = null;
		}
	}

	public void ShowPointHand() {
		if( m_PointHand != null ) {
			m_PointHand.SetActive( true );
		}
	}
}
