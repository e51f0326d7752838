/*
 * Drives one guest character on the world map: it is placed on a start tile and, each time an
 * animation finishes, picks the next one at random, sometimes walking to another tile. A tap on
 * the character or its quest icon opens the quest popup for its guest id. InitWorldChar must run
 * first, because it sets the id, the tile and the animation component, and it subscribes
 * EndWorldCharMotion to completion events. A quest icon child exists only when the guest has a
 * quest, and its animation replays itself.
 */
using UnityEngine;

public class WorldChar : MonoBehaviour {

    /// <summary>
    /// Duration in seconds of each tile-to-tile tween given to iTween, not a distance per second.
    /// </summary>
    const int MOVE_SPEED = 2;

    GuestItems m_ID = 0;
    int m_TileID = 0;
    WORLD_CHAR_MOTION m_CurMotion;
    Spine.Unity.SkeletonAnimation m_Ani = null;

    GameObject m_IconObj = null;
    QUEST_ICON_MOTION m_CurIconMotion;               // 현재 퀘스트 아이콘 모션
    Spine.Unity.SkeletonAnimation m_IconAni = null;

    GuestQuestStatus m_Status = GuestQuestStatus.NoQuest;

    Vector3 m_ClickPos = Vector3.zero;
    bool m_bClickChar = false;          // true : 캐릭터 클릭한 경우 true, 퀘스트 팝업이 켜짐

    int m_MoveCnt = 0;                  // move 모션 3번당 이벤트 발생

