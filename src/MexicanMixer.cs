/*
 * Runs one mixer standing in one of three slots as a repeating cycle. WAIT plays a one-shot idle
 * animation and rebuilds the machine with its single fixed input. When that animation completes,
 * Spine's Complete event switches to PLAY. During PLAY, Update accumulates frame time until the
 * machine's operation time is reached, then a bowl is spawned as a child and the mixer sits in
 * COMPLETE. It stays there until the bowl reports "success", which restarts WAIT. While paused or
 * after game over, Update skips the timer.
 */
using UnityEngine;
using Spine;
using Spine.Unity;
using SMS.Game;

/// <summary>
/// タコスミキサークラス
/// </summary>
public class MexicanMixer : MonoBehaviour {

    int m_SlotID;                               // 自分の場所
    SkeletonAnimation m_Ani;                    // ミキサーのアニメーション
    MEXICAN_MIXER_MOTION m_CurMotion;           // 現在のミキサーのモーション
    /// <summary>
    /// Indexed by slot ID, so the slot must be 0, 1 or 2; any other value throws in
    /// InitMexicanMixer.
    /// </summary>
    Vector3[] m_MixerPos = new Vector3[] {      // ミキサーが設置されている位置
      new Vector3(-553f, -160f, -160f ),
      new Vector3(-653f, -160f, -150f ),
      new Vector3(-753f, -160f, -140f ),
  };


    MachineInfo m_MachineInfo;                  // 機械の情報
    StuffInfo m_InputStuff;                     // 入力用スタッフ情報
    GameObject m_GoodsPrefab;                   // 商品作成プレハブ


    /// <summary>
    /// Holds the byte array from MemEnc.SetInt rather than the number itself, so all reads and
    /// writes go through the m_MakeTime and m_Time properties.
    /// </summary>
    byte[] _maketime;
    int m_MakeTime {
        get { return MemEnc.GetInt( _maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }
    byte[] _time;
    float m_Time {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }


    /// <summary>
    /// 更新
    /// </summary>
    void Update() {

        // ポーズ中かゲームオーバー
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) {
            return;
        }

        // タイマーチェック
        CheckMexicanMixerTimer();

    }


    /// <summary>
    /// タイマーのチェック
    /// </summary>
    void CheckMexicanMixerTimer() {
        if (m_CurMotion == MEXICAN_MIXER_MOTION.PLAY) {
            // Frame time is summed; with an operation time of 5 at 60 fps, about 300 frames pass
            // before a bowl is made.
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime) {
                // Any overshoot past the make time is dropped, so the next PLAY starts counting
                // from zero.
                m_Time = 0f;

                // 商品生成
                CreateBowl(m_MachineInfo.Output[0]);

                // COMPLETE only loops the idle animation; CompleteMexicanMixerMotion ignores it,
                // so nothing more is made until DeleteBowl receives "success".
                SetMexicanMixerMotion(MEXICAN_MIXER_MOTION.COMPLETE);
            }
        }
    }


    /// <summary>
    /// タコスミキサーの初期化
    /// </summary>
    /// <param name="info">機械情報</param>
    /// <param name="slot">スロット位置</param>
    public void InitMexicanMixer(MachineInfo info, int slot) {


        // 情報のセット
        m_MachineInfo = info;

        // スロット位置のセット
        m_SlotID = slot;

        name = info.ID.ToString();


        // 表示位置の調整
        gameObject.transform.position = m_MixerPos[m_SlotID];


        // The input is fixed to S_8018 and is re-added on every WAIT.
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_8018);


        // アニメーションの取得
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // This handler is what moves WAIT on to PLAY; without the subscription the mixer would
        // stay in WAIT forever.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(CompleteMexicanMixerMotion);

        // 作成時間のセット
        m_MakeTime = info.OperationTime;


