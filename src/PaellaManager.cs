/*
 * Coordinates the paella station's six table slots: it builds covers, fires and LEDs from the
 * M_13001 slot level, then creates and tracks bowls and pots per table id. Creating a bowl on a
 * table turns that table's fire on. When the bowl completes, it asks for a pot at the same table
 * and removes itself without touching the fire, and deleting the pot turns the fire off and frees
 * the table. Fires, pot positions and scales are all indexed by table id. Drag-and-drop results
 * arrive through the two CheckCollision methods, which look up the object GameManager marked as
 * collided.
 */
using System.Collections.Generic;
using UnityEngine;

//------------------------------------------------------------------------------
// 파엘라 매니져
//------------------------------------------------------------------------------
public class PaellaManager : MonoBehaviour
{
    //------------------------------------------------------------------------------
    // enum, const
    //------------------------------------------------------------------------------

    //------------------------------------------------------------------------------
    // variable
    //------------------------------------------------------------------------------
    const int MAX_COVER = 6;

    /// <summary>
    /// Pot and bowl positions by table id: the first three form the front row and the last three
    /// the back row, which m_PotScale shrinks to 0.9.
    /// </summary>
    Vector3[] m_PotPos =
    {
        new Vector3(-470f, -172f, -145f),
        new Vector3(-273f, -172f, -145f),
        new Vector3( -77f, -172f, -145f),
        
        new Vector3(-417f, -43f, -140f),
        new Vector3(-244f, -43f, -140f),
        new Vector3( -69f, -43f, -140f),
    };

    Vector3[] m_PotScale =
    {
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 1f, 1f),

