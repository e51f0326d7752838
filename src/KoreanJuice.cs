/*
 * Runs one drink station placed in one of four slots. A stuff hovering over it in WAIT reports to
 * GameManager. Selected and UnSelected enlarge the station and toggle between WAIT and READY.
 * Collision in READY feeds the stuff into MachineInfo and plays PLAY; the end of that clip spawns
 * a shakeable bowl holding the output and moves to COMPLETE. The bowl's "success" callback returns
 * the station to WAIT. Pause and Resume freeze and restore the animation speed.
 */
using System;
using Spine.Unity;
using UnityEngine;

public class KoreanJuice : MonoBehaviour
{
    private enum KOREAN_JUICE_MOTION
    {
        NONE = 0,
        WAIT,
        READY,
        PLAY,
        COMPLETE,
    }
    private KOREAN_JUICE_MOTION m_CurMotion = KOREAN_JUICE_MOTION.NONE;
    private SkeletonAnimation m_Ani = null;
    private MachineInfo m_MachineInfo = null;
    /// <summary>
    /// The last stuff hovered or dropped; it picks the skin colour and level in PLAY.
    /// </summary>
    private StuffItems m_SelectItem = StuffItems.None;
    /// <summary>
    /// Resume restores whatever the last Pause stored here.
    /// </summary>
    private float m_OldTimeScale { get { return MemEnc.GetFloat(_oldtimescale); } set { _oldtimescale = MemEnc.SetFloat(value); } } private byte[] _oldtimescale;

