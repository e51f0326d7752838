/*
 * Shows an information popup about master mode. Init registers the popup, builds the prefab with
 * localized texts and starts the grow animation on the "Back" widget. Its close button plays the
 * close animation, whose end calls Release to destroy the prefab and this object.
 */
using UnityEngine;

public class MasterModeInfoPopup : MonoBehaviour 
{
	#region -----SingleTon-----
	
	/// <summary>
	/// Finds the popup in the scene or creates one; OnDestroy clears the cache so later access
	/// builds a new one.
	/// </summary>
	public static MasterModeInfoPopup Instance
	{
		get{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeInfoPopup)) as MasterModeInfoPopup;
				
				if(!_instance) 
				{
					GameObject obj = new GameObject("MasterModeInfoPopup");
					_instance = obj.AddComponent(typeof(MasterModeInfoPopup)) as MasterModeInfoPopup;
				}
			}
			return _instance;
		}
	}
	
	private static MasterModeInfoPopup _instance = null;
	#endregion
	
	GameObject objPrefab = null;
	
	UIWidget 	widgetBg = null;
	
	void OnDestroy()
	{
		_instance = null;
		
		objPrefab = null;
	}
	
	public void Init()
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup();
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{	
			if(widget.name.Equals("Back"))
			{
				widgetBg = widget;
				// No callback target is passed, so nothing is called when the open animation ends.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, null, "");
				break;
			}
		}
	}
	
	void CreatePopup()
	{		
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/MasterModeInfoPopup")) as GameObject;
		
		GameObject objRoot	= GameObject.Find ( "UI Root" );
		
		objPrefab.transform.parent	= objRoot.transform;
		
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		objPrefab.transform.localPosition = new Vector3(0.0f, -48.74f, 0.0f);		
		
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel label in labels)
		{
			// Contains rather than Equals, so any label whose name includes "TitleText" gets the
			// title.
			if(label.name.Contains("TitleText"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_TITLE");
			}
			else if(label.name.Equals("MasterExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_EXPLANATION1");
			}
			else if(label.name.Equals("TiaraExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_EXPLANATION2");
			}
			else if(label.name.Equals("StoreExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_EXPLANATION3");
			}
			else if(label.name.Equals("TimeExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				
				System.DateTime currentTime = Extern.GetCurTime();
				
				// Built from year, month and day only, so the time of day is midnight and the
				// DateTime kind is unspecified; ToLocalTime then treats it as UTC, so the label
				// shows the local clock time of a UTC midnight.
				System.DateTime parseTime = new System.DateTime((int)currentTime.Year, (int)currentTime.Month, (int)currentTime.Day);
				
				parseTime.AddDays(1.0);
				
				System.DateTime localTime = parseTime.ToLocalTime();
				
				label.text = string.Format(Extern.GetMsg("MASTER_MODE_EXPLANATION4"), localTime.ToString("HH:mm"));
			}
		}
		
		// Takes the first button found in the prefab as the close button.
		UIButton btnClose = objPrefab.GetComponentInChildren<UIButton>();
		btnClose.onClick.Add( new EventDelegate( ClickClose ) );
	}
	
	void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Release is only called after the close animation ends.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	void Release()
	{
		Destroy(objPrefab);
		Destroy (this.gameObject);
	}
}
