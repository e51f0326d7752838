/*
 * Drives a soup pot's Spine animation through on, off, drop and closed motions. Clicking an open
 * pot asks the ramen shop to create stuff from this soup and attaches a callback to it. Any call
 * to that callback plays the drop animation, which returns to on when it finishes. A pot
 * initialised as closed ignores clicks.
 */
using UnityEngine;

public class Soup : MonoBehaviour {

    Spine.Unity.SkeletonAnimation m_Ani;
    enum SOUP_MOTION
    {
        NONE = 0,
        ON,
        OFF,
        DROP,
        CLOSE
    }
    SOUP_MOTION m_CurMotion = SOUP_MOTION.NONE;

    private StuffItems curStuff;
    private bool m_Open;


    /// <summary>
    /// Only S_9001 and S_9002 have positions here; any other stuff leaves the prefab's position
    /// unchanged.
    /// </summary>
    public void InitSoup(StuffItems stuff, bool open)
    {
        curStuff = stuff;
        m_Open = open;
        gameObject.name = "Soup";
        switch (stuff)
        {
            case StuffItems.S_9001:
                gameObject.transform.position = new Vector3(-206f, -443f, -165f);

                break;

            case StuffItems.S_9002:
                gameObject.transform.position = new Vector3(270f, -443f, -165f);
                break;
        }

        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        int lv = ModelManager.Instance.GetItemData().GetPriceLv(curStuff.ToString());

        m_Ani.state.Complete += CompleteSoupMotion;

        // The skin follows the price level; a level of 0 or below falls back to "lv1", and level 3
        // gives "lv3".
        if (lv <= 0)
        {
            m_Ani.skeleton.SetSkin("lv1");
        }
        else
        {
            m_Ani.skeleton.SetSkin("lv"+lv);
        }

        if (m_Open)
        {
            SetSoupMotion(SOUP_MOTION.ON);
        }
        else
        {
            SetSoupMotion(SOUP_MOTION.CLOSE);
        }

        MyAssetBundle.ChangeShader(gameObject);
    }

    /// <summary>
    /// Resets the pose and track 0 before playing; NONE has no case and leaves the track empty.
    /// </summary>
    private void SetSoupMotion(SOUP_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case SOUP_MOTION.ON:
                m_Ani.state.SetAnimation(0, "1_on", true);
                break;
            case SOUP_MOTION.OFF:
                m_Ani.state.SetAnimation(0, "2_off", true);
                break;
            case SOUP_MOTION.DROP:
                m_Ani.state.SetAnimation(0, "3_drop", false);
                break;
            case SOUP_MOTION.CLOSE:
                m_Ani.state.SetAnimation(0, "4_closed", true);
                break;

        }
    }

    /// <summary>
    /// DROP is the only one-shot motion, and its completion returns the pot to ON.
    /// </summary>
    private void CompleteSoupMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case SOUP_MOTION.DROP:
                SetSoupMotion(SOUP_MOTION.ON);
                break;

        }
    }
    

    /// <summary>
    /// The spawned object carries a MyCallBack pointing at ReturnSoup, so the pot reacts when that
    /// object reports back.
    /// </summary>
    public void ClickSoup()
    {
        if (m_Open)
        {
            SetSoupMotion(SOUP_MOTION.OFF);
            GameObject soup = ThemeManager.Instance.m_RamenShop.CreateStuffFromSoup(curStuff);
            MyCallBack callback = soup.AddComponent<MyCallBack>();
            callback.SetCallBack(ReturnSoup);
            Sound.Play(SND.RAMEN_STCOK_2_SND, false, false);
        }
    }

    /// <summary>
    /// The string is not checked, so every callback from the spawned object, including "catch",
    /// plays the drop animation.
    /// </summary>
    private void ReturnSoup(string str)
    {
       
        SetSoupMotion(SOUP_MOTION.DROP);
    }
}
