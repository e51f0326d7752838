/*
 * Runs one baking slot as a state machine whose states are Spine animations. A click in WAIT loads
 * the input and starts the batch. Update counts cook time in PLAY and then burn time in DANGER.
 * Spine's Complete event advances the one-shot states (START to PLAY, END to DANGER, FAIL_START to
 * FAIL). Clicks in DANGER or FAIL spawn the machine's first output or its waste as a child object
 * wired to Complete, whose "free" reply puts the slot back in its pre-click state and whose
 * "success" reply returns it to WAIT. InitDessertToast must run first, since every other path uses
 * the animation and machine data it sets.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

using System.Collections.Generic;
using UnityEngine.EventSystems;

public class DessertToast : MonoBehaviour
{
    /// <summary>
    /// States roughly in the order a batch moves through them; NONE only holds before the first
    /// SetDessertToastMotion call.
    /// </summary>
    private enum DESSERT_TOAST_MOTION
    {
        NONE = 0,

        WAIT,
        START,
        PLAY,
        END,
        DANGER,
        DANGER_CATCH,
        FAIL_START,
        FAIL,
        FAIL_CATCH,
    }

    /// <summary>
    /// Indexes m_ToastPos and scales the slot, so only 0 and 1 are valid.
    /// </summary>
    private int m_SlotID = 0;
    private SkeletonAnimation m_Ani = null;
    private DESSERT_TOAST_MOTION m_CurMotion = DESSERT_TOAST_MOTION.NONE;
    /// <summary>
    /// Motion held just before the latest change; Complete uses it to undo a catch state when the
    /// spawned item is released.
    /// </summary>
    private DESSERT_TOAST_MOTION m_OldMotion = DESSERT_TOAST_MOTION.NONE;

    /// <summary>
    /// World position per slot, indexed by m_SlotID.
    /// </summary>
    private Vector3[] m_ToastPos = { new Vector3(785.0f, -379.0f, -125.0f), new Vector3(828.0f, -197.0f, -120f) };

    /// <summary>
    /// Seconds spent in the current timed state, kept only as the byte array MemEnc returns, so
    /// each += reads through GetFloat and writes a new array through SetFloat.
    /// </summary>
    private float m_Time
    {
        set
        {
            _time = MemEnc.SetFloat(value);
        }
        get
        {
            return MemEnc.GetFloat(_time);
        }
    }
    private byte[] _time;
    /// <summary>
    /// Seconds PLAY must last, copied from OperationTime at init and compared against the float
    /// m_Time.
    /// </summary>
    private int m_MakeTime
    {
        set
        {
            _maketime = MemEnc.SetInt(value);
        }
        get
        {
            return MemEnc.GetInt(_maketime);
        }
    }
    private byte[] _maketime;

    /// <summary>
    /// Seconds DANGER may last before the toast burns, taken from Making's out value on each click
    /// in WAIT.
    /// </summary>
    private int m_BurnTime
    {
        set
        {
            _burntime = MemEnc.SetInt(value);
        }
        get
        {
            return MemEnc.GetInt(_burntime);
        }
    }
    private byte[] _burntime;

    private MachineInfo m_MachineInfo = null;

    private StuffInfo m_InputStuff = null;

    private Stuff m_CurStuff = null;

    private GameObject m_FxEffect = null;

    /// <summary>
    /// Effect prefabs keyed by resource name, filled by LoadEffectPrefabs and read by
    /// CreateFxEffect.
    /// </summary>
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    void Update()
    {
        // Timers freeze while the game is paused or over, because the timer check below is the
        // only per-frame work.
        if (GameManager.Instance.m_bPause) return;

        if (GameManager.Instance.m_bGameOver) return;

        CheckDessertToastTimer();
    }

    public void InitDessertToast(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;

        m_Time = 0.0f;

        m_MakeTime = info.OperationTime;

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_20012);

        name = info.ID.ToString();
        // m_ToastPos has two entries, so any slot other than 0 or 1 throws here.
        gameObject.transform.position = m_ToastPos[m_SlotID];
        // Shrinks by 10% per slot: slot 0 keeps 1.0, slot 1 gets 0.9 on x and y.
        gameObject.transform.localScale = new Vector3(1.0f - (0.1f * slot), 1.0f - (0.1f * slot), 1.0f);

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Subscribed before the first state change so the one-shot animations can advance the
        // state machine.
        m_Ani.state.Complete += EndDessertToastMotion;

        // Needs m_Ani and m_MachineInfo set above, because the WAIT case clears the machine and
        // plays through m_Ani.
        SetDessertToastMotion(DESSERT_TOAST_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);

        // Must run before any FAIL_START, which looks up "NewBlackSteam" in the dictionary.
        LoadEffectPrefabs();
    }

    private void LoadEffectPrefabs()
    {
        string[] effectStr = {
            "WhiteSteam",   // 예열
            "NewBlackSteam",    // 불탐
        };

        for(int i = 0; i < effectStr.Length; i++)
        {
            GameObject effect = Resources.Load("Prefabs/Effect/" + effectStr[i]) as GameObject;
            // Dictionary.Add throws on a repeated key, so this may run only once per component.
            m_EffectPrefabsDic.Add(effectStr[i], effect);
        }
    }

    /////////////////////////////////////////////////////////////////

    private void SetDessertToastMotion(DESSERT_TOAST_MOTION motion)
    {
        // Resetting the pose and clearing track 0 keeps bones and slots from the previous
        // animation from carrying into the new one.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        // Recorded on every change, including the restore done in Complete, so it only remembers
        // one step back.
        m_OldMotion = m_CurMotion;

        m_CurMotion = motion;

        // Animation names end in the operation level; for example, level 2 in WAIT plays
        // "01_wait_lv2". Level 1 is used when no machine info is set.
        int lv = 1;

        if(m_MachineInfo != null)
        {
            lv = m_MachineInfo.OperationLv; ;
        }

        switch (m_CurMotion)
        {
            case DESSERT_TOAST_MOTION.WAIT:
                DeleteFxEffect();
                // Zeroing the timer and clearing the machine makes WAIT a fresh start for the next
                // click.
                m_Time = 0.0f;
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "01_wait_lv" + lv, true);
                break;

            case DESSERT_TOAST_MOTION.START:
                Sound.Play(SND.DESSERT_MACHINE_2_1_SND, false, false);
                m_Ani.state.SetAnimation(0, "02_start_lv" + lv, false);
                break;

            case DESSERT_TOAST_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "03_play_lv"+ lv, true);
                break;

            case DESSERT_TOAST_MOTION.END:
                Sound.Play(SND.DESSERT_MACHINE_2_2_SND, false, false);
                m_Ani.state.SetAnimation(0, "04_end_lv" + lv, false);
                break;

            case DESSERT_TOAST_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, "05_danger_lv" + lv, true);
                break;

            case DESSERT_TOAST_MOTION.DANGER_CATCH:
                m_Ani.state.SetAnimation(0, "06_danger_on_lv" + lv, true);
                break;

            case DESSERT_TOAST_MOTION.FAIL_START:
                // The burn effect stays for the rest of the failure; catching the waste hides it,
                // and a "free" reply shows it again.
                CreateFxEffect("NewBlackSteam");
                m_Ani.state.SetAnimation(0, "07_fail_start_lv" + lv, false);
                break;

            case DESSERT_TOAST_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "08_fail_lv" + lv, false);
                break;

            case DESSERT_TOAST_MOTION.FAIL_CATCH:
                // Moves the effect out of place while the waste is held, without destroying it.
                HideFxEffect(false);
                m_Ani.state.SetAnimation(0, "09_fail_on_lv" + lv, false);
                break;
        }
    }

    private void EndDessertToastMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only states that lead on are listed. Looping states, whose Complete fires at every loop
        // end, and the catch and FAIL states leave the motion unchanged.
        switch (m_CurMotion)
        {
            case DESSERT_TOAST_MOTION.START:
                SetDessertToastMotion(DESSERT_TOAST_MOTION.PLAY);
                break;

            case DESSERT_TOAST_MOTION.END:
                SetDessertToastMotion(DESSERT_TOAST_MOTION.DANGER);
                break;

            case DESSERT_TOAST_MOTION.FAIL_START:
                SetDessertToastMotion(DESSERT_TOAST_MOTION.FAIL);
                break;
        }
    }

    /////////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////////

    private void CheckDessertToastTimer()
    {
        // With OperationTime 5, the frame where m_Time reaches 5 s switches to END and zeroes the
        // timer for the DANGER countdown.
        if(m_CurMotion == DESSERT_TOAST_MOTION.PLAY)
        {
            m_Time += Time.deltaTime;

            if(m_Time >= m_MakeTime)
            {
                m_Time = 0.0f;
                SetDessertToastMotion(DESSERT_TOAST_MOTION.END);
            }
        }
        else if(m_CurMotion == DESSERT_TOAST_MOTION.DANGER)
        {
            // While either listed item is in use, the burn timer does not advance, so the toast
            // can stay in DANGER without burning.
            if(GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0058) == false
                && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0058) == false)
            {
                // m_Time is not reset when a catch interrupts DANGER, so after a "free" reply
                // restores DANGER, the countdown resumes where it stopped.
                m_Time += Time.deltaTime;

                if (m_Time >= m_BurnTime)
                {
                    m_Time = 0.0f;
                    SetDessertToastMotion(DESSERT_TOAST_MOTION.FAIL_START);
                }
            }
        }
    }

    /////////////////////////////////////////////////////////////////

    public void ClickDessertToast()
    {
        switch (m_CurMotion)
        {
            // 구움과자 굽기 기계 대기 중
            case DESSERT_TOAST_MOTION.WAIT:
                // The input is added before Making runs; Making's out value becomes the burn time
                // used in DANGER.
                m_MachineInfo.AddStuff(m_InputStuff);

                int timelv;
                m_MachineInfo.Making(out timelv);

                m_BurnTime = timelv;

                int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_20012.ToString());

                // Applies the skin named after the input item's current price level before the
                // batch starts.
                m_Ani.Skeleton.SetSkin(priceLv.ToString());

                SetDessertToastMotion(DESSERT_TOAST_MOTION.START);
                break;

            // 구움과자 빵이 탈려고 함
            case DESSERT_TOAST_MOTION.DANGER:
                // Catching in time spawns Output[0], and the burn countdown halts because
                // DANGER_CATCH is not timed.
                CreateStuff(m_MachineInfo.Output[0]);
                SetDessertToastMotion(DESSERT_TOAST_MOTION.DANGER_CATCH);
                break;

            // 구움이 빵이 탔을 때
            case DESSERT_TOAST_MOTION.FAIL:
                // A burnt toast yields the machine's Waste instead.
                CreateStuff(m_MachineInfo.Waste);
                SetDessertToastMotion(DESSERT_TOAST_MOTION.FAIL_CATCH);
                break;
        }
    }

    /////////////////////////////////////////////////////////////////

    private void CreateStuff(StuffInfo info)
    {
        // The prefab is looked up by the item's ID in the current area's bundle.
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());

        GameObject newObj = GameObject.Instantiate(prefab);

        MyAssetBundle.ChangeShader(newObj);

        newObj.transform.parent = gameObject.transform;
        // Assigning parent keeps the world scale by adjusting localScale, so resetting it to 1
        // makes the item take on the slot's own scale.
        newObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        MyCallBack callback = newObj.AddComponent<MyCallBack>() as MyCallBack;
        // Complete receives this item's "free" and "success" replies.
        callback.SetCallBack(Complete);

        // Only the latest item is tracked; Complete matches the selection against its ID.
        m_CurStuff = newObj.AddComponent<Stuff>() as Stuff;

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_20012.ToString());

        // Image and sort name follow "<ID>_<priceLv>_on"; for example, price level 3 gives
        // "<ID>_3_on".
        string imageName= $"{info.ID}_{priceLv}_{"on"}";
        string sortname = imageName;
        m_CurStuff.InitStuffWithImageName(info, new Vector3(0, 0, -1), imageName, sortname);

        // Makes the new item the selected object, which Complete checks and destroys on "free".
        GameManager.Instance.SelectObject(newObj);
    }

    /////////////////////////////////////////////////////////////////

    /////////////////////////////////////////////////////////////////

    private void Complete(string str)
    {
        // On "free", the selection's name must contain the current item's ID, so an unrelated
        // selected object is left alone. When it matches, the effect is shown again, the pre-catch
        // state (DANGER or FAIL) is restored, and the item is destroyed.
        if(str.Equals("free"))
        {
            if(GameManager.Instance.m_SelectObj != null)
            {
                if (GameManager.Instance.m_SelectObj.name.Contains(m_CurStuff.m_StuffInfo.ID.ToString()))
                {
                    HideFxEffect(true);
                    SetDessertToastMotion(m_OldMotion);
                    Destroy(GameManager.Instance.m_SelectObj);
                    GameManager.Instance.m_SelectObj = null;
                }
            }
        }
        else if(str.Equals("success"))
        {
            // WAIT also deletes any burn effect and clears the machine for the next batch.
            SetDessertToastMotion(DESSERT_TOAST_MOTION.WAIT);
        }
    }

    /////////////////////////////////////////////////////////////////

    private void CreateFxEffect(string name)
    {
        // Only one effect lives at a time; an existing one is destroyed before the new one is
        // spawned.
        if(m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;

        m_FxEffect.transform.parent = gameObject.transform;
        // HideFxEffect(true) returns the effect to this same spot: 35 units up and one unit in
        // front of the slot on z.
        m_FxEffect.transform.localPosition = new Vector3(0, 35f, gameObject.transform.localPosition.z - 1f);
    }

    /////////////////////////////////////////////////////////////////

    private void DeleteFxEffect()
    {
        // After Destroy, the field still references the destroyed object, which Unity's bool check
        // treats as false, so later checks skip it.
        if(m_FxEffect)
        {
            Destroy(m_FxEffect);
        }
    }

    /////////////////////////////////////////////////////////////////

    private void HideFxEffect(bool show)
    {
        if(m_FxEffect)
        {
            // true restores the spawn position; false moves the effect to local y -2000.
            if(show) m_FxEffect.transform.localPosition = new Vector3(0, 35f, gameObject.transform.localPosition.z - 1f);
            else m_FxEffect.transform.localPosition = new Vector3(0, -2000f, 0);
        }
    }

    /////////////////////////////////////////////////////////////////
}
