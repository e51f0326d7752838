/*
 * Shows a notice about master mode with three localized texts. Init registers the popup, builds it
 * and starts the grow animation on the "Back" widget without a callback. The button closes it
 * through the close animation, which ends in Release.
 */
using UnityEngine;

public class MasterModeNotice : MonoBehaviour 
{
	#region -----SingleTon-----
	
	/// <summary>
	/// Returns the notice already in the scene, or creates one on a new GameObject; OnDestroy
	/// clears the cached reference.
	/// </summary>
	public static MasterModeNotice Instance
	{
		get{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeNotice)) as MasterModeNotice;
				
				if(!_instance) 
				{
					GameObject obj = new GameObject("MasterModeNotice");
					_instance = obj.AddComponent(typeof(MasterModeNotice)) as MasterModeNotice;
				}
			}
			return _instance;
		}
	}
	
	private static MasterModeNotice _instance = null;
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
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, null, "");
				break;
			}
		}
	}
	
	void CreatePopup()
	{		
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/MasterModeNotice")) as GameObject;
		
		GameObject objRoot	= GameObject.Find ( "UI Root" );
		
		objPrefab.transform.parent	= objRoot.transform;
		
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		
		UITexture[] texs = objPrefab.GetComponentsInChildren<UITexture>();
		
		foreach(UITexture tex in texs)
		{
			if(tex.name.Equals("NoticeText"))
			{
			}
		}
		
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		
		foreach(UILabel label in labels)
		{
			if(label.name.Equals("ModeExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_PREOPEN1");
			}
			else if(label.name.Equals("StageExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_PREOPEN2");
			}
			else if(label.name.Equals("TiaraExplain"))
			{
				label.trueTypeFont = Config.Instance.FONT;
				label.text = Extern.GetMsg("MASTER_MODE_PREOPEN3");
			}
		}
		
		// The first button in the prefab is the one that gets the close handler.
		UIButton btnClose = objPrefab.GetComponentInChildren<UIButton>();
		btnClose.onClick.Add( new EventDelegate( ClickClose ) );
	}
	
	void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Objects are destroyed in Release, which runs when the close animation has finished.
		PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
	}
	
	void Release()
	{
		Destroy(objPrefab);
		Destroy (this.gameObject);
	}
}
