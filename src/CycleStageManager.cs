using UnityEngine;

/// <summary>
/// Mode and sound of the CIRCLE_STAGE scene (CircleManager adds it to its object): switches the
/// stage wheel between normal and master mode, and holds the scene's music, the current world's
/// map music, which a scenario cut pauses and resumes.
/// </summary>
public class CycleStageManager : MonoBehaviour
{
	private static CycleStageManager _instance = null;

	public static CycleStageManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(CycleStageManager)) as CycleStageManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("CycleStageManager");
					_instance = obj.AddComponent(typeof(CycleStageManager)) as CycleStageManager;
				}
			}
			return _instance;
		}
	}

	// True while the wheel is being rebuilt for the other mode; the menu buttons wait meanwhile.
	public bool m_ModeChanging = false;

	Sound m_Bgm = null;

	void OnDestroy()
	{
		_instance = null;
	}

	void Start()
	{
		PlayBgm();
	}

	public void ClickChangeModeButton()
	{
		if (m_ModeChanging)
			return;

		m_ModeChanging = true;

		if (GameExtern.Instance.m_GameMode == GameMode.MASTER)
			GameExtern.Instance.m_GameMode = GameMode.NORMAL;
		else
			GameExtern.Instance.m_GameMode = GameMode.MASTER;

		CircleManager.Instance.BuildWheel();
		StageMenuUI.Instance.UpdateChangeMode();

		m_ModeChanging = false;
	}

	public void PauseSound()
	{
		if (m_Bgm)
			m_Bgm.Pause();
	}

	public void ResumeSound()
	{
		if (m_Bgm)
		{
			if (GameSetting.Instance.Music == 1)
				m_Bgm.Resume();
		}
		else
		{
			PlayBgm();
		}
	}

	void PlayBgm()
	{
		if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
			m_Bgm = Sound.Play(SND.WORLD_MAP_SND, true, false);
		else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
			m_Bgm = Sound.Play(SND.WORLD_2_BGM_SND, true, false);
	}
}
