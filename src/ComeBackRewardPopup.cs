/*
 * Shows a seven-day comeback stamp card and animates today's stamp when it is new. Init replaces
 * any open popups with this one, builds the card and runs an opening animation that calls EndOpen.
 * EndOpen shows the helper and, if a new stamp waits, hides the close button and after one second
 * scales the stamp in; the end of that tween calls CreateRewardEffect, which restores the button.
 * ClickClose needs both the open and effect flags, runs only once, and closes with an animation
 * that ends in Release.
 */
using System.Collections.Generic;
using UnityEngine;

public class ComeBackRewardPopup : MonoBehaviour
{
	private static ComeBackRewardPopup _instance = null;

	/// <summary>
	/// Local positions of the seven day cells, with index 0 for the first day.
	/// </summary>
	private Vector3[] m_StempPos = new Vector3[7]
	{
		new Vector3(-555f, -73f, 0f),
		new Vector3(-404f, -73f, 0f),
		new Vector3(-248f, -67f, 0f),
		new Vector3(-77f, -71f, 0f),
		new Vector3(115f, -70f, 0f),
		new Vector3(312f, -63f, 0f),
		new Vector3(517f, -67f, 0f)
	};

	private GameObject objPrefab;

	private GameObject objNorma;

	private GameObject objStempCell;

	private UIWidget widgetBg;

	/// <summary>
	/// Today's stamp when it has not been shown yet, otherwise null, which skips the stamp
	/// animation.
	/// </summary>
	private UISprite sprTodayStamp;

	private bool isOpenCompleted;

	private bool isEffectCompleted;

	private bool isCloseStart;

	private UIButton btnClose;

	public static ComeBackRewardPopup Instance
	{
		get
		{
			if ((bool)_instance)
			{
				return _instance;
			}
			_instance = FindObjectOfType(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;
			if (!_instance)
			{
				GameObject gameObject = new GameObject("ComeBackRewardPopup");
				_instance = gameObject.AddComponent(typeof(ComeBackRewardPopup)) as ComeBackRewardPopup;
			}
			return _instance;
		}
	}

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objStempCell = null;
	}

