/*
 * Freezes a child Spine skeleton until Play, then loops a randomly chosen wait animation and,
 * after that animation's duration, schedules itself to choose again. InitBarbecueDoor must run
 * first.
 */
using UnityEngine;
using Spine.Unity;

public class BarbecueDoor : MonoBehaviour
{
    private SkeletonAnimation m_Ani;

    public void InitBarbecueDoor()
    {
        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();

        m_Ani.timeScale = 0;
    }

    private void SetBarbecueDoorMotion()
    {
        // Integer Range excludes its maximum, so this yields 1 through 6.
        int nRandomNum = UnityEngine.Random.Range(1, 7);

        m_Ani.timeScale = 1;
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        string strKey = string.Format("wait_{0}", nRandomNum);

        m_Ani.state.SetAnimation(0, strKey, true);
        Spine.Animation animation = m_Ani.Skeleton.Data.FindAnimation(strKey);

        Invoke("SetBarbecueDoorMotion", animation.duration);
    }

    public void Play()
    {
        m_Ani.timeScale = 1;
        SetBarbecueDoorMotion();
    }
}
