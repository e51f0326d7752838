/*
 * Provides a button that spawns an item through the food truck on click and shows its "on" sprite
 * until the spawned object's callback fires.
 */
using UnityEngine;


public class FoodTruckUI : MonoBehaviour
{
    StuffItems curStuff;

    tk2dSprite m_Spr;

    public void InitBakerySpriteUI(StuffItems stuff)
    {
        curStuff = stuff;

        gameObject.name = SPRITE_UI.FoodTruckUI.ToString();
        m_Spr = gameObject.GetComponentInChildren<tk2dSprite>();

        ChangeImage("off");

        MyAssetBundle.ChangeShader(gameObject);
    }

    /// <summary>
    /// The sprite name joins item, price level and state. For example, S_21026 at price level 2
    /// when off gives "UI_S_21026_2_off".
    /// </summary>
    private void ChangeImage(string str)
    {
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
        string name = string.Format("UI_{0}_{1}_{2}", curStuff.ToString(), price_lv, str);
        m_Spr.SetSprite(name);
    }

    /// <summary>
    /// Does nothing in the tutorial.
    /// </summary>
    public void ClickFoodTruckUI()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return;

        GameObject obj = ThemeManager.Instance.m_JanpanishFoodTruck.CreateStuffFromJapanishFoodTruckUI(curStuff);
        MyCallBack callBack = obj.AddComponent<MyCallBack>();
        callBack.SetCallBack(ReturnaJpanishFoodTruckUI);
        ChangeImage("on");
    }

    /// <summary>
    /// Any message from the spawned object's callback switches the sprite back to "off".
    /// </summary>
    private void ReturnaJpanishFoodTruckUI(string str)
    {
        ChangeImage("off");
    }
}
