/*
 * Shows a referee Spine animation during a ranking stage and counts misses against the stage's
 * allowed number. Init must run first: it resets state, loads the referee prefab variant matching
 * the allowed misses, subscribes to the animation's Complete event and plays the start motion.
 * SetRefereeMotion picks and plays an animation. EndRefereeMotion, run when an animation finishes,
 * returns to the wait loop or, after the last allowed miss, ends play through GameManager and
 * spawns a game-over effect. Access goes through a lazily found or created singleton that
 * OnDestroy clears.
 */
using UnityEngine;

public class Referee : MonoBehaviour
{
    /// <summary>
    /// Held as a byte array from MemEnc.SetInt, and converted back through MemEnc.GetInt on every
    /// read.
    /// </summary>
    private byte[] _maxMiss;
    public int m_MaxMiss
    {
        get { return MemEnc.GetInt(_maxMiss); }
        set { _maxMiss = MemEnc.SetInt(value); }
    }

    private byte[] _misscount;
    public int m_MissCount
    {
        get { return MemEnc.GetInt(_misscount); }
        set { _misscount = MemEnc.SetInt(value); }
    }
    
    static Referee _instance = null;
    public static Referee Instance // property
    {
        get
        {
            // An existing Referee in the scene is reused; a new GameObject is created only when
            // none is found.
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(Referee)) as Referee; 

                if (_instance == null)
                {
                    GameObject container = new GameObject("Referee");
                    _instance = container.AddComponent(typeof(Referee)) as Referee;
                }
            }  

            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
        m_Obj = null;
    }

    Spine.Unity.SkeletonAnimation m_Ani;
    REFEREE_MOTION m_CurMotion;
    GameObject m_Obj;
    bool m_GameOver;

    void Start () {
	
	}
	
	void Update () {
	
	}

    public void Init()
    {
        m_GameOver = false;
        m_MissCount = 0;

        // AcceptMiss sets both the limit and the prefab name, e.g. 3 loads "referee_3" from the
        // "ranking" bundle.
        m_MaxMiss = RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss;
        m_Obj = Instantiate(MyAssetBundle.LoadPrefab("ranking", "referee_" + m_MaxMiss)) as GameObject;
        MyAssetBundle.ChangeShader(m_Obj);
        m_Obj.transform.localScale = new Vector3(0.8f , 0.8f, 1.0f);
        m_Obj.transform.position = new Vector3(0 , 100, 0.0f);

        m_Ani = m_Obj.GetComponent<Spine.Unity.SkeletonAnimation>();
        // EndRefereeMotion runs whenever an animation on this state completes, which drives the
        // motion chain.
        m_Ani.state.Complete += EndRefereeMotion;

        SetRefereeMotion(REFEREE_MOTION.START , -1);
    }

    void SetMissCount()
    {
        // With AcceptMiss 0, misses are never counted, so they can never set game over.
        if(RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss == 0)
        {
            return;
        }

        m_MissCount++;
        // The count is clamped at the limit, e.g. limit 3: the third miss sets game over and the
        // count stays 3.
        if(m_MissCount >= RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss)
        {
            m_GameOver = true; 
            m_MissCount = RankingEvent.Instance.GetCurrentRankingStage().AcceptMiss;
        }
    }

    /// <summary>
    /// Gives at least 1, so animation names before any miss use suffix 1, e.g. "2_wait1".
    /// </summary>
    int CurMissMotionCnt()
    {
        if(m_MissCount <= 0)
        {
            return 1;
        }
        return m_MissCount;
    }

    public void SetRefereeMotion(REFEREE_MOTION motion , int chair_id)
    {
        // After game over every request is ignored, so the final miss animation plays out
        // undisturbed.
        if (m_GameOver)
        {
            return;
        }
        // A GOOD request is dropped while MISS is current, so the miss animation is not cut short.
        if(m_CurMotion == REFEREE_MOTION.MISS && motion == REFEREE_MOTION.GOOD)
        {
            return;
        }

        if (motion == REFEREE_MOTION.MISS)
        {
            // Counting before the name is built makes the name use the new count: a second miss
            // with an even chair id plays "3_miss_left2".
            SetMissCount();
        }

        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;

        string miss_cnt = string.Empty;
        // In C#, -1 % 2 is -1, so the -1 passed for START and WAIT also selects "right", though
        // those motions don't use the side.
        if(chair_id % 2 != 0)
        {
            miss_cnt = string.Format("right{0}", CurMissMotionCnt()); 
        }
        else 
        {
            miss_cnt = string.Format("left{0}", CurMissMotionCnt()); 
        }

        switch (m_CurMotion)
        {
            case REFEREE_MOTION.START:
                m_Ani.state.SetAnimation(0, "1_start", false);
                break;
            case REFEREE_MOTION.WAIT:
                m_Ani.state.SetAnimation(0, "2_wait" + CurMissMotionCnt(), true);
                break;
            case REFEREE_MOTION.GOOD:
                m_Ani.state.SetAnimation(0, "3_good_" + miss_cnt, false);
                break;
            case REFEREE_MOTION.MISS:
                // The count has already been raised, so 1 means this is the first miss.
                if(m_MissCount == 1)
                {
                    Sound.Play(SND.MISS_GUEST_1_SND , false , true);
                }
                else 
                {
                    Sound.Play(SND.MISS_GUEST_2_SND , false, true);
                }
                m_Ani.state.SetAnimation(0, "3_miss_" + miss_cnt, false);
                break;
        }
    }

    void EndRefereeMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // WAIT loops and has no case here, so its completions change nothing.
        switch (m_CurMotion)
        {
            case REFEREE_MOTION.START:
                SetRefereeMotion(REFEREE_MOTION.WAIT , -1);
                break;
            case REFEREE_MOTION.MISS:
                // No further motion follows, since SetRefereeMotion refuses every request once
                // game over is set.
                if(m_GameOver)
                {
                    GameManager.Instance.ZeroTimeBonus();
                    GameManager.Instance.m_bTimeOver = true;
                    GameManager.Instance.m_GameUI.DeleteWarning();

                    GameObject _GameOverEffect = Instantiate(Resources.Load("Prefabs/Effect/RankingGameOver")) as GameObject;
                    GameOverEffect gameOverEffect = _GameOverEffect.AddComponent<GameOverEffect>();
                    gameOverEffect.InitGameOverEffect(GAME_OVER_EFFECT.MISS_SERVICE);
                }
                else
                {
                    SetRefereeMotion(REFEREE_MOTION.WAIT, -1);
                }
                break;
            case REFEREE_MOTION.GOOD:
                SetRefereeMotion(REFEREE_MOTION.WAIT, -1);
                break;
        }
    }
}
