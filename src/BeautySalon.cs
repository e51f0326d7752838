using UnityEngine;

/// <summary>
/// The beauty salon on the world map (World/BeautySalon, secondworld BeautySalon_2): a tap opens
/// the costume shop (BeautyShopPopup).
/// </summary>
public class BeautySalon : WorldTouchObject
{
	public void InitBeautySalon()
	{
		gameObject.name = "BeautySalon";
		Place(new Vector3(1150f, 250f, -20f));
	}

	protected override void ClickObject()
	{
		Sound.Play(SND.RESTAURANT_BT_SND);
		BeautyShopPopup.Instance.Init();
	}
}
