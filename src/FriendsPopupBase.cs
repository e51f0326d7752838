/*
 * Runs a tabbed friends window that hosts four child popups, gift send, gift receive, invite and
 * competition, each reached through its own static Instance. Init registers the window with
 * PopupUIManager, builds the prefab, highlights the starting tab and starts the open animation.
 * When EndOpen runs, SetCurrentPopup hides every created child and shows or initializes the
 * selected one. Tab clicks are ignored during the open animation and while any created child
 * reports IsWait. Closing releases the children, animates the window out and finally restores the
 * money UI that Init hid.
 */
using UnityEngine;
using System;

public class FriendsPopupBase : MonoBehaviour
{
    /// <summary>
    /// Tab buttons indexed 0 send, 1 receive, 2 invite, 3 competition, filled by CreatePopup from
    /// the button names.
    /// </summary>
    private UIButton[] btnPopupKind = new UIButton[4];
    private UISprite[] sprPopupName = new UISprite[4];
    /// <summary>
    /// Each tab title's original position and, in the next array, that position moved 16 units
    /// lower, both stored in CreatePopup.
    /// </summary>
    private Vector3[] vectorPopupNameOriginPos = new Vector3[4];
    private Vector3[] vectorPopupNameNoSelectedPos = new Vector3[4];

    private static FriendsPopupBase _instance = null;
	public static FriendsPopupBase Instance
    {
		get
        {
			if (!_instance)
            {
				_instance = FindObjectOfType(typeof(FriendsPopupBase)) as FriendsPopupBase;
				if (!_instance)
                {
					var obj = new GameObject("FriendsPopupBase");
					_instance = obj.AddComponent(typeof(FriendsPopupBase)) as FriendsPopupBase;
				}
			}
			return _instance;
		}
    }

    private GameObject objPrefab;
    /// <summary>
    /// True from Init until EndOpen; the tab click handlers return early while it is set.
    /// </summary>
    private bool isOpenShowing;
    public UIWidget widgetBg;
    /// <summary>
    /// The selected tab; its integer value is matched against the btnPopupKind indices, so the enum
    /// order must follow the slot order used in CreatePopup.
    /// </summary>
    private FriendsPopupKind curPopupKind;

    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    public void Init(FriendsPopupKind Kind)
    {
        curPopupKind = Kind;
        isOpenShowing = true;

        PopupUIManager.Instance.AddPopup(gameObject);
        // Order matters: CreatePopup must fill btnPopupKind before ChangeTapButton reads it, and
        // the Back widget searched next lives in that prefab.
        CreatePopup();
        ChangeTapButton();

        // change init popup
        UIWidget[] allObject = objPrefab.GetComponentsInChildren<UIWidget>();
        // The open animation runs on the Back widget, which is also kept as widgetBg for the close
        // animation; if no Back widget is found, no open animation is started here.
        UIWidget bgWidget = Array.Find(allObject, (UIWidget a) =>
        {
            return a.name.Equals("Back");
        });

        if (bgWidget != null)
        {
            this.widgetBg = bgWidget;
            // EndOpen, named here, is the only place isOpenShowing is cleared and the first child
            // popup is shown.
            PopupUIManager.Instance.StartOpenShow_GrowEdge(bgWidget.gameObject, gameObject, "EndOpen");
        }
		GameAnalyticsManager.Instance.GAPopupLog("9. fb page show");
		// The money UI stays hidden while the window is open and is shown again in Release.
		UserMoneyUI.Instance.Hide();
    }

    void EndOpen()
    {
        isOpenShowing = false;
        SetCurrentPopup();
    }