    // Update is called once per frame
    void Update()
    {
        // A press over the UI camera is ignored, so UI clicks don't fall through to the character.
        if(UICamera.Raycast(Input.mousePosition))
        {
            return;
        }
        if(!WorldManager.Instance.m_bEnableClick)
        {
            return;
        }

        if(PopupUIManager.Instance.IsShowPopup())
        {
            return;
        }

        if(Input.GetMouseButtonDown(0))
        {
            // The press position is remembered so the release can tell a tap from a drag.
            m_ClickPos  = Camera.main.WorldToScreenPoint(Input.mousePosition);
        }
        if (Input.GetMouseButtonUp(0))
        {
            Vector3 nowPos = Camera.main.WorldToScreenPoint(Input.mousePosition);
            Vector3 mouseWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero direction makes the cast test only the point under the cursor.
            RaycastHit2D hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero);
            if (hit.collider != null)
            {
                if (gameObject == hit.collider.gameObject || m_IconObj == hit.collider.gameObject)
                {
                    float dist = Vector3.Distance(m_ClickPos, nowPos);
                    // Only a release within 20 units of the press counts as a tap; longer drags
                    // are ignored.
                    if (dist <= 20.0f)
                    {
                        ClickWorldChar();
                    }
                }
            }
        }
    }

    // 월드 캐릭터 지워주자.
    public void DeleteChar()
    {
        Destroy(m_IconObj);
        Destroy(gameObject);
    }

    // 클릭된 월드 캐릭터
    void ClickWorldChar()
    {
        // Blocks reopening the popup while the one-second cooldown scheduled below is running.
        if(m_bClickChar)
        {
            return;
        }
        GuestQuestStruct questStruct = ModelManager.Instance.GetGuestQuestManager().GetQuestStruct(m_ID);
        // With no quest data there is nothing to show, and the cooldown is not started.
        if(questStruct == null)
        {
            return;
        }
        m_bClickChar = true;
        QuestPopupManager.Instance.InitQuestManager(questStruct);
        // Invoke finds the method by its name string, so renaming EnableClickChar would stop the
        // cooldown from ever clearing.
        Invoke("EnableClickChar", 1.0f);
    }

    void EnableClickChar()
    {
        m_bClickChar = false;
    }

    // 월드 맵 켜진 직후 초기 부분
    public void InitWorldChar(GuestItems id, GuestQuestStatus status)
    {
        m_ID = id;
        m_Status = status;

        m_bClickChar = false;

        m_TileID = WorldObjectManager.Instance.GetStartTile();
        gameObject.transform.position = WorldObjectManager.Instance.GetWorldPos(m_TileID);
        m_Ani = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();

        // Every finished animation calls EndWorldCharMotion, which chains the next one; without
        // this subscription the character would stop after its first idle.
        m_Ani.state.Complete += EndWorldCharMotion;

        SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);

        if (m_Status != GuestQuestStatus.NoQuest)
        {
            CreateQuestIcon();
        }
    }

    // 퀘스트 아이콘 생성 
    void CreateQuestIcon()
    {
        GameObject tmpObj = Resources.Load("Prefabs/WorldObject/QuestIcon") as GameObject;
        m_IconObj = Instantiate(tmpObj);
        m_IconObj.transform.parent = gameObject.transform;
        // Local offset above the character; as a child, the icon follows the tween.
        m_IconObj.transform.localPosition = new Vector3(0f, 535f, -1f);
        m_IconAni = m_IconObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        m_IconAni.state.Complete += EndQuestIconMotion;
        // For any other status the icon is created but no animation is started.
        if (m_Status == GuestQuestStatus.NotEnought)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
        }
        else if (m_Status == GuestQuestStatus.Complete)
        {
            SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
        }
    }

    public void SetQuestIconMotion(QUEST_ICON_MOTION motion)
    {
        // Resetting to the setup pose keeps bones keyed by the previous animation from carrying
        // over.
        m_IconAni.skeleton.SetToSetupPose();
        m_CurIconMotion = motion;
        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE:
                m_IconAni.state.SetAnimation(0, "good", false);
                break;
            case QUEST_ICON_MOTION.PROCEEDING:
                m_IconAni.state.SetAnimation(0, "wait", false);
                break;
        }
    }

    // 퀘스트 아이콘 이벤트
    void EndQuestIconMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Icon animations play without looping, so restarting the same motion on completion makes
        // them repeat.
        switch (m_CurIconMotion)
        {
            case QUEST_ICON_MOTION.COMPLETE:
                SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
                break;
            case QUEST_ICON_MOTION.PROCEEDING:
                SetQuestIconMotion(QUEST_ICON_MOTION.PROCEEDING);
                break;
        }
    }

    // 퀘스트 아이콘 지우기
    void DeleteQuestIcon()
    {
        Destroy(m_IconObj);
    }

    // 월드에 등장하는 캐릭터의 모션 설정
    void SetWorldCharMotion(WORLD_CHAR_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case WORLD_CHAR_MOTION.GOOD:
                m_Ani.state.SetAnimation(0, "good", false);
                break;
            case WORLD_CHAR_MOTION.HAPPY:
                m_Ani.state.SetAnimation(0, "happy", false);
                break;
            case WORLD_CHAR_MOTION.MOVE:
                // GetMoveTile returns -1 when there is nowhere to go, and the character then falls
                // back to WAIT_0.
                int nextTileID = WorldObjectManager.Instance.GetMoveTile(m_TileID, gameObject.transform.position);
                if (nextTileID != -1)
                {
                    m_TileID = nextTileID;
                    Vector3 nextPos = WorldObjectManager.Instance.GetWorldPos(m_TileID);
                    Move(gameObject.transform.position, nextPos);
                    // This animation loops, so its Complete event fires once per cycle and is
                    // counted in EndWorldCharMotion.
                    m_Ani.state.SetAnimation(0, "move", true);
                }
                else
                {
                    SetWorldCharMotion(WORLD_CHAR_MOTION.WAIT_0);
                }
                break;
            case WORLD_CHAR_MOTION.WAIT_0:
                m_Ani.state.SetAnimation(0, "wait_0", false);
                break;
            case WORLD_CHAR_MOTION.WAIT_1:
                m_Ani.state.SetAnimation(0, "wait_1", false);
                break;
            case WORLD_CHAR_MOTION.WAIT_2:
                m_Ani.state.SetAnimation(0, "wait_2", false);
                break;
        }
    }

    // 월드에서 등장한 캐릭터의 모션 종료 
    void EndWorldCharMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // While moving, completions only advance the counter: counts 1 and 2 return, and the third
        // calls DoneMove.
        if(m_CurMotion == WORLD_CHAR_MOTION.MOVE)
        {
            ++m_MoveCnt;
            if(m_MoveCnt >= 3)
            {
                DoneMove();
            }
            return;
        }

        // Range on ints excludes its upper bound, so rand is 0 to 99, and 0 to 29 gives a 30%
        // chance to move.
        int rand = UnityEngine.Random.Range(0, 100);
        if (rand < 30)                  // 30% 확률로 이동
        {
            SetWorldCharMotion(WORLD_CHAR_MOTION.MOVE);
        }
        else                            // 선택
        {
            // Both picks exclude their upper bound, giving 1 or 2 for a completed quest and 3 to 6
            // otherwise, each cast straight to the motion enum.
            if(m_Status == GuestQuestStatus.Complete)
            {
                rand = UnityEngine.Random.Range(1, 3);                  // good, happy 
            }
            else
            {
                rand = UnityEngine.Random.Range(3, 7);                  // wait
            }
            SetWorldCharMotion((WORLD_CHAR_MOTION)rand);
        }
    }

    public void Move(Vector3 curPos, Vector3 nextPos)
    {
        // Moving right, or not moving sideways, turns the character 180 degrees about Y; moving
        // left restores zero rotation.
        if(curPos.x <= nextPos.x)
        {
            gameObject.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        }
        else if(curPos.x > nextPos.x)
        {
            gameObject.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        }
        if(m_IconObj != null)
        {
            m_IconObj.transform.localRotation = gameObject.transform.localRotation;
        }
        // After MOVE_SPEED seconds at constant speed, iTween calls DoneMove by name on this
        // object.
        iTween.MoveTo(gameObject, iTween.Hash("x", nextPos.x, "y", nextPos.y, "z", nextPos.z, "time", MOVE_SPEED,
            "easetype", "linear", "oncomplete", "DoneMove", "oncompletetarget", gameObject));
    }

    // 캐릭터 이동 완료
    void DoneMove()
    {
        // DoneMove is reached from the tween finishing or from the third move-loop completion; it
        // picks 1 or 2 for a completed quest and otherwise 4 to 6, which is one value narrower
        // than the idle pick in EndWorldCharMotion.
        int rand = 0;
        if (m_Status == GuestQuestStatus.Complete)
        {
            rand = UnityEngine.Random.Range(1, 3);                  // good, happy 
        }
        else
        {
            rand = UnityEngine.Random.Range(4, 7);                  // wait 
        }
        SetWorldCharMotion((WORLD_CHAR_MOTION)rand);        
        // Clearing the counter gives the next walk a fresh count of three.
        m_MoveCnt = 0;
    }
}
