/*
 * Shows the burner animation for one cooking table, placed from m_FirePos by table id and looped
 * in its on or off state.
 */
using UnityEngine;
using Spine.Unity;

//------------------------------------------------------------------------------
// 파엘라 불 스파인
//------------------------------------------------------------------------------
public class PaellaFire : MonoBehaviour
{
    //------------------------------------------------------------------------------
    // enum, const
    //------------------------------------------------------------------------------

    //------------------------------------------------------------------------------
    // variable
    //------------------------------------------------------------------------------
    SkeletonAnimation   m_Ani;

    PAELLA_FIRE_MOTION m_CurMotion;

    /// <summary>
    /// Per-table positions: ids 0-2 share y -175 and ids 3-5 share y -57. A table id outside 0-5
    /// throws in InitPaellaFire.
    /// </summary>
    Vector3[] m_FirePos =
    {
        new Vector3(-452f, -175f, -142f),
        new Vector3(-272f, -175f, -142f),
        new Vector3( -83f, -175f, -142f),
        
        new Vector3(-404f, -57f, -139f),
        new Vector3(-242f, -57f, -139f),
        new Vector3( -74f, -57f, -139f),
    };

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitPaellaFire(int table_id, Vector3 scale)
    {
        gameObject.transform.localPosition = m_FirePos[table_id];
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

        // Each fire starts off, and PaellaManager turns it on when a bowl is placed.
        SetPaellaFireMotion(PAELLA_FIRE_MOTION.OFF);
    }

    public void SetPaellaFireMotion(PAELLA_FIRE_MOTION motion)
    {
        // Resets the pose and track 0 first so each switch starts the new loop from the setup
        // pose. A motion other than ON or OFF leaves the track empty.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case PAELLA_FIRE_MOTION.ON:
                m_Ani.state.SetAnimation(0, "0_range_on", true);
                break;

            case PAELLA_FIRE_MOTION.OFF:
                m_Ani.state.SetAnimation(0, "0_range_off", true);
                break;
        }
    }
}
