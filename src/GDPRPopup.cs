/*
 * Shows the privacy-policy consent popup and records the player's agreement in Config. GetClass
 * loads the prefab when none exists, parents it under the UI root, and keeps it in a static field
 * until the object is destroyed. The caller must then call initData, which finds the child
 * widgets, wires the buttons, fills the policy text and one link slot per JsonParse entry, and
 * opens the popup through PopupUIManager. Agreeing saves the policy version, the date and a send
 * flag, hands off to GlobalTitleManager and closes; declining closes only in the world scenes and
 * otherwise returns to the title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GDPRPopup : MonoBehaviour
{
    UIButton m_btnAgree;
    UIButton m_btnNo;

    UIButton m_btnViewEvdalinGDPR;
    UIButton m_btnExit;

    UILabel m_labelPolicyInfo;
    UILabel m_labelAgreeDate;

    string m_strEvdalinUrl;

    /// <summary>
    /// GetClass reuses this while it is set; OnDestroy clears it.
    /// </summary>
    private static GDPRPopup _instance = null;

    /// <summary>
    /// Builds or returns the popup but does not call initData, so nothing is wired or shown until
    /// the caller does.
    /// </summary>
    public static GDPRPopup GetClass()
    {
        if (_instance == null)
        {
            GameObject obj = Resources.Load("Over100/GDPRUI/GDPRPopup") as GameObject;

            GameObject popup_body = GameObject.Instantiate(obj) as GameObject;
            _instance = popup_body.GetComponent<GDPRPopup>();

            GameObject popup_body_parent = GameObject.Find("UI Root");
            popup_body.transform.parent = popup_body_parent.transform;
            popup_body.transform.localPosition = Vector3.zero;
            popup_body.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        return _instance;
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 팝업이 파괴될 때 호출
    //!
    void OnDestroy()
    {
        // Clearing the static lets the next GetClass build a new popup instead of returning a
        // destroyed one.
        _instance = null;
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 초기 데이타 셋팅
    //!
    public void initData()
    {
        // Each lookup assumes the child path exists in the prefab; a missing one throws before the
        // popup is registered.
        m_btnAgree = this.transform.Find("PanelMain/btn_yes").gameObject.GetComponent<UIButton>();
        m_btnNo = this.transform.Find("PanelMain/btn_no").gameObject.GetComponent<UIButton>();

        m_btnViewEvdalinGDPR = this.transform.Find("PanelBase/btn_view_evdalin_gdpr").gameObject.GetComponent<UIButton>();
        m_labelPolicyInfo = this.transform.Find("PanelMain/PanelScrollView/Label_info").gameObject.GetComponent<UILabel>();
        m_labelAgreeDate = this.transform.Find("PanelMain/Label_Agreement_Date").gameObject.GetComponent<UILabel>();

        m_btnExit = this.transform.Find("PanelMain/btn_exit").gameObject.GetComponent<UIButton>();


        m_btnViewEvdalinGDPR.onClick.Add(new EventDelegate(this.OnBtnViewEvdalinGDPR));

        // On the title scene the exit button is hidden and gets no handler; elsewhere it closes
        // the popup.
        if (Extern.m_CurScene == SCENE.TITLE)
        {
            m_btnExit.gameObject.SetActive(false);
        }
        else
        {
            m_btnExit.onClick.Add(new EventDelegate(this.OnBtnExit));
        }

        m_labelPolicyInfo.text = JsonParse.Instance.GetPrivacyPolicyPolicy();

        // Once agreed, the stored date replaces the agree and no buttons; otherwise the date
        // caption is hidden and both buttons are wired.
        if (Config.Instance.CheckGDPRAgree()) // 동의한 상태
        {
            m_labelAgreeDate.text = Config.Instance.AGREE_TIME_FOR_GDPR;
            m_btnAgree.gameObject.SetActive(false);
            m_btnNo.gameObject.SetActive(false);
            m_labelAgreeDate.gameObject.SetActive(true);

            this.transform.Find("PanelMain/Label_Sub_text_0").gameObject.SetActive(false);
        }
        else
        {
            this.transform.Find("PanelMain/Label_Agreement_Date_text").gameObject.SetActive(false);
            m_btnAgree.onClick.Add(new EventDelegate(this.OnBtnAgree));
            m_btnNo.onClick.Add(new EventDelegate(this.ClickClose));
            m_btnAgree.gameObject.SetActive(true);
            m_btnNo.gameObject.SetActive(true);
            m_labelAgreeDate.gameObject.SetActive(false);
        }

        UIScrollView scrollView = this.transform.Find("PanelSub/PanelScrollView").gameObject.GetComponent<UIScrollView>();
        UIGrid grid = this.transform.Find("PanelSub/PanelScrollView/Grid").gameObject.GetComponent<UIGrid>();

        List<KeyValuePair<string, string>> listLink = JsonParse.Instance.GetPrivacyPolicyLink();
        // Each key becomes a slot label and each value its address; an empty list leaves the grid
        // empty.
        for (int i = 0; i < listLink.Count; i++)
        {
            GameObject obj = Resources.Load("Over100/GDPRUI/GDPR_Item_Slot") as GameObject;
            GameObject sjb = GameObject.Instantiate(obj) as GameObject;
            GDPRItemSlot slot = sjb.GetComponent<GDPRItemSlot>();

            sjb.transform.parent = grid.transform;
            sjb.transform.localPosition = new Vector3(0f, -2f, 0f);
            sjb.transform.localScale = new Vector3(1f, 1f, 1f);

            slot.InitData(listLink[i].Key, listLink[i].Value);
        }

        // Reposition lays out the new slots, the panel refresh redraws them, and setting the
        // scrollbar to 0 shows the top of the list.
        grid.Reposition();
        scrollView.gameObject.GetComponent<UIPanel>().Refresh();
        scrollView.verticalScrollBar.Set(0, true);

        // Release undoes this registration when the popup closes.
        PopupUIManager.Instance.AddPopup(this.gameObject);
        PopupUIManager.Instance.StartOpenShow_GrowEdge(this.gameObject, this.gameObject);
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 닫기 버튼 클릭
    //!          사운드 처리 한번 거치고 핸들러 불러주세요
    public void ClickClose()
    {
        Sound.Play(SND.SELECT_BT_SND);

        // In either world scene this only closes the popup; in any other scene it goes to the
        // title without calling Release.
        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            Release();
        }
        else
        {
            Extern.GoTitleScene();
        }
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 팝업 객체 정리
    //!
    private void Release()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);

        Destroy(this.gameObject);
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 동의버튼 클릭 핸들러
    //!
    void OnBtnAgree()
    {
        Sound.Play(SND.SELECT_BT_SND);

        // The date is saved as year-month-day text, which initData shows as the agreement date
        // next time.
        Config.Instance.AGREE_GDPR_VER = JsonParse.Instance.GetPrivacyPolicyVersion();
        Config.Instance.AGREE_TIME_FOR_GDPR = DateTime.Now.ToString("yyyy-MM-dd");
        Config.Instance.m_bSendAgreeGDPR = true;

        // Title flow continues through GlobalTitleManager before the popup is destroyed.
        GlobalTitleManager.Instance.StartGlobalTermsManager();

        Release();
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : Evdalin GDPR 문서 열기 버튼 클릭 핸들러
    //!
    void OnBtnViewEvdalinGDPR()
    {
        Sound.Play(SND.SELECT_BT_SND);

        // The address comes from JsonParse rather than from a link slot.
        string strUrl = JsonParse.Instance.GetPrivacyPolicyFaq();
        Application.OpenURL(strUrl);
    }

    //----------------------------------------------------------------------------------------------------------------
    //! @brief : 종료 버튼 클릭 핸들러
    //!
    void OnBtnExit()
    {
        Sound.Play(SND.SELECT_BT_SND);

        // Exit only closes and records no agreement.
        Release();
    }
}
