/*
 * Shows a static help popup of localized ranking rules. Awake runs InitData as soon as GetClass
 * instantiates the prefab; it registers with PopupUIManager, sets the font and text of the title
 * and six explanation slots, hooks up the exit button and starts the open animation. Closing
 * removes the popup from the manager and destroys it, and OnDestroy clears the instance so the
 * next GetClass builds a new one.
 */
using EventData;
using SimpleJSON;
using System;
using UnityEngine;

public class RankingInfoPopup : MonoBehaviour
{
	private static RankingInfoPopup _instance = null;

	private UILabel m_labelTitleF;

	private UILabel m_labelInfo_1;

	private UILabel m_labelInfo_2;

	private UILabel m_labelInfo_3;

	private UILabel m_labelInfo_4;

	private UILabel m_labelInfo_5;

	private UILabel m_labelInfo_6;

	private UIButton m_btnExit;

	/// <summary>
	/// Lazy single instance, parented under UI Root at zero position and unit scale.
	/// </summary>
	public static RankingInfoPopup GetClass()
	{
		if (_instance == null)
		{
			GameObject original = MyAssetBundle.LoadPrefab("ranking", "RankingInfoPopup");
			GameObject gameObject = UnityEngine.Object.Instantiate(original);
			_instance = gameObject.GetComponent<RankingInfoPopup>();
			GameObject uiRoot = GameObject.Find("UI Root");
			gameObject.transform.parent = uiRoot.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		}
		return _instance;
	}

	private void OnDestroy()
	{
		_instance = null;
	}

	private void Awake()
	{
		_instance = this;
		InitData();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void InitData()
	{
		PopupUIManager.Instance.AddPopup(base.gameObject);
		m_labelTitleF = base.transform.Find("BasePanel/Label_Title_Front").gameObject.GetComponent<UILabel>();
		m_labelTitleF.trueTypeFont = Config.Instance.FONT;
		m_labelTitleF.text = Extern.GetMsg("RANKING_INFO_MENT1");
		// Message keys do not follow slot order: slot_2 shows RANKING_INFO_MENT5, slots 3 and 4
		// show MENT3 and MENT4, and slots 5 and 6 show MENT6 and MENT7.
		m_labelInfo_1 = base.transform.Find("BasePanel/slot_1/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_1.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_1.text = Extern.GetMsg("RANKING_INFO_MENT2");
		m_labelInfo_2 = base.transform.Find("BasePanel/slot_2/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_2.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_2.text = Extern.GetMsg("RANKING_INFO_MENT5");
		m_labelInfo_3 = base.transform.Find("BasePanel/slot_3/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_3.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_3.text = Extern.GetMsg("RANKING_INFO_MENT3");
		m_labelInfo_4 = base.transform.Find("BasePanel/slot_4/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_4.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_4.text = Extern.GetMsg("RANKING_INFO_MENT4");
		m_labelInfo_5 = base.transform.Find("BasePanel/slot_5/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_5.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_5.text = Extern.GetMsg("RANKING_INFO_MENT6");
		m_labelInfo_6 = base.transform.Find("BasePanel/slot_6/PanelScrollView/Explain").gameObject.GetComponent<UILabel>();
		m_labelInfo_6.trueTypeFont = Config.Instance.FONT;
		m_labelInfo_6.text = Extern.GetMsg("RANKING_INFO_MENT7");
		m_btnExit = base.transform.Find("BasePanel/btn_exit").gameObject.GetComponent<UIButton>();
		m_btnExit.onClick.Add(new EventDelegate(ClickClose));
		PopupUIManager.Instance.StartOpenShow_GrowEdge(base.gameObject, base.gameObject, null);
	}

	/// <summary>
	/// Unity destroys the object at the end of the frame, so the click sound requested afterwards
	/// still plays.
	/// </summary>
	public void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(base.gameObject);
		UnityEngine.Object.Destroy(base.gameObject);
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}

	/// <summary>
	/// Delegates to ClickClose, so it also plays the button sound.
	/// </summary>
	private void Release()
	{
		ClickClose();
	}
}
