/*
 * Builds the barbecue door scene from area-specific prefabs: a center skeleton and a side skeleton
 * frozen at timeScale 0, plus red and blue door pictures wrapped in BarbecueDoor components. Init
 * stores the level and creates all four objects. Three seconds later, PlayAnimation unfreezes the
 * center and side, plays a one-shot animation on each, and starts the pictures' looping motions.
 * Access goes through a lazily found or created singleton that OnDestroy clears.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class BarbecueDoorManager : MonoBehaviour
{
    private int m_Lv = 0;

    private SkeletonAnimation m_DoorCenter;
    private SkeletonAnimation m_DoorSide;
    private List<BarbecueDoor> m_DoorList = new List<BarbecueDoor>();

    private static BarbecueDoorManager _instance = null;

    public static BarbecueDoorManager Instance
    {
        get
        {
            // Looks for an existing instance in the scene first, and creates a new GameObject
            // hosting the manager only when none is found.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(BarbecueDoorManager)) as BarbecueDoorManager;

                if (_instance == null)
                {
                    GameObject container = new GameObject("BarbecueDoorManager");
                    _instance = container.AddComponent(typeof(BarbecueDoorManager)) as BarbecueDoorManager;
                }
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        // Clearing the static reference lets the next Instance access find or create a live
        // manager.
        _instance = null;
    }

    public void Init(int lv)
    {
        m_Lv = lv;

        CreateDoorCenter();
        CreateDoorSide();

        CreateDoorPicture("Door_Red");
        CreateDoorPicture("Door_Blue");

        // PlayAnimation is invoked by name, so renaming that method silently breaks this delayed
        // call.
        Invoke("PlayAnimation", 3f);
    }

    private void CreateDoorCenter()
    {
        GameObject loadObject = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Door_Center");
        GameObject clone = (GameObject)Instantiate(loadObject);
        MyAssetBundle.ChangeShader(clone);

        m_DoorCenter = clone.GetComponentInChildren<SkeletonAnimation>();
        m_DoorCenter.timeScale = 0;
    }

    private void CreateDoorSide()
    {
        GameObject loadObject = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Door_Side");
        GameObject clone = (GameObject)Instantiate(loadObject);
        MyAssetBundle.ChangeShader(clone);

        m_DoorSide = clone.GetComponentInChildren<SkeletonAnimation>();
        m_DoorSide.timeScale = 0;
    }

    private void CreateDoorPicture(string name)
    {
        GameObject loadObject = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), name);
        GameObject clone = (GameObject)Instantiate(loadObject);
        MyAssetBundle.ChangeShader(clone);

        BarbecueDoor barbecueDoor = clone.AddComponent<BarbecueDoor>();
        barbecueDoor.InitBarbecueDoor();

        m_DoorList.Add(barbecueDoor);
    }

    private void PlayAnimation()
    {
        m_DoorCenter.timeScale = 1;
        m_DoorSide.timeScale = 1;

        m_DoorCenter.state.SetAnimation(0, string.Format("lv_1"), false);
        // The side skeleton's animation follows the stored level, so lv 3 plays lv_3, while the
        // center always plays lv_1.
        m_DoorSide.state.SetAnimation(0, string.Format("lv_" + m_Lv), false);
        
        for(int n = 0; n < m_DoorList.Count; n++)
        {
            m_DoorList[n].Play();
        }
    }
}
