/*
 * Drives one ice cream slot: it takes a dragged scoop, queues a Scooping timer for it, and later
 * stacks the finished stuffs below the slot. Trigger callbacks report a hovering ScoopH collider
 * to GameManager; Selected stores the slot id in m_CollisionID and enlarges the cream, and
 * IcecreamManager's release check then calls Collision, which starts scooping only while that id
 * is set. Pending scoopings and finished stuffs together may not exceed MAX_SCOOP. A finished
 * stuff removed with success returns a scoop to IcecreamManager and closes the gap in the stack.
 */
using System.Collections.Generic;
using UnityEngine;

public class IcecreamSlot : MonoBehaviour
{
    private const int MAX_SCOOP = 3;

	tk2dSprite 	    m_Spr;
    BoxCollider2D   m_Collider;
    int             m_ID;
    MachineInfo     m_MachineInfo;
    StuffItems      m_InputStuff;
    GameObject      m_CreamObj;
    tk2dSprite      m_sprCream;
    int				m_UseCnt;
    /// <summary>
    /// Base stack positions by slot id, used for the first finished stuff; later ones go lower.
    /// </summary>
    Vector3[]       m_ScoopPos = new Vector3[6] {
        new Vector3 (-193.7013f, -109.7873f, -145f), new Vector3 (-19.66405f, -107.7389f, -145f), new Vector3 (151f, -105.157f, -145f),
        new Vector3 (-146.2993f, 0.35114f, -142f), new Vector3 (-1.266174f, 10.328583f, -142f), new Vector3 (136.8833f, 10.591095f, -142f)
    };

    /// <summary>
    /// -1 means no scoop is marked for this slot; Selected sets it to m_ID.
    /// </summary>
    int             m_CollisionID = -1;
    List<GameObject> m_StuffObjList = new List<GameObject>();
    /// <summary>
    /// Pending scoopings in start order; CreateStuffFromScoop removes the oldest.
    /// </summary>
    List<Scooping>  m_ScoopingList = new List<Scooping>();

    public void PauseGame()
    {
        for (int i = 0; i < m_ScoopingList.Count; ++i)
        {
            m_ScoopingList[i].PauseGame();
        }
    }

    public void ResumeGame()
    {
        for (int i = 0; i < m_ScoopingList.Count; ++i)
        {
            m_ScoopingList[i].ResumeGame();
        }
    }

    public void InitIcecreamSlot(MachineInfo info, int id, bool open, Vector3 pos)
    {
        // Use count starts at zero, so the cream begins on its full sprite.
        m_UseCnt = 0;
        m_MachineInfo   = info;
        m_ID            = id;
        m_Spr           = gameObject.GetComponentInChildren<tk2dSprite>();        
        m_Collider      = gameObject.GetComponentInChildren<BoxCollider2D>();

        if (open == false)
        {
            // With the collider off, a closed slot gets no triggers and never accepts a scoop.
            m_Collider.enabled = false;
        }
        else
        {
            // Alpha 0 hides the cover sprite of an open slot.
            m_Spr.color = new Color (255, 255, 255, 0);
        }

        // Slot ids 0 to 5 map to ingredients S_11001 to S_11006, the same order as the list in
        // IcecreamManager.CreateSlot.
        switch (m_ID)
        {
            case 0: m_InputStuff = StuffItems.S_11001; break;
            case 1: m_InputStuff = StuffItems.S_11002; break;
            case 2: m_InputStuff = StuffItems.S_11003; break;
            case 3: m_InputStuff = StuffItems.S_11004; break;
            case 4: m_InputStuff = StuffItems.S_11005; break;
            case 5: m_InputStuff = StuffItems.S_11006; break;
        }

        if (open)
        {
            // Only open slots get a cream object; closed slots leave m_CreamObj unset.
            CreateIceCream (m_InputStuff.ToString(), pos);
        }
    }

