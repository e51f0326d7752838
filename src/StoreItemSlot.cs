/*
 * Fills one shop product slot from its shop or energy data, and can later switch it to a sold-out
 * look. InitData first collects the slot's child sprites by object name. When shop data is
 * present, it turns the product's coin, gem and tiara amounts into a map from currency to count
 * and sets the badges and icon. The switch on m_slotType then lays the slot out as a money item,
 * an event or package bundle, or an energy item. The first two layouts also call InitEnergyFree
 * and InitPrice, which read m_shopData again.
 */
using UnityEngine;
using System.Collections.Generic;

public class StoreItemSlot : MonoBehaviour {

	/// <summary>
	/// Chooses which branch of InitData lays out the slot, so it must be set before InitData is
	/// called.
	/// </summary>
	public enum STORE_ITEM_SLOT_TYPE
	{
		EVENT_AND_PACKAGE = 0,
		MONEY,
		ENERGY,
	};

	public STORE_ITEM_SLOT_TYPE m_slotType;
	public InappShopV3 m_shopData;
	public EnergyShop m_energyData;

	/// <summary>
	/// Indexed by left badge code: slot 1 holds the hot sprite and slot 2 the like sprite, while
	/// slot 0 is never filled, so code 0 shows no left badge.
	/// </summary>
	UISprite[] m_sprLeftBadge = new UISprite[3];
	UISprite m_sprRightBadge;
	UISprite m_sprItemIcon;

	UISprite m_sprEnergy_Free;
	/// <summary>
	/// Three layouts, for bundles of one, two or three currencies; index count minus one is the one
	/// shown.
	/// </summary>
	UISprite[] m_sprItemCountInfo = new UISprite[3];

	UISprite m_sprCover;
	UISprite m_sprSoldOut;
	UISprite m_sprBtnSoldOut;

