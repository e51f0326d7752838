/*
 * Drives the Ramune soda dispenser: a click while it is open and waiting makes an S_21030 bottle
 * at the pointer and hands it to GameManager as the selected object. The dispenser shows CATCH
 * until the bottle's callback reports anything other than "catch". That message clears
 * MachineInfo, destroys the bottle and returns the dispenser to WAIT. The overload taking a
 * MachineInfo must run before clicks count; the parameterless one leaves the dispenser locked.
 */
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

// 라무네
public class RamuneSoda : MonoBehaviour {

    SkeletonAnimation       m_Ani;
    RAMUNESODA_MOTION       m_CurMotion;

    public void InitRamuneSoda()
    {        
        // Without MachineInfo this overload forces the closed, locked state.
        m_Open = false;
        gameObject.name = "RamuneSoda";
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin("1");
        SetRamuneSodaMotion( RAMUNESODA_MOTION.LOCK );
        MyAssetBundle.ChangeShader( gameObject );
    }

    private MachineInfo m_MachineInfo;
    private bool        m_Open;
    public void InitRamuneSoda(MachineInfo info, bool open)
    {
        m_MachineInfo = info;
        m_MachineInfo.Clear();     
        m_Open              = open;
        gameObject.name     = "RamuneSoda";        
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_21030.ToString());
        // A price level of 0 or lower still uses skin "1"; e.g. level 3 uses skin "3".
        if (priceLv <= 0) m_Ani.skeleton.SetSkin("1");
        else m_Ani.skeleton.SetSkin(priceLv.ToString());
        if ( m_Open ) {
            SetRamuneSodaMotion( RAMUNESODA_MOTION.WAIT );
        } else {
            SetRamuneSodaMotion( RAMUNESODA_MOTION.LOCK );
        }   
        
        MyAssetBundle.ChangeShader( gameObject );
    }    

    // 라무네 모션 셋팅
    public void SetRamuneSodaMotion(RAMUNESODA_MOTION motion)
    {        
        // Clearing track 0 and resetting the pose before each motion keeps the previous animation
        // from blending in.
        m_Ani.state.ClearTrack( 0 );
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        switch ( m_CurMotion ) {
        case RAMUNESODA_MOTION.LOCK:
            m_Ani.state.SetAnimation( 0, "lock", true );
            break;
        case RAMUNESODA_MOTION.WAIT:
            m_Ani.state.SetAnimation( 0, "1_wait", true );
            break;
        case RAMUNESODA_MOTION.PLAY:
            m_Ani.state.SetAnimation( 0, "2_play", true );
            break;
        case RAMUNESODA_MOTION.CATCH:
            m_Ani.state.SetAnimation( 0, "3_catch", true );
            break;
        }
    }

    public void ClickRamuneSoda()
    {
        // Clicks are ignored during the tutorial, while locked, and in any motion but WAIT, so
        // only one bottle exists at a time.
        if ( TutorialManager.Instance.m_IsTutorial ) return;
        if ( m_Open ) {           
            if ( m_CurMotion == RAMUNESODA_MOTION.WAIT ) {
                SetRamuneSodaMotion( RAMUNESODA_MOTION.CATCH );
                var stuff = GameExtern.InputSutff( StuffItems.S_21030 );
                m_MachineInfo.AddStuff( stuff );
                int burnTime = 0;
                m_MachineInfo.Making( out burnTime );
                // After Making, Output[0] holds the bottle's item.
                CreateGoods( m_MachineInfo.Output[0] );
                Sound.Play( SND.JAPAN_STREET_BOTTLE_SND, false, false );
            }
        }
    }

    GameObject m_CompleteGoods = null;
    void CreateGoods(StuffInfo stuff)
    {
        var from = GameExtern.Instance.GetAreaString();
        m_CompleteGoods = MyAssetBundle.LoadPrefab(from, stuff.ID.ToString() );
        m_CompleteGoods = Instantiate(m_CompleteGoods) as GameObject;        
        // The bottle appears under the mouse in world space through the main camera, ready to be
        // dragged.
        m_CompleteGoods.transform.position = UnityEngine.Camera.main.ScreenToWorldPoint(Input.mousePosition);
        MyAssetBundle.ChangeShader( m_CompleteGoods );

        var bowl = m_CompleteGoods.AddComponent<Bowl>();
        bowl.InitBowl( stuff, TABLE_TYPE.NONE, 0, m_CompleteGoods.transform.position, new Vector3( 1f, 1f, 1f ), string.Empty );

        var callback = m_CompleteGoods.AddComponent<MyCallBack>();
        callback.SetCallBack(ReturnRamuneSoda);
        GameManager.Instance.SelectObject(m_CompleteGoods);
    }       

    void ReturnRamuneSoda(string str)
    {
        // Hold notifications keep the bottle; any other message resets the dispenser for the next
        // click.
        if ( str.Equals( "catch" ) ) return;
        m_MachineInfo.Clear();
        if ( m_CompleteGoods != null ) {
            Destroy( m_CompleteGoods );
            m_CompleteGoods = null;
        }
        SetRamuneSodaMotion( RAMUNESODA_MOTION.WAIT );
    }

}
