/*
 * Runs a single fryer machine as a three-state cycle. A click in WAIT loads the fixed input stuff
 * into the MachineInfo and starts PLAY. Update then advances a timer through PLAY and COMPLETE.
 * When COMPLETE ends, finished bowls are placed on free second-type tables and the fryer returns
 * to WAIT. InitFriedOnion must run before anything else, because SetFriedOnionMotion and the timer
 * read m_Ani, m_MachineInfo and m_InputStuff, which it sets.
 */
using UnityEngine;
using Spine;
using Spine.Unity;


public class FriedOnion : MonoBehaviour
{
	SkeletonAnimation m_Ani;

	enum FRIEDONINON_MOTION { NONE, WAIT, PLAY, COMPLETE }
	FRIEDONINON_MOTION m_CurMotion;

	/// <summary>
	/// Backing bytes for m_MakeTime: the property encodes through MemEnc on set and decodes on
	/// every get, so there is no plain int field to read.
	/// </summary>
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

	// 런타임에서 결정될 기계타입 정보
	MachineInfo m_MachineInfo = null;
	StuffInfo m_InputStuff = null;


	Sound m_Sound = null;

	GameObject m_GoodsPrefab;

	void Start()
	{
	}

	/// <summary>
	/// Timing is frame-driven and stops while the game is paused or over, so elapsed time leaves
	/// those periods out.
	/// </summary>
	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		//기계 시간체크
		CheckFriedOnionTimer();
	}

	public void InitFriedOnion(MachineInfo info)
	{
		m_MachineInfo = info;

		name = info.ID.ToString();

		gameObject.transform.position = new Vector3(560f, -550f, -100.0f);
		
		//시간값
		m_Time = 0.0f;
		m_MakeTime = info.OperationTime;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

		// The skin name is the operation level as text, so the skeleton must hold a skin for each
		// level in use.
		m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

		m_InputStuff = GameExtern.InputSutff(StuffItems.S_3013);


		//기계 모션을 대기 상태로 설정
		SetFriedOnionMotion(FRIEDONINON_MOTION.WAIT);

		MyAssetBundle.ChangeShader(gameObject);

		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_3014");
	}

	void SetFriedOnionMotion(FRIEDONINON_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		// Underscores are stripped from the image name before it is appended; for example, an
		// Image of "_2" yields "1_wait_lv2".
		string image_str = m_InputStuff.Image.Replace("_", string.Empty);

		switch (m_CurMotion)
		{
			case FRIEDONINON_MOTION.WAIT:
				m_Time = 0.0f;
				// Entering WAIT empties the machine, so the next click starts from no stuff.
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation(0, "1_wait_lv" + image_str, false);
				break;
			case FRIEDONINON_MOTION.PLAY:
				m_Sound = Sound.Play(SND.ONION_FRY_SND, false);
				m_Ani.state.SetAnimation(0, "2_play_lv" + image_str, true);
				break;
			case FRIEDONINON_MOTION.COMPLETE:
				m_Ani.state.SetAnimation(0, "3_play_lv" + image_str, true);
				break;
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
			if (m_CurMotion == FRIEDONINON_MOTION.PLAY)
				m_Sound = Sound.Play(SND.ONION_FRY_SND, false);
		}
	}

	//재료를 넣자마자
	void CheckFriedOnionTimer()
	{
		switch (m_CurMotion)
		{
			case FRIEDONINON_MOTION.PLAY:
				m_Time += Time.deltaTime;

				// m_MakeTime is an int, so the halving truncates. An OperationTime of 10 gives 5 s
				// in PLAY and 5 s in COMPLETE; 7 gives 3 s plus 3 s, 6 s in all.
				if (m_Time >= m_MakeTime / 2)
				{
					m_Time = 0.0f;
					SetFriedOnionMotion(FRIEDONINON_MOTION.COMPLETE);
				}
				break;
			case FRIEDONINON_MOTION.COMPLETE:
				m_Time += Time.deltaTime;

				if (m_Time >= m_MakeTime / 2 )
				{
					// The fry sound started in PLAY keeps running through COMPLETE and is stopped
					// only here.
					StopSound();
					
					Sound.Play(SND.ONION_MAKE_SND, false);

					CreateGoods();

					m_Time = 0.0f;
					SetFriedOnionMotion(FRIEDONINON_MOTION.WAIT);
				}

				break;
		}
	}

	//"볶아바"를 눌렀을 때
	public void ClickFriedOnion()
	{
		// The tutorial gate is keyed by this object's name, which InitFriedOnion set to the
		// machine ID.
		if (!TutorialManager.Instance.IsButtonDown(name))
			return;

		if (m_CurMotion == FRIEDONINON_MOTION.WAIT)
		{
			int output = 0;         //시간당으로 받아옴

			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out output);

			SetFriedOnionMotion(FRIEDONINON_MOTION.PLAY);

		}
	}

	//재료가 완료가 됐을 때
	void CreateGoods()
	{
		// Makes one bowl per machine slot, each carrying Output[0]. When the grill shop has no
		// empty second-type table, that slot is skipped and no bowl is made for it.
		for (int i = 0; i < m_MachineInfo.SlotCount; i++)
		{
			int empty = -1;
			empty = ThemeManager.Instance.m_GrillShop.GetEmptyTableIndex(TABLE_TYPE.SECOND);

			if (empty == -1)
			{
				continue;
			}

			GameObject obj = Instantiate(m_GoodsPrefab);

			MyAssetBundle.ChangeShader(obj);

			Vector3 pos = ThemeManager.Instance.m_GrillShop.GetTablePos(TABLE_TYPE.SECOND, empty);

			Bowl bowl = obj.AddComponent<Bowl>();
			bowl.InitBowl(m_MachineInfo.Output[0], TABLE_TYPE.SECOND, empty, pos, ThemeManager.Instance.m_GrillShop.GetTableScale(TABLE_TYPE.SECOND, empty), string.Empty);

			ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);
		}
	}
}
