/*
 * Runs one toaster oven slot as a motion state machine. Three paths advance it: the per-frame
 * timer in Update, the Spine Complete event, and outside calls for selection, drops and clicks.
 * From WAIT it moves to READY when selected, to CLOSED when Collision accepts an item, then to
 * PLAY, and the timer reaches COMPLETE. A click or an in-use item then opens it, while waiting
 * past the burn time opens it as a failure. Opening spawns a bowl, whose callback returns the oven
 * to WAIT on success.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ToastOven : MonoBehaviour
{
    private int m_SlotID;
    private Spine.Unity.SkeletonAnimation m_Ani;

    enum TOASTOVEN_MOTION
    {
        NONE,
        READY,
        CLOSED,
        PLAY,
        COMPLETE,
        OPEN,
        OPEN_FAIL,
        WAIT_SUCCESS,
        WAIT_FAIL,
        WAIT
    }

    private TOASTOVEN_MOTION m_CurMotion;
    /// <summary>
    /// The motion before the current one, set on every change. Complete("fail") goes back to it.
    /// </summary>
    private TOASTOVEN_MOTION m_OldMotion;

    private byte[] _time;
    private float m_Time
    {
        get
        {
            return MemEnc.GetFloat(_time);
        }

        set
        {
            _time = MemEnc.SetFloat(value);
        }
    }

    private byte[] _maketime;
    private int m_MakeTime
    {
        get
        {
            return MemEnc.GetInt(_maketime);
        }

        set
        {
            _maketime = MemEnc.SetInt(value);
        }
    }

    private byte[] _burntime;

    private int m_BurnTime
    {
        get
        {
            return MemEnc.GetInt(_burntime);
        }

        set
        {
            _burntime = MemEnc.SetInt(value);
        }
    }
    private StuffItems m_SelectItem;

    private MachineInfo m_MachineInfo;

    private GameObject m_FxEffect;
    private BoxCollider2D m_BoxCollider;
    /// <summary>
    /// World positions by slot id, so InitToastOven accepts only slot 0 or 1.
    /// </summary>
    private Vector3[] m_OvenPos =
    {
        new Vector3(640f, -280f, -150f),
        new Vector3(663f, -182f, -160f)
    };
    private GameObject m_EffectPrefab;
    private Dictionary<string, GameObject> m_GoodsPrefabsDic
        = new Dictionary<string, GameObject>();

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)return;

        CheckOvenTimer();

        // Clicks reach the oven only while its collider is enabled. WAIT turns the collider on and
        // OPEN turns it off.
        if (Input.GetMouseButtonDown(0))
        {
            // 마우스 클릭 지점의 Vector 계산
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // 해당 지점과의 Collider가 있는지 확인
            RaycastHit2D hit = Physics2D.Raycast(mousePos, Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject == gameObject)
            {
                ClickToastOven();
            }
        }

    }

    public void InitToastOven(MachineInfo info,int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        m_Time = 0f;
        m_MakeTime = info.OperationTime;
        gameObject.name = info.ID.ToString();

        gameObject.transform.position =
            m_OvenPos[m_SlotID];

        // The collider, animation and MachineInfo must be in place before the WAIT motion below,
        // which clears MachineInfo, enables the collider and plays on m_Ani.
        m_BoxCollider = gameObject.GetComponent<BoxCollider2D>();
        m_Ani =
            gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        m_Ani.state.Complete +=
            new Spine.AnimationState.CompleteDelegate(EndToastOvenMotion);

        SetToastOvenMotion(TOASTOVEN_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);

        // The goods dictionary is filled with Add, so calling InitToastOven twice on one oven
        // throws on the repeated keys.
        LoadGoodsPrefabs();

        m_EffectPrefab =
            Resources.Load("Prefabs/Effect/WhiteSteam")
            as GameObject;
    }

    private void LoadGoodsPrefabs()
    {
        // Only these four IDs can be spawned by CreateGoods; any other output or waste ID makes
        // the dictionary lookup throw.
        string[] goodsName =
        {
            StuffItems.S_1010.ToString(),
            StuffItems.S_1011.ToString(),
            StuffItems.S_1013.ToString(),
            StuffItems.S_1014.ToString()
        };

        for (int i = 0; i < goodsName.Length; ++i)
        {
            GameObject obj =
                MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(),
                goodsName[i]);

            m_GoodsPrefabsDic.Add(goodsName[i], obj);
        }
    }

    void SetToastOvenMotion(TOASTOVEN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        // Both states are updated before any early return, so the motion can change even when no
        // clip is played.
        m_OldMotion = m_CurMotion;
        m_CurMotion = motion;

        string type = string.Empty;

        if (m_SelectItem == StuffItems.S_1009)
        {
            type = "cookie";
        }
        else if (m_SelectItem == StuffItems.S_1012)
        {
            type = "bagel";
        }
        else
        {
            // If the selected item is neither S_1009 nor S_1012, including no item at all, only
            // WAIT plays its clip. For example, moving to READY with no such item records READY
            // but leaves the old animation running.
            if(m_CurMotion != TOASTOVEN_MOTION.WAIT)
            {
                return;
            }
        }

        int lv = 1;

        // A zero item keeps level 1. Otherwise the item's level forms the clip name, so level 2
        // with S_1009 in CLOSED plays "lv2_1_cookie_closed".
        if(m_SelectItem != 0)
        {
            lv = GameManager.Instance.m_Info.GetInfo(m_SelectItem).Lv;
        }

        switch (m_CurMotion)
        {
            case TOASTOVEN_MOTION.WAIT:
                m_Time = 0f;
                m_MachineInfo.Clear();

                m_BoxCollider.enabled = true;
                m_Ani.state.SetAnimation(0, "wait", false);
                break;

            case TOASTOVEN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "0_ready", false);
                break;

            case TOASTOVEN_MOTION.CLOSED:
                m_Ani.state.SetAnimation(0, ("lv" + lv + "_1_" + type + "_closed"), false);
                break;

            case TOASTOVEN_MOTION.PLAY:
                // PLAY loops, and EndToastOvenMotion has no case for it, so only CheckOvenTimer
                // leaves it.
                m_Ani.state.SetAnimation(0, ("lv" + lv + "_2_" + type + "_play"), true);
                break;

            case TOASTOVEN_MOTION.COMPLETE:
                CreateFxEffect("WhiteSteam");
                m_Ani.state.SetAnimation(0, ("lv" + lv + "_3_" + type + "_complete"), false);
                break;

            case TOASTOVEN_MOTION.OPEN:
                Destroy(m_FxEffect);
                m_BoxCollider.enabled = false;
                m_Ani.state.SetAnimation(0, ("lv" + lv + "_4_" + type + "_open"), false);
                break;

            case TOASTOVEN_MOTION.OPEN_FAIL:
                Destroy(m_FxEffect);
                m_Ani.state.SetAnimation(0, ("lv" + lv + "_5_" + type + "_open_fail"), false);
                break;

            case TOASTOVEN_MOTION.WAIT_SUCCESS:
                m_Ani.state.SetAnimation(0, "6_complete_wait", false);
                break;

            case TOASTOVEN_MOTION.WAIT_FAIL:
                m_Ani.state.SetAnimation(0, "6_complete_wait", false);
                break;

        }
    }

    void EndToastOvenMotion(Spine.AnimationState state,
        int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case TOASTOVEN_MOTION.CLOSED:
                SetToastOvenMotion(TOASTOVEN_MOTION.PLAY);
                break;

            case TOASTOVEN_MOTION.OPEN:
                CreateGoods(m_MachineInfo.Output[0]);
                SetToastOvenMotion(TOASTOVEN_MOTION.WAIT_SUCCESS);
                break;

            case TOASTOVEN_MOTION.OPEN_FAIL:
                CreateGoods(m_MachineInfo.Waste);
                SetToastOvenMotion(TOASTOVEN_MOTION.WAIT_FAIL);
                Sound.Play(SND.BURNING_SND, false, false);
                break;
        }
    }

    void CreateFxEffect(string name)
    {
        // At most one steam effect exists: the previous one is destroyed first. The new effect
        // always comes from m_EffectPrefab.
        if (m_FxEffect)
        {
            GameObject.Destroy(m_FxEffect);
        }

        m_FxEffect = Instantiate(m_EffectPrefab);
        m_FxEffect.transform.parent = gameObject.transform;
        m_FxEffect.transform.localPosition = 
            new Vector3(
            30f,
            20, 
            gameObject.transform.localPosition.z - 1f);
    }

    void CheckOvenTimer()
    {
        if(m_CurMotion == TOASTOVEN_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;

            // Example: with m_MakeTime 10 and m_BurnTime 4, COMPLETE starts about 10 s into PLAY.
            // Because m_Time is reset at the switch, OPEN_FAIL follows about 4 s later if there is
            // no click and no in-use item.
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0f;

                SetToastOvenMotion(TOASTOVEN_MOTION.COMPLETE);
                Sound.Play(SND.OVEN_MACHINE_SND, false, false);
            }
        }
        else if(m_CurMotion == TOASTOVEN_MOTION.COMPLETE)
        {
            // When IT_0007 or ITI_0007 is in the in-use list, the burn wait is skipped and the
            // oven opens on its next update in COMPLETE.
            if (!GameExtern.Instance.m_UseItemList.Contains(
                InGameItems.IT_0007) &&
                !GameExtern.Instance.m_UseItemList.Contains(
                    InGameItems.ITI_0007))
            {
                m_Time += Time.deltaTime;

                if (m_Time >= m_BurnTime)
                {
                    m_Time = 0f;
                    SetToastOvenMotion(TOASTOVEN_MOTION.OPEN_FAIL);
                }
            }
            else
            {
                SetToastOvenMotion(TOASTOVEN_MOTION.OPEN);
            }
        }
    }

    public bool Collision(string name)
    {
        if(m_CurMotion == TOASTOVEN_MOTION.READY)
        {
            // Enum.Parse throws if the name is not an exact StuffItems member.
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), name);
            StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);
            // The stuff is added before Making. It stays in MachineInfo if Making fails, until
            // WAIT clears it.
            m_MachineInfo.AddStuff(stuff);

            int burntime = 0;

            if (!m_MachineInfo.Making(out burntime))
            {
                return false;
            }
            else
            {
                // The burn time from Making sets how long COMPLETE may wait before the goods burn.
                m_BurnTime = burntime;
            
                SetToastOvenMotion(TOASTOVEN_MOTION.CLOSED);

                return true;
            }
        }

        return false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (!col.name.Contains("S_"))return;

        if(m_CurMotion == TOASTOVEN_MOTION.WAIT)
        {
            // m_SelectItem keeps the parsed name even when IsAddStuff refuses the item.
            m_SelectItem =
                (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);

            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        // Exit notifies GameManager for any collider, without the name check used on entry.
        GameManager.Instance.TriggerExit(gameObject);
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Stay repeats the entry checks on each physics step until GameManager records this oven
        // as its collision object.
        if (GameManager.Instance.m_CollisionObj == gameObject)return;

        OnTriggerEnter2D(col);
    }

    private void Selected()
    {
        if(m_CurMotion == TOASTOVEN_MOTION.WAIT)
        {
            SetToastOvenMotion(TOASTOVEN_MOTION.READY);
        }
    }

    private void UnSelected()
    {
        if(m_CurMotion == TOASTOVEN_MOTION.READY)
        {
            SetToastOvenMotion(TOASTOVEN_MOTION.WAIT);
        }
    }

    private void ClickToastOven()
    {
        if (m_CurMotion == TOASTOVEN_MOTION.COMPLETE)
        {
            SetToastOvenMotion(TOASTOVEN_MOTION.OPEN);
        }
    }

    void CreateGoods(StuffInfo stuff)
    {
        GameObject obj =
            GameObject.Instantiate(
        m_GoodsPrefabsDic[stuff.ID.ToString()]);

        // S_1011 and S_1014 use the black effect shader; the other two use the normal one.
        if (stuff.ID == StuffItems.S_1011 ||
            stuff.ID == StuffItems.S_1014)
        {
            MyAssetBundle.ChangeFxEffectShaderBlack(obj);
        }
        else
        {
            MyAssetBundle.ChangeShader(obj);
        }

        obj.transform.parent = gameObject.transform;
        // The bowl is placed at a fixed local offset and then initialised with the resulting world
        // position.
        obj.transform.localPosition = new Vector3(19f, -5, -10f);

        Bowl bowl = obj.AddComponent<Bowl>();

        bowl.InitBowl(
            stuff,
            TABLE_TYPE.NONE, 0,
            obj.transform.position,
            new Vector3(0.9f, 0.9f, 1f),
            "_off");

        // The shop object receives the bowl by SendMessage, so it needs an AddBowlList method.
        ThemeManager.Instance.m_ObjShop.
            SendMessage("AddBowlList", bowl);

        MyCallBack call = obj.AddComponent<MyCallBack>();
        call.SetCallBack(new SelectActionFunc(Complete));
    }

    void Complete(string str)
    {
        if(str.Equals("fail"))
        {
            // After OPEN has led to WAIT_SUCCESS, the previous motion is OPEN. In that case "fail"
            // replays the open clip, and its end spawns the goods again.
            SetToastOvenMotion(m_OldMotion);
        }

        if(str.Equals("success"))
        {
            // Success returns to WAIT, which clears MachineInfo and re-enables the collider for
            // the next item.
            SetToastOvenMotion(TOASTOVEN_MOTION.WAIT);
        }
    }
}
