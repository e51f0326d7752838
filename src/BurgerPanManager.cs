/*
 * Owns the burger pans for one scene as a lazily found or created singleton. InitBurgerPanManager
 * reads the machine's operation and slot levels, loads the prefabs, then builds one stove light
 * and one pan per slot. The position and scale arrays are indexed by slot. DeleteBurgerPan swaps a
 * finished pan for a new one in the same slot, rereading the levels. CheckCollisionBurgerPan
 * passes a drop to the pan registered as GameManager's collision object.
 */
using UnityEngine;
using System.Collections.Generic;

using Spine.Unity;
using Spine;

////////////////////////////////////////////////////////////
//
//  버거팬 초기화및 관리 스크립트
//
////////////////////////////////////////////////////////////

public class BurgerPanManager : MonoBehaviour
{
	static	private	BurgerPanManager _instance = null;

	/// <summary>
	/// Returns the cached instance, else finds one in the scene, else creates a GameObject carrying
	/// one; OnDestroy clears the cache so the next access searches again.
	/// </summary>
	static	public BurgerPanManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = (BurgerPanManager) FindObjectOfType( typeof( BurgerPanManager ) );
				if( _instance == null )
				{
					GameObject obj = new GameObject( "BurgerPanManager" );
					_instance = (BurgerPanManager) obj.AddComponent( typeof( BurgerPanManager ) );
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// SlotCount must not exceed this, because each slot index reads the three arrays below.
	/// </summary>
	private const int MAX_BERGER_PAN = 6;

	private Vector3[] m_StovePos = new Vector3[MAX_BERGER_PAN] {
			new Vector3(346f, -199.7f, -149f),
			new Vector3(490.8f, -196.2f, -149f),
			new Vector3(313.5f, -108.4f, -144f),
			new Vector3(439.9f, -106.7f, -144f),
			new Vector3(285.3f, -28.9f, -139f),
			new Vector3(393.9f, -27.6f, -139f)
		};

	private Vector3[] m_BurgerPanPos = new Vector3[MAX_BERGER_PAN] {
			new Vector3(361f, -210f, -150f),
			new Vector3(505f, -207f, -150f),
			new Vector3(326.8f, -113f, -145f),
			new Vector3(453.5f, -112f, -145f),
			new Vector3(297.4f, -26f, -140f),
			new Vector3(404.5f, -24f, -140f)
		};

	/// <summary>
	/// Shared by the stove light and the pan of the same slot, so both get the same size per row.
	/// </summary>
	private Vector3[] m_Scale = new Vector3[MAX_BERGER_PAN] {
		new Vector3(1f, 1f, 1f),	
		new Vector3(1f, 1f, 1f),	
		new Vector3(0.9f, 0.9f, 1f),
		new Vector3(0.9f, 0.9f, 1f),
		new Vector3(0.8f, 0.8f, 1f),
		new Vector3(0.8f, 0.8f, 1f)
	};

										                            // 버거팬 리스트
	public List<BurgerPan> m_BurgerPanList = new List<BurgerPan>();

	public void InitBurgerPanManager()
	{
		int OpLv = ModelManager.Instance.GetItemData().GetOperationLv( MachineItems.M_12002.ToString() );
		int SlLv = ModelManager.Instance.GetItemData().GetSlotLv( MachineItems.M_12002.ToString() );
		MachineStruct machine = JsonParse.Instance.GetItemInfo( MachineItems.M_12002, OpLv, SlLv );
		GameObject prefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "Machine_12002_Pan" );

		// Lights are built before the pans, one per slot.
		CreateGasStove( machine.SlotCount );
		for( int cnt = 0; cnt < machine.SlotCount; cnt++ )
		{
			CreateBurgerPan( cnt, machine, prefab );
		}
	}

	void CreateGasStove(int cnt)
	{
		GameObject prefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "Machine_12002_Light" );
		for( int i = 0; i < cnt; i++ )
		{
			GameObject light = Instantiate( prefab ) as GameObject;
			light.transform.localPosition = m_StovePos[i];
			light.transform.localScale = m_Scale[i];
			MyAssetBundle.ChangeShader( light );

			SkeletonAnimation ani = light.GetComponentInChildren<SkeletonAnimation>();
			ani.state.SetAnimation( 0, "induction_light", true );
		}
	}

	void CreateBurgerPan(int idx, MachineStruct machine, GameObject prefab)
	{
		GameObject obj = Instantiate( prefab ) as GameObject;
		MachineInfo info = new MachineInfo( machine );
		BurgerPan pan = obj.AddComponent<BurgerPan>();
		// A new MachineInfo per pan keeps each slot's added stuff separate; the index picks its
		// position and scale.
		pan.InitBurgerPan( info, idx, m_BurgerPanPos[idx], m_Scale[idx] );

		m_BurgerPanList.Add( pan );
	}

	public void DeleteBurgerPan(BurgerPan pan)
	{
		// Slot ID is read before removal so the replacement lands at the same position.
		int slot_id = pan.m_SlotID;
		m_BurgerPanList.Remove( pan );
		NewBurgerPan( slot_id );
	}

	void NewBurgerPan(int id)
	{
		ModelManager model = ModelManager.Instance;
		// Levels are reread here, so a pan created after an upgrade uses the current levels.
		int OpLv = ModelManager.Instance.GetItemData().GetOperationLv( MachineItems.M_12002.ToString() );
		int SlLv = ModelManager.Instance.GetItemData().GetSlotLv( MachineItems.M_12002.ToString() );
		MachineStruct machine = JsonParse.Instance.GetItemInfo( MachineItems.M_12002, OpLv, SlLv );
		GameObject prefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), "Machine_12002_Pan" );

		CreateBurgerPan( id, machine, prefab );
	}

	public void CheckCollisionBurgerPan()
	{
		for( int i = 0; i < m_BurgerPanList.Count; i++ )
		{
			// Matches the pan whose GameObject is the current collision object and stops at the
			// first match.
			if( m_BurgerPanList[i].gameObject == GameManager.Instance.m_CollisionObj )
			{
				// When the pan accepts the drop, the selected object is deleted with "success".
				if( m_BurgerPanList[i].Collision( GameManager.Instance.m_SelectObj ) )
					GameManager.Instance.DeleteSelectObj( "success" );
				break;
			}
		}
	}
}
