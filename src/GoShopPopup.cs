using UnityEngine;

//! @brief 팝업 화면 전환 형식.
public class GoShopPopup : MonoBehaviour
{
    GameObject objPrefab = null;

    public UILabel labelMessage = null;

    //! @brief 확인 버튼.
    UIButton btnYes = null;

    //! @brief 취소 버튼.
    UIButton btnNo = null;

    //! @brief 확인 버튼 함수.
    PopupCallBackFunc YesCallBack = null;

    //! @brief 취소 버튼 함수.
    PopupCallBackFunc NoCallBack = null;

    //! @brief 제일 바깥에 있는 배경.
    //! @warning prefab 상에 백그라운드 이름이 Back 여야 합니다.
    UIWidget widgetBg = null;

    /// <summary>
    /// Set on the first Yes or No click so a second click during the close animation runs no
    /// callback again.
    /// </summary>
    bool m_bDestory = false;

    //! @brief 팝업이 파괴될 때 호출됩니다.
    void OnDestroy()
    {
        objPrefab = null;
    }

    //! @brief 예, 아니오 팝업을 보여줍니다
    //! @param Message 출력될 라벨에 값을 입력하는 옵션.
    //! @param YesFunc 확인을 눌렀을때 호출될 함수, NULL 이 아니면 해당 함수를 호출합니다.
    //! @param NoFunc 취소를 눌렀을때 호출될 함수, NULL이 아니면 해당 함수를 호출합니다.
    public void ShowYesNoBox(string Message = "", PopupCallBackFunc YesFunc = null, PopupCallBackFunc NoFunc = null)
    {
        Init();

        YesCallBack = YesFunc;
        NoCallBack = NoFunc;

        labelMessage.text = Message;
    }

    /// <summary>
    /// The grow-edge open animation starts only if a widget named "Back" exists; ClosePopup relies
    /// on widgetBg being set.
    /// </summary>
    void Init()
    {
        PopupUIManager.Instance.AddPopup(this.gameObject);

        CreatePopup();
        UIWidget[] objWidgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widgetName in objWidgets)
        {
            if (widgetName.name.Equals("Back"))
            {
                widgetBg = widgetName;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }
    }

    void EndOpen()
    {

    }

    //! @brief 팝업 생성. prefab 위치 : Resources/Over100/UI/GoShopPopup
    void CreatePopup()
    {
        // A new prefab copy is made on every call, so calling ShowYesNoBox twice leaves the first
        // copy and its handlers alive.
        objPrefab = Object.Instantiate(Resources.Load("Over100/UI/GoShopPopup")) as GameObject;
        GameObject gamePopupParent = GameObject.Find("UI Root");
        objPrefab.transform.parent = gamePopupParent.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        // Takes the first label found in the prefab as the message label.
        labelMessage = objPrefab.GetComponentInChildren<UILabel>();
        labelMessage.trueTypeFont = Config.Instance.FONT;

        UIButton[] objButton = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton btn in objButton)
        {
            if (btn.name.Equals("YesBtn"))
            {
                btnYes = btn;
            }
            else if (btn.name.Equals("NoBtn"))
            {
                btnNo = btn;
            }
        }

        // Throws if the prefab lacks a button named YesBtn or NoBtn.
        btnYes.onClick.Add(new EventDelegate(this.ClickYes));
        btnNo.onClick.Add(new EventDelegate(this.ClickClose));
    }
    
    //! @brief 팝업 메시지 교체.
    public void SetMessage(string Message)
    {
        labelMessage.text = Message;
    }

    //! @brief 예 버튼 클릭.
    void ClickYes()
    {
        if (m_bDestory == true)
            return;

        m_bDestory = true;

        Sound.Play(SND.SELECT_BT_SND);

        //! @brief yesfunc 가 NULL 이 아니면 호출해줍니다.
        if (YesCallBack != null)
        {
            YesCallBack();
        }

        // The callback runs before the popup starts closing.
        ClosePopup();
    }

    //! @brief 아니오 버튼 클릭.
    void ClickClose()
    {
        if (m_bDestory == true)
            return;

        m_bDestory = true;

        Sound.Play(SND.SELECT_BT_SND);

        //! @brief NoFunc 가 NULL 이 아니면 호출해줍니다.
        if (NoCallBack != null)
        {
            NoCallBack();
        }

        ClosePopup();
    }

    //! @brief 팝업 닫기.
    void ClosePopup()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);

        // Release is called by name once the close animation ends; that call destroys both
        // objects.
        PopupUIManager.Instance.StartCloseShow_GrowEdge(widgetBg.gameObject, this.gameObject, "Release");
    }

    //! @brief 팝업 끄기가 완료되면 처분합니다.
    void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}
