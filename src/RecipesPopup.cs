/*
 * Shows a scrolling list of the current area's recipes as a popup registered with PopupUIManager.
 * Init loads the entries from JsonParse, builds the popup and plays a grow-open animation on its
 * Bg widget, passing EndOpen by name. EndOpen starts a coroutine that adds one list cell per
 * frame. Until then isOpenCompleted stays false, which blocks closing. Closing plays the reverse
 * animation with Release named, and Release destroys the popup and this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RecipesPopup : MonoBehaviour
{
	#region Instance
	private static RecipesPopup _instance = null;

	public static RecipesPopup Instance
	{
	    get
	    { 
	        if (!_instance)
	        {
	            _instance = FindObjectOfType(typeof(RecipesPopup)) as RecipesPopup;
	            
	            if (!_instance)
	            {
                // Used only when no RecipesPopup exists in the scene. This object holds the
                // script, while the visible popup is objPrefab.
                var prefab = new GameObject("RecipesPopup");
                
                _instance = prefab.AddComponent(typeof(RecipesPopup)) as RecipesPopup;
	            }
	        }
	        return _instance;
	    }
	}
	#endregion //--- Instance

	private GameObject objPrefab = null;
    private UIWidget widgetBg;

	private UIScrollView _UIScrollView;
	private UIGrid _UIGrid;
	private UIPanel _ScrollViewUIPanel;

    /// <summary>
    /// False from Init until EndOpen runs; ClickClose ignores clicks while it is false.
    /// </summary>
    private bool isOpenCompleted;

	private List<PictureBook> cellRecipesList;
	private GameObject objRecipesCell = null;

	private int curCellCount;
	private int maxCellCount;

	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
		objRecipesCell = null;
	}

    public void Init()
    {
        isOpenCompleted = false;
        PopupUIManager.Instance.AddPopup(this.gameObject);

        // The list must be loaded here, because EndOpen later reads its count.
        SetRecipesData();
        CreatePopup();

        var UIWidgets = objPrefab.GetComponentsInChildren<UIWidget>();
        foreach (UIWidget widget in UIWidgets)
        {
            // Only the first widget named Bg is animated and remembered. If there is none, no open
            // animation starts here and widgetBg stays null.
            if (widget.name.Equals("Bg"))
            {
                widgetBg = widget;
                PopupUIManager.Instance.StartOpenShow_GrowEdge(widget.gameObject, this.gameObject, "EndOpen");
                break;
            }
        }

        Sound.Play(SND.RECIPE_BT_SND);
    }

	private void EndOpen() 
	{
        isOpenCompleted = true;

        // Cells are created only after the open animation, so the list fills in once the popup has
        // finished growing.
        objRecipesCell = Resources.Load("Over100/StageUI/RecipesCell") as GameObject;

        curCellCount = 0;
        maxCellCount = cellRecipesList.Count;

        this.StartCoroutine("CreateScroll");
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(Resources.Load("Over100/StageUI/RecipesPopup")) as GameObject;

        var UIRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = UIRoot.transform;

        objPrefab.transform.localScale = new Vector3(1,1,1);
        objPrefab.transform.localPosition = new Vector3(0, -38, 0);

        _UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _UIGrid = _UIScrollView.GetComponentInChildren<UIGrid>();
        _ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();

        UIButton[] objBtns = objPrefab.GetComponentsInChildren<UIButton>();
        foreach (UIButton objBtn in objBtns)
        {
            if (objBtn.name.Equals("CloseBtn"))
            {
                // Every button named CloseBtn gets the close handler.
                objBtn.onClick.Add(new EventDelegate(ClickClose));
            }
        }

        UILabel topText = objPrefab.transform.Find("Bg/Back_TitleBg/RecipesTitle").gameObject.GetComponent<UILabel>();
        if (topText != null)
        {
            // The title is set through SetTextIconCenter on the title background, using the
            // message looked up for key STAGE_SCREEN_TEXT14.
            var set_textIconCenter = objPrefab.transform.Find("Bg/Back_TitleBg").gameObject.GetComponent<SetTextIconCenter>();

            set_textIconCenter.SetText(Extern.GetMsg("STAGE_SCREEN_TEXT14"), true);
        }
    }

    private IEnumerator CreateScroll()
    {
        bool load = CreateCell(curCellCount);
        // Yielding a plain value resumes on the next frame, so one recipe cell is added per frame.
        yield return load;

        // Stops after the last index: with 3 recipes, cells 0, 1 and 2 are built, and at 2 the
        // test 2 < 2 fails. With an empty list the test 0 < -1 ends the loop at once.
        if (curCellCount < maxCellCount - 1)
        {
            curCellCount++;
            this.StartCoroutine("CreateScroll");
        }
    }

    private bool CreateCell(int Index)
    {
        // Covers the empty list, where the coroutine still calls this once with index 0.
        if (Index >= cellRecipesList.Count)
            return true;

        PictureBook cellRecipesData = cellRecipesList[Index];

        GameObject tmpCell = Instantiate(objRecipesCell);
        // Cells are named by recipe ID, not by list position.
        tmpCell.name = "cell_" + cellRecipesData.ID;
        tmpCell.transform.parent = _UIGrid.gameObject.transform;

        tmpCell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        UILabel[] uiLables = tmpCell.GetComponentsInChildren<UILabel>();
        foreach (UILabel uiLable in uiLables)
        {
            if (uiLable.name.Equals("Name"))
            {
                uiLable.trueTypeFont = Config.Instance.FONT;
                uiLable.text = cellRecipesData.Name;

                // normal모드일때
                if (GameExtern.Instance.IsNormalMode)
                {
                    // 해금되지 않은 레시피는 흐리게 보여준다.
                    if (cellRecipesData.Open > GameExtern.Instance.NormalStage)
                    {
                        // For example, Open 5 with NormalStage 3 dims the label, but Open 3 does
                        // not. Outside normal mode nothing is dimmed.
                        uiLable.alpha = 0.2f;
                    }
                }
            }
            else if (uiLable.name.Equals("Explain"))
            {
                uiLable.trueTypeFont = Config.Instance.FONT;
                uiLable.text = cellRecipesData.Description;

                // normal모드일때
                if (GameExtern.Instance.IsNormalMode)
                {
                    // 해금되지 않은 레시피는 흐리게 보여준다.
                    if (cellRecipesData.Open > GameExtern.Instance.NormalStage)
                    {
                        uiLable.alpha = 0.2f;
                    }
                }
            }
        }

        UITexture[] uiTextures = tmpCell.GetComponentsInChildren<UITexture>();
        foreach (UITexture uiTexture in uiTextures)
        {
            if (uiTexture.name.Equals("Icon"))
            {
                // Both textures come from the current area's bundle, keyed by recipe ID, and
                // MakePixelPerfect resizes the widget to the loaded texture.
                Texture tmpTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), "picturebook_" + cellRecipesData.ID);
                uiTexture.mainTexture = tmpTexture;
                uiTexture.MakePixelPerfect();

                // normal모드일때
                if (GameExtern.Instance.IsNormalMode)
                {
                    // 해금되지 않은 레시피는 흐리게 보여준다.
                    if (cellRecipesData.Open > GameExtern.Instance.NormalStage)
                    {
                        // Textures are dimmed through their tint's alpha, while labels are dimmed
                        // through their own alpha property.
                        uiTexture.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                    }
                }
            }
            else if (uiTexture.name.Equals("Material"))
            {
                Texture tmpTexture = MyAssetBundle.LoadTexture(GameExtern.Instance.GetAreaString(), "material_" + cellRecipesData.ID);
                uiTexture.mainTexture = tmpTexture;
                uiTexture.MakePixelPerfect();
                // normal모드일때
                if (GameExtern.Instance.IsNormalMode)
                {
                    // 해금되지 않은 레시피는 흐리게 보여준다.
                    if (cellRecipesData.Open > GameExtern.Instance.NormalStage)
                    {
                        uiTexture.color = new Color(1.0f, 1.0f, 1.0f, 0.2f);
                    }
                }
            }
        }

        //-- Grid의 Child를 정렬
        _UIGrid.Reposition();
        // The grid and panel refresh after every cell, so the list reflows while later cells are
        // still being added.
        _ScrollViewUIPanel.Refresh();

        return true;
    }

    private void SetRecipesData()
    {
        cellRecipesList = JsonParse.Instance.GetPictureBook(GameExtern.Instance.AreaItem);
    }

    private void ClickClose()
    {
        // Ignoring clicks during the open animation keeps a close from starting before EndOpen has
        // run.
        if (isOpenCompleted == false)
            return;

        //애니메이션 이벤트 
        PopupUIManager.Instance.RemoveObject(this.gameObject);
        PopupUIManager.Instance.StartCloseShow_GrowEdge(this.widgetBg.gameObject, this.gameObject, "Release");

        Sound.Play(SND.SELECT_BT_SND);
    }

    private void Release()
    {
        // Destroys the popup UI and this object; OnDestroy then clears the static instance.
        Destroy(objPrefab);
        Destroy(this.gameObject);
    }
}