        new Vector3(.9f, .9f, 1f),
        new Vector3(.9f, .9f, 1f),
        new Vector3(.9f, .9f, 1f),
    };

    /// <summary>
    /// Same x and y as PaellaFire's m_FirePos, with different z.
    /// </summary>
    Vector3[] m_CoverPos =
    {
        new Vector3(-452f, -175f, -145f),
        new Vector3(-272f, -175f, -145f),
        new Vector3( -83f, -175f, -145f),
        
        new Vector3(-404f, -57f, -140f),
        new Vector3(-242f, -57f, -140f),
        new Vector3( -74f, -57f, -140f),
    };

    public List<PaellaPot> m_PaellaPotList = new List<PaellaPot>();
    public List<PaellaBowl> m_PaellaBowlList = new List<PaellaBowl>();
    public List<PaellaFire> m_PaellaFireList = new List<PaellaFire>();

    static PaellaManager _instance = null;

    /// <summary>
    /// Finds an existing manager in the scene, or creates a new GameObject holding one when none
    /// exists.
    /// </summary>
    public static PaellaManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(PaellaManager)) as PaellaManager;
                if (_instance == null)
                {
                    GameObject go = new GameObject("PaellaManager");
                    _instance = go.AddComponent(typeof(PaellaManager)) as PaellaManager;
                }
            }

            return _instance;
        }
    }

    void OnDestroy()
    {
        // Lets the next Instance access look the manager up again.
        _instance = null;
    }

    //------------------------------------------------------------------------------
    // 사운드
    //------------------------------------------------------------------------------
    public void PauseSound()
    {
    }

    public void ResumeSound()
    {
    }

    public void InitPaellaManager()
    {

        // CreateFire must run before any bowl or pot call, since those index m_PaellaFireList by
        // table id.
        CreateCover();
        CreateFire();
        CreateLed();
    }

    void CreateCover()
    {
        int save_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());

        GameObject spine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "PaellaCover");
        // Locked slots only: slot level 2 gives covers on slots 2 through 5, and a level of 6 or
        // more creates none.
        for (int i = save_lv; i < MAX_COVER; ++i)
        {
            GameObject temp_spine = GameObject.Instantiate(spine) as GameObject;
            temp_spine.transform.position = m_CoverPos[i];
            temp_spine.transform.localScale = m_PotScale[i];

            MyAssetBundle.ChangeShader(temp_spine);
        }
    }

    void CreateFire()
    {
        int save_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());

        GameObject spine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_13001_range_fire");
        // Fires are added for slots 0 to level - 1 in order, so list index equals table id. The
        // slot level must not exceed six, the length of m_PotScale.
        for (int i = 0; i < save_lv; ++i)
        {
            GameObject temp_spine = GameObject.Instantiate(spine) as GameObject;
            PaellaFire fire = temp_spine.AddComponent<PaellaFire>();
            fire.InitPaellaFire(i, m_PotScale[i]);
            m_PaellaFireList.Add(fire);

            MyAssetBundle.ChangeShader(temp_spine);
        }
    }

    void CreateLed()
    {
        int save_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());

        int create = save_lv;
        // At most three LEDs, at x -501, -301 and -101.
        if(create > 3)
        {
            create = 3;
        }

        GameObject spine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_13001_range_led");
        for (int i = 0; i < create; ++i)
        {
            GameObject temp_spine = GameObject.Instantiate(spine) as GameObject;
            temp_spine.transform.localPosition = new Vector3(-501 + i * 200, -171f, -145f);

            MyAssetBundle.ChangeShader(temp_spine);
        }
    }

    // 파엘라 팟
    public void CreatePaellaSpine(Machine2Goods goods, int table_id, string ani, int burn_time)
    {
        int work_lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_13001.ToString());
        int save_lv = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_13001.ToString());
        MachineStruct machine_info = JsonParse.Instance.GetItemInfo(MachineItems.M_13001, work_lv, save_lv);

        GameObject spine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Machine_13001");

        GameObject temp_spine = GameObject.Instantiate(spine) as GameObject;

        // Each pot gets its own MachineInfo from the current machine levels, while the goods come
        // from the bowl.
        MachineInfo mach_info = new MachineInfo(machine_info);
        PaellaPot sp = temp_spine.AddComponent<PaellaPot>();
        // burn_time is the spend time from the bowl's Making call, which is 0 unless S_13064
        // completed it.
        sp.InitPaellaPot(mach_info, goods, ani, table_id, m_PotPos[table_id], m_PotScale[table_id], burn_time);
        m_PaellaPotList.Add(sp);
    }

    public void DeletePaellaPot(PaellaPot pot)
    {
        int table_id = pot.m_TableID;
        m_PaellaPotList.Remove(pot);

        // The pot's table fire switches off and the table is free for a new bowl.
        m_PaellaFireList[table_id].SetPaellaFireMotion(PAELLA_FIRE_MOTION.OFF);
        ThemeManager.Instance.m_SpanishShop.SetEmptyTable(table_id);
    }

    public void CheckCollisionPaellaSpine()
    {
        // 충돌 관련 처리에 대한 내 정보를 업데이트 한다.  
        for (int i = 0; i < m_PaellaPotList.Count; i++)
        {
            // Stops at the first pot matching the collision object, whether or not it accepted the
            // selection. On acceptance, the selected object is deleted with "success".
            if (m_PaellaPotList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                if (m_PaellaPotList[i].Collision(GameManager.Instance.m_SelectObj))
                {
                    GameManager.Instance.DeleteSelectObj("success");
                }
                return;
            }
        }
    }

    // 파엘라 볼
    public void CreatePaellaBowl(int table_id)
    {
        GameObject spine = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_13001");

        GameObject temp_spine = GameObject.Instantiate(spine) as GameObject;
        MyAssetBundle.ChangeShader(temp_spine);

        PaellaBowl sp = temp_spine.AddComponent<PaellaBowl>();
        ShakeBowl shaker = temp_spine.AddComponent<ShakeBowl>();
        // Every bowl is B_13001 with TABLE_TYPE.FIRST, placed at the table's pot position and
        // scale.
        sp.InitPaellaBowl(BowlItems.B_13001, m_PotPos[table_id], m_PotScale[table_id], table_id, TABLE_TYPE.FIRST);
        m_PaellaBowlList.Add(sp);

        // Requires a fire for table_id, which exists only for unlocked slots.
        m_PaellaFireList[table_id].SetPaellaFireMotion(PAELLA_FIRE_MOTION.ON);

        Sound.Play(SND.SPAIN_PAN_ON_SND);
    }

    public void DeletePaellaBowl(PaellaBowl bowl, bool fire_off)
    {
        // Bowls turning into pots pass false so the fire stays on under the new pot; moved bowls
        // pass true.
        if (fire_off)
        {
            m_PaellaFireList[bowl.m_TableID].SetPaellaFireMotion(PAELLA_FIRE_MOTION.OFF);
        }
        m_PaellaBowlList.Remove(bowl);
    }

    public PAELLA_POT_MOTION GetMotion(GameObject obj)
    {
        PAELLA_POT_MOTION ret = PAELLA_POT_MOTION.NONE;

        // Returns the motion of the last pot whose object matches, or NONE if none does.
        for (int i = 0; i < m_PaellaPotList.Count; i++)
        {
            if (m_PaellaPotList[i].gameObject == obj)
            {
                ret = m_PaellaPotList[i].m_CurMotion;
            }
        }

        return ret;
    }

    public void CheckCollisionPaellaBowl()
    {
        // 충돌 관련 처리에 대한 내 정보를 업데이트 한다.  
        for (int i = 0; i < m_PaellaBowlList.Count; i++)
        {
            if (m_PaellaBowlList[i].gameObject == GameManager.Instance.m_CollisionObj)
            {
                // Unlike the pot check, a refused stuff lets the loop continue to later bowls. The
                // loop ends early only after an accepted stuff.
                StuffItems collison_stuff = m_PaellaBowlList[i].Collision(GameManager.Instance.m_SelectObj);
                if (collison_stuff != StuffItems.None)
                {
                    // Deletes the dropped stuff once the bowl has taken it.
                    if (GameManager.Instance.m_SelectObj.name.Contains("S_"))
                    {
                        GameManager.Instance.DeleteSelectObj("success");
                    }

                    CollisonPaellaBowlSound(collison_stuff);
                    return;
                }
            }
        }
    }

    void CollisonPaellaBowlSound(StuffItems stuff_item)
    {
        // S_13002 to S_13004 play SPAIN_SOURCIN_SND, S_13005 to S_13007 play SPAIN_SIDE_SND, and
        // S_13064 plays SPAIN_PAN_CLOSE_SND. Other IDs are silent.
        switch (stuff_item)
        {
            case StuffItems.S_13002:
            case StuffItems.S_13003:
            case StuffItems.S_13004:
                Sound.Play(SND.SPAIN_SOURCIN_SND);
                break;
            case StuffItems.S_13005:
            case StuffItems.S_13006:
            case StuffItems.S_13007:
                Sound.Play(SND.SPAIN_SIDE_SND);
                break;
            case StuffItems.S_13064:
                Sound.Play(SND.SPAIN_PAN_CLOSE_SND);
                break;

            default:
                break;
        }
    }
}
