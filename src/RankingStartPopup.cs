using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start popup of a ranking stage (RankingStageSlot, or UpgradePopup after a retry): shows the
/// stage and the area's three ranking boosters. A booster is toggled by its button when the coins
/// cover it, a free one is always used. Start hands the chosen boosters to the lobby's
/// RANKING_STAGE_START; close just closes. The popup is the "RankingStartPopup" prefab of the
/// "ranking" bundle.
/// </summary>
public class RankingStartPopup : MonoBehaviour
{
	const int ITEM_COUNT = 3;

	private static RankingStartPopup _instance = null;

	public static RankingStartPopup GetClass()
	{
		if (_instance == null)
		{
			GameObject prefab = MyAssetBundle.LoadPrefab("ranking", "RankingStartPopup");
			GameObject go = Instantiate(prefab) as GameObject;
			_instance = go.GetComponent<RankingStartPopup>();
			if (_instance == null)
				_instance = go.AddComponent<RankingStartPopup>();
			go.transform.parent = GameObject.Find("UI Root").transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return _instance;
	}

	InGameItemV3[] m_Items = new InGameItemV3[ITEM_COUNT];
	bool[] m_bSelect = new bool[ITEM_COUNT];
	UIButton[] m_btnItem = new UIButton[ITEM_COUNT];
	bool m_bStart = false;

	void Awake()
	{
		_instance = this;
		InitData();
	}

	void OnDestroy()
	{
		_instance = null;
	}

	void InitData()
	{
		PopupUIManager.Instance.AddPopup(gameObject);

		UILabel title = transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
		title.trueTypeFont = Config.Instance.FONT;
		title.text = Extern.GetMsg("STAGE_START_TEXT2") + " " + GameExtern.Instance.RankingStage;

		for (int i = 0; i < ITEM_COUNT; i++)
		{
			m_Items[i] = JsonParse.Instance.GetRankingIngameItem(GameExtern.Instance.AreaItem, i);
			Transform slot = transform.Find("BasePanel/ItemBtn_" + i);
			if (m_Items[i] == null)
			{
				slot.gameObject.SetActive(false);
				continue;
			}

			UILabel price = slot.Find("Label_Price").gameObject.GetComponent<UILabel>();
			price.trueTypeFont = Config.Instance.FONT;
			price.text = m_Items[i].IsBuy ? Extern.GetMsg("SHOP_TEXT7") : Extern.GetByTheThousands(m_Items[i].Price.Value);

			m_btnItem[i] = slot.gameObject.GetComponent<UIButton>();
			m_btnItem[i].normalSprite = m_Items[i].Icon + (m_Items[i].IsBuy ? "_on" : "_off");
			if (!m_Items[i].IsBuy)
			{
				int index = i;
				m_btnItem[i].onClick.Add(new EventDelegate(delegate () { ClickItem(index); }));
			}
		}

		UIButton btnStart = transform.Find("BasePanel/btn_start").gameObject.GetComponent<UIButton>();
		btnStart.onClick.Add(new EventDelegate(ClickStart));

		UIButton btnExit = transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		btnExit.onClick.Add(new EventDelegate(ClickClose));

		PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject, gameObject, null);
	}

	void ClickItem(int index)
	{
		if (m_bSelect[index])
		{
			m_bSelect[index] = false;
			m_btnItem[index].normalSprite = m_Items[index].Icon + "_off";
			Sound.Play(SND.ITEM_ON_OFF_SND);
			return;
		}

		// The coins must cover every booster chosen, this one included.
		int sum = m_Items[index].Price.Value;
		for (int i = 0; i < ITEM_COUNT; i++)
		{
			if (m_bSelect[i])
				sum += m_Items[i].Price.Value;
		}
		if (ModelManager.Instance.GetUserData().Coin < sum)
		{
			Sound.Play(SND.LACK_SND);
			GameExtern.ConfirmBoxForShop(Extern.GetMsg("NOT_ENOUGH_COIN"), GoShop);
			return;
		}

		m_bSelect[index] = true;
		m_btnItem[index].normalSprite = m_Items[index].Icon + "_on";
		Sound.Play(SND.ITEM_ON_OFF_SND);
	}

	void GoShop()
	{
		StorePopupBase.Instance.Init(StoreTapKind.Coin);
	}

	/// <summary>
	/// Same item strings as the normal start popup: bought boosters by BuyID, free ones by their
	/// special item, each list joined with '|'. The free ones are in use at once; the bought ones
	/// come back in the answer.
	/// </summary>
	void ClickStart()
	{
		if (m_bStart)
			return;
		m_bStart = true;

		List<string> once = new List<string>();
		List<string> free = new List<string>();
		GameExtern.Instance.m_UseItemList.Clear();
		for (int i = 0; i < ITEM_COUNT; i++)
		{
			if (m_Items[i] == null)
				continue;
			if (m_Items[i].IsBuy)
			{
				free.Add(m_Items[i].SP_ItemID.ToString());
				GameExtern.Instance.m_UseItemList.Add(m_Items[i].SP_ItemID);
			}
			else if (m_bSelect[i])
			{
				once.Add(m_Items[i].BuyID);
			}
		}
		GameExtern.Instance.m_szUseOnceItem = string.Join("|", once.ToArray());
		GameExtern.Instance.m_szUseFreeItem = string.Join("|", free.ToArray());

		Sound.Play(SND.SELECT_BT_SND);
		RankingLobbyManager.GetClass().SendRankingStageStartPackect();
		Release();
	}

	void ClickClose()
	{
		if (m_bStart)
			return;
		Sound.Play(SND.SELECT_BT_SND);
		Release();
	}

	void Release()
	{
		PopupUIManager.Instance.RemoveObject(gameObject);
		Destroy(gameObject);
	}
}
