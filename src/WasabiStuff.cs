/*
 * Runs the wasabi dispenser icon in the barbecue shop. It plays PLAY once and then loops WAIT. A
 * click switches it to CATCH while the barbecue shop creates a piece of the stuff, and the
 * callback on that piece decides the next motion through ReturnWasabi.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Spine;
using Spine.Unity;

public class WasabiStuff : MonoBehaviour
{
    enum WASABI_MOTION
    {
        NONE,
        WAIT,
        PLAY,
        CATCH,
    }

    SkeletonAnimation m_Ani;
    WASABI_MOTION m_CurMotion;
    /// <summary>
    /// Holds the motion before the last change, and SetWasabiMotion updates it on every call.
    /// </summary>
    WASABI_MOTION m_OldMotion;
    StuffItems curStuff;

    public void InitWasabiStuff(StuffItems stuff)
    {
        curStuff = stuff;

        this.gameObject.name = "UI_S_19027";
        this.gameObject.transform.position = new Vector3(551.0f, -246.0f, -120.0f);

        m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());
        m_Ani.state.Complete += CompleteWasabiMotion;
        // The skin is the item's price level as text.
        m_Ani.skeleton.SetSkin(price_lv.ToString());
        SetWasabiMotion(WASABI_MOTION.PLAY);
        MyAssetBundle.ChangeShader(this.gameObject);
    }

    void SetWasabiMotion(WASABI_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_OldMotion = m_CurMotion;
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case WASABI_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "2_wait", true);
                break;
            case WASABI_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "1_play", false);
                break;
            case WASABI_MOTION.CATCH:
                m_Ani.state.SetAnimation(0, "3_catch", false);
                break;
        }
    }

    /// <summary>
    /// Only PLAY chains on, to WAIT. CATCH holds until ReturnWasabi runs.
    /// </summary>
    void CompleteWasabiMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case WASABI_MOTION.PLAY:
                SetWasabiMotion(WASABI_MOTION.WAIT);
                break;
        }
    }

    public void ClickWasabiStuff()
    {
        SetWasabiMotion(WASABI_MOTION.CATCH);
        GameObject stuff = ThemeManager.Instance.m_BarbecueShop.CreateStuffWithWasabi(curStuff);
        MyCallBack script = stuff.AddComponent<MyCallBack>();
        script.SetCallBack(ReturnWasabi);
    }

    /// <summary>
    /// On "success" the dispenser replays PLAY and then WAIT, and any other message restores the
    /// previous motion. After a click from WAIT, the old motion is WAIT and the current one CATCH,
    /// so a non-success message returns to WAIT and m_OldMotion becomes CATCH.
    /// </summary>
    void ReturnWasabi(string str)
    {
        if (str.Equals("success"))
        {
            SetWasabiMotion(WASABI_MOTION.PLAY);
        }
        else
        {
            SetWasabiMotion(m_OldMotion);
        }
    }
}
