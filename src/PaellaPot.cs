/*
 * Runs a cooking pot as a state machine over Spine animations. START plays once and its completion
 * moves to PLAY_1. Timers in Update move PLAY_1 to PLAY_2 and then to END. END's completion sets
 * the finished goods and starts DANGER, and a burn timer in DANGER clears the goods and moves to
 * FAIL_START, whose completion gives FAIL. SetPaellaPotMotion starts the animation for a state,
 * EndPaellaPotMotion and CheckPaellaPotTimer pick the next one, and m_Time is the shared timer
 * they reset. Moving, fed by the MyCallBack added at init, freezes the timers while the pot is
 * caught and hands the pot to PaellaManager on success.
 */
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaellaPot : MonoBehaviour
{
    #region VARIABLES
    public PAELLA_POT_MOTION m_CurMotion;
    public Machine2Goods m_Goods;
    private MachineInfo m_MachineInfo;
    public int m_TableID;
    public GoodsItems m_CompleteGoods;

    private SkeletonAnimation m_Ani;
    private Vector3	 m_OrgScale;
    private bool m_bCatch;

    /// <summary>
    /// Kept as a byte array through MemEnc; reads and writes go through m_Time, as with the two
    /// timers below.
    /// </summary>
    private byte[] _time;
    private float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    private byte[] _maketime;
    private float m_MakeTime
    {
        get { return MemEnc.GetFloat(_maketime); }
        set { _maketime = MemEnc.SetFloat(value); }
    }

    private byte[] _burntime;
    private int m_BurnTime
    {
        get { return MemEnc.GetInt(_burntime); }
        set { _burntime = MemEnc.SetInt(value); }
    }

    GameObject m_FxEffect;
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();
#endregion VARIABLES
#region UNITY_CALLBACK
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Timers stop while the game is paused or over, so cooking time counts only active play.
        if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
        {
            return;
        }

        CheckPaellaPotTimer();
    }
