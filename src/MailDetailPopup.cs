/*
 * Shows one operator mail, found by post_id, in a popup with grow-edge open and close animations.
 * Init looks up the mail, marks it read, builds the prefab and starts the open animation on the
 * Back widget, passing EndOpen by name. EndOpen is the only place that sets isOpenCompleted, and
 * ClickClose ignores clicks until it has run. Closing unregisters the popup and starts the close
 * animation with Release, which destroys the prefab and this object.
 */
using UnityEngine;

public class MailDetailPopup : MonoBehaviour {

	private static MailDetailPopup _instance = null;
	
	public static MailDetailPopup Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType (typeof(MailDetailPopup)) as MailDetailPopup;
				
				if (!_instance) {
					GameObject container = new GameObject("MailDetailPopup");
					_instance = container.AddComponent (typeof(MailDetailPopup)) as MailDetailPopup;
				}
			}
			
			return _instance;
		}
	}

	private void OnDestroy () {
		_instance = null;
		
		objPrefab = null;
	}
	
	private GameObject objPrefab;
	private OperaterMail			_OperaterMail;
	
	private UIWidget widgetBg;
	
	/// <summary>
	/// Reset in Init so a close click during the open animation does nothing.
	/// </summary>
	private bool isOpenCompleted = false;

	public void Init (string ID)
	{
		isOpenCompleted = false;

		// Lookup by post_id; a missing ID removes this popup before anything is created.
		_OperaterMail			=	OperaterMailManager.Instance.m_OperaterMail.Find(item => item.post_id.Equals(ID));

		if (_OperaterMail == null)
		{
			Destroy (gameObject);
			return;
		}

		PopupUIManager.Instance.AddPopup (gameObject);

		if (_OperaterMail != null)
		{
			OperaterMailManager.Instance.ReadMail(ID,_OperaterMail.expire_date);
		}

		CreatePopup ();
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach (UIWidget widget in widgets)
		{
			if(widget.name.Equals("Back"))
			{
				widgetBg	=	widget;
				// Only the first widget named Back is used; the loop stops once found.
				PopupUIManager.Instance.StartOpenShow_GrowEdge( widget.gameObject,gameObject, "EndOpen" );
				break;
			}
		}
		
		Sound.Play (SND.MAIL_SND);
	}

	void EndOpen()
	{
		isOpenCompleted = true;
	}
	
	void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load ("Over100/WorldUI/MailDetailPopup")) as GameObject;
		
		GameObject uiRootObj						= GameObject.Find("UI Root");
		objPrefab.transform.parent					= uiRootObj.transform; 
		objPrefab.transform.localScale				= new Vector3(1f,1f,1f);
		
		UILabel[] labels = objPrefab.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			// Every label, named or not, gets the font for the mail's language.
			label.trueTypeFont		=	Config.Instance.GetFontForType( _OperaterMail.m_languageType );

			if(label.name.Equals("TitleLabel"))
			{
				label.text = _OperaterMail.title;
			}
			else
			{
				if(label.name.Equals("MsgLabel"))
				{
					label.text = _OperaterMail.content;
				}
				else
				{
					if(label.name.Equals("LimitLabel"))
					{
						// The expiry date is converted to local time and formatted into the
						// MAIL_DEADLINE message.
						System.DateTime dt = _OperaterMail.expire_date.ToLocalTime();
						label.text = string.Format (Extern.GetMsg("MAIL_DEADLINE"), dt.ToString ("yyyy/MM/dd HH:mm"));
					}
				}
			}
		}
		
		UIButton[] buttons = objPrefab.GetComponentsInChildren<UIButton>();
		foreach (UIButton btn in buttons)
		{
			if(btn.name.Equals("CloseBtn"))
			{
				btn.onClick.Add( new EventDelegate( ClickClose ) );
			}
		}
	}
	
	private void ClickClose()
	{
		if ( !isOpenCompleted)
		{
			return;
		}

		// Unregisters before the close animation starts, so the popup manager stops tracking it
		// while Release is still pending.
		PopupUIManager.Instance.RemoveObject (gameObject);

		PopupUIManager.Instance.StartCloseShow_GrowEdge (widgetBg.gameObject, gameObject, "Release");
		  
		Sound.Play (SND.SELECT_BT_SND);


	}
	
	private void Release()
	{
		Destroy (objPrefab);
		
		Destroy (gameObject);
	}
}
