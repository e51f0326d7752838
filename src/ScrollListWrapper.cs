using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The list of a scroll view (it sits under the UIScrollView in the prefab): one cell per item,
/// made from the cell prefab under this object one below the other. The owner fills a cell through
/// the refresh callback (cell, item index) and hears a click on a cell's button through the click
/// callback.
/// </summary>
public class ScrollListWrapper : MonoBehaviour
{
	public delegate void OnItemRefresh(GameObject cell, int index);

	// Distance between two cells.
	public float m_CellHeight = 100f;

	OnItemRefresh m_RefreshCallback;
	OnItemRefresh m_ClickCallback;
	GameObject m_CellPrefab;
	List<GameObject> m_Cells = new List<GameObject>();

	public void SetRefreshCallback(OnItemRefresh callback)
	{
		m_RefreshCallback = callback;
	}

	public void SetClickCallback(OnItemRefresh callback)
	{
		m_ClickCallback = callback;
	}

	/// <summary>
	/// Replaces the list with count cells of the prefab, each filled for its index; startPos is
	/// where the scroll view starts (0 the top, 1 the end).
	/// </summary>
	public void SpawnNewList(GameObject cellPrefab, int count, float startPos)
	{
		Clear();
		m_CellPrefab = cellPrefab;
		Resize(count);
		RefreshAllItems();

		UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
		if (view != null)
			view.SetDragAmount(0f, startPos, true);
	}

	/// <summary>
	/// Makes or removes cells so there are count of them; RefreshAllItems fills them again.
	/// </summary>
	public void Resize(int count)
	{
		while (m_Cells.Count > count)
		{
			GameObject last = m_Cells[m_Cells.Count - 1];
			m_Cells.RemoveAt(m_Cells.Count - 1);
			Destroy(last);
		}
		while (m_Cells.Count < count)
			m_Cells.Add(MakeCell(m_Cells.Count));
	}

	public void RefreshAllItems()
	{
		if (m_RefreshCallback == null)
			return;
		for (int i = 0; i < m_Cells.Count; i++)
			m_RefreshCallback(m_Cells[i], i);
	}

	public void Clear()
	{
		foreach (GameObject cell in m_Cells)
		{
			if (cell != null)
				Destroy(cell);
		}
		m_Cells.Clear();
	}

	GameObject MakeCell(int index)
	{
		GameObject cell = Instantiate(m_CellPrefab) as GameObject;
		cell.transform.parent = transform;
		cell.transform.localScale = Vector3.one;
		cell.transform.localPosition = new Vector3(0f, -index * m_CellHeight, 0f);

		UIButton button = NGUITools.AddMissingComponent<UIButton>(cell);
		button.onClick.Add(new EventDelegate(delegate ()
		{
			int now = m_Cells.IndexOf(cell);
			if (m_ClickCallback != null && now >= 0)
				m_ClickCallback(cell, now);
		}));
		return cell;
	}
}
