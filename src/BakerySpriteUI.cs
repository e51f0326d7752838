/*
 * Shows an on/off button sprite for one stuff item at its price level. A click creates the item
 * through the bakery shop and lights the button, and a callback turns it off again on failure.
 */
using UnityEngine;

public class BakerySpriteUI : MonoBehaviour
{
	private StuffItems curStuff;
	
	private tk2dSprite m_Spr;
	
	public void InitBakerySpriteUI(StuffItems stuff)
	{
		curStuff = stuff;
		gameObject.name = "BakerySpriteUI";
		
		m_Spr = gameObject.GetComponentInChildren<tk2dSprite>();
		ChangeImage("off");

		MyAssetBundle.ChangeShader(gameObject);
	}
	
	private void ChangeImage(string str)
	{
		// The level is read again on every image change, so the sprite follows price-level
		// changes.
		int lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
		string file = string.Format("UI_{0}_{1}_{2}", curStuff.ToString(), lv, str);
		m_Spr.SetSprite(file);
	}
	
	public void ClickBakerySpriteUI()
	{
		GameObject obj = ThemeManager.Instance.m_BakeryShop.CreateStuffFromBakerySpriteUI(curStuff);
		MyCallBack com = obj.AddComponent<MyCallBack>();
		com.SetCallBack(ReturnBakerySpriteUI);
		ChangeImage("on");
	}
	
	private void ReturnBakerySpriteUI(string str)
	{
		if(str.Equals("fail"))
		{
			ChangeImage("off");
		}
	}
}
