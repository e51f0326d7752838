/*
 * Runs the trash can. On Start it names itself "Trash", plays its wait animation and moves to a
 * fixed position chosen by the current area. Selected and UnSelected switch it between WAIT and
 * OPERATION_READY, and Collision discards an object only while the can is ready, clearing bowls
 * and notifying the customer and game managers. The trigger handlers decide which dragged objects
 * are reported to GameManager, and use IsGabageSauce to refuse ingredients that are not waste.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using System;

public class Trash : MonoBehaviour 
{
	enum TRASH_MOTION {
		NONE,
		OPERATION_READY,
		WAIT,
	}
	SkeletonAnimation m_Ani = null;
	Trash.TRASH_MOTION m_CurMotion;
	bool m_NotUse;

	void Start()
	{
		gameObject.name = "Trash";
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		SetTrashMotion(TRASH_MOTION.WAIT);
	
		// Areas without a case keep the prefab's own position.
		switch (GameExtern.Instance.AreaItem)
		{
			case AreaItems.A_0001:
				gameObject.transform.position = new Vector3(-459, -540, -110);
				break;
			case AreaItems.A_0002:
				gameObject.transform.position = new Vector3(-635, -534, -110);
				break;
			case AreaItems.A_0003:
				gameObject.transform.position = new Vector3(-570, -552, -100);
				break;
			case AreaItems.A_0004:
				gameObject.transform.position = new Vector3(-473, -542, -100);
				break;
			case AreaItems.A_0005:
				gameObject.transform.position = new Vector3(-73, -506, -100);
				break;
			case AreaItems.A_0006:
				gameObject.transform.position = new Vector3(685, -550, -150);
				break;
			case AreaItems.A_0007:
				gameObject.transform.position = new Vector3(-638, -540, -100);
				break;
			case AreaItems.A_0008:
				gameObject.transform.position = new Vector3(140, -485, -100);
				break;
			case AreaItems.A_0009:
				gameObject.transform.position = new Vector3(26, -494, -100);
				break;
			case AreaItems.A_0010:
				gameObject.transform.position = new Vector3(90, -483, -100);
				break;
			case AreaItems.A_0011:
				gameObject.transform.position = new Vector3(-524, -541, -100);
				break;
			case AreaItems.A_0012:
				gameObject.transform.position = new Vector3(49, -500, -100);
				break;
			case AreaItems.A_0013:
				gameObject.transform.position = new Vector3(119, -486, -100);
				break;
			case AreaItems.A_0014:
				gameObject.transform.position = new Vector3(-696, -480, -80);
				break;
			case AreaItems.A_0015:
				gameObject.transform.position = new Vector3(4, -489, -110);
				break;
			case AreaItems.A_0016:
				gameObject.transform.position = new Vector3(98, -491, -110);
				break;
			case AreaItems.A_0017:
				gameObject.transform.position = new Vector3(19, -496, -110);
				break;
			case AreaItems.A_0018:
				gameObject.transform.position = new Vector3(190, -491, -110);
				break;
			case AreaItems.A_0019:
				gameObject.transform.position = new Vector3(481, -515, -110);
				break;
			case AreaItems.A_0020:
				gameObject.transform.position = new Vector3(386, -496, -100);
				break;
			case AreaItems.A_0021:
				gameObject.transform.position = new Vector3(191, -494, -100);
				break;
		}
	
		MyAssetBundle.ChangeShader(gameObject);
	}
	
	void SetTrashMotion(TRASH_MOTION motion)
	{
		// The same-motion check avoids restarting an animation. m_CurMotion starts at NONE, so the
		// first WAIT call in Start still runs.
		if (m_CurMotion == motion)
			return;
		m_Ani.state.ClearTrack(0);
		m_Ani.skeleton.SetToSetupPose();
		m_CurMotion = motion;
		switch (m_CurMotion)
		{
			case Trash.TRASH_MOTION.WAIT:
				m_Ani.state.SetAnimation(0, "wait", false);
				break;
			case TRASH_MOTION.OPERATION_READY:
				m_Ani.state.SetAnimation(0, "1_operation_ready", false);
				break;
		}
	}
	
	public void SetNotUse()
	{
		m_NotUse = true;
	}
	
	public bool Collision(GameObject obj)
	{
		if (m_NotUse)
			return false;
			
		// Drops are consumed only in OPERATION_READY. An "S_" object that is not garbage is
		// refused, and the can stays ready.
		if (m_CurMotion == TRASH_MOTION.OPERATION_READY)
		{
			if (obj.name.Contains("S_") && !IsGabageSauce( obj.name) )
				return false;
			if (obj.name.Contains("B_"))
			{
				//지우기 전 상에서는 그릇을 지운다.
				Bowl bowl = obj.GetComponent<Bowl>();
				if (bowl != null)
				{
					bowl.ClearTable();
					ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl", bowl);
				}
				
				// In area A_0017, a bowl object may also carry a DoughBowl, which is cleared and
				// reported to the shop in the same way.
				if ( GameExtern.Instance.AreaItem == AreaItems.A_0017 )
				{
					DoughBowl dough = obj.GetComponent<DoughBowl>();
					if (dough != null)
					{
						dough.ClearDoughTable();
						ThemeManager.Instance.m_ObjShop.SendMessage("DeleteDoughBowl", dough);
					}
				}
			}

			// After a discard, the can returns to WAIT, the customer garbage check runs, and
			// GameManager records that the trash was used.
			SetTrashMotion(TRASH_MOTION.WAIT);
			CustomerManager.Instance.CheckGarbageFeature();
			GameManager.Instance.m_UseTrashCan = true;
			Sound.Play(SND.WASTE_SND);
			return true;
		}
		return false;		
	}	
	
	void OnTriggerEnter2D(Collider2D col)
	{ 
		if (m_NotUse)
			return;
		// Objects named "B_ITEM", "ScoopH" or "Torch" are never reported. During the tutorial only
		// "S_3005" is reported, and otherwise an "S_" object must be garbage.
		if ( col.name.Equals("B_ITEM") || col.name.Equals("ScoopH") || col.name.Equals("Torch") )
			return;

		if ( TutorialManager.Instance.m_IsTutorial )
		{
			if ( !col.gameObject.name.Equals("S_3005") )
				return;			
		}
		else if (col.gameObject.name.Contains("S_") && !IsGabageSauce(col.gameObject.name))
			return;

		GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
	}

	/// <summary>
	/// Strips "_Raw" and parses the name as a StuffItems value before any list check, so a name
	/// that is not an enum member throws even when listed. The garbage list wins first, then the
	/// exclusion list, and then any item whose MaxPriceLevel is 0 counts as garbage. For example,
	/// "S_5001_Raw" becomes "S_5001", which is garbage.
	/// </summary>
	bool IsGabageSauce( string name)
	{
		name = name.Replace("_Raw", string.Empty);
		StuffItems id = (StuffItems)Enum.Parse(typeof(StuffItems), name);
		if (GabageStuff(name))
		{
			return true;
		}
		else if (NotGabageStuff(name))
		{
			return false;
		}
		else if (JsonParse.Instance.GetItemInfo (id).MaxPriceLevel == 0)
		{
				return true;
		}
		
		return false;
	}

	bool GabageStuff( string name )
	{
		//쓰레기 리스트
		string[] names = new string[]{"S_5001", "S_5002", "S_6013", "S_6015", "S_7001", "S_7004", "S_10019", "S_12001", "S_14001", "S_14004",
										"S_14012","S_15009","S_15012","S_19001","S_19004","S_19010","S_19013","S_19016","S_19019","S_19022",
										"S_21001","S_21004","S_21007","S_21010","S_21013","S_21016","S_21022","S_21024"};
		// Matching uses Contains, so any name holding a listed ID as a substring counts as
		// garbage.
		for (int i = 0; i < names.Length; i++)
		{
			if (name.Contains(names[i]))
				return true;
		}
		
		return false;
	}

	bool NotGabageStuff( string name )
	{
		string[] names = new string[]{"S_4002"};
		for (int i = 0; i < names.Length; i++)
		{
			if (name.Contains(names[i]))
				return true;
		}
		
		return false;
	}	
	
	void OnTriggerExit2D(Collider2D col)
	{	
		GameManager.Instance.TriggerExit(gameObject);
	}
	
	/// <summary>
	/// Selecting only arms a waiting can, and UnSelected only disarms a ready one, so calls in any
	/// other state change nothing.
	/// </summary>
	void Selected()
	{
		if (m_CurMotion == TRASH_MOTION.WAIT)
		{
			SetTrashMotion(TRASH_MOTION.OPERATION_READY);
		}
	}
	
	void UnSelected()
	{	
		if (m_CurMotion == TRASH_MOTION.OPERATION_READY)
		{
			SetTrashMotion(TRASH_MOTION.WAIT);
		}
	}
}
