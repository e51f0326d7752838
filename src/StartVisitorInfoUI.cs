/*
 * Builds and shows a popup that introduces a stage's visitor. Init stores the GuestItems value and
 * then builds the popup from a Resources prefab placed under the "UI Root" object. CreatePopup
 * finds child labels and sprites by name and fills the name and message text. It then creates the
 * visitor's Spine prefab above the shadow sprite and starts its looping animation, with both text
 * and prefab chosen by the current GameMode. Instance finds an existing component or creates a
 * host object, and OnDestroy clears that static reference. Release tears down the visitor, the
 * popup and the host.
 */
using System;
using UnityEngine;
using Spine.Unity;
using WebEntitySpace;

// 게임명도 안나올때 나오는 팝업(방문객 군주, 방문객 수호신 보여줌)
public class StartVisitorInfoUI : MonoBehaviour
{
    private static StartVisitorInfoUI _instance = null;
    public static StartVisitorInfoUI Instance
    {
        get
        {
            if (!_instance)
            {
                // The scene is searched before a new host object is created, so repeated access
                // returns the same component.
                _instance = FindObjectOfType(typeof(StartVisitorInfoUI)) as StartVisitorInfoUI;
                if (!_instance)
                {
                    GameObject gameObject = new GameObject("StartVisitorInfoUI");
                    _instance = gameObject.AddComponent(typeof(StartVisitorInfoUI)) as StartVisitorInfoUI;
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        // Clearing the static reference lets the next Instance access build a fresh host and makes
        // IsCreatedInstance return false.
        _instance = null;

        objPrefab = null;
        objVisitor = null;
    }

    public static bool IsCreatedInstance()
    {
        if (_instance == null) return false;

        return true;
    }

    public void Init(GuestItems Visitor)
    {
        // The visitor must be stored before CreatePopup runs, because CreatePopup reads it for
        // both the item info and the prefab path.
        visitorGuestItems = Visitor;

        CreatePopup();
    }

    private GameObject objPrefab;
    private GameObject objVisitor;

    private UILabel labelName;
    private UILabel labelMent;

    private UISprite sprShadow;
    private UISprite sprWarning;    // 밤샘 모드에서만 활성화

    private UIPanel _UIPanel;

    private GuestItems visitorGuestItems;               

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/StageUI/StartVisitorInfo")) as GameObject;

        GameObject objUIRoot = GameObject.Find("UI Root");
        // The popup is parented under the "UI Root" object and then given unit scale and a 80-unit
        // downward offset in that local space.
        objPrefab.transform.parent = objUIRoot.transform;
        objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        objPrefab.transform.localPosition = new Vector3(0f, -80f, 0f);

        _UIPanel = objPrefab.GetComponent<UIPanel>();

        // Labels are matched by exact child name, so the prefab's "Name" and "Ment" children must
        // keep those names to be found and given the configured font.
        UILabel[] aLabel = objPrefab.GetComponentsInChildren<UILabel>();
        for (int idx = 0; idx < aLabel.Length; idx++)
        {
            if (aLabel[idx].name.Equals("Name"))
            {
                aLabel[idx].trueTypeFont = Config.Instance.FONT;
                labelName = aLabel[idx];
            }
            else if (aLabel[idx].name.Equals("Ment"))
            {
                aLabel[idx].trueTypeFont = Config.Instance.FONT;
                labelMent = aLabel[idx];
            }
        }

        UISprite[] aSprite = objPrefab.GetComponentsInChildren<UISprite>();
        for (int idx = 0; idx < aSprite.Length; idx++)
        {
            if (aSprite[idx].name.Equals("Shadow")) {
                sprShadow = aSprite[idx];
            }
            else if (aSprite[idx].name.Equals("Warning")) {
                sprWarning = aSprite[idx];

                // The warning sprite is shown in MASTER mode and hidden in NORMAL mode; any other
                // mode leaves the prefab's own setting.
                switch (GameExtern.Instance.m_GameMode) {
                    case GameMode.NORMAL:           sprWarning.gameObject.SetActive(false); break;
                    case GameMode.MASTER:           sprWarning.gameObject.SetActive(true); break;
                }
            }
        }

        var itemInfo = JsonParse.Instance.GetItemInfo(visitorGuestItems);
        labelName.text = itemInfo.Name;
        // In NORMAL mode the message is the item's Description2; in MASTER mode the message key is
        // built from the stage number, e.g. stage 3 looks up "MASTER_MODE_STAGE3".
        switch (GameExtern.Instance.m_GameMode) {
            case GameMode.NORMAL:               labelMent.text = itemInfo.Description2; break;
            case GameMode.MASTER:
                {
                    int stage = GameExtern.Instance.GetStage();
                    labelMent.text = Extern.GetMsg("MASTER_MODE_STAGE" + stage);
                }
                break;
        }

        switch (GameExtern.Instance.m_GameMode) {
            case GameMode.NORMAL:
                // The path comes from the GuestItems enum name plus "_Prefab" inside the Customer
                // folder.
                objVisitor = Instantiate(Resources.Load("Customer/" + visitorGuestItems.ToString() + "_Prefab")) as GameObject;
                break;
            case GameMode.MASTER:
                objVisitor = Instantiate(Resources.Load("Customer/Master_Prefab")) as GameObject;
                break;
        }
        objVisitor.transform.parent = objPrefab.transform;
        // The visitor takes the popup's layer, and each Spine child below gets the same layer as
        // well.
        objVisitor.gameObject.layer = objPrefab.layer;
        switch (GameExtern.Instance.m_GameMode) {
            case GameMode.NORMAL:               objVisitor.transform.localScale = new Vector3(1, 1, 1); break;
            // The MASTER visitor is enlarged 1.4 times on x and y, while z stays 1.
            case GameMode.MASTER:               objVisitor.transform.localScale = new Vector3(1.4f, 1.4f, 1); break;
		}
        // The visitor stands 30 units above the shadow sprite, in the popup's local space.
        objVisitor.transform.localPosition = new Vector3(
            sprShadow.transform.localPosition.x,
            sprShadow.transform.localPosition.y + 30f,
            sprShadow.transform.localPosition.z
        );

        SkeletonAnimation[] aSkeletonAnim = objVisitor.GetComponentsInChildren<SkeletonAnimation>();
        for (int idx = 0; idx < aSkeletonAnim.Length; idx++) {
            aSkeletonAnim[idx].gameObject.layer = objPrefab.layer;
            aSkeletonAnim[idx].gameObject.GetComponent<MeshRenderer>().sortingOrder = _UIPanel.sortingOrder + 1;    // 팝업에서 UIPanel 컴포넌트가 있는 하위 객체에 sortingOrder에 맞춰 Renderer 순서 조정해줘야할때
            // Each skeleton is reset to its setup pose before a looping animation starts on track
            // 0: "wait_0" in NORMAL mode, "idle" in MASTER mode.
            aSkeletonAnim[idx].skeleton.SetToSetupPose();
            switch (GameExtern.Instance.m_GameMode) {
                case GameMode.NORMAL:               aSkeletonAnim[idx].state.SetAnimation(0, "wait_0", true); break;
                case GameMode.MASTER:               aSkeletonAnim[idx].state.SetAnimation(0, "idle", true); break;
            }
        }
    }

    public void Release()
    {
        Destroy(objVisitor);
        Destroy(objPrefab);
        // Destroying the host object triggers OnDestroy, which clears the singleton reference.
        Destroy(gameObject);
    }
}
