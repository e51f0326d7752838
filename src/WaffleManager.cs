/*
 * Owns the waffle machine and the waffle holder in a scene. Init reads the level data for M_11001
 * and creates both. The holder's sprite then tracks a waffle count capped at the machine's slot
 * count. When nothing is selected, Update routes left clicks either to the holder, which hands out
 * one waffle as the selected item, or to the machine. AddWaffle brings waffles in: two per
 * finished batch and one back when a handed-out waffle is freed.
 */
using UnityEngine;

public class WaffleManager : MonoBehaviour
{
	/// <summary>
	/// Lazy singleton: finds an existing instance or creates one on a new object; OnDestroy clears
	/// it so the next access finds or builds a fresh one.
	/// </summary>
	static WaffleManager _instance = null;
	public static WaffleManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType (typeof(WaffleManager)) as WaffleManager;
				if (_instance == null) {
					GameObject container = new GameObject ("WaffleManager");
					_instance = container.AddComponent(typeof(WaffleManager)) as WaffleManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy() { 
		_instance = null; 
	}

	WaffleMachine m_WaffleMachine;
	GameObject m_WaffleHolder;
	int m_WaffleCnt;
	MachineStruct m_Machine;
	GameObject m_Waffle;

	void Update()
	{
		if ( GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true) return;

		// A raycast with zero direction hits whatever collider lies under the point. The holder is
		// recognised by object name, the machine by reference after a null check.
		if(Input.GetMouseButtonDown(0) && GameManager.Instance.m_SelectObj == null)
		{
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast((Vector2)mousePosition, Vector2.zero);
			if(hit.collider != null)
			{
				if(hit.collider.gameObject.name.Equals("WaffleHolder"))
				{
					CreateWaffleStuff();
				}

				if(m_WaffleMachine != null && hit.collider.gameObject == m_WaffleMachine.gameObject)
				{
					m_WaffleMachine.ClickWaffleMachine ();
				}
			}
		}
	}

	public void Init()
	{
		int op_lv = ModelManager.Instance.GetItemData ().GetOperationLv (MachineItems.M_11001.ToString ());
		int slot_lv = ModelManager.Instance.GetItemData ().GetSlotLv (MachineItems.M_11001.ToString ());
		m_Machine = JsonParse.Instance.GetItemInfo (MachineItems.M_11001, op_lv, slot_lv);

		CreateWaffleMachine ();
		CreateWaffleHolder ();
	}

	void CreateWaffleMachine()
	{
		MachineInfo info = new MachineInfo (m_Machine);
		GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), "WaffleMachine");
		GameObject obj = (GameObject)Instantiate (origin);
		m_WaffleMachine = obj.AddComponent<WaffleMachine> ();
		m_WaffleMachine.InitWaffleMachine (info);
	}

	void CreateWaffleHolder()
	{
		GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), "WaffleHolder");
		m_WaffleHolder = (GameObject)Instantiate (origin);
		m_WaffleHolder.name = "WaffleHolder";
		m_WaffleHolder.transform.localPosition = new Vector3 (818, -162, -150);
		MyAssetBundle.ChangeShader (m_WaffleHolder);

		m_WaffleCnt = 0;
		UpdateWaffleHolder ();
	}

	void UpdateWaffleHolder()
	{
		int op_lv = ModelManager.Instance.GetItemData ().GetOperationLv (MachineItems.M_11003.ToString ());
		tk2dSprite sprite = m_WaffleHolder.GetComponentInChildren<tk2dSprite> ();
		// The name encodes capacity and current count: slot count 4 with 2 waffles gives
		// S_11026_4_2_slot, so a sprite must exist for every count from 0 to the capacity.
		string spriteName = string.Format ("S_11026_{0}_{1}_slot", m_Machine.SlotCount, m_WaffleCnt);
		sprite.SetSprite (spriteName);
	}

	void CreateWaffleStuff()
	{
		// With no waffles left a click does nothing. Otherwise a temporary MachineInfo is filled
		// with S_11025 and made, and its first output defines the waffle item, which is placed
		// under the pointer and selected.
		if (m_WaffleCnt > 0) {
			int op_lv = ModelManager.Instance.GetItemData ().GetOperationLv (MachineItems.M_11003.ToString ());

			GameObject origin = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString(), StuffItems.S_11026.ToString());
			m_Waffle = (GameObject)Instantiate (origin);
			m_Waffle.name = StuffItems.S_11026.ToString();

			MachineInfo info = new MachineInfo (m_Machine);
			int temp = 0;
			info.AddStuff (GameExtern.InputSutff (StuffItems.S_11025));
			info.Making (out temp);
			StuffInfo stuffInfo = info.Output [0];

			Stuff stuff = m_Waffle.AddComponent<Stuff> ();
			Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			stuff.InitStuffWithImageName(stuffInfo, mousePos, "S_11026_on", "S_11026_on");
			MyCallBack cb = m_Waffle.AddComponent<MyCallBack>();
			cb.SetCallBack (DeleteWaffle);
			GameManager.Instance.SelectObject (m_Waffle);

			m_WaffleCnt--;
			UpdateWaffleHolder ();
		}
	}

	/// <summary>
	/// Only the "free" result returns the waffle: it is destroyed and the count rises by one. Other
	/// results leave the count unchanged.
	/// </summary>
	void DeleteWaffle(string str)
	{
		if (str.Equals ("free")) {
			Destroy (m_Waffle);
			AddWaffle (1);
		}
	}

	/// <summary>
	/// Clamps to the slot count: with capacity 4 and 3 held, AddWaffle(2) leaves 4, so the surplus
	/// waffle is dropped.
	/// </summary>
	public void AddWaffle(int cnt)
	{
		m_WaffleCnt += cnt;
		if (m_WaffleCnt >= m_Machine.SlotCount)
			m_WaffleCnt = m_Machine.SlotCount;

		UpdateWaffleHolder ();
	}
}
