/*
 * Runs a wood oven with a single cook phase. A tutorial-gated click in WAIT loads the fixed input
 * stuff into MachineInfo and starts COOK. Update counts to the full m_MakeTime, then stops the
 * sound, places bowls and returns to WAIT, which clears the machine. InitPizzaOven must run first
 * to set the animation, machine, input stuff and product prefab.
 */
using UnityEngine;
using Spine;
using Spine.Unity;


public class PizzaOven : MonoBehaviour
{
	SkeletonAnimation m_Ani;

	enum PIZZAOVEN_MOTION { NONE, WAIT, COOK}
	PIZZAOVEN_MOTION m_CurMotion;

	private byte[] _maketime;
	int m_MakeTime
	{
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt(value); }
	}

	private byte[] _time;
	float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}

	MachineInfo m_MachineInfo = null;
	StuffInfo m_InputStuff = null;

	GameObject m_GoodsPrefab;
	Sound m_Sound = null;

	void Update()
	{
		// Pause and game over stop the timer, so cooking time counts only during play.
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		//우드화덕 시간 체크
		CheckPizzaOvenTimer();
	}

	public void InitPizzaOven(MachineInfo info)
	{
		m_MachineInfo = info;

		name = info.ID.ToString();

		gameObject.transform.position = new Vector3(-395f, -452f, -100f);
		
		m_Time = 0.0f;

		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		// The skin is "hwaduk_" plus the operation level; for example, level 2 gives "hwaduk_2".
		m_Ani.skeleton.SetSkin("hwaduk_" + info.OperationLv.ToString());

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_2020);

		SetPizzaOvenMotion(PIZZAOVEN_MOTION.WAIT);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_2021");
	}

	void SetPizzaOvenMotion(PIZZAOVEN_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case PIZZAOVEN_MOTION.WAIT:
				m_Time = 0.0f;
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation(0, "1_wait", true);
				break;
			case PIZZAOVEN_MOTION.COOK:
				m_Sound = Sound.Play(SND.PIZZA_SND, false);
				m_Ani.state.SetAnimation(0, "2_cook" + m_InputStuff.Image, true);
				break;
		}
	}

	//재료를 넣자마자
	void CheckPizzaOvenTimer()
	{
		if (m_CurMotion == PIZZAOVEN_MOTION.COOK)
		{
			m_Time += Time.deltaTime;

			// The whole OperationTime runs in this one phase; for example, an OperationTime of 8
			// gives 8 seconds of COOK before bowls appear.
			if (m_Time >= m_MakeTime)
			{
				StopSound();

				CreateGoods();

				m_Time = 0.0f;
				SetPizzaOvenMotion(PIZZAOVEN_MOTION.WAIT);
			}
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
		else
		{
			// When no sound handle is held, a resume during COOK starts a fresh cooking sound.
			if (m_CurMotion == PIZZAOVEN_MOTION.COOK)
				m_Sound = Sound.Play(SND.PIZZA_SND, false);
		}
	}

	//보글보글 버튼을 눌렀을 때
	public void ClickPizzaOven()
	{
		if (!TutorialManager.Instance.IsButtonDown(name))
			return;

		if (m_CurMotion == PIZZAOVEN_MOTION.WAIT)
		{
			int output = 0;         //시간당으로 받아옴

			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out output);

			SetPizzaOvenMotion(PIZZAOVEN_MOTION.COOK);
		}
	}
	 
	//재료가 완료가 됐을 때
	void CreateGoods()
	{
		// Bowls go to the pasta shop's second-type tables, one per slot. A slot with no empty
		// table yields no bowl.
		for (int i = 0; i < m_MachineInfo.SlotCount; i++)
		{
			int empty = -1;
			empty = ThemeManager.Instance.m_PastaShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);

			if (empty == -1)
			{
				continue;
			}

			GameObject obj = Instantiate(m_GoodsPrefab);

			MyAssetBundle.ChangeShader(obj);

			Vector3 pos = ThemeManager.Instance.m_PastaShop.GetTablePos(TABLE_TYPE.SECOND, empty);

			Bowl bowl = obj.AddComponent<Bowl>();
			bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, empty, pos, ThemeManager.Instance.m_PastaShop.GetTableScale(TABLE_TYPE.SECOND, empty), string.Empty);

			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
