/*
 * Builds a six-slot fryer. It spawns one DonutSlot per position, each with its own MachineInfo,
 * and initialises slots beyond the machine's slot count as not shown. It forwards sound pause and
 * resume to every slot. CheckMotion picks the fryer's looping animation from the slots' combined
 * make counts and from whether any slot holds a donut.
 */
using UnityEngine;
using SimpleJson;
using Spine.Unity;
using System.Collections.Generic;

public class DonutFried : MonoBehaviour {

	const int MAX_DONUT_SLOT = 6;

	SkeletonAnimation       m_Ani;

	Vector3[] 				m_SlotPos = { new Vector3( -155, 320.6f, -2 ), new Vector3( -23.06622f , 320.5f, -2 ), new Vector3( 105.8433f , 318.0336f, -2 ),
										  new Vector3( -218.8f , 436.0662f,-1 ), new Vector3( -101.7662f , 432.9662f, -1 ), new Vector3( 14.79999f, 430.3662f, -1 ) };

	public List<DonutSlot>	m_SlotList	= new List<DonutSlot>();

	public void InitDonutFried( ModelManager model, MachineStruct machine )
	{
		this.gameObject.transform.position = new Vector3( 586, -522, -140 );

		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.SetAnimation( 0, "0_off", true );
		m_Ani.skeleton.SetSkin( machine.OperationLv.ToString() );

		// Slot i uses prefab "M_5001_i" and position m_SlotPos[i], so the array must hold
		// MAX_DONUT_SLOT entries.
		for( int i=0; i<MAX_DONUT_SLOT; i++ )
		{
			string name			= "M_5001_"+i;
			GameObject dobj		= MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), name );
			GameObject obj		= (GameObject)Instantiate( dobj );
			DonutSlot dot		= obj.AddComponent<DonutSlot>();
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = m_SlotPos[i];
			obj.name			= name;
			
			MachineInfo info 	= new MachineInfo( machine );
			
			// Slots from SlotCount up to 5 are still created and added to the list, but they are
			// initialised as not shown.
			if( i < machine.SlotCount )
			{
				dot.InitDonutSlot( info, i, true );
			}
			else
			{
				dot.InitDonutSlot( info, i, false );
			}
			m_SlotList.Add( dot );
		}

		MyAssetBundle.ChangeShader( this.gameObject );
	}

	public void PauseSound()
	{
		foreach( DonutSlot dot in m_SlotList )
		{
			dot.PauseSound();
		}
	}
	public void ResumeSound()
	{
		foreach( DonutSlot dot in m_SlotList )
		{
			dot.ResumeSound();
		}
	}

	public void CheckMotion()
	{
		int level	= 0;
		int makecnt	= 0;
		for( int i=0; i<m_SlotList.Count; i++ )
		{
			makecnt += m_SlotList[i].m_MakeCnt;
		}

		// Example: slot counts of 4, 3 and 5 sum to 12, which gives level 1 and an animation such
		// as "1_on" while any donut is present.
		if( makecnt < 10 )
			level = 0;
		else if( makecnt >= 10 && makecnt < 20 )
			level = 1;
		else
			level = 2;

		string state = "off";
		for( int i=0; i<m_SlotList.Count; i++ )
		{
			if( m_SlotList[i].m_DonutObj )
			{
				state = "on";
				break;
			}
		}

		m_Ani.skeleton.SetToSetupPose( );
		m_Ani.state.SetAnimation( 0, level+"_"+state, true );
	}
}
