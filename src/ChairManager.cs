using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The guests' two chairs (0 left, 1 right: CustomerManager's seat positions), and what guests
/// leave on them: coins and vitamins (energy). A tap collects one; AutoTipClick collects all at
/// the end of the round. Collected coins go to the round's total, split into receipts and tips.
/// </summary>
public class ChairManager : MonoBehaviour
{
	const int MAX_CHAIR = 2;

	private static ChairManager _instance = null;

	public static ChairManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ChairManager)) as ChairManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("ChairManager");
					_instance = go.AddComponent(typeof(ChairManager)) as ChairManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public int m_Receipts;
	public int m_Tip;

	bool[] m_UsedChair = new bool[MAX_CHAIR];
	List<GameObject> m_MoneyList = new List<GameObject>();
	List<int> m_MoneyValue = new List<int>();
	List<int> m_MoneyTip = new List<int>();
	List<Vitamin> m_VitaminList = new List<Vitamin>();

	/// <summary>
	/// Takes the first free chair for an arriving guest; -1 when both are taken.
	/// </summary>
	public int GetEmptyChairIndex()
	{
		for (int i = 0; i < MAX_CHAIR; i++)
		{
			if (!m_UsedChair[i])
			{
				m_UsedChair[i] = true;
				return i;
			}
		}
		return -1;
	}

	public void SetEmptyChair(int chair_id)
	{
		if (chair_id >= 0 && chair_id < MAX_CHAIR)
			m_UsedChair[chair_id] = false;
	}

	/// <summary>
	/// A guest pays money (price and tip together) where it sat; the coins wait above it, like a
	/// vitamin (Vitamin.InitVitamin), until collected. The kind of tip only changes the art.
	/// </summary>
	public void SetMoneyToChair(MONEY_EFFECT type, int chair_id, int money, int tip, Vector3 pos)
	{
		if (money <= 0)
			return;

		GameObject obj = Instantiate(Resources.Load("Prefabs/Effect/Money")) as GameObject;
		obj.name = "Money_" + chair_id;
		obj.transform.position = new Vector3(pos.x, pos.y + 250, -200.0f);

		m_MoneyList.Add(obj);
		m_MoneyValue.Add(money);
		m_MoneyTip.Add(tip);
	}

	public void SetEnergyToChair(int chair_id, Vector3 pos, int value)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/Effect/Vitamin")) as GameObject;
		Vitamin vitamin = obj.AddComponent<Vitamin>();
		vitamin.InitVitamin(chair_id, pos, value);
		m_VitaminList.Add(vitamin);
	}

	void Update()
	{
		if (GameManager.Instance == null || GameManager.Instance.m_bPause)
			return;
		if (!Input.GetMouseButtonDown(0))
			return;

		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero);
		if (hit.collider == null)
			return;

		int idx = m_MoneyList.IndexOf(hit.collider.gameObject);
		if (idx >= 0)
			CollectMoney(idx);

		for (int i = 0; i < m_VitaminList.Count; i++)
		{
			if (m_VitaminList[i] != null)
				m_VitaminList[i].CheckCollisionVitamin(hit.collider.gameObject);
		}
	}

	public void AutoTipClick()
	{
		while (m_MoneyList.Count > 0)
			CollectMoney(0);

		for (int i = 0; i < m_VitaminList.Count; i++)
		{
			if (m_VitaminList[i] != null)
				m_VitaminList[i].CollisionVitamin();
		}
		m_VitaminList.Clear();
	}

	void CollectMoney(int idx)
	{
		GameObject obj = m_MoneyList[idx];
		int money = m_MoneyValue[idx];
		int tip = m_MoneyTip[idx];
		m_MoneyList.RemoveAt(idx);
		m_MoneyValue.RemoveAt(idx);
		m_MoneyTip.RemoveAt(idx);

		m_Receipts += money - tip;
		m_Tip += tip;
		GameManager.Instance.m_TotalCoin += money;
		GameManager.Instance.UpdateUI();
		Sound.Play(SND.MONEY_GET_SND);

		// The amount floats up for a second, as a vitamin's does.
		GameObject effect = Instantiate(Resources.Load("Prefabs/Effect/NumberEffect")) as GameObject;
		effect.transform.position = obj.transform.position;
		effect.GetComponentInChildren<UILabel>().text = string.Format("+{0}", money);
		Destroy(effect, 1.0f);

		Destroy(obj);
	}
}
