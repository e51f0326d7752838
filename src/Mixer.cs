/*
 * Runs a timed blend cycle driven by taps and Update. A tap in WAIT starts PLAY. Update then adds
 * frame time, but only while the game is neither paused nor over. When the time reaches the
 * machine's operation time, Update switches to COMPLETE and places drinks. SetOutDrinks returns
 * the mixer to WAIT only if it placed at least one bowl. The blending sound is kept in m_Sound, so
 * pause, resume and completion can act on it.
 */
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Coffee shop mixer (M_1004). A tap in WAIT blends for the operation time; the drinks are then
/// set as bowls on the mixer's own tables (CoffeeShop's second tables), one per free table up to
/// the slot count. With every table taken it keeps them until a tap finds room.
/// </summary>
public class Mixer : MonoBehaviour
{
	enum MIXER_MOTION
	{
		NONE,
		WAIT,
		PLAY,
		COMPLETE,
	}

	SkeletonAnimation m_Ani;
	MIXER_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
	float m_Time;
	Sound m_Sound;

	public void InitMixer(MachineInfo info)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID.ToString();
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(gameObject);
		SetMixerMotion(MIXER_MOTION.WAIT);
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		if (m_CurMotion == MIXER_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			// Update checks this only in PLAY, so a failed placement in COMPLETE is retried by
			// taps alone, never by time.
			if (m_Time >= m_MachineInfo.OperationTime)
			{
				SetMixerMotion(MIXER_MOTION.COMPLETE);
				SetOutDrinks();
			}
		}
	}

	void SetMixerMotion(MIXER_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case MIXER_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case MIXER_MOTION.PLAY:
			// Reset here so each blend counts the full operation time from zero.
			m_Time = 0;
			m_Sound = Sound.Play(SND.MIXER_MACHINE_SND);
			m_Ani.state.SetAnimation(0, "2_play", true);
			break;
		case MIXER_MOTION.COMPLETE:
			StopSound();
			m_Ani.state.SetAnimation(0, "3_complete", true);
			break;
		}
	}

	public void ClickMixerMachine()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		if (m_CurMotion == MIXER_MOTION.WAIT)
			SetMixerMotion(MIXER_MOTION.PLAY);
		else if (m_CurMotion == MIXER_MOTION.COMPLETE)
			SetOutDrinks();
	}

	void SetOutDrinks()
	{
		CoffeeShop shop = ThemeManager.Instance.m_CoffeeShop;
		// Only the first output of the machine's first function is made.
		StuffItems id = JsonParse.Instance.GetMachineFunc(m_MachineInfo.ID)[0].Output[0];
		StuffInfo info = GameManager.Instance.m_Info.GetInfo(id);
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id.ToString());

		int count = 0;
		// Example: with SlotCount 3 and two empty tables, two bowls are placed, the third lookup
		// returns -1 and the loop stops; the third drink is not kept, and the mixer goes back to
		// WAIT.
		for (int i = 0; i < m_MachineInfo.SlotCount; i++)
		{
			int idx = shop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
			if (idx == -1)
				break;

			GameObject obj = Instantiate(prefab) as GameObject;
			MyAssetBundle.ChangeShader(obj);
			Bowl bowl = obj.AddComponent<Bowl>();
			bowl.InitBowl(info, TABLE_TYPE.SECOND, idx, shop.GetTablePos(TABLE_TYPE.SECOND, idx), shop.GetTableScale(TABLE_TYPE.SECOND, idx), string.Empty);
			shop.AddBowlList(bowl);
			count++;
		}

		if (count > 0)
		{
			Sound.Play(SND.CUP_SET_SND);
			SetMixerMotion(MIXER_MOTION.WAIT);
		}
	}

	void StopSound()
	{
		if (m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}

	public void PauseSound()
	{
		if (m_Sound)
			m_Sound.Pause();
	}

	public void ResumeSound()
	{
		if (m_Sound)
			m_Sound.Resume();
	}
}
