/*
 * Plays one scoop animation for a flavour index from 0 to 5, then hands the result to
 * IcecreamManager. InitScooping positions and sizes the object by index, picks the flavour skin,
 * and stretches the level's play animation to last make_time seconds. When the play animation
 * completes, the end animation runs at normal speed. When that completes, the object destroys
 * itself and asks IcecreamManager for the stuff of the same index.
 */
using UnityEngine;

public class Scooping : MonoBehaviour
{
	enum SCOOP_MOTION
	{
		NONE,
		PLAY,
		DONE,
	};

	Spine.Unity.SkeletonAnimation m_Ani;
	SCOOP_MOTION m_CurMotion;
	int m_OperationLv;
	int m_ID;

	/// <summary>
	/// Indexed by id: ids 0–2 share y -110 and get scale 1, while ids 3–5 share y 0 and get scale
	/// 0.9.
	/// </summary>
	Vector3 [] m_AniPos =
	{
		new Vector3(-180,-110,-152),
		new Vector3(-22, -110,-152),
		new Vector3(140, -110,-152),
		new Vector3(-152, 0,-151),
		new Vector3(-22, 0,-151),
		new Vector3(104, 0,-151),
	};

	/// <summary>
	/// Ratio of make_time to the play animation's natural length; SetScoopMotion applies its
	/// inverse as the Spine timeScale.
	/// </summary>
	byte[] _timescale;
	float m_TimeScale {
		get { return MemEnc.GetFloat(_timescale); }
		set { _timescale = MemEnc.SetFloat (value); }
	}

	byte[] _oldtimescale;
	float m_OldTimeScale {
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat (value); }
	}

	void Update ()
	{

	}

	/// <summary>
	/// Saves the current Spine speed and stops the animation; ResumeGame restores the saved speed,
	/// so PauseGame must come first.
	/// </summary>
	public void PauseGame()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}

	public void ResumeGame()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}
		
	public void InitScooping(int id, float make_time)
	{
		m_ID = id;
		m_OperationLv = ModelManager.Instance.GetItemData ().GetOperationLv (MachineItems.M_11003.ToString ());

		gameObject.transform.localPosition = m_AniPos [id];
		if (id <= 2)
			gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1);
		else
			gameObject.transform.localScale = new Vector3(0.9f, 0.9f, 1);

		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndScoopMotion;
		switch (id) {
		case 0: 
			m_Ani.skeleton.SetSkin ("strawberry");
			break;
		case 1: 
			m_Ani.skeleton.SetSkin ("mango");
			break;
		case 2: 
			m_Ani.skeleton.SetSkin ("blueberry");
			break;
		case 3: 
			m_Ani.skeleton.SetSkin ("chocolate");
			break;
		case 4: 
			m_Ani.skeleton.SetSkin ("greentea");
			break;
		case 5: 
			m_Ani.skeleton.SetSkin ("yogurt");
			break;
			
		}

		Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("1_play_lv" + m_OperationLv);
		// For example, make_time 3 with a 1.5 s animation gives 2, and the timeScale of 0.5 then
		// stretches playback to 3 s.
		m_TimeScale = make_time / ani.duration; 
		SetScoopMotion(SCOOP_MOTION.PLAY);
		Sound.Play (SND.ICECREAM_SCOOP_SND);
	}

	void SetScoopMotion(SCOOP_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose ();
		m_Ani.state.ClearTrack (0);
		m_CurMotion = motion;

		switch(m_CurMotion)
		{
		case SCOOP_MOTION.PLAY : 
			{
				m_Ani.timeScale = 1 / m_TimeScale;
				m_Ani.state.SetAnimation (0, "1_play_lv" + m_OperationLv, false);
				break;
			}
		case SCOOP_MOTION.DONE : 
			{
				m_Ani.timeScale = 1.0f;
				m_Ani.state.SetAnimation (0, "2_end_lv" + m_OperationLv, false);			
				break;
			}
		};
	}
	/// <summary>
	/// In DONE, Destroy only takes effect after the current frame, so the IcecreamManager call
	/// still runs with m_ID intact.
	/// </summary>
	void EndScoopMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case SCOOP_MOTION.PLAY : 
			{
				SetScoopMotion (SCOOP_MOTION.DONE);
				break;
			}
		case SCOOP_MOTION.DONE : 
			{
				Destroy (gameObject);
				IcecreamManager.Instance.CreateStuffFromScoop (m_ID);
				break;
			}
		};
	}
}