        // スキンのセット
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());


        // 初期表示モーションのセット
        SetMexicanMixerMotion(MEXICAN_MIXER_MOTION.WAIT);

        MyAssetBundle.ChangeShader(gameObject);




        // Loaded once here and cloned for every bowl, so it must exist before the first PLAY
        // finishes.
        m_GoodsPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "B_8005");
    }


    /// <summary>
    /// モーションのセット
    /// </summary>
    /// <param name="motion">モーション</param>
    void SetMexicanMixerMotion(MEXICAN_MIXER_MOTION motion) {

        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        switch (m_CurMotion) {
            case MEXICAN_MIXER_MOTION.WAIT:
                // WAIT resets the timer and restores normal speed after PLAY doubled it.
                m_Time = 0f;

                m_Ani.timeScale = 1f;

                // Clear, AddStuff and Making rebuild the machine each cycle before
                // CheckMexicanMixerTimer reads Output[0].
                m_MachineInfo.Clear();
                int maketime = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out maketime);
                // Non-looping, so Complete fires once and advances to PLAY.
                m_Ani.state.SetAnimation(0, "0_wait", false);
                break;

            case MEXICAN_MIXER_MOTION.PLAY:
                Sound.Play(SND.TACO_MIXER_SND, false, false);
                // The play animation name is built from the price level of S_8018; for example,
                // level 2 selects "1_play2".
                int lv = ModelManager.Instance.GetItemData().GetPriceLv("S_8018");

                // Only the visuals run at double speed; the make timer uses Time.deltaTime and is
                // unaffected.
                m_Ani.timeScale = 2f;
                m_Ani.state.SetAnimation(0, "1_play" + lv, true);
                break;

            case MEXICAN_MIXER_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "0_wait", true);
                break;

        }
    }


    /// <summary>
    /// モーション終了
    /// </summary>
    /// <param name="state">ステート</param>
    /// <param name="trackIndex">トラックインデックス</param>
    /// <param name="loopcnt">ループ回数</param>
    void CompleteMexicanMixerMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {

        // Only WAIT's completion advances the cycle; completions of the looping PLAY and COMPLETE
        // animations are ignored.
        switch (m_CurMotion) {
            case MEXICAN_MIXER_MOTION.WAIT:
                SetMexicanMixerMotion(MEXICAN_MIXER_MOTION.PLAY);
                break;

        }
    }


    /// <summary>
    /// 商品作成
    /// </summary>
    /// <param name="stuff">出力スタッフ情報</param>
    void CreateBowl(StuffInfo stuff) {

        GameObject bobj = Object.Instantiate(m_GoodsPrefab) as GameObject;
        MyAssetBundle.ChangeShader(bobj);

        bobj.transform.parent = gameObject.transform;

        // Parented first, so the bowl sits at a fixed offset from the mixer; its resulting world
        // position is then passed to InitBowl.
        bobj.transform.localPosition = new Vector3(-30f, -48f, -1f);

        Bowl bowl = bobj.AddComponent<Bowl>();
        bowl.InitBowl("B_8005", TABLE_TYPE.NONE, 0, bobj.transform.position, new Vector3(1f, 1f, 1f), GoodsType.Combine);
        bowl.AddStuff(stuff);

        // The shop object receives the bowl through SendMessage on "AddBowlList".
        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

        MyCallBack callback = bobj.AddComponent<MyCallBack>();
        callback.SetCallBack(DeleteBowl);

    }


    /// <summary>
    /// 商品削除呼び出し
    /// </summary>
    /// <param name="str">メッセージ</param>
    void DeleteBowl(string str) {

        // Any other message leaves the mixer in COMPLETE.
        if (str.Equals("success")) {
            SetMexicanMixerMotion(MEXICAN_MIXER_MOTION.WAIT);
        }
    }


    /// <summary>
    /// ミキサーのモーション
    /// </summary>
    enum MEXICAN_MIXER_MOTION {
        NONE = 0,
        WAIT = 1,
        PLAY = 2,
        COMPLETE = 3,
    }

}
