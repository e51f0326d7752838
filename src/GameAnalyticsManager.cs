/*
 * Turns game events into strings of colon-joined fields under a category prefix, and writes each
 * one to the Unity log through a single private Send. Nothing else is recorded. The instance is
 * found in the scene or made on first use, and Init does nothing, so no call order is required.
 */
using UnityEngine;

/// <summary>
/// The game's analytics events (game start, popups, currency flow, purchases, stage starts,
/// tutorial). The analytics SDK here records nothing, so the events are only logged.
/// </summary>
public class GameAnalyticsManager : MonoBehaviour
{
	private static GameAnalyticsManager _instance = null;

	public static GameAnalyticsManager Instance
	{
		get
		{
			if (!_instance)
			{
				// A copy already in the scene is used as it is and is not marked to survive scene
				// loads; only one made here is.
				_instance = FindObjectOfType(typeof(GameAnalyticsManager)) as GameAnalyticsManager;
				if (!_instance)
				{
					GameObject obj = new GameObject("GameAnalyticsManager");
					_instance = obj.AddComponent(typeof(GameAnalyticsManager)) as GameAnalyticsManager;
					DontDestroyOnLoad(obj);
				}
			}
			return _instance;
		}
	}

	public void Init()
	{
	}

	void Send(string eventName)
	{
		Debug.Log("GameAnalytics: " + eventName);
	}

	public void GAGameStartLog(string step)
	{
		Send("GameStart:" + step);
	}

	public void GAPopupLog(string popup)
	{
		Send("Popup:" + popup);
	}

	public void GATutorialLog(string step)
	{
		Send("Tutorial:" + step);
	}

	public void GAStageStartLog(string mode, AreaItems area, int stage)
	{
		// Enums print their names, so mode "NORMAL", area A_0019 and stage 3 give
		// "StageStart:NORMAL:A_0019:3".
		Send("StageStart:" + mode + ":" + area + ":" + stage);
	}

	public void GAMoenyGetLog(string where, string item, string currency, int amount)
	{
		// Currency and amount come before where and item, so the fields are not in parameter
		// order.
		Send("Source:" + currency + ":" + amount + ":" + where + ":" + item);
	}

	public void GAMoenyUseLog(string where, string item, string currency, int amount)
	{
		Send("Sink:" + currency + ":" + amount + ":" + where + ":" + item);
	}

	public void GAPurchaseNormalLog(string step)
	{
		Send("Purchase:" + step);
	}

	public void GAPurchaseNormalSuccess(StoreTapKind tab, string productID)
	{
		Send("Purchase:" + tab + ":" + productID);
	}

	public void GAPurchaseUserInfo(string theme, int stage, string productID)
	{
		Send("PurchaseUser:" + theme + ":" + stage + ":" + productID);
	}

	public void GAPurchaseBeautySalonLog(string step)
	{
		Send("BeautySalon:" + step);
	}

	public void GAPurchaseBeautySalonSuccess(CostumeParts part, string costumeID)
	{
		Send("BeautySalon:" + part + ":" + costumeID);
	}
}
