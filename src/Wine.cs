/*
 * Runs one wine station that advances on animation completion rather than a timer. Selection
 * enlarges it into READY, and Collision takes the dropped stuff, hides it and, if
 * MachineInfo.Making succeeds, plays the pour. The end of that one-shot animation shows the stuff
 * again, places a product bowl on the station and enters COMPLETE. When the product's click
 * callback reports "success", the station returns to WAIT, which clears the machine. InitWine must
 * run first, because it hooks the Complete event and loads the two product prefabs.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;


public class Wine : MonoBehaviour
{
	SkeletonAnimation m_Ani;

	enum WINE_MOTION { NONE, WAIT, READY, PLAY, COMPLETE}
	WINE_MOTION m_CurMotion;

	MachineInfo m_MachineInfo = null;
	StuffItems m_SelectItem;

	Vector3 m_OrgScale = Vector3.zero;

	public GameObject m_ProductObj;

	GameObject m_CollisionStuff;

	Dictionary<string, GameObject> m_GoodsPrefabsDic = new Dictionary<string, GameObject>();

	private byte[] _oldtimescale;
	/// <summary>
	/// Holds the animation speed from before Pause, so Resume restores that speed rather than a
	/// fixed one.
	/// </summary>
	float m_OldTimeScale
	{
		get { return MemEnc.GetFloat(_oldtimescale); }
		set { _oldtimescale = MemEnc.SetFloat(value); }
	}

	public void Pause()
	{
		m_OldTimeScale = m_Ani.timeScale;
		m_Ani.timeScale = 0.0f;
	}

	public void Resume()
	{
		m_Ani.timeScale = m_OldTimeScale;
	}

	public void InitWine(int idx, MachineInfo info, Vector3 pos)
	{
		m_MachineInfo = info;

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWineMotion;

		gameObject.transform.position = pos;

		name = info.ID + "_" + idx;

		m_OrgScale = gameObject.transform.localScale;

		SetWineMotion(WINE_MOTION.WAIT);

		LoadGoodsPrefabs();

		MyAssetBundle.ChangeShader(gameObject);
	}

	void LoadGoodsPrefabs()
	{
		string[] wine_goods = { "S_2018", "S_2019" };
		for (int i = 0; i < wine_goods.Length; i++)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), wine_goods[i]);
			m_GoodsPrefabsDic.Add(wine_goods[i], prefab);
		}
	}
	
	void SetWineMotion(WINE_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose();

		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case WINE_MOTION.WAIT:
				m_MachineInfo.Clear();
				m_Ani.state.SetAnimation(0, "1_wait", false);
				break;
			case WINE_MOTION.READY:
				m_Ani.state.SetAnimation(0, "1_wait",false);
				break;
			case WINE_MOTION.PLAY:
				m_Sound = Sound.Play(SND.PASTA_WINE_SND, false);
				gameObject.transform.localScale = m_OrgScale;

				StuffInfo info = GameExtern.InputSutff(m_SelectItem);
				// S_2009 takes the "red" skin and every other selected item the "white" skin, each
				// suffixed with the stuff's image name.
				if (m_SelectItem == StuffItems.S_2009)
					m_Ani.skeleton.SetSkin("red" + info.Image);
				else
					m_Ani.skeleton.SetSkin("white" + info.Image);

				// The PLAY and COMPLETE animations do not loop, so each raises Complete once, and
				// EndWineMotion uses that to advance the state.
				m_Ani.state.SetAnimation(0, "2_play", false);
				break;
			case WINE_MOTION.COMPLETE:
				StopSound();
				m_Ani.state.SetAnimation(0, "3_end", false);
				break;
		}
	}

	Sound m_Sound = null;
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
			if (m_CurMotion == WINE_MOTION.PLAY)
				m_Sound = Sound.Play(SND.PASTA_WINE_SND, false);
		}
	}

	void EndWineMotion(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		switch (m_CurMotion)
		{
			case WINE_MOTION.PLAY:
				// Shows again the stuff object hidden in Collision, so m_CollisionStuff must still
				// exist at this point.
				m_CollisionStuff.GetComponent<MeshRenderer>().enabled = true;

				CreateGoods(m_MachineInfo.Output[0]);
				SetWineMotion(WINE_MOTION.COMPLETE);
				break;
			case WINE_MOTION.COMPLETE:
				// Clearing tracks after the end animation leaves the station without a playing
				// animation until WAIT sets one again.
				m_Ani.state.ClearTracks();
				break;
		}
	}

	public bool Collision(GameObject obj)
	{
		if (m_CurMotion == WINE_MOTION.READY)
		{
			m_CollisionStuff = obj;
			m_CollisionStuff.GetComponent<MeshRenderer>().enabled = false;

			m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), obj.name);
			StuffInfo input = GameExtern.InputSutff(m_SelectItem);

			m_MachineInfo.AddStuff(input);

			int output = 0;
			// On a failed Making, the hidden stuff is shown again and the machine emptied, leaving
			// the station in READY.
			if (!m_MachineInfo.Making(out output))
			{
				m_CollisionStuff.GetComponent<MeshRenderer>().enabled = true;
				m_MachineInfo.Clear();
				return false;
			}

			SetWineMotion(WINE_MOTION.PLAY);
		}
		// Both the started path and the skipped path reach this return, so callers receive false
		// either way.
		return false;
	}

	void CreateGoods(StuffInfo stuff)
	{
		// The prefab key is the output ID as text, so it must match a key loaded in
		// LoadGoodsPrefabs or the lookup throws KeyNotFoundException.
		m_ProductObj = Instantiate(m_GoodsPrefabsDic[stuff.ID.ToString()]);

		MyAssetBundle.ChangeShader(m_ProductObj);

		m_ProductObj.transform.parent = gameObject.transform;
		m_ProductObj.transform.localPosition = new Vector3(0.0f, 54.42725f, -1.0f);

		Bowl bowl = m_ProductObj.AddComponent<Bowl>();
		// The bowl belongs to no table (TABLE_TYPE.NONE, index 0) and sits at the product's world
		// position with unit scale.
		bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, m_ProductObj.transform.position, new Vector3(1.0f, 1.0f, 1.0f), string.Empty);
		
		ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

		MyCallBack click = m_ProductObj.AddComponent<MyCallBack>();
		click.SetCallBack(DeleteGoods);
	}

	void DeleteGoods(string str)
	{
		if (str.Equals("success"))
		{
			SetWineMotion(WINE_MOTION.WAIT);
		}
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (!col.name.Contains("S_"))
			return;

		if (m_CurMotion == WINE_MOTION.WAIT)
		{
			// m_SelectItem is overwritten on every enter and stay check; Collision parses it again
			// from the dropped object.
			m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
			if (m_MachineInfo.IsAddStuff(m_SelectItem))
				GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
		}
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == this.gameObject)
			return;

		OnTriggerEnter2D(col);
	}

	void Selected()
	{
		if (m_CurMotion == WINE_MOTION.WAIT)
		{
			float scale = gameObject.transform.localScale.x;
			scale *= 1.2f;
			gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

			SetWineMotion(WINE_MOTION.READY);
		}
	}

	void UnSelected()
	{
		if (m_CurMotion == WINE_MOTION.READY)
		{
			gameObject.transform.localScale = m_OrgScale;

			SetWineMotion(WINE_MOTION.WAIT);
		}
	}
}
