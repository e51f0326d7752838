/*
 * Runs the ice cream station: Init builds the truck door, the smoking air light, six cream slots
 * and the scoop holder, and Update turns mouse input into scoop pickups and drops. Pressing on the
 * object named ScoopHolder spawns a ready scoop, passes it to GameManager.SelectObject and lowers
 * m_ScoopCnt. Releasing the button lets each IcecreamSlot in m_SlotList decide whether it takes
 * the drop. m_ScoopCnt starts at the machine's SlotCount and comes back up through AddScoop, which
 * a slot calls when a finished stuff is removed with success, or which runs when a held scoop
 * reports free.
 */
using System.Collections.Generic;
using UnityEngine;

public class IcecreamManager : MonoBehaviour
{
    private const int MAX_ICECREAM_SLOT = 6;

    private static IcecreamManager _instance = null;
    /// <summary>
    /// Resolved lazily: the first read searches the scene and, if no manager exists, creates a new
    /// GameObject carrying this component; later reads return the cached reference.
    /// </summary>
    public static IcecreamManager Instance // singleton pattern
    {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(IcecreamManager)) as IcecreamManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("IcecreamManager");
                    _instance = go.AddComponent(typeof(IcecreamManager)) as IcecreamManager;
                }
            }
            return _instance;
        }
    }

	private void OnDestroy()
    {
        // Clearing the static reference lets a later Instance read find or create a new manager
        // instead of returning a destroyed one.
        _instance = null;
	}

    Spine.Unity.SkeletonAnimation   m_Door;
    GameObject                      m_ScoopHolder;
    /// <summary>
    /// Scoops left in the holder; it decides the holder sprite and whether CreateScoopStuff may
    /// spawn a scoop.
    /// </summary>
    int                             m_ScoopCnt;
    /// <summary>
    /// The scoop being dragged; it is destroyed when a slot accepts it or when it reports free.
    /// </summary>
    GameObject                      m_ReadyScoop;
    MachineStruct                   m_Machine;

    /// <summary>
    /// Cover positions by slot index: slots 0 to 2 share y near -126 and z -145, slots 3 to 5 y
    /// near -10 and z -140.
    /// </summary>
    Vector3[] m_SlotPos = new Vector3[MAX_ICECREAM_SLOT] {
        new Vector3 (-169.1667f, -126.9024f, -145f), new Vector3 (0.9437866f, -126.5204f, -145f), new Vector3 (170.4951f, -125.1475f, -145f),
        new Vector3 (-131.7168f, -13.20757f, -140f), new Vector3 (1.63023f, -9.138706f, -140f), new Vector3 (138.3596f, -13.08028f, -140f)
    };

    /// <summary>
    /// Cream position for each slot, passed to InitIcecreamSlot; each z is one unit nearer zero
    /// than its cover's.
    /// </summary>
    Vector3[] m_CreamPos = new Vector3[MAX_ICECREAM_SLOT] {
        new Vector3 (-177.0099f, -115.9109f, -144f), new Vector3 (-4.222511f, -115.7885f, -144f), new Vector3 (157.6796f, -116.5287f, -144f),
        new Vector3 (-136.1017f, -1.254999f, -139f), new Vector3 (-3.228428f, 1.555347f, -139f), new Vector3 (121.7689f, 1.143354f, -139f)
    };

    List<IcecreamSlot> m_SlotList = new List<IcecreamSlot>();

    /// <summary>
    /// Each slot in turn pauses its own pending Scooping objects.
    /// </summary>
    public void PauseGame()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            m_SlotList[i].PauseGame();
        }
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            m_SlotList[i].ResumeGame();
        }
    }

    void Update()
    {
        // Input is ignored while GameManager reports pause or game over.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        // A pickup starts only when nothing is selected, so pressing again while dragging spawns
        // nothing.
        if (Input.GetMouseButtonDown(0) && GameManager.Instance.m_SelectObj == null)
        {
            Vector3 v = Camera.main.ScreenToWorldPoint (Input.mousePosition);
            // A zero-direction 2D raycast returns the collider lying under the clicked point.
            RaycastHit2D hit = Physics2D.Raycast((Vector2)v, Vector2.zero);

            // Matching by name works because CreateScoopHolder renames its instance to
            // ScoopHolder.
            if (hit.collider != null && hit.collider.gameObject.name.Equals("ScoopHolder"))
            {
                CreateScoopStuff(hit.collider.gameObject);
            }
        }

        // Every release runs the check, even with nothing dragged; each slot accepts only if its
        // own collision id is set.
        if (Input.GetMouseButtonUp(0))
        {
            CheckCollisionSlot();
        }
    }

    /// <summary>
    /// Stops at the first slot that accepts, so one release starts at most one scooping and
    /// destroys the held scoop once.
    /// </summary>
    void CheckCollisionSlot()
    {
        for (int i = 0; i < m_SlotList.Count; ++i)
        {
            if (m_SlotList[i].Collision(GameManager.Instance.m_SelectObj))
            {
                Destroy(m_ReadyScoop);
                break;
            }
        }
    }

    public void Init()
    {
        // CreateSlot must run before CreateScoopHolder, since the holder's starting count is read
        // from m_Machine, which CreateSlot sets.
        CreateDoor();
        CreateAirLight();
        CreateSlot();
        CreateScoopHolder();
    }

    void CreateDoor()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IceCreamTruckDoor");
        GameObject doorObj = (GameObject)Instantiate(prefab);
        doorObj.transform.localPosition = new Vector3(0, -539f, 0);
        m_Door = doorObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        MyAssetBundle.ChangeShader(doorObj);
        // The door opens through a call by name three seconds after it is created.
        Invoke("OpenDoor", 3f);
    }

    void OpenDoor()
    {
        m_Door.state.SetAnimation(0, "0_open", false);
    }

    void CreateAirLight()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IceCreamAirLight");
        GameObject lightObj = (GameObject)Instantiate(prefab);
        lightObj.transform.localPosition = new Vector3(2.8f, -206f, -150f);
        Spine.Unity.SkeletonAnimation skeleton = lightObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        skeleton.state.SetAnimation(0, "light_smoke", true);
        MyAssetBundle.ChangeShader(lightObj);
    }

    void CreateSlot()
    {
        // The operation and slot levels select the machine record; m_Machine is kept so
        // CreateScoopHolder can read its SlotCount.
        int itemLv      = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_11003.ToString());
        int slotLv      = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_11003.ToString());
        m_Machine       = JsonParse.Instance.GetItemInfo(MachineItems.M_11003, itemLv, slotLv);

        // Raw ingredients by slot index; the order matches the id-to-ingredient switch in
        // IcecreamSlot.InitIcecreamSlot.
        List<StuffItems> stuffList = new List<StuffItems>();
        stuffList.Add (StuffItems.S_11001);
        stuffList.Add (StuffItems.S_11002);
        stuffList.Add (StuffItems.S_11003);
        stuffList.Add (StuffItems.S_11004);
        stuffList.Add (StuffItems.S_11005);
        stuffList.Add (StuffItems.S_11006);

        int currentStage    = GameExtern.Instance.GetStage();
        AreaItems area      = GameExtern.Instance.AreaItem;
        
        for (int i = 0; i < MAX_ICECREAM_SLOT; ++i)
        {
            // Each slot loads its own cover prefab, IceCreamCover_0 to IceCreamCover_5.
            GameObject prefab    = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IceCreamCover_" + i);
            GameObject newObj    = (GameObject)Instantiate(prefab);
            IcecreamSlot slot    = newObj.AddComponent<IcecreamSlot>();
            newObj.transform.parent        = gameObject.transform;
            newObj.transform.localPosition = m_SlotPos[i];
            newObj.transform.localScale    = new Vector3 (1, 1, 1);           
            // Names are one-based: slot index 2 is named M_11003_3.
            newObj.name = MachineItems.M_11003.ToString() + "_" + (i + 1);

            // Each slot gets its own MachineInfo built from the shared record, so AddStuff and
            // Making on one slot act on that slot's object.
            MachineInfo info = new MachineInfo(m_Machine);

            // A slot whose ingredient is not enabled for the current area and stage is created
            // closed, with its collider off and no cream.
            if (JsonParse.Instance.IsEnableItem(area, currentStage, stuffList[i]))
            {
                slot.InitIcecreamSlot(info, i, true, m_CreamPos[i]);
            }
            else
            {
                slot.InitIcecreamSlot(info, i, false, m_CreamPos[i]);
            }
            m_SlotList.Add(slot);
            MyAssetBundle.ChangeShader(newObj);
        }
    }

    void CreateScoopHolder()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ScoopHolder");
        m_ScoopHolder = (GameObject)Instantiate(prefab);
        m_ScoopHolder.name = "ScoopHolder";
        m_ScoopHolder.transform.localPosition = new Vector3(311.1352f, -22.59325f, -145f);
        MyAssetBundle.ChangeShader(m_ScoopHolder);

        // The holder starts full, with one scoop per machine slot.
        m_ScoopCnt = m_Machine.SlotCount;
        UpdateScoopHolder();
    }

    void UpdateScoopHolder()
    {
        int itemLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_11003.ToString());

        tk2dSprite holder = m_ScoopHolder.GetComponentInChildren<tk2dSprite>();

        // The sprite name joins level and count: level 2 with 3 scoops left selects M_11003_2_3,
        // so the picture follows every change to m_ScoopCnt.
        string name = string.Format("M_11003_{0}_{1}", itemLv, m_ScoopCnt);

        holder.SetSprite(name);
    }

    void CreateScoopStuff(GameObject obj)
    {
        // Tutorial gating comes first; if TutorialManager rejects the holder's name, nothing is
        // spawned.
        if (TutorialManager.Instance.IsButtonDown (obj.name) == false)
            return;

        if (m_ScoopCnt > 0)
        {
            int itemLv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_11003.ToString());

            GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "ReadyScoop_" + itemLv);
            m_ReadyScoop = GameObject.Instantiate(prefab);
            // IcecreamSlot triggers react only to a collider named ScoopH, so this name and theirs
            // must match.
            m_ReadyScoop.name = "ScoopH";
            MyCallBack call = m_ReadyScoop.AddComponent<MyCallBack>();
            // DeleteScoop receives this object's messages to decide whether the scoop returns to
            // the holder.
            call.SetCallBack(DeleteScoop);
            GameManager.Instance.SelectObject(m_ReadyScoop);
            // The count drops at pickup; it is restored later by AddScoop, not when the scoop is
            // dropped.
            m_ScoopCnt--;
            UpdateScoopHolder();
        }
    }

    /// <summary>
    /// Only the free message returns the scoop: the dragged object is destroyed and the count goes
    /// up by one.
    /// </summary>
    void DeleteScoop(string str)
    {
        if (str.Equals("free"))
        {
            Destroy(m_ReadyScoop);
            AddScoop();
        }
    }

    /// <summary>
    /// Raises the count by one and redraws the holder; IcecreamSlot.DeleteStuff calls it through
    /// Instance.
    /// </summary>
    public void AddScoop()
    {
        m_ScoopCnt++;
        UpdateScoopHolder();
    }

    /// <summary>
    /// Maps slot ids 0 to 5 to finished products S_11011 to S_11016 and lets that slot spawn the
    /// product.
    /// </summary>
    public void CreateStuffFromScoop(int slot_id)
    {
        StuffItems item = StuffItems.None;
        switch (slot_id)
        {
            case 0: item = StuffItems.S_11011; break;
            case 1: item = StuffItems.S_11012; break;
            case 2: item = StuffItems.S_11013; break;
            case 3: item = StuffItems.S_11014; break;
            case 4: item = StuffItems.S_11015; break;
            case 5: item = StuffItems.S_11016; break;
        }
        m_SlotList[slot_id].CreateStuffFromScoop(item);
    }
}
