/*
 * A tappable world object that plays a randomly chosen Spine animation, one pass at a time, and
 * reacts to a tap by chaining two server requests. InitBirthDayObj must run first, because it
 * fetches the SkeletonAnimation and subscribes to its Complete event. Each Complete starts a new
 * random WAIT pass. A short tap moves to TOUCH, which sends the anniversary video request. Its
 * reply opens a video URL and, on success, sends the social request. That reply loads the mail
 * list and shows a reward notice one second later.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using SimpleJSON;

public class BirthDayObj : MonoBehaviour
{
    private Vector3 m_ClickPos;

    private BIRTHDAYOBJ_MOTION m_CurMotion;

    private SkeletonAnimation m_Ani;

    /// <summary>
    /// First-world positions, indexed by id - 1, so ids 1 to 4 are valid.
    /// </summary>
    private Vector3[] m_World_1 = {new Vector3(1762.0f, -661.0f, -100.0f),
                                        new Vector3(254.0f, -751.0f, -200.0f),
                                        new Vector3(771.0f, 320.0f, -1.0f),
                                        new Vector3(1942.0f, 1069.0f, -1.0f)};

    /// <summary>
    /// Second-world positions exist only for ids 1 and 2.
    /// </summary>
    private Vector3[] m_World_2 = {new Vector3(1762.0f, -661.0f, -140.0f),
                                        new Vector3(507.0f, -790.0f, -140.0f)};

    private enum BIRTHDAYOBJ_MOTION
    {
        NONE = 0,
        WAIT = 1,
        TOUCH,
    };

    void Update()
    {
        // Presses that UICamera's raycast reports as hitting UI are ignored, so UI taps do not
        // reach this object.
        if (UICamera.Raycast(Input.mousePosition)) return;

        if (!WorldManager.Instance.m_bEnableClick) return;
        
        if (PopupUIManager.Instance.IsShowPopup()) return;

        if (Input.GetMouseButtonDown(0))
        {
            m_ClickPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 vEndPos = Camera.main.WorldToScreenPoint(Input.mousePosition);

            Vector3 wp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector2 touchPos = new Vector2(wp.x, wp.y);
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);
            // A zero direction makes Physics2D.Raycast return the collider under the release
            // point; only this object's own collider counts.
            if (hit.collider != null && (this.gameObject == hit.collider.gameObject))
            {
                // Press and release go through the same conversion, so their distance tells a tap
                // from a drag; more than 20 units apart counts as a drag and is ignored.
                float dis = Vector3.Distance(m_ClickPos, vEndPos);
                if (dis <= 20)
                {
                    ClickBirthDay();
                }
            }
        }
    }

    public void InitBirthDayObj(int id)
    {
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // Without this handler no new animation would start after the first one ends.
        m_Ani.state.Complete += EndBirthDayObjMotion;

        if (GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
        {
            m_Ani.skeleton.SetSkin("1world");
            gameObject.transform.localPosition = m_World_1[id-1];
        }
        else if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
        {
            // For ids above 2 the method returns before the skin, the position or the first
            // animation are set.
            if (id > 2) return;

            m_Ani.skeleton.SetSkin("2world");
            gameObject.transform.localPosition = m_World_2[id - 1];
        }

        SetBirthDayObjMotion(BIRTHDAYOBJ_MOTION.WAIT);
    }

    void SetBirthDayObjMotion(BIRTHDAYOBJ_MOTION motion)
    {
        m_CurMotion = motion;

        switch (m_CurMotion)
        {
            case BIRTHDAYOBJ_MOTION.WAIT:

                // The int overload excludes the upper bound, so nIndex is 1, 2 or 3, which selects
                // "1_loop", "2_loop" or "3_loop".
                int nIndex = Random.Range(1, 4);
                m_Ani.state.ClearTrack(0);
                // Clearing the track and resetting to the setup pose stops the previous
                // animation's bone poses from carrying into the new one.
                m_Ani.skeleton.SetToSetupPose();
                // Looping is off, so Complete fires after one pass and EndBirthDayObjMotion picks
                // the next random animation.
                m_Ani.state.SetAnimation(0, nIndex + "_loop", false);

                break;

            case BIRTHDAYOBJ_MOTION.TOUCH:

                SendBirthDayPacket();
                break;
        }
    }

    void EndBirthDayObjMotion(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        SetBirthDayObjMotion(BIRTHDAYOBJ_MOTION.WAIT);
    }

    void ClickBirthDay()
    {
        if (UITutorialManager.Instance.m_IsTutorial) return;

        SetBirthDayObjMotion(BIRTHDAYOBJ_MOTION.TOUCH);
    }

    void SendBirthDayPacket()
    {
        GameObject pack = new GameObject("Request");
        // The request is a component on a new GameObject; DoneFun receives the reply once
        // VirtualServer handles it.
        Request request = pack.AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString("2nd_anniversary", "vod_name");
        request.DoneFun = new DoneFunc(RecvBirthDayPacket);
        request.m_nCmd = Cmds.ANNIVERSARY_VOD;
        VirtualServer.Instance.PushPacket(request);
    }

    void RecvBirthDayPacket(JSONNode response, Errors error)
    {
        // The URL opens whatever error the reply carries; only the follow-up reward request
        // depends on success.
        if (Network.Instance.CheckCountryChina()) 
        {
            Application.OpenURL(JsonParse.Instance.m_YoukuUrl);
        }
        else
        {
            Application.OpenURL(JsonParse.Instance.m_TubeUrl);
        }

        if (error == Errors.None)
        {
            SendSocialPacket();
        }
    }

    // 보상받기.
    public void SendSocialPacket()
    {
        ModelManager model = ModelManager.Instance;

        GameObject pack = new GameObject("Request");
        Request request = pack.AddComponent<Request>();
        request.JsonInsertString(model.GetSessionKey(), "session_key");
        request.JsonInsertString(FacebookSDKManager.Instance.FacebookID, "social_id");
        request.DoneFun = new DoneFunc(RecvSocialPacket);
        request.m_nCmd = Cmds.SOCIAL;
        VirtualServer.Instance.PushPacket(request);
    }

    private void RecvSocialPacket(JSONNode response, Errors error)
    {
        if (Errors.None != error)
            return;

        // The mail manager is rebuilt from the gift's post_list in the reply.
        OperaterMailManager.Instance.Init(response["gift"]["post_list"] as JSONArray);

        // The new-mail check runs only in a world scene, and only when the menu instance already
        // exists.
        if (Extern.m_CurScene == SCENE.FIRST_WORLD || Extern.m_CurScene == SCENE.SECOND_WORLD)
        {
            if (WorldMenuUI.IsCreatedInstance())
            {
                WorldMenuUI.Instance.CheckNewMail();
            }
        }

        // Invoke finds the method by its name string, so renaming ShowPostMsg requires changing
        // this string as well.
        Invoke("ShowPostMsg", 1.0f);
    }

    void ShowPostMsg()
    {
GameExtern.OkBox(Extern.GetMsg("CME_REWARD_MENT"), null);
    }
}
