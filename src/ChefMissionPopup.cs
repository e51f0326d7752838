/*
 * Shows a scrollable list of in-game event missions with a detail pane, and lets the player claim
 * a mission's reward. Init loads the chefmission asset bundle, and its callback builds the popup.
 * The CreateScroll coroutine then adds one cell per frame and, once the last cell is in, selects
 * the first key. Clicking a cell moves the selection and refreshes the detail pane through
 * UpdateInfo. Claiming sends a reward request and then a social request whose reply refreshes
 * mail, and bSendPacket blocks closing and claiming while either request is in flight.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class ChefMissionPopup : MonoBehaviour
{
	/// <summary>
	/// Cached singleton; OnDestroy clears it, so a destroyed popup is looked up or created afresh.
	/// </summary>
	private static ChefMissionPopup _instance = null;

	private GameObject objPrefab;

	private UIPanel _UIPanel;

	/// <summary>
	/// Index of the cell CreateScroll builds next; it runs from 0 to maxCellCount - 1.
	/// </summary>
	private int curCellCount;

	private int maxCellCount;

	/// <summary>
	/// Stays false while cells are still being built, so ClickEventCell ignores clicks until the
	/// first selection has been made.
	/// </summary>
	private bool _isOpenCompleted;

	/// <summary>
	/// True while a reward or social request is in flight; ClickClose and ClickReward do nothing
	/// while it is set.
	/// </summary>
	private bool bSendPacket;

	private GameObject objCell;

	private UIScrollView _ScrollView;

	private UIGrid _UIGrid;

	private UIPanel _ScrollViewUIPanel;

	private UITexture largeImage;

	private UILabel titleLabel;

	private UILabel explainLabel;

	private UILabel dateLabel;

	private UILabel progressLabel;

	private UIButton rewardBtn;

	private UISprite m_sprThemaIcon;

	private UIProgressBar progressBar;

	/// <summary>
	/// Event keys in display order; each key also names its cell and is its key in m_CellDic.
	/// </summary>
	private List<string> m_ShowList = new List<string>();

	/// <summary>
	/// Key of the selected cell; empty until CreateScroll finishes.
	/// </summary>
	private string selectKey = string.Empty;

	/// <summary>
	/// The two reward slots, filled by CreatePopup from sprites named Reward_0 and Reward_1.
	/// </summary>
	private UISprite[] rewardSpr = new UISprite[2];

	/// <summary>
	/// Maps an event key to its cell object, so the selection marker can be toggled by key.
	/// </summary>
	private Dictionary<string, GameObject> m_CellDic = new Dictionary<string, GameObject>();

	public static ChefMissionPopup Instance
	{
		// Returns the cached instance, else any ChefMissionPopup already in the scene, else a new
		// one on a fresh GameObject.
		get
		{
			if ((bool)_instance)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(ChefMissionPopup)) as ChefMissionPopup;
			if (!_instance)
			{
				GameObject gameObject = new GameObject("ChefMissionPopup");
				_instance = gameObject.AddComponent(typeof(ChefMissionPopup)) as ChefMissionPopup;
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objCell = null;
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Setup continues in LoadChefMissionDone once the chefmission bundle has loaded.
	/// </summary>
	public void Init()
	{
		LoadMyAssetBundle.Instance.Load("chefmission", LoadChefMissionDone, true);
	}

	private void LoadChefMissionDone()
	{
		m_ShowList = InGameEvent.Instance.GetInGameKey();
		curCellCount = 0;
		maxCellCount = m_ShowList.Count;
		objCell = MyAssetBundle.LoadPrefab("chefmission", "ChefMissionCell");
		PopupUIManager.Instance.AddPopup(base.gameObject);
		CreatePopup();
		// With no keys no cell is built, so no selection is made and the detail pane is never
		// filled.
		if (maxCellCount > 0)
		{
			_isOpenCompleted = false;
			StartCoroutine("CreateScroll");
		}
	}

	/// <summary>
	/// Instantiates the popup under UI Root and finds its widgets by object name, so these names
	/// must match the prefab for the fields to be set.
	/// </summary>
	private void CreatePopup()
	{
		objPrefab = Object.Instantiate(MyAssetBundle.LoadPrefab("chefmission", "ChefMissionPopup"));
		GameObject gameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = gameObject.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel uILabel in labels)
		{
			// Title matches by substring, while the other labels match by exact name.
			if (uILabel.name.Contains("Title"))
			{
				uILabel.trueTypeFont = Config.Instance.FONT;
				uILabel.text = Extern.GetMsg("CME_MAIN_TITLE");
			}
			else if (uILabel.name.Equals("Explain"))
			{
				uILabel.trueTypeFont = Config.Instance.FONT;
				explainLabel = uILabel;
			}
			else if (uILabel.name.Equals("Date"))
			{
				uILabel.trueTypeFont = Config.Instance.FONT;
				dateLabel = uILabel;
			}
			else if (uILabel.name.Equals("Count"))
			{
				progressLabel = uILabel;
			}
		}
		_ScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
		_UIGrid = _ScrollView.GetComponentInChildren<UIGrid>();
		_ScrollViewUIPanel = _ScrollView.GetComponent<UIPanel>();
		largeImage = objPrefab.GetComponentInChildren<UITexture>();
		progressBar = objPrefab.GetComponentInChildren<UIProgressBar>();
		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		foreach (UISprite uISprite in sprites)
		{
			if (uISprite.name.Contains("Reward_"))
			{
				// The number after Reward_ picks the slot, so Reward_1 goes to rewardSpr[1].
				int num = System.Convert.ToInt32(uISprite.name.Replace("Reward_", string.Empty));
				rewardSpr[num] = uISprite;
			}
			else if (uISprite.name.Contains("Sprite_thema_icon"))
			{
				m_sprThemaIcon = uISprite;
				// The theme icon starts hidden; UpdateInfo shows it only for missions tied to one
				// area.
				m_sprThemaIcon.gameObject.SetActive(false);
			}
		}
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton uIButton in buttons)
		{
			if (uIButton.name.Equals("CloseBtn"))
			{
				uIButton.onClick.Add(new EventDelegate(ClickClose));
			}
			if (uIButton.name.Equals("RewardBtn"))
			{
				uIButton.onClick.Add(new EventDelegate(ClickReward));
				rewardBtn = uIButton;
			}
		}
	}

	/// <summary>
	/// Builds one cell, waits a frame, then starts itself again for the next index. With 3 keys it
	/// runs for indices 0, 1 and 2, and the first key is selected after the third cell.
	/// </summary>
	private IEnumerator CreateScroll()
	{
		bool load = CreateCell(curCellCount);
		// Yielding a plain bool makes Unity resume the coroutine on the next frame.
		yield return load;
		if (curCellCount < maxCellCount - 1)
		{
			curCellCount++;
			StartCoroutine("CreateScroll");
			yield break;
		}
		_isOpenCompleted = true;
		// The first key is selected by default once the open flag is set.
		selectKey = m_ShowList[0];
		UpdateInfo(selectKey);
	}

	/// <summary>
	/// Builds the cell for one key: a picture from the event's ResourceID, every label set to the
	/// title, and status icons. The cell's button passes the cell object itself to ClickEventCell.
	/// </summary>
	private bool CreateCell(int Index)
	{
		if (Index >= m_ShowList.Count)
		{
			return true;
		}
		GameObject gameObject = Object.Instantiate(objCell);
		// The cell is named by its key, so ClickEventCell recovers the key from obj.name.
		gameObject.name = m_ShowList[Index];
		gameObject.transform.parent = _UIGrid.gameObject.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		m_CellDic.Add(gameObject.name, gameObject);
		InGameEventData inGameData = InGameEvent.Instance.GetInGameData(m_ShowList[Index]);
		UITexture componentInChildren = gameObject.GetComponentInChildren<UITexture>();
		Texture tex = MyAssetBundle.LoadTexture("chefmission", inGameData.ResourceID);
		GameExtern.ChangeUITextures(componentInChildren, tex, 1f, 1f);
		UILabel[] labels = gameObject.GetComponentsInChildren<UILabel>();
		foreach (UILabel uILabel in labels)
		{
			uILabel.trueTypeFont = Config.Instance.FONT;
			uILabel.text = inGameData.Title;
		}
		UISprite[] sprites = gameObject.GetComponentsInChildren<UISprite>();
		foreach (UISprite uISprite in sprites)
		{
			// The selection marker starts hidden; UpdateInfo turns it on for the selected cell.
			if (uISprite.name.Equals("SelectImg"))
			{
				uISprite.enabled = false;
			}
			if (uISprite.name.Equals("RewardIcon"))
			{
				// Status 2 shows the reward icon and status 0 the complete icon; UpdateInfo
				// applies the same rule again.
				if (inGameData.Status == 2)
				{
					uISprite.enabled = true;
				}
				else
				{
					uISprite.enabled = false;
				}
			}
			if (!uISprite.name.Equals("CompleteIcon"))
			{
				continue;
			}
			uISprite.spriteName = "complete_en";
			if (inGameData.Status == 0)
			{
				uISprite.enabled = true;
			}
			else
			{
				uISprite.enabled = false;
			}
		}
		UIButton componentInChildren2 = gameObject.GetComponentInChildren<UIButton>();
		// Bound by method name, with the cell as its single GameObject argument.
		EventDelegate eventDelegate = new EventDelegate(this, "ClickEventCell");
		eventDelegate.parameters[0] = new EventDelegate.Parameter();
		eventDelegate.parameters[0].obj = gameObject;
		eventDelegate.parameters[0].expectedType = typeof(GameObject);
		EventDelegate.Add(componentInChildren2.onClick, eventDelegate);
		// The grid and panel are refreshed after each cell, so the list grows frame by frame.
		_UIGrid.Reposition();
		_ScrollViewUIPanel.Refresh();
		return true;
	}

	private void ClickEventCell(GameObject obj)
	{
		// Ignores clicks made before the list is complete and clicks on the cell already selected.
		if (_isOpenCompleted && !selectKey.Equals(obj.name))
		{
			UnselectCell(selectKey);
			selectKey = obj.name;
			UpdateInfo(selectKey);
		}
	}

	/// <summary>
	/// Fills the detail pane for one key: the full-size image from ResourceID plus _FULL, up to two
	/// reward slots, the explanation, progress, end date and reward button. It then marks the key's
	/// cell selected, so the caller must first clear the previous cell's marker, as ClickEventCell
	/// does.
	/// </summary>
	private void UpdateInfo(string key)
	{
		InGameEventData inGameData = InGameEvent.Instance.GetInGameData(key);
		Texture tex = MyAssetBundle.LoadTexture("chefmission", inGameData.ResourceID + "_FULL");
		GameExtern.ChangeUITextures(largeImage, tex, 1f, 1f);
		// Both slots are reset first, so a mission with one reward does not keep the previous
		// mission's second slot.
		for (int i = 0; i < 2; i++)
		{
			rewardSpr[i].spriteName = "item_empty";
			UILabel componentInChildren = rewardSpr[i].GetComponentInChildren<UILabel>();
			componentInChildren.text = string.Empty;
			rewardSpr[i].enabled = false;
		}
		// Rewards beyond the second are not shown.
		for (int j = 0; j < inGameData.Reward.Count && j < 2; j++)
		{
			rewardSpr[j].enabled = true;
			MoneyTypes key2 = inGameData.Reward[j].Key;
			int value = inGameData.Reward[j].Value;
			rewardSpr[j].spriteName = GetSpriteName(key2, inGameData.Status);
			UILabel componentInChildren2 = rewardSpr[j].GetComponentInChildren<UILabel>();
			componentInChildren2.text = value.ToString();
		}
		AREA area = inGameData.Area;
		if (area == AREA.ALL)
		{
			explainLabel.text = inGameData.Explain;
			m_sprThemaIcon.gameObject.SetActive(false);
		}
		else
		{
			// For one theme area, the explanation is a format string given the theme name, and the
			// icon sprite is thema_ plus the enum's name.
			string text = string.Format(inGameData.Explain, GameExtern.Instance.GetThemeName((AreaItems)inGameData.Area));
			explainLabel.text = text;
			m_sprThemaIcon.spriteName = "thema_" + inGameData.Area;
			m_sprThemaIcon.gameObject.SetActive(true);
		}
		progressLabel.text = inGameData.ProgressCount();
		progressBar.value = inGameData.ProgressPercent();
		dateLabel.text = inGameData.LimitEventDate();
		rewardBtn.normalSprite = GetRewardBtnName(inGameData.Status);
		UISprite[] sprites = m_CellDic[key].GetComponentsInChildren<UISprite>();
		foreach (UISprite uISprite in sprites)
		{
			if (uISprite.name.Equals("SelectImg"))
			{
				uISprite.enabled = true;
			}
			if (uISprite.name.Equals("RewardIcon"))
			{
				if (inGameData.Status == 2)
				{
					uISprite.enabled = true;
				}
				else
				{
					uISprite.enabled = false;
				}
			}
			if (!uISprite.name.Equals("CompleteIcon"))
			{
				continue;
			}
			uISprite.spriteName = "complete_en";
			if (inGameData.Status == 0)
			{
				uISprite.enabled = true;
			}
			else
			{
				uISprite.enabled = false;
			}
		}
	}

	private void UnselectCell(string key)
	{
		UISprite[] sprites = m_CellDic[key].GetComponentsInChildren<UISprite>();
		foreach (UISprite uISprite in sprites)
		{
			if (uISprite.name.Equals("SelectImg"))
			{
				uISprite.enabled = false;
			}
		}
	}

	/// <summary>
	/// Maps a reward type to its icon name, and status 0 adds _off: a coin on a status 0 mission
	/// gives item_cony_off. A type not listed gives an empty base name.
	/// </summary>
	private string GetSpriteName(MoneyTypes type, int status)
	{
		string empty = string.Empty;
		switch (type)
		{
		case MoneyTypes.Gem:
			empty = "item_gem";
			break;
		case MoneyTypes.Coin:
			empty = "item_cony";
			break;
		case MoneyTypes.Energy:
			empty = "item_energy";
			break;
		case MoneyTypes.FreeEngrgy:
			empty = "item_energyfree";
			break;
		case MoneyTypes.Tiara:
			empty = "item_tiara";
			break;
		case MoneyTypes.Ticket:
			empty = "item_ticket";
			break;
		}
		if (status == 0)
		{
			empty += "_off";
		}
		return empty;
	}

	/// <summary>
	/// Status 2 gives reward_on_en, 1 gives reward_off_en and 0 gives reward_complete_en; any other
	/// status gives just _en.
	/// </summary>
	private string GetRewardBtnName(int status)
	{
		string empty = string.Empty;
		switch (status)
		{
		case 0:
			empty = "reward_complete";
			break;
		case 1:
			empty = "reward_off";
			break;
		case 2:
			empty = "reward_on";
			break;
		}
		empty += "_en";
		return empty;
	}

	private void ClickClose()
	{
		// Closing waits until no request is pending.
		if (!bSendPacket)
		{
			// CancelInvoke stops any pending Invoke calls on this component.
			CancelInvoke();
			PopupUIManager.Instance.RemoveObject(base.gameObject);
			Release();
		}
	}

	private void Release()
	{
		Object.Destroy(objPrefab);
		Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Only a selected mission with status 2 is sent for claiming.
	/// </summary>
	private void ClickReward()
	{
		if (bSendPacket)
		{
			return;
		}
		InGameEventData inGameData = InGameEvent.Instance.GetInGameData(selectKey);
		if (inGameData != null && inGameData.Status == 2)
		{
			SendChefMissionRewardPacket(inGameData.EventCode);
		}
	}

	private void SendChefMissionRewardPacket(string code)
	{
		// Set before sending and cleared by the reply handlers.
		bSendPacket = true;
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		request.JsonInsertString(code, "ingame_evt_code");
		request.DoneFun = RecvChefMissionRewardPacket;
		request.m_nCmd = Cmds.CHEFMISSION_REWARD;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// On failure the flag is cleared so the player can retry. On success the social request
	/// follows, and the pane is refreshed at once, before that request's reply arrives.
	/// </summary>
	private void RecvChefMissionRewardPacket(JSONNode response, Errors error)
	{
		if (error != 0)
		{
			bSendPacket = false;
		}
		else
		{
			SendSocialPacket();
			UpdateInfo(selectKey);
		}
	}

	/// <summary>
	/// Plays the money effect at pos and logs the amount to analytics for gem, coin, tiara, ticket
	/// and energy. FreeEngrgy gets the effect but no log, and a count of zero or less does nothing.
	/// </summary>
	private void RewardEffect(MoneyTypes type, int cnt, Vector3 pos)
	{
		if (cnt <= 0)
		{
			return;
		}
		GameExtern.Instance.CreateInGameMoneyEffect(type, cnt, pos, null);
		switch (type)
		{
		case MoneyTypes.Gem:
			GameAnalyticsManager.Instance.GAMoenyGetLog("chef mission competition", "ChefMission", "Gems", cnt);
			break;
		case MoneyTypes.Coin:
			GameAnalyticsManager.Instance.GAMoenyGetLog("chef mission competition", "ChefMission", "Conys", cnt);
			break;
		case MoneyTypes.Tiara:
			GameAnalyticsManager.Instance.GAMoenyGetLog("chef mission competition", "ChefMission", "Tiara", cnt);
			break;
		case MoneyTypes.Ticket:
			GameAnalyticsManager.Instance.GAMoenyGetLog("chef mission competition", "ChefMission", "Ticket", cnt);
			break;
		case MoneyTypes.Energy:
			GameAnalyticsManager.Instance.GAMoenyGetLog("chef mission competition", "ChefMission", "Vitamins", cnt);
			break;
		}
	}

	private void SendSocialPacket()
	{
		bSendPacket = true;
		ModelManager instance = ModelManager.Instance;
		Request request = new GameObject("Request").AddComponent<Request>();
		request.JsonInsertString(instance.GetSessionKey(), "session_key");
		request.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
		request.DoneFun = RecvSocialPacket;
		request.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(request);
	}

	/// <summary>
	/// The flag is cleared whatever the result. On success the reply's gift post_list goes to the
	/// mail manager, and in either world scene the world menu checks for new mail.
	/// </summary>
	private void RecvSocialPacket(JSONNode response, Errors error)
	{
		bSendPacket = false;
		if (error == 0)
		{
			DefaultToast.Instance.Init(Extern.GetMsg("CME_REWARD_MENT"), 3f, 0, 0);
			OperaterMailManager.Instance.Init(response["gift"]["post_list"] as JSONArray);
			if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
			{
				if (WorldMenuUI.IsCreatedInstance())
				{
					WorldMenuUI.Instance.CheckNewMail();
				}
			}
		}
	}
}
