/*
 * Drives the waffle machine as a click-driven state machine. A click in WAIT starts baking, and
 * the start animation leads into PLAY, where Update counts to the make time and then enters
 * DANGER. A click during DANGER plays the end animation, sends two waffles to WaffleManager and
 * resets to WAIT. If the burn time runs out first, the machine smokes in END_WAIT until a click
 * produces a waste item to carry away. Each WAIT clears the same MachineInfo and refills it with
 * S_11025, so the burn time and waste are ready.
 */
using UnityEngine;

public class WaffleMachine : MonoBehaviour
{
	/// <summary>
	/// Completion callbacks advance START to PLAY, END to WAIT and END_START to END_WAIT; every
	/// other change comes from the timer or a click.
	/// </summary>
	enum WAFFLE_MOTION
	{
		NONE,
		WAIT,
		START,
		PLAY,
		DANGER,
		END_START,
		END_WAIT,
		END,
	};

	MachineInfo m_MachineInfo;
	Spine.Unity.SkeletonAnimation m_Ani;
	WAFFLE_MOTION m_CurMotion;

	byte[] _maketime;
	int m_MakeTime {
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt (value); }
	}

	/// <summary>
	/// Seconds allowed in DANGER before burning, taken from the out value of Making in WAIT.
	/// </summary>
	byte[] _burntime;
	int m_BurnTime {
		get { return MemEnc.GetInt(_burntime); }
		set { _burntime = MemEnc.SetInt (value); }
	}

	/// <summary>
	/// One counter serves both PLAY and DANGER; it is zeroed at each hand-over so DANGER counts
	/// from zero.
	/// </summary>
	byte[] _time;
	float m_Time {
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat (value); }
	}

	StuffInfo m_InputStuff;
	GameObject m_WasteStuff;
	GameObject m_ClearMotionObj;
	GameObject m_FxEffect_1 = null;
	GameObject m_FxEffect_2 = null;
	GameObject m_EffectPrefab;

	void Update ()
	{
		if ( GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true) return;

		CheckWaffleMachineTimer ();
	}

	void CheckWaffleMachineTimer()
	{
		switch(m_CurMotion)
		{
		case WAFFLE_MOTION.PLAY : 
			{
				m_Time += Time.deltaTime;
				if (m_Time >= m_MakeTime) {
					m_Time = 0;
					SetWaffleMachineMotion (WAFFLE_MOTION.DANGER);
				}
				break;
			}
		case WAFFLE_MOTION.DANGER : 
			{
				// While either of these two items is in the used-item list, the burn timer does
				// not advance, so the waffle never burns.
				if (GameExtern.Instance.m_UseItemList.Contains (InGameItems.IT_0031) == false	&&
					GameExtern.Instance.m_UseItemList.Contains (InGameItems.ITI_0031) == false) {
					m_Time += Time.deltaTime;
					if (m_Time >= m_BurnTime) {
						m_Time = 0;
						SetWaffleMachineMotion (WAFFLE_MOTION.END_START);
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Must run before the first Update or click. The clear-marker object starts hidden and is
	/// shown only while a waste item is being taken.
	/// </summary>
	public void InitWaffleMachine(MachineInfo info)
	{
		m_MachineInfo = info;
		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.skeleton.SetSkin (info.OperationLv.ToString ());
		m_Ani.state.Complete += EndWaffleMachineMotion;

		m_InputStuff = GameExtern.InputSutff (StuffItems.S_11025);
		m_Time = 0;
		m_MakeTime = info.OperationTime;
		gameObject.name = info.ID.ToString();
		gameObject.transform.position = new Vector3 (720, -24, -140);
		GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), "WaffleMachine_Clear");
		m_ClearMotionObj = (GameObject)Instantiate (origin);
		m_ClearMotionObj.transform.position = new Vector3 (720, -56, -145);
		m_ClearMotionObj.GetComponent<MeshRenderer> ().enabled = false;
		MyAssetBundle.ChangeShader (gameObject);
		SetWaffleMachineMotion(WAFFLE_MOTION.WAIT);

		// Smoke prefab used by CreateFxEffect; it is loaded after entering WAIT, which does not
		// use it.
		m_EffectPrefab = Resources.Load ("Prefabs/Effect/NewBlackSteam") as GameObject;

	}

	/// <summary>
	/// WAIT clears MachineInfo, adds one S_11025 and calls Making, whose out value becomes the burn
	/// time. END_START starts the smoke, which remains until CreateWasteStuff removes it.
	/// </summary>
	void SetWaffleMachineMotion(WAFFLE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose ();
		m_CurMotion = motion;
		m_Ani.state.ClearTrack (0);

		switch(m_CurMotion)
		{
		case WAFFLE_MOTION.WAIT : 
			{
				m_Time = 0;
				m_ClearMotionObj.GetComponent<MeshRenderer> ().enabled = false;
				m_MachineInfo.Clear ();
				int burn_time = 0;
				m_MachineInfo.AddStuff (m_InputStuff);
				m_MachineInfo.Making (out burn_time);
				m_BurnTime = burn_time;
				m_Ani.state.SetAnimation (0, "0_wait", false);
				break;
			}
		case WAFFLE_MOTION.START : 
			{
				Sound.Play (SND.ICECREAM_WAFFLE_SND);
				m_Ani.state.SetAnimation (0, "1_start", false);
				break;
			}
		case WAFFLE_MOTION.PLAY : 
			{
				m_Ani.state.SetAnimation (0, "2_play", true);
				break;
			}
		case WAFFLE_MOTION.DANGER : 
			{
				Sound.Play (SND.ICECREAM_ALARM_SND);
				m_Ani.state.SetAnimation (0, "3_danger", true);
				break;
			}
		case WAFFLE_MOTION.END : 
			{
				m_Ani.state.SetAnimation (0, "4_end", false);
				break;
			}
		case WAFFLE_MOTION.END_START : 
			{
				CreateFxEffect();
				m_Ani.state.SetAnimation (0, "5_end_start", false);		
				break;
			}
		case WAFFLE_MOTION.END_WAIT : 
			{
				m_Ani.state.SetAnimation (0, "5_end_wait", true);			
				break;
			}
		};
	}
	void EndWaffleMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case WAFFLE_MOTION.START : 
			{
				SetWaffleMachineMotion (WAFFLE_MOTION.PLAY);
				break;
			}
		case WAFFLE_MOTION.END : 
			{
				AddWaffleToHolder ();
				SetWaffleMachineMotion (WAFFLE_MOTION.WAIT);
				break;
			}
		case WAFFLE_MOTION.END_START : 
			{
				SetWaffleMachineMotion(WAFFLE_MOTION.END_WAIT);
				break;
			}
		};
	}

	/// <summary>
	/// Ignored unless TutorialManager allows pressing this object's name. Clicks in START, PLAY,
	/// END and END_START do nothing.
	/// </summary>
	public void ClickWaffleMachine()
	{
		if (TutorialManager.Instance.IsButtonDown (gameObject.name) == false)
			return;

		switch(m_CurMotion)
		{
		case WAFFLE_MOTION.WAIT : 
			{
				SetWaffleMachineMotion(WAFFLE_MOTION.START);
				break;
			}
		case WAFFLE_MOTION.DANGER : 
			{
				SetWaffleMachineMotion(WAFFLE_MOTION.END);
				break;
			}
		case WAFFLE_MOTION.END_WAIT : 
			{
				// Each click in END_WAIT spawns a waste item and shows the marker; the machine
				// stays in END_WAIT until the waste callback reports success.
				CreateWasteStuff ();
				m_ClearMotionObj.GetComponent<MeshRenderer> ().enabled = true;
				break;
			}
		};
	}

	void AddWaffleToHolder()
	{
		WaffleManager.Instance.AddWaffle (2);
	}

	/// <summary>
	/// Refills MachineInfo and calls Making again so that Waste holds the burnt result, discarding
	/// the out value. The item is created under the pointer and handed to GameManager as the
	/// selected object.
	/// </summary>
	void CreateWasteStuff()
	{
		GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), StuffItems.S_11027.ToString());
		m_WasteStuff = (GameObject)Instantiate (origin);
		m_WasteStuff.name = StuffItems.S_11027.ToString();

		int temp = 0;
		m_MachineInfo.AddStuff (GameExtern.InputSutff (StuffItems.S_11025));
		m_MachineInfo.Making (out temp);
		StuffInfo stuffInfo = m_MachineInfo.Waste;

		Stuff stuff = m_WasteStuff.AddComponent<Stuff> ();
		Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		stuff.InitStuffWithImageName(stuffInfo, mousePos, "S_11027_on", "S_11027_on");
		MyCallBack cb = m_WasteStuff.AddComponent<MyCallBack>();
		cb.SetCallBack (DeleteWasteStuff);
		GameManager.Instance.SelectObject (m_WasteStuff);

		DestroyFxEffect ();
	}

	/// <summary>
	/// "success" returns the machine to WAIT, and "fail" brings back the smoke that
	/// CreateWasteStuff removed; any result hides the marker.
	/// </summary>
	void DeleteWasteStuff(string str)
	{
		if (str.Equals ("success")) {
			SetWaffleMachineMotion (WAFFLE_MOTION.WAIT);
		}
		if (str.Equals ("fail")) {
			CreateFxEffect ();
		}
		
		m_ClearMotionObj.GetComponent<MeshRenderer> ().enabled = false;
	}
		

	/// <summary>
	/// Two smoke effects are parented to the machine at fixed local x offsets, with z set to the
	/// machine's local z minus 1. Each call overwrites both fields, so DestroyFxEffect reaches only
	/// the latest pair.
	/// </summary>
	void CreateFxEffect(){
		
		m_FxEffect_1 = Instantiate(m_EffectPrefab);
		m_FxEffect_1.transform.parent = this.gameObject.transform;
		m_FxEffect_1.transform.localPosition = new Vector3 (-46.0f, 30.0f, this.gameObject.transform.localPosition.z - 1);
		m_FxEffect_2 = Instantiate(m_EffectPrefab);
		m_FxEffect_2.transform.parent = this.gameObject.transform;

		m_FxEffect_2.transform.localPosition = new Vector3 (87.0f, 30.0f, this.gameObject.transform.localPosition.z - 1);
	}

	void DestroyFxEffect(){

		Destroy (m_FxEffect_1);
		Destroy (m_FxEffect_2);
	}
}
