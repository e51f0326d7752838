/*
 * Shows a popup for an area that offers a normal reward or an advertise reward. Init registers the
 * popup with PopupUIManager, puts a copy of the popup prefab under the UI root, fills the labels
 * from the area's item info and starts the open animation. The two get buttons only pass the
 * player's choice to the caller's callback. Close plays the closing animation and passes along
 * Release, which destroys the prefab copy and this object.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;

public class AdsBonusPopup : SingletonObject<AdsBonusPopup>
{
    private GameObject objPrefab = null;
    private GameObject objReferee = null;

    public enum AdsIncomeType
    {
        None,
        Bonus
    }

    void OnDestroy()
    {
        objPrefab = null;
        objReferee = null;
    }

    // Init
    public void Init(AreaItems area, Action<AdsIncomeType> result)
    {
        PopupUIManager.Instance.AddPopup(this.gameObject);

        GameObject objParents = GameObject.Find("Main Camera");

        // 팝업창
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/AdsBonusPopup")) as GameObject;

        // 팝업 창의 부모 오브젝트를 설정
        GameObject objUIRoot = GameObject.Find("UI Root");
        // Setting transform.parent keeps the world scale, so the local scale is set back to 1 to
        // undo the UI root's scaling.
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3(1, 1, 1);

        // This item info feeds both reward labels below.
        var json = JsonParse.Instance.GetItemInfo(area);

        Transform _transBG = objPrefab.transform.Find("Back");
        UIWidget _backWidget = _transBG.GetComponent<UIWidget>();

        // 1. 사용될때 열리고
        PopupUIManager.Instance.StartOpenShow_GrowEdge(_backWidget.gameObject, this.gameObject, "EndOpen");

        {
            // 2. 뒷판 글씨 설정
            UILabel _lbMent = _backWidget.transform.Find("LabelMent").GetComponent<UILabel>();
            _lbMent.trueTypeFont = Config.Instance.FONT;
            _lbMent.text = Extern.GetMsg("AD_BONUS_MENT1");
        }

        // 3. 닫기
        {
            UIButton _btnClose = _backWidget.transform.Find("CloseBtn").GetComponent<UIButton>();
            _btnClose.onClick.Add(new EventDelegate(delegate ()
            {
                Close();
            }));
        }

        // 4. 보상 받기
        {
            UIButton _btnGet = _backWidget.transform.Find("Get/btn").GetComponent<UIButton>();
            UILabel _label = _btnGet.transform.Find("Label").GetComponent<UILabel>();


            // The area's star count picks a sales group. That group's Grade indexes
            // AreaLevelReward, and this button shows that grade's NormalReward.
            var grade = json.GetSalesGroup(ModelManager.Instance.GetStageModel().GetAreaStars(area)).Grade;
            _label.text = json.AreaLevelReward[grade].NormalReward.ToString();

            // The click only reports None to the caller; the popup stays open until Close runs.
            _btnGet.onClick.Add(new EventDelegate(delegate ()
            {
                Sound.Play(SND.SELECT_BT_SND, false, false);
                result(AdsIncomeType.None);
            }));
        }

        // 5. 보상 광고 보고 받기 
        {
            UIButton _btnGet = _backWidget.transform.Find("GetwithAds/btn").GetComponent<UIButton>();
            UILabel _label = _btnGet.transform.Find("Label").GetComponent<UILabel>();

            // Same grade lookup as above, but this label shows AdvertiseReward and the click
            // reports Bonus.
            var grade = json.GetSalesGroup(ModelManager.Instance.GetStageModel().GetAreaStars(area)).Grade;
            _label.text = json.AreaLevelReward[grade].AdvertiseReward.ToString();

            _btnGet.onClick.Add(new EventDelegate(delegate ()
            {
                Sound.Play(SND.SELECT_BT_SND, false, false);
                result(AdsIncomeType.Bonus);
            }));
        }

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    private void Release()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);

        UnityEngine.Object.Destroy(objReferee);
        UnityEngine.Object.Destroy(objPrefab);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    /// <summary>
    /// Needs Init to have run, because it searches objPrefab for the Back widget. The popup leaves
    /// PopupUIManager here, and the name "Release" is passed to the close show along with
    /// this.gameObject.
    /// </summary>
    public void Close()
    {
        Transform _transBG = objPrefab.transform.Find("Back");
        UIWidget _backWidget = _transBG.GetComponent<UIWidget>();

        Sound.Play(SND.SELECT_BT_SND, false, false);
        PopupUIManager.Instance.RemoveObject(this.gameObject);

        PopupUIManager.Instance.StartCloseShow_GrowEdge(_backWidget.gameObject, this.gameObject, "Release");
    }
}
