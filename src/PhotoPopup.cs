/*
 * Builds and drives a scrolling gallery of scenario illustrations. Init instantiates the popup
 * from an asset bundle, and then a self-restarting coroutine adds one grid cell per frame, each
 * covering six illustration entries from ModelManager's scenario data. Each PhotoSlot keeps its
 * StoryStruct so RefreshPhotoSlot can reapply it later. Tapping a slot opens a ScenarioPhotoPlayer
 * for OPEN entries. The scroll view rests in just two places, its start and one grid cell to the
 * left, switched by the arrow buttons or by a swipe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PhotoPopup : MonoBehaviour
{
    private static PhotoPopup _instance = null;

    public static PhotoPopup Instance
    {
        get
        { 
            // The implicit bool test on a UnityEngine.Object is false for a destroyed object as
            // well as for null, so a destroyed instance is replaced rather than returned.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(PhotoPopup)) as PhotoPopup;

                if (!_instance)
                {
                    var prefab = new GameObject("PhotoPopup");

                    _instance = prefab.AddComponent(typeof(PhotoPopup)) as PhotoPopup;
                }
            }
            return _instance;
        }
    }

    private GameObject objPrefab = null;

    private UIPanel _UIPanel = null;
    private UIWidget widgetBg;
    private UIScrollView _UIScrollView;
    private UIGrid _UIGrid;
    private UIPanel _ScrollViewUIPanel;

    private GameObject objPhotoCell = null;

    /// <summary>
    /// Index of the first illustration in the cell being built; it advances in steps of six, so the
    /// third cell starts at 12.
    /// </summary>
    private int curCellCount;
    /// <summary>
    /// Illustration total, read once in Init; entries at or past it are hidden or given null data.
    /// </summary>
    private int maxCellCount;

    private List<PhotoSlot> m_listPhotoSlot = new List<PhotoSlot>();

    private void OnDestroy()
    {
        // Clearing the static reference makes the next Instance call find or create a new popup
        // instead of returning this destroyed one.
        _instance = null;
        objPrefab = null;
        objPhotoCell = null;
        m_listPhotoSlot.Clear();
    }

    public static bool IsCreatedInstance()
    {
        if (PhotoPopup._instance == null)
            return false;
        
        return true;
    }

    public GameObject Init(Transform ScenarioPanel)
    {
        // CreatePopup must run first, because CreateCell parents cells under the grid and
        // refreshes the panel that CreatePopup looks up.
        CreatePopup();
        objPhotoCell = MyAssetBundle.LoadPrefab("secnario", "PhotoCell");

        curCellCount = 0;
        maxCellCount = ModelManager.Instance.GetScenarioData().GetIllust().Count;

        ////--View갱신
        StartCoroutine("CreateScroll");
        // Returns the helper object that holds this script, not the popup UI kept in objPrefab.
        return this.gameObject;
    }

    public void Show()
    {
        if (objPrefab != null)
        {
            objPrefab.SetActive(true);
        }
    }

    public void Hide()
    {
        if (objPrefab != null)
        {
            objPrefab.SetActive(false);
        }
    }

    private void CreatePopup()
    {
        objPrefab = Instantiate(MyAssetBundle.LoadPrefab("secnario", "PhotoPopup")) as GameObject;
        _UIScrollView = objPrefab.GetComponentInChildren<UIScrollView>();
        _UIGrid = _UIScrollView.GetComponentInChildren<UIGrid>();
        _ScrollViewUIPanel = _UIScrollView.GetComponent<UIPanel>();

        // BtnLeft, RightSetting
        var btnRight = objPrefab.transform.Find("Bg/btnRight").GetComponent<UIButton>();
        var btnLeft =  objPrefab.transform.Find("Bg/btnLeft").GetComponent<UIButton>();
        // The view starts at its resting position, so only the right arrow is shown.
        btnLeft.gameObject.SetActive(false);

        // Captured once; both arrow handlers spring the panel relative to this local position.
        var start_pos = _ScrollViewUIPanel.transform.localPosition;

        btnRight.onClick.Add(new EventDelegate(() =>
        {
            // Targets start_pos minus one cell width with spring strength 1000, so repeated
            // presses never move further. For example, cellWidth 800 moves x from 0 to -800.
            SpringPanel.Begin(_UIScrollView.gameObject, start_pos - new Vector3(_UIGrid.cellWidth, 0, 0), 1000f);

            btnRight.gameObject.SetActive(false);
            btnLeft.gameObject.SetActive(true);
        }));
        btnLeft.onClick.Add(new EventDelegate(() =>
        {
            SpringPanel.Begin(_UIScrollView.gameObject, start_pos, 1000f);

            btnRight.gameObject.SetActive(true);
            btnLeft.gameObject.SetActive(false);
        }));

        // A swipe becomes an arrow press: positive x momentum runs the left handler and negative
        // momentum runs the right one, so the view snaps to one of its two positions. Zero
        // momentum does nothing.
        _UIScrollView.onMomentumMove = () =>
        {
            if (_UIScrollView.currentMomentum.x > 0) // Left
            {
                EventDelegate.Execute(btnLeft.onClick);
            }
            else if (_UIScrollView.currentMomentum.x < 0) // Right
            {
                EventDelegate.Execute(btnRight.onClick);
            }
        };

        var UIRoot = GameObject.Find("UI Root");
        objPrefab.transform.parent = UIRoot.transform;

        objPrefab.transform.localScale = new Vector3(1, 1, 1);
        objPrefab.transform.localPosition = new Vector3(0, -110, 0);

        _UIPanel = objPrefab.GetComponent<UIPanel>();
    }

    private IEnumerator CreateScroll()
    {
        // Yielding a plain non-null value resumes the coroutine on the next frame, so one cell is
        // built per frame.
        bool load = CreateCell(curCellCount);
        yield return load;

        int addCell = 6;

        // A new cell starts only if its first index is below the total. With 14 illustrations,
        // cells start at 0, 6 and 12, and then 18 < 14 fails. With zero illustrations, one cell is
        // still built with every entry hidden.
        if (curCellCount + addCell < maxCellCount)
        {
            curCellCount += addCell;
            this.StartCoroutine("CreateScroll");
        }
    }

    private bool CreateCell(int Index)
    {
        GameObject objCell = Instantiate(objPhotoCell) as GameObject;
        // Integer division numbers cells by position: curCellCount 12 gives cell_2.
        objCell.name = "cell_" + curCellCount / 6;
        objCell.transform.parent = _UIGrid.gameObject.transform;

        objCell.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        var uiTextures = objCell.GetComponentsInChildren<UITexture>();

        foreach (var uiTexture in uiTextures)
        {
            // Each photo name ends in its position inside the cell and is renamed to the global
            // index; for example, Photo_3 in the cell starting at 6 becomes Photo_9.
            var cell_index = System.Convert.ToInt32(uiTexture.name.Replace("Photo_", string.Empty));

            uiTexture.name = "Photo_" + (curCellCount + cell_index);

            // Hides the unused tail of the final cell.
            if (curCellCount + cell_index >= maxCellCount)
            {
                uiTexture.gameObject.SetActive(false);
            }
        }

        UIButton[] objBtns = objCell.GetComponentsInChildren<UIButton>();
        foreach (UIButton objBtn in objBtns)
        {
            if (objBtn.gameObject.activeSelf)
            {
                // ClickPhoto is bound by name with the button's own GameObject as its argument, so
                // ClickPhoto reads the PhotoSlot from that same object.
                EventDelegate ed = new EventDelegate(this, "ClickPhoto");
                ed.parameters[0] = new EventDelegate.Parameter();
                ed.parameters[0].obj = objBtn.gameObject;
                ed.parameters[0].expectedType = typeof(GameObject);

                EventDelegate.Add(objBtn.onClick, ed);
            }
        }

        PhotoSlot[] photoSlot = objCell.GetComponentsInChildren<PhotoSlot>();
        for (int i = 0; i < photoSlot.Length; i++)
        {
            // Slot i maps to illustration curCellCount + i; slots past the end get null data and
            // show no thumbnail.
            if (i + curCellCount >= ModelManager.Instance.GetScenarioData().GetIllust().Count)
            {
                photoSlot[i].SetStoryData(null);
            }
            else
            {
                photoSlot[i].SetStoryData(ModelManager.Instance.GetScenarioData().GetIllust()[i + curCellCount]);
            }
            m_listPhotoSlot.Add(photoSlot[i]);
        }

        //-- Grid의 Child를 정렬
        _UIGrid.Reposition();
        _ScrollViewUIPanel.Refresh();

        return true;
    }

    private void ClickPhoto(GameObject photoObj)
    {
        Sound.Play(SND.SELECT_BT_SND);

        // Only one player can be open at a time; while one exists, clicks play the sound and stop.
        if (ScenarioPhotoPlayer.GetClass() != null)
        {
            return;
        }

        PhotoSlot currentSlot = photoObj.GetComponent<PhotoSlot>();

        if (currentSlot != null)
        {
            // Entries with any status other than OPEN cannot be viewed.
            if (currentSlot.m_storyData.STATUS == StoryStatus.OPEN)
            {
                var playerObj = GameObject.Instantiate(
                    Resources.Load("Over100/StageUI/ScenarioPhotoPlayer") as GameObject) as GameObject;
                
                var UIRoot = GameObject.Find("UI Root");
                playerObj.transform.parent = UIRoot.transform;

                playerObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                playerObj.transform.localPosition = Vector3.zero;

                ScenarioPhotoPlayer.GetClass().SetStageData(currentSlot.m_storyData);
            }
        }
    }

    public void Release()
    {
        Destroy(objPrefab);
        Destroy(this.gameObject);
        objPrefab = null;
    }

    public void RefreshPhotoSlot()
    {
        for (int i = 0 ; i < m_listPhotoSlot.Count ; ++i)
        {
            // Reapplying each slot's own data loads thumbnails for entries that have since become
            // OPEN. Entries that are not OPEN keep the texture they already show.
            m_listPhotoSlot[i].SetStoryData(m_listPhotoSlot[i].m_storyData);
        }
    }
}

public class PhotoSlot : MonoBehaviour
{
    public UITexture m_texturePhoto;
    public StoryStruct m_storyData;

    public PhotoSlot()
    {
    }

    private void Awake()
    {
        // Replaces any Inspector-assigned reference with the UITexture on this same object.
        m_texturePhoto = gameObject.GetComponent<UITexture>();
    }

    public void SetStoryData(StoryStruct data)
    {
        m_storyData = data;

        // Null data or a status other than OPEN leaves the current texture in place instead of
        // clearing it.
        if (m_storyData != null && m_storyData.STATUS == StoryStatus.OPEN)
        {
            m_texturePhoto.mainTexture = MyAssetBundle.LoadTexture("secnario" , m_storyData.IllustThumnail);
        }
    }
}
