/*
 * Shows one image hint over the UI and removes it again when its close button is pressed.
 * `InitImageTutorialManager` must be called first: it stores the hint ID, registers this object as
 * a popup, shows the Norma indicator, and builds the hint and label prefabs under "UI Root". The
 * button's click runs `ClickClose`, which may log analytics and then calls `Release`. `Release`
 * undoes each setup step and destroys both the hint and this object.
 */
using UnityEngine;
using System;
using Spine.Unity;
using Spine;

/// <summary>
/// チュートリアル制御クラス.
/// </summary>
public class ImageTutorialManager : MonoBehaviour
{
	#region MEMBER

	public bool			m_IsTutorial = false;

	GameObject			m_Hint		 = null;
	SkeletonAnimation	m_Ani		 = null;
	int					m_HintID	 = 0;
	/// <summary>
	/// Filled lazily by `Instance`: it finds an existing manager in the scene or creates one on a
	/// new GameObject. `OnDestroy` clears it so the next access looks again.
	/// </summary>
	static ImageTutorialManager _instance = null;

	#endregion
	
	#region UNITY_FUNCTION

	void Start()
	{
		GC.Collect();
	}

	#endregion

	#region SINGLETON
	public static ImageTutorialManager Instance
	{
		get
		{
			if( _instance == null ) 
			{
				_instance = FindObjectOfType(typeof(ImageTutorialManager)) as ImageTutorialManager;
				
				if ( _instance == null ) 
				{
					GameObject go = new GameObject("ImageTutorialManager"); 
					_instance = go.AddComponent(typeof(ImageTutorialManager )) as ImageTutorialManager;  
				}
			}
			return _instance;
		}
	}

	#endregion

	/// <summary>
	/// 破棄された時の処理.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	#region REGIST

	/// <summary>
	/// ヒント表示の初期化.
	/// </summary>
	/// <param name="hintID">ヒントID.</param>
	public void InitImageTutorialManager( int hintID)
	{
		// ヒントIDを保存
		m_HintID = hintID;

		// チュートリアル中
		m_IsTutorial = true;

		// ポップ登録
		PopupUIManager.Instance.AddPopup( gameObject );

		// UIルート取得
		GameObject UIRoot = GameObject.Find( "UI Root");

		// `Release` hides this indicator again.
		GameExtern.Instance.m_Norma.ShowNorma( new Vector3( -700f, -480f, 0f), DIR.LEFT, 10, UIRoot.transform);
		GameExtern.Instance.m_Norma.SetNormaMotion( NORMA_MOTION.REFER_0, true);

		// Hintスキン生成
		m_Hint = Instantiate( Resources.Load("ImageHint/HintImage")) as GameObject;
		// Scale is reset to one after re-parenting so the hint is not shrunk or stretched by the
		// world-space scale conversion.
		m_Hint.transform.parent      = UIRoot.transform;
		m_Hint.transform.localScale = new Vector3(1,1,1);

		// ラベル表示
		string strLabel = string.Format( "ImageHint/Label_{0}_{1}", GameExtern.Instance.AreaItem, hintID);
		// The label prefab path is built from both the area item and the hint ID, so each area and
		// hint pair needs its own prefab.
		GameObject ttGameObj = Instantiate( Resources.Load(strLabel)) as GameObject;
		ttGameObj.transform.parent = m_Hint.transform;
		ttGameObj.transform.localScale = new Vector3(1,1,1);
		UILabel[] uiLabel = ttGameObj.GetComponentsInChildren<UILabel>();
		foreach( UILabel ttTextLabel in uiLabel )
		{
			ttTextLabel.trueTypeFont = Config.Instance.FONT;
			// Each label's object name doubles as its message key.
			ttTextLabel.text = Extern.GetMsg(ttTextLabel.name);
		}

		// 終了ボタンセット
		UIButton exitButton = m_Hint.GetComponentInChildren<UIButton>();
		// This close button is the only route into `ClickClose`, and so into `Release`.
		exitButton.onClick.Add( new EventDelegate( this.ClickClose));
		
		// スキン更新
		m_Ani = m_Hint.GetComponentInChildren<SkeletonAnimation>();
		string skinKey = string.Format("{0}_en_{1}", GameExtern.Instance.AreaItem, hintID);
		m_Ani.Skeleton.SetSkin( skinKey);
		// The track is cleared and the setup pose restored after the skin swap, so nothing from an
		// earlier animation remains before "hint" starts looping.
		m_Ani.state.ClearTrack(0);
		m_Ani.Skeleton.SetToSetupPose();
		m_Ani.state.SetAnimation(0,"hint", true);
	}

	#endregion

	#region CALLBACK

	/// <summary>
	/// 終了ボタンを押した時.
	/// </summary>
	void ClickClose()
	{
		// ゲーム解析
		if( ( GameExtern.Instance.AreaItem == AreaItems.A_0003) && ( m_HintID == 1) )
		{
			// Only area A_0003 with hint 1 sends this tutorial step.
			GameAnalyticsManager.Instance.GATutorialLog( "1_28");
		}

		// 終了処理
		Release();
	}

	#endregion

	/// <summary>
	/// 終了処理
	/// </summary>
	private void Release()
	{

		// オイスターアニメ再開
		if( ( GameExtern.Instance.AreaItem == AreaItems.A_0014) && ( OysterManager.IsCreatedInstance() ) )
		{
			// Oyster animation resumes only in area A_0014, and only when an `OysterManager`
			// instance exists.
			OysterManager.Instance.Resume();
		}

		// タッチ可能
		PopupUIManager.Instance.RemoveObject( gameObject );

		// チュートリアル終了
		m_IsTutorial = false;

		// インジケータ非表示
		GameExtern.Instance.m_Norma.HideNorma();

		// ヒント破棄
		Destroy( m_Hint);

		// オブジェクト破棄
		Destroy( gameObject );
	}
}
