/*
 * Runs one grill slot that cooks a single dropped item through a timed sequence. A drop accepted
 * by Collision adds the item to the slot's MachineInfo and takes the burn time from Making. It
 * then spawns a skewer whose Spine animation goes from START to PLAY when START completes. Update
 * advances m_Time: after the make time the stuff becomes the first output and the state moves to
 * DANGER, and after the burn time it turns into waste under FAIL. Messages from the skewer's
 * MyCallBack pause cooking while the skewer is held ("catch") and clear the slot on "success".
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;


public class FoodTruckBrazierSlot : MonoBehaviour
{
    private SkeletonAnimation m_Ani;
    private FOODTRUCK_STICK_MOTION m_CurMotion;

    private int m_SlotID;

    public GameObject m_ProductObj;

    private MachineInfo m_MachineInfo;
    /// <summary>
    /// The timers are held as byte arrays and converted through MemEnc on every get and set.
    /// </summary>
    private byte[] _maketime;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    /// <summary>
    /// Seconds spent in DANGER before the item turns to waste. Collision sets it from the out value
    /// of Making.
    /// </summary>
    private byte[] _burnime;
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }

    public GameObject m_FoodTruckStickObj;

    private Stuff m_Stuff;

    private bool m_bCatch;
    private BoxCollider2D m_Collider;

    /// <summary>
    /// The item parsed from the dropped object's name in OnTriggerEnter2D. Collision and
    /// CreateFoodTruckStick both read it.
    /// </summary>
    private StuffItems m_SelectItem;

    private GameObject m_FxEffect;

    private Sound m_Sound;
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    void Start()
    {
    }

    /// <summary>
    /// Nothing advances while the game is paused or over.
    /// </summary>
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckTimer();
    }

    /// <summary>
    /// In the tutorial, cooking always takes 2 seconds, whatever the machine's operation time.
    /// </summary>
    private float GetMakeTime()
    {
        if (TutorialManager.Instance.m_IsTutorial)
            return 2f;

        return m_MakeTime;
    }

    void CheckTimer()
    {
        switch (m_CurMotion)
        {
            case FOODTRUCK_STICK_MOTION.PLAY:
                // While the skewer is held, the timer stops in both states.
                if (!m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= GetMakeTime())
                    {
                        // m_Time restarts at 0, so the same counter then measures the burn time in
                        // DANGER.
                        m_Time = 0;
                        SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION.DANGER);
                        CreateStuff();
                    }
                }

                break;
            case FOODTRUCK_STICK_MOTION.DANGER:
                // In the tutorial, or while IT_0061 or ITI_0061 is in the use list, the item never
                // turns to waste.
                if (TutorialManager.Instance.m_IsTutorial)
                    return;
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0061) &&
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0061) && !m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0;
                        SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION.FAIL);
                        // The slot skips FAIL_START here and goes straight to the looping FAIL
                        // animation, with black steam replacing the white steam.
                        m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                        CreateFxEffect("NewBlackSteam");
                    }
                }
                break;
        }
    }

    private void CreateStuff()
    {
        m_Stuff.SetStuffInfo(m_MachineInfo.Output[0]);
    }

    /// <summary>
    /// Must run before any drop. It clears the MachineInfo, sets the state to NONE, copies the
    /// operation time and loads the effect prefabs. A second call would throw, because
    /// Dictionary.Add rejects the same keys twice.
    /// </summary>
    public void InitSlot(MachineInfo info, int id, bool show)
    {
        m_MachineInfo = info;
        m_MachineInfo.Clear();
        m_CurMotion = FOODTRUCK_STICK_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0;
        m_MakeTime = info.OperationTime;

        MyAssetBundle.ChangeShader(gameObject);

        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        if (!show)
        {
            m_Collider.enabled = false;
        }

        LoadEffectPrefabs();
    }

    private void LoadEffectPrefabs()
    {
        string[] str = new string[2] { "WhiteSteam", "NewBlackSteam" };
        for (int i = 0; i < str.Length; i++)
        {
            // Effects are loaded from Resources under Prefabs/Effect, keyed by their names.
            GameObject stuff = Resources.Load("Prefabs/Effect/" + str[i]) as GameObject;
            m_EffectPrefabsDic.Add(str[i], stuff);
        }
    }

    private void CreateFoodTruckStick()
    {
        GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), MachineItems.M_21003 + "_Stuff");
        m_FoodTruckStickObj = Instantiate(obj);
        m_FoodTruckStickObj.transform.parent = gameObject.transform;

        Vector3 pos = gameObject.transform.position;
        m_FoodTruckStickObj.transform.position = pos;

        StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);
        m_Stuff = m_FoodTruckStickObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(stuff, m_SelectItem + "_Raw");

        // Upper-row slots (IDs 3 to 5) give count 1 and scale the skewer to 0.9. IDs 0 to 2 give
        // count 0 and keep scale 1.
        int count = m_SlotID / 3;
        m_FoodTruckStickObj.transform.localScale = new Vector3(1f - (count * 0.1f), 1f - (count * 0.1f), 1);

        // Searches this slot and its children, which now include the skewer. The Complete handler
        // drives the move from START to PLAY and from FAIL_START to FAIL.
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndFoodTruckStickMotion;

        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
        string skin = string.Format("{0}_{1}", m_SelectItem, price_lv);
        m_Ani.skeleton.SetSkin(skin);
        SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION.START);

        // The collider stays off while a skewer occupies the slot. Moving turns it back on with
        // "success".
        m_Collider.enabled = false;

        MyCallBack callBack = m_FoodTruckStickObj.AddComponent<MyCallBack>();
        callBack.SetCallBack(Moving);

        MyAssetBundle.ChangeShader(m_FoodTruckStickObj);
    }

    /// <summary>
    /// Any message other than "catch" clears the catch flag and resumes the sizzle sound.
    /// "success" then stops it again and empties the slot.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
        {
            // Holding the skewer freezes the timer in CheckTimer and silences the sizzle sound.
            m_bCatch = true;
            StopSound();
        }
        else
        {
            m_bCatch = false;
            ResumeSound();
        }
        // Setting the state to NONE stops CheckTimer from doing anything. Turning the collider on,
        // clearing MachineInfo and nulling the skewer reference lets Collision accept the next
        // drop.
        if (str.Equals("success"))
        {
            StopSound();
            m_Time = 0;
            m_CurMotion = FOODTRUCK_STICK_MOTION.NONE;
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            Destroy(m_FoodTruckStickObj);
            m_FoodTruckStickObj = null;
        }
    }

    /// <summary>
    /// Every state change resets the skeleton and clears track 0 before the new animation starts.
    /// START and FAIL_START play once, and EndFoodTruckStickMotion advances them.
    /// </summary>
    private void SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case FOODTRUCK_STICK_MOTION.START:
                m_Time = 0;
                m_Ani.state.SetAnimation(0, "1_start", false);
                Sound.Play(SND.JAPAN_STREET_GETIN_3_60_SND);
                break;

            case FOODTRUCK_STICK_MOTION.PLAY:
                PlaySound();
                m_Ani.state.SetAnimation(0, "2_play", true);
                break;

            case FOODTRUCK_STICK_MOTION.DANGER:
                // Entering DANGER attaches white steam to the skewer. CreateFxEffect destroys any
                // earlier effect first.
                CreateFxEffect("WhiteSteam");
                m_Ani.state.SetAnimation(0, "3_danger", true);
                break;

            case FOODTRUCK_STICK_MOTION.FAIL_START:
                m_Ani.state.SetAnimation(0, "4_fail_start", false);
                break;

            case FOODTRUCK_STICK_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "5_fail", true);
                break;
        }
    }

    private void PlaySound()
    {
        // No sound starts while the skewer is held. ResumeSound starts it later once m_Sound is
        // empty.
        if (!m_bCatch)
        {
            m_Sound = Sound.Play(SND.JAPAN_STREET_START_3_SND);
        }
    }

    private void StopSound()
    {
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }

    /// <summary>
    /// If no sound is playing, a new one starts only in PLAY or DANGER, so resuming in any other
    /// state stays silent.
    /// </summary>
    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            switch (m_CurMotion)
            {
                case FOODTRUCK_STICK_MOTION.PLAY:
                case FOODTRUCK_STICK_MOTION.DANGER:
                    {
                        PlaySound();
                    }
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Completion callback for the one-shot animations. Completions in looping states fall through
    /// the switch and change nothing.
    /// </summary>
    void EndFoodTruckStickMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case FOODTRUCK_STICK_MOTION.START:
                SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION.PLAY);
                break;

            case FOODTRUCK_STICK_MOTION.FAIL_START:
                SetFoodTruckStickMotion(FOODTRUCK_STICK_MOTION.FAIL);
                break;
        }
    }

    /// <summary>
    /// Linear search of the outputs. Returns null when no output has the given ID.
    /// </summary>
    private StuffInfo GetStuffInfo(StuffItems item)
    {
        for (int i = 0; i < m_MachineInfo.Output.Count; i++)
        {
            if (m_MachineInfo.Output[i].ID == item)
            {
                return m_MachineInfo.Output[i];
            }
        }
        return null;
    }

    public bool Collision(string name)
    {
        StuffInfo stuff = GameExtern.InputSutff(m_SelectItem);

        // Only an empty slot accepts a drop. The selected item is added to MachineInfo, and the
        // drop is refused when Making returns false.
        if (m_FoodTruckStickObj == null)
        {
            m_MachineInfo.AddStuff(stuff);

            int time;
            if (!m_MachineInfo.Making(out time))
            {
                return false;
            }

            m_BurnTime = time;
            CreateFoodTruckStick();
            return true;
        }
        return false;
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Only objects whose name contains "S_" and whose Stuff is not of the SPINE type are
        // considered. Enum.Parse throws if the name is not a StuffItems member.
        if (!col.name.Contains(STUFF_PART.S_ + ""))
            return;

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
            return;

        if (m_FoodTruckStickObj == null)
        {
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            // The slot registers as the target only while it is empty and MachineInfo accepts the
            // item.
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Until the slot is the collision target, each stay frame repeats the enter check.
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }
    void Selected() { }
    void UnSelected() { }

    private void CreateFxEffect(string name)
    {
        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        // The effect is parented to the skewer, so a skewer must exist. Its local z is one less
        // than the slot's local z.
        m_FxEffect = Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = m_FoodTruckStickObj.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 0, (gameObject.transform.localPosition.z - 1));
    }
}
