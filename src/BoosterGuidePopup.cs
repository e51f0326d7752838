/*
 * Shows a guide popup for one of three booster slots. GetClass builds the single instance on first
 * use from a Resources prefab placed under the UI Root. InitData then marks the chosen slot, fills
 * the localized texts, wires the background button and registers the popup with PopupUIManager.
 * ClickClose unregisters and destroys it, and OnDestroy clears the static reference so the next
 * GetClass call builds a fresh popup.
 */
using UnityEngine;

public class BoosterGuidePopup : MonoBehaviour
{
    private static BoosterGuidePopup _instance = null;

    /// <summary>
    /// Only creates and places the popup; callers must follow with InitData, since nothing here
    /// registers it or fills its text.
    /// </summary>
    public static BoosterGuidePopup GetClass()
    {
        if (_instance == null)
        {
            GameObject obj = Resources.Load("Over100/StageUI/BoosterGuidePopup") as GameObject;
            GameObject prefab = GameObject.Instantiate(obj) as GameObject;
            _instance = prefab.GetComponent<BoosterGuidePopup>();

            // Set Parent
            GameObject rootObj = GameObject.Find("UI Root");
            // Parenting happens before localPosition and localScale are set, so those values are
            // relative to the UI Root.
            prefab.transform.parent = rootObj.transform;
            prefab.transform.localPosition = new Vector3(1f, -380f, 1f);
            prefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        return _instance;
    }

    void OnDestroy()
    {
        _instance = null;
    }

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    public void InitData(int nSlotPosIndex)
    {
        UISprite[] allSprite = new UISprite[3];

        allSprite[0] = transform.Find("Sprite_Check_0").gameObject.GetComponent<UISprite>();
        allSprite[1] = transform.Find("Sprite_Check_1").gameObject.GetComponent<UISprite>();
        allSprite[2] = transform.Find("Sprite_Check_2").gameObject.GetComponent<UISprite>();

        // Only the check sprite whose index equals nSlotPosIndex stays visible; a value outside 0
        // to 2 hides all three.
        for (int i = 0; i < allSprite.Length; i++)
        {
            if (nSlotPosIndex == i)
            {
                allSprite[i].gameObject.SetActive(true);
            }
            else
            {
                allSprite[i].gameObject.SetActive(false);
            }
        }

        PopupUIManager.Instance.AddPopup(gameObject);

        // Label
        UILabel uiLabel = null;
        uiLabel = transform.Find("Bg_1/Label_title").gameObject.GetComponent<UILabel>();
        uiLabel.trueTypeFont = Config.Instance.FONT;
        uiLabel.text = Extern.GetMsg("PLAY_ITEM_TUTO_4");

        uiLabel = transform.Find("Label_msg").gameObject.GetComponent<UILabel>();
        uiLabel.trueTypeFont = Config.Instance.FONT;
        // The slot index is shifted by one for the message key, so slot 0 reads PLAY_ITEM_TUTO_1
        // and slot 2 reads PLAY_ITEM_TUTO_3, while the title always uses PLAY_ITEM_TUTO_4.
        uiLabel.text = Extern.GetMsg("PLAY_ITEM_TUTO_" + (nSlotPosIndex + 1).ToString());

        UIButton uiBtn = null;
        uiBtn = transform.Find("Alpha").gameObject.GetComponent<UIButton>();
        uiBtn.onClick.Add(new EventDelegate(ClickClose));
        PopupUIManager.Instance.StartOpenShow_GrowEdge(gameObject, gameObject);
    }

    public void ClickClose()
    {
        PopupUIManager.Instance.RemoveObject(gameObject);
        Destroy(gameObject);

        Sound.Play(SND.SELECT_BT_SND, false, false);
    }

    void Release()
    {
        ClickClose();
    }
}
