/*
 * Runs a conveyor loop of 30 plates moving around an ellipse, plus a two-slot start rail that
 * feeds bowls onto it. Each frame, Update advances every plate's time, turns it into an angle and
 * then a point, scales the goods by depth, and offers goods at a customer position to
 * CustomerManager. InputStartRail puts a bowl in a free start slot, and CheckMoveNextSlot moves
 * the bowls along with iTween. The oncomplete callbacks then shift a bowl from slot 1 to slot 0,
 * or hand it from slot 0 to an empty plate near the handover angle. Two flag arrays track whether
 * each slot holds a resting bowl or is mid-move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One plate on the loop: m_Time is its place in the lap, m_Angle is the angle in degrees derived
/// from it (0 down to -360), and m_Goods is whatever sits on it.
/// </summary>
internal class RAIL_DISH
{
    public int m_ID;
    public float m_Angle;
    public float m_Time;
    public GameObject m_Dish = null;
    public GameObject m_Goods = null;
    public GameObject m_Parent = null;
    /// <summary>
    /// Set while the goods are held elsewhere; while set, RotationDish does not offer the goods to
    /// customers.
    /// </summary>
    public bool m_bCatch;

    /// <summary>
    /// Turns the angle into a time offset: with max_time 36 and angle -220, m_Time becomes 22. The
    /// dish is then parented to the rail with unit local scale.
    /// </summary>
    public void InitRailDish(int id, float angle, GameObject prefab,GameObject parent,float max_time)
    {
        m_ID = id;
        m_Parent = parent;
        m_Angle = angle;
        m_Time = -(max_time * m_Angle / 360);
        m_Dish = GameObject.Instantiate(prefab);
        m_Dish.transform.position = new Vector3(0, 0, -150);
        m_Dish.transform.parent = parent.transform;
        m_Dish.transform.localScale = new Vector3(1, 1, 1);
        m_Dish.AddComponent<RailDishCollider>();
        MyAssetBundle.ChangeShader(m_Dish);
    }

    public void SetStartPos(Vector3 pos)
    {
        m_Dish.transform.position = pos;
    }

    public void SetGoodsScale(Vector3 scale)
    {
        if (m_Goods)
        {
            m_Goods.transform.localScale = scale;
        }
    }

    /// <summary>
    /// Rejects the bowl if the plate already carries goods or the bowl's goods are None; obj must
    /// have a Bowl component. The goods object is named after its goods so customers can match it
    /// by name. It gets the Move callback and a RailDish tag pointing at the rail, and the shop is
    /// told to delete the bowl.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        if (m_Goods != null)
        {
            return false;
        }

        Bowl info = obj.GetComponent<Bowl>();

        // Bowls with no complete goods (None) have nothing to put on the belt.
        if (info.m_CompleteGoods == GoodsItems.None)
        {
            return false;
        }
        string prefab_name = info.m_CompleteGoods.ToString();
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), prefab_name);
        m_Goods = GameObject.Instantiate(prefab);
        m_Goods.transform.parent = m_Dish.transform;
        m_Goods.name = prefab_name;

        m_Goods.transform.localPosition = new Vector3(0, 0, -1);
        MyCallBack callback  = m_Goods.AddComponent<MyCallBack>();
        callback.SetCallBack(Move);
        RailDish dish = m_Goods.AddComponent<RailDish>();
        dish.InitRailDish(m_Parent);
        tk2dSprite tk2d = m_Goods.GetComponent<tk2dSprite>();
        string image_name = GameExtern.Instance.GetGoodsItemImage(prefab_name);
        tk2d.SetSprite(image_name);
        ThemeManager.Instance.m_ObjShop.SendMessage("DeleteBowl", info);

        return true;
    }

    /// <summary>
    /// "catch" marks the goods as held; "free" snaps them back onto the plate and clears the mark.
    /// Other strings are ignored.
    /// </summary>
    private void Move(string str)
    {
        if (str.Equals("catch"))
        {
            m_bCatch = true;
        }
        if (str.Equals("free"))
        {
            m_Goods.transform.position = m_Dish.transform.position;
            m_bCatch = false;
        }

    }
}

/// <summary>
/// Marks goods on a plate with the rail object that carries them.
/// </summary>
public class RailDish : MonoBehaviour
{
    public void InitRailDish(GameObject obj)
    {
        m_Dish = obj;
    }

    public GameObject m_Dish;
}
public class Rail : MonoBehaviour
{
    /// <summary>
    /// Ellipse geometry for GetPos: the centre height and the two radii in world units.
    /// </summary>
    private const int FOCUS_Y = -327;
    private const int RADIUS_X = 1140;
    private const int RADIUS_Y = 360;
    private const int MAX_DISH = 30;
    float m_MaxLen;

    private Spine.Unity.SkeletonAnimation m_RotationRail;
    private Spine.Unity.SkeletonAnimation m_StartRail;
    /// <summary>
    /// Speeds saved by Pause for Resume; m_OldStartRailTimeScale is the running speed used whenever
    /// a start-slot move begins.
    /// </summary>
    private float m_RotationRailTimeScale;
    private float m_OldStartRailTimeScale;
    private float m_PausedStartRailTimeScale;

    private const int MAX_START_RAIL_SLOT = 2;
    List<RAIL_DISH> m_RailDish = new List<RAIL_DISH>();
    /// <summary>
    /// m_Focus is the lowest point of the ellipse, used by GetScale; m_MaxTime is the number of
    /// seconds per lap.
    /// </summary>
    private UnityEngine.Vector2 m_Focus;
    private float m_MaxTime;

    private MachineStruct m_Machine;
    private GameObject[] m_StartRailObj = new GameObject[MAX_START_RAIL_SLOT];

    /// <summary>
    /// m_FullSlot means a bowl rests in the slot, and m_Moving means an iTween move out of it is
    /// running. A slot counts as free only when both are false.
    /// </summary>
    private bool[] m_FullSlot = new bool[MAX_START_RAIL_SLOT];
    private bool[] m_Moving = new bool[MAX_START_RAIL_SLOT];

    void Update()
    {
        if (GameManager.Instance.m_bPause)
        {
            return;
        }

        RotationDish();
        CheckMoveNextSlot();
    }
    
    public void Pause()
    {
        m_RotationRailTimeScale = m_RotationRail.timeScale;
        m_PausedStartRailTimeScale = m_StartRail.timeScale;
        m_RotationRail.timeScale = 0;
        m_StartRail.timeScale = 0;

        for (int i = 0; i < MAX_START_RAIL_SLOT; i++)
        {
            if (m_StartRailObj[i] != null)
            {
                iTween.Pause(m_StartRailObj[i]);
            }
        }
    }

    public void Resume()
    {
        m_RotationRail.timeScale = m_RotationRailTimeScale;
        m_StartRail.timeScale = m_PausedStartRailTimeScale;

        for (int i = 0; i < MAX_START_RAIL_SLOT; i++)
        {
            if (m_StartRailObj[i] != null)
            {
                iTween.Resume(m_StartRailObj[i]);
            }
        }
    }

    /// <summary>
    /// Sets up the lap time, two rail animations and 30 plates. With OperationTime 7, m_MaxTime is
    /// about 9 seconds. At OperationLv 2, both rails run at speed 2.0, but the start rail is
    /// stopped until a move begins.
    /// </summary>
    public void InitRail(MachineStruct machine)
    {
        m_Machine = machine;
        int time = machine.OperationTime;
        m_MaxTime = (time / 0.7777778f);

        m_RotationRail = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        
        m_RotationRail.skeleton.SetToSetupPose();
        m_RotationRail.name = MachineItems.M_4003.ToString();
        m_RotationRail.state.SetAnimation(0, "rail_" + machine.OperationLv, true);
        gameObject.transform.position = new Vector3(0, -542, -100);
        MyAssetBundle.ChangeShader(gameObject);
        m_RotationRail.timeScale = 1.0f + machine.OperationLv * 0.5f;

        //limit rail --------------------------------
        GameObject rail = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "StartRail");
        GameObject obj = GameObject.Instantiate(rail);
        m_StartRail = obj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_StartRail.skeleton.SetToSetupPose();
        m_StartRail.state.SetAnimation(0, "rail_" + machine.OperationLv, true);
        m_StartRail.transform.position = new Vector3(-812, -294, -100);
        m_StartRail.name = "M_4003_S";
        m_OldStartRailTimeScale = 1.0f + machine.OperationLv * 0.5f;
        m_StartRail.timeScale = 0;
        //------------------------------------------
        m_MaxLen = 720;
        m_Focus = new Vector2(0, -687);
        MyAssetBundle.ChangeShader(obj);

        rail = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "RailSpot_Hide");
        rail.transform.localScale = new Vector3(0.8f, 0.8f, 1);

        // Spaces the plates 9.333333 degrees apart from -220 down to about -490.7. Angles below
        // -360 give a start time past m_MaxTime, which the first RotationDish wraps back by one
        // lap.
        float angle_step = 9.333333f;
        for (int i = 0; i < MAX_DISH; i++)
        {
            RAIL_DISH info = new RAIL_DISH();
            info.InitRailDish(i, -220f - angle_step * i, rail, gameObject, m_MaxTime);
            info.SetStartPos(GetPos(info));
            m_RailDish.Add(info);
        }
    }

    /// <summary>
    /// Looks for the plate whose dish is GameManager's collision object and tries to put the
    /// selected bowl on it; on success GameManager is told "success".
    /// </summary>
    public void CheckCollisionRailDish()
    {
        for (int i = 0; i < m_RailDish.Count; i++)
        {
            RAIL_DISH dish = m_RailDish[i];
            if (dish.m_Dish == GameManager.Instance.m_CollisionObj)
            {
                if (dish.Collision(GameManager.Instance.m_SelectObj.gameObject))
                {
                    GameManager.Instance.DeleteSelectObj("success");
                }
            }
        }
    }

    /// <summary>
    /// Each plate's time wraps once per frame. A plate whose angle falls between -140 and -220, say
    /// -150, is pushed ahead by m_MaxTime / 4.5 (80 degrees), so its next angle lies past -220.
    /// Goods are offered to a customer only on an empty-handed pass through a customer window, and
    /// the customer's acceptance destroys them.
    /// </summary>
    private void RotationDish()
    {
        for (int i = 0; i < m_RailDish.Count; i++)
        {
            m_RailDish[i].m_Time += Time.deltaTime;
            if (m_RailDish[i].m_Time >= m_MaxTime)
            {
                m_RailDish[i].m_Time -= m_MaxTime;
            }
            m_RailDish[i].m_Angle = -(360f * m_RailDish[i].m_Time / m_MaxTime);

            if (m_RailDish[i].m_Angle <= -140f && m_RailDish[i].m_Angle > -220f)
            {
                m_RailDish[i].m_Time += (m_MaxTime / 4.5f);
            }

            m_RailDish[i].m_Dish.transform.position = GetPos(m_RailDish[i]);
            m_RailDish[i].SetGoodsScale(GetScale(m_RailDish[i].m_Dish.transform.position.y));

            if (m_RailDish[i].m_Goods == null)
            {
                continue;
            }

            // Only goods on the upper part of the loop (y of -200 or more) that are not held can
            // reach a customer.
            if (m_RailDish[i].m_Dish.transform.position.y < -200 || m_RailDish[i].m_bCatch)
            {
                continue;
            }

            int target = GetCustomerIndex(m_RailDish[i].m_Dish.transform.position.x);
            if (target != -1)
            {
                if (CustomerManager.Instance.CollisionRailDish(m_RailDish[i].m_Goods.name, target))
                {
                    GameObject.Destroy(m_RailDish[i].m_Goods);
                    m_RailDish[i].m_Goods = null;
                }
            }
        }
    }

    /// <summary>
    /// Angle 0 gives the top centre (0, 33); -90 the right end (1140, -327); -180 the bottom (0,
    /// -687); -270 the left end (-1140, -327). The z value is kept.
    /// </summary>
    private Vector3 GetPos(RAIL_DISH dish)
    {
        Vector3 pos = dish.m_Dish.transform.position;

        double angle2 = Math.PI * (dish.m_Angle + 90) / 180.0;
        pos.x = (float)((float)RADIUS_X * Math.Cos(angle2));
        pos.y = (float)((float)RADIUS_Y * Math.Sin(angle2));

        pos.y += FOCUS_Y;

        return pos;
    }

    /// <summary>
    /// Measures the distance from the lowest point: goods there get scale 1, and at the top (y 33,
    /// distance 720) scale 0.8.
    /// </summary>
    private Vector3 GetScale(float y)
    {
        float distance = Vector2.Distance(m_Focus, new Vector2(0, y));
        float rate = distance / m_MaxLen;
        float s = 1 - 0.2f * rate;
        if (s >= 1)
        {
            s = 1;
        }

        return (new Vector3(s, s, 1));
    }

    /// <summary>
    /// Four x windows, each 30 units wide, map to customer indices 2, 0, 1 and 3 from left to
    /// right; any other x gives -1.
    /// </summary>
    private int GetCustomerIndex(float x)
    {
        int index = -1;
        if (x > -650 && x < -620)
        {
            index = 2;
        }
        if (x > -310 && x < -280)
        {
            index = 0;
        }
        if (x > 280 && x < 310)
        {
            index = 1;
        }
        if (x > 620 && x < 650)
        {
            index = 3;
        }

        return index;
    }

    /// <summary>
    /// The handover window runs from -275 to -285 degrees, just past the left end. Returns the
    /// first plate there without goods, or -1.
    /// </summary>
    public int EmptyRotationSlot()
    {
        int empty = -1;

        for (int i = 0; i < m_RailDish.Count; i++)
        {
            RAIL_DISH dish = m_RailDish[i];
            if (dish.m_Angle <= -275 && dish.m_Angle >= -285 && dish.m_Goods == null)
            {
                empty = i;
                break;
            }
        }

        return empty;
    }

    /// <summary>
    /// Slot 0 rests at x -930 and slot 1 at -750. The bowl's table is cleared, its MyCallBack, if
    /// any, gets "success", and its BoxCollider2D is disabled. Returns false if no slot is free or
    /// the chosen slot still holds an object.
    /// </summary>
    public bool InputStartRail(GameObject obj)
    {
        int empty = EmptyStartRailSlot();
        if (empty == -1)
        {
            return false;
        }
        if (m_StartRailObj[empty] == null)
        {
            m_FullSlot[empty] = true;
            m_StartRailObj[empty] = obj;
            m_StartRailObj[empty].transform.position = new Vector3(-930 + 180 * empty, -285, -150);

            Bowl bowl = obj.GetComponent<Bowl>();
            bowl.ClearTable();
            MyCallBack callback = obj.GetComponent<MyCallBack>();
            if (callback)
            {
                callback.ActionCallBack("success");
            }
            BoxCollider2D col = obj.GetComponent<BoxCollider2D>();
            col.enabled = false;

            return true;
        }

        return false;
    }

    private int EmptyStartRailSlot()
    {
        int empty = -1;
        for (int i = 0; i < MAX_START_RAIL_SLOT; i++)
        {
            if (!m_FullSlot[i] && !m_Moving[i])
            {
                empty = i;
                break;
            }
        }

        return empty;
    }

    /// <summary>
    /// Move time is 1.5 - 0.25 * OperationLv, so level 2 takes 1 second. A resting bowl in slot 0
    /// slides to x -1110 only while some plate is in the handover window, and that plate's index is
    /// passed on to SetGoodsToRotationRail.
    /// </summary>
    public void CheckMoveNextSlot()
    {
        int[] move_pos = {
            -1110,
            -930,
        };
        float time = 1.5f - m_Machine.OperationLv * 0.25f;

        for (int i = 0; i < MAX_START_RAIL_SLOT; i++)
        {
            if (i == 0)
            {
                int empty_rail = EmptyRotationSlot();
                if (empty_rail != -1)
                {
                    if (m_FullSlot[i] && !m_Moving[i])
                    {
                        Hashtable hash = new Hashtable();
                        hash.Add("x", move_pos[i]);
                        hash.Add("time", time);
                        hash.Add("easetype", iTween.EaseType.linear);
                        // iTween calls this method by name on the rail object, so the string must
                        // match the method name.
                        hash.Add("oncomplete", "SetGoodsToRotationRail");
                        hash.Add("oncompleteparams", empty_rail);
                        hash.Add("oncompletetarget", gameObject);

                        iTween.MoveTo(m_StartRailObj[i], hash);
                        m_StartRail.timeScale = m_OldStartRailTimeScale;

                        m_FullSlot[i] = false;
                        m_Moving[i] = true;
                    }
                }
            }
            else
            {
                // Slot 1 moves up only when slot 0 is neither full nor moving; while slot 0 is
                // moving m_Moving[0] still blocks reuse through EmptyStartRailSlot.
                if (!m_FullSlot[i - 1] && !m_Moving[i - 1] && m_FullSlot[i] && !m_Moving[i])
                {
                    Hashtable hash = new Hashtable();
                    hash.Add("x", move_pos[i]);
                    hash.Add("time", time);
                    hash.Add("easetype", iTween.EaseType.linear);
                    // Slot 1 slides to slot 0's spot at x -930, then DoneMoveNextSlot hands it
                    // over.
                    hash.Add("oncomplete", "DoneMoveNextSlot");
                    hash.Add("oncompleteparams", i);
                    hash.Add("oncompletetarget", gameObject);

                    iTween.MoveTo(m_StartRailObj[i], hash);
                    m_StartRail.timeScale = m_OldStartRailTimeScale;

                    m_FullSlot[i] = false;
                    m_Moving[i] = true;
                }
            }
        }
    }

    /// <summary>
    /// Stops the start rail animation and ends slot 0's move.
    /// </summary>
    private void SetGoodsToRotationRail(int rail_idx)
    {
        m_StartRail.timeScale = 0;
        m_Moving[0] = false;
        // The plate picked when the move began may have turned past the handover point since then;
        // the goods are still put on it if it is empty, else they wait in slot 0 for the next free plate.
        if (!m_RailDish[rail_idx].Collision(m_StartRailObj[0]))
        {
            m_FullSlot[0] = true;
            return;
        }
        m_StartRailObj[0] = null;
    }
    
    /// <summary>
    /// Makes the bowl from slot idx rest in slot idx - 1 and empties slot idx.
    /// </summary>
    private void DoneMoveNextSlot(int idx)
    {
        m_StartRail.timeScale = 0;
        m_FullSlot[idx - 1] = true;
        m_StartRailObj[idx - 1] = m_StartRailObj[idx];
        m_Moving[idx] = false;
        m_StartRailObj[idx] = null;
    }

    /// <summary>
    /// Accepts only objects named with "B_" whose bowl has goods, and only while slot 1 is neither
    /// full nor moving; the object is then passed to the shop's CompleteGoods.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        if (obj.name.Contains("B_"))
        {
            Bowl bowl = obj.GetComponent<Bowl>();
            if (bowl.m_CompleteGoods == GoodsItems.None)
            {
                return false;
            }
            int index = 1;
            if (!m_FullSlot[index] && !m_Moving[index])
            {
                ThemeManager.Instance.m_SushiShop.CompleteGoods(obj);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Ignored while the rail itself is the selected object; otherwise a "B_" bowl overlapping the
    /// rail is reported to GameManager.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (GameManager.Instance.m_SelectObj == gameObject)
        {
            return;
        }

        if (col.gameObject.name.Contains("B_"))
        {
            GameManager.Instance.TriggerEnter(col.gameObject,gameObject);
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
		GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Keeps repeating the enter report each frame until GameManager records the rail as its
    /// collision object.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
        {
            return;
        }

        OnTriggerEnter2D(col);
    }

    void Selected()
    {
    }

    void UnSelected()
    {
    }
}
