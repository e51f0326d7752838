using UnityEngine;

/// <summary>
/// PizzaShop's dough table (like CakeTable): holds one dough bowl, and while free takes a dough
/// bowl dropped on it (GameManager.CollisionDoughTable). A taken table stops its collider.
/// </summary>
public class DoughTable : MonoBehaviour
{
	private bool m_Empty;
	public int m_TableID;
	private BoxCollider2D m_Collider;

	public void InitTables(TableItems item, int table_id, Vector3 pos, Vector3 scale)
	{
		m_Empty = true;
		m_TableID = table_id;
		// DoughBowl ignores triggers from objects named T_17001...
		gameObject.name = item + "_" + table_id;
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
		m_Collider = gameObject.GetComponent<BoxCollider2D>();
	}

	public Vector3 GetObjPos()
	{
		return gameObject.transform.position;
	}

	public bool GetEmpty()
	{
		return m_Empty;
	}

	public void SetEmpty(bool flag)
	{
		m_Empty = flag;
		if (m_Collider != null)
			m_Collider.enabled = flag;
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (m_Empty && col.gameObject.name.Contains(BowlItems.B_17001.ToString()))
			GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
			return;
		OnTriggerEnter2D(col);
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	// The drop targets are told when a dragged object is over them; a table shows nothing.
	void Selected()
	{
	}

	void UnSelected()
	{
	}
}
