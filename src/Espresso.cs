using UnityEngine;
using Spine.Unity;

/// <summary>
/// Coffee shop espresso machine (M_1001). A tap in WAIT brews for the operation time; then each
/// tap hands out one shot (as many as the slot level gives) to drag onto a cup. A shot let go is
/// put back; when the last is used the machine waits again.
/// </summary>
public class Espresso : MonoBehaviour
{
	enum ESPRESSO_MOTION
	{
		NONE,
		WAIT,
		PLAY,
		COMPLETE,
	}

	SkeletonAnimation m_Ani;
	ESPRESSO_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
	float m_Time;
	float m_OldTimeScale;
	int m_ShotCnt;
	StuffInfo m_ShotInfo;
	Sound m_Sound;

	public void InitEspresso(ModelManager model)
	{
		int operationLv = model.GetItemData().GetOperationLv(MachineItems.M_1001.ToString());
		int slotLv = model.GetItemData().GetSlotLv(MachineItems.M_1001.ToString());
		m_MachineInfo = new MachineInfo(JsonParse.Instance.GetItemInfo(MachineItems.M_1001, operationLv, slotLv));

		gameObject.name = MachineItems.M_1001.ToString();
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(gameObject);
		SetEspressoMotion(ESPRESSO_MOTION.WAIT);
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		if (m_CurMotion == ESPRESSO_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if (m_Time >= m_MachineInfo.OperationTime)
			{
				m_ShotCnt = m_MachineInfo.SlotCount;
				m_ShotInfo = Brew();
				SetEspressoMotion(ESPRESSO_MOTION.COMPLETE);
			}
		}
	}

	void SetEspressoMotion(ESPRESSO_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case ESPRESSO_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case ESPRESSO_MOTION.PLAY:
			m_Time = 0;
			m_Sound = Sound.Play(SND.ESPRESO_MACHINE_SND);
			m_Ani.state.SetAnimation(0, "2_play", true);
			break;
		case ESPRESSO_MOTION.COMPLETE:
			StopSound();
			m_Ani.state.SetAnimation(0, "3_complete", true);
			break;
		}
	}

	public void ClickEspressoMachine()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		if (m_CurMotion == ESPRESSO_MOTION.WAIT)
		{
			SetEspressoMotion(ESPRESSO_MOTION.PLAY);
		}
		else if (m_CurMotion == ESPRESSO_MOTION.COMPLETE && m_ShotCnt > 0)
		{
			CreateShot();
		}
	}

	/// <summary>
	/// The machine takes what its recipe puts in (the coffee, as the steamer takes its milk) and
	/// makes the shot, priced as its input.
	/// </summary>
	StuffInfo Brew()
	{
		m_MachineInfo.Clear();
		foreach (StuffItems item in JsonParse.Instance.GetMachineFunc(m_MachineInfo.ID)[0].Input1)
			m_MachineInfo.AddStuff(GameExtern.InputSutff(item));

		int expire;
		m_MachineInfo.Making(out expire);
		return m_MachineInfo.Output[0];
	}

	void CreateShot()
	{
		StuffInfo info = m_ShotInfo;
		StuffItems id = info.ID;

		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id.ToString())) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		obj.AddComponent<Stuff>().InitStuff(info);
		obj.AddComponent<MyCallBack>().SetCallBack(ReturnShot);

		m_ShotCnt--;
		GameManager.Instance.SelectObject(obj);
	}

	void ReturnShot(string str)
	{
		if (str.Equals("catch"))
			return;

		if (str.Equals("success"))
		{
			if (m_ShotCnt <= 0)
				SetEspressoMotion(ESPRESSO_MOTION.WAIT);
		}
		else
		{
			m_ShotCnt++;
		}
	}

	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}

	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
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
