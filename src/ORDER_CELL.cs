using UnityEngine;

/// <summary>
/// One ordered goods in a customer's balloon: its icon object and the scale it was made with.
/// </summary>
public class ORDER_CELL
{
	public GameObject m_Obj;
	public Vector3 m_Scale;

	public ORDER_CELL(GameObject obj, Vector3 scale)
	{
		m_Obj = obj;
		m_Scale = scale;
	}
}
