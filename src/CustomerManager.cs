/*
 * Runs the customer side of one stage. InitCustomerManager builds the order list for the current
 * game mode and loads the customer, balloon and bowl prefabs. It must run before CreateCustomer,
 * which spawns the next queued guest at a chair and advances m_CustomerCnt. Live Customer
 * components are kept in m_CustomerList, and the pause, sound, collision, buff and balloon methods
 * each loop over that list. SetService counts finished customers, and once the count equals the
 * number of orders, AutoTipClick collects tips and ends the game after 2.5 seconds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomerManager : MonoBehaviour
{
	/// <summary>
	/// Cached singleton, cleared in OnDestroy so the next Instance access searches the scene again.
	/// </summary>
	private static CustomerManager _instance = null;	//인스턴스

	/// <summary>
	/// Index of the next order to spawn. It is stored as bytes through MemEnc and decoded on every
	/// read, so m_CustomerCnt++ decodes, adds one and stores a new array.
	/// </summary>
	byte[] _customercnt;
	public int m_CustomerCnt
	{
		set { _customercnt = MemEnc.SetInt(value);}
		get { return MemEnc.GetInt(_customercnt);}
	}

	/// <summary>
	/// Customers that have finished, served or not. It is compared against m_OrderList.Count to
	/// detect the end of the stage.
	/// </summary>
	byte[] _servicecnt;
	public int m_ServiceCnt
	{
		set { _servicecnt = MemEnc.SetInt(value);}
		get { return MemEnc.GetInt(_servicecnt);}
	}

	/// <summary>
	/// Raised by SetService(false); any nonzero value makes IsNotService return true.
	/// </summary>
	byte[] _notservicecnt;
	public int m_NotServiceCnt
	{
		set { _notservicecnt = MemEnc.SetInt(value);}
		get { return MemEnc.GetInt(_notservicecnt);}
	}

	/// <summary>
	/// Orders in spawn order, indexed by m_CustomerCnt. In ranking mode the list keeps growing
	/// through AddRankingCustomer.
	/// </summary>
	private List<OrderStruct> m_OrderList;
	/// <summary>
	/// Guest name for each order, kept in the same order as m_OrderList.
	/// </summary>
	public List<string> m_CustomerIconList;
	public GameObject m_FeelEffectPrefab = null;
	public GameObject m_CompletionOrder = null;

	/// <summary>
	/// Entries 0 and 1 are the seat positions for chair ids 0 and 1. Entries 2 and 3 are the side
	/// points that GetMovePos adds before the seat for chair 0 and chair 1.
	/// </summary>
	private Vector3[] m_CustomerPos = {new Vector3(-250, -180, 0),
									   new Vector3(250, -180, 0),
									   new Vector3(-670, -230, -1),
									   new Vector3(670, -230, -1)};	//대기손님 이동 좌표
	/// <summary>
	/// Same layout, used by GetMovePos for areas A_0016 and A_0017; only the y of the two side
	/// points differs.
	/// </summary>
	private Vector3[] m_CustomerPos2 = {new Vector3(-250, -180, 0),
									   new Vector3(250, -180, 0),
									   new Vector3(-670, -180, -1),
									   new Vector3(670, -180, -1)};	//대기손님 이동 좌표
	/// <summary>
	/// Customers now in the scene: added by CreateCustomer, removed by DeleteCustomer.
	/// </summary>
	public List<Customer> m_CustomerList = new List<Customer>();
	/// <summary>
	/// Keyed by balloon prefab name and filled by LoadBalloonPrefabs.
	/// </summary>
	private Dictionary<string, GameObject> m_BalloonPrefabs = new Dictionary<string, GameObject>();
	/// <summary>
	/// Keyed by the GuestItems name, so each distinct guest's prefab is loaded once.
	/// </summary>
	private Dictionary<string, GameObject> m_CustomerPrefabs = new Dictionary<string, GameObject>();

	/// <summary>
	/// Combine bowl prefabs. GetCombineBowl indexes this list by position, so the order in which
	/// LoadGoodsPrefabs adds them matters.
	/// </summary>
	public List<GameObject> m_CombineOrder = new List<GameObject>();	// 합체그릇

	//인스턴스 가져오기
	public static CustomerManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Uses an existing component in the scene first, and creates a host GameObject
				// only when none is found.
				_instance = FindObjectOfType(typeof(CustomerManager)) as CustomerManager;
				
				if (_instance == null)
				{
					GameObject go = new GameObject("CustomerManager");
					_instance = go.AddComponent(typeof(CustomerManager)) as CustomerManager;
				}
			}
				
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
		m_FeelEffectPrefab = null;
		m_CompletionOrder = null;
	}

	// Use this for initialization
	void Start ()
	{
		// Frees unused assets and forces a collection when this manager starts.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	}

	public int GetIncomtime()
	{
		// Reads the next order to spawn, so the caller must keep m_CustomerCnt below
		// m_OrderList.Count.
		return m_OrderList[m_CustomerCnt].IncomeTime;
	}

	public int GetWaittime()
	{
		return m_OrderList[m_CustomerCnt].WaitTime;
	}

	public int GetMaxCustomerCount()
	{
		// Returns the last index, not the count: with 10 orders this is 9.
		return m_OrderList.Count - 1;
	}

	public void PauseSound(SOUND_TYPE type)
	{
		// Only the effect channel reaches customers; other sound types are ignored.
		if (type != SOUND_TYPE.EFFECT)
			return;

		foreach (Customer customer in m_CustomerList)
		{
			customer.PauseSound();
		}
	}

	public void ResumeSound(SOUND_TYPE type)
	{
		if (type != SOUND_TYPE.EFFECT)
			return;

		foreach (Customer customer in m_CustomerList)
		{
			customer.ResumeSound();
		}
	}

	public void HideOrderBalloon()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.HideOrderBalloonFromPause();
		}
	}
	public void ShowOrderBalloon()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.ShowOrderBalloonFromPause();
		}
	}

	public void Pause()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			m_CustomerList[i].Pause();
		}
	}

	public void Resume()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			m_CustomerList[i].Resume();
		}
	}

	/// <summary>
	/// Handles an item dropped on a customer. Only the customer whose GameObject is GameManager's
	/// m_CollisionObj is tested, and a successful hand-off deletes the selected object with
	/// "success".
	/// </summary>
	public void CheckCollisionCustomer()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			Customer customer = m_CustomerList[i];
			if (customer.gameObject != GameManager.Instance.m_CollisionObj)
				continue;

			// In area A_0017, only selected objects whose name contains "B_" are tested at all.
			// Those with a DoughBowl go through CollisionWithDough and the rest through Collision.
			if (GameExtern.Instance.AreaItem == AreaItems.A_0017)
			{
				if(GameManager.Instance.m_SelectObj.name.Contains("B_"))
				{
					DoughBowl bowl = GameManager.Instance.m_SelectObj.GetComponent<DoughBowl>();
					if(bowl != null)
					{
						if(customer.CollisionWithDough(GameManager.Instance.m_SelectObj))
							GameManager.Instance.DeleteSelectObj("success");
					}
					else
					{
						if(customer.Collision(GameManager.Instance.m_SelectObj))
							GameManager.Instance.DeleteSelectObj("success");
					}
				}
			}
			else
			{
				if(customer.Collision(GameManager.Instance.m_SelectObj))
					GameManager.Instance.DeleteSelectObj("success");
			}
		}
	}

	/// <summary>
	/// Same matching as CheckCollisionCustomer, but every drop goes through CollisionFromSushiShop.
	/// </summary>
	public void CheckCollisionCustomerFromSushiShop()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			Customer customer = m_CustomerList[i];
			if (customer.gameObject != GameManager.Instance.m_CollisionObj)
				continue;

			if(customer.CollisionFromSushiShop(GameManager.Instance.m_SelectObj))
				GameManager.Instance.DeleteSelectObj("success");
		}
	}

	/// <summary>
	/// Returns true when either of the area's two linked items, its IT_ value or its ITI_ value, is
	/// in m_UseItemList. For an area not listed in the switches, item stays None for both checks.
	/// </summary>
	public bool IsAddCustomer(AreaItems area)
	{
		bool bAdd = false;
		InGameItems item = InGameItems.None;
		switch (area)
		{
		case AreaItems.A_0001:	// 기사식당
			item = InGameItems.IT_0009;
			break;
		case AreaItems.A_0002:	// 메밀꽃필무렵
			item = InGameItems.IT_0012;
			break;
		case AreaItems.A_0003:	// 지점장님댁
			item = InGameItems.IT_0003;
			break;
		case AreaItems.A_0004:
			item = InGameItems.IT_0006;
			break;
		case AreaItems.A_0005:	// 제주잉꼬방
			item = InGameItems.IT_0015;
			break;
		case AreaItems.A_0006:	// 무궁화식당
			item = InGameItems.IT_0018;
			break;
		case AreaItems.A_0007:	// 혼다식당
			item = InGameItems.IT_0021;
			break;
		case AreaItems.A_0008:	// 출장뷔페
			item = InGameItems.IT_0024;
			break;
		case AreaItems.A_0009:	// 마녀키치
			item = InGameItems.IT_0027;
			break;
		case AreaItems.A_0010:	// 뱅티엔
			item = InGameItems.IT_0030;
			break;
		case AreaItems.A_0011:	// 하바네라
			item = InGameItems.IT_0033;
			break;
		case AreaItems.A_0012:	// 카페몽
			item = InGameItems.IT_0036;
			break;
		case AreaItems.A_0013:	// 토이박스엔
			item = InGameItems.IT_0039;
			break;
		case AreaItems.A_0014:	// 사계절식당
			item = InGameItems.IT_0042;
			break;
		case AreaItems.A_0015:	// 가슴에묻다
			item = InGameItems.IT_0045;
			break;
		case AreaItems.A_0016:	// 십이지신당
			item = InGameItems.IT_0048;
			break;
		case AreaItems.A_0017:	// 장씨고가
			item = InGameItems.IT_0051;
			break;
		case AreaItems.A_0018:	// 힙종로
			item = InGameItems.IT_0054;
			break;
		case AreaItems.A_0019:	// 필드22
			item = InGameItems.IT_0057;
			break;
		case AreaItems.A_0020:	// 피도폭식당
			item = InGameItems.IT_0060;
			break;
		case AreaItems.A_0021:	// 312호대화단
			item = InGameItems.IT_0063;
			break;
		}
		if (GameExtern.Instance.m_UseItemList.Contains(item))
			bAdd = true;

		switch (area)
		{
		case AreaItems.A_0001:	// 기사식당
			item = InGameItems.ITI_0009;
			break;
		case AreaItems.A_0002:	// 메밀꽃필무렵
			item = InGameItems.ITI_0012;
			break;
		case AreaItems.A_0003:	// 지점장님댁
			item = InGameItems.ITI_0003;
			break;
		case AreaItems.A_0004:
			item = InGameItems.ITI_0006;
			break;
		case AreaItems.A_0005:	// 제주잉꼬방
			item = InGameItems.ITI_0015;
			break;
		case AreaItems.A_0006:	// 무궁화식당
			item = InGameItems.ITI_0018;
			break;
		case AreaItems.A_0007:	// 혼다식당
			item = InGameItems.ITI_0021;
			break;
		case AreaItems.A_0008:	// 출장뷔페
			item = InGameItems.ITI_0024;
			break;
		case AreaItems.A_0009:	// 마녀키치
			item = InGameItems.ITI_0027;
			break;
		case AreaItems.A_0010:	// 뱅티엔
			item = InGameItems.ITI_0030;
			break;
		case AreaItems.A_0011:	// 하바네라
			item = InGameItems.ITI_0033;
			break;
		case AreaItems.A_0012:	// 카페몽
			item = InGameItems.ITI_0036;
			break;
		case AreaItems.A_0013:	// 토이박스엔
			item = InGameItems.ITI_0039;
			break;
		case AreaItems.A_0014:	// 사계절식당
			item = InGameItems.ITI_0042;
			break;
		case AreaItems.A_0015:	// 가슴에묻다
			item = InGameItems.ITI_0045;
			break;
		case AreaItems.A_0016:	// 십이지신당
			item = InGameItems.ITI_0048;
			break;
		case AreaItems.A_0017:	// 장씨고가
			item = InGameItems.ITI_0051;
			break;
		case AreaItems.A_0018:	// 힙종로
			item = InGameItems.ITI_0054;
			break;
		case AreaItems.A_0019:	// 필드22
			item = InGameItems.ITI_0057;
			break;
		case AreaItems.A_0020:	// 피도폭식당
			item = InGameItems.ITI_0060;
			break;
		case AreaItems.A_0021:	// 312호대화단
			item = InGameItems.ITI_0063;
			break;
		}
		if (GameExtern.Instance.m_UseItemList.Contains(item))
			bAdd = true;

		return bAdd;
	}

	/// <summary>
	/// Rebuilds the per-stage state, taking orders from the stage data in normal and master modes
	/// and from the current ranking stage's InitOrder in ranking mode. Creating new lists means
	/// calling it again resets the icons and orders. Prefabs are added only for keys not already
	/// present.
	/// </summary>
	public void InitCustomerManager()
	{
		m_CustomerIconList = new List<string>();
		switch (GameExtern.Instance.m_GameMode)
		{
			case GameMode.NORMAL:
				m_OrderList = new List<OrderStruct>(JsonParse.Instance.GetStageOrder(GameExtern.Instance.AreaItem, GameExtern.Instance.NormalStage));
				break;
			case GameMode.MASTER:
				m_OrderList = new List<OrderStruct>(JsonParse.Instance.GetMasterStageOrder(GameExtern.Instance.AreaItem, GameExtern.Instance.MasterStage));
				break;
			case GameMode.RANKING:
				m_OrderList = new List<OrderStruct>(RankingEvent.Instance.GetCurrentRankingStage().InitOrder);
				break;
		}

		// Outside ranking mode the orders may be reordered. When the area's extra-customer item is
		// not in use, the last order is dropped, so 12 orders become 11.
		if(GameExtern.Instance.m_GameMode != GameMode.RANKING)
		{
			ListShuffle(m_OrderList);

			if (!IsAddCustomer(GameExtern.Instance.AreaItem))
				m_OrderList.RemoveAt(m_OrderList.Count - 1);
		}

		for (int i = 0; i < m_OrderList.Count; i++)
		{
			string guestName = m_OrderList[i].Guest.ToString();
			m_CustomerIconList.Add(guestName);
		}

		// Ranking mode preloads the guests listed in the stage's InitGuest; the other modes
		// preload one prefab per distinct guest in the order list.
		if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			RankingStageInfo info = RankingEvent.Instance.GetCurrentRankingStage();
			for (int i = 0; i < info.InitGuest.Count; i++)
			{
				string strPrefab = info.InitGuest[i].ToString();
				if (!m_CustomerPrefabs.ContainsKey(strPrefab))
				{
					GameObject prefab = Resources.Load("Customer/" + strPrefab + "_Prefab") as GameObject;
					// Sets the scale on the loaded prefab asset itself, so every instance made
					// from it starts at scale 1.
					prefab.transform.localScale = new Vector3(1, 1, 1);
					m_CustomerPrefabs.Add(strPrefab, prefab);
				}
			}
		}
		else
		{
			for (int i = 0; i < m_OrderList.Count; i++)
			{
				string strPrefab = m_OrderList[i].Guest.ToString();
				if (!m_CustomerPrefabs.ContainsKey(strPrefab))
				{
					GameObject prefab = Resources.Load("Customer/" + strPrefab + "_Prefab") as GameObject;
					prefab.transform.localScale = new Vector3(1, 1, 1);
					m_CustomerPrefabs.Add(strPrefab, prefab);
				}
			}
		}
		// Both loaders add with Dictionary or List Add, so repeated calls add entries again or
		// throw on duplicate balloon keys.
		LoadBalloonPrefabs();
		LoadGoodsPrefabs();
		m_FeelEffectPrefab = Resources.Load("Prefabs/Effect/Feel_Effect") as GameObject;
	}

	/// <summary>
	/// Reorders the list only in master mode and only once the area's master stage is cleared;
	/// otherwise the order is left as loaded. Each index i is swapped with a random index from i to
	/// the end, but a swap is skipped when either guest is in the area's not-move list, so those
	/// guests keep their positions.
	/// </summary>
	private void ListShuffle(List<OrderStruct> list)
	{
		if(GameExtern.Instance.IsMasterMode)
		{
			List<string> notMoveGuest = JsonParse.Instance.GetNotMoveGuest(GameExtern.Instance.AreaItem);
			bool isMaster = ModelManager.Instance.GetStageModel().GetMasterClear(GameExtern.Instance.AreaItem);
			if (isMaster)
			{
				for (int i = 0; i < list.Count; i++)
				{
					if (notMoveGuest.Contains(list[i].Guest.ToString()))
						continue;

					OrderStruct temp = list[i];
					// The integer form of Random.Range excludes the maximum, so selectIdx runs
					// from i to Count - 1.
					int selectIdx = UnityEngine.Random.Range(i, list.Count);
					if (notMoveGuest.Contains(list[selectIdx].Guest.ToString()))
						continue;

					list[i] = list[selectIdx];
					list[selectIdx] = temp;
				}
			}
		}
	}

	// 랭킹 이벤트 손님 추가
	public void AddRankingCustomer()
	{
		// Appends the ranking stage's NextOrder to both lists so they stay parallel and
		// CreateCustomer can spawn it.
		OrderStruct info = RankingEvent.Instance.GetCurrentRankingStage().NextOrder;
		m_OrderList.Add(info);
		m_CustomerIconList.Add(info.Guest.ToString());
	}

	private void LoadBalloonPrefabs()
	{
		string[] balloonNames = new string[] { "Ment_UI", 
												"Order_UI", 
												"OrderHide", 
												"OrderAll",
												"OrderHideMagic" };

		for (int i = 0; i < balloonNames.Length; i++)
		{
			// A missing resource is stored as null, which GetBalloonPrefab then returns like any
			// other entry.
			GameObject prefab = Resources.Load("Prefabs/UI/" + balloonNames[i]) as GameObject;
			m_BalloonPrefabs.Add(balloonNames[i], prefab);
		}
	}

	public GameObject GetBalloonPrefab(string key)
	{
		if (m_BalloonPrefabs.ContainsKey(key))
		{
			return m_BalloonPrefabs[key];
		}

		return null;
	}

	/// <summary>
	/// Loads the area's completed-order prefab and combine bowls from its asset bundle, applying
	/// ChangeShader to each one found.
	/// </summary>
	private void LoadGoodsPrefabs()
	{
		m_CompletionOrder = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), GameExtern.Instance.GetAreaString() + "_CompletionOrder");
		if (m_CompletionOrder != null)
			MyAssetBundle.ChangeShader(m_CompletionOrder);

		// 합체 그릇
		if (GameExtern.Instance.AreaItem == AreaItems.A_0016)
		{
			int Lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_16001.ToString());
			GameObject goods = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), GameExtern.Instance.GetAreaString() + "_CombineOrder_1_" + Lv);
			if (goods != null)
			{
				MyAssetBundle.ChangeShader(goods);
				m_CombineOrder.Add(goods);
			}

			goods = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), GameExtern.Instance.GetAreaString() + "_CombineOrder_2");
			if (goods != null)
			{
				MyAssetBundle.ChangeShader(goods);
				m_CombineOrder.Add(goods);
			}
		}
		else
		{
			for (int i = 1; i <= 5; i++)
			{
				GameObject goods = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), GameExtern.Instance.GetAreaString() + "_CombineOrder_" + i);
				if (goods != null)
				{
					MyAssetBundle.ChangeShader(goods);
					m_CombineOrder.Add(goods);
				}
			}
		}
	}

	/// <summary>
	/// Maps the listed set bowls to positions 1 to 4 in m_CombineOrder and every other bowl to 0.
	/// The list is indexed directly, so that position must have been loaded.
	/// </summary>
	public GameObject GetCombineBowl(BowlItems item)
	{
		int idx = 0;
		switch(item)
		{
			case BowlItems.B_7002:		// 대우덮밥 곱배기 세트
			case BowlItems.B_8004:		// 반반타이 세트
			case BowlItems.B_9002:		// 마녀정식 세트
			case BowlItems.B_10002:		// 퍼펙트 베트남 쌀국수 세트
			case BowlItems.B_11002:		// 폭신폭신 함박 스테이크 세트
			case BowlItems.B_12002:		// 지중해 샐러드 세트
			case BowlItems.B_13002:		// 대왕 돈부리 세트
			case BowlItems.B_14002:		// 인기폭발 어묵탕 세트
			case BowlItems.B_15002:		// 꽃이 멋진 날 세트
			case BowlItems.B_16002:		// 십이지신당 설렁탕 수육 세트
			case BowlItems.B_17002:		// 르 껄껄쾅 스테이크 세트
			case BowlItems.B_18002:		// 요정의 숲 샌드위치 세트
			case BowlItems.B_20002:		// 정육, 파스타 세트
			case BowlItems.B_21002:		// 맛있는 허브 치킨 세트
				idx = 1;
				break;
			case BowlItems.B_8005:		// 고대광실 솥밥 세트
			case BowlItems.B_9003:		// 황홀회식 세트
			case BowlItems.B_10003:		// 광란의 똠얌꿍 볶음 세트
			case BowlItems.B_11003:
			case BowlItems.B_12003:		// 진한 보양식탕 세트
			case BowlItems.B_13003:		// 팝 콘 팝 롤러 세트
			case BowlItems.B_15003:		// 라피네 디저트 세트
			case BowlItems.B_17003:		// 제철 전골 볶음밥 세트
			case BowlItems.B_18003:		// 연유 토스트 세트
			case BowlItems.B_20003:		// 셰프의 오감만족 세트
				idx = 2;
				break;
			case BowlItems.B_13004:		// 알록달록 알사탕 세트
			case BowlItems.B_15004:		// 폴보스티엔 정식 세트
			case BowlItems.B_20004:
				idx = 3;
				break;
			case BowlItems.B_20005:
				idx = 4;
				break;
			default:
				idx = 0;
				break;
		}
		return m_CombineOrder[idx];
	}

	/// <summary>
	/// Works out the wait-time factor for a customer of guest id at chair_id by scanning every
	/// present customer's feature. The customer's own ALONE buff and debuff (same guest and chair),
	/// other guests' unserved ALL_WAITTIME_DEBUFF and gauge-1 ALL_BUFF_AND_DEBUFF values are
	/// summed. A sum of 0 returns 1.0; otherwise the result is the sum divided by 100, so 20 + 30
	/// gives 0.5.
	/// </summary>
	public float GetWaitTimeControl(Customer target, GuestItems id, int gender, int chair_id)
	{
		int minus = 0;
		int plus = 0;

		foreach (Customer customer in m_CustomerList)
		{
			switch((CUSTOMER_FEATURE)customer.m_Data.Feature)
			{
				case CUSTOMER_FEATURE.ALONE_WAITTIME_BUFF:
					if (id == customer.m_Data.ID && chair_id == customer.m_ChairID)
						plus += customer.m_FeatureValue;
					break;
				case CUSTOMER_FEATURE.ALONE_WAITTIME_DEBUFF:
					if (id == customer.m_Data.ID && chair_id == customer.m_ChairID)
						minus += customer.m_FeatureValue;
					break;
				case CUSTOMER_FEATURE.ALL_WAITTIME_DEBUFF:
					// Only applies from a different guest that has not been served yet, and it
					// also plays a SCARE effect on target.
					if (id != customer.m_Data.ID && !customer.m_bService)
					{
						minus += customer.m_FeatureValue;
						target.CreateFeelEffect(FEEL_EFFECT_TYPE.SCARE);
					}
					break;
				case CUSTOMER_FEATURE.ALL_BUFF_AND_DEBUFF:
					if (id != customer.m_Data.ID)
					{
						// At gauge 1 the value is added and target is scared. At gauge 2,
						// WaitTimeBuff(10) is applied to every customer except that guest and
						// nothing is added to the sum. Any other gauge does nothing.
						int warninGauge = customer.GetWarningGauge();
						switch (warninGauge)
						{
							case 1:// 손님의 경고 게이지가 1일때 행동 패턴 : 다른 손님들의 대기시간 [감소]
								minus += customer.m_FeatureValue;
								target.CreateFeelEffect(FEEL_EFFECT_TYPE.SCARE);
								break;
							case 2:// 손님의 경고 게이지가 2일때 행동 패턴 : 다른 손님들의 대기시간이 [10]만큼 [증가]
								Instance.WaitTimeBuff(10, customer.m_Data.ID);
								break;
						}
					}
					break;
			}
		}
		int target_pow = minus + plus;
		if (target_pow == 0)
			return 1.0f;

		return target_pow / 100.0f;
	}

	/// <summary>
	/// Ranking mode has no fixed total, so only the count is shown; other modes show something like
	/// "3/12".
	/// </summary>
	public string GetCurrentCustomerCount()
	{
		if(GameExtern.Instance.m_GameMode == GameMode.RANKING)
		{
			return m_CustomerCnt + string.Empty;
		}

		return m_CustomerCnt + "/" + m_OrderList.Count;
	}

	/// <summary>
	/// Does nothing once every order has spawned. Otherwise it instantiates the next order's guest,
	/// passing its index, chair, path, order and hurdle to Customer.CreateCustomer. It then adds
	/// the customer to the list and advances the counter.
	/// </summary>
	public void CreateCustomer(int chair_id)
	{
		if (m_CustomerCnt >= m_OrderList.Count)
		{
			return;
		}

		GuestItems id = m_OrderList[m_CustomerCnt].Guest;
		// The dictionary indexer throws if this guest's prefab was not loaded by
		// InitCustomerManager.
		GameObject obj = Instantiate(m_CustomerPrefabs[id.ToString()]) as GameObject;
		Customer customer = obj.AddComponent<Customer>();
		customer.CreateCustomer(m_CustomerCnt, id, chair_id, GetMovePos(chair_id), m_OrderList[m_CustomerCnt].Order, m_OrderList[m_CustomerCnt].Hurdle);
		m_CustomerList.Add(customer);
		m_CustomerCnt++;
	}

	/// <summary>
	/// Guest of the next order to spawn, or None once all orders have spawned.
	/// </summary>
	public GuestItems GetNowCustomer()
	{
		int idx = m_CustomerCnt;
		if (idx >= m_OrderList.Count)
		{
			return GuestItems.None;
		}

		return m_OrderList[idx].Guest;
	}

	public void DeleteCustomer(Customer customer)
	{
		m_CustomerList.Remove(customer);
	}

	/// <summary>
	/// For chair 0 or 1, the path is the matching side point followed by the seat; any other id
	/// gets only the seat entry. For example, id 1 outside A_0016/A_0017 yields (670,-230,-1) then
	/// (250,-180,0). Ids above 3 are out of range for the arrays.
	/// </summary>
	private List<Vector3> GetMovePos(int id)
	{
		List<Vector3> movePos = new List<Vector3>();
		switch(GameExtern.Instance.AreaItem)
		{
			case AreaItems.A_0016:
            case AreaItems.A_0017:
				{
					if (id == 0)
						movePos.Add (m_CustomerPos2 [2]);
					if (id == 1)
						movePos.Add (m_CustomerPos2 [3]);
					movePos.Add (m_CustomerPos2 [id]);
				}
				break;
			default:
				{
					if (id == 0)
						movePos.Add (m_CustomerPos [2]);
					if (id == 1)
						movePos.Add (m_CustomerPos [3]);
					movePos.Add (m_CustomerPos [id]);
				}
				break;
		}

		return movePos;
	}

	/// <summary>
	/// Called once per finished customer, with service false meaning the customer was not served.
	/// The end check runs after every call.
	/// </summary>
	public void SetService(bool service)
	{
		m_ServiceCnt++;

		if (!service)
			m_NotServiceCnt++;

		CheckDoneService();
	}

	/// <summary>
	/// True while any customer went unserved or some orders are still unfinished.
	/// </summary>
	public bool IsNotService()
	{
		if (m_NotServiceCnt > 0 || m_ServiceCnt < m_OrderList.Count)
			return true;

		return false;
	}

	public void CheckDoneService()
	{
		// Uses equality, so the delayed finish is scheduled by the call that brings the served
		// count to the order count.
		if (m_ServiceCnt == m_OrderList.Count)
		{
			// Invoke looks the method up by name, so renaming AutoTipClick breaks this.
			Invoke("AutoTipClick", 2.5f);
		}
	}

	private void AutoTipClick()
	{
		// Skips tip collection and GameOver if the game already ended by time-out during the
		// delay.
		if (GameManager.Instance.m_bTimeOver)
			return;

		ChairManager.Instance.AutoTipClick();
		GameManager.Instance.GameOver();
	}

	/// <summary>
	/// Applies the percentage to every present customer except those of guest id, so the guest
	/// causing the buff is not buffed itself.
	/// </summary>
	public void WaitTimeBuff(int percent, GuestItems id)
	{
		foreach (Customer customer in m_CustomerList)
		{
			if(customer.m_Data.ID != id)
				customer.AddWaitTimeFromBuff(percent);
		}
	}

	public void WaitTimeDeBuff(int percent, GuestItems id)
	{
		foreach (Customer customer in m_CustomerList)
		{
			if(customer.m_Data.ID != id)
				customer.MinusWaitTimeFromBuff(percent);
		}
	}

	public void ZeroWaitTimeFromZico()
	{
		foreach (Customer customer in m_CustomerList)
		{
			customer.ZeroWaitTimeFromZico();
		}
	}

	/// <summary>
	/// Only the first customer with the INSERT_TRASH feature uses the trash can.
	/// </summary>
	public void CheckGarbageFeature()
	{
		foreach (Customer customer in m_CustomerList)
		{
			if (customer.m_Data.Feature == (int)CUSTOMER_FEATURE.INSERT_TRASH)
			{
				customer.UseTrashCan();
				break;
			}
		}
	}

	/// <summary>
	/// Zeroes every present customer's wait time; an empty list does nothing.
	/// </summary>
	public void GetOutAllCustomer()
	{
		if (m_CustomerList.Count > 0)
		{
			foreach (Customer customer in m_CustomerList)
			{
				customer.ZeroWaitTime();
			}
		}
	}

	/// <summary>
	/// Finds the customer at chair idx and returns whether it accepted the rail dish; returns false
	/// when no customer sits there.
	/// </summary>
	public bool CollisionRailDish(string id, int idx)
	{
		bool ball = false;
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			if (m_CustomerList[i].m_ChairID == idx)
			{
				ball = m_CustomerList[i].CollisionToRailDish(id);
				break;
			}
		}
		return ball;
	}

	/// <summary>
	/// Customers of guest C_1014 are skipped. Every other customer gets HideOrderGuest set to
	/// C_1014 before its order balloon is hidden.
	/// </summary>
	public void HideAllOrderBalloon()
	{
		for (int i = 0; i < m_CustomerList.Count; i++)
		{
			if (m_CustomerList[i].m_Data.ID == GuestItems.C_1014)
				continue;

			m_CustomerList[i].HideOrderGuest = GuestItems.C_1014;
			m_CustomerList[i].HideOrderBalloon();
		}
	}
}