    void CreateIceCream(string id, Vector3 pos)
    {
        GameObject prefab   = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), id + "_Cream");
        m_CreamObj           = (GameObject)Instantiate(prefab);
        m_sprCream          = m_CreamObj.GetComponentInChildren<tk2dSprite>();
        MyAssetBundle.ChangeShader(m_CreamObj);
        m_CreamObj.transform.localPosition = pos;
    }

    void CreateScooping()
    {
        GameObject prefab   = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Scooping");
        GameObject newObj   = (GameObject)Instantiate(prefab);
        MyAssetBundle.ChangeShader(newObj);
        Scooping scoop      = newObj.AddComponent<Scooping>();
        // The Scooping object gets the slot id and the machine's operation time.
        scoop.InitScooping(m_ID, m_MachineInfo.OperationTime);

        int outputCnt = 0;
        // The ingredient is added to this slot's MachineInfo and Making runs; the output count it
        // returns is not used here.
        StuffInfo info = GameExtern.InputSutff(m_InputStuff);
		m_MachineInfo.AddStuff(info);
		m_MachineInfo.Making(out outputCnt);
        m_ScoopingList.Add (scoop);
    }

    public void CreateStuffFromScoop(StuffItems item)
    {
        GameObject prefab   = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), item.ToString());
        GameObject newObj   = (GameObject)Instantiate(prefab);
        MyAssetBundle.ChangeShader(newObj);
        // Each existing stuff moves the new one 20 lower and one z unit further, plus one extra
        // unit: with two stuffs at slot 0, y is -109.79 - 40 = -149.79 and z is -145 - 3 - 1 =
        // -149.
        Vector3 pos         = m_ScoopPos[m_ID];
        pos.y -= m_StuffObjList.Count * 20;
        pos.z = pos.z - (m_StuffObjList.Count + 1);
        pos.z -= 1;
        newObj.transform.localPosition = pos;

        // Slots 0 to 2 use full scale, slots 3 to 5 use 0.9.
        if (m_ID <= 2)
        {
            newObj.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            newObj.transform.localScale = new Vector3(0.9f, 0.9f, 1f);
        }

        // The finished stuff's data is the first output of this slot's MachineInfo.
        StuffInfo stuff = m_MachineInfo.Output[0];
        int level = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_11003.ToString());
        Stuff spr       = newObj.AddComponent<Stuff>();
        spr.InitStuffWithMachineLv(stuff, pos, level, "on", "on");
        MyCallBack call = newObj.AddComponent<MyCallBack>();
        call.SetCallBackWithGameobject(DeleteStuff, newObj);

        m_StuffObjList.Add (newObj);

        // Each finished product retires the oldest pending scooping.
        m_ScoopingList.RemoveAt(0);

		m_UseCnt++;

        // Every fourth use switches the cream to a more used sprite, B at 4 up to F at 20; after
        // 20 it stays on F.
        switch (m_UseCnt)
        {
            case 4:
                m_sprCream.SetSprite("UI_" + m_InputStuff.ToString() + "_B");
                break;
            case 8:
                m_sprCream.SetSprite("UI_" + m_InputStuff.ToString() + "_C");
                break;
            case 12:
                m_sprCream.SetSprite("UI_" + m_InputStuff.ToString() + "_D");
                break;
            case 16:
                m_sprCream.SetSprite("UI_" + m_InputStuff.ToString() + "_E");
                break;
            case 20:
                m_sprCream.SetSprite("UI_" + m_InputStuff.ToString() + "_F");
                break;
        }
    }

    /// <summary>
    /// Only the success message frees the stack place and returns a scoop to the holder.
    /// </summary>
    void DeleteStuff(string str, GameObject obj)
    {
        if (str.Equals("success"))
        {
            IcecreamManager.Instance.AddScoop();
            m_StuffObjList.Remove (obj);
            RepositionStuff();
        }
    }

    /// <summary>
    /// Re-stacks the remaining stuffs from index 0 so no gap is left; z here is base minus i + 1,
    /// without the extra step used at creation.
    /// </summary>
    void RepositionStuff()
    {
        for (int i = 0; i < m_StuffObjList.Count; ++i)
        {
            Vector3 pos = m_ScoopPos[m_ID];
            pos.y -= i * 20;
            pos.z = pos.z - (i + 1);
            m_StuffObjList[i].transform.localPosition = pos;
        }
    }

    /// <summary>
    /// The passed object is not read; acceptance depends only on the id set by Selected. Resetting
    /// m_CollisionID first means a second release cannot start another scooping.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        if (m_CollisionID == m_ID)
        {
            m_CollisionID = -1;
            CreateScooping();
            m_CreamObj.transform.localScale = new Vector3(1, 1, 1);
            return true;
        }

        return false;
    }

    void OnTriggerEnter2D (Collider2D col)
    {
        // Only the dragged scoop, named ScoopH, counts.
        if (col.name.Equals("ScoopH") == false)
            return;

        // During the tutorial only slot 0 accepts scoops.
        if (TutorialManager.Instance.m_IsTutorial && m_ID != 0)
            return;

        // Full when finished stuffs plus pending scoopings reach three.
        if (m_StuffObjList.Count +  m_ScoopingList.Count >= MAX_SCOOP)
            return;

        if (GameManager.Instance.m_SelectObj == gameObject)
            return;
        GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
    }

    void OnTriggerStay2D (Collider2D col)
    {
        // Stay repeats the enter checks unless this slot is already GameManager's collision
        // object, so a slot that gains space while a scoop hovers can still report it.
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;
        OnTriggerEnter2D(col);
    }

    void OnTriggerExit2D (Collider2D col)
    {
        if (col.name.Equals("ScoopH") == false)
            return;

        if (GameManager.Instance.m_SelectObj == gameObject)
            return;
        GameManager.Instance.TriggerExit(gameObject);
    }

    void Selected()
    {
        m_CollisionID = m_ID;
        m_CreamObj.transform.localScale = new Vector3(1.1f, 1.1f, 1);
    }

    void UnSelected()
    {
        // The id is cleared 0.01 seconds later, so a Collision call in that short window still
        // accepts the scoop.
        Invoke ("DeleteID", 0.01f);
        m_CreamObj.transform.localScale = new Vector3(1, 1, 1);
    }

    void DeleteID()
    {
        m_CollisionID = -1;
    }
}
