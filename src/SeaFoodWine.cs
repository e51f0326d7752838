/*
 * Runs one drag-and-drop drink station. While in WAIT, a dragged stuff object touching it is
 * offered to GameManager if MachineInfo accepts that item. Selected enlarges the station into
 * READY, UnSelected shrinks it back, and Collision with the dropped object adds the stuff, starts
 * Making and plays PLAY. PLAY's completion spawns a product bowl parented on the station and shows
 * COMPLETE, and the product reports "success" through its callback to return to WAIT. Animation
 * time scale and the drink sound are paused and resumed separately.
 */
using UnityEngine;
using System.Collections.Generic;

public class SeaFoodWine : MonoBehaviour
{
	enum SEAFOOD_WINE_MOTION
	{
		NONE = 0,
		WAIT,
		READY,
		PLAY,
		COMPLETE
	}

	SEAFOOD_WINE_MOTION m_CurMotion;
	Spine.Unity.SkeletonAnimation m_Ani;

	MachineInfo m_MachineInfo;

	private float m_OldTimeScale
	{
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat(value); }
	}
	public void Pause()
	{
		// The current time scale is saved so Resume can put it back.
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0;
	}
	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitSeaFoodWine(int idx, MachineInfo info, Vector3 pos)
	{
		m_MachineInfo = info;
		m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndSeaFoodWineMotion);

		gameObject.transform.position = pos;
		gameObject.name = info.ID + "_" + idx;

		// Captured before any Selected enlargement, so it is the size that READY exit and PLAY
		// return to.
		m_OrgScale = gameObject.transform.localScale;

		SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.WAIT);

		LoadGoodsPrefabs();

		MyAssetBundle.ChangeShader(gameObject);
	}

	void LoadGoodsPrefabs()
	{
		// Only these two product IDs get prefabs, which CreateGoods looks up by output ID;
		// Dictionary.Add throws if these keys are added again on the same component.
		string[] objs = {"S_14026","S_14028"};

		for(int i=0; i<objs.Length; i++)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), objs[i]);
			m_GoodsPrefabsDic.Add(objs[i], prefab);
		}
	}

	StuffItems m_SelectItem;

	void SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION motion) 
	{
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		
		m_CurMotion = motion;
		
		switch (m_CurMotion) 
		{
		case SEAFOOD_WINE_MOTION.WAIT:
			// Going back to WAIT empties the stuff held in MachineInfo so a new drink can be
			// chosen.
			m_MachineInfo.Clear();
			m_Ani.state.SetAnimation (0, "1_wait", false);
			break;
		case SEAFOOD_WINE_MOTION.READY:
			m_Ani.state.SetAnimation (0, "1_wait", false);
			break;
		case SEAFOOD_WINE_MOTION.PLAY:
			m_Sound = Sound.Play(SND.SEAFOOD_DRINK_SND, false, false);

			gameObject.transform.localScale = m_OrgScale;
			StuffInfo material = GameExtern.InputSutff(m_SelectItem);
			// S_14025 picks the "white" skin family and any other item picks "blue", each suffixed
			// with the item's Image value.
			if(m_SelectItem == StuffItems.S_14025)
				m_Ani.skeleton.SetSkin("white"+material.Image);
			else
				m_Ani.skeleton.SetSkin("blue"+material.Image);
			
			m_Ani.state.SetAnimation (0, "2_play", false);
			break;
		case SEAFOOD_WINE_MOTION.COMPLETE:
			StopSound();
			m_Ani.state.SetAnimation (0, "3_end", false);
			break;
		}
	}

	void StopSound()
	{
		if(m_Sound)
		{
			m_Sound.Stop();
			m_Sound = null;
		}
	}

	public void PauseSound()
	{
		if(m_Sound)
		{
			m_Sound.Pause();
		}
	}

	public void ResumeSound()
	{
		if(m_Sound)
		{
			m_Sound.Resume();
		}
		else if( m_CurMotion == SEAFOOD_WINE_MOTION.PLAY )
		{
			m_Sound = Sound.Play(SND.SEAFOOD_DRINK_SND, false, false);
		}
	}

	private byte[] _oldtimescale;

	Sound m_Sound;

	void EndSeaFoodWineMotion(Spine.AnimationState state, int trackIndex, int loopcnt) 
	{
		switch (m_CurMotion) 
		{
			case SEAFOOD_WINE_MOTION.PLAY:
				// The ID of Output[0] must be S_14026 or S_14028 to find a prefab in the
				// dictionary.
				CreateGoods(m_MachineInfo.Output[0]);

				SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.COMPLETE);
				// Spine UI entry 0 belongs to S_14025 and entry 1 to every other item, matching
				// the skin choice made in PLAY.
				if(m_SelectItem == StuffItems.S_14025)
					ThemeManager.Instance.m_SeaFoodShop.m_SpineUIList[0].SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.END);
				else
					ThemeManager.Instance.m_SeaFoodShop.m_SpineUIList[1].SetSeaFoodSpineUIMotion(SEAFOOD_SPINE_UI_MOTION.END);
				break;
		}
	}

	public bool Collision(GameObject obj)
	{
		// Outside READY nothing changes and true is returned; false comes only from a failed
		// Making, after the stuff has already been added.
		if(m_CurMotion == SEAFOOD_WINE_MOTION.READY)
		{
			// The dropped object's name must exactly match a StuffItems member, since Enum.Parse
			// throws otherwise.
			m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), obj.name);
			StuffInfo material = GameExtern.InputSutff(m_SelectItem);
			m_MachineInfo.AddStuff(material);
			
			int remainMakeCount = 0;
			bool making = m_MachineInfo.Making(out remainMakeCount);
			if(making == false)
				return false;

			SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.PLAY);
		}
		return true;
	}

	public GameObject m_ProductObj;
	
	Vector3 m_OrgScale = Vector3.zero;

	void CreateGoods(StuffInfo stuff)
	{
		m_ProductObj =(GameObject)Instantiate(m_GoodsPrefabsDic[stuff.ID.ToString()]);		
		MyAssetBundle.ChangeShader(m_ProductObj);
		m_ProductObj.transform.parent = gameObject.transform;
		// The product sits at a fixed local offset above the station.
		m_ProductObj.transform.localPosition = new Vector3(0, 54.42725f, -1);	
		
		Bowl sc = m_ProductObj.AddComponent<Bowl>();
		sc.InitBowl(stuff, TABLE_TYPE.NONE, 0, m_ProductObj.transform.position, new Vector3(1, 1, 1), string.Empty);
		ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", sc);	

		MyCallBack callbackscript = m_ProductObj.AddComponent<MyCallBack>();
		// The product's MyCallBack later calls DeleteGoods; only the string "success" resets the
		// station, and any other string leaves it in COMPLETE.
		callbackscript.SetCallBack(DeleteGoods);
	}

	void DeleteGoods(string str)
	{
		if(str.Equals("success"))
		{
			SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.WAIT);
		}
	}
	
	void OnTriggerEnter2D(Collider2D col)
	{
		// Only objects whose name contains "S_" and not "_Raw" are considered.
		if(col.name.Contains("S_") == false)
			return;

		if(col.name.Contains("_Raw") == true)
			return ;

		if(m_CurMotion == SEAFOOD_WINE_MOTION.WAIT)
		{
			m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);	
			if(m_MachineInfo.IsAddStuff(m_SelectItem) == true)
			{
				GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
			}
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{	
		// 드래그한 물체가 해당 컵클래스에 있다면 리턴한다.
		if(GameManager.Instance.m_CollisionObj == gameObject)
			return;

		OnTriggerEnter2D(col);
	}

	void Selected()
	{
		if(m_CurMotion == SEAFOOD_WINE_MOTION.WAIT )
		{
			// 크기 조절후 세팅
			float scale = gameObject.transform.localScale.x;
			// e.g. a scale of 1 becomes 1.2, and z is forced to 1.
			scale *= 1.2f;
			gameObject.transform.localScale = new Vector3(scale, scale, 1);
			
			SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.READY);
		}
	}
	
	void UnSelected()
	{
		if(m_CurMotion == SEAFOOD_WINE_MOTION.READY )
		{
			gameObject.transform.localScale = m_OrgScale;	
			SetSeaFoodWineMotion(SEAFOOD_WINE_MOTION.WAIT);
		}
	}

	Dictionary<string, GameObject> m_GoodsPrefabsDic = new Dictionary<string, GameObject>();
}
