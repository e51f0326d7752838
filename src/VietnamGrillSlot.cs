/*
 * Runs one grill slot that takes a dragged raw item, grills it through a Spine animation sequence,
 * and then lets it burn. OnTriggerEnter2D checks whether the slot can accept an item, and
 * Collision then registers the item with MachineInfo and calls CreateVietnamStuff, which builds
 * the grill object and starts the START motion. From there, Spine completion events drive START to
 * PLAY_1 and ROTATE to PLAY_2, while the per-frame timer drives PLAY_1 to ROTATE, PLAY_2 to DANGER
 * and DANGER to FAIL. Moving receives callbacks from the grill object: "catch" freezes the timers
 * and "success" empties the slot. InitVietnamGrillSlot must run before any of this.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class VietnamGrillSlot : MonoBehaviour 
{	
    private SkeletonAnimation m_Ani;
    private VIETNAM_GRILL_MOTION m_CurMotion = VIETNAM_GRILL_MOTION.NONE;
    private int m_SlotID;

    /// <summary>
    /// Both timers and the make time are stored as byte arrays through MemEnc, so every read and
    /// write goes through its Get and Set calls.
    /// </summary>
    private int m_MakeTime    { get { return MemEnc.GetInt(_maketime); } set { _maketime = MemEnc.SetInt(value); } }
    private float m_Time      { get { return MemEnc.GetFloat(_time); } set { _time = MemEnc.SetFloat(value); } }
    private int m_BurnTime    { get { return MemEnc.GetInt(_burnime); } set { _burnime = MemEnc.SetInt(value); } }


    public GameObject m_ProductObj;
    private MachineInfo m_MachineInfo;
    private byte[] _maketime;
    private byte[] _time;
    private byte[] _burnime;
    public GameObject m_VietnamGrillObj;
    private Stuff m_Stuff;
    /// <summary>
    /// Set while the player holds the grill object; the three timed states stop counting while it
    /// is true.
    /// </summary>
    private bool m_bCatch; 
    private BoxCollider2D m_Collider;
    private StuffItems m_SelectItem;
    private tk2dSprite m_Spr;
    private GameObject m_FxEffect;
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    private Sound m_Sound;

    private void Start () 
	{
	}
	
	private void Update () 
	{
        // Pausing stops the timers only; Spine animations and completion callbacks are not gated
        // here.
        if(GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) return;

        CheckVietnamGrillTimer();

    }

    /// <summary>
    /// Each grilling phase lasts half of OperationTime, so both phases together take the full time.
    /// Example: OperationTime 6 gives 3 seconds in PLAY_1 and 3 in PLAY_2. Converting to float
    /// first avoids integer halving, so 5 gives 2.5.
    /// </summary>
    private float GetMakeTime()
    {
        float m = m_MakeTime;

        return (m / 2.0f);
    }

    private void CheckVietnamGrillTimer()
    {
        switch(m_CurMotion)
        {
            // Only PLAY_1, PLAY_2 and DANGER advance on time. The other states wait for a Spine
            // completion event or an external call.
            case VIETNAM_GRILL_MOTION.PLAY_1:
                if(!m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if(m_Time >= GetMakeTime())
                    {
                        m_Time = 0;
                        SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.ROTATE);
                    }
                }
                break;
            case VIETNAM_GRILL_MOTION.PLAY_2:
                if(!m_bCatch)
                {
                    m_Time += Time.deltaTime;
                    if(m_Time >= GetMakeTime())
                    {
                        m_Time = 0;
                        // DANGER is the point at which the finished product exists: the stuff is
                        // switched to the first output, and the burn countdown starts from zero.
                        SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.DANGER);
                        CreateStuff();
                    }
                }
                break;
            case VIETNAM_GRILL_MOTION.DANGER:
                // While either item IT_0043 or ITI_0043 is in the use list, the DANGER timer is
                // not advanced, so the product cannot burn.
                if(!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0043) &&
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0043))
                {
                    if(!m_bCatch)
                    {
                        m_Time += Time.deltaTime;
                        if(m_Time >= m_BurnTime)
                        {
                            m_Time = 0;
                            SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.FAIL);
                            // On burning, the stuff becomes the machine's Waste, and the black
                            // steam effect replaces the white one from DANGER.
                            m_Stuff.SetStuffInfo(m_MachineInfo.Waste);

                            CreateFxEffect("NewBlackSteam");
                        }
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
    /// Resets the machine record and motion state for slot id. When show is true the collider stays
    /// enabled. When show is false the collider is disabled, so the slot never accepts items.
    /// </summary>
    public void InitVietnamGrillSlot(MachineInfo info, int id, bool show)
    {
        m_Spr = gameObject.GetComponent<tk2dSprite>();

        m_MachineInfo = info;
        m_MachineInfo.Clear();

        m_CurMotion = VIETNAM_GRILL_MOTION.NONE;

        m_SlotID = id;

        m_Time = 0;

        m_MakeTime = info.OperationTime;

        MyAssetBundle.ChangeShader (this.gameObject);
        m_Collider = gameObject.GetComponent<BoxCollider2D> ();
        if (show == true)
        {   
            m_Spr.color = new Color (255, 255, 255, 0);
        }

        else
        {          
            m_Collider.enabled = false;             
            m_Spr.color = new Color (255,255,255,255);
        }
        // Call this method once per component, because Dictionary.Add throws on a key that is
        // already present.
        LoadEffectPrefabs();
    }

    private void LoadEffectPrefabs()
    {
        string[] m_KeyList = new string[]
        {
            "WhiteSteam", "NewBlackSteam"
        };

        for(int i=0; i< m_KeyList.Length; ++i)
        {
            // Resources.Load returns null for a missing path. The null is still stored and only
            // fails later, when CreateFxEffect instantiates it.
            GameObject obj = Resources.Load("Prefabs/Effect/" + m_KeyList[i]) as GameObject;
            m_EffectPrefabsDic.Add(m_KeyList[i], obj);
        }
    }

    private void CreateVietnamStuff()
    {


            // The prefab is looked up per area through GetAreaString. It is parented to the slot
            // and offset 17 units left and 12 down from the slot's position.
            GameObject SeaFoodGrillPrefab = MyAssetBundle.LoadPrefab (GameExtern.Instance.GetAreaString (), "M_15002_Stuff");
            m_VietnamGrillObj = Instantiate(SeaFoodGrillPrefab) as GameObject;
            m_VietnamGrillObj.transform.parent = gameObject.transform;
            Vector3 vFollow = gameObject.transform.position;
            vFollow.x -= 17;
            vFollow.y = vFollow.y - 12;
            m_VietnamGrillObj.transform.position = vFollow;

            StuffInfo info = GameExtern.InputSutff (m_SelectItem);
            m_Stuff = m_VietnamGrillObj.AddComponent<Stuff>();
            m_Stuff.InitStuffWithSpine(info,  m_SelectItem + "_Raw");

            // Integer division pairs the slots. Ids 0 and 1 give lv 0 and scale 1.0; ids 2 and 3
            // give 0.9; ids 4 and 5 give 0.8.
            int lv = m_SlotID / (int) 2;
            m_VietnamGrillObj.transform.localScale = new Vector3(1.0f - (lv * 0.1f), 1.0f - (lv *0.1f), 1.0f);
            

            // The skeleton is found among the slot's children, which now include the new grill
            // object. The completion handler that drives the state machine is attached here.
            m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
            m_Ani.state.Complete += EndSeaFoodGrillMotion;

            int meatLv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
            string skinKey = string.Empty;
            // Only S_15009 uses the pork skins; every other item uses chicken. Example: price
            // level 2 of S_15009 gives "pork_lv2".
            if (m_SelectItem == StuffItems.S_15009)
                skinKey = "pork_lv" + meatLv;
            else
                skinKey = "chicken_lv" + meatLv;

            m_Ani.skeleton.SetSkin(skinKey);
            SetVietnamGrillMotion (VIETNAM_GRILL_MOTION.START);

            // The collider is turned off so no further item can be dropped while the slot is busy.
            // Moving re-enables it on "success".
            m_Collider.enabled = false;

            // The grill object reports drag events back through Moving.
            MyCallBack myCallBack = m_VietnamGrillObj.AddComponent<MyCallBack>();
            myCallBack.SetCallBack(this.Moving);
            MyAssetBundle.ChangeShader(m_VietnamGrillObj);
    }

    /// <summary>
    /// Any string other than "catch" clears m_bCatch and tries to restart the sound. For "success"
    /// that sound is then stopped at once below, and the slot is emptied: timer zeroed, motion
    /// NONE, collider back on, machine record cleared, grill object destroyed.
    /// </summary>
    public void Moving(string str)
    {
        if (str.Equals("catch"))
        {
            m_bCatch = true;
            StopSound();
        }
        else
        {
            m_bCatch = false;
            PlaySound();
        }
        if (str.Equals("success"))
        {
            StopSound();
            m_Time = 0;
            m_CurMotion = VIETNAM_GRILL_MOTION.NONE;
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            Destroy(m_VietnamGrillObj);
            m_VietnamGrillObj = null;
        }
    }

    private void SetVietnamGrillMotion(VIETNAM_GRILL_MOTION motion)
    {
        // Resetting the pose and clearing track 0 before the new animation keeps bones from the
        // previous clip from carrying over.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;

        switch(m_CurMotion)
        {
            case VIETNAM_GRILL_MOTION.START:
                // START restarts the timer so PLAY_1 counts from zero.
                m_Time = 0;
                PlaySound();
                m_Ani.state.SetAnimation(0, "1_start", false);
                break;
            case VIETNAM_GRILL_MOTION.PLAY_1:
                m_Ani.state.SetAnimation(0, "2_play", true);
                break;
            // The sound stops during the non-looping rotate clip and resumes in PLAY_2.
            case VIETNAM_GRILL_MOTION.ROTATE:
                StopSound();
                m_Ani.state.SetAnimation(0, "4_rotate", false);
                break;
            case VIETNAM_GRILL_MOTION.PLAY_2:
                PlaySound();
                m_Ani.state.SetAnimation(0, "5_play2", true);
                break;
            case VIETNAM_GRILL_MOTION.DANGER:
                CreateFxEffect("WhiteSteam");
                m_Ani.state.SetAnimation(0, "6_end", true);
                break;
            case VIETNAM_GRILL_MOTION.FAIL_START:
                m_Ani.state.SetAnimation(0, "7_fail_start", false);
                break;
            case VIETNAM_GRILL_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "8_fail", true);
                break;
        }
    }

    /// <summary>
    /// No sound starts while the player holds the grill. The reference is replaced on each call.
    /// </summary>
    private void PlaySound()
    {
        if (!m_bCatch)
            m_Sound = Sound.Play(SND.VIET_GRILL_SND, false, false);
    }

    private void StopSound()
    {
        if(m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if(m_Sound)
        {
            m_Sound.Pause();
        }
    }

    /// <summary>
    /// If a sound handle still exists it is resumed. Otherwise, because StopSound drops the handle,
    /// a new sound is started only in the three looping cooking states.
    /// </summary>
    public void ResumeSound()
    {   
        if(m_Sound)
        {
            m_Sound.Resume();
        }
        else
        {
            switch(m_CurMotion)
            {
                case VIETNAM_GRILL_MOTION.PLAY_1:
                case VIETNAM_GRILL_MOTION.PLAY_2:
                case VIETNAM_GRILL_MOTION.DANGER:
                    PlaySound();
                    break;
            }
        }
    }

    /// <summary>
    /// Only the non-looping clips lead somewhere. START completes into PLAY_1, ROTATE into PLAY_2
    /// and FAIL_START into FAIL. Looping states ignore the event.
    /// </summary>
    private void EndSeaFoodGrillMotion(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        switch(m_CurMotion)
        {
            case VIETNAM_GRILL_MOTION.START:
                SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.PLAY_1);
                break;
            case VIETNAM_GRILL_MOTION.ROTATE:
                SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.PLAY_2);
                break;
            case VIETNAM_GRILL_MOTION.FAIL_START:
                SetVietnamGrillMotion(VIETNAM_GRILL_MOTION.FAIL);
                break;
        }
    }

    /// <summary>
    /// Linear search of the outputs by ID. Returns null when no output matches.
    /// </summary>
    private StuffInfo GetStuffInfo(StuffItems item)
    {   for(int i=0; i<m_MachineInfo.Output.Count; ++i)
        {
            if(m_MachineInfo.Output[i].ID == item)
            {
                return m_MachineInfo.Output[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Accepts an item only when the slot is empty. Making reports whether the machine can produce
    /// and supplies the burn time used by the DANGER timer. On false, no grill object is created.
    /// </summary>
    public bool Collision (string name)
    {
        StuffInfo info;

        info = GameExtern.InputSutff(m_SelectItem);

        if (m_VietnamGrillObj == null)
        {
            m_MachineInfo.AddStuff (info);
            
            int burnTime;
            if (!m_MachineInfo.Making(out burnTime))
            {
                return false;
            }

            m_BurnTime = burnTime;

            CreateVietnamStuff();

            return true;
        }



        return false;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Only objects whose name contains "S_" count. Spine-type stuff, which is already on a
        // grill, is ignored.
        if (col.name.Contains("S_") == false)
            return;

        Stuff stuff = col.GetComponent<Stuff>();
        if (stuff.m_Type == STUFF_TYPE.SPINE)
        {
            return;
        }

        if(m_VietnamGrillObj == null)
        {
            // The collider's object name must be exactly a StuffItems member, otherwise Enum.Parse
            // throws.
            m_SelectItem = (StuffItems) System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if(m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
            }
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit (gameObject);
    }

    void OnTriggerStay2D(Collider2D col)
    {
        // While overlapping, the entry checks run again each physics step unless this slot is
        // already the game's collision target.
        if (GameManager.Instance.m_CollisionObj == this.gameObject) {
			return;
		}
		OnTriggerEnter2D (col);
    }

    private void Selected()
    {
    }
    private void UnSelected()
    {
    }

    private void CreateFxEffect(string name)
    {
        // Only one effect exists per slot; the previous one is destroyed first.
        if(m_FxEffect)
        {
            Destroy(m_FxEffect);   
        }
        m_FxEffect = Instantiate(m_EffectPrefabsDic[name]) as GameObject;
        // Parenting to the grill object means the effect is destroyed with it. This requires
        // m_VietnamGrillObj to exist. The local z sits one unit in front of the slot's own local
        // z.
        m_FxEffect.transform.parent = m_VietnamGrillObj.transform;
        m_FxEffect.transform.localPosition = new Vector3(0, 0, gameObject.transform.localPosition.z - 1.0f);
    }
}
