/*
 * Plays a light's one-shot start animation, then loops its wait animation.
 */
using UnityEngine;
using Spine.Unity;


public class FoodTruckLight : MonoBehaviour
{
    private enum FOODTRUCK_MOTION
    {
        NONE = 0,
        START = 1,
        WAIT = 2,
    }

    private FOODTRUCK_MOTION m_CurMotion;
    private SkeletonAnimation m_Ani;

    /// <summary>
    /// The skin is named by the level, so level 2 uses skin "2". The Complete handler is attached
    /// before START, so the end of START triggers WAIT.
    /// </summary>
    public void InitLigth(int lv)
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.skeleton.SetSkin(lv.ToString());
        m_Ani.state.Complete += EndFoodTruckMotion;
        SetFoodTruckMotion(FOODTRUCK_MOTION.START);
    }


    private void SetFoodTruckMotion(FOODTRUCK_MOTION motion)
    {
        m_CurMotion = motion;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        switch (m_CurMotion)
        {
            case FOODTRUCK_MOTION.START:
                m_Ani.state.SetAnimation(0, "1_start", false);
                break;

            case FOODTRUCK_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "2_wait", true);
                break;
        }
    }

    /// <summary>
    /// Only START advances. The looping WAIT keeps firing Complete but changes nothing.
    /// </summary>
    private void EndFoodTruckMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        if (m_CurMotion == FOODTRUCK_MOTION.START)
        {
            SetFoodTruckMotion(FOODTRUCK_MOTION.WAIT);
        }
    }
}
