/*
 * Shows one local mail message in a popup. Init looks up the mail by ID, marks it read, builds the
 * popup prefab under "UI Root" and starts the grow-in on its "Bg" widget. When that animation
 * calls back EndOpen, the sender's character is spawned below the panel and slid up into view. The
 * close button does nothing until that callback has run. Closing removes the character and plays
 * the close animation, and then Release destroys the prefab and this object; the static Instance
 * finds an existing component or creates one, and OnDestroy clears it so the next access starts
 * fresh.
 */
using UnityEngine;
using System;
using System.Collections;

public class MessageDetailPopup : MonoBehaviour
{
    private GameObject objPrefab;
    private MailData _MailData;
    private UIPanel _UIPanel;
    private UIWidget widgetBg;
    private string strSenderID = string.Empty;
    private GameObject objCharacter;
    private Spine.Unity.SkeletonAnimation saCharacter;
    private bool isOpenCompleted = false;

    #region Instance
    private static MessageDetailPopup _instance = null;
    public static MessageDetailPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(MessageDetailPopup)) as MessageDetailPopup;
                if (!_instance)
                {
                    var obj = new GameObject("MessageDetailPopup");
                    _instance = obj.AddComponent(typeof(MessageDetailPopup)) as MessageDetailPopup;
                }
            }
            return _instance;
        }
    }
    #endregion

    void OnDestroy()
    {
        _instance = null;
        objPrefab = null;
    }

    /// <summary>
    /// ID is compared with the string form of each local mail's ID, so "17" finds the mail whose ID
    /// is 17, and the first match is used.
    /// </summary>
    public void Init(string ID)
    {
        isOpenCompleted = false;

        PopupUIManager.Instance.AddPopup(this.gameObject);

        _MailData = ModelManager.Instance.GetMailManager().GetLocalMailList().Find(item => item.ID.ToString().Equals(ID));
        if (_MailData != null)
            ModelManager.Instance.GetMailManager().ReadLocalMail(_MailData.ID);
        // The mail's Icon serves as the sender key that CreateCharacter and ClickClose test
        // against "C_0000".
        strSenderID = _MailData.Icon;

        CreatePopup();

        // CreatePopup must run first, because objPrefab and _UIPanel are set there. Only the first
        // widget named "Bg" is animated, and "EndOpen" names the method called when its grow-in
        // ends.
        UIWidget[] widgetArr = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in widgetArr)
        {
            if (widget.name.Equals("Bg"))
            {
                widgetBg = widget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }
        Sound.Play(SND.MAIL_SND);
    }

    void EndOpen()
    {
        isOpenCompleted = true;
        CreateCharacter();
    }

    /// <summary>
    /// The character starts at local y -1080 under the popup and tweens to y -680 over 0.5 seconds,
    /// a rise of 400 units. Its sorting order is one above the panel's, so it draws over the popup.
    /// </summary>
    void CreateCharacter()
    {
        if (strSenderID.Equals("C_0000"))
        {
            objCharacter = GameExtern.Instance.m_Norma.ShowNorma(new Vector3(-550, -1080, 0), DIR.LEFT, _UIPanel.sortingOrder + 1, objPrefab.transform);
            if( objCharacter != null )
                GameExtern.Instance.m_Norma.SetNormaMotion(NORMA_MOTION.HELLO, false);
        }
        else
        {
            // Any other sender loads a prefab by path, e.g. icon "C_0012" loads
            // "Customer/C_0012_Prefab". It is then mirrored with a 180 degree Y rotation and loops
            // "wait_1".
            objCharacter = Instantiate(Resources.Load(string.Format("Customer/{0}_Prefab", strSenderID))) as GameObject;
            objCharacter.transform.parent = objPrefab.transform;
            objCharacter.gameObject.layer = objPrefab.layer;
            objCharacter.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
            objCharacter.transform.localPosition = new Vector3(-550, -1080, 0);
            objCharacter.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 0));
            saCharacter = objCharacter.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            saCharacter.gameObject.layer = objPrefab.layer;
            saCharacter.gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
            saCharacter.skeleton.SetToSetupPose();
            saCharacter.state.SetAnimation(0, "wait_1", true);
        }

        Hashtable itweenHT = new Hashtable();
        itweenHT.Add("islocal", true);
        itweenHT.Add("y", -680);
        itweenHT.Add("time", 0.5f);
        itweenHT.Add("easetype", iTween.EaseType.easeOutCubic);
        iTween.MoveTo(objCharacter, itweenHT);
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/MessageDetailPopup")) as GameObject;
        GameObject objRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        _UIPanel = objPrefab.GetComponent<UIPanel>();

        UILabel[] labelArr = objPrefab.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labelArr)
        {
            if (label.name.Equals("MsgLabel"))
            {
                label.trueTypeFont = Config.Instance.FONT;
                label.text = _MailData.Content;
            }
        }

        UIButton[] btnArr = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in btnArr)
        {
            if (btn.name.Equals("CloseBtn"))
                btn.onClick.Add(new EventDelegate(ClickClose));
        }
    }

    /// <summary>
    /// isOpenCompleted blocks closing until EndOpen has created the character, so there is a
    /// character to remove. The "C_0000" character is hidden through GameExtern instead of being
    /// destroyed.
    /// </summary>
    void ClickClose()
    {
        if (isOpenCompleted == false)
            return;

        if (strSenderID.Equals("C_0000"))
            GameExtern.Instance.m_Norma.HideNorma();
        else
            Destroy(objCharacter);

        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
        Sound.Play(SND.SELECT_BT_SND);
    }

    /// <summary>
    /// Called by name when the close animation passed to StartCloseShow_GrowEdge ends.
    /// </summary>
    void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}
