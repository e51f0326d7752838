/*
 * Drives a Spine stock icon for one stuff item that the player taps to take an item from the shop.
 * Init picks a skin from the item's price level and starts the looping ON clip. A tap while open,
 * in ON or DROP, switches to CATCH and asks the shop for a new stuff object. That object's
 * callback reports "fail" to play DROP, which returns to ON when it completes.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class VietnamSpineUI : MonoBehaviour 
{
    enum VIETNAM_SPINE_UI_MOTION
    {
        NONE = 0,
        ON,
        CATCH,
        DROP,
    }

    private SkeletonAnimation m_Ani;
    private VIETNAM_SPINE_UI_MOTION m_CurMotion = VIETNAM_SPINE_UI_MOTION.NONE;
    private StuffItems curStuff;
    private bool m_Open;

    public void InitVietnamSpineUI(StuffItems stuff, bool open)
    {
        curStuff = stuff;
        m_Open = open;
        gameObject.name = "VietnamSpineUI";

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        int level = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
        m_Ani.state.Complete += CompleteVietnamSpineUIMotion;

        // A level of 0 or below falls back to the "lv1" skin.
        if(level <= 0)
            m_Ani.skeleton.SetSkin("lv1");
        else
            m_Ani.skeleton.SetSkin("lv" + level);

        SetVietnamSpineUIMotion(VIETNAM_SPINE_UI_MOTION.ON);
        MyAssetBundle.ChangeShader (gameObject);
    }

    private void SetVietnamSpineUIMotion(VIETNAM_SPINE_UI_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        switch(m_CurMotion)
        {
            case VIETNAM_SPINE_UI_MOTION.ON:
                m_Ani.skeleton.SetToSetupPose();
                m_Ani.state.SetAnimation(0, "1_on", true);
                break;            
            case VIETNAM_SPINE_UI_MOTION.CATCH:
                m_Ani.skeleton.SetToSetupPose();
                m_Ani.state.SetAnimation(0, "2_off", true);
                break;
            // DROP skips the setup-pose reset, so it starts from the current pose.
            case VIETNAM_SPINE_UI_MOTION.DROP:
                m_Ani.state.SetAnimation(0, "3_drop", false);
                break;
        }
    }

    private void CompleteVietnamSpineUIMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case VIETNAM_SPINE_UI_MOTION.DROP:
                SetVietnamSpineUIMotion(VIETNAM_SPINE_UI_MOTION.ON);
                break;
        }
    }

    public void ClickVietnamSpineUI()
    {
        if (m_Open) 
        {   
            // Taps during CATCH are ignored, so only one item is out at a time until a "fail"
            // callback replays DROP.
            if (m_CurMotion == VIETNAM_SPINE_UI_MOTION.ON || m_CurMotion == VIETNAM_SPINE_UI_MOTION.DROP) 
            {
			    SetVietnamSpineUIMotion (VIETNAM_SPINE_UI_MOTION.CATCH);
                GameObject Vietnam = ThemeManager.Instance.m_VietnamShop.CreateStuffFromVietnamSpineUI(curStuff);
                MyCallBack myCallBack = Vietnam.AddComponent<MyCallBack>();
                myCallBack.SetCallBack(ReturnSeaFoodSpineUI);
                Sound.Play (SND.VIET_STCOK_2_SND,false,false);
			}
        }
    }

    /// <summary>
    /// Only "fail" restores the icon. Any other result leaves it in CATCH.
    /// </summary>
    private void ReturnSeaFoodSpineUI(string str)
    {
        if (str.Equals ("fail")) 
        {
			SetVietnamSpineUIMotion (VIETNAM_SPINE_UI_MOTION.DROP);
		}
    }
}