    void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/SocialUI/FriendsPopupBase")) as GameObject;
        GameObject rootObj = GameObject.Find("UI Root");
		objPrefab.transform.parent = rootObj.transform;
        objPrefab.transform.localPosition = new Vector3(0f, 25f, 0f);
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);

        // Buttons are matched by name; each tab stores its slot in btnPopupKind and gets its
        // localized label and font.
        UIButton[] allObject = objPrefab.GetComponentsInChildren<UIButton>();
        for (int i = 0; i < allObject.Length; i++)
        {
            UIButton btn = allObject[i];
            if(btn.name.Equals("SendBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickSend));
                this.btnPopupKind[0] = btn;

                UILabel lbl = btn.transform.Find("Label").GetComponent<UILabel>();
                lbl.trueTypeFont = Config.Instance.FONT;
                lbl.text = Extern.GetMsg("FRIEND_NAME_GIFTSEND");
            }
            else if (btn.name.Equals("ReceiveBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickReceive));
                this.btnPopupKind[1] = btn;

                UILabel lbl = btn.transform.Find("Label").GetComponent<UILabel>();
                lbl.trueTypeFont = Config.Instance.FONT;
                lbl.text = Extern.GetMsg("FRIEND_NAME_GIFTRECEIVE");
            }
            else if (btn.name.Equals("InviteBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickInvite));
                this.btnPopupKind[2] = btn;

                UILabel lbl = btn.transform.Find("Label").GetComponent<UILabel>();
                lbl.trueTypeFont = Config.Instance.FONT;
                lbl.text = Extern.GetMsg("FRIEND_NAME_INVITE");

                UISprite sprite = btn.transform.Find("icon").GetComponent<UISprite>();
                sprite.spriteName = "icon_fb";
            }
            else if (btn.name.Equals("CompetitionFriendBtn"))
            {
                this.btnPopupKind[3] = btn;
                btn.onClick.Add(new EventDelegate(ClickCompetitionFriend));

                UILabel lbl = btn.transform.Find("Label").GetComponent<UILabel>();
                lbl.trueTypeFont = Config.Instance.FONT;
                lbl.text = Extern.GetMsg("FRIEND_COMPETITION_MENT1");
            }
            else if (btn.name.Equals("CloseBtn"))
            {
                btn.onClick.Add(new EventDelegate(ClickClose));
            }
        }

		// Only three title sprites are set; the competition tab has no title sprite here.
		string[] sprName = new string[3] { "title_send_en", "title_get_en", "title_invite_en" };
        UISprite[] allSprite = objPrefab.GetComponentsInChildren<UISprite>();
        for (int i = 0; i < allSprite.Length; i++)
        {
            UISprite spr = allSprite[i];
            if (spr.name.Equals("SendName"))
            {
                spr.spriteName = sprName[0];
                sprPopupName[0] = spr;
                vectorPopupNameOriginPos[0] = spr.transform.localPosition;
                // The lowered position is the origin moved down 16 units, so a title at y 40 gets
                // y 24.
                vectorPopupNameNoSelectedPos[0] = spr.transform.localPosition + new Vector3(0f, -16.0f, 0f);
            }
            else if (spr.name.Equals("ReceiveName"))
            {
				spr.spriteName = sprName[1];
                sprPopupName[1] = spr;
                vectorPopupNameOriginPos[1] = spr.transform.localPosition;
                vectorPopupNameNoSelectedPos[1] = spr.transform.localPosition + new Vector3(0f, -16.0f, 0f);
            }
            else if (spr.name.Equals("InviteName"))
            {
				spr.spriteName = sprName[2];
                sprPopupName[2] = spr;
                vectorPopupNameOriginPos[2] = spr.transform.localPosition;
                vectorPopupNameNoSelectedPos[2] = spr.transform.localPosition + new Vector3(0f, -16.0f, 0f);
            }
        }
    }

    void ChangeTapButton()
    {
        // Assumes all four slots of btnPopupKind were filled. The selected tab gets the tab1
        // sprite, a light label color, an outline and 1.1 scale, while the rest get tab2 and the
        // plain style.
        for (int i = 0; i < 4; i++)
        {
            UIButton btn = btnPopupKind[i];
            UILabel lbl = btn.transform.Find("Label").GetComponent<UILabel>();

            if (((int)curPopupKind) == i)
            {
                btn.normalSprite = "tab1";
                lbl.color = new Color(1.0f, 251.0f / 255.0f, 186.0f / 255.0f);
                lbl.effectStyle = UILabel.Effect.Outline8;
                lbl.transform.localScale = Vector3.one * 1.1f;
            }
            else
            {
                btn.normalSprite = "tab2";
                lbl.color = new Color(122.0f / 255.0f, 67.0f / 255.0f, 42.0f / 255.0f);
                lbl.effectStyle = UILabel.Effect.None;
                lbl.transform.localScale = Vector3.one;
            }
        }
    }

    void SetCurrentPopup()
    {
        // Every child already created is hidden first so only one is visible; the selected child
        // is then shown if it exists, otherwise created through Init.
        if(FriendsGiftSendPopup.IsCreatedInstance())
        {
            FriendsGiftSendPopup.Instance.Hide();
        }
        if(FriendsGiftReceivePopup.IsCreatedInstance())
        {
            FriendsGiftReceivePopup.Instance.Hide();
        }
        if (FriendsInviteSendPopup.IsCreatedInstance())
        {
            FriendsInviteSendPopup.Instance.Hide();
        }
        if (FriendsCompetitionPopup.IsCreatedInstance())
        {
            FriendsCompetitionPopup.Instance.Hide();
        }

        switch(curPopupKind)
        {
            case FriendsPopupKind.GIFT_SEND:
                {
                    if (FriendsGiftSendPopup.IsCreatedInstance())
                        FriendsGiftSendPopup.Instance.Show();
                    else
                        FriendsGiftSendPopup.Instance.Init();
                }
                break;
            case FriendsPopupKind.GIFT_RECEIVE:
                {
                    if(FriendsGiftReceivePopup.IsCreatedInstance())
                        FriendsGiftReceivePopup.Instance.Show();
                    else
                        FriendsGiftReceivePopup.Instance.Init();
                }
                break;
            case FriendsPopupKind.INVITE:
                {
                    if (FriendsInviteSendPopup.IsCreatedInstance())
                        FriendsInviteSendPopup.Instance.Show();
                    else
                        FriendsInviteSendPopup.Instance.Init();
                }
                break;
            case FriendsPopupKind.COMPETITION:
                {
                    if (FriendsCompetitionPopup.IsCreatedInstance())
                        FriendsCompetitionPopup.Instance.Show();
                    else
                        FriendsCompetitionPopup.Instance.Init();
                }
                break;
        }
    }

    // event
    void ClickSend()
    {
        // Ignored until the open animation finishes and while any created child is waiting.
        if (isOpenShowing)
        {
            return;
        }

        if (FriendsGiftSendPopup.IsCreatedInstance() == true
            && FriendsGiftSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsGiftReceivePopup.IsCreatedInstance() == true
            && FriendsGiftReceivePopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsInviteSendPopup.IsCreatedInstance() == true
            && FriendsInviteSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsCompetitionPopup.IsCreatedInstance() == true
            && FriendsCompetitionPopup.Instance.IsWait() == true)
        {
            return;
        }

        // The new kind is stored before ChangeTapButton and SetCurrentPopup, which both read it.
        curPopupKind = FriendsPopupKind.GIFT_SEND;
        ChangeTapButton();
        SetCurrentPopup();
		Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    void ClickReceive()
    {
        if (isOpenShowing)
        {
            return;
        }

        if (FriendsGiftSendPopup.IsCreatedInstance() == true
            && FriendsGiftSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsGiftReceivePopup.IsCreatedInstance() == true
            && FriendsGiftReceivePopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsInviteSendPopup.IsCreatedInstance() == true
            && FriendsInviteSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if(FriendsCompetitionPopup.IsCreatedInstance() == true
            && FriendsCompetitionPopup.Instance.IsWait() == true)
        {
            return;
        }

        curPopupKind = FriendsPopupKind.GIFT_RECEIVE;
        ChangeTapButton();
        SetCurrentPopup();
		Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    void ClickInvite()
    {
        if(isOpenShowing)
        {
            return;
        }

        if (FriendsGiftSendPopup.IsCreatedInstance() == true
            && FriendsGiftSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsGiftReceivePopup.IsCreatedInstance() == true
            && FriendsGiftReceivePopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsInviteSendPopup.IsCreatedInstance() == true
            && FriendsInviteSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsCompetitionPopup.IsCreatedInstance() == true
            && FriendsCompetitionPopup.Instance.IsWait() == true)
        {
            return;
        }

        // The invite tab does not change curPopupKind or the highlighted tab; any existing invite
        // popup is released and a fresh one initialized, then DisablePrefab is called on it.
        if (FriendsInviteSendPopup.IsCreatedInstance() == true)
        {
            FriendsInviteSendPopup.Instance.Release();
        }

        FriendsInviteSendPopup.Instance.Init();
        FriendsInviteSendPopup.Instance.DisablePrefab();
    }

    void ClickCompetitionFriend()
    {
        if(isOpenShowing)
        {
            return;
        }

        if (FriendsGiftSendPopup.IsCreatedInstance() == true
            && FriendsGiftSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsGiftReceivePopup.IsCreatedInstance() == true
            && FriendsGiftReceivePopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsInviteSendPopup.IsCreatedInstance() == true
            && FriendsInviteSendPopup.Instance.IsWait() == true)
        {
            return;
        }

        if (FriendsCompetitionPopup.IsCreatedInstance() == true
            && FriendsCompetitionPopup.Instance.IsWait() == true)
        {
            return;
        }

        // Switching to competition follows the same steps as the gift tabs once every guard has
        // passed.
        curPopupKind = FriendsPopupKind.COMPETITION;
        ChangeTapButton();
        SetCurrentPopup();
		Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    void ClickClose()
    {
        // wait
        if (FriendsGiftSendPopup.IsCreatedInstance() == true)
        {
            if(FriendsGiftSendPopup.Instance.IsWait() == true)
            {
                return;
            }
            FriendsGiftSendPopup.Instance.Release();
        }

        if (FriendsGiftReceivePopup.IsCreatedInstance() == true)
        {
            if (FriendsGiftReceivePopup.Instance.IsWait() == true)
            {
                return;
            }
            FriendsGiftReceivePopup.Instance.Release();
        }

        if (FriendsInviteSendPopup.IsCreatedInstance() == true)
        {
            if (FriendsInviteSendPopup.Instance.IsWait() == true)
            {
                return;
            }
            FriendsInviteSendPopup.Instance.Release();
        }

        if (FriendsCompetitionPopup.IsCreatedInstance() == true)
        {
            if (FriendsCompetitionPopup.Instance.IsWait() == true)
            {
                return;
            }
            FriendsCompetitionPopup.Instance.Release();
        }
        
        PopupUIManager.Instance.RemoveObject(gameObject);
        // Uses widgetBg kept in Init for the close animation and passes the name Release along
        // with it.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
    }

    void Release()
    {
        // Destroys both the instantiated prefab and this object, then brings back the money UI
        // hidden in Init.
        Destroy(objPrefab);
        Destroy(gameObject);
        UserMoneyUI.Instance.Show();
    }
}
