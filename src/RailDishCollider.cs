/*
 * Forwards 2D trigger contacts to GameManager, reporting only colliders named with "B_" unless
 * this object is GameManager's selection.
 */
using System;
using UnityEngine;

public class RailDishCollider : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D col)
	{
		if (GameManager.Instance.m_SelectObj == gameObject)
			return;

		if (col.gameObject.name.Contains("B_"))
			GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	private void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
			return;

		// Stay repeats the enter check until GameManager records this object as its collision
		// object.
		OnTriggerEnter2D(col);
	}

	private void Selected()
	{
	}

	private void UnSelected()
	{
	}
}
