/*
 * Plays the "scene5" comic intro. Taps step through the cuts, each playing a "cutN" clip and
 * showing its text. It goes to the second world when the last cut's clip ends or when skip is
 * pressed.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;

public class SecondIntro : MonoBehaviour
{
	private UILabel m_labelMent;
	/// <summary>
	/// A cut number starting at 1, while m_Info is indexed from 0. m_MaxCut is the number of
	/// entries.
	/// </summary>
	private int m_Cut;
	private int m_MaxCut;
	private GameObject m_ToonObj;
	private Spine.Unity.SkeletonAnimation m_ToonAni;
	private List<IntroScene> m_Info = new List<IntroScene>();

	void Start ()
	{
		System.GC.Collect();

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

		m_Info = JsonParse.Instance.GetIntroScene("scene5");

		m_Cut = 1;
		m_MaxCut = m_Info.Count;
		LoadPrefab();

		Sound.Play(SND.INTOR_STAGE_SND);
	}

	void Update ()
	{
		//다음 장면
		if( Input.GetMouseButtonDown(0) )
		{
			// Taps after the last cut are ignored, and the scene waits for that clip to end.
			if(m_Cut < m_MaxCut)
			{
				m_Cut++;
				SetToonMotion(m_Cut);
			}
		}
	}

	void ClickSkip()
	{
		GoSecondWorld();
	}

	private void LoadPrefab()
	{
		GameObject toon = Resources.Load("World/SecondIntro") as GameObject;
		m_ToonObj = Instantiate(toon) as GameObject;
		m_ToonAni = m_ToonObj.GetComponent<SkeletonAnimation>();
		m_ToonAni.state.Complete += EndToonMotion;  

		SetToonMotion(m_Cut);
	}

	private void UpdateText()
	{
		// Maps the cut to its entry, so cut 1 gives index 0. Only cuts after the first fade in,
		// going from 0 to 1.5 alpha over 1.5 s, and the tween is removed after 1.5 s.
		int cnt = m_Cut - 1;

		if(cnt > 0)
		{
			TweenAlpha ta = m_labelMent.gameObject.AddComponent<TweenAlpha>();
			ta.from = 0;
			ta.to = 1.5f;
			ta.duration = 1.5f;
			ta.method = UITweener.Method.Linear;
			Destroy(ta, 1.5f); 
		}

		m_labelMent.text = m_Info[cnt].Text;
	}

	/// <summary>
	/// page only decides timing: the first cut's text waits 0.5 s. The clip name comes from m_Cut.
	/// </summary>
	private void SetToonMotion(int page)
	{
		m_ToonAni.skeleton.SetToSetupPose();
		m_ToonAni.state.ClearTrack(0);
		m_ToonAni.state.SetAnimation (0, "cut" + m_Cut, false);

		if(page == 1)
			Invoke("UpdateText", 0.5f);
		else
			UpdateText();
	}

	/// <summary>
	/// Leaves only when the clip of the last cut ends. Earlier cuts wait for a tap.
	/// </summary>
	private void EndToonMotion( Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		if(m_Cut == m_MaxCut)
		{
			GoSecondWorld();
		}
	}

	/// <summary>
	/// Sets the second-world alert only when the previous scene was the first world.
	/// </summary>
	private void GoSecondWorld()
	{
		if(Extern.m_OldScene == SCENE.FIRST_WORLD)
			GameSetting.Instance.AlertMsgOfSecondWorld = true;
		else
			GameSetting.Instance.AlertMsgOfSecondWorld = false;

		Extern.GoScene( SCENE.SECOND_WORLD, SCENE.SECOND_INTRO );
	}
}
