/*
 * Runs one cake oven slot as a state machine: an item dropped on it while waiting starts a bake, a
 * timer moves the bake into a burning phase, and clicking during that phase hands out the finished
 * item, or the oven burns it. Update advances the timer and turns clicks into calls to
 * ClickCakeOven. The Spine Complete callback moves the oven on when its one-shot animations end.
 * InitCakeOven must run first, because it sets m_MachineInfo, the collider and the animation that
 * every other method uses. Items the oven spawns call back into Complete, which either returns the
 * oven to its earlier state or resets it to WAIT.
 */
using System;
using UnityEngine;

public class CakeOven : MonoBehaviour
{
    // オーブンのスロット
    private int m_SlotID = 0;

    /// <summary>
    /// States move WAIT→READY (Selected), READY→CLOSE (Collision), CLOSE→PLAY (animation end),
    /// PLAY→DANGER (make time), then DANGER→OPEN_WAIT (click) or DANGER→FAIL (burn time), and
    /// FAIL→FAIL_WAIT (animation end).
    /// </summary>
    private enum CAKEOVEN_MOTION
    {
        NONE,

        WAIT,           // 置き場所
        READY,          // イベント収集中
        CLOSE,          // 閉まるまでのモーションを行っています
        PLAY,           // クッキー焼いている
        DANGER,         // 焦がしてしまう
        OPEN,
        OPEN_WAIT,      // 出来たお菓子を液晶に持っている状態
        FAIL,           // 焦がしてしまいました
        FAIL_WAIT,      // 死んだものを持っている状態
    }

    private Spine.Unity.SkeletonAnimation m_Ani;
    private CAKEOVEN_MOTION m_CurMotion;
    /// <summary>
    /// State held before the latest SetCakeOvenMotion call; Complete switches back to it when a
    /// held item is freed.
    /// </summary>
    private CAKEOVEN_MOTION m_OldMotion;

