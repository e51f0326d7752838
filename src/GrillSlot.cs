/*
 * Grills one piece of beef in a slot, moving it through doneness stages on timers and updating the
 * beef's Stuff info at each stage. InitGrillSlot sets the slot up. A raw beef is placed when
 * Collision succeeds, after OnTriggerEnter2D has reported an acceptable dragged item to
 * GameManager. Each wait stage counts time in Update and then starts a rotate animation; when
 * Spine completes it, EndBeefMotion swaps in the next output and the next wait stage. After well
 * done, a danger timer can burn the beef to waste, and Moving pauses the timers while the beef is
 * held and empties the slot on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GrillSlot : MonoBehaviour
{
	private Spine.Unity.SkeletonAnimation m_Ani;

	private BEEF_MOTION m_CurMotion;

	private int m_SlotID;

	public GameObject m_ProductObj;

	private MachineInfo m_MachineInfo;

	private StuffInfo m_InputStuff;

	/// <summary>
	/// Times are kept as byte arrays, read and written only through MemEnc.
	/// </summary>
	private byte[] _maketime;

	private byte[] _time;

	/// <summary>
	/// Set from Making's out value in Collision and used only in the danger stage.
	/// </summary>
	private byte[] _burnime;

	private GameObject m_Beef;

	private Stuff m_Stuff;

	/// <summary>
	/// True while the player holds the beef; every stage timer and the burning sound stop while it
	/// is set.
	/// </summary>
	private bool m_bCatch;

	private StuffItems m_SelectItem;

	private BoxCollider2D m_Collider;

	private GameObject m_FxEffect;

	/// <summary>
	/// Steam prefabs by name, filled by LoadEffectPrefabs.
	/// </summary>
	private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

	private GameObject m_BeefPrefab;

	private Sound m_Sound;

	private int m_MakeTime
	{
		get
		{
			return MemEnc.GetInt(_maketime);
		}
		set
		{
			_maketime = MemEnc.SetInt(value);
		}
	}

	private float m_Time
	{
		get
		{
			return MemEnc.GetFloat(_time);
		}
		set
		{
			_time = MemEnc.SetFloat(value);
		}
	}

	private int m_BurnTime
	{
		get
		{
			return MemEnc.GetInt(_burnime);
		}
		set
		{
			_burnime = MemEnc.SetInt(value);
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) return;
		CheckGrillTimer();
	}

	/// <summary>
	/// During the tutorial only slot 1 keeps its real time; any other slot gets 0, so each of its
	/// wait stages ends on the next frame.
	/// </summary>
	private int GetMakeTime()
	{
		if (TutorialManager.Instance.m_IsTutorial)
		{
			if (m_SlotID == 1)
			{
				return m_MakeTime;
			}
			return 0;
		}
		return m_MakeTime;
	}

	/// <summary>
	/// Time accumulates only while the beef is not held; on reaching the limit, a wait stage resets
	/// m_Time to 0 and starts its rotate animation, and EndBeefMotion handles the rest.
	/// </summary>
	private void CheckGrillTimer()
	{
		switch (m_CurMotion)
		{
		case BEEF_MOTION.BLUE_WAIT:
			if (!m_bCatch)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= (float)GetMakeTime())
				{
					m_Time = 0f;
					SetBeefMotion(BEEF_MOTION.BLUE_ROTATE);
				}
			}
			break;
		case BEEF_MOTION.RARE_WAIT:
			// On tutorial slot 1 the rare stage holds while the tutorial's goods are G_3001,
			// G_3002 or G_3003.
			if (TutorialManager.Instance.m_IsTutorial && m_SlotID == 1)
			{
				switch (TutorialManager.Instance.m_Goods)
				{
				case GoodsItems.G_3001:
				case GoodsItems.G_3002:
				case GoodsItems.G_3003:
					break;
				default:
					if (!m_bCatch)
					{
						m_Time += Time.deltaTime;
						if (m_Time >= (float)GetMakeTime())
						{
							m_Time = 0f;
							SetBeefMotion(BEEF_MOTION.RARE_ROTATE);
						}
					}
					break;
				}
			}
			else if (!m_bCatch)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= (float)GetMakeTime())
				{
					m_Time = 0f;
					SetBeefMotion(BEEF_MOTION.RARE_ROTATE);
				}
			}
			break;
		case BEEF_MOTION.MEDIUM_WAIT:
			if (TutorialManager.Instance.m_IsTutorial && m_SlotID == 1)
			{
				// On tutorial slot 1 the medium stage holds while the tutorial's goods are G_3014.
				if (TutorialManager.Instance.m_Goods != GoodsItems.G_3014 && !m_bCatch)
				{
					m_Time += Time.deltaTime;
					if (m_Time >= (float)GetMakeTime())
					{
						m_Time = 0f;
						SetBeefMotion(BEEF_MOTION.RARE_ROTATE);
					}
				}
			}
			else if (!m_bCatch)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= (float)GetMakeTime())
				{
					m_Time = 0f;
					SetBeefMotion(BEEF_MOTION.MEDIUM_ROTATE);
				}
			}
			break;
		case BEEF_MOTION.WELLDONE_WAIT:
			if (!m_bCatch)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= (float)GetMakeTime())
				{
					m_Time = 0f;
					SetBeefMotion(BEEF_MOTION.WELLDONE_DANGER);
				}
			}
			break;
		case BEEF_MOTION.WELLDONE_DANGER:
			// Burning is skipped while IT_0001 or ITI_0001 is in the use list; otherwise, after
			// m_BurnTime seconds, the beef becomes the machine's waste stuff with black steam.
			if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0001) && !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0001) && !m_bCatch)
			{
				m_Time += Time.deltaTime;
				if (m_Time >= (float)m_BurnTime)
				{
					m_Time = 0f;
					SetBeefMotion(BEEF_MOTION.FAIL);
					m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
					CreateFxEffect("NewGrillBlackSteam");
				}
			}
			break;
		}
	}

	public void InitGrillSlot(MachineInfo info, int id)
	{
		m_MachineInfo = info;
		m_CurMotion = BEEF_MOTION.NONE;
		m_SlotID = id;
		m_Time = 0f;
		m_MakeTime = info.OperationTime;
		// The slot starts empty; nothing cooks until Collision adds stuff.
		m_MachineInfo.Clear();
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_3001);
		MyAssetBundle.ChangeShader(base.gameObject);
		m_Collider = base.gameObject.GetComponent<BoxCollider2D>();
		m_BeefPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Beef");
		// Dictionary.Add throws on a repeated key, so this must run only once per slot.
		LoadEffectPrefabs();
	}

	private void LoadEffectPrefabs()
	{
		string[] array = new string[2] { "GrillWhiteSteam", "NewGrillBlackSteam" };
		for (int i = 0; i < array.Length; i++)
		{
			GameObject value = Resources.Load("Prefabs/Effect/" + array[i]) as GameObject;
			m_EffectPrefabsDic.Add(array[i], value);
		}
	}

	private void CreateBeef()
	{
		m_Beef = UnityEngine.Object.Instantiate(m_BeefPrefab);
		m_Beef.transform.parent = base.gameObject.transform;
		Vector3 position = base.gameObject.transform.position;
		position.z--;
		m_Beef.transform.position = position;
		StuffInfo stuff = GameExtern.InputSutff(StuffItems.S_3001);
		m_Stuff = m_Beef.AddComponent<Stuff>();
		m_Stuff.InitStuffWithSpine(stuff, "S_3001_Raw");
		// Slots with ids up to 2 show full-size beef; later slots show it at 90 percent.
		if (m_SlotID <= 2)
		{
			m_Beef.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		else
		{
			m_Beef.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
		}
		// Looked up after the beef is parented, so a skeleton on the beef child can be found;
		// EndBeefMotion handles its completions.
		m_Ani = base.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndBeefMotion;
		SetBeefMotion(BEEF_MOTION.BLUE_WAIT);
		// Keeps triggers off an occupied slot until Moving's success turns the collider back on.
		m_Collider.enabled = false;
		CreateFxEffect("GrillWhiteSteam");
		MyCallBack myCallBack = m_Beef.AddComponent<MyCallBack>();
		myCallBack.SetCallBack(Moving);
		Sound.Play(SND.STEAK_GETIN_SND);
		MyAssetBundle.ChangeShader(m_Beef);
	}

	/// <summary>
	/// Replaces any current effect; name must be a key loaded by LoadEffectPrefabs. With no beef,
	/// the old effect is only removed.
	/// </summary>
	private void CreateFxEffect(string name)
	{
		if ((bool)m_FxEffect)
		{
			UnityEngine.Object.Destroy(m_FxEffect);
		}
		if ((bool)m_Beef)
		{
			m_FxEffect = UnityEngine.Object.Instantiate(m_EffectPrefabsDic[name]);
			m_FxEffect.transform.parent = m_Beef.transform;
			m_FxEffect.transform.localPosition = new Vector3(0f, -30f, m_Beef.transform.localPosition.z - 1f);
		}
	}

	/// <summary>
	/// Callback from the beef: catch marks it held and silences it, and any other message releases
	/// it and resumes sound. Success also empties the slot, and its StopSound is needed because the
	/// release branch may have just restarted the burning sound.
	/// </summary>
	public void Moving(string str)
	{
		if (str.Equals("catch"))
		{
			m_bCatch = true;
			StopSound();
		}
		else
		{
			m_bCatch = false;
			ResumeSound();
		}
		if (str.Equals("success"))
		{
			StopSound();
			m_Time = 0f;
			m_CurMotion = BEEF_MOTION.NONE;
			m_Collider.enabled = true;
			m_MachineInfo.Clear();
			UnityEngine.Object.Destroy(m_Beef);
			m_Beef = null;
		}
	}

	/// <summary>
	/// Linear search of the machine's outputs; returns null when item is not among them.
	/// </summary>
	private StuffInfo GetStuffInfo(StuffItems item)
	{
		for (int i = 0; i < m_MachineInfo.Output.Count; i++)
		{
			if (m_MachineInfo.Output[i].ID == item)
			{
				return m_MachineInfo.Output[i];
			}
		}
		return null;
	}

	private void SetBeefMotion(BEEF_MOTION motion)
	{
		// Setup pose and skin are reapplied on every change; the skin name is beef plus the input
		// stuff's Image.
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		m_Ani.skeleton.SetSkin("beef" + m_InputStuff.Image);
		switch (m_CurMotion)
		{
		case BEEF_MOTION.BLUE_WAIT:
			// Only BLUE_WAIT resets the timer here; later stages rely on CheckGrillTimer having
			// zeroed m_Time before switching.
			m_Time = 0f;
			PlaySound();
			m_Ani.state.SetAnimation(0, "1_blue_wait", true);
			break;
		case BEEF_MOTION.BLUE_ROTATE:
			StopSound();
			m_Ani.state.SetAnimation(0, "2_blue_rotate", false);
			break;
		case BEEF_MOTION.RARE_WAIT:
			PlaySound();
			m_Ani.state.SetAnimation(0, "3_rare_wait", true);
			break;
		case BEEF_MOTION.RARE_ROTATE:
			StopSound();
			m_Ani.state.SetAnimation(0, "4_rare_rotate", false);
			break;
		case BEEF_MOTION.MEDIUM_WAIT:
			PlaySound();
			m_Ani.state.SetAnimation(0, "5_medium_wait", true);
			break;
		case BEEF_MOTION.MEDIUM_ROTATE:
			StopSound();
			m_Ani.state.SetAnimation(0, "6_medium_rotate", false);
			break;
		case BEEF_MOTION.WELLDONE_WAIT:
			PlaySound();
			m_Ani.state.SetAnimation(0, "7_welldone_wait", true);
			break;
		// Danger makes no sound call, so the burning sound from the well-done wait keeps playing.
		case BEEF_MOTION.WELLDONE_DANGER:
			m_Ani.state.SetAnimation(0, "8_welldone_danger", true);
			break;
		case BEEF_MOTION.FAIL:
			StopSound();
			m_Ani.state.SetAnimation(0, "9_fail", true);
			break;
		}
	}

	/// <summary>
	/// No new sound starts while the beef is held.
	/// </summary>
	private void PlaySound()
	{
		if (!m_bCatch)
		{
			m_Sound = Sound.Play(SND.STEAK_BURNING_SND);
		}
	}

	private void StopSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}

	public void PauseSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Pause();
		}
	}

	/// <summary>
	/// Resumes a paused sound; if none exists, restarts the burning sound only in wait stages.
	/// </summary>
	public void ResumeSound()
	{
		if ((bool)m_Sound)
		{
			m_Sound.Resume();
			return;
		}
		switch (m_CurMotion)
		{
		case BEEF_MOTION.BLUE_WAIT:
		case BEEF_MOTION.RARE_WAIT:
		case BEEF_MOTION.MEDIUM_WAIT:
		case BEEF_MOTION.WELLDONE_WAIT:
			PlaySound();
			break;
		}
	}

	/// <summary>
	/// When a rotate stage's one-shot animation ends, the beef's Stuff becomes S_3002, S_3003 or
	/// S_3004 and the next wait stage begins; other motions are ignored here.
	/// </summary>
	private void EndBeefMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case BEEF_MOTION.BLUE_ROTATE:
			m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3002));
			SetBeefMotion(BEEF_MOTION.RARE_WAIT);
			break;
		case BEEF_MOTION.RARE_ROTATE:
			m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3003));
			SetBeefMotion(BEEF_MOTION.MEDIUM_WAIT);
			break;
		case BEEF_MOTION.MEDIUM_ROTATE:
			m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_3004));
			SetBeefMotion(BEEF_MOTION.WELLDONE_WAIT);
			break;
		}
	}

	/// <summary>
	/// Places raw beef only on an empty slot whose machine makes the input; returns false when
	/// occupied or when Making fails.
	/// </summary>
	public bool Collision(string name)
	{
		if (m_Beef == null)
		{
			m_MachineInfo.AddStuff(m_InputStuff);
			int BurnTime = 0;
			if (!m_MachineInfo.Making(out BurnTime))
			{
				return false;
			}
			m_BurnTime = BurnTime;
			CreateBeef();
			// Undoes the enlarged scale set by Selected.
			base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			return true;
		}
		return false;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		// Only objects with S_ in their name are considered; the name is then parsed as a
		// StuffItems member, and Enum.Parse throws if it is not an exact one.
		if (!col.name.Contains("S_"))
		{
			return;
		}
		Stuff component = col.GetComponent<Stuff>();
		if (component.m_Type != STUFF_TYPE.SPINE)
		{
			if (m_Beef == null)
			{
				m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
				if (m_MachineInfo.IsAddStuff(m_SelectItem))
				{
					GameManager.Instance.TriggerEnter(col.gameObject, base.gameObject);
				}
			}
		}
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(base.gameObject);
	}

	private void OnTriggerStay2D(Collider2D col)
	{
		// Repeats the enter check each frame unless GameManager already records this slot as the
		// collision target, so an item already overlapping is picked up once the slot is free.
		if (!(GameManager.Instance.m_CollisionObj == base.gameObject))
		{
			OnTriggerEnter2D(col);
		}
	}

	/// <summary>
	/// Enlarges an empty slot to 110 percent; UnSelected restores full size in every case.
	/// </summary>
	private void Selected()
	{
		if (m_Beef == null)
		{
			base.gameObject.transform.localScale = new Vector3(1.1f, 1.1f, 1f);
		}
	}

	private void UnSelected()
	{
		base.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}
}
