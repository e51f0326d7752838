using UnityEngine;
using Spine.Unity;

/// <summary>
/// Pancake shop coffee machine for the affogato bowls (M_18003), one per slot. A tap in WAIT
/// brews for the operation time; a tap on the full pot hands the coffee out, to pour onto an
/// affogato bowl. Coffee let go goes back into the pot; poured coffee frees it.
/// </summary>
public class AffogatoCoffee : MonoBehaviour
{
	enum AFFOGATO_MOTION
	{
		NONE,
		WAIT,
		PLAY,
		COMPLETE,
		CATCH,
	}

	// The machines' places aren't in the code: the slots stand side by side from the prefab's
	// place, going left like the affogato tables.
	const float SLOT_GAP = -100.0f;

	SkeletonAnimation m_Ani;
	AFFOGATO_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
	float m_Time;
	float m_OldTimeScale;

	public void InitAffogatoMachine(MachineInfo info, int slot)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID + "_" + slot;
		gameObject.transform.position += new Vector3(SLOT_GAP * slot, 0, 0);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(gameObject);
		SetAffogatoMotion(AFFOGATO_MOTION.WAIT);
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		if (m_CurMotion == AFFOGATO_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if (m_Time >= m_MachineInfo.OperationTime)
				SetAffogatoMotion(AFFOGATO_MOTION.COMPLETE);
		}
	}

	void SetAffogatoMotion(AFFOGATO_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case AFFOGATO_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case AFFOGATO_MOTION.PLAY:
			m_Time = 0;
			Sound.Play(SND.PANCAKE_COFFEE_SND);
			m_Ani.state.SetAnimation(0, "2_play", true);
			break;
		case AFFOGATO_MOTION.COMPLETE:
			m_Ani.state.SetAnimation(0, "3_complete", true);
			break;
		case AFFOGATO_MOTION.CATCH:
			m_Ani.state.SetAnimation(0, "4_catch", true);
			break;
		}
	}

	public void ClickAffogatoMachine()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		if (m_CurMotion == AFFOGATO_MOTION.WAIT)
			SetAffogatoMotion(AFFOGATO_MOTION.PLAY);
		else if (m_CurMotion == AFFOGATO_MOTION.COMPLETE)
			CreateCoffee();
	}

	void CreateCoffee()
	{
		StuffItems id = JsonParse.Instance.GetMachineFunc(m_MachineInfo.ID)[0].Output[0];
		StuffInfo info = GameManager.Instance.m_Info.GetInfo(id);

		GameObject obj = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id.ToString())) as GameObject;
		MyAssetBundle.ChangeShader(obj);
		obj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		obj.AddComponent<Stuff>().InitStuff(info);
		obj.AddComponent<MyCallBack>().SetCallBack(ReturnCoffee);

		SetAffogatoMotion(AFFOGATO_MOTION.CATCH);
		GameManager.Instance.SelectObject(obj);
	}

	void ReturnCoffee(string str)
	{
		if (str.Equals("catch"))
			return;

		SetAffogatoMotion(str.Equals("success") ? AFFOGATO_MOTION.WAIT : AFFOGATO_MOTION.COMPLETE);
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
}
