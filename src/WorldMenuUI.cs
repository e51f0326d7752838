using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The world map's menu (Over100/WorldUI/WorldMenuUI): a button for each window the world opens,
/// the new marks of the mailbox, the friends' gifts and the album, and the quest button, shown
/// while a guest's quest waits for its reward. The buttons obey the same checks as the world
/// (popup open, world clicks off, the tutorial's step).
/// </summary>
public class WorldMenuUI : MonoBehaviour
{
	private static WorldMenuUI _instance = null;
	public static WorldMenuUI Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(WorldMenuUI)) as WorldMenuUI;
				if (_instance == null)
				{
					GameObject obj = new GameObject("WorldMenuUI");
					_instance = obj.AddComponent(typeof(WorldMenuUI)) as WorldMenuUI;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	private GameObject objPrefab;
	private GameObject objMailNew;
	private GameObject objFriendsNew;
	private GameObject objAlbumNew;
	private GameObject objQuestBtn;
	private UILabel labelQuestCount;

	public void Init()
	{
		objPrefab = Instantiate(Resources.Load("Over100/WorldUI/WorldMenuUI")) as GameObject;
		objPrefab.transform.parent = GameObject.Find("UI Root").transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton button in buttons)
		{
			switch (button.name)
			{
			case "BtnMail": button.onClick.Add(new EventDelegate(ClickMail)); break;
			case "BtnFriends": button.onClick.Add(new EventDelegate(ClickFriends)); break;
			case "BtnChefMission": button.onClick.Add(new EventDelegate(ClickChefMission)); break;
			case "BtnDaily": button.onClick.Add(new EventDelegate(ClickDaily)); break;
			case "BtnAds": button.onClick.Add(new EventDelegate(ClickAds)); break;
			case "BtnAlbum": button.onClick.Add(new EventDelegate(ClickAlbum)); break;
			case "BtnRanking": button.onClick.Add(new EventDelegate(ClickRanking)); break;
			case "BtnStore": button.onClick.Add(new EventDelegate(ClickStore)); break;
			case "BtnQuest": button.onClick.Add(new EventDelegate(ClickQuest)); break;
			}
		}

		objMailNew = objPrefab.transform.Find("BtnMail/NewMark").gameObject;
		objFriendsNew = objPrefab.transform.Find("BtnFriends/NewMark").gameObject;
		objAlbumNew = objPrefab.transform.Find("BtnAlbum/NewMark").gameObject;
		objQuestBtn = objPrefab.transform.Find("BtnQuest").gameObject;
		// The ads of the day are offered only with the notice's ads module.
		objPrefab.transform.Find("BtnAds").gameObject.SetActive(GameSetting.Instance.CheckAdsModule());
		labelQuestCount = objPrefab.transform.Find("BtnQuest/Count").GetComponent<UILabel>();

		CheckNewMail();
		CheckNewMark();
		RefreshAlbumNewMark();
		UpdateQuestBtn();
	}

	public void IsShow(bool show)
	{
		objPrefab.SetActive(show);
	}

	/// <summary>
	/// New when a mail of the operators or a character's letter is unread.
	/// </summary>
	public void CheckNewMail()
	{
		bool isNew = ModelManager.Instance.GetMailManager().IsNew;
		foreach (OperaterMail mail in OperaterMailManager.Instance.m_OperaterMail)
		{
			if (mail.isNew)
				isNew = true;
		}
		objMailNew.SetActive(isNew);
	}

	/// <summary>
	/// New when friends' gifts wait to be received.
	/// </summary>
	public void CheckNewMark()
	{
		objFriendsNew.SetActive(FacebookSDKManager.Instance.recvGiftFriendData.Count > 0);
	}

	public void RefreshAlbumNewMark()
	{
		objAlbumNew.SetActive(ModelManager.Instance.GetScenarioData().CheckNewStoryForTotal());
	}

	/// <summary>
	/// The quest button shows how many quests are complete and waiting for their reward.
	/// </summary>
	public void UpdateQuestBtn()
	{
		int count = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete).Count;
		objQuestBtn.SetActive(count > 0);
		labelQuestCount.text = count.ToString();
	}

	public void CheckCloseQuestIcon()
	{
		UpdateQuestBtn();
	}

	private bool CanClick(string name)
	{
		if (PopupUIManager.Instance.CanNotClickButton())
			return false;
		if (WorldManager.Instance.m_bEnableClick == false)
			return false;
		if (!UITutorialManager.Instance.IsButtonDown(name))
			return false;

		Sound.Play(SND.SELECT_BT_SND);
		return true;
	}

	private void ClickMail()
	{
		if (CanClick("BtnMail"))
			MailPopup.Instance.Init();
	}

	private void ClickFriends()
	{
		if (!CanClick("BtnFriends"))
			return;

		if (FacebookSDKManager.Instance.recvGiftFriendData.Count > 0)
			FriendsPopupBase.Instance.Init(FriendsPopupKind.GIFT_RECEIVE);
		else
			FriendsPopupBase.Instance.Init(FriendsPopupKind.GIFT_SEND);
	}

	private void ClickChefMission()
	{
		if (CanClick("BtnChefMission"))
			ChefMissionPopup.Instance.Init();
	}

	private void ClickDaily()
	{
		if (CanClick("BtnDaily"))
			DailyRewardPopup.Instance.Init(true);
	}

	/// <summary>
	/// Opens once the server has told the day's ads (ADVERTISEMENT_INFO).
	/// </summary>
	private void ClickAds()
	{
		if (ModelManager.Instance.GetAdvertisementInfo().GetAdvertisementDataForDay(CompensationAdsType.AD_2003) == null)
			return;
		if (CanClick("BtnAds"))
			DailyAdsPopup.Instance.Init();
	}

	private void ClickAlbum()
	{
		if (CanClick("BtnAlbum"))
			ScenarioPopup.Instance.Init(ScenarioTapKind.Episode);
	}

	private void ClickRanking()
	{
		if (CanClick("BtnRanking"))
			WorldManager.Instance.GoRankingLobby();
	}

	private void ClickStore()
	{
		if (CanClick("BtnStore"))
			StorePopupBase.Instance.Init(StoreTapKind.Package);
	}

	/// <summary>
	/// Opens the first quest that waits for its reward.
	/// </summary>
	private void ClickQuest()
	{
		if (!CanClick("BtnQuest"))
			return;

		List<GuestQuestStruct> completeList = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
		if (completeList.Count > 0)
			QuestPopupManager.Instance.InitQuestManager(completeList[0]);
	}
}