    public void Pause()
    {
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0f;
    }
    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }

    /// <summary>
    /// idx indexes the position and scale tables, so it must be 0 to 3. The name joins ID and slot;
    /// for example, ID 7 in slot 2 becomes "7_2". m_OrgScale is recorded before any motion, so PLAY
    /// and UnSelected can restore it.
    /// </summary>
    public void InitKoreanJuice(int idx, MachineInfo info)
    {
        m_MachineInfo = info;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndKoreanJuiceMotion;

        gameObject.transform.localPosition = m_KoreanJuicePos[idx];
        gameObject.transform.localScale = m_KoreanJuiceScale[idx];
        m_OrgScale = m_KoreanJuiceScale[idx];

        gameObject.name = info.ID + "_" + idx;

        
        SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.WAIT);
        MyAssetBundle.ChangeShader(gameObject);
    }

    /// <summary>
    /// Each slot sits higher and one unit nearer in z, and is drawn smaller, from 1 down to 0.7.
    /// </summary>
    private Vector3[] m_KoreanJuicePos = new Vector3[4] { new Vector3(-577.9f, -251.5f, -150f), new Vector3(-520.7f, -150.1f, -149f), new Vector3(-463.6f, -62.6f, -148f), new Vector3(-413.9f, 14.9f, -147f) };
    private Vector3[] m_KoreanJuiceScale = new Vector3[4] { new Vector3(1, 1, 1), new Vector3(0.9f, 0.9f, 1f), new Vector3(0.8f, 0.8f, 1f), new Vector3(0.7f, 0.7f, 1f) };
    private Vector3 m_OrgScale = Vector3.zero;

    /// <summary>
    /// Clip names end with the price level of B_10003; for example, level 2 gives "2_play_lv2".
    /// </summary>
    private void SetKoreanJuiceMotion(KOREAN_JUICE_MOTION motion)
    {
        m_Ani.skeleton.SetToSetupPose();
        m_CurMotion = motion;
        m_Ani.state.ClearTrack(0);

        int stuff_lv = ModelManager.Instance.GetItemData().GetPriceLv(m_SelectItem.ToString());
        int bowl_lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_10003.ToString());
        switch (m_CurMotion)
        {
            case KOREAN_JUICE_MOTION.WAIT:
                m_MachineInfo.Clear();
                m_Ani.state.SetAnimation(0, "1_wait_lv"+bowl_lv, false);
                break;
            case KOREAN_JUICE_MOTION.READY:
                // READY reuses the wait clip; it differs only by the enlarged scale that Selected
                // sets.
                m_Ani.state.SetAnimation(0, "1_wait_lv" + bowl_lv, false);
                break;
            case KOREAN_JUICE_MOTION.PLAY:
                Sound.Play(SND.KOREAN_DRINK_SND);
                gameObject.transform.localScale = m_OrgScale;
                // S_10024 uses the white skin and every other stuff the black one; for example,
                // level 3 gives "black_3".
                if (m_SelectItem == StuffItems.S_10024)
                    m_Ani.skeleton.SetSkin("white_" + stuff_lv);
                else
                    m_Ani.skeleton.SetSkin("black_" + stuff_lv);
                m_Ani.state.SetAnimation(0, "2_play_lv" + bowl_lv, false);
                break;
            case KOREAN_JUICE_MOTION.COMPLETE:
                m_Ani.state.SetAnimation(0, "3_end_wait_lv" + bowl_lv, false);
                break;
        }
    }

    /// <summary>
    /// The end of PLAY spawns the bowl. The end of COMPLETE only clears tracks; the station stays
    /// in COMPLETE until DeleteGoods receives "success".
    /// </summary>
    private void EndKoreanJuiceMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch(m_CurMotion)
        {
            case KOREAN_JUICE_MOTION.PLAY:
                CreateGoods(m_MachineInfo.Output[0]);
                SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.COMPLETE);
                break;
            case KOREAN_JUICE_MOTION.COMPLETE:
                m_Ani.state.ClearTracks();
                break;
        }
    }

    /// <summary>
    /// This acts only in READY. The object's name must parse as StuffItems, or Enum.Parse throws.
    /// If Making fails, the station stays in READY with the stuff already added.
    /// </summary>
    public bool Collision(GameObject obj)
    {
        if (m_CurMotion == KOREAN_JUICE_MOTION.READY)
        {
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), obj.name);
            StuffInfo stuffInfo = GameExtern.InputSutff(m_SelectItem);
            m_MachineInfo.AddStuff(stuffInfo);
            int makeTime = 0;
            if (m_MachineInfo.Making(out makeTime) == false)
                return false;

            SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.PLAY);            
        }

        return false;
    }

    /// <summary>
    /// The B_10003 bowl appears at the station's position one unit nearer in z and at the slot's
    /// original scale. It is registered with m_ObjShop by message. Sprites whose names contain the
    /// key switch to the bowl's level; for example, m_Lv 2 gives "B_10003_2".
    /// </summary>
    private void CreateGoods(StuffInfo stuff)
    {
        string key = BowlItems.B_10003.ToString();

        GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), key);
        GameObject goods = Instantiate(prefab);

        MyAssetBundle.ChangeShader(goods);

        Bowl bowl = goods.AddComponent<Bowl>();
        goods.AddComponent<ShakeBowl>();

        Vector3 pos = gameObject.transform.localPosition;
        pos.z -= 1;
        bowl.InitBowl(key, TABLE_TYPE.NONE, 0, pos, m_OrgScale, GoodsType.Combine);
        bowl.AddStuff(stuff);

        ThemeManager.Instance.m_ObjShop.SendMessage("AddBowlList", bowl);

        tk2dSprite[] sprites = goods.GetComponentsInChildren<tk2dSprite>();
        for (int i = 0; i < sprites.Length; i++)
        {
            tk2dSprite spr = sprites[i];
            if (spr.name.Contains(key))
            {
                string name = key + "_" + bowl.m_Lv;
                spr.SetSprite(name);
            }
        }

        MyCallBack call = goods.AddComponent<MyCallBack>();
        call.SetCallBack(DeleteGoods);
    }

    /// <summary>
    /// Any other string leaves the station in COMPLETE.
    /// </summary>
    private void DeleteGoods(string str)
    {
        if (str.Equals("success"))
        {
            SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.WAIT);
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Only colliders whose names contain "S_" are considered.
        if (col.name.Contains("S_") == false)
            return;

        if (m_CurMotion == KOREAN_JUICE_MOTION.WAIT)
        {
            m_SelectItem = (StuffItems)Enum.Parse(typeof(StuffItems), col.gameObject.name);
            if (m_MachineInfo.IsAddStuff(m_SelectItem) == false)
                return;

            // Hovering is reported only when the machine accepts this stuff.
            GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        GameManager.Instance.TriggerExit(gameObject);
    }

    /// <summary>
    /// Enter logic repeats each stay frame until GameManager records this station as the collision
    /// object, so a stuff that lingers can still register.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (GameManager.Instance.m_CollisionObj == gameObject)
            return;

        OnTriggerEnter2D(col);
    }

    private void Selected()
    {
        if (m_CurMotion != KOREAN_JUICE_MOTION.WAIT)
            return;

        // Scaling by 1.2 is applied to the current x; for example, slot 1's 0.9 becomes 1.08. The
        // WAIT check keeps repeated calls from compounding.
        float scale = gameObject.transform.localScale.x;
        scale *= 1.2f;
        gameObject.transform.localScale = new Vector3(scale, scale, 1.0f);

        SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.READY);
    }

    private void UnSelected()
    {
        if (m_CurMotion != KOREAN_JUICE_MOTION.READY)
            return;

        gameObject.transform.localScale = m_OrgScale;
        SetKoreanJuiceMotion(KOREAN_JUICE_MOTION.WAIT);
    }
}
