/*
 * Drives one pan slot on a stove through WAIT, READY, COOKING, COMPLETE and FAIL. While the pan
 * waits, a dragged object counts as a collision only if its name parses as an addable StuffItems
 * member. Selection enlarges the pan into READY, and Collision adds the stuff, switching to
 * COOKING once MachineInfo reports a complete recipe. Update counts m_MakeTime to reach COMPLETE,
 * then m_BurnTime to reach FAIL unless burning is held off. InitPastaPan must run first, because
 * it sets the animation, machine, prefabs and click callback.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class PastaPan : MonoBehaviour
{
	SkeletonAnimation m_Ani;

	PASTAPAN_MOTION m_CurMotion;

	public int m_SlotID = 0;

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

	/// <summary>
	/// Seconds a finished pan may sit in COMPLETE before burning. It is set from the output of
	/// MachineInfo.Making when cooking starts.
	/// </summary>
	private byte[] _burnime;
	int m_BurnTime
	{
		get { return MemEnc.GetInt(_burnime); }
		set { _burnime = MemEnc.SetInt(value); }
	}

	GameObject m_InputObj = null;

	MachineInfo m_MachineInfo = null;

	Vector3 m_OrgScale;

	Sound m_Sound = null;

	/// <summary>
	/// Set while the pan is held; a held pan does not burn.
	/// </summary>
	bool m_bCatch = false;

	GameObject m_PastaPanStuffPrefab;
	Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
	GameObject m_FxEffect = null;

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		//페스타팬 시간 체크
		CheckPastaPanTimer();
	}

	void CheckPastaPanTimer()
	{
		if (m_CurMotion == PASTAPAN_MOTION.COOKING)
		{
			m_Time += Time.deltaTime;

			if (m_Time >= m_MakeTime)
			{
				// Resetting here makes the burn countdown start when cooking completes rather than
				// when it began.
				m_Time = 0.0f;
				SetPastaPanMotion(PASTAPAN_MOTION.COMPLETE);
			}
		}
		else if (m_CurMotion == PASTAPAN_MOTION.COMPLETE)
		{
			// The burn timer advances only when neither IT_0010 nor ITI_0010 is in the used-item
			// list, the pan is not caught and no tutorial runs. Any one of these freezes m_Time
			// without resetting it.
			if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0010) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0010) && !m_bCatch && !TutorialManager.Instance.m_IsTutorial)
			{
				m_Time += Time.deltaTime;

				if (m_Time >= m_BurnTime)
				{
					m_Time = 0.0f;
					SetPastaPanMotion(PASTAPAN_MOTION.FAIL);
				}
			}
		}
	}

	public void InitPastaPan(MachineInfo info, int id)
	{
		m_MachineInfo = info;

		m_SlotID = id;

		m_Time = 0.0f;

		m_MakeTime = info.OperationTime;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndPastaPanMotion;

		m_Ani.skeleton.SetSkin("pan_" + info.OperationLv.ToString());

		// The name joins ID and slot with an underscore; for example, ID 5 and slot 1 give "5_1".
		name = info.ID + "_" + m_SlotID.ToString();

		// The scale captured here is what Collision and UnSelected restore after Selected enlarges
		// the pan.
		m_OrgScale = gameObject.transform.localScale;

		m_CurMotion = PASTAPAN_MOTION.WAIT;

		m_MachineInfo.Clear();

		MyAssetBundle.ChangeShader(gameObject);

		MyCallBack click = gameObject.AddComponent<MyCallBack>();
		click.SetCallBack(Moving);

		m_PastaPanStuffPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PastaPanStuff");

		LoadEffectPrefabs();
	}

	void LoadEffectPrefabs()
	{
		string[] str_fx = { "WhiteSteam", "NewBlackSteam" };

		for (int i = 0; i < str_fx.Length; i++)
		{
			GameObject prefab = Resources.Load("Prefabs/Effect/" + str_fx[i]) as GameObject;
			// Dictionary.Add throws on a duplicate key, so LoadEffectPrefabs must run only once
			// per pan.
			m_EffectPrefabsDic.Add(str_fx[i], prefab);
		}
	}

	void SetPastaPanMotion(PASTAPAN_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case PASTAPAN_MOTION.WAIT:
				m_Time = 0.0f;
				m_bCatch = false;
				m_Ani.state.SetAnimation(0, "pan_wait", false);
				break;
			case PASTAPAN_MOTION.READY: 
				m_Ani.state.SetAnimation(0, "pan_wait", false);
				break;
			case PASTAPAN_MOTION.COOKING:
				m_Sound = Sound.Play(SND.PASTA_MAKE_SND, false);
				CreateFxEffect("WhiteSteam");
				// The stuff sprite placed during READY is destroyed and the reference cleared, so
				// a later Collision creates a fresh one.
				Destroy(m_InputObj);
				m_InputObj = null;
				m_Ani.state.SetAnimation(0, "pan_cook" + m_MachineInfo.GetImage(), true);
				break;
			case PASTAPAN_MOTION.COMPLETE:
				StopSound();
				m_Ani.state.SetAnimation(0, "pan_complete" + m_MachineInfo.GetImage(), true);
				break;
			case PASTAPAN_MOTION.FAIL:
				CreateFxEffect("NewBlackSteam");
				// The checks are not exclusive. If several of these stuffs are present, the last
				// match wins (cream over tomato over oil); with none of them, no fail animation is
				// set.
				if (m_MachineInfo.FindStuffItem(StuffItems.S_2002))
					m_Ani.state.SetAnimation(0, "pan_fail_oil", true);
				if (m_MachineInfo.FindStuffItem(StuffItems.S_2003))
					m_Ani.state.SetAnimation(0, "pan_fail_tomato", true);
				if (m_MachineInfo.FindStuffItem(StuffItems.S_2004))
					m_Ani.state.SetAnimation(0, "pan_fail_cream", true);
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
			if(m_CurMotion == PASTAPAN_MOTION.COOKING)
				m_Sound = Sound.Play(SND.PASTA_MAKE_SND, false);
		}
	}

	void EndPastaPanMotion(Spine.AnimationState state, int trackIndex, int loopCount)
	{
	}

	public void Moving(string str)
	{
		// Any message other than "catch" clears the flag, so a release lets the burn timer resume.
		if (str.Equals("catch"))
			m_bCatch = true;
		else
			m_bCatch = false;

		if (str.Equals("success"))
			ThemeManager.Instance.m_PastaShop.m_GasStove.DeletePan(this);
	}

	public bool IsCollision()
	{
		if (m_CurMotion == PASTAPAN_MOTION.COMPLETE)
			return true;

		return false;
	}

	public StuffInfo GetCompleteStuff()
	{
		return m_MachineInfo.Output[0];
	}

	public bool Collision(GameObject obj)
	{
		if (m_CurMotion == PASTAPAN_MOTION.READY)
		{
			Stuff stuff = obj.GetComponent<Stuff>();

			// Only the first stuff added in a round creates the sprite; further stuff is only
			// added to MachineInfo.
			if (m_InputObj == null)
			{
				m_InputObj = Instantiate(m_PastaPanStuffPrefab);
				m_InputObj.transform.parent = gameObject.transform;
				m_InputObj.transform.localPosition = new Vector3(1.383947f, 10.33033f, -1.0f);
				m_InputObj.transform.localScale = new Vector3(1.0f, 1.0f,1.0f);

				tk2dSprite spr = m_InputObj.GetComponent<tk2dSprite>();
				spr.SetSprite((string.Format("{0}{1}", stuff.m_StuffInfo.ID.ToString(), stuff.m_StuffInfo.Image)));

				MyAssetBundle.ChangeShader(m_Ani.gameObject);
			}

			gameObject.transform.localScale = m_OrgScale;
			m_MachineInfo.AddStuff(stuff.m_StuffInfo);

			// A non-null result from IsCompleteStuff starts cooking; otherwise the pan returns to
			// WAIT to accept more stuff.
			if (m_MachineInfo.IsCompleteStuff() != null)
			{
				SetPastaPanMotion(PASTAPAN_MOTION.COOKING);

				int output = 0;         //시간초당으로 받아옴
				if (!m_MachineInfo.Making(out output))
					return false;

				m_BurnTime = output;
			}
			else
			{
				Sound.Play(SND.SOUCE_MOVE_SND, false);
				SetPastaPanMotion(PASTAPAN_MOTION.WAIT);
			}
			return true;
		}

		return false;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (GameManager.Instance.m_SelectObj == this.gameObject)
			return;

		if (col.name.Contains("UI_"))
			return;

		if (!col.name.Contains("S_"))
			return;

		if (m_CurMotion == PASTAPAN_MOTION.WAIT)
		{
			// Enum.Parse throws if the collider name is not a StuffItems member; the "S_" check
			// above narrows names but does not guarantee a match.
			StuffItems stuff = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if (m_MachineInfo.IsAddStuff(stuff))
			{
				GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(this.gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == this.gameObject)
			return;

		// Repeats the enter check on every frame the overlap lasts, unless this pan is already the
		// registered collision object.
		OnTriggerEnter2D(col);
	}

	void Selected()
	{
		if (m_CurMotion == PASTAPAN_MOTION.WAIT)
		{
			float scale = gameObject.transform.localScale.x;
			// Enlarges x and y by 20%, so 1.0 becomes 1.2, while z is set to 1.
			scale *= 1.2f;
			gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

			SetPastaPanMotion(PASTAPAN_MOTION.READY);
		}
	}

	void UnSelected()
	{
		if (m_CurMotion == PASTAPAN_MOTION.READY)
		{
			gameObject.transform.localScale = m_OrgScale;

			SetPastaPanMotion(PASTAPAN_MOTION.WAIT);
		}
	}

	void CreateFxEffect(string name)
	{
		if (m_FxEffect)
			Destroy(m_FxEffect);

		m_FxEffect = Instantiate(m_EffectPrefabsDic[name]);
		m_FxEffect.transform.parent = gameObject.transform;
		// Only one effect exists at a time because the previous one is destroyed first. The new
		// one sits one unit further along z, computed from the pan's own local z.
		m_FxEffect.transform.localPosition = new Vector3(0.0f, 0.0f, gameObject.transform.localPosition.z - 1.0f);
	}
}
