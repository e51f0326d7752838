/// <summary>
/// Runs a ball-draw animation for the powerball manager: one Spine skeleton plays one-shot machine
/// animations in the chain IN, START, BALL_1 to BALL_4, then OUT, and each step is started by the
/// Complete handler, which reads the stored current motion. A second skeleton, the ball box, plays
/// IN then WAIT and adds a cover sprite in between. During each ball motion a ball showing the
/// manager's winning number for that index is spawned and tweened into a row. At OUT the box
/// leaves, the balls and cover are destroyed, and the manager is asked to delete the machine. Init
/// must run first because it hooks both Complete handlers.
/// </summary>
public class PowerBallMachine : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// The Complete handler switches on this value to choose the next machine step, so it is stored
	/// before the animation starts.
	/// </summary>
	private POWERBALL_MACHINE_MOTION m_MachineCurMotion;

	private Spine.Unity.SkeletonAnimation m_MachineAni;

	private BALLBOX_MOTION m_BoxCurMotion;

	private Spine.Unity.SkeletonAnimation m_BoxAni;

	private UnityEngine.GameObject m_BallBox;

	private UnityEngine.GameObject m_BallBoxCover;

	private Sound m_MachineBgm;

	/// <summary>
	/// Balls spawned so far; its count is the index of the next ball, which sets its winning-number
	/// lookup, target slot and tween length.
	/// </summary>
	private System.Collections.Generic.List<UnityEngine.GameObject> m_ShowBallList;

	public PowerBallMachine()
	{
		this.m_ShowBallList = new System.Collections.Generic.List<UnityEngine.GameObject>();
	}

	public void Init(UnityEngine.GameObject parent)
	{
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		gameObject.transform.localPosition = new UnityEngine.Vector3(-622f, -543f, 0f);
		m_MachineAni = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// The handler is attached before the first motion is set so that the end of IN can chain
		// to START.
		m_MachineAni.state.Complete += EndPowerBallMachineMotion;
		SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.IN);
		CreateBallBox();
	}

	private void SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION motion)
	{
		// Resetting to the setup pose stops bones keyed by the previous animation from carrying
		// over into the next one.
		m_MachineAni.skeleton.SetToSetupPose();
		m_MachineCurMotion = motion;
		// Every machine animation plays at triple speed, set again on each call.
		m_MachineAni.timeScale = 3f;
		switch (m_MachineCurMotion)
		{
		case POWERBALL_MACHINE_MOTION.IN:
			m_MachineAni.state.SetAnimation(0, "0_in", false);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_3:
			PlaySoundRolling();
			// Invoke runs on game time, so the ball appears one second after this call, not tied
			// to the animation's timeScale.
			Invoke("CreateShowBall", 1f);
			m_MachineAni.state.SetAnimation(0, "2_ball_3", false);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_4:
			PlaySoundRolling();
			Invoke("CreateShowBall", 1f);
			m_MachineAni.state.SetAnimation(0, "2_ball_4", false);
			break;
		case POWERBALL_MACHINE_MOTION.OUT:
			m_MachineAni.state.SetAnimation(0, "3_out", false);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_1:
			PlaySoundRolling();
			Invoke("CreateShowBall", 1f);
			m_MachineAni.state.SetAnimation(0, "2_ball_1", false);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_2:
			PlaySoundRolling();
			Invoke("CreateShowBall", 1f);
			m_MachineAni.state.SetAnimation(0, "2_ball_2", false);
			break;
		case POWERBALL_MACHINE_MOTION.START:
			PlaySoundMachine();
			m_MachineAni.state.SetAnimation(0, "1_start", false);
			break;
		}
	}

	private void EndPowerBallMachineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_MachineCurMotion)
		{
		case POWERBALL_MACHINE_MOTION.IN:
			SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.START);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_2:
			SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_3);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_3:
			SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_4);
			break;
		case POWERBALL_MACHINE_MOTION.BALL_4:
			// After the fourth ball: the MC enters, OUT is scheduled one second later through
			// CheckPowerBallResult, and the machine loop sound is stopped.
			PowerBallManager.Instance.SetMcMotion(MC_MOTION.IN);
			Invoke("CheckPowerBallResult", 1f);
			StopSoundMachine();
			break;
		case POWERBALL_MACHINE_MOTION.OUT:
			// The box exit runs first because it also destroys the cover and shown balls; only
			// then is the machine deleted through the manager.
			SetBallBoxMotion(BALLBOX_MOTION.OUT);
			PowerBallManager.Instance.DeleteBallMachine();
			break;
		case POWERBALL_MACHINE_MOTION.BALL_1:
			SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_2);
			break;
		case POWERBALL_MACHINE_MOTION.START:
			SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.BALL_1);
			break;
		}
	}

	private void PlaySoundRolling()
	{
		Sound sound = Sound.Play(SND.LUCKYBALL_ROLLING_SND, false, false);
		// A Unity object converts to false when it is null or destroyed, so speed is only set on a
		// sound that was actually returned.
		if ((bool)(UnityEngine.Object)sound)
		{
			sound.Speed(1.2f);
		}
	}

	private void PlaySoundMachine()
	{
		// The handle is kept so StopSoundMachine can stop this sound after the fourth ball.
		m_MachineBgm = Sound.Play(SND.LUCKYBALL_MACHINE_SND, false, false);
	}

	private void StopSoundMachine()
	{
		if ((bool)(UnityEngine.Object)m_MachineBgm)
		{
			m_MachineBgm.Stop();
		}
	}

	private void CheckPowerBallResult()
	{
		SetPowerBallMachineMotion(POWERBALL_MACHINE_MOTION.OUT);
	}

	private void CreateBallBox()
	{
		UnityEngine.GameObject prefab = MyAssetBundle.LoadPrefab("powerball", "BallBox");
		m_BallBox = (UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject);
		MyAssetBundle.ChangeShader(m_BallBox);
		m_BallBox.transform.parent = gameObject.transform.parent;
		m_BallBox.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		m_BallBox.transform.localPosition = new UnityEngine.Vector3(341.8f, -415.8f, 0f);
		m_BoxAni = m_BallBox.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_BoxAni.state.Complete += EndBallBoxMotion;
		SetBallBoxMotion(BALLBOX_MOTION.IN);
	}

	private void DeleteBallBox()
	{
		UnityEngine.Object.Destroy(m_BallBox);
	}

	public void SetBallBoxMotion(BALLBOX_MOTION motion)
	{
		m_BoxAni.skeleton.SetToSetupPose();
		m_BoxCurMotion = motion;
		switch (m_BoxCurMotion)
		{
		case BALLBOX_MOTION.IN:
			m_BoxAni.state.SetAnimation(0, "0_in", false);
			break;
		case BALLBOX_MOTION.OUT:
			// The cover and all shown balls are removed before the box's exit animation starts.
			DeleteBallBoxCover();
			m_BoxAni.state.SetAnimation(0, "2_out", false);
			break;
		case BALLBOX_MOTION.WAIT:
			m_BoxAni.state.SetAnimation(0, "1_wait", false);
			break;
		}
	}

	private void EndBallBoxMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_BoxCurMotion)
		{
		case BALLBOX_MOTION.IN:
			// The cover is created only once the box intro completes; WAIT has no follow-up, so
			// the box holds its last pose until OUT is set.
			CreateBallBoxCover();
			SetBallBoxMotion(BALLBOX_MOTION.WAIT);
			break;
		case BALLBOX_MOTION.WAIT:
			break;
		case BALLBOX_MOTION.OUT:
			// The box object itself is destroyed only after its exit animation completes.
			DeleteBallBox();
			break;
		}
	}

	private void CreateBallBoxCover()
	{
		UnityEngine.GameObject prefab = MyAssetBundle.LoadPrefab("powerball", "BallBox_Cover");
		m_BallBoxCover = (UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject);
		MyAssetBundle.ChangeShader(m_BallBoxCover);
		m_BallBoxCover.transform.parent = gameObject.transform.parent;
		m_BallBoxCover.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		m_BallBoxCover.transform.localPosition = new UnityEngine.Vector3(450.68f, -394.1f, 0f);
	}

	private void DeleteBallBoxCover()
	{
		DeleteShowBall();
		UnityEngine.Object.Destroy(m_BallBoxCover);
	}

	private void CreateShowBall()
	{
		// Example: the first ball has count 0, so it uses winning number index 0, lands at x 40
		// and takes 0.5 s; the fourth has count 3, so it lands at x 520 in 0.2 s.
		int count = m_ShowBallList.Count;
		UnityEngine.GameObject prefab = MyAssetBundle.LoadPrefab("powerball", "Ball");
		UnityEngine.GameObject item = UnityEngine.Object.Instantiate(prefab) as UnityEngine.GameObject;
		MyAssetBundle.ChangeShader(item);
		item.transform.parent = gameObject.transform.parent;
		item.transform.localScale = new UnityEngine.Vector3(1f, 1f, 1f);
		item.transform.localPosition = new UnityEngine.Vector3(828f, -390f, 0f);
		tk2dSprite component = item.GetComponent<tk2dSprite>();
		int winnigNumber = PowerBallManager.Instance.GetWinnigNumber(count);
		component.SetSprite("ball_" + winnigNumber);
		TweenPosition tweenPosition = item.AddComponent<TweenPosition>();
		tweenPosition.from = item.transform.localPosition;
		tweenPosition.to = new UnityEngine.Vector3(40 + count * 160, -421f, 0f);
		tweenPosition.duration = 0.5f - (float)count * 0.1f;
		tweenPosition.style = UITweener.Style.Once;
		tweenPosition.method = UITweener.Method.Linear;
		TweenRotation tweenRotation = item.AddComponent<TweenRotation>();
		// A random start angle keeps the balls from spinning in step; each full turn takes 0.2 s
		// and loops.
		tweenRotation.from = new UnityEngine.Vector3(0f, 0f, UnityEngine.Random.Range(0, 360));
		tweenRotation.to = new UnityEngine.Vector3(0f, 0f, -360f);
		tweenRotation.style = UITweener.Style.Loop;
		tweenRotation.duration = 0.2f;
		// The rotation component is removed when the position tween ends, so each ball stops
		// spinning where it lands.
		UnityEngine.Object.Destroy(tweenRotation, tweenPosition.duration);
		m_ShowBallList.Add(item);
	}

	private void DeleteShowBall()
	{
		for (int i = 0; i < m_ShowBallList.Count; i++)
		{
			UnityEngine.Object.Destroy(m_ShowBallList[i]);
		}
		// Clearing the list resets the count, so a later draw starts again at index 0.
		m_ShowBallList.Clear();
	}
}