	public void Init()
	{
		isOpenCompleted = false;
		isEffectCompleted = false;
		isCloseStart = false;
		PopupUIManager.Instance.Clear();
		PopupUIManager.Instance.AddPopup(base.gameObject);
		objStempCell = Resources.Load("Over100/WorldUI/StempCell") as GameObject;
		CreatePopup();
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget uIWidget in widgets)
		{
			if (uIWidget.name.Equals("Container"))
			{
				widgetBg = uIWidget;
				// EndOpen is called by name when the opening animation finishes.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, base.gameObject, "EndOpen");
				break;
			}
		}
	}

	private void EndOpen()
	{
		isOpenCompleted = true;
		CreateHelper();
		Sound.Play(SND.DAILY_CHECK_SND, false, false);
		if (sprTodayStamp != null)
		{
			btnClose.gameObject.SetActive(false);
			// The close button stays hidden until CreateRewardEffect runs.
			Invoke("StartStampEffect", 1f);
		}
		else
		{
			isEffectCompleted = true;
		}
	}

	private void StartStampEffect()
	{
		sprTodayStamp.enabled = true;
		// Scales the stamp from 2.5 down to 1 over half a second, and on finish calls
		// CreateRewardEffect by name on this object.
		TweenScale tweenScale = sprTodayStamp.gameObject.AddComponent<TweenScale>();
		tweenScale.from = new Vector3(2.5f, 2.5f, 1f);
		tweenScale.to = new Vector3(1f, 1f, 1f);
		tweenScale.duration = 0.5f;
		tweenScale.method = UITweener.Method.BounceIn;
		tweenScale.callWhenFinished = "CreateRewardEffect";
		tweenScale.eventReceiver = base.gameObject;
	}

	private void CreateRewardEffect()
	{
		DefaultToast.Instance.Init(Extern.GetMsg("CME_REWARD_MENT"), 3f, 200, 0);
		isEffectCompleted = true;
		btnClose.gameObject.SetActive(true);
	}

	private void CreateHelper()
	{
		objNorma = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-677f, -540f, 0f), DIR.LEFT, 25, objPrefab.transform);
		if (objNorma != null)
		{
			GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.HELLO, false);
		}
	}

	private void CreatePopup()
	{
		int cnt = 0;
		objPrefab = Object.Instantiate(Resources.Load("Over100/WorldUI/ComeBackRewardPopup")) as GameObject;
		GameObject gameObject = GameObject.Find("UI Root");
		objPrefab.transform.parent = gameObject.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		UI2DSprite componentInChildren = objPrefab.GetComponentInChildren<UI2DSprite>();
		// With comebackBonusDays 3, days 0 and 1 are stamped, day 2 holds today's stamp and days 3
		// to 6 stay blank; the logged Day is then 2, and it stays 0 if no day matches.
		int comebackBonusDays = ModelManager.Instance.GetDailyData().GetComebackBonusDays();
		bool comebackBonusNew = ModelManager.Instance.GetDailyData().GetComebackBonusNew();
		for (int i = 0; i < 7; i++)
		{
			GameObject stampCell = Object.Instantiate(objStempCell);
			int num = i;
			stampCell.name = "Day_" + num;
			stampCell.transform.parent = componentInChildren.gameObject.transform;
			stampCell.transform.localScale = new Vector3(1f, 1f, 1f);
			stampCell.transform.localPosition = m_StempPos[i];
			UISprite[] sprites = stampCell.GetComponentsInChildren<UISprite>();
			foreach (UISprite uISprite in sprites)
			{
				if (!uISprite.name.Equals("Stamp"))
				{
					continue;
				}
				uISprite.spriteName = "stemp_en";
				if (comebackBonusDays - 1 > i)
				{
					uISprite.enabled = true;
					// Stamps are offset by -10 to 9 units on each axis, since the int form of
					// Random.Range excludes the maximum.
					int offsetX = Random.Range(-10, 10);
					int offsetY = Random.Range(-10, 10);
					uISprite.transform.localPosition = new Vector3(offsetX, offsetY, 0f);
				}
				else if (comebackBonusDays - 1 == i)
				{
					if (comebackBonusNew)
					{
						uISprite.enabled = false;
						sprTodayStamp = uISprite;
						// The new flag is cleared as soon as the card is built, so reopening shows
						// today's stamp as already placed.
						ModelManager.Instance.GetDailyData().SetComebackBonusNew(false);
					}
					else
					{
						uISprite.enabled = true;
						int offsetX = Random.Range(-10, 10);
						int offsetY = Random.Range(-10, 10);
						uISprite.transform.localPosition = new Vector3(offsetX, offsetY, 0f);
					}
					cnt = num;
				}
				else
				{
					uISprite.enabled = false;
				}
			}
		}
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton uIButton in buttons)
		{
			if (uIButton.name.Equals("CloseBtn"))
			{
				uIButton.onClick.Add(new EventDelegate(ClickClose));
				btnClose = uIButton;
			}
		}
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Clear();
		dictionary.Add("Day", cnt);
		GameLog.Instance.LogEvent("ComeBack Reward", dictionary);
	}

	private void ClickClose()
	{
		if (isOpenCompleted && isEffectCompleted && !isCloseStart)
		{
			isCloseStart = true;
			GameExtern.Instance.m_Norma.HideNorma();
			PopupUIManager.Instance.RemoveObject(base.gameObject);
			PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, base.gameObject, "Release");
			Sound.Play(SND.SELECT_BT_SND, false, false);
			// After the close starts, the comeback shop popup opens when its status check passes.
			if (JsonParse.Instance.GetComeBackShopV3().CheckStatus())
			{
				CheerUpShopPopup.Instance.Init(E_CONDITION_SHOP.COMEBACK, null);
			}
		}
	}

	private void Release()
	{
		Object.Destroy(objPrefab);
		Object.Destroy(base.gameObject);
	}
}
