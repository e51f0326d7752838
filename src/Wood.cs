using UnityEngine;

/// <summary>
/// Pizza shop firewood pile (the "UI_S_17058" button): a tap hands out a log to drag onto the
/// oven fire (WoodFire), when the stage opens the wood.
/// </summary>
public class Wood : MonoBehaviour
{
	bool m_Open;

	public void InitWoodUI()
	{
		gameObject.name = "UI_" + StuffItems.S_17058;
		m_Open = JsonParse.Instance.IsEnableItem(GameExtern.Instance.AreaItem, GameExtern.Instance.GetStage(), StuffItems.S_17058);
		MyAssetBundle.ChangeShader(gameObject);
	}

	public void ClickWoodUI()
	{
		if (!m_Open || !TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		ThemeManager.Instance.m_PizzaShop.CreateStuffFromWoodUI(StuffItems.S_17058);
	}
}
