/*
 * Runs one pan slot as a state machine: WAIT, then READY while something is dragged over it, then
 * START, PLAY, DANGER, FAIL_PLAY and FAIL. Update advances a timer on every unpaused frame that
 * the pan is not held. PLAY turns to DANGER after the make time, DANGER is the state in which
 * IsCollision reports the pan as collectible, and the pan fails after the burn time. The
 * MyCallBack on the pan calls Moving, and "success" hands the pan to RicePanManager to be
 * replaced. InitRicePan must run before the first Update, because it sets the animation and
 * machine data.
 */
using UnityEngine;

public class RicePan : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;

    public int m_SlotID;

    RICE_PAN_MOTION m_CurMotion;

    /// <summary>
    /// Each value is kept in a byte array and read or written only through MemEnc by the properties
    /// below.
    /// </summary>
    byte[] _time;
    byte[] _maketime;
    byte[] _burntime;

    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private float m_MakeTime
    {
        get { return MemEnc.GetFloat(_maketime); }
        set { _maketime = MemEnc.SetFloat(value); }
    }

    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burntime); }
        set { _burntime = MemEnc.SetInt(value); }
    }

    MachineInfo m_MachineInfo;

    Vector3 m_OrgScale;

    /// <summary>
    /// Unlike the grill, this flag stops the timer in every state, because it is checked before the
    /// switch.
    /// </summary>
    bool m_bCatch = false;

    // Update is called once per frame
    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
            return;

        CheckRicePanTimer();

    }

    /// <summary>
    /// The timer is set back to 0 at each transition; for example, a make time of 4 and a burn time
    /// of 6 give DANGER after about 4 seconds and failure about 6 seconds later.
    /// </summary>
    private void CheckRicePanTimer()
    {
        if (m_bCatch)
            return;

        switch (m_CurMotion)
        {

            case RICE_PAN_MOTION.PLAY:

                m_Time += Time.deltaTime;

                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0f;
                    SetRicePanMotion(RICE_PAN_MOTION.DANGER);

                }

                break;

            case RICE_PAN_MOTION.DANGER:

                // Burning is suspended while IT_0025 or ITI_0025 is in use, or while a tutorial is
                // running.
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0025) &&
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0025) &&
                    !TutorialManager.Instance.m_IsTutorial)
                {

                    m_Time += Time.deltaTime;

                    if (m_Time >= m_BurnTime)
                    {
                        m_Time = 0f;
                        SetRicePanMotion(RICE_PAN_MOTION.FAIL_PLAY);

                    }
                }

                break;
        }
    }



    /// <summary>
    /// Places and scales the pan, names it from info.ID plus its slot index, and subscribes to
    /// animation completion. It then enters WAIT, which resets the timer and the held flag, and
    /// empties the MachineInfo.
    /// </summary>
    public void InitRicePan(MachineInfo info, int id, Vector3 pos, Vector3 scale)
    {
        gameObject.transform.position = pos;
        gameObject.transform.localScale = scale;
        m_MachineInfo = info;
        m_SlotID = id;
        m_Time = 0f;
        m_MakeTime = info.OperationTime;
        
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += EndRicePanMotion;
        gameObject.name = info.ID + "_" + m_SlotID;
        m_OrgScale = gameObject.transform.localScale;

        SetRicePanMotion(RICE_PAN_MOTION.WAIT);
        m_MachineInfo.Clear();

        MyAssetBundle.ChangeShader(gameObject);

        MyCallBack callback = gameObject.AddComponent<MyCallBack>();
        callback.SetCallBack(Moving);

    }
    /// <summary>
    /// WAIT and READY play the same one-shot wait animation, but only WAIT resets the timer and the
    /// held flag.
    /// </summary>
    private void SetRicePanMotion(RICE_PAN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        int lv = m_MachineInfo.OperationLv;

        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.WAIT:
                m_Time = 0;
                m_bCatch = false;
                m_Ani.state.SetAnimation(0, ("1_wait_lv" + lv), false);
                break;
            case RICE_PAN_MOTION.READY:
                m_Ani.state.SetAnimation(0, ("1_wait_lv" + lv), false);
                break;
            case RICE_PAN_MOTION.START:
                Sound.Play(SND.RAMEN_SIDE_BAKE_SND, false, false);
                m_Ani.state.SetAnimation(0, ("2_start_lv" + lv), false);
                break;
            case RICE_PAN_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, ("3_play_lv" + lv), true);
                break;
            case RICE_PAN_MOTION.DANGER:
                Sound.Play(SND.RAMEN_SIDE_MAKE_SND, false, false);
                m_Ani.state.SetAnimation(0, ("4_danger_lv" + lv), true);
                break;
            case RICE_PAN_MOTION.FAIL_PLAY:
                CreateFxEffect();
                m_Ani.state.SetAnimation(0, ("5_fail_start_lv" + lv), false);
                break;
            case RICE_PAN_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, ("6_fail_wait_lv"+lv), true);
                break;
        }
    }

    /// <summary>
    /// Only the one-shot START and FAIL_PLAY advance, to PLAY and FAIL respectively.
    /// </summary>
    private void EndRicePanMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.START:
                SetRicePanMotion(RICE_PAN_MOTION.PLAY);
                break;
            case RICE_PAN_MOTION.FAIL_PLAY:
                SetRicePanMotion(RICE_PAN_MOTION.FAIL);
                break;

        }
    }

    /// <summary>
    /// Any string other than "catch" clears the held flag; "success" makes the manager remove this
    /// pan from its list and build a new pan in the same slot.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
            m_bCatch = true;
        else
            m_bCatch = false;

        if (str.Equals("success")) {

            RicePanManager.Instance.DeleteRicePan(this);
            
        } 
    }

    /// <summary>
    /// True only in DANGER, so only a fully cooked pan that has not burnt counts as collectible.
    /// </summary>
    public bool IsCollision()
    {
        if (m_CurMotion == RICE_PAN_MOTION.DANGER)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the first entry of the machine's Output list.
    /// </summary>
    public StuffInfo GetCompleteStuff()
    {
        return m_MachineInfo.Output[0];
    }

    /// <summary>
    /// Acts only in READY. The dropped stuff is added to the MachineInfo; if IsCompleteStuff finds
    /// a recipe, the skin is picked by ingredient (S_9011 or S_9014 with its level) and cooking
    /// starts with the burn time from Making. Otherwise the pan goes back to WAIT and keeps what
    /// was added. It returns false in any other state or when Making refuses.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        bool bRet = false;
        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.READY:
                Stuff stuff = obj.GetComponent<Stuff>();

                gameObject.transform.localScale = m_OrgScale;
                
                m_MachineInfo.AddStuff(stuff.m_StuffInfo);

                MachineTable info = m_MachineInfo.IsCompleteStuff();

                if (info != null)
                {

                    switch (stuff.m_StuffInfo.ID)
                    {
                        case StuffItems.S_9011:
                            m_Ani.skeleton.SetSkin("rice_" + stuff.m_StuffInfo.Lv);
                            break;

                        case StuffItems.S_9014:
                            m_Ani.skeleton.SetSkin("kyoja_" + stuff.m_StuffInfo.Lv);
                            break;
                    }


                    SetRicePanMotion(RICE_PAN_MOTION.START);

                    int burnTime;
                    if (!m_MachineInfo.Making(out burnTime)) {
                        return false;
                    } else {
                        m_BurnTime = burnTime;
                    }

                }
                else {
                    SetRicePanMotion(RICE_PAN_MOTION.WAIT);
                }
                
                bRet = true;
                break;
        }
        return bRet;
    }
    /// <summary>
    /// Ignores the pan itself while it is the held object, UI objects, names without "S_" and
    /// Spine-type stuff; only a pan in WAIT reports an acceptable item to GameManager.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {

        if (GameManager.Instance.m_SelectObj == gameObject)
            return;

        if (col.name.Contains("UI_"))
            return;

        if (!col.name.Contains("S_"))
            return;

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
            return;


        // The collider's name must be exactly a StuffItems member name, or Enum.Parse throws.
        StuffItems id = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.WAIT:

                if(m_MachineInfo.IsAddStuff(id))
                    GameManager.Instance.TriggerEnter(col.gameObject, gameObject);

                break;

        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Repeats the enter check on each stay frame until GameManager has this pan as its collision
    /// target.
    /// </summary>
    void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    /// <summary>
    /// From WAIT, enlarges the pan by 20% (using the x scale for both axes) and enters READY, the
    /// only state in which Collision accepts a drop.
    /// </summary>
    void Selected()
    {
        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.WAIT:
                float fScaleX = gameObject.transform.localScale.x;
                fScaleX *= 1.2f;
                gameObject.transform.localScale = new Vector3(fScaleX, fScaleX, 1);
                SetRicePanMotion(RICE_PAN_MOTION.READY);
                break;
        }
    }

    /// <summary>
    /// Undoes Selected only from READY, so a pan that has started cooking keeps its state.
    /// </summary>
    void UnSelected()
    {

        switch (m_CurMotion)
        {
            case RICE_PAN_MOTION.READY:
                gameObject.transform.localScale = m_OrgScale;
                SetRicePanMotion(RICE_PAN_MOTION.WAIT);
                break;
        }
    }

    GameObject m_FxEffect;
    /// <summary>
    /// Loads the black steam prefab on each call, replaces any previous effect, and places it 30
    /// units left on the pan.
    /// </summary>
    private void CreateFxEffect()
    {

        if (m_FxEffect)
        {
            Destroy(m_FxEffect);
        }

        GameObject effectObj = Resources.Load("Prefabs/Effect/NewBlackSteam") as GameObject;
        m_FxEffect = Instantiate(effectObj) as GameObject;
        m_FxEffect.transform.parent = gameObject.transform;
        m_FxEffect.transform.localPosition = new Vector3(-30, 0, gameObject.transform.localPosition.z - 1f);

    }




}
