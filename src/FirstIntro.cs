using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

/// <summary>
/// First intro cutscene, for a new player before the first world: intro scenes "scene1" to
/// "scene4", each a toon (World/FirstIntro1 .. World/FirstIntro4) whose cuts advance on a touch,
/// with the cut's text below. A scene with no cuts is passed over; after the last scene, or on
/// skip, the first world starts.
/// </summary>
public class FirstIntro : MonoBehaviour
{
	private const int MAX_SCENE = 4;

	private UILabel m_labelMent;
	private int m_Scene;
	private int m_Cut;
	private bool m_bEnd;
	private GameObject m_ToonObj;
	private Spine.Unity.SkeletonAnimation m_ToonAni;
	private List<IntroScene> m_Info = new List<IntroScene>();

	void Start ()
	{
		Extern.UIRootChange_WebGl();
		GameObject target = GameObject.Find("UI Root");
		UILabel[] labels = target.GetComponentsInChildren<UILabel>();

		for(int i=0; i<labels.Length; i++)
		{
			labels[i].trueTypeFont = Config.Instance.FONT;

			if(labels[i].name.Equals("IntroText"))
				m_labelMent = labels[i];

			if(labels[i].name.Equals("SkipText"))
				labels[i].text = Extern.GetMsg("TUTO_SKIP");
		}

		UIButton btn = target.GetComponentInChildren<UIButton>();
		btn.onClick.Add(new EventDelegate(this.ClickSkip));

		m_Scene = 0;
		NextScene();

		Sound.Play(SND.INTOR_STAGE_SND, false, false);
	}

	void Update ()
	{
		// A touch shows the next cut; on the last cut it goes to the next scene.
		if( m_bEnd == false && Input.GetMouseButtonDown(0) )
		{
			if(m_Cut < m_Info.Count)
			{
				m_Cut++;
				SetToonMotion();
			}
			else
				NextScene();
		}
	}

	void ClickSkip()
	{
		GoFirstWorld();
	}

	private void NextScene()
	{
		if(m_ToonObj != null)
		{
			m_ToonAni.state.Complete -= EndToonMotion;
			Destroy(m_ToonObj);
		}

		m_Info = new List<IntroScene>();
		while(m_Info.Count == 0 && m_Scene < MAX_SCENE)
		{
			m_Scene++;
			m_Info = JsonParse.Instance.GetIntroScene("scene" + m_Scene);
		}

		if(m_Info.Count == 0)
		{
			GoFirstWorld();
			return;
		}

		m_ToonObj = Instantiate(Resources.Load("World/FirstIntro" + m_Scene)) as GameObject;
		m_ToonAni = m_ToonObj.GetComponent<SkeletonAnimation>();
		m_ToonAni.state.Complete += EndToonMotion;

		m_Cut = 1;
		SetToonMotion();
	}

	private void SetToonMotion()
	{
		m_ToonAni.skeleton.SetToSetupPose();
		m_ToonAni.state.ClearTrack(0);
		m_ToonAni.state.SetAnimation(0, "cut" + m_Cut, false);

		m_labelMent.text = m_Info[m_Cut - 1].Text;
	}

	private void EndToonMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// The last cut of a scene leads on by itself when its clip ends.
		if(m_bEnd == false && m_Cut == m_Info.Count)
			NextScene();
	}

	private void GoFirstWorld()
	{
		if(m_bEnd == true)
			return;
		m_bEnd = true;

		Extern.GoScene( SCENE.FIRST_WORLD, SCENE.FIRST_INTRO );
	}
}
