/*
 * Runs one collectible pickup with a Spine animation. InitVitamin sets its value, places it above
 * the given point and plays the start motion; Complete events move it from start to the looping
 * wait, and after the touch motion the object is destroyed. CollisionVitamin adds the value to
 * GameManager's total at most once and shows a floating "+value" number.
 */
using UnityEngine;

public class Vitamin : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;
    MONEY_MOTION m_Motion;

    byte[] _cnt;
    public int m_Cnt
    {
        get { return MemEnc.GetInt(_cnt); }
        set { _cnt = MemEnc.SetInt(value); }
    }

    public void InitVitamin(int id, Vector3 pos,int val)
    {
        // The integer Random.Range excludes its upper bound, so this adds 0, 1 or 2; val 5 gives 5
        // to 7.
        int addpoint = Random.Range(0, 3);
        m_Cnt = val + addpoint; 
        // Only reached when val is negative enough, e.g. val -2 plus 1 gives -1, raised to 1.
        if(m_Cnt <= 0)
        {
            m_Cnt = 1;
        }

        // Raised 250 units above the given point, with depth fixed at -200.
        gameObject.transform.position = new Vector3(pos.x , pos.y  + 250 , -200.0f);
        this.gameObject.name = "Vitamin_" + id;

        m_Ani = gameObject.GetComponent<Spine.Unity.SkeletonAnimation>();
        m_Ani.state.Complete += CompleteVitaminMotion;

        SetVitaminMotion(MONEY_MOTION.START);
    }

    public bool CheckCollisionVitamin(GameObject hit)
    {
        bool collision = false;

        // Any other hit object returns false without side effects.
        if (this.gameObject == hit)
        {
            collision = CollisionVitamin();
        }
        return collision;
    }

    public bool CollisionVitamin()
    {
        // The TOUCH check makes the reward one-shot: later calls during the touch animation return
        // false and add nothing.
        if (m_Motion != MONEY_MOTION.TOUCH)
        {
            SetVitaminMotion(MONEY_MOTION.TOUCH);

            GameObject _effect = Instantiate(Resources.Load("Prefabs/Effect/NumberEffect")) as GameObject;
            _effect.transform.position = this.gameObject.transform.position;

            UILabel num = _effect.GetComponentInChildren<UILabel>();
            num.text = string.Format("+{0}", m_Cnt);

            // The floating number is removed after one second, independent of this object.
            Destroy(_effect, 1.0f);
            GameManager.Instance.m_TotalVitamin += m_Cnt;

            return true;
        }
        return false;
    }

    void SetVitaminMotion(MONEY_MOTION motion)
    {
        m_Motion = motion;
        m_Ani.skeleton.SetToSetupPose();

        switch (m_Motion)
        {
            case MONEY_MOTION.START:
                m_Ani.state.SetAnimation(0, "0_start", false);
                break;
            case MONEY_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "1_wait", true);
                break;
            case MONEY_MOTION.TOUCH:
                m_Ani.state.SetAnimation(0, "2_touch", false);
                break;
        }

        if(m_Motion == MONEY_MOTION.TOUCH)
        {
            Sound.Play(SND.MONEY_GET_SND , false ,false);
        }
    }

    public void CompleteVitaminMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {

        switch (m_Motion)
        {
            case MONEY_MOTION.START:
                SetVitaminMotion(MONEY_MOTION.WAIT);
                break;
            case MONEY_MOTION.TOUCH:
                // The count is zeroed before the object is destroyed at the end of the touch
                // animation.
                m_Cnt = 0;
                Destroy(this.gameObject);
                break;
        }
    }
}
