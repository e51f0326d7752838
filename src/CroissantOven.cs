/*
 * Runs the croissant oven and its basket: a click in WAIT starts a timed bake, and when the time
 * runs out the oven adds croissants to a basket count, capped at the slot level. Clicking the
 * basket takes one croissant out as a new selected bowl. The bowl's "free" callback puts it back
 * into the basket. InitCroissantOven must run first, because it creates the basket object and sets
 * the machine info, input and animations used everywhere else. The basket skin is rebuilt from the
 * count after each change, and the oven's Spine Complete callback returns it from END to WAIT.
 */
using UnityEngine;

public class CroissantOven : MonoBehaviour
{
    private byte[] _maketime;
    private int m_MakeTime
    {
        get { return MemEnc.GetInt(_maketime); }
        set { _maketime = MemEnc.SetInt(value); }
    }

    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private MachineInfo m_MachineInfo;
    private Spine.Unity.SkeletonAnimation m_Ani;
    private enum CROISSANT_OVEN_MOTION
    {
        NONE,

        WAIT,
        PLAY,
        END,
    }

    CROISSANT_OVEN_MOTION m_CurMotion;

    // クロワッサンの数
    private int m_GoodsMaxCount;
    /// <summary>
    /// Croissants in the basket, kept between 0 and m_GoodsMaxCount by CreateGoods.
    /// </summary>
    private int m_GoodsCount;

    // かごを持つ
    GameObject m_CroissantObj;
    Spine.Unity.SkeletonAnimation m_CroissantAni;

    StuffInfo m_InputStuff;

    void Update()
    {
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckCroissantOvenTimer();
        // フィールドを触ったこと
        if (Input.GetMouseButtonDown(0))
        {
            // 好きを持っても作動しないように
            if (GameManager.Instance.m_SelectObj == null)
            {
                Vector3 worldPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

                RaycastHit2D hit = Physics2D.Raycast((Vector2)worldPoint, Vector2.zero);

                if (hit.collider != null && hit.collider.gameObject == m_CroissantObj)
                {
                    // かごクリック
                    ClickCroissantBasket();
                }
            }
        }
    }

    private void CheckCroissantOvenTimer()
    {
        switch (m_CurMotion)
        {
            case CROISSANT_OVEN_MOTION.PLAY:
                m_Time += Time.deltaTime;
                // With an OperationTime of 30, the oven stays in PLAY for about 30 seconds of
                // unpaused frames and then enters END.
                if (m_Time >= m_MakeTime)
                {
                    m_Time = 0;
                    SetCroissantOvenMotion(CROISSANT_OVEN_MOTION.END);
                }
                break;
        }
    }

    public void InitCroissantOven(MachineInfo info)
    {
        // クロワッサンを最大置く数
        m_GoodsMaxCount = info.SlotLv;
        m_GoodsCount = 0;


        // 入力に小麦はかならず必要
        m_InputStuff = GameExtern.InputSutff(StuffItems.S_16017);

        this.gameObject.name = "CroissantOven";
        this.gameObject.transform.position = new Vector3(563, -417.8f, -110);
        m_MachineInfo = info;

        m_Time = 0;
        m_MakeTime = info.OperationTime;

        m_Ani = this.gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        // スパインのコールバックを登録することで判定を可能にしてくれる
        m_Ani.state.Complete += CompleteCroissantOvenMotion;

        int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16017.ToString());
        string skinname = string.Format("{0}_{1}", m_MachineInfo.OperationLv, priceLv);

        // スキンの変更
        m_Ani.skeleton.SetSkin(skinname);

