/*
 * Runs one tandoor oven slot that accepts a dragged raw stuff, cooks it and then starts burning
 * it. Trigger callbacks detect a drop that the machine accepts and report it to GameManager.
 * Collision then asks the machine to make the item, keeps the resulting time as the burn limit,
 * and spawns a stuff object inside the oven. From there, Spine's Complete event chains START, PLAY
 * and DANGER_START into DANGER, and the stuff is turned into its cooked output at the end of PLAY.
 * During the danger motions, Update counts time and, once past the burn limit, switches to the
 * fail motions and the machine's waste item. The spawned stuff reports back through Moving:
 * "catch" freezes the oven, while "success" empties the slot and returns it to WAIT.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using SMS.Game;

/// <summary>
/// タンドリーのスロットクラス
/// </summary>
public class TandooriSlot : MonoBehaviour {

    SkeletonAnimation m_Ani;            // タンドリーのアニメーション
    TANDOORI_MOTION m_CurMotion;        // 現在のタンドリーのモーション
    /// <summary>
    /// Filled in CreateTandooriStuff and cleared on "success"; SetTandooriMotion, Pause and Resume
    /// drive these animations together with the oven's.
    /// </summary>
    List<SkeletonAnimation> m_TandooriStuffAni = new List<SkeletonAnimation>(); // タンドリーに入っているスタッフのアニメーションリスト
    GameObject m_CatchImg;              // 救出画像
    GameObject m_BurnImg;               // 火事画像
    int m_SlotID;                       // 自分のスロットID
    public GameObject m_ProductObj;     // 選択したスタッフオブジェクト

    /// <summary>
    /// The timers and time scales below hold byte arrays from MemEnc, so code must go through the
    /// properties, never the raw arrays.
    /// </summary>
    byte[] _maketime;
    int m_MakeTime {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }
    byte[] _time;
    float m_Time {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }



    MachineInfo m_MachineInfo;          // 機械情報

    byte[] _burnime;
    int m_BurnTime {
        get { return MemEnc.GetInt(_burnime); }
        set { _burnime = MemEnc.SetInt(value); }
    }


    byte[] _timescale;
    float m_TimeScale {
        get { return MemEnc.GetFloat(_timescale); }
        set { _timescale = MemEnc.SetFloat(value); }
    }


    float m_OldTimeScale {
        get { return MemEnc.GetFloat(_oldtimescale); }
        set { _oldtimescale = MemEnc.SetFloat(value); }
    }


    byte[] _oldtimescale;
    GameObject m_TandooriStuff;         // タンドリー
    Stuff m_Stuff;                      // タンドリーに入る予定のスタッフ
    bool m_bCatch;                      // 救出されたかどうか
    StuffItems m_SelectItem;
    BoxCollider2D m_Collider;
    GameObject m_LightEffect;           // ライトエフェクト
    SkeletonAnimation m_LightAni;       // ライトエフェクトアニメーション
    GameObject m_TandooriPrefab;        // タンドリーのプレハブ
    GameObject m_FxEffect;              //鍋に出すエフェクト
    Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();


    /// <summary>
    /// 更新
    /// </summary>
    void Update() {

        // ポーズ中かゲームオーバー
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver) {
            return;
        }

        // タイマーチェック
        CheckTandooriTimer();
    }


    /// <summary>
    /// ポーズ
    /// </summary>
    public void Pause() {
        // Resume later gives the oven and every stuff animation this oven speed.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0f;
        foreach(SkeletonAnimation ani in m_TandooriStuffAni) {
            ani.timeScale = 0f;
        }
    }


    /// <summary>
    /// ポーズ解除
    /// </summary>
    public void Resume() {
        m_Ani.timeScale = m_OldTimeScale;
        foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
            ani.timeScale = m_OldTimeScale;
        }
    }


    /// <summary>
    /// タンドリータイマーのチェック
    /// </summary>
    void CheckTandooriTimer() {
        // The burn timer runs only in DANGER_START and DANGER. It is skipped while IT_0019 or
        // ITI_0019 is in the in-use item list, or while the stuff is caught.
        switch (m_CurMotion) {
            case TANDOORI_MOTION.DANGER_START:
            case TANDOORI_MOTION.DANGER:
                if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0019) &&
                    !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0019) &&
                    !m_bCatch) {
                    m_Time += Time.deltaTime;
                    // m_BurnTime is the time returned by Making in Collision; with a value of 8,
                    // about 8 seconds of unpaused danger lead to FAIL_START.
                    if (m_Time >= m_BurnTime) {
                        m_Time = 0f;
                        SetTandooriMotion(TANDOORI_MOTION.FAIL_START);
                        // The stuff becomes the machine's waste item, replacing the cooked output
                        // set by CreateStuff.
                        m_Stuff.SetStuffInfo(m_MachineInfo.Waste);
                    }
                }
                break;
        }
    }


    /// <summary>
    /// タンドリースロットの初期化
    /// </summary>
    /// <param name="info">機械情報</param>
    /// <param name="id">スロットID</param>
    /// <param name="open">開放フラグ</param>
    public void InitTandooriSlot(MachineInfo info, int id, bool open) {

        // サイズ調整
        int factor = id / 2;
        // Integer division shrinks the oven by 0.1 for each pair of slot IDs: IDs 0–1 give 1.0,
        // 2–3 give 0.9 and 4–5 give 0.8.
        gameObject.transform.localScale = new Vector3(1f - (0.1f * factor), 1f - (0.1f * factor), 1f);

        // 情報のセット

        m_MachineInfo = info;

        // 初期アニメーションのセット
        m_CurMotion = TANDOORI_MOTION.NONE;

        // IDのセット
        m_SlotID = id;
        m_Time = 0f;
        m_MakeTime = info.OperationTime;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        // This handler advances every stage of the cooking chain.
        m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndTandooriMotion);
        m_Ani.skeleton.SetSkin(info.OperationLv.ToString());

        // 時間のスケール調整
        Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("2_play");
        // PLAY runs at speed 1/m_TimeScale so that "2_play" lasts exactly the operation time. For
        // example, an operation time of 6 and a duration of 2 give 3, so speed is 1/3 and the
        // 2-second clip takes 6 seconds.
        m_TimeScale = (float)info.OperationTime / (float)ani.duration;
        m_MachineInfo.Clear();

        // シェーダー変更
        MyAssetBundle.ChangeShader(gameObject);
        m_Collider = gameObject.GetComponent<BoxCollider2D>();
        // Loaded once and cloned for each cook.
        m_TandooriPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "M_7001_Stuff");

        // 初期アニメーションセット
        if (open) {
            SetTandooriMotion(TANDOORI_MOTION.WAIT);
        } else {
            // A locked slot rejects every drop in OnTriggerEnter2D.
            SetTandooriMotion(TANDOORI_MOTION.LOCK);
        }


        // エフェクトプレハブのロード
        LoadEffectPrefabs();


    }


    /// <summary>
    /// タンドリースタッフ作成
    /// </summary>
    void CreateTandooriStuff() {
        m_TandooriStuff = Object.Instantiate(m_TandooriPrefab);
        m_TandooriStuff.transform.parent = gameObject.transform;
        Vector3 pos = gameObject.transform.position;
        pos.z -= 1;
        m_TandooriStuff.transform.position = pos;
        StuffInfo info = GameExtern.InputSutff(m_SelectItem);
        m_Stuff = m_TandooriStuff.AddComponent<Stuff>();
        // The stuff's Spine object name is the item ID followed by "_Raw".
        m_Stuff.InitStuffWithSpine(info, info.ID.ToString() + "_Raw");

        int factor = m_SlotID / 2;
        // This is local scale on a child of the oven, so it multiplies the oven's own scale; for
        // slot 4 that gives 0.8 × 0.94.
        m_TandooriStuff.transform.localScale = new Vector3(1f - (0.03f * factor), 1f - (0.03f * factor), 1f);
        SkeletonAnimation[] anis = m_TandooriStuff.GetComponentsInChildren<SkeletonAnimation>();
        foreach (SkeletonAnimation ani in anis) {
            // The skin comes from the prefix and the item level, for example "naan_2"; other item
            // IDs keep their default skin.
            switch (info.ID) {
                case StuffItems.S_7001:
                    ani.skeleton.SetSkin("naan_" + info.Lv);
                    break;

                case StuffItems.S_7004:
                    ani.skeleton.SetSkin("chicken_" + info.Lv);
                    break;

            }
            // Every child animation is added, including Catch and Burn, so all of them follow the
            // oven's motions.
            m_TandooriStuffAni.Add(ani);

            if (ani.name.Equals("Catch")) {
                m_CatchImg = ani.gameObject;
                // The catch image stays hidden until a "catch" message.
                m_CatchImg.GetComponentInChildren<MeshRenderer>().enabled = false;
            }

            if (ani.name.Equals("Burn")) {
                m_BurnImg = ani.gameObject;
            }
        }

        SetTandooriMotion(TANDOORI_MOTION.START);
        // The collider stays off while cooking so no second drop can start, and it is re-enabled
        // on "success".
        m_Collider.enabled = false;

        MyCallBack callback = m_TandooriStuff.AddComponent<MyCallBack>();
        callback.SetCallBack(Moving);

        Sound.Play(SND.TANDOOR_SND, false, false);

        // シェーダー変更
        MyAssetBundle.ChangeShader(m_TandooriStuff);
    }


    //-------< コールバック登録 >-------------------
    public void Moving(string str) {
        // "catch" swaps the burn image for the catch image and pauses everything, which also stops
        // the burn timer through m_bCatch. Every other message clears the flag and resumes.
        if (str.Equals("catch")) {
            m_CatchImg.GetComponentInChildren<MeshRenderer>().enabled = true;
            m_BurnImg.GetComponentInChildren<MeshRenderer>().enabled = false;
            m_bCatch = true;
            Pause();
        }
        else {
            m_bCatch = false;
            Resume();
        }
        if (str.Equals("success")) {
            m_Time = 0f;
            // WAIT runs before the stuff is destroyed and also removes the light effect; clearing
            // the list stops Pause and Resume from touching destroyed animations.
            SetTandooriMotion(TANDOORI_MOTION.WAIT);
            m_Collider.enabled = true;
            m_MachineInfo.Clear();
            Object.Destroy(m_TandooriStuff);
            m_TandooriStuff = null;
            m_TandooriStuffAni.Clear();
        }
        if (str.Equals("free")) {
            // The null checks cover the case where no created stuff has yet provided Catch or Burn
            // images.
            if (m_CatchImg != null) {
                m_CatchImg.GetComponentInChildren<MeshRenderer>().enabled = false;
            }
            if (m_BurnImg != null) {
                m_BurnImg.GetComponentInChildren<MeshRenderer>().enabled = true;
            }
        }
    }
    //---------------------------------


    /// <summary>
    /// スタッフ情報の取得
    /// </summary>
    /// <param name="item">スタッフアイテムID</param>
    /// <returns>スタッフ情報</returns>
    StuffInfo GetStuffInfo(StuffItems item) {
        // Linear search; returns null when the machine has no output with that ID, and
        // SetStuffInfo then receives that null.
        for (int i = 0; i < m_MachineInfo.Output.Count; i++) {
            if (m_MachineInfo.Output[i].ID == item) {
                return m_MachineInfo.Output[i];
            }
        }
        return null;
    }


    /// <summary>
    /// スタッフ作成(アウトプットの情報をセット)
    /// </summary>
    void CreateStuff() {
        // Only the two raw items handled here get a cooked output; any other selection leaves the
        // stuff unchanged.
        switch (m_SelectItem) {
            case StuffItems.S_7001:     // ナン→サモサ
                m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_7002));
                break;

            case StuffItems.S_7004:     // チキン→チキンティッカ
                m_Stuff.SetStuffInfo(GetStuffInfo(StuffItems.S_7005));
                break;
        }

    }


    /// <summary>
    /// モーションのセット
    /// </summary>
    /// <param name="motion">モーション</param>
    void SetTandooriMotion(TANDOORI_MOTION motion) {

        m_Ani.skeleton.SetToSetupPose();

        m_CurMotion = motion;

        switch (m_CurMotion) {
            case TANDOORI_MOTION.LOCK:
                m_Ani.state.SetAnimation(0, "0_lock", true);
                break;

            case TANDOORI_MOTION.WAIT:
                m_Time = 0f;
                DeleteLightEffect();
                m_Ani.state.SetAnimation(0, "0_wait", true);
                break;

            case TANDOORI_MOTION.START:
                // START, DANGER_START and DANGER reset speeds to 1; only PLAY uses the scaled
                // speed.
                CreateLightEffect();
                m_Ani.timeScale = 1f;
                m_Ani.state.SetAnimation(0, "1_start", false);

                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.timeScale = 1f;
                    ani.state.SetAnimation(0, "1_start", false);
                }
                break;

            case TANDOORI_MOTION.PLAY:
                m_Ani.timeScale = 1f / (float)m_TimeScale;
                m_Ani.state.SetAnimation(0, "2_play", false);
                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.timeScale = 1f / (float)m_TimeScale;
                    ani.state.SetAnimation(0, "2_play", false);
                }
                break;        

            case TANDOORI_MOTION.DANGER_START:
                // The steam is parented to the stuff object, so it is destroyed along with it on
                // "success".
                CreateFxEffect("WhiteSteam", m_TandooriStuff);
                m_Ani.timeScale = 1f;
                m_Ani.state.SetAnimation(0, "3_danger_start", true);
                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.timeScale = 1f;
                    ani.state.SetAnimation(0, "3_danger_start", true);
                }
                break;


            case TANDOORI_MOTION.DANGER:
                m_Ani.timeScale = 1f;
                m_Ani.state.SetAnimation(0, "3_danger", true);
                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.timeScale = 1f;
                    ani.state.SetAnimation(0, "3_danger", true);
                }
                break;

            case TANDOORI_MOTION.FAIL_START:
                CreateFxEffect("NewBlackSteam", m_TandooriStuff);
                // Keeps whatever speed the danger motions set; it is non-looping, so its
                // completion moves on to FAIL.
                m_Ani.state.SetAnimation(0, "4_fail_start", false);
                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.state.SetAnimation(0, "4_fail_start", false);
                }
                break;

            case TANDOORI_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "5_fail", true);
                foreach (SkeletonAnimation ani in m_TandooriStuffAni) {
                    ani.state.SetAnimation(0, "5_fail", true);
                }
                break;
        }
    }


    /// <summary>
    /// モーション終了
    /// </summary>
    /// <param name="state">ステート</param>
    /// <param name="trackIndex">トラックインデックス</param>
    /// <param name="loopcnt">ループ回数</param>
    void EndTandooriMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {
        // DANGER_START loops, but Complete fires at the end of its first loop, which is what moves
        // it to DANGER.
        switch (m_CurMotion) {
            case TANDOORI_MOTION.START:
                SetTandooriMotion(TANDOORI_MOTION.PLAY);
                break;

            case TANDOORI_MOTION.PLAY:
                // The cooked output is set before danger begins, so taking the stuff out during
                // DANGER gives the cooked item.
                CreateStuff();
                SetTandooriMotion(TANDOORI_MOTION.DANGER_START);
                break;


            case TANDOORI_MOTION.DANGER_START:
                SetTandooriMotion(TANDOORI_MOTION.DANGER);
                break;


            case TANDOORI_MOTION.FAIL_START:
                SetTandooriMotion(TANDOORI_MOTION.FAIL);
                break;
        }
    }


    /// <summary>
    /// タンドリースロットにトリガーの入力
    /// </summary>
    /// <param name="name">入力スタッフ名</param>
    public bool Collision(string name) {

        // Uses m_SelectItem set by OnTriggerEnter2D, so a trigger must have selected an item
        // before this call.
        m_MachineInfo.Clear();
        StuffInfo info = GameExtern.InputSutff(m_SelectItem);

        if (m_TandooriStuff == null) {
            m_MachineInfo.AddStuff(info);

            int maketime;
            // If the machine cannot make the item, nothing is spawned and the drop is refused.
            if (!m_MachineInfo.Making(out maketime)) {
                return false;
            }

            m_BurnTime = maketime;
            CreateTandooriStuff();
            int factor = m_SlotID / 2;
            // Undoes the enlargement applied by Selected.
            gameObject.transform.localScale = new Vector3(1f - (0.1f * factor), 1f - (0.1f * factor), 1f);

            return true;
        }

        // An occupied oven refuses every further drop.
        return false;
    }


    /// <summary>
    /// トリガー開始
    /// </summary>
    /// <param name="col">コリジョン</param>
    void OnTriggerEnter2D(Collider2D col) {

        // スタッフ以外のものならスルー
        if (!col.name.Contains("S_")) {
            return;
        }

        if (m_CurMotion == TANDOORI_MOTION.LOCK) {
            return;
        }

        Stuff stuff = col.GetComponent<Stuff>();

        if (stuff.m_Type == STUFF_TYPE.SPINE) {
            return;
        }

        //タンドリーに何も入っていなければ
        if (m_TandooriStuff == null) {
            // Enum.Parse throws if a name containing "S_" is not a StuffItems member.
            m_SelectItem = (StuffItems)System.Enum.Parse(typeof(StuffItems), col.gameObject.name);
            //入力可能ならトリガー成立
            if (m_MachineInfo.IsAddStuff(m_SelectItem)) {
                // Only reports the candidate to GameManager; the stuff is actually taken later
                // through Collision.
                GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
            }
        }
    }


    /// <summary>
    /// トリガー終了
    /// </summary>
    /// <param name="col">コリジョン</param>
    void OnTriggerExit2D(Collider2D col) {
        // Any exit clears GameManager's trigger for this slot, whichever collider left.
        GameManager.Instance.TriggerExit(gameObject);
    }


    void OnTriggerStay2D(Collider2D col) {
        // Re-runs the enter checks every frame until this slot becomes GameManager's collision
        // object, so a drag that lingers here can still be picked up.
        if (GameManager.Instance.m_CollisionObj == gameObject) {
            return;
        }
        OnTriggerEnter2D(col);
    }


    /// <summary>
    /// 選択状態になった時のﾀﾝﾄﾞﾘｰｽﾛｯﾄ処理
    /// </summary>
    void Selected() {
        // Only an empty oven grows when selected; slot 2, for example, goes from 0.9 to 1.0.
        if (m_TandooriStuff == null) {
            int factor = m_SlotID / 2;
            gameObject.transform.localScale = new Vector3(1.1f - (0.1f * factor), 1.1f - (0.1f * factor), 1f);
        }
    }


    /// <summary>
    /// 選択解除になった時のﾀﾝﾄﾞﾘｰｽﾛｯﾄ処理
    /// </summary>
    void UnSelected() {
        int factor = m_SlotID / 2;
        gameObject.transform.localScale = new Vector3(1f - (0.1f * factor), 1f - (0.1f * factor), 1f);
    }
    #region 光エフェクト
    private void CreateLightEffect() {
        // Loaded from the asset bundle on every START, unlike the steam prefabs, which are cached.
        GameObject effectPrefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "CurryLightEffect");

        m_LightEffect = Object.Instantiate(effectPrefab);
        m_LightEffect.transform.parent = gameObject.transform;
        Vector3 pos = gameObject.transform.position;
        pos.z -= 2;
        m_LightEffect.transform.position = pos;
        m_LightAni = m_LightEffect.GetComponent<SkeletonAnimation>();
        // Each time a one-shot finishes, SetLightEffectMotion picks a new random clip, so the
        // effect keeps playing until it is deleted.
        m_LightAni.state.Complete += new Spine.AnimationState.CompleteDelegate(EndLightEffectMotion);
        SetLightEffectMotion();

        //シェーダー変更
        MyAssetBundle.ChangeShader(m_LightEffect);
    }


    /// <summary>
    /// ライトエフェクトの削除
    /// </summary>
    void DeleteLightEffect() {
        Object.Destroy(m_LightEffect);
        Object.Destroy(m_LightAni);
    }


    /// <summary>
    /// ライトエフェクト再生
    /// </summary>
    void SetLightEffectMotion() {

        // The int overload of Random.Range excludes the maximum, giving 0, 1 or 2.
        int rnd = UnityEngine.Random.Range(0, 3);

        m_LightAni.skeleton.SetToSetupPose();

        switch (rnd) {
            case 0:
                m_LightAni.state.SetAnimation(0, "wait_0", false);
                break;

            case 1:
                m_LightAni.state.SetAnimation(0, "wait_1", false);
                break;

            case 2:
                m_LightAni.state.SetAnimation(0, "wait_3", false);
                break;
        }
    }


    /// <summary>
    /// ライトエフェクト再生終了
    /// </summary>
    /// <param name="state">ステート</param>
    /// <param name="trackIndex">トラックインデックス</param>
    /// <param name="loopcnt">ループ回数</param>
    void EndLightEffectMotion(Spine.AnimationState state, int trackIndex, int loopcnt) {

        SetLightEffectMotion();
    }

    #endregion
    #region 商品作成エフェクト
    private void LoadEffectPrefabs() {
        string[] prefabNames = {
            "WhiteSteam"//ホワイトな煙り
            ,"NewBlackSteam"//焦げた煙り
        };
        for(int i = 0; i < prefabNames.Length; i++) {
            // Loaded from the Resources folder under "Prefabs/Effect/"; the names must match the
            // keys passed to CreateFxEffect.
            GameObject prefab = Resources.Load("Prefabs/Effect/" + prefabNames[i]) as GameObject;
            m_EffectPrefabsDic.Add(prefabNames[i], prefab);
        }
    }
    private void CreateFxEffect(string name, GameObject obj) {
        //いらないかもしれないけど削除しとく
        if(!!m_FxEffect) {
            Destroy(m_FxEffect);
        }

        // An unknown name throws KeyNotFoundException.
        m_FxEffect = Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = obj.transform;
        // Placed 10 units below the stuff's origin and 10 units lower in z than the stuff's local
        // z.
        m_FxEffect.transform.localPosition = new Vector3(
            0
            ,-10//タンドリー調整後鍋の位置に出す
            ,obj.transform.localPosition.z - 10//焦げた程位置は後
            );
        
    }
    #endregion
}
