using System.Runtime.InteropServices;
using UnityEngine;

public class LogoManager : MonoBehaviour
{
	#if UNITY_WEBGL
	[DllImport("__Internal", EntryPoint="SetVolume_iOS")]
	extern private static void SetVolume_iOS();

	[DllImport("__Internal", EntryPoint="OriginalVolume_iOS")]
	extern private static void OriginalVolume_iOS();
	#endif

	bool m_ChangeVolume = false;

	private Spine.Unity.SkeletonAnimation			m_LogoAni;
	private GameObject 	m_objKakaoLog;

	private void CreateCompanyLogo()
	{
		GameObject logoAni = null;

		logoAni = Resources.Load("Prefabs/Logo/LogoAni") as GameObject;

		GameObject go = Instantiate( logoAni ) as GameObject;
		m_LogoAni = go.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

		m_LogoAni.state.ClearTrack(0);
		m_LogoAni.state.SetAnimation (0, "1_wait", true);
		m_LogoAni.skeleton.SetSkin("global");

		m_LogoAni.enabled = false;
	}

	void Start ()
	{
		MemEnc.Init();
		Extern.UIRootChange_WebGl();
		GameSetting.Instance.Init(SCENE.LOGO);

		CreateCompanyLogo();

		ShowGlobalLogo();

		// GDPR
		CMPGDPRUtils.Initialize();


		// 기본 GameObject(GameAnalytics)를 씬에서 찾아서 켜준다.
		GameAnalyticsSDK.GameAnalytics ga = FindObjectOfType<GameAnalyticsSDK.GameAnalytics>(); 

		if(ga!=null)
		{
			ga.gameObject.SetActive(true);
		}

		GameAnalyticsManager.Instance.Init();
		AppsFlyerManager.Instance.Init();
	}

	private void LoadLogo()
	{
		m_LogoAni.enabled = true;
	}

	void ShowGlobalLogo()
	{
		LoadLogo();
		Invoke( "StopLogo", 0.5f );
	}

	void StopLogo()
	{
		if (m_ChangeVolume && Network.Instance.GetActivity() != null)
		{
			Network.Instance.GetActivity().CallStatic("OriginalVolume");
		}

		FadeInOut.Instance.StartAlphaFade( Color.black, false, 1f, 0f, null );
		Invoke("GoTitleScene", 1f);
	}

	void GoTitleScene()
	{
		Extern.GoScene( SCENE.TITLE, SCENE.NONE );
	}
}