        SetCroissantOvenMotion(CROISSANT_OVEN_MOTION.WAIT);
        MyAssetBundle.ChangeShader(this.gameObject);
        // The basket is built last with a count of 0, so it starts with the empty skin.
        CreateCroissantBasket();
    }



    // かごの入るロジック
    private void CreateCroissantBasket()
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Croissant");
        m_CroissantObj = GameObject.Instantiate(prefab);
        m_CroissantAni = m_CroissantObj.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        MyAssetBundle.ChangeShader(m_CroissantObj);
        ChangeBasketImage();
    }

    private void ChangeBasketImage()
    {
        if (m_GoodsCount == 0)
        {
            // 0の時は空のスキンで初期化しておく
            m_CroissantAni.skeleton.SetSkin("lv1_0");
        }
        else
        {
            int priceLv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16017.ToString());
            // E.g. price level 2 with 3 croissants gives "lv2_3"; a count of 0 always uses
            // "lv1_0".
            string skinname = string.Format("lv{0}_{1}", priceLv, m_GoodsCount);
            
            m_CroissantAni.skeleton.SetSkin(skinname);
        }
        // Reset and replay the looping "wait" so the new skin shows at once.
        m_CroissantAni.skeleton.SetToSetupPose();
        m_CroissantAni.state.ClearTrack(0);
        m_CroissantAni.state.SetAnimation(0, "wait", true);
    }

    private void SetCroissantOvenMotion(CROISSANT_OVEN_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;
        switch (m_CurMotion)
        {
            case CROISSANT_OVEN_MOTION.WAIT:
                m_Time = 0;
                m_Ani.state.SetAnimation(0, "!_wait", true);
                break;

            case CROISSANT_OVEN_MOTION.PLAY:
                Sound.Play(SND.BAKERY_OVENSTART_SND, false, false);
                m_Ani.state.SetAnimation(0, "2_play", true);
                break;

            // ふたが開閉＋クロワッサンを作る処理
            case CROISSANT_OVEN_MOTION.END:
                Sound.Play(SND.BAKERY_OVENEND_SND, false, false);
                // The goods are added when END begins, before "3_end" plays; its completion then
                // returns the oven to WAIT.
                CreateGoods();
                m_Ani.state.SetAnimation(0, "3_end", false);
                break;
        }
    }

    private void CompleteCroissantOvenMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case CROISSANT_OVEN_MOTION.END:
                SetCroissantOvenMotion(CROISSANT_OVEN_MOTION.WAIT);
                break;
        }
    }


    // クロワッサンオーブンを押したとき
    public void ClickCroissantOven()
    {
        // Only an idle oven starts a bake; clicks during PLAY or END are ignored.
        if (m_CurMotion == CROISSANT_OVEN_MOTION.WAIT)
        {
            int intTime = 0;
            m_MachineInfo.AddStuff(m_InputStuff);
            // 作る処理
            m_MachineInfo.Making(out intTime);
            SetCroissantOvenMotion(CROISSANT_OVEN_MOTION.PLAY);
        }
    }


    // クロワッサンのかごを押したとき
    public void ClickCroissantBasket()
    {
        // 0なら処理しない
        if (m_GoodsCount <= 0)
        {
            return;
        }

        m_GoodsCount--;

        // バスケットたちのイメージ変更
        ChangeBasketImage();

        // ボウル作成
        CreateBowl(m_MachineInfo.Output[0]);
    }

    // グッズを作成
    private void CreateGoods()
    {
        // A full basket stays as it is and the skin is not refreshed.
        if (m_GoodsCount == m_GoodsMaxCount)
        {
            return;
        }

        // With SlotLv 3 and 1 croissant left, the count becomes 4 and is capped to 3.
        m_GoodsCount += m_MachineInfo.SlotLv;
        if (m_GoodsCount >= m_GoodsMaxCount)
        {
            m_GoodsCount = m_GoodsMaxCount;
        }

        // クロワッサン単一にしてボウルに入れた場合は増えない処理
        if (GameManager.Instance.m_SelectObj != null)
        {
            Bowl bowl = GameManager.Instance.m_SelectObj.GetComponentInChildren<Bowl>();

            // グッズがクロワッサンの処理
            if (bowl != null)
            {
                // While the held bowl's finished goods are G_16077, one fewer croissant is added.
                if (bowl.m_CompleteGoods == GoodsItems.G_16077)
                {
                    m_GoodsCount--;
                }
            }
        }
        ChangeBasketImage();
    }

    // クロワッサン生成ボウル生成
    public void CreateBowl(StuffInfo stuff)
    {
        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), stuff.ID.ToString());
        GameObject obj = GameObject.Instantiate(prefab);
        obj.transform.localPosition = new Vector3(838.5168f, -455.5998f, -150);
        MyAssetBundle.ChangeShader(obj);

        // クロワッサン生成ボウルに設定する素材画像
        tk2dSprite sprite = obj.GetComponentInChildren<tk2dSprite>();
        // The sprite name is the stuff ID followed by its Image suffix.
        sprite.SetSprite(stuff.ID.ToString() + stuff.Image);

        Bowl bowl = obj.AddComponent<Bowl>();
        bowl.InitBowl(stuff, TABLE_TYPE.NONE, 0, obj.transform.position, new Vector3(1, 1, 1), string.Empty);

        MyCallBack callback = obj.AddComponent<MyCallBack>();
        // Releasing the bowl calls DeleteGoods, which returns the croissant to the basket.
        callback.SetCallBack(DeleteGoods);
        GameManager.Instance.SelectObject(obj);
    }

    private void DeleteGoods(string str)
    {
        if (str.Equals("free"))
        {
            // A freed bowl puts its croissant back and removes the held object.
            m_GoodsCount++;
            ChangeBasketImage();
            GameObject.Destroy(GameManager.Instance.m_SelectObj);
            GameManager.Instance.m_SelectObj = null;
        }
    }
}
