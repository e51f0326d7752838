using UnityEngine;

/// <summary>
/// A short "+N" (or "-N") of a currency shown at a UI position when the player gains or spends
/// some; it goes by itself after a moment, or at once with DeleteInGameMoney, and the currency bar
/// then shows the new balance.
/// </summary>
public class InGameMoney : MonoBehaviour
{
	const float SHOW_TIME = 1.5f;

	public void Init(MoneyTypes type, int cnt, Vector3 pos, Transform parent)
	{
		if (parent == null)
			parent = GameObject.Find("UI Root").transform;

		gameObject.name = "InGameMoney_" + type;
		gameObject.transform.parent = parent;
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		gameObject.transform.localPosition = pos;

		UILabel label = gameObject.GetComponentInChildren<UILabel>();
		label.text = cnt > 0 ? "+" + cnt : cnt.ToString();

		Invoke("DeleteInGameMoney", SHOW_TIME);
	}

	public void DeleteInGameMoney()
	{
		UserMoneyUI bar = FindObjectOfType(typeof(UserMoneyUI)) as UserMoneyUI;
		if (bar != null)
			bar.UpdateUserMoney(true);
		Destroy(gameObject);
	}
}
