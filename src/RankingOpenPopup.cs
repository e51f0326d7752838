/*
 * Announces the ranking feature. Init registers the popup, builds the prefab with its label and
 * button, and spawns a referee animation that plays "1_open" once and then loops "2_wait". Closing
 * plays a sound and releases at once, with no close animation, and the release then loads the
 * world's asset bundle data.
 */
using UnityEngine;

public class RankingOpenPopup : MonoBehaviour
{
    private GameObject objPrefab;
    private GameObject objReferee;
    private UIPanel _UIPanel;
    private Spine.Unity.SkeletonAnimation m_Ani;

    #region Instance
    private static RankingOpenPopup _instance = null;
    public static RankingOpenPopup Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(RankingOpenPopup)) as RankingOpenPopup;
                if (!_instance)
                {
                    var obj = new GameObject("RankingOpenPopup");
                    _instance = obj.AddComponent(typeof(RankingOpenPopup)) as RankingOpenPopup;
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
        objReferee = null;
    }

    public void Init()
    {
        PopupUIManager.Instance.AddPopup(this.gameObject);

        CreatePopup();
        CreateReferee();
        Sound.Play(SND.RANKING_INVITE_SND);
    }

    private void CreatePopup()
    {
        GameObject objCamera = GameObject.Find("Main Camera");
        objPrefab = Instantiate(Resources.Load("Over100/WorldUI/RankingOpenPopup")) as GameObject;
        GameObject objRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = objRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        _UIPanel = objPrefab.GetComponent<UIPanel>();

        // The first button and the first label found are used, so the prefab is expected to hold
        // one of each.
        UIButton btn = objPrefab.GetComponentInChildren<UIButton>();
        btn.onClick.Add(new EventDelegate(ClickClose));

        UILabel label = objPrefab.GetComponentInChildren<UILabel>();
        label.trueTypeFont = Config.Instance.FONT;
        label.text = Extern.GetMsg("RANKING_ETCPOPUP_MENT5");
    }

    private void CreateReferee()
    {
        objReferee = Instantiate(Resources.Load("World/ChampionshipOpen")) as GameObject;
        objReferee.transform.parent = objPrefab.transform;
        objReferee.gameObject.layer = objPrefab.layer;
        objReferee.transform.localScale = new Vector3(1f, 1f, 1f);
        objReferee.transform.localPosition = new Vector3(0, -194, 0);

        m_Ani = objReferee.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.gameObject.layer = objPrefab.layer;
        // The renderer is taken from the referee's root object, while the skeleton may sit on a
        // child. It is drawn one sorting order above the panel.
        objReferee.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;
        // EndRefereeMotion runs on each track completion and switches to the looping "2_wait"
        // animation.
        m_Ani.state.Complete += EndRefereeMotion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, "1_open", false);
    }

    void ClickClose()
    {
        Sound.Play(SND.SELECT_BT_SND);
        Release();
    }

    /// <summary>
    /// Removes the popup from the manager and destroys the referee, the prefab and this object
    /// before calling LoadAssetBundleData.
    /// </summary>
    void Release()
    {
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        Destroy(objReferee);
        Destroy(objPrefab);
        Destroy(this.gameObject);
        WorldManager.Instance.LoadAssetBundleData();
    }

    private void EndRefereeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.SetAnimation(0, "2_wait", true);
    }
}
