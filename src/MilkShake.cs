/*
 * Runs one milkshake mixer slot, which cycles between EMPTY_WAIT, READY and PLAY. InitMilkShake
 * places the mixer and its table for a slot index. The trigger callbacks check ingredients dragged
 * over it before passing them to GameManager. Collision, called with an ingredient that was
 * actually dropped, adds it to the shared MachineInfo and switches to PLAY once the recipe is
 * complete. While in PLAY, Update counts frame time; after the operation time it spawns one
 * finished product and returns to EMPTY_WAIT, which clears MachineInfo.
 */
using UnityEngine;

public class MilkShake : MonoBehaviour
{
	/// <summary>
	/// PLAY is the only state in which the timer advances, and the trigger callbacks refuse every
	/// ingredient while it lasts.
	/// </summary>
	enum MILKSHAKE_MIXER_MOTION
	{
		NONE,
		EMPTY_WAIT,
		READY,
		PLAY,
	};

	int m_SlotID;
	Spine.Unity.SkeletonAnimation m_Ani;
	MILKSHAKE_MIXER_MOTION m_CurMotion;

	/// <summary>
	/// Per-slot world positions; InitMilkShake, CreateTable and CreateGoods all index these three
	/// arrays with m_SlotID, so the slot must be 0, 1 or 2.
	/// </summary>
	Vector3 [] m_MixerPos =
	{
		new Vector3(-516, -143, -144.0f),
		new Vector3(-636, -143, -143.0f),
		new Vector3(-756, -143, -142.0f),
	};

	Vector3 [] m_MixerTablePos =
	{
		new Vector3(-563, -195, -145.0f),
		new Vector3(-683, -195, -144.0f),
		new Vector3(-803, -195, -143.0f),
	};

	Vector3 [] m_MixerGoodsPos =
	{
		new Vector3(-564.4f, -133.0938f, -146.0f),
		new Vector3(-684.4f, -133.0938f, -145.0f),
		new Vector3(-804.4f, -133.0938f, -144.0f),
	};

	/// <summary>
	/// Elapsed blending seconds, held as bytes through MemEnc and converted on every read and
	/// write.
	/// </summary>
	byte[] _time;
	float m_Time {
		get { return MemEnc.GetFloat(_time); }
		set { _time = MemEnc.SetFloat (value); }
	}

	/// <summary>
	/// Required blending seconds from info.OperationTime, compared with the float m_Time: with
	/// OperationTime 5 the product appears on the first frame where the summed deltas reach 5.0.
	/// </summary>
	byte[] _maketime;
	int m_MakeTime {
		get { return MemEnc.GetInt(_maketime); }
		set { _maketime = MemEnc.SetInt (value); }
	}

	string m_InputStuff = string.Empty;
	StuffItems m_SeleteStuff;
	MachineInfo m_MachineInfo;
	GameObject m_Goods;

	void Update ()
	{
		// While paused or after game over the timer is frozen, so PLAY resumes where it stopped.
		if ( GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true) return;

		CheckMilkShakeTimer ();
	}

	void CheckMilkShakeTimer()
	{
		// Output[0] is read when time is up, so MachineInfo must still hold the made product;
		// EMPTY_WAIT clears it right after.
		if (m_CurMotion == MILKSHAKE_MIXER_MOTION.PLAY) {
			m_Time += Time.deltaTime;
			if (m_Time >= m_MakeTime) {
				CreateGoods (m_MachineInfo.Output [0]);
				m_Time = 0;
				SetMilkShakeMotion (MILKSHAKE_MIXER_MOTION.EMPTY_WAIT);
			}
		}
	}

	/// <summary>
	/// Must run before the first Update or trigger callback, since both use m_MachineInfo and
	/// m_Ani. The object is named with a 1-based slot number (slot 0 of ID X becomes X_1), and the
	/// skin is "lv" followed by OperationLv.
	/// </summary>
	public void InitMilkShake(MachineInfo info, int slot)
	{
		m_MachineInfo = info;
		m_SlotID = slot; 
		m_Time = 0;
		m_MakeTime = info.OperationTime;
		gameObject.name = info.ID + "_" + (m_SlotID+1);
		gameObject.transform.position = m_MixerPos [m_SlotID];
		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += EndMilkShakeMotion;
		m_Ani.skeleton.SetSkin ("lv" + info.OperationLv);
		SetMilkShakeMotion (MILKSHAKE_MIXER_MOTION.EMPTY_WAIT);
		MyAssetBundle.ChangeShader (gameObject);
		CreateTable ();
	}

