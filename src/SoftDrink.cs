using UnityEngine;
using Spine.Unity;

/// <summary>
/// Pizza shop drink machine (M_17003), one per slot. A tap in WAIT pours for the operation time;
/// a tap on the full glass hands it out, to set in a basket of fries (B_17003). A glass let go goes
/// back into the machine; one that was set frees it.
/// </summary>
public class SoftDrink : MonoBehaviour
{
	enum SOFT_DRINK_MOTION
	{
		NONE,
		WAIT,
		PLAY,
		COMPLETE,
		CATCH,
	}

	// The machines' places aren't in the code: the slots stand side by side from the prefab's
	// place.
	const float SLOT_GAP = 120.0f;

	SkeletonAnimation m_Ani;
	SOFT_DRINK_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
	float m_Time;
	float m_OldTimeScale;
	GameObject m_Drink;

	public void InitSoftDrink(MachineInfo info, int slot)
	{
		m_MachineInfo = info;
		gameObject.name = info.ID + "_" + slot;
		gameObject.transform.position += new Vector3(SLOT_GAP * slot, 0, 0);
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(gameObject);
		SetSoftDrinkMotion(SOFT_DRINK_MOTION.WAIT);
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		if (m_CurMotion == SOFT_DRINK_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if (m_Time >= m_MachineInfo.OperationTime)
				SetSoftDrinkMotion(SOFT_DRINK_MOTION.COMPLETE);
		}
	}

	void SetSoftDrinkMotion(SOFT_DRINK_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case SOFT_DRINK_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case SOFT_DRINK_MOTION.PLAY:
			m_Time = 0;
			Sound.Play(SND.PIZZA_DRINK_SND);
			m_Ani.state.SetAnimation(0, "2_play", true);
			break;
		case SOFT_DRINK_MOTION.COMPLETE:
			m_Ani.state.SetAnimation(0, "3_complete", true);
			break;
		case SOFT_DRINK_MOTION.CATCH:
			m_Ani.state.SetAnimation(0, "4_catch", true);
			break;
		}
	}

	public void ClickSoftDrink()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		if (m_CurMotion == SOFT_DRINK_MOTION.WAIT)
			SetSoftDrinkMotion(SOFT_DRINK_MOTION.PLAY);
		else if (m_CurMotion == SOFT_DRINK_MOTION.COMPLETE)
			CreateDrink();
	}

	void CreateDrink()
	{
		StuffItems id = JsonParse.Instance.GetMachineFunc(m_MachineInfo.ID)[0].Output[0];
		StuffInfo info = GameManager.Instance.m_Info.GetInfo(id);

		m_Drink = Instantiate(MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id.ToString())) as GameObject;
		MyAssetBundle.ChangeShader(m_Drink);
		m_Drink.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		m_Drink.AddComponent<Stuff>().InitStuff(info);
		m_Drink.AddComponent<MyCallBack>().SetCallBack(ReturnDrink);

		SetSoftDrinkMotion(SOFT_DRINK_MOTION.CATCH);
		GameManager.Instance.SelectObject(m_Drink);
	}

	void ReturnDrink(string str)
	{
		if (str.Equals("catch"))
			return;

		if (str.Equals("success"))
		{
			m_Drink = null;
			SetSoftDrinkMotion(SOFT_DRINK_MOTION.WAIT);
		}
		else
		{
			Destroy(m_Drink);
			m_Drink = null;
			SetSoftDrinkMotion(SOFT_DRINK_MOTION.COMPLETE);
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
}
