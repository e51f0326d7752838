using UnityEngine;

/// <summary>
/// A table place where a shop sets a bowl. Empty says whether it is free; the shops claim and
/// free it.
/// </summary>
public class Tables : MonoBehaviour
{
	public bool Empty { get; set; }
	// Bowls set on this table so far (DonutShop picks the table's wear from it).
	public int m_UseCnt;

	public void InitTables(TableItems item, Vector3 pos, Vector3 scale)
	{
		Empty = true;
		gameObject.name = item.ToString();
		gameObject.transform.position = pos;
		gameObject.transform.localScale = scale;
	}

	public Vector3 GetObjPos()
	{
		return gameObject.transform.position;
	}

	public Vector3 GetObjScale()
	{
		return gameObject.transform.localScale;
	}
}
