/*
 * Runs one sake warmer slot that brews S_21028 on a loop and places a finished S_21029 cup on its
 * table. InitSakeWine positions the slot, builds its table and starts in WAIT. Each non-looping
 * animation's completion advances WAIT to START to PLAY, and the Update timer ends PLAY after
 * OperationTime seconds. END's completion creates the cup and parks the slot in COMPLETE. The
 * cup's "success" callback marks the table empty and restarts WAIT, so a new batch starts only
 * after the previous cup is taken.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

// 사케
public class SakeWine : MonoBehaviour {

    int                 m_SlotID;
    SkeletonAnimation   m_Ani;
    SAKE_MOTION         m_CurMotion;
    /// <summary>
    /// Timer values are held as byte arrays through MemEnc and converted on every access.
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
    private MachineInfo m_MachineInfo;
    private StuffInfo   m_InputStuff;
    void Update()
    {
        // Timers freeze while the game is paused or over.
        if ( GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver ) return;
        CheckSakeWineTimer();
    }

    void CheckSakeWineTimer()
    {
        switch ( m_CurMotion ) {
        case SAKE_MOTION.PLAY:
            m_Time += Time.deltaTime;
            // The full OperationTime is used here; e.g. OperationTime 8 ends PLAY after 8 seconds
            // of unpaused time.
            if ( m_Time >= m_MakeTime ) {
                m_Time = 0f;
                SetSakeWineMotion( SAKE_MOTION.END );
            }
            break;
        }
    }
    bool m_bEmpty = true;
    /// <summary>
    /// World positions for slots 0 to 2; InitSakeWine indexes this by slot, so any other slot index
    /// throws.
    /// </summary>
    Vector3[] m_SakePos = new Vector3[]
    {
        new Vector3( -460f, 44f, -124f ),
        new Vector3( -600f, 44f, -122f ),
        new Vector3( -740f, 44f, -120f )
    };
    public void InitSakeWine(MachineInfo info, int slot)
    {
        m_bEmpty            = true;
        m_MachineInfo       = info;
        m_SlotID            = slot;
        gameObject.name     = info.ID.ToString();
        gameObject.transform.position = m_SakePos[m_SlotID];
        gameObject.transform.localScale = new Vector3( 1f, 1f, 1f );
        m_Time              = 0f;
        m_MakeTime          = info.OperationTime;
        m_InputStuff        = GameExtern.InputSutff( StuffItems.S_21028 );
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Animation completions drive the WAIT, START and END steps.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate( EndSakeWineMotion );
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv( StuffItems.S_21028.ToString() );
        m_Ani.skeleton.SetSkin( priceLv.ToString() );
        SetSakeWineMotion( SAKE_MOTION.WAIT );
        MyAssetBundle.ChangeShader( gameObject );        
        // The cup prefab is loaded once here and instantiated each time a batch finishes.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab( GameExtern.Instance.GetAreaString(), StuffItems.S_21029.ToString() );
        CreateTable();
    }

    void CreateTable()
    {
        var from = GameExtern.Instance.GetAreaString();
        // Table prefab names are 1-based; slot 0 loads "T_21002_1".
        GameObject table = MyAssetBundle.LoadPrefab( from, "T_21002_" + ( m_SlotID + 1 ) );
        GameObject prefab = Instantiate( table ) as GameObject;
        prefab.transform.parent = gameObject.transform;
        prefab.transform.localScale = new Vector3( 1f, 1f, 1f );
        prefab.transform.localPosition = new Vector3( -59f, -129, -1f );
    }

    enum SAKE_MOTION
    {
        NONE        = 0,
        WAIT        = 1,
        START       = 2,
        PLAY        = 3,
        END         = 4,
        COMPLETE    = 5
    }
    void SetSakeWineMotion(SAKE_MOTION motion)
    {
        m_CurMotion = motion;
        m_Ani.state.ClearTrack( 0 );
        // Every animation name ends with the operation level; e.g. level 2 plays "3_play_lv2"
        // while brewing.
        int operationLv = m_MachineInfo.OperationLv;
        switch ( m_CurMotion ) {
        case SAKE_MOTION.WAIT:
            m_Ani.skeleton.SetToSetupPose();
            // WAIT resets MachineInfo and runs Making on the input stuff, so Output[0] is filled
            // in for CreateBowl later.
            m_MachineInfo.Clear();
            int burnTime = 0;
            m_MachineInfo.AddStuff( m_InputStuff );
            m_MachineInfo.Making( out burnTime );

            m_Ani.timeScale = 1f;
            m_Ani.state.SetAnimation( 0, "1_wait_lv" + operationLv, false );
            break;
        case SAKE_MOTION.START:
            m_Ani.state.SetAnimation( 0, "2_start_lv" + operationLv, false );            
            break;
        case SAKE_MOTION.PLAY:
            Sound.Play( SND.JAPAN_STREET_HEAT_SND, false, false );
            m_Ani.state.SetAnimation( 0, "3_play_lv" + operationLv, true );            
            break;
        case SAKE_MOTION.END:
            m_Ani.timeScale = 1f;
            m_Ani.state.SetAnimation( 0, "4_endwait_lv" + operationLv, false );
            break;
        case SAKE_MOTION.COMPLETE:
            m_Ani.timeScale = 1f;
            // COMPLETE reuses the wait animation but has no completion step, so the loop stops
            // here until the cup is delivered.
            m_Ani.state.SetAnimation( 0, "1_wait_lv" + operationLv, false );
            break;
        }
    }


    void EndSakeWineMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch ( m_CurMotion ) {
        case SAKE_MOTION.WAIT:
            int burnTime = 0;
            m_MachineInfo.AddStuff( m_InputStuff );
            m_MachineInfo.Making( out burnTime );            
            SetSakeWineMotion( SAKE_MOTION.START );
            break;
        case SAKE_MOTION.START:
            SetSakeWineMotion( SAKE_MOTION.PLAY );
            break;
        case SAKE_MOTION.END:
            CreateBowl( m_MachineInfo.Output[0] );
            SetSakeWineMotion( SAKE_MOTION.COMPLETE );
            break;
        }
    }

    GameObject m_GoodsPrefab = null;
    void CreateBowl(StuffInfo stuff)
    {        
        // Only one cup sits on the table at a time; m_bEmpty is cleared here and set again only by
        // a delivered cup.
        if ( !m_bEmpty ) return;
        var prefab = Instantiate( m_GoodsPrefab ) as GameObject;
        MyAssetBundle.ChangeShader( prefab );
        prefab.transform.parent         = gameObject.transform;
        prefab.transform.localPosition  = new Vector3( -67f, -74f, -2f );
        var bowl = prefab.AddComponent<Bowl>();
        bowl.InitBowl( stuff, TABLE_TYPE.NONE, 0, prefab.transform.position, new Vector3( 1f, 1f, 1f ), string.Empty );
        // The shop object receives the new bowl through the "AddBowlList" message.
        ThemeManager.Instance.m_ObjShop.SendMessage( "AddBowlList", bowl );
        var callback = prefab.AddComponent<MyCallBack>();
        callback.SetCallBack(DeleteSakeWine);
        m_bEmpty = false;
    }

    void DeleteSakeWine(string str)
    {        
        if ( str.Equals( "success" ) ) {
            m_bEmpty = true;
            // Only a delivered cup restarts the loop; "catch" and other messages leave the slot
            // waiting in COMPLETE.
            if ( m_CurMotion == SAKE_MOTION.COMPLETE ) SetSakeWineMotion( SAKE_MOTION.WAIT );
        }        
    }
}