    /// <summary>
    /// Kept as a MemEnc byte array, so each read or write of the property converts it, and "+="
    /// does one of each.
    /// </summary>
    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }  //オーブン制御用

    private byte[] _maketime;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    /// <summary>
    /// Set from the out value of m_MachineInfo.Making when a bake starts, and used as the DANGER
    /// timer limit.
    /// </summary>
    private byte[] _burntime;
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burntime); }
        set { _burntime = MemEnc.SetInt(value); }
    }

    private StuffItems m_SelectItem;
    private MachineInfo m_MachineInfo;  // オーブンの情報
    private BoxCollider2D m_BoxCollider;

    /// <summary>
    /// One position per slot; a slot above 3 throws IndexOutOfRangeException in InitCakeOven.
    /// </summary>
    private Vector3[] m_OvenPos = {
        new Vector3(-756, -62, -130),
        new Vector3(-741, -184, -128),
        new Vector3(-728, -306, -126),
        new Vector3(-713, -429, -124) };

    void Update()
    {
        // そのまま何もしない
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }
        // The timer runs before the click check, so if PLAY reaches the make time this frame, the
        // same click can already collect the item in DANGER.
        CheckOvenTimer();
        // 選んでいるオブジェクトがオーブンかどうか
        if (Input.GetMouseButtonDown(0))
        {
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // A ray with zero direction returns the collider under the pointer.
            RaycastHit2D hit = Physics2D.Raycast((Vector2)worldPoint, Vector2.zero);

            if (hit.collider != null && hit.collider.gameObject == this.gameObject)
            {
                // オーブンクリック
                ClickCakeOven();
            }
        }
    }

    // オーブンを初期化
    public void InitCakeOven(MachineInfo info, int slot)
    {
        m_MachineInfo = info;
        m_SlotID = slot;
        m_Time = 0;         // 0 初期化
        // Seconds compared against summed Time.deltaTime in CheckOvenTimer.
        m_MakeTime = info.OperationTime;         //  60秒 レベルで変化

        this.gameObject.name = info.ID.ToString();
        this.gameObject.transform.position = m_OvenPos[m_SlotID];
        m_BoxCollider = this.gameObject.GetComponent<BoxCollider2D>();

        m_Ani = this.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // Spineのコールバック設定(関数を返してくれる)
        m_Ani.state.Complete += EndCakeOvenMotion;
        
        int ovepLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        // Skin name is operation level and price level, e.g. OperationLv 2 and price level 1 give
        // "2_1".
        string skinname = string.Format("{0}_{1}", info.OperationLv, ovepLv);
        // スキンの変更
        m_Ani.Skeleton.SetSkin(skinname);
        // 初期モーション(待機)
        SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
        MyAssetBundle.ChangeShader(this.gameObject);
    }

    private void SetCakeOvenMotion(CAKEOVEN_MOTION motion)
    {
        // Resets the pose and clears track 0 so the previous animation's bones and keys do not
        // carry into the new one.
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_OldMotion = m_CurMotion;
        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case CAKEOVEN_MOTION.WAIT:
                m_Time = 0;
                // Going back to WAIT clears the timer and the machine's stuff, and turns the
                // collider back on.
                m_MachineInfo.Clear();
                m_BoxCollider.enabled = true;
                m_Ani.state.SetAnimation(0, "0_wait", false);
                break;

            case CAKEOVEN_MOTION.READY:
                m_Ani.state.SetAnimation(0, "1_ready", false);
                break;

            case CAKEOVEN_MOTION.CLOSE:
                Sound.Play(SND.BAKERY_OVENSTART_SND, false, false);
                m_Ani.state.SetAnimation(0, "2_closed", false);
                break;

            case CAKEOVEN_MOTION.PLAY:
                // 指定時間で、運が良ければ次へ
                m_Ani.state.SetAnimation(0, "3_play", true);
                break;

            case CAKEOVEN_MOTION.DANGER:
                m_Ani.state.SetAnimation(0, "4_danger", true);
                // 指定時間で、運が悪ければ次へ（win)
                break;

            case CAKEOVEN_MOTION.OPEN_WAIT:
                m_Ani.state.SetAnimation(0, "6_open_wait", false);
                // 扉開いて、出来たクッキーを提示(cookieknead_repsible, 液晶)
                // 戻る witchスイッチ→ wait
                // 出来たりんごクッキーを持つ スイッチ→ cookiemekiing
                break;

            case CAKEOVEN_MOTION.FAIL:
                m_Ani.state.SetAnimation(0, "7_fail", false);
                // 閉じる(ready)→死んだクッキーを提示(cookieknead_repsible, 液晶)
                // 戻る
                break;

            case CAKEOVEN_MOTION.FAIL_WAIT:
                m_Ani.state.SetAnimation(0, "8_fail_wait", false);
                // 死んだクッキーを持つ スイッチ→ cookiemekiing
                break;
        }
    }

    private void EndCakeOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Any other state ignores the animation end.
        switch (m_CurMotion)
        {
            case CAKEOVEN_MOTION.CLOSE:
                SetCakeOvenMotion(CAKEOVEN_MOTION.PLAY);
                break;
            case CAKEOVEN_MOTION.FAIL:
                CreateStuff(m_MachineInfo.Waste);
                SetCakeOvenMotion(CAKEOVEN_MOTION.FAIL_WAIT);
                break;
        }
    }

    private void CheckOvenTimer()
    {
        // 焼きあがるまでの時間をチェックする
        if (m_CurMotion == CAKEOVEN_MOTION.PLAY)
        {
            // With m_MakeTime 60 and about 60 frames a second, DANGER starts after roughly 3600
            // frames, and the timer starts again from 0.
            m_Time += Time.deltaTime;
            if (m_Time >= m_MakeTime)
            {
                m_Time = 0;
                SetCakeOvenMotion(CAKEOVEN_MOTION.DANGER);
            }
            return;
        }

        if (m_CurMotion == CAKEOVEN_MOTION.DANGER)
        { 
            // タイマーストップ
            if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0046) || GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0046))
                return;

            m_Time += Time.deltaTime;
            // Once DANGER has lasted m_BurnTime seconds without a click, the bake fails.
            if (m_Time >= m_BurnTime)
            {
                m_Time = 0;
                SetCakeOvenMotion(CAKEOVEN_MOTION.FAIL);
            }
        }
    }


    //　当たり判定
    public bool Collision(string name)
    {
        // 受付中でなければ無効
        if (m_CurMotion == CAKEOVEN_MOTION.READY)
        {
            // 作るものが小麦粉であれば次をお願いする
            // なにかを入れて焼くこと開始
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), name);
            // ※S_16001はりんごn
            StuffInfo inputStuff = GameExtern.InputSutff(m_SelectItem);
            m_MachineInfo.AddStuff(inputStuff);

            // S_16001 is added to every bake along with the dropped item.
            inputStuff = GameExtern.InputSutff(StuffItems.S_16001);
            m_MachineInfo.AddStuff(inputStuff);

            int burnTime;
            // If Making rejects the mix, the oven stays in READY and the caller gets false.
            if (m_MachineInfo.Making(out burnTime) == false)
            {
                return false;
            }
            m_BurnTime = burnTime;          // 焦げる時間の設定
            SetCakeOvenMotion(CAKEOVEN_MOTION.CLOSE);
            return true;
        }
        return false;
    }


    private void OnTriggerEnter2D(Collider2D col)
    {
        // Colliders whose name lacks "S_" are ignored before Enum.Parse is reached.
        if (col.name.Contains("S_") == false)
        {
            return;
        }

        // 入力可能せどうか
        if (m_CurMotion == CAKEOVEN_MOTION.WAIT)
        {
            //片付いてなければを選択を無反応に
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem))
            {
                // Registers the drop only in WAIT and only when the machine accepts this item.
                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {

        GameManager.Instance.TriggerExit(this.gameObject);
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        // Stay repeats the enter check every frame until GameManager marks this oven as the
        // collision object.
        if (GameManager.Instance.m_CollisionObj == this.gameObject)
        {
            return;
        }
        OnTriggerEnter2D(col);
    }

    private void Selected()
    {
        // Only a WAIT oven becomes READY, so selecting during a bake does nothing.
        if (m_CurMotion == CAKEOVEN_MOTION.WAIT)
            SetCakeOvenMotion(CAKEOVEN_MOTION.READY);
    }

    private void UnSelected()
    {
        if (m_CurMotion == CAKEOVEN_MOTION.READY)
            SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
    }


    private void ClickCakeOven()
    {
        // 焼き上がり中でなければ操作できない
        if (m_CurMotion != CAKEOVEN_MOTION.DANGER)
            return;

        // Hands out the first output, and OPEN_WAIT records DANGER as the old motion.
        CreateStuff(m_MachineInfo.Output[0]);
        SetCakeOvenMotion(CAKEOVEN_MOTION.OPEN_WAIT);
    }


    //----------------- サブ

    // 素材を生成
    private void CreateStuff(StuffInfo info)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
        GameObject obj = GameObject.Instantiate(prefab);
        MyAssetBundle.ChangeShader(obj);
        // Parented to the oven with unit scale, so the fixed position passed to
        // InitStuffWithImageName is relative to the oven.
        obj.transform.parent = this.gameObject.transform;
        obj.transform.localScale = new Vector3(1, 1, 1);
        MyCallBack callback = obj.AddComponent<MyCallBack>();
        callback.SetCallBack(Complete);
        Stuff stuff = obj.AddComponent<Stuff>();

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
        // E.g. S_16002 at price level 1 gives "S_16002_1_on", used both as image and object name.
        string baseimagename = string.Format("{0}_{1}_{2}", info.ID.ToString(), priceLv, "on");
        string objctname = baseimagename;      // objectの名前設定
        stuff.InitStuffWithImageName(info, new Vector3(-60.99432f, -67.39989f, -1.0f), baseimagename, objctname);

        // Only S_16002 is put straight into the player's hand.
        if (info.ID == StuffItems.S_16002)
        {
            GameManager.Instance.SelectObject(obj);
        }
    }

    private void Complete(string str)
    {
        if (str.Equals("free"))
        {
            // マシンからもらったクッキー生地
            if (GameManager.Instance.m_SelectObj != null)
            {
                // Freeing a held S_16002 restores m_OldMotion; after ClickCakeOven that is DANGER,
                // and m_Time still holds its earlier value, so burning resumes where it stopped.
                if (GameManager.Instance.m_SelectObj.name.Contains(StuffItems.S_16002.ToString()))
                {
                    // それがあるか
                    SetCakeOvenMotion(m_OldMotion);
                    GameObject.Destroy(GameManager.Instance.m_SelectObj);
                    GameManager.Instance.m_SelectObj = null;
                }
            }
        }
        else if (str.Equals("success"))
        {
            // りんごクッキーが作成できていたら、マシンからもらうのではなく
            SetCakeOvenMotion(CAKEOVEN_MOTION.WAIT);
        }
    }
}
