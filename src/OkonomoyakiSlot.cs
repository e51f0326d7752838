/*
 * Runs one cooking slot on the Okonomoyaki machine: it accepts a dragged ingredient, spawns a
 * cooking object and steps it through timed Spine motions until it is done, burning or burnt.
 * Trigger events record which item hovers over the slot and report it to GameManager. The manager
 * then calls Collision, which adds the item to MachineInfo and, if Making succeeds, builds the
 * cooking object. Motions advance either when a non-looping animation completes
 * (EndOkonomoyakiMotion) or when the timer in CheckTimer passes a threshold. The cooking object's
 * callback reports "catch" while it is held, which stops the timers, and "success" when it is
 * delivered, which resets the slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

// 오코노미야키
public class OkonomoyakiSlot : MonoBehaviour
{
    // 상태
    SkeletonAnimation   m_Ani;
    OKONOMOYAKI_MOTION  m_CurMotion = OKONOMOYAKI_MOTION.NONE;
    int                 m_SlotID;
    public  GameObject  m_ProductObj;
    private MachineInfo m_MachineInfo = null;
    /// <summary>
    /// Timer values are stored as byte arrays through MemEnc and converted on every access, so each
    /// += on these properties is a full get and set.
    /// </summary>
    int m_MakeTime
    {
        get { return MemEnc.GetInt( _maketime ); }
        set { _maketime = MemEnc.SetInt( value ); }
    }
    byte[] _maketime = null;
    float m_Time
    {
        get { return MemEnc.GetFloat( _time ); }
        set { _time = MemEnc.SetFloat( value ); }
    }
    byte[] _time = null;
    int m_BurnTime
    {
        get { return MemEnc.GetInt( _burnime ); }
        set { _burnime = MemEnc.SetInt( value ); }
    }
    byte[] _burnime = null;
    void Start() {}

    void Update()
    {
        // Timers freeze while the game is paused or over.
        if ( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver ) return;
        CheckTimer();
    }

    /// <summary>
    /// Each of the two cooking phases lasts half the operation time; e.g. OperationTime 10 gives 5
    /// seconds in PLAY_1 and 5 more in PLAY_2.
    /// </summary>
    float GetMakeTime()
    {
        var time = (float)m_MakeTime;
        return time / 2;
    }

    void CheckTimer()
    {
        switch ( m_CurMotion ) {
        case OKONOMOYAKI_MOTION.PLAY_1:
            // While the cooking object is held the timer is not advanced, so time spent dragging
            // does not count.
            if ( !m_bCatch ) {
                m_Time += Time.deltaTime;
                if ( m_Time >= GetMakeTime() ) {
                    m_Time = 0f;
                    SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.ACTION );
                }
            }
            break;
        case OKONOMOYAKI_MOTION.PLAY_2:
            if ( !m_bCatch ) {
                m_Time += Time.deltaTime;
                if ( m_Time >= GetMakeTime() ) {
                    m_Time = 0f;
                    SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.DANGER );
                    // On reaching DANGER the object becomes the first output item, so from here on
                    // it can be delivered as a finished dish.
                    CreateStuff();
                }
            }
            break;
        case OKONOMOYAKI_MOTION.DANGER:
            // Burning is held back while IT_0061 or ITI_0061 is in the used item list, or while
            // the object is held.
            if ( !GameExtern.Instance.m_UseItemList.Contains( InGameItems.IT_0061 ) &&
                 !GameExtern.Instance.m_UseItemList.Contains( InGameItems.ITI_0061 ) && !m_bCatch ) { // 불막이
                m_Time += Time.deltaTime;
                // m_BurnTime comes from Making in Collision; once that many seconds pass in
                // DANGER, the object becomes the machine's waste item and shows black steam.
                if ( m_Time >= m_BurnTime ) {
                    m_Time = 0f;
                    SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.FAIL );
                    m_Stuff.SetStuffInfo( m_MachineInfo.Waste );
                    CreateFxEffect( "NewBlackSteam" );
                }
            }
            break;
        }
    }

    void CreateStuff()
    {
        m_Stuff.SetStuffInfo( m_MachineInfo.Output[0] );
    }

    public void InitSlot(MachineInfo info, int id, bool show)
    {     
        // Must run before any trigger or collision, since it caches the sprite and collider used
        // there and resets MachineInfo.
        m_Spr = gameObject.GetComponent<tk2dSprite>();   
        m_MachineInfo = info;
        m_MachineInfo.Clear();
        m_CurMotion = OKONOMOYAKI_MOTION.NONE;
        m_SlotID = id;
        m_Time = 0f;
        m_MakeTime = info.OperationTime;
        MyAssetBundle.ChangeShader( gameObject );
        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        if ( show ) m_Spr.color = new Color( 255, 255, 255, 0 );
        else {
            // Unused slots get their collider disabled, so they never see trigger events.
            m_Collider.enabled = false;
            m_Spr.color = new Color( 255, 255, 255, 255 );
        }
        LoadEffectPrefabs();        
    }

    /// <summary>
    /// Steam prefabs keyed by name; CreateFxEffect indexes this directly, so only names loaded in
    /// LoadEffectPrefabs can be used.
    /// </summary>
    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    void LoadEffectPrefabs()
    {
        var effectsList = new string[] { "WhiteSteam", "NewBlackSteam" };
        for ( int i = 0 ; i < effectsList.Length ; i++ ) {
            GameObject effect = Resources.Load( "Prefabs/Effect/" + effectsList[i] ) as GameObject;
            m_EffectPrefabsDic.Add( effectsList[i], effect );
        }
    }

    public GameObject m_OkonomoyakiObj = null;
    Stuff m_Stuff;
    bool  m_bCatch = false;   

    // 오코노미야키 만들기
    void CreateOkonomoyaki()
    {
        var from = GameExtern.Instance.GetAreaString();
        m_OkonomoyakiObj = MyAssetBundle.LoadPrefab(from, MachineItems.M_21001 + "_Stuff");
        m_OkonomoyakiObj = Instantiate(m_OkonomoyakiObj) as GameObject;
        m_OkonomoyakiObj.transform.parent = gameObject.transform;
        var pos = gameObject.transform.position;
        m_OkonomoyakiObj.transform.position = pos;
        // m_SelectItem was set by OnTriggerEnter2D; its Spine data name is the item name plus
        // "_Raw".
        var stuff = GameExtern.InputSutff( m_SelectItem );
        m_Stuff = m_OkonomoyakiObj.AddComponent<Stuff>();
        m_Stuff.InitStuffWithSpine(stuff, m_SelectItem + "_Raw");
        // Back slots are drawn smaller: integer m_SlotID / 2 gives scale 1.0 for slots 0 and 1 and
        // 0.9 for slots 2 and 3.
        int id = m_SlotID / 2;
        m_OkonomoyakiObj.transform.localScale = new Vector3( 1f - id * 0.1f, 1f - id * 0.1f, 1f);
       
        // The Spine component is looked up after the cooking object is parented here, and its
        // completions drive EndOkonomoyakiMotion.
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndOkonomoyakiMotion );
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv( m_SelectItem.ToString() );
        // The item's price level picks the skin by its number as text.
        m_Ani.skeleton.SetSkin( priceLv.ToString() );
        
        SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.START );

        // 상태 초기화
        m_Collider.enabled = false;

        // 콜백
        var callback = m_OkonomoyakiObj.AddComponent<MyCallBack>();
        // Moving receives this object's callback strings: "catch", "success" or others.
        callback.SetCallBack( Moving );

        MyAssetBundle.ChangeShader( m_OkonomoyakiObj );
    }

    public void Moving(string str)
    {
        // Any callback other than "catch" clears the held flag and resumes the cooking sound.
        if ( str.Equals( "catch" ) ) {
            m_bCatch = true;
            StopSound();
        } else {
            m_bCatch = false;
            ResumeSound();
        }

        // This runs after the else branch has already resumed sound, so it stops the sound again,
        // returns the slot to NONE, re-enables its collider and destroys the cooking object.
        if ( str.Equals( "success" ) ) {
            StopSound();
            m_Time                  = 0f;
            m_CurMotion             = OKONOMOYAKI_MOTION.NONE;
            m_Collider.enabled      = true;
            m_MachineInfo.Clear();
            Destroy( m_OkonomoyakiObj );
            m_OkonomoyakiObj = null;
        }
    }

    // 오코노미야키 모션 셋팅
    void SetOkonomoyakiMotion(OKONOMOYAKI_MOTION motion)
    {
        // Resetting the pose and clearing track 0 keeps bones from the previous motion from
        // carrying into the next one.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack( 0 );
        m_CurMotion = motion;
        switch ( m_CurMotion ) {
        case OKONOMOYAKI_MOTION.START:
            // START resets the timer so PLAY_1 counts from zero.
            m_Time = 0f;
            m_Ani.state.SetAnimation( 0, "1_start", false );
            Sound.Play(SND.JAPAN_STREET_GETIN_1_100_SND, false, false);
            break;
        case OKONOMOYAKI_MOTION.PLAY_1:
            PlaySound();
            m_Ani.state.SetAnimation( 0, "2_play_1nd", true );
            break;
        case OKONOMOYAKI_MOTION.ACTION:
            StopSound();
            m_Ani.state.SetAnimation( 0, "3_action", false );
            break;
        case OKONOMOYAKI_MOTION.PLAY_2:
            PlaySound();
            m_Ani.state.SetAnimation( 0, "4_play_2nd", true );
            break;
        case OKONOMOYAKI_MOTION.DANGER:
            CreateFxEffect( "WhiteSteam" );
            m_Ani.state.SetAnimation( 0, "5_danger", true );
            break;
        case OKONOMOYAKI_MOTION.FAIL_START:
            m_Ani.state.SetAnimation( 0, "6_fail_start", false );
            break;
        case OKONOMOYAKI_MOTION.FAIL:
            m_Ani.state.SetAnimation( 0, "7_fail", true );
            break;
        }
    }

    void PlaySound()
    {
        // No cooking sound starts while the object is held; ResumeSound starts it after release.
        if ( !m_bCatch ) 
            m_Sound = Sound.Play( SND.JAPAN_STREET_START_1_SND, false, false );
    }

    void StopSound()
    {
        if ( m_Sound ) {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if ( m_Sound ) m_Sound.Pause();
    }

    public void ResumeSound()
    {
        // With no live sound, a new one is started only in the cooking motions PLAY_1, PLAY_2 and
        // DANGER.
        if ( m_Sound ) {
            m_Sound.Resume();
        } else {
            switch ( m_CurMotion ) {
            case OKONOMOYAKI_MOTION.PLAY_1:
            case OKONOMOYAKI_MOTION.PLAY_2:
            case OKONOMOYAKI_MOTION.DANGER:
                PlaySound();
                break;
            }
        }
    }

    private Sound m_Sound = null;

    // 오코노미야키 모션 끝났을때
    void EndOkonomoyakiMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch( m_CurMotion ) {
        case OKONOMOYAKI_MOTION.START:
            SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.PLAY_1 );
            break;
        case OKONOMOYAKI_MOTION.ACTION:
            SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.PLAY_2 );
            break;
        case OKONOMOYAKI_MOTION.FAIL_START:
            SetOkonomoyakiMotion( OKONOMOYAKI_MOTION.FAIL );
            break;
        }
    }

    StuffInfo GetStuffInfo(StuffItems item)
    {
        // Returns the first output whose ID matches, or null when none does.
        for ( int i = 0; i < m_MachineInfo.Output.Count; i++ ) {
            if ( m_MachineInfo.Output[i].ID == item ) return m_MachineInfo.Output[i];
        }
        return null;
    }

    // 충돌 체크
    public bool Collision(string name)
    {        
        var stuff = GameExtern.InputSutff( m_SelectItem );
        // Only an empty slot takes a drop; it returns true once Making succeeds, so the manager
        // deletes the dragged item, and false otherwise.
        if ( m_OkonomoyakiObj == null ) {
            m_MachineInfo.AddStuff( stuff );
            int burnTime;
            if ( !m_MachineInfo.Making( out burnTime ) )
                return false;
            m_BurnTime = burnTime;
            CreateOkonomoyaki();
            return true;
        }

        return false;
    }

    BoxCollider2D   m_Collider;
    StuffItems      m_SelectItem;
    void OnTriggerEnter2D(Collider2D col)
    {
        // Only colliders whose names contain "S_" are considered, and items of Spine type are
        // ignored.
        if ( !col.name.Contains( "S_" ) ) return;

        Stuff stuff       = col.GetComponent<Stuff>();
        if ( stuff.m_Type == STUFF_TYPE.SPINE ) return;

        if ( m_OkonomoyakiObj == null ) {
            // The collider's GameObject name must exactly match a StuffItems member, or Enum.Parse
            // throws.
            m_SelectItem = (StuffItems)Enum.Parse( typeof( StuffItems ), col.gameObject.name );
            // Only items that MachineInfo can take are reported to GameManager as a target.
            if ( m_MachineInfo.IsAddStuff( m_SelectItem ) ) {
                GameManager.Instance.TriggerEnter( col.gameObject, gameObject );
            }
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {        
        GameManager.Instance.TriggerExit( gameObject );
    }
    void OnTriggerStay2D(Collider2D col)
    {
        // Stay repeats the enter check on every frame until GameManager records this slot as its
        // collision object.
        if ( GameManager.Instance.m_CollisionObj == gameObject ) return;
        OnTriggerEnter2D( col );
    }
    void Selected()
    {
    }
    void UnSelected()
    {
    }

    // 뜨거운 이펙트
    GameObject m_FxEffect = null;
    tk2dSprite m_Spr;
    void CreateFxEffect(string name)
    {
        // Only one steam effect exists at a time; it is parented to the cooking object, so it is
        // destroyed together with that object.
        if ( m_FxEffect ) Destroy( m_FxEffect );
        m_FxEffect = Instantiate( m_EffectPrefabsDic[name] ) as GameObject;
        m_FxEffect.transform.parent         = m_OkonomoyakiObj.transform;
        // Placed one unit in front of the slot's local z.
        m_FxEffect.transform.localPosition  = new Vector3( 0f, 0f, gameObject.transform.localPosition.z - 1f);
    }
}