	/// <summary>
	/// MONEY and EVENT_AND_PACKAGE slots need shopData, and ENERGY slots need energyData.
	/// </summary>
	public void InitData(InappShopV3 shopData, EnergyShop energyData)
	{
		m_energyData = energyData;
		m_shopData = shopData;

		// 공통 Sprite 컴포넌트 가져오기
		UISprite[] sprArray = this.gameObject.GetComponentsInChildren<UISprite>();
		for(int i=0; i<sprArray.Length; i++)
		{
			if(sprArray[i].gameObject.name.Equals("Sprite_Left_Hot"))
			{
				m_sprLeftBadge[1] = sprArray[i];

				UILabel label = m_sprLeftBadge[1].transform.Find ("Label_hot").gameObject.GetComponent<UILabel>();
				if(label != null)
				{
					label.trueTypeFont = Config.Instance.FONT;
					label.text = Extern.GetMsg("SHOP_TEXT11");
				}
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_Left_Like"))
			{
				m_sprLeftBadge[2] = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_right_mark"))
			{
				m_sprRightBadge = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_icon"))
			{
				m_sprItemIcon = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Energy_Free"))
			{
				m_sprEnergy_Free = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_conut_bg_1"))
			{
				m_sprItemCountInfo[0] = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_conut_bg_2"))
			{
				m_sprItemCountInfo[1] = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_conut_bg_3"))
			{
				m_sprItemCountInfo[2] = sprArray[i];
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_cover"))
			{
				// The cover and both sold-out sprites start hidden so that only ShowSoldOut
				// reveals them.
				m_sprCover = sprArray[i];
				m_sprCover.gameObject.SetActive(false);
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_sold_out"))
			{
				m_sprSoldOut = sprArray[i];
				m_sprSoldOut.gameObject.SetActive(false);
			}
			else if(sprArray[i].gameObject.name.Equals("Sprite_btn_sold_out"))
			{
				m_sprBtnSoldOut = sprArray[i];
				m_sprBtnSoldOut.gameObject.SetActive(false);

				UILabel label = m_sprBtnSoldOut.transform.Find("Label_msg").gameObject.GetComponent<UILabel>();
				if(label != null)
				{
					label.trueTypeFont = Config.Instance.FONT;
					label.text = Extern.GetMsg("SHOP_SPECIAL_0003");
				}
			}
		}

		// Only currencies with a positive amount get an entry, so the map holds zero to three
		// pairs, and its size, count, picks the bundle layout.
		Dictionary<MoneyTypes, int> itemCountInfo = new Dictionary<MoneyTypes, int> ();
		int count = 0;
		if(m_shopData != null)
		{
			InappShopV3_Product data = m_shopData.GetProduct ();
			if(data != null)
			{
				if(data.ConyCount > 0)
					itemCountInfo[MoneyTypes.Coin] = data.ConyCount;
				if(data.GemCount > 0)
					itemCountInfo[MoneyTypes.Gem] = data.GemCount;
				if(data.TiaraCount > 0)
					itemCountInfo[MoneyTypes.Tiara] = data.TiaraCount;
			}

			count = itemCountInfo.Count; // {coin, gem, tiara} 정보의 크기
			for(int i=0; i<m_sprLeftBadge.Length; i++)
			{
				if (m_sprLeftBadge [i] == null)
					continue;
				// Only the badge whose index equals LBadge is turned on; e.g. LBadge 1 shows hot
				// and hides like, and LBadge 0 hides both because slot 0 is empty.
				if ((int)m_shopData.LBadge == i)
					m_sprLeftBadge [i].gameObject.SetActive (true);
				else
					m_sprLeftBadge [i].gameObject.SetActive (false);
			}

			// Code 0 hides the right badge; any other code picks a sprite by number, e.g. 2
			// becomes shop_badge_r_2.
			if ((int)m_shopData.RBadge == 0)
				m_sprRightBadge.gameObject.SetActive (false);
			else
			{
				m_sprRightBadge.spriteName = "shop_badge_r_" + ((int)m_shopData.RBadge).ToString();
				m_sprRightBadge.MakePixelPerfect ();
			}

			m_sprItemIcon.spriteName = m_shopData.Icon;
			m_sprItemIcon.MakePixelPerfect();
		}

		switch(m_slotType)
		{
		case STORE_ITEM_SLOT_TYPE.MONEY:
		{
			InitEnergyFree ();
			
			int itemCount = 0;
			// Keeps the value of the last pair enumerated; every stored value is positive, so with
			// a single currency this is its amount, and with none the label shows 0.
			foreach(KeyValuePair<MoneyTypes, int> pair in itemCountInfo)
			{
				if(pair.Value >= 0)
					itemCount = pair.Value;
			}

			UILabel label = this.transform.Find ("Label_count").gameObject.GetComponent<UILabel>();
			label.text = Extern.GetByTheThousands(itemCount);

			InitPrice();

			// Background 0 uses the plain box and HighLight the highlighted box; any other code
			// keeps the sprite set in the prefab.
			if((int)m_shopData.Background == 0)
			{
				UISprite sprite = this.GetComponent<UISprite>();
				sprite.spriteName = "shop_box";
			}
			else if(m_shopData.Background == BackgroundBadgeCode.HighLight)
			{
				UISprite sprite = this.GetComponent<UISprite>();
				sprite.spriteName = "shop_box2";
			}
			break;
		}

		case STORE_ITEM_SLOT_TYPE.EVENT_AND_PACKAGE:
		{
			InitEnergyFree ();

			// Shows only the layout for the current number of currencies; e.g. coin and gem give
			// count 2, so index 1 is shown, and count 0 hides all three.
			for(int i=0; i<m_sprItemCountInfo.Length; i++)
			{
				if(count - 1 == i)
					m_sprItemCountInfo[i].gameObject.SetActive(true);
				else
					m_sprItemCountInfo[i].gameObject.SetActive(false);
			}

			int curIndex = 1;
			// curIndex walks the reward icons of the shown layout, so the first pair fills
			// Sprite_reward_icon_1, the second _2, and so on; with an empty map the loop does not
			// run.
			foreach(KeyValuePair<MoneyTypes, int> pair in itemCountInfo)
			{
				UISprite sprite = m_sprItemCountInfo[count - 1].transform.Find ("Sprite_reward_icon_" + curIndex.ToString()).gameObject.GetComponent<UISprite>();
				if(sprite != null)
				{
					UILabel label = sprite.transform.Find ("Label_count").gameObject.GetComponent<UILabel>();
					label.text = Extern.GetByTheThousands(pair.Value);

					switch(pair.Key)
					{
					case MoneyTypes.Coin:
						sprite.spriteName = "shop_pack_cony";
						break;
					case MoneyTypes.Gem:
						sprite.spriteName = "shop_pack_gem";
						break;
					case MoneyTypes.Tiara:
						sprite.spriteName = "shop_pack_tiara";
						break;
					}

					sprite.MakePixelPerfect();
				}
				curIndex ++;
			}

			InitPrice();
			break;
		}

		case STORE_ITEM_SLOT_TYPE.ENERGY:
		{
			m_sprEnergy_Free.gameObject.SetActive (false);

			// badge들 꺼준다.
			for(int i=0; i<m_sprLeftBadge.Length; i++)
			{
				if(m_sprLeftBadge[i] != null)
					m_sprLeftBadge [i].gameObject.SetActive (false);
			}

			m_sprRightBadge.gameObject.SetActive (false);

			UILabel label = null;
			// A positive FreeTime shows the free-energy layout; otherwise the free labels are
			// hidden and only the charge amount goes into Label_count.
			if(m_energyData.FreeTime > 0)
			{
				m_sprItemIcon.spriteName = "EC_1003";
				m_sprItemIcon.MakePixelPerfect();
				
				label = this.transform.Find("Label_energy_free").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("STAGE_START_TEXT3");
				
				label = this.transform.Find("Label_energy_count").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = m_energyData.Charge.ToString();
				
				label = this.transform.Find("Label_count").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				// Values of 60 and above are shown in whole units of 60 by integer division, e.g.
				// 150 gives +2; smaller values pass through % 60 unchanged, e.g. 45 gives +45.
				if(m_energyData.FreeTime >= 60)
					label.text = "+" + (m_energyData.FreeTime / 60).ToString() + Extern.GetMsg("SHOP_TEXT12");
				else
					label.text = "+" + (m_energyData.FreeTime % 60).ToString() + Extern.GetMsg("SHOP_TEXT13");
			}
			else
			{
				m_sprItemIcon.spriteName = "EC_1001";
				m_sprItemIcon.MakePixelPerfect();
				
				label = this.transform.Find("Label_energy_free").gameObject.GetComponent<UILabel>();
				label.gameObject.SetActive(false);
				
				label = this.transform.Find("Label_energy_count").gameObject.GetComponent<UILabel>();
				label.gameObject.SetActive(false);
				
				label = this.transform.Find("Label_count").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = m_energyData.Charge.ToString();
				
				UISprite sprite = this.transform.Find("Sprite_energy_icon").gameObject.GetComponent<UISprite>();
				sprite.spriteName = "shop_vi_mini2";

			}
			
			// The energy price goes through SetTextIconCenter on the button, not through the price
			// label that InitPrice fills.
			SetTextIconCenter addLabel = this.transform.Find("Sprite_btn").gameObject.GetComponent<SetTextIconCenter>();
			addLabel.SetText(Extern.GetByTheThousands(m_energyData.Price), true);
			break;
		}
		};
	}

	/// <summary>
	/// Shows the free-energy strip only when the product's EnergyTime is positive and then fills
	/// its labels; a null product leaves the strip as it is.
	/// </summary>
	void InitEnergyFree()
	{
		InappShopV3_Product data = m_shopData.GetProduct ();
		if(data != null)
		{
			if(data.EnergyTime <= 0)
			{
				m_sprEnergy_Free.gameObject.SetActive (false);
			}
			else
			{
				m_sprEnergy_Free.gameObject.SetActive (true);

				UILabel label = null;
				label = m_sprEnergy_Free.transform.Find ("Label_Free").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("STAGE_START_TEXT3");
				
				label = m_sprEnergy_Free.transform.Find ("Label_Free_Count").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				// 60 or more becomes whole hours by integer division, e.g. 90 gives +1h; below 60
				// the % 60 keeps the value, e.g. 30 gives +30m.
				if(data.EnergyTime >= 60)
					label.text = "+" + (data.EnergyTime / 60).ToString() + "h";
				else
					label.text = "+" + (data.EnergyTime % 60).ToString() + "m";

				label = m_sprEnergy_Free.transform.Find ("Label_Free_msg").gameObject.GetComponent<UILabel>();
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("SHOP_TEXT7");
			}
		}
	}

	/// <summary>
	/// Writes the product's display price into the buy button label; GetProduct must return a
	/// product here.
	/// </summary>
	void InitPrice()
	{
		InappShopV3_Product data = m_shopData.GetProduct();
		UILabel label = this.transform.Find ("Sprite_btn/Label_Price").gameObject.GetComponent<UILabel>();
		label.text = data.GetDisplayPrice();
	}

	void Start () {
	
	}
	
	void Update () {
	
	}

	/// <summary>
	/// Call after InitData, which finds the cover, sold-out and badge sprites; any of them that was
	/// not found is skipped, while Sprite_btn is looked up by path and hidden.
	/// </summary>
	public void ShowSoldOut()
	{
		if(m_sprCover != null)
			m_sprCover.gameObject.SetActive(true);

		if(m_sprSoldOut != null)
			m_sprSoldOut.gameObject.SetActive(true);

		if(m_sprBtnSoldOut != null)
			m_sprBtnSoldOut.gameObject.SetActive(true);

		for(int i=0; i<m_sprLeftBadge.Length; i++)
		{
			if(m_sprLeftBadge[i] != null)
				m_sprLeftBadge[i].gameObject.SetActive(false);
		}

		if(m_sprRightBadge != null)
			m_sprRightBadge.gameObject.SetActive(false);

		this.transform.Find("Sprite_btn").gameObject.SetActive (false);
	}
}
