/*
 * Controls a clickable Spine animation for one Korean shop stuff, moving between lock, wait, play
 * and end motions. Init places it by stuff type, picks a skin from the stuff's price level and
 * starts the lock or wait loop depending on open. A click on an open UI plays once and asks the
 * Korean shop for a stuff object, whose callback sets the end motion; the Complete handler then
 * turns end back into wait.
 */
using UnityEngine;

public class KoreanSpineUI : MonoBehaviour
{
    Spine.Unity.SkeletonAnimation m_Ani;
    enum KOREAN_SPINE_UI_MOTION
    {
        NONE,
        ROCK,
        WAIT,
        PLAY,
        END
    }

    KOREAN_SPINE_UI_MOTION m_CurMotion;
    StuffItems curStuff;
    bool m_Open = false;

    public void InitKoreanSpineUI(StuffItems stuff, bool open)
    {
        curStuff    = stuff;
        m_Open      = open;
        
        gameObject.name = "KoreanSpineUI";

        // Only these three stuffs have fixed positions; any other keeps the prefab's position.
        switch (stuff)
        {
            case StuffItems.S_10009:
                gameObject.transform.position = new Vector3(-376f, -213.6f, -150);
                break;

            case StuffItems.S_10024:
                gameObject.transform.position = new Vector3(-755f, -241f, -100);
                break;

            case StuffItems.S_10026:
                gameObject.transform.position = new Vector3(-648f, -99f, -90);
                break;
        }

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        int lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());

        // This Complete handler is what moves END back to WAIT.
        m_Ani.state.Complete += CompleteKoreanSpineUIMotion;

        // A level of zero or below falls back to skin 1; level 3 selects skin 3.
        if (lv <= 0)
            m_Ani.skeleton.SetSkin("1");
        else
            m_Ani.skeleton.SetSkin(lv.ToString());
        
        if (m_Open)
            SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION.WAIT);
        else
            SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION.ROCK);

        MyAssetBundle.ChangeShader(gameObject);
    }

    private void SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION motion)
    {
        // Resetting the pose and clearing track 0 keeps bones keyed by the previous animation from
        // carrying over.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case KOREAN_SPINE_UI_MOTION.ROCK:
                m_Ani.state.SetAnimation(0, "0_lock", true);
                break;

            case KOREAN_SPINE_UI_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "1_wait", true);
                break;

            case KOREAN_SPINE_UI_MOTION.PLAY:
                m_Ani.state.SetAnimation(0, "2_play", false);
                break;

            case KOREAN_SPINE_UI_MOTION.END:
                m_Ani.state.SetAnimation(0, "3_end", true);
                break;
        }
    }

    private void CompleteKoreanSpineUIMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // END loops, but its first completion switches to WAIT; PLAY does not loop and is left
        // until the stuff callback sets END.
        switch (m_CurMotion)
        {
            case KOREAN_SPINE_UI_MOTION.END:
                SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION.WAIT);
                break;
        }
    }

    public void ClickKoreanSpineUI()
    {
        // A locked UI ignores clicks.
        if (m_Open)
        {
            SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION.PLAY);
            GameObject newObj = ThemeManager.Instance.m_KoreanShop.CreateStuffFromKoreanSpineUI(curStuff);

            MyCallBack call = newObj.AddComponent<MyCallBack>();
            call.SetCallBack(ReturnKoreanSpineUI);
        }
    }

    /// <summary>
    /// Any message from the stuff's callback ends the play; str is not checked.
    /// </summary>
    private void ReturnKoreanSpineUI(string str)
    {
        SetKoreanSpineUIMotion(KOREAN_SPINE_UI_MOTION.END);
    }
}
