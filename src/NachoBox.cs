/*
 * Drives a nacho machine whose Spine animation steps through wait, ready, start, play and end
 * motions, and keeps up to its slot count of finished nachos in a basket. The open-state
 * initializer fills the basket at once. A click in READY or COMPLETE feeds the machine and plays
 * START, and when that clip completes the looping PLAY begins. Update counts PLAY time up to the
 * operation time and switches to END, and the END completion refills empty slots and returns to
 * READY. Clicking the basket lifts the top nacho for dragging, and its callback either drops it
 * from the list or puts it back.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;

public class NachoBox : MonoBehaviour
{
	/// <summary>
	/// Motion states; m_CurMotion decides what each animation completion and timer tick does.
	/// </summary>
	enum NACHOBOX_MOTION
	{
		NONE  = 0,
		WAIT = 1,
		READY,
		START,
		PLAY,
		END,
		COMPLETE,
	};
	
	private MachineInfo m_MachineInfo;
	private SkeletonAnimation m_Ani;
	private NACHOBOX_MOTION m_CurMotion;
	/// <summary>
	/// Whole seconds of PLAY needed before END, stored as bytes through MemEnc.
	/// </summary>
	private int m_MakeTime
	{
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt(value); }
	}
	byte[] _maketime;
	/// <summary>
	/// Seconds spent in PLAY so far.
	/// </summary>
	private float m_Time
	{
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat(value); }
	}
	byte[] _time;

	/// <summary>
	/// Fixed world positions for up to three slots; SetNachoPos copies the first SlotCount of them.
	/// </summary>
	private Vector3[] m_NachoPosition = new Vector3[3] {
		new Vector3(687.4642f, -203.4668f, -150.0f),
		new Vector3(741.6582f, -230.2769f, -151.0f),
		new Vector3(762.7266f, -252.7807f, -152.0f),
	};
	/// <summary>
	/// Nachos now in the basket; the last entry is the one a click takes and the one DeleteNacho
	/// acts on.
	/// </summary>
	private List<GameObject> m_Nacho = new List<GameObject>();
	private List<Vector3> m_NachoPos = new List<Vector3>();
	
	private GameObject m_GoodsPrefab = null;
	private StuffInfo m_InputStuff = null;
	private bool m_Open = false;
	
	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		CheckNachoBoxTimer();

		{
			// Only a fresh press with nothing already selected can pick up a nacho.
			if(Input.GetMouseButtonDown(0) && GameManager.Instance.m_SelectObj == (GameObject)null)
			{
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition); //스크린좌표를 게임월드좌표로 바꿈
				RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);
				
				if (hit.collider != null && (hit.collider.gameObject).name.Equals("NachoBasket") && m_Nacho.Count > 0)
				{
					// Takes the most recently added nacho, moves it under the cursor in x and y
					// while keeping its z, then makes it the selected object.
					int _count = m_Nacho.Count-1;
					Stuff pStuff = m_Nacho[_count].GetComponent<Stuff>(); //재료
					Vector3 mousePos2 = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					Vector3 pos = m_Nacho[_count].transform.position;
					pos.x = mousePos2.x; 
					pos.y = mousePos2.y;
					m_Nacho[_count].transform.position = pos;
					GameManager.Instance.SelectObject(m_Nacho[_count]);
				}
			}
		}	
	}


	/// <summary>
	/// Closed setup: no machine info, skin "nacho_1", and WAIT with level-1 clips; clicks are
	/// ignored while m_Open is false.
	/// </summary>
	public void InitNachoBox()
	{
		m_Open = false;
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.skeleton.SetSkin("nacho_1");
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteCookerMotion);
	
		gameObject.name = "M_8003";
		gameObject.transform.position = new Vector3(658, -16, -140);
		MyAssetBundle.ChangeShader(gameObject);
		SetNachoBoxMotion(NACHOBOX_MOTION.WAIT);
	}

	/// <summary>
	/// Open setup. The order matters because SetNachoBoxMotion reads m_Open and m_MachineInfo, and
	/// PreparedNacho needs the prefab and input stuff already loaded.
	/// </summary>
	public void InitNachoBox(MachineInfo info)
	{
		m_Open = true;
		m_MachineInfo = info;
		SetNachoPos(m_MachineInfo.SlotCount);

		int priceLv = ModelManager.Instance.GetItemData().GetPriceLv("S_8014");
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// The skin follows the price level of S_8014, e.g. level 2 gives "nacho_2".
		m_Ani.skeleton.SetSkin("nacho_"+priceLv);
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteCookerMotion); //콜백생성

		m_Time = 0;
		m_MakeTime = info.OperationTime;
		gameObject.name = info.ID.ToString(); //스프라이트이름 설정
		gameObject.transform.position = new Vector3(658, -16, -140);
		m_InputStuff = GameExtern.InputSutff(StuffItems.S_8014); //재료정보

		MyAssetBundle.ChangeShader(gameObject);

		SetNachoBoxMotion(NACHOBOX_MOTION.READY);


		m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "S_8015");

		PreparedNacho();
	}

	/// <summary>
	/// Resets the pose and track 0 before each clip so a new clip does not continue from the old
	/// one. The level suffix is 1 when closed; e.g. OperationLv 3 with START plays "2_start_lv3".
	/// </summary>
	private void SetNachoBoxMotion(NACHOBOX_MOTION motion)
	{
		m_CurMotion = motion;
		int lv = 1;
		if (m_Open)
		{
			lv = m_MachineInfo.OperationLv;
		}
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		switch(m_CurMotion)
		{
		case NACHOBOX_MOTION.WAIT:
			m_Time = 0;
			m_Ani.state.SetAnimation(0, "0_wait_lv"+lv, false);
			break;	
		case NACHOBOX_MOTION.READY:
			// Empties the machine so the next click starts from no inputs.
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation(0, "1_ready_lv"+lv, false);
			break;
		case NACHOBOX_MOTION.START:
			Sound.Play(SND.TACO_NACHO_MACHIN_SND);	
			m_Ani.state.SetAnimation(0, "2_start_lv"+lv, false);
			break;
		case NACHOBOX_MOTION.PLAY:
			m_Ani.state.SetAnimation(0, "3_play_lv"+lv, true);
			break;
		case NACHOBOX_MOTION.END:
			m_Ani.state.SetAnimation(0, "4_end_lv"+lv, true);
			break;	
		// COMPLETE reuses the ready clip and, like READY, accepts a click.
		case NACHOBOX_MOTION.COMPLETE:
			m_Ani.state.SetAnimation(0, "1_ready_lv"+lv, false);
			break;
		}
	}

	/// <summary>
	/// Spine calls this when a clip on the track completes; for the looping END clip that happens
	/// at the end of each loop.
	/// </summary>
	private void CompleteCookerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case NACHOBOX_MOTION.START:
			SetNachoBoxMotion(NACHOBOX_MOTION.PLAY);
			break;
		case NACHOBOX_MOTION.END:
			// A false return means creation was deferred, so COMPLETE is shown until the deferred
			// call sets READY.
			if(!CreateNacho())
				SetNachoBoxMotion(NACHOBOX_MOTION.COMPLETE);
			break;
		}
	}

	private void CheckNachoBoxTimer()
	{
		if (m_CurMotion == NACHOBOX_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			// m_MakeTime is an int, so an operation time of 5 ends PLAY on the first frame m_Time
			// reaches 5.0.
			if(m_Time >= m_MakeTime)
			{
				m_Time = 0;
				SetNachoBoxMotion(NACHOBOX_MOTION.END);
			}
		}
	}

	public void ClickNachoBoxMachine()
	{
		if(m_Open == false)
			return;
		if(!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;
		
		if (m_CurMotion == NACHOBOX_MOTION.READY || m_CurMotion == NACHOBOX_MOTION.COMPLETE)
		{
			// The time from Making is not used; m_MakeTime from the init stays the PLAY length.
			int makeTime = 0;
			m_MachineInfo.AddStuff(m_InputStuff);
			m_MachineInfo.Making(out makeTime);
			SetNachoBoxMotion(NACHOBOX_MOTION.START);
		}
	}
	
	/// <summary>
	/// slot must not exceed three, the length of m_NachoPosition.
	/// </summary>
	private void SetNachoPos(int slot)
	{
		for(int i = 0; i<slot; i++)
		{
			m_NachoPos.Add(m_NachoPosition[i]);
		}
	}

	bool CreateNacho()
	{
		// While a dragged S_8015 object is held, creation retries after 0.1 s instead of changing
		// the basket.
		if(GameManager.Instance.m_SelectObj != (GameObject)null && (GameManager.Instance.m_SelectObj).name.Contains("S_8015"))
		{	
			Invoke("CreateNacho", 0.1f);
			return false;
		}
		Sound.Play(SND.TACO_NACHO_ALARM_SND);

		// Only empty slots are filled: with SlotCount 3 and one nacho left, indices 1 and 2 are
		// created.
		int ii = m_Nacho.Count;
		for (int i=ii; i<m_MachineInfo.SlotCount; i++)
		{
			StuffInfo stuffInfo = m_MachineInfo.Output[0];
			string name = stuffInfo.ID.ToString();
			GameObject pNacho = Instantiate(m_GoodsPrefab) as GameObject; //프리팹을 생성.
			MyAssetBundle.ChangeShader(pNacho);
			MyCallBack c = pNacho.AddComponent<MyCallBack>();
			c.SetCallBack(DeleteNacho);
			BoxCollider2D coll = pNacho.GetComponent<BoxCollider2D>();
			coll.enabled = false;
			
			Stuff pStuff = pNacho.AddComponent<Stuff>();

			int priceLv = ModelManager.Instance.GetItemData().GetPriceLv("S_8014");
			string onImageName = string.Format("{0}{1}_{2}", stuffInfo.ID, stuffInfo.Image, "on");
			// E.g. price level 2 and slot index 1 give "S_8015_2_2".
			string slotImageName = "S_8015_"+priceLv+"_"+(i+1);
			pStuff.InitStuffWithImageName(stuffInfo, m_NachoPos[i], onImageName, slotImageName);
			m_Nacho.Add(pNacho);
		}
		SetNachoBoxMotion(NACHOBOX_MOTION.READY);
		return true;
	}
	/// <summary>
	/// Drag result for a nacho: "success" removes the top entry; any other result returns it to its
	/// slot position with its collider off.
	/// </summary>
	void DeleteNacho(string str)
	{
		if(m_Nacho == null)
		{
			return;
		}
		int _count = m_Nacho.Count-1;
		if(str.Equals("success"))
		{
			m_Nacho.RemoveAt(_count);
		}
		else
		{
			m_Nacho[_count].transform.position = m_NachoPos[_count];
			BoxCollider2D coll = m_Nacho[_count].GetComponent<BoxCollider2D>();
			if(coll != null)
				coll.enabled = false;
		}
	}
	/// <summary>
	/// Runs one production cycle without animation so the basket is full as soon as the open
	/// machine appears.
	/// </summary>
	void PreparedNacho()
	{
		m_MachineInfo.Clear();
		int time = 0;
		m_MachineInfo.AddStuff(m_InputStuff);
		m_MachineInfo.Making(out time);
		CreateNacho();
	}
}
