/*
 * Runs one of up to three sangria cups through WAIT, READY when selected, PLAY once accepted stuff
 * lets the machine start, and COMPLETE. OnTriggerEnter2D passes a stuff object to GameManager only
 * when the machine accepts it. Collision then adds that stuff and starts PLAY when Making
 * succeeds. The end of "2_play" spawns a shaken bowl holding the output and moves to COMPLETE. A
 * "success" callback from that bowl returns the cup to WAIT, which clears the machine info.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

public class SangriaCup : MonoBehaviour 
{
	// VARIABLES
	private enum SANGRIA_CUP_MOTION
	{
		NONE = 0,
		WAIT,
		READY,
		PLAY,
		COMPLETE,

	}
	SANGRIA_CUP_MOTION		m_CurMotion;
	SkeletonAnimation		m_Ani;
	MachineInfo				m_MachineInfo;
	StuffItems				m_SelectItem;
	private byte[] _timescale;
	/// <summary>
	/// Ratio of the operation time to the "2_play" duration, kept through MemEnc.
	/// </summary>
	private float m_TimeScale
	{
		get { return MemEnc.GetFloat(_timescale); }
		set { _timescale = MemEnc.SetFloat(value); }
	}
	private byte[] _oldtimescale;
	private float m_OldTimeScale
	{
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat(value); }
	}

	/// <summary>
	/// Indexed by the idx passed to InitSangriaCup, so valid indices are 0 to 2; the scale array
	/// below uses the same index.
	/// </summary>
	private Vector3[] m_SangriaPos = 
	{
		new Vector3(-691f, -205f, -150f),
		new Vector3(-625f, -112f, -149f),
		new Vector3(-570f, -26f, -148f),
	};

	private Vector3[] m_SangriaScale = 
	{
		new Vector3 (1f, 1f, 1f),
		new Vector3 (0.9f, 0.9f, 1f),
		new Vector3 (0.8f, 0.8f, 1f),
	};

	private Vector3 m_OrgScale = Vector3.zero;

	/// <summary>
	/// Resume restores the value saved here, so Pause must run first.
	/// </summary>
	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}

	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitSangriaCup(int idx, MachineInfo info)
	{
		m_MachineInfo = info;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndSangriaCupMotion;
		gameObject.transform.localPosition = m_SangriaPos[idx];
		gameObject.transform.localScale = m_SangriaScale[idx];
		m_OrgScale = m_SangriaScale[idx];
		gameObject.name = info.ID + "_" + idx;

		int lv = ModelManager.Instance.GetItemData().GetPriceLv ("S_13014");
		m_Ani.skeleton.SetSkin("lv"+lv);

		Spine.Animation anim = m_Ani.Skeleton.Data.FindAnimation("2_play");
		// PLAY uses the reciprocal as its speed, so "2_play" lasts the operation time: a 2-second
		// clip with OperationTime 6 gives 3 here and a time scale of 1/3, stretching it to 6
		// seconds.
		m_TimeScale = info.OperationTime / anim.duration ;

		SetSangriaCupMotion(SANGRIA_CUP_MOTION.WAIT);
		MyAssetBundle.ChangeShader (gameObject);
	}

	private void SetSangriaCupMotion(SANGRIA_CUP_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose ();
	
		m_CurMotion = motion;

		m_Ani.state.ClearTrack(0);
		int lv = ModelManager.Instance.GetItemData().GetPriceLv (m_SelectItem.ToString ()); 

		switch(m_CurMotion)
		{
		case SANGRIA_CUP_MOTION.WAIT:
			{
				m_Ani.timeScale = 1f;

				m_MachineInfo.Clear ();
				m_Ani.state.SetAnimation(0, "1_wait", false);
			}
			break;
		case SANGRIA_CUP_MOTION.READY:
			{
				m_Ani.state.SetAnimation(0, "1_wait", false);
			}
			break;
		case SANGRIA_CUP_MOTION.PLAY:
			{
				m_Ani.timeScale = 1f/m_TimeScale;
				gameObject.transform.localScale = m_OrgScale;
				m_Ani.state.SetAnimation(0, "2_play", false);
				// The drink sound follows one second after play starts, through Unity's Invoke by
				// method name.
				Invoke ("PlaySound", 1f);
			}
			break;
		case SANGRIA_CUP_MOTION.COMPLETE:
			{
				m_Ani.timeScale = 1f;
				m_Ani.state.SetAnimation(0, "3_end", false);
            }
			break;
		}
	}

	private void PlaySound()
	{
		Sound.Play (SND.SPAIN_DRINK_SND, false, false);
	}

	void EndSangriaCupMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
		case SANGRIA_CUP_MOTION.PLAY:
			{
				// Only the first output of the machine goes into the bowl.
				CreateGoods (m_MachineInfo.Output [0]);
				SetSangriaCupMotion (SANGRIA_CUP_MOTION.COMPLETE);
			}
			break;
		case SANGRIA_CUP_MOTION.COMPLETE:
			m_Ani.state.ClearTracks();
			break;
		}
	}

	public bool Collision(GameObject obj)
	{
		// Stuff is taken only while the cup is selected; drops in other states are ignored.
		if (m_CurMotion == SANGRIA_CUP_MOTION.READY)
		{
			m_SelectItem = (StuffItems)Enum.Parse (typeof(StuffItems), obj.name);

			StuffInfo stuff = GameExtern.InputSutff (m_SelectItem);
			m_MachineInfo.AddStuff (stuff);

			int time; 
			if (!m_MachineInfo.Making (out time))
			{
				return false;
			}

			SetSangriaCupMotion (SANGRIA_CUP_MOTION.PLAY);
		}

		// Returns false in every case, whether or not cooking started.
		return false;
	}

	private void CreateGoods(StuffInfo stuff)
	{
		string name = BowlItems.B_13004.ToString ();

		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), name);
		GameObject obj = GameObject.Instantiate (prefab) as GameObject;
		MyAssetBundle.ChangeShader (obj);
		Bowl goods = obj.AddComponent<Bowl>();
		ShakeBowl shake = obj.AddComponent<ShakeBowl> ();

		Vector3 pos = gameObject.transform.localPosition;
		// The bowl appears one unit in front of the cup, at the cup's original scale.
		pos.z -= 1;

		goods.InitBowl (name, TABLE_TYPE.NONE, 0, pos, m_OrgScale, GoodsType.Combine);
		goods.AddStuff (stuff);

		ThemeManager.Instance.m_ObjShop.SendMessage ("AddBowlList", goods);

		tk2dSprite[] sprites = obj.GetComponentsInChildren<tk2dSprite>();
		foreach (tk2dSprite spr in sprites)
		{
			// change lv
			if (spr.name.Contains (name))
			{
				// Sprites whose names contain the bowl name switch to the sprite for the bowl's
				// level, e.g. "B_13004_2".
				string spt = name + "_" + goods.m_Lv;
				spr.SetSprite(spt);
			}
		}

		MyCallBack cb = obj.AddComponent<MyCallBack>();
		cb.SetCallBack(new SelectActionFunc(DeleteGoods));
	}

	private void DeleteGoods(string str)
	{
		if (str.Equals("success"))
		{
			SetSangriaCupMotion(SANGRIA_CUP_MOTION.WAIT);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		// Only colliders whose names contain "S_" count, and the name must also parse as a
		// StuffItems value or Enum.Parse throws.
		if (!col.name.Contains ("S_")) {
			return;
		}

		if (m_CurMotion == SANGRIA_CUP_MOTION.WAIT)
		{
			m_SelectItem = (StuffItems)Enum.Parse (typeof(StuffItems), col.gameObject.name);

			if (!m_MachineInfo.IsAddStuff (m_SelectItem))
			{
				return;
			}

			GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		// Skips re-entry once GameManager already records this cup as the collision target.
		if (GameManager.Instance.m_CollisionObj == gameObject) {
			return;
		}

		OnTriggerEnter2D (col);
	}

	private void Selected()											// bowl 선택
	{
		if (m_CurMotion == SANGRIA_CUP_MOTION.WAIT)
		{
			float scaleX = gameObject.transform.localScale.x;

			// Enlarges the cup by 20% to mark selection; UnSelected restores the saved scale.
			scaleX *= 1.2f;
			gameObject.transform.localScale = new Vector3 (scaleX, scaleX, 1f);

			SetSangriaCupMotion(SANGRIA_CUP_MOTION.READY);
		}
	}

	private void UnSelected()										// 선택을 취소
	{
		if (m_CurMotion == SANGRIA_CUP_MOTION.READY)
		{
			gameObject.transform.localScale = m_OrgScale;

			SetSangriaCupMotion(SANGRIA_CUP_MOTION.WAIT);
		}
	}
}
