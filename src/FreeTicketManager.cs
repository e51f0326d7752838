/*
 * Spawns one to three tickets at distinct positions read from a decrypted JSON resource. GetPtr
 * returns the scene's single instance and creates a host object if none exists. Init must then run
 * once, loading positions before placing tickets, since Dictionary.Add throws on the repeated keys
 * a second call would add.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;

public class FreeTicketManager : MonoBehaviour {
	private static FreeTicketManager m_Ptr = null;
	private Dictionary<int , Vector3> m_FreeTicketPosDic = new Dictionary<int, Vector3> ();
	private Dictionary<int , FreeTicket> m_FreeTicketDic = new Dictionary<int, FreeTicket> ();

	public static FreeTicketManager GetPtr() {
		if(m_Ptr == null) {
			m_Ptr = FindObjectOfType(typeof(FreeTicketManager)) as FreeTicketManager;
			if(m_Ptr == null) {
				GameObject o = new GameObject("FreeTicketManager");
				m_Ptr = o.AddComponent(typeof(FreeTicketManager)) as FreeTicketManager;
			}
		}
		return m_Ptr;
	}

	void Start() {}

	public void Init() {
		InitFreeTicketPos ();
		CreateFreeTicket ();
	}

	void Update() {}

	private void InitFreeTicketPos() {
		TextAsset ta = (TextAsset)Resources.Load ("Data/FreeTicketPos");
		string data = Crypt.DecryptRJ256FromKey(ta.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);    
		JSONNode node = JSONNode.Parse (data);    
		// The pos x, y and z of each array entry become a position keyed by its array index, so
		// keys run from 0 to Count - 1.
		for (int i=0; i<node.Count; i++) {
			Vector3 value = new Vector3(node[i]["pos"]["x"].AsFloat, node[i]["pos"]["y"].AsFloat, node[i]["pos"]["z"].AsFloat);
			m_FreeTicketPosDic.Add(i, value);
		}
	}

	private void CreateFreeTicket() {
		GameObject prefab = Resources.Load("Prefabs/WorldObject/FreeTicket") as GameObject;

		List<int> values = m_FreeTicketPosDic.Keys.ToList();
		// The integer overload excludes the upper bound, giving 1, 2 or 3 tickets.
		int count = Random.Range(1, 4);
		for(int i=0; i<count; i++) {
			int jIndex = Random.Range(0, values.Count);
			int vIndex = values[jIndex];
			// Removing the chosen key keeps later picks from reusing a position; with keys 0 to 4
			// and a first pick of 2, the next draw comes from 0, 1, 3 and 4.
			values.Remove(vIndex);
			
			GameObject obj = Instantiate(prefab) as GameObject;
			FreeTicket ticket = obj.AddComponent<FreeTicket>();
			ticket.InitFreeTicket(vIndex, m_FreeTicketPosDic[vIndex]);
			m_FreeTicketDic.Add(vIndex, ticket);
		}
	}
}
