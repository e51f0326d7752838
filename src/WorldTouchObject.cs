using UnityEngine;

/// <summary>
/// A world map object the player taps (pets, luck ball, beauty salon, daily reward bench, ranking
/// board, limousine). The tap is the one the map's shops and guests test in their Update
/// (WorldShop, WorldChar): not on the UI, world clicks on, no popup, no tutorial, pressed and
/// released within 20 units on this object's collider. Place puts the object on the map and gives
/// it a 2D collider when its prefab has none.
/// </summary>
public abstract class WorldTouchObject : MonoBehaviour
{
	private Vector3 m_ClickPos = Vector3.zero;

	protected abstract void ClickObject();

	protected void Place(Vector3 pos)
	{
		transform.localPosition = pos;
		if (GetComponent<Collider2D>() == null)
			gameObject.AddComponent<BoxCollider2D>();
	}

	void Update()
	{
		if (UICamera.Raycast(Input.mousePosition))
			return;
		if (WorldManager.Instance.m_bEnableClick == false)
			return;
		if (PopupUIManager.Instance.IsShowPopup())
			return;

		if (Input.GetMouseButtonDown(0))
			m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);

		if (Input.GetMouseButtonUp(0))
		{
			Vector3 cPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
			RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);

			if (hit.collider != null && hit.collider.gameObject == gameObject && Vector3.Distance(m_ClickPos, cPos) <= 20f)
			{
				if (UITutorialManager.Instance.m_IsTutorial)
					return;
				ClickObject();
			}
		}
	}
}