#endregion UNITY_CALLBACK

    private void CheckPaellaPotTimer()
    {
        // While the pot is held, no state advances on time.
        if (m_bCatch)
        {
            return;
        }

        switch(m_CurMotion)
        {
            case PAELLA_POT_MOTION.PLAY_1:
                {
                    m_Time += Time.deltaTime;
                    // Each play phase takes half the operation time, so an OperationTime of 10
                    // gives 5 seconds in PLAY_1 and 5 in PLAY_2.
                    if (m_Time >= (m_MakeTime / 2f))
                    {
                        m_Time = 0;
                        SetPaellaPotMotion(PAELLA_POT_MOTION.PLAY_2);
                    }
                }
                break;
            case PAELLA_POT_MOTION.PLAY_2:
                {
                    m_Time += Time.deltaTime;
                    if (m_Time >= (m_MakeTime / 2f))
                    {
                        m_Time = 0;
                        SetPaellaPotMotion(PAELLA_POT_MOTION.END);
                    }
                }
                break;
            case PAELLA_POT_MOTION.DANGER:
                {
                    // 최적의 조리시간을 놓치면 타버리는 시간
                    if (!GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0037) &&
                        !GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0037) &&
                        !TutorialManager.Instance.m_IsTutorial)
                    {
                        m_Time += Time.deltaTime;
                        if (m_Time >= m_BurnTime)
                        {
                            // A burnt pot yields no goods.
                            m_CompleteGoods = GoodsItems.None;
                            m_Time = 0;
                            SetPaellaPotMotion(PAELLA_POT_MOTION.FAIL_START);
                        }
                    }
                }
                break;
        }
    }

    public void InitPaellaPot(MachineInfo info, Machine2Goods goods, string ani, int table_id, Vector3 pos, Vector3 scale, int burn_time)
	{
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = scale;

		m_Goods = goods;
		m_MachineInfo = info;
		m_TableID = table_id;
		m_Time = 0;

		m_MakeTime = info.OperationTime;
        m_BurnTime = burn_time;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		// Subscribed before the first SetPaellaPotMotion so that the end of the START animation
		// advances to PLAY_1.
		m_Ani.state.Complete += EndPaellaPotMotion;

		m_Ani.skeleton.SetSkin(ani);

		gameObject.name = info.ID + "_" + m_TableID;

		// Saved after the scale is applied, so it holds the scale passed in.
		m_OrgScale = gameObject.transform.localScale;

		SetPaellaPotMotion(PAELLA_POT_MOTION.START);
		m_MachineInfo.Clear();

		MyAssetBundle.ChangeShader(gameObject);

		MyCallBack cb = gameObject.AddComponent<MyCallBack>();
		cb.SetCallBack(new SelectActionFunc(Moving));

		LoadEffectPrefabs();
	}

	void LoadEffectPrefabs()
	{
        string[] names = { "WhiteSteam", "NewBlackSteam" };
        for (int i = 0; i < names.Length; ++i)
        {
            GameObject prefab = Resources.Load("Prefabs/Effect/" + names[i]) as GameObject;
            // Dictionary.Add throws on a repeated name, so this must run only once per pot.
            m_EffectPrefabsDic.Add(names[i], prefab);
        }
	}

	public bool Collision(GameObject obj)
	{
		return true;
	}

    private void SetPaellaPotMotion(PAELLA_POT_MOTION motion)
    {
        m_Ani.state.ClearTrack(0);

        m_CurMotion = motion;

		// Animation names carry the operation level of machine M_13001; level 2 gives
		// "2_play_1nd_lv2".
		int lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_13001.ToString());

        switch (m_CurMotion)
        {
            case PAELLA_POT_MOTION.START:
                {   
                    m_Time = 0;
                    m_Ani.skeleton.SetToSetupPose();

                    m_bCatch = false;
                    m_Ani.state.SetAnimation(0, "1_start_lv" + lv, false);
                }
                break;
            case PAELLA_POT_MOTION.PLAY_1:
                {
                    Sound.Play(SND.SPAIN_BOIL_SND, false, false);
                    m_Ani.state.SetAnimation(0, "2_play_1nd_lv" + lv, true);
                }
                break;
            case PAELLA_POT_MOTION.PLAY_2:
                {
                    m_Ani.state.SetAnimation(0, "3_play_2nd_lv" + lv, true);
                }
                break;
            case PAELLA_POT_MOTION.END:
                {
                    Sound.Play(SND.SPAIN_PAN_OPEN_SND, false, false);
                    m_Ani.state.SetAnimation(0, "4_end_lv" + lv, false);
                }
                break;
            case PAELLA_POT_MOTION.DANGER:
                {
                    m_Ani.skeleton.SetToSetupPose();

                    CreateFxEffect("WhiteSteam");

                    m_Ani.state.SetAnimation(0, "5_danger_lv" + lv, true);
                }
                break;
            case PAELLA_POT_MOTION.FAIL_START:
                {
                    m_Ani.state.SetAnimation(0, "6_fail_start_lv" + lv, false);
                }
                break;
            case PAELLA_POT_MOTION.FAIL:
                {
                    CreateFxEffect("NewBlackSteam");
                    m_Ani.state.SetAnimation(0, "6_fail_start_lv" + lv, false);
                }
                break;
        }
    }

    private void EndPaellaPotMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        switch (m_CurMotion)
        {
            case PAELLA_POT_MOTION.START: SetPaellaPotMotion(PAELLA_POT_MOTION.PLAY_1); break;
            case PAELLA_POT_MOTION.END:
                {
                    // The finished goods are set only when the END animation completes, just as
                    // DANGER begins.
                    m_CompleteGoods = m_Goods.CompleteGoodsID;
                    SetPaellaPotMotion(PAELLA_POT_MOTION.DANGER); 
                }
                break;
            case PAELLA_POT_MOTION.FAIL_START: SetPaellaPotMotion(PAELLA_POT_MOTION.FAIL); break;

        }
    }

	public void Moving(string str)
	{
		// Any string other than "catch" releases the pot, so the timers resume.
		if (str.Equals("catch"))
		{
			m_bCatch = true;
		}
		else
		{	
			m_bCatch = false;
		}

		if (str.Equals("success"))
		{
			PaellaManager.Instance.DeletePaellaPot(this);
		}
	}

	private void CreateFxEffect (string name) {
		// Only one effect is kept at a time; a new effect replaces the previous one.
		if (m_FxEffect) {
			GameObject.Destroy (m_FxEffect);
		}

		// The name must be one loaded by LoadEffectPrefabs, or the dictionary indexer throws
		// KeyNotFoundException.
		m_FxEffect = GameObject.Instantiate (m_EffectPrefabsDic[name]) as GameObject;
		m_FxEffect.transform.parent = gameObject.transform;
		m_FxEffect.transform.localPosition = new Vector3 (0f, 0f, gameObject.transform.localPosition.z - 1f);
	}
}