	void CreateTable()
	{
		GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), "ShakeTable_" + m_SlotID);
		GameObject obj = (GameObject)Instantiate (origin);
		MyAssetBundle.ChangeShader (obj);
		obj.transform.localPosition = m_MixerTablePos [m_SlotID];
	}

	/// <summary>
	/// Resets the skeleton and track 0 first so no pose from the previous motion remains. READY and
	/// PLAY build their names from m_InputStuff, so "strawberry" gives 1_strawberry_wait and
	/// 3_strawberry_play, which means m_InputStuff must be set beforehand; PLAY loops until the
	/// timer ends it.
	/// </summary>
	void SetMilkShakeMotion(MILKSHAKE_MIXER_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose ();
		m_Ani.state.ClearTrack (0);
		m_CurMotion = motion;

		switch(m_CurMotion)
		{
		case MILKSHAKE_MIXER_MOTION.EMPTY_WAIT : 
			{
				m_Time = 0;
				m_MachineInfo.Clear ();
				m_Ani.state.SetAnimation (0, "0_wait", false);
				break;
			}
		case MILKSHAKE_MIXER_MOTION.READY : 
			{
				string ani = string.Format("1_{0}_wait", m_InputStuff);
				m_Ani.state.SetAnimation (0, ani, false);
				break;
			}
		case MILKSHAKE_MIXER_MOTION.PLAY : 
			{
				Sound.Play (SND.ICECREAM_BLENDER_SND);
				string ani = string.Format("3_{0}_play", m_InputStuff);
				m_Ani.state.SetAnimation (0, ani, true);
				break;
			}
		};
	}
	void EndMilkShakeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
	}

	/// <summary>
	/// If IsCompleteStuff returns non-null the recipe is done: Making runs (its out value is
	/// discarded) and blending starts; otherwise READY shows the flavour. Resetting scale undoes
	/// Selected's 1.1 enlargement. Returns false only for S_11018, true for every other ingredient.
	/// </summary>
	public bool Collision(GameObject obj)
	{
		Stuff stuff = obj.GetComponent<Stuff> ();
		m_MachineInfo.AddStuff (stuff.m_StuffInfo);
		m_InputStuff = GetInputStuff (stuff.m_StuffInfo.ID);

		if (stuff.m_StuffInfo.ID == StuffItems.S_11018) {
			Sound.Play (SND.ICECREAM_LIQUIDDROP_SND);
		} else {
			Sound.Play (SND.ICECREAM_MAIN_SND);
		}
		if (m_MachineInfo.IsCompleteStuff () != null) {
			int i = 0;
			m_MachineInfo.Making (out i);
			SetMilkShakeMotion (MILKSHAKE_MIXER_MOTION.PLAY);
		} else {
			SetMilkShakeMotion (MILKSHAKE_MIXER_MOTION.READY);
		}
		gameObject.transform.localScale = new Vector3 (1, 1, 1);
		if (stuff.m_StuffInfo.ID == StuffItems.S_11018)
			return false;
		return true;
	}

	/// <summary>
	/// S_11018 falls back to the ID of Input1[0] when Input1 has an entry, so if Input1[0] is
	/// S_11012 the fragment stays "mango"; with Input1 empty it yields "milk". Items not listed
	/// give an empty string.
	/// </summary>
	string GetInputStuff(StuffItems select_item)
	{
		if (select_item == StuffItems.S_11018) {
			if (m_MachineInfo.Input1.Count >= 1) {
				select_item = m_MachineInfo.Input1 [0].ID;
			}
		}

		m_SeleteStuff = select_item;
		string inputStr = string.Empty;

		switch(m_SeleteStuff)
		{
		case StuffItems.S_11018 : inputStr = "milk"; break;
		case StuffItems.S_11011 : inputStr = "strawberry"; break;
		case StuffItems.S_11012 : inputStr = "mango"; break;
		case StuffItems.S_11013 : inputStr = "blueberry"; break;
		case StuffItems.S_11014 : inputStr = "chocolate"; break;
		case StuffItems.S_11015 : inputStr = "greentea"; break;
		case StuffItems.S_11016 : inputStr = "yogurt"; break;
		}
		return inputStr;
	}

	/// <summary>
	/// Spawns a product only when none is still out. m_Goods stays set until DeleteGoods receives
	/// "success", so a cycle that finishes while the previous product remains yields nothing new.
	/// The Bowl is registered with the shop through AddBowlList.
	/// </summary>
	void CreateGoods(StuffInfo stuff)
	{
		if (m_Goods == null) {
			GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), stuff.ID.ToString());
			m_Goods = (GameObject)Instantiate (origin);
			MyAssetBundle.ChangeShader (m_Goods);
			m_Goods.transform.localPosition = m_MixerGoodsPos [m_SlotID];

			Bowl bowl = m_Goods.AddComponent<Bowl> ();
			bowl.InitBowl (stuff, TABLE_TYPE.NONE, 0, m_Goods.transform.position, new Vector3(1,1,1), string.Empty);

			ThemeManager.Instance.m_ObjShop.SendMessage ("AddBowlList", bowl);
			MyCallBack cb = m_Goods.AddComponent<MyCallBack> ();
			cb.SetCallBack (DeleteGoods);
		}
	}

	void DeleteGoods(string str)
	{
		if (str.Equals ("success")) {
			m_Goods = null;
		}
	}

	/// <summary>
	/// Reacts only to colliders whose name contains S_. The object name must parse as a StuffItems
	/// member, or Enum.Parse throws. Outside PLAY, the item goes to GameManager only if MachineInfo
	/// accepts it.
	/// </summary>
	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.name.Contains ("S_") == false)
			return;

		if (m_CurMotion != MILKSHAKE_MIXER_MOTION.PLAY) {
			StuffItems item = (StuffItems)System.Enum.Parse (typeof(StuffItems), col.gameObject.name);
			if (m_MachineInfo.IsAddStuff (item)) {
				GameManager.Instance.TriggerEnter (col.gameObject, this.gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit (this.gameObject);
	}

	/// <summary>
	/// Repeats the enter check every physics step while the item stays, unless GameManager already
	/// targets this mixer, so an item refused during PLAY can be taken once blending ends.
	/// </summary>
	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
			return;

		OnTriggerEnter2D(col);
	}

	/// <summary>
	/// Enlarges the mixer to 1.1 in x and y; UnSelected and Collision restore scale 1.
	/// </summary>
	void Selected()
	{
		gameObject.transform.localScale = new Vector3 (1.1f, 1.1f, 1);
	}

	void UnSelected()
	{
		gameObject.transform.localScale = new Vector3 (1, 1, 1);
	}
}
