/*
 * Runs a rice cooker whose Spine animation moves through wait, start, play and end motions; when
 * the end motion finishes, empty basket slots are filled with rice objects built from the
 * machine's first output. InitCooker must run first: it wires the animation's Complete event to
 * EndCookerMotion and stocks the basket at once through PreparedRice. ClickCookerMachine starts a
 * cycle only from WAIT, and Update's timer moves PLAY to COMPLETE after the operation time. The
 * player drags the last rice out of the basket, and DeleteRice receives the drag result through a
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class Cooker : MonoBehaviour
{
	private enum COOKER_MOTION
	{
		NONE,
		WAIT,
		START,
		PLAY,
		COMPLETE
	}

	private MachineInfo m_MachineInfo;

	private Spine.Unity.SkeletonAnimation m_Ani;

	/// <summary>
	/// Written only in SetCookerMotion; EndCookerMotion and CheckCookerTimer branch on it.
	/// </summary>
	private COOKER_MOTION m_CurMotion;

	/// <summary>
	/// Both timers are kept as byte arrays, read and written only through MemEnc by the properties
	/// below.
	/// </summary>
	private byte[] _maketime;

	private byte[] _time;

	private GameObject m_GoodsPrefab;

	private StuffInfo m_InputStuff;

	/// <summary>
	/// Rice objects in slot order; the last element is the one handed out by a basket click and the
	/// one DeleteRice acts on.
	/// </summary>
	private List<GameObject> m_Rice = new List<GameObject>();

	/// <summary>
	/// Slot positions filled by SetRicePos; the rice at m_Rice[i] sits at m_RicePos[i].
	/// </summary>
	private List<Vector3> m_RicePos = new List<Vector3>();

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

	private void Update()
	{
		// A paused or ended game freezes both the cook timer and basket clicks.
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) return;
		CheckCookerTimer();
		if (Input.GetMouseButtonDown(0) && GameManager.Instance.m_SelectObj == null)
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// A zero-direction raycast only tests which collider lies under the clicked world
			// point.
			RaycastHit2D raycastHit2D = Physics2D.Raycast(pos, Vector2.zero);
			if ((bool)raycastHit2D.collider && raycastHit2D.collider.gameObject.name.Equals("RiceBasket") && m_Rice.Count > 0)
			{
				// Always hands out the newest rice; x and y follow the cursor, and z keeps the
				// slot depth so the layering does not change.
				int index = m_Rice.Count - 1;
				Stuff component = m_Rice[index].GetComponent<Stuff>();
				Vector3 vector = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				Vector3 position = m_Rice[index].transform.position;
				position.x = vector.x;
				position.y = vector.y;
				m_Rice[index].transform.position = position;
				GameManager.Instance.SelectObject(m_Rice[index]);
			}
		}
	}

	public void InitCooker(MachineInfo info)
	{
		m_MachineInfo = info;
		// Positions must exist before PreparedRice creates rice at m_RicePos[i].
		SetRicePos(m_MachineInfo.SlotCount);
		m_Ani = base.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(info.OperationLv.ToString());
		m_Ani.state.Complete += EndCookerMotion;
		m_Time = 0f;
		m_MakeTime = info.OperationTime;
		base.gameObject.name = info.ID.ToString();
		base.gameObject.transform.position = new Vector3(-246f, -487f, -100f);
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_4001);
		MyAssetBundle.ChangeShader(base.gameObject);
		SetCookerMotion(COOKER_MOTION.WAIT);
		// Loaded before PreparedRice, which instantiates this prefab.
		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_4002");
		PreparedRice();
	}

	private void SetCookerMotion(COOKER_MOTION motion)
	{
		// Resets bones so nothing from the previous animation carries over.
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch (m_CurMotion)
		{
		case COOKER_MOTION.WAIT:
			m_Time = 0f;
			// Clears the machine; ClickCookerMachine adds the input again before making.
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation(0, "1_wait", false);
			break;
		case COOKER_MOTION.START:
			Sound.Play(SND.RICE_MACHINE_START_SND);
			m_Ani.state.SetAnimation(0, "2_start", false);
			break;
		case COOKER_MOTION.PLAY:
			// Only play loops; its end comes from CheckCookerTimer, not from an animation event.
			m_Ani.state.SetAnimation(0, "3_play", true);
			break;
		case COOKER_MOTION.COMPLETE:
			m_Ani.state.SetAnimation(0, "4_end", false);
			break;
		}
	}

	/// <summary>
	/// Spine calls this on every completion, including each loop of play; only START (to PLAY) and
	/// COMPLETE (to filling the basket) cause a step.
	/// </summary>
	private void EndCookerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
		case COOKER_MOTION.START:
			SetCookerMotion(COOKER_MOTION.PLAY);
			break;
		case COOKER_MOTION.COMPLETE:
			CreateRice();
			break;
		}
	}

	private void CheckCookerTimer()
	{
		if (m_CurMotion == COOKER_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			// Example: with OperationTime 10, PLAY lasts until the summed deltaTime reaches 10
			// seconds.
			if (m_Time >= (float)m_MakeTime)
			{
				m_Time = 0f;
				SetCookerMotion(COOKER_MOTION.COMPLETE);
			}
		}
	}

	public void ClickCookerMachine()
	{
		// Acts only when the tutorial allows this machine's name, which is its ID, and the cooker
		// is idle, so clicks during a cycle do nothing.
		if (TutorialManager.Instance.IsButtonDown(base.gameObject.name) && m_CurMotion == COOKER_MOTION.WAIT)
		{
			int time = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			// The returned time is discarded; cooking length comes from m_MakeTime.
			m_MachineInfo.Making(out time);
			SetCookerMotion(COOKER_MOTION.START);
		}
	}

	/// <summary>
	/// Only slot counts 3, 4 and 5 get positions; each larger count keeps the smaller one's
	/// positions and adds one with a more negative z.
	/// </summary>
	private void SetRicePos(int slot)
	{
		switch (slot)
		{
		case 3:
			m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
			m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
			m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
			break;
		case 4:
			m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
			m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
			m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
			m_RicePos.Add(new Vector3(-3.743088f, -448.653f, -120f));
			break;
		case 5:
			m_RicePos.Add(new Vector3(-1.183014f, -399.0138f, -100f));
			m_RicePos.Add(new Vector3(-51.09462f, -433.3798f, -110f));
			m_RicePos.Add(new Vector3(48.41458f, -435.4463f, -110f));
			m_RicePos.Add(new Vector3(-3.743088f, -448.653f, -120f));
			m_RicePos.Add(new Vector3(12.39941f, -463.4033f, -130f));
			break;
		}
	}

	private void CreateRice()
	{
		// While a rice object (a name containing S_4002) is held, filling retries by name every
		// 0.1 seconds, so the held rice stays the last list element.
		if (GameManager.Instance.m_SelectObj != null && GameManager.Instance.m_SelectObj.name.Contains("S_4002"))
		{
			Invoke("CreateRice", 0.1f);
			return;
		}
		// Fills only the empty slots: with SlotCount 5 and 2 rice left, indices 2, 3 and 4 are
		// created with images rice_3 to rice_5.
		for (int i = m_Rice.Count; i < m_MachineInfo.SlotCount; i++)
		{
			StuffInfo stuffInfo = m_MachineInfo.Output[0];
			string searchString = stuffInfo.ID.ToString();
			GameObject gameObject = Object.Instantiate(m_GoodsPrefab);
			MyAssetBundle.ChangeShader(gameObject);
			MyCallBack myCallBack = gameObject.AddComponent<MyCallBack>();
			myCallBack.SetCallBack(DeleteRice);
			BoxCollider2D component = gameObject.GetComponent<BoxCollider2D>();
			// Rice starts with its collider off, and DeleteRice turns it off again after a failed
			// drop.
			component.enabled = false;
			Stuff stuff = gameObject.AddComponent<Stuff>();
			string imageName = $"{stuffInfo.ID}{stuffInfo.Image}_{"on"}";
			string realImageName = "rice_" + (i + 1);
			stuff.InitStuffWithImageName(stuffInfo, m_RicePos[i], imageName, realImageName);
			m_Rice.Add(gameObject);
		}
		// Returning to WAIT lets the next click start another batch.
		SetCookerMotion(COOKER_MOTION.WAIT);
	}

	/// <summary>
	/// Success removes the last rice from the list; any other result puts it back at its slot and
	/// disables its collider.
	/// </summary>
	private void DeleteRice(string str)
	{
		if (m_Rice == null) return;
		int index = m_Rice.Count - 1;
		if (str.Equals("success"))
		{
			m_Rice.RemoveAt(index);
		}
		else
		{
			m_Rice[index].transform.position = m_RicePos[index];
			BoxCollider2D component = m_Rice[index].GetComponent<BoxCollider2D>();
			if ((bool)component)
			{
				component.enabled = false;
			}
		}
	}

	/// <summary>
	/// Stocks the basket at start with the same clear, add and make steps as a click, then creates
	/// rice directly without any animation.
	/// </summary>
	private void PreparedRice()
	{
		m_MachineInfo.Clear();
		int time = 0;
		m_MachineInfo.AddStuff(m_InputStuff);
		m_MachineInfo.Making(out time);
		CreateRice();
	}
}
