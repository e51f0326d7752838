/*
 * Runs one wok in a numbered stove slot. Ingredients dropped on it start cooking. Oil applied
 * during cooking speeds it up. If the finished dish is left too long, it burns. GameManager's drag
 * and trigger handling feeds ingredients in through OnTriggerEnter2D and Collision. Update
 * advances a shared timer through COOK_1, COOK_2, DANGER and the burn states. Picking up a
 * finished wok reports "catch" and then "success" through Moving. On "success", WokManager
 * replaces this wok with a fresh one in the same slot. The Spine Complete callback chains the
 * one-shot animations: START, FIRE_1/FIRE_2 and FAIL_START.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

public class Wok : MonoBehaviour
{
    private SkeletonAnimation m_Ani;
    private WOK_MOTION m_CurMotion;
	private WOK_MOTION m_OldMotion;
	/// <summary>
	/// Holds the cooking stage (COOK_1 or COOK_2) to return to when a fire animation ends.
	/// </summary>
	private WOK_MOTION m_FireMotion;

    private Sound m_Sound;
    /// <summary>
    /// While true, CheckWokTimer does nothing, so a wok being carried neither cooks nor burns.
    /// </summary>
    private bool m_bCatch;

    byte[] _time; //팬 기물 만드는 타이머
    float m_Time
    {
        get { return MemEnc.GetFloat(_time); }
        set { _time = MemEnc.SetFloat(value); }
    }

    byte[] _maketime; //팬 기물 만드는 시간
    float m_MakeTime
    {
        get { return MemEnc.GetFloat(_maketime); }
        set { _maketime = MemEnc.SetFloat(value); }
    }

    byte[] _oiltime; //요리 안 식는 시간
    float m_OilTime
    {
        get { return MemEnc.GetFloat(_oiltime); }
        set { _oiltime = MemEnc.SetFloat(value); }
    }

	byte[] _burntime; //타는 시간
	/// <summary>
	/// Holds the burn delay in whole seconds. It is set from the time that Making returns.
	/// </summary>
	int m_BurnTime
	{
		get { return MemEnc.GetInt(_burntime); }
		set { _burntime = MemEnc.SetInt(value); }
	}
    
	public int m_SlotID;
    
    private MachineInfo m_MachineInfo;
	private Vector3 m_OrgScale;

    private GameObject m_FxEffect;
    private Dictionary<string, GameObject> m_EffectPrefabsDic = new Dictionary<string, GameObject>();

    private void Update()
    {
		if (GameManager.Instance.m_bPause == true || GameManager.Instance.m_bGameOver == true) return;

		CheckWokTimer();
    }

    private void CheckWokTimer()
    {
		if (m_bCatch == true) return;

		switch (m_CurMotion)
		{
			case WOK_MOTION.COOK_1:
				{
					// The timer is not reset on entering COOK_2. COOK_1 uses the first half of
					// m_MakeTime and COOK_2 the rest. For example, with m_MakeTime 20, COOK_2
					// starts at 10 and DANGER at 20.
					m_Time += Time.deltaTime;

					if (m_Time >= m_MakeTime/2)
					{
						SetWokMotion(WOK_MOTION.COOK_2);
					}
				}
				break;

			case WOK_MOTION.COOK_2:
                {
                    // During the tutorial the dish never reaches DANGER.
                    if (TutorialManager.Instance.m_IsTutorial == true) return;

					m_Time += Time.deltaTime;

					if (m_Time >= m_MakeTime)
					{
						m_Time = 0f;
						SetWokMotion(WOK_MOTION.DANGER);
					}
                }
                break;

			case WOK_MOTION.DANGER:
				{
                    // Either item IT_0016 or ITI_0016, or the tutorial, stops the burn countdown,
                    // so the dish stays in DANGER indefinitely.
                    if (GameExtern.Instance.m_UseItemList.Contains(InGameItems.IT_0016) == false
                        && GameExtern.Instance.m_UseItemList.Contains(InGameItems.ITI_0016) == false
                        && TutorialManager.Instance.m_IsTutorial == false )
                    {
						m_Time += Time.deltaTime;

						if (m_Time >= m_BurnTime)
						{
							m_Time = 0f;
							SetWokMotion(WOK_MOTION.FAIL_START);
						}
					}
				}
				break;
		}
	}

	public void InitWok(MachineInfo info, int id, Vector3 pos, Vector3 scale)
	{
        this.gameObject.transform.position = pos;
        this.gameObject.transform.localScale = scale;
        m_MachineInfo = info;
        m_SlotID = id;
		m_Time = 0;
        m_MakeTime = info.OperationTime;
		// The oil bonus is copied once here, so later changes to FireOil's value do not reach
		// existing woks.
		m_OilTime = ThemeManager.Instance.m_ChineseShop.m_FireOil.m_OilTime;
        
		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndWokMotion;

		this.gameObject.name = info.ID + "_"+m_SlotID;
        m_OrgScale = this.gameObject.transform.localScale;
        // The state is set directly, without SetWokMotion, so no animation plays until the wok is
        // first selected or used.
        m_CurMotion = WOK_MOTION.WAIT;
        m_MachineInfo.Clear();
        MyAssetBundle.ChangeShader(this.gameObject);

        // Moving receives the pickup results for this wok.
        var callback = this.gameObject.AddComponent<MyCallBack>();
		callback.SetCallBack(Moving);
        
        LoadEffectPrefabs();
	}

    private void LoadEffectPrefabs()
    {
		// CreateFxEffect looks names up in this dictionary, so any effect it uses must be listed
		// here. Calling this twice would throw on the duplicate key.
		string[] prefabNames = {"WhiteSteam", "NewBlackSteam" };

		for (int i = 0; i < prefabNames.Length; ++i)
		{
			GameObject effect = (GameObject)Resources.Load("Prefabs/Effect/" + prefabNames[i]) as GameObject;
			m_EffectPrefabsDic.Add(prefabNames[i], effect);
		}
    }

    private void SetWokMotion(WOK_MOTION motion)
    {
		m_Ani.skeleton.SetToSetupPose(); //스파인 초기화
		m_CurMotion = motion;
        // Every animation name ends with the machine's operation level, so the skeleton must have
        // each clip for every level used.
        int lv = m_MachineInfo.OperationLv;
        
		switch (m_CurMotion)
		{
			case WOK_MOTION.WAIT:
                {
                    m_Time = 0f;
                    m_bCatch = false;
                    m_Ani.state.SetAnimation(0, "0_wait_lv"+lv, false);
                }
				break;

			case WOK_MOTION.READY:
				{
					m_Ani.state.SetAnimation(0, "0_wait_lv" + lv, false);
				}
				break;

			case WOK_MOTION.START:
				{
					Sound.Play(SND.CHINESE_WOK_SND);
                    // The gas stove with the same slot index is switched on. WokManager switches
                    // it off again in DeleteWok.
                    WokManager.Instance.m_GasStoveList[m_SlotID].SetWokGasStoveMotion(WOK_GASSTOVE_MOTION.ON);
					m_Ani.state.SetAnimation(0, "1_start_lv"+lv, false);
                }
				break;

			case WOK_MOTION.COOK_1:
                {
                    CreateFxEffect("WhiteSteam");
                    m_Ani.state.SetAnimation(0, "2_play_1nd_lv"+lv, true);
                }
                break;

			case WOK_MOTION.COOK_2:
				{
					m_Ani.state.SetAnimation(0, "2_play_2nd_lv" + lv, true);
				}
				break;

            case WOK_MOTION.CATCH:
                {  
                    m_Ani.state.SetAnimation(0, "2_play_catch_lv" + lv, true);
                }
                break;

			case WOK_MOTION.FIRE_1:
                {
                    // Fire animations play at 1.5x speed. EndWokMotion restores 1x when they
                    // finish.
                    m_Ani.timeScale = 1.5f;
                    m_Ani.state.SetAnimation(0, "2_play_fire_lv"+lv, false);
                }
				break;

			case WOK_MOTION.FIRE_2:
				{
					m_Ani.timeScale = 1.5f;
					m_Ani.state.SetAnimation(0, "2_play_fire2_lv" + lv, false);
				}
				break;

            case WOK_MOTION.DANGER:
                {
                    m_Ani.state.SetAnimation(0, "4_danger_lv" + lv, true);  
                }
                break;

            case WOK_MOTION.FAIL_START:
                {    
                    m_Ani.state.SetAnimation(0, "5_failstart_lv"+lv, false);
                }
                break;

            case WOK_MOTION.FAIL:
                {                
                    CreateFxEffect("NewBlackSteam");
                    m_Ani.state.SetAnimation(0, "5_fail_lv" + lv, true);
                }
                break;
        }
    }

    private void StopSound()
    {
        // These act only while m_Sound holds a reference. StopSound also drops that reference, so
        // later pause or resume calls do nothing.
        if (m_Sound)
        {
            m_Sound.Stop();
            m_Sound = null;
        }
    }

    public void PauseSound()
    {
        if (m_Sound)
        {
            m_Sound.Pause();
        }
    }

    public void ResumeSound()
    {
        if (m_Sound)
        {
            m_Sound.Resume();
        }
    }

    private void EndWokMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
			case WOK_MOTION.START:
				{
					SetWokMotion(WOK_MOTION.COOK_1);
				}
				break;

            case WOK_MOTION.FAIL_START:
                {
                    SetWokMotion(WOK_MOTION.FAIL);
                }
                break;

            case WOK_MOTION.FIRE_1:
            case WOK_MOTION.FIRE_2:
                {
                    m_Ani.timeScale = 1f;
                    // The oil bonus is added to the timer after the flame animation. It then
                    // returns to the stored stage, and the next Update may move it on. For
                    // example, m_MakeTime 20, m_Time 12 and m_OilTime 10 give 22, so COOK_2 goes
                    // straight to DANGER.
                    m_Time += m_OilTime;
                    SetWokMotion(m_FireMotion);
                }
                break;
        }
    }

    public void Moving(string str)
    {
        if (str.Equals("catch"))
        {
			m_bCatch = true;
			// Only COOK_2 switches to the CATCH animation. In other states the catch only pauses
			// the timer.
			if (m_CurMotion == WOK_MOTION.COOK_2)
            {
                m_OldMotion = m_CurMotion;
                SetWokMotion(WOK_MOTION.CATCH);
            }
        }
        else
        {
            m_bCatch = false;
            // A release restores COOK_2 only when a catch saved it. The saved state is then
            // cleared so a second release does nothing.
            if (m_OldMotion == WOK_MOTION.COOK_2)
            {
                m_OldMotion = WOK_MOTION.NONE;
                SetWokMotion(WOK_MOTION.COOK_2);
            }
        }
        // "success" also passes through the release branch above first. The wok is then removed
        // and replaced.
        if (str.Equals("success"))
        {
			WokManager.Instance.DeleteWok(this);
        }
    }

	public bool IsCollision()
	{
		// Only a wok in DANGER counts as finished for pickup.
		if (m_CurMotion == WOK_MOTION.DANGER)
			return true;
        
		return false;
	}
    public StuffInfo GetCompleteStuff()
	{
		return m_MachineInfo.Output[0];
    }

	public bool Collision(GameObject obj)
	{
        bool bSuccess = false;

		switch (m_CurMotion)
		{
			case WOK_MOTION.READY:
				{
                    Stuff comp = obj.GetComponent<Stuff>();
                    // The enlargement from Selected is undone on drop, whatever the outcome.
                    this.gameObject.transform.localScale = m_OrgScale;

                    m_MachineInfo.AddStuff(comp.m_StuffInfo);

                    // The wok starts only once the inputs form a complete recipe. Otherwise it
                    // goes back to WAIT and keeps the partial contents.
                    if (m_MachineInfo.IsCompleteStuff() != null)
					{
                        switch(comp.m_StuffInfo.ID)
                        {
                            case StuffItems.S_6001: m_Ani.skeleton.SetSkin("meat_"+comp.m_StuffInfo.Lv); break;
                            case StuffItems.S_6004: m_Ani.skeleton.SetSkin("fish_"+comp.m_StuffInfo.Lv); break;
                            case StuffItems.S_6007: m_Ani.skeleton.SetSkin("crab_"+comp.m_StuffInfo.Lv); break;
                        }
                        
                        // START is set before Making runs. If Making returns false, the wok stays
                        // in START and this drop reports failure.
                        SetWokMotion(WOK_MOTION.START);

                        int time = 0;
						if (m_MachineInfo.Making(out time) == false)
							return false;
                        
						m_BurnTime = time;
					}
					else
					{
						SetWokMotion(WOK_MOTION.WAIT);
					}
                    bSuccess = true;
                }
				break;

			case WOK_MOTION.COOK_1:
			case WOK_MOTION.COOK_2:
                {
					m_FireMotion = m_CurMotion; //불 모션이 끝나면 다시 이 motion출력
					this.gameObject.transform.localScale = m_OrgScale;

                    // If the oil would carry the timer to or past m_MakeTime, the FIRE_2 animation
                    // plays. Otherwise FIRE_1 plays.
                    if (m_Time + m_OilTime >= m_MakeTime)
					    SetWokMotion(WOK_MOTION.FIRE_2);
                    else
					    SetWokMotion(WOK_MOTION.FIRE_1);

					Sound.Play(SND.CHINESE_OIL_FIRE_SND);
                    bSuccess = true;
				}
				break;
        }
        return bSuccess;
	}

	private void OnTriggerEnter2D(Collider2D col)
	{
		if (GameManager.Instance.m_SelectObj == this.gameObject) return;
        // Only objects whose names contain "S_" and not "UI_" are considered. The name must then
        // parse exactly as a StuffItems value, or Enum.Parse throws.
        if (col.name.Contains("UI_") == true || col.name.Contains("S_") == false) return;

        Stuff comp = col.GetComponent<Stuff>();
        if (comp.m_Type == STUFF_TYPE.SPINE) return;

		StuffItems id = (StuffItems)(System.Enum.Parse(typeof(StuffItems), col.gameObject.name));
        
        switch(m_CurMotion)
		{
			case WOK_MOTION.WAIT:
                // In WAIT, an ingredient is offered only if the machine will accept it. During
                // cooking, only S_6021 (oil) is offered.
                if (m_MachineInfo.IsAddStuff(id) == false) //같은 재료 겹치는 경우
                    break; 

                GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                break;

            case WOK_MOTION.COOK_1:
            case WOK_MOTION.COOK_2:
                if (id == StuffItems.S_6021)
                {
                    GameManager.Instance.TriggerEnter(col.gameObject, this.gameObject);
                }
                break;
        }
	}

	private void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(this.gameObject);
    }

    private void OnTriggerStay2D(Collider2D col)
    {
		// Re-runs the entry check each frame until this wok becomes GameManager's collision
		// target. An object that overlapped in an unsuitable state can therefore register once the
		// state changes.
		if (GameManager.Instance.m_CollisionObj == this.gameObject) return;
        OnTriggerEnter2D(col);
    }

	private void Selected()
	{
		switch (m_CurMotion)
		{
            case WOK_MOTION.WAIT:
                {
                    float scale = this.gameObject.transform.localScale.x;
                    // The scale grows by 1.2x from the current x scale. UnSelected and Collision
                    // restore m_OrgScale instead of dividing.
                    scale *= 1.2f;
					this.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
                    SetWokMotion(WOK_MOTION.READY);
                }
				break;

			case WOK_MOTION.COOK_1:
            case WOK_MOTION.COOK_2:
				{
					float scale = this.gameObject.transform.localScale.x;
					scale *= 1.2f;
					this.gameObject.transform.localScale = new Vector3(scale, scale, 1f);
				}
				break;
        }
    }

    private void UnSelected()
	{
		switch (m_CurMotion)
		{
			case WOK_MOTION.READY:
				{
					this.gameObject.transform.localScale = m_OrgScale;
					SetWokMotion(WOK_MOTION.WAIT);
				}
				break;

			case WOK_MOTION.COOK_1:
			case WOK_MOTION.COOK_2:
                {
					this.gameObject.transform.localScale = m_OrgScale;
				}
				break;
        }
    }

    private void CreateFxEffect(string name)
    {
        // Only one effect exists per wok. Each new one replaces the previous.
        if (m_FxEffect)
        {
            GameObject.Destroy(m_FxEffect);
        }

		m_FxEffect = (GameObject)GameObject.Instantiate(m_EffectPrefabsDic[name]);
        m_FxEffect.transform.parent = this.gameObject.transform;
        // Each effect becomes a child of the wok at a fixed offset above its centre. Its local z
        // is set to the wok's own local z minus 1.
        m_FxEffect.transform.localPosition = new Vector3(0, 40, this.gameObject.transform.localPosition.z - 1f);
        m_FxEffect.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
    }
}
