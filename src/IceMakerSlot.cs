/*
 * Runs one ice maker slot through WAIT, PLAY, COMPLETE and CATCH, driven by Spine completion
 * events and by the object handed to the player. Initialisation primes MachineInfo with the
 * S_20001 input and starts in COMPLETE, so ice can be taken at once. CreateStuff hands out the
 * output and enters CATCH. The Complete callback returns to COMPLETE when that item comes back, or
 * enters WAIT once it is used. Finishing WAIT starts PLAY, which makes a new batch, and finishing
 * PLAY returns to COMPLETE.
 */
using System;
using UnityEngine;
using Spine;
using Spine.Unity;

public class IceMakerSlot: MonoBehaviour
{
	SkeletonAnimation m_Ani;
	private ICE_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
    StuffInfo   m_InputStuff;
    /// <summary>
    /// Stored as MemEnc byte arrays and converted on every access.
    /// </summary>
    private byte[] _timescale;
    private float m_TimeScale
    {
        get
        {
            return MemEnc.GetFloat(_timescale);
        }
        set
        {
            _timescale = MemEnc.SetFloat(value);
        }
    }
    byte[] _oldtimescale;
    private float m_OldTimeScale
    {
        get
        {
            return MemEnc.GetFloat(_oldtimescale);
        }
        set
        {
            _oldtimescale = MemEnc.SetFloat(value);
        }
    }
	void Update()
	{
    }
    public void Pause()
    {
        // Pause saves the current speed and stops the animation. A second Pause before Resume
        // would save 0.0 as the speed.
        m_OldTimeScale = m_Ani.timeScale;
        m_Ani.timeScale = 0.0f;
    }
    public void Resume()
    {
        m_Ani.timeScale = m_OldTimeScale;
    }
	public void InitIceMakerSlot(MachineInfo info, int slot_id, Vector3 pos, Transform parent)
	{
		gameObject.transform.parent = parent;
		gameObject.transform.localPosition = pos;
		gameObject.transform.localScale = new Vector3(1, 1, 1);
		gameObject.name = "Ice_" + slot_id;

        m_Collider = gameObject.GetComponentInChildren<BoxCollider2D>();
        m_MachineInfo = info;
        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
        m_Ani.state.Complete += EndIceMakerMotion;
        Spine.Animation ani = m_Ani.Skeleton.Data.FindAnimation("02_play");
        // The ratio of operation time to play animation length. For example, OperationTime 6 over
        // a 2-second "02_play" gives 3.
        m_TimeScale = info.OperationTime / ani.duration;

        m_InputStuff = GameExtern.InputSutff(StuffItems.S_20001);
        MyAssetBundle.ChangeShader(gameObject);
        int making_cnt = 0;
        // Adding the input and making once here fills Output before the first CreateStuff.
        m_MachineInfo.AddStuff(m_InputStuff);
        m_MachineInfo.Making(out making_cnt);

        SetIceMakerMotion(ICE_MOTION.COMPLETE);
    }
	public void SetIceMakerMotion(ICE_MOTION motion)
	{
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_CurMotion = motion;
		switch(m_CurMotion)
		{
		case ICE_MOTION.WAIT:
            {
                // WAIT empties MachineInfo, turns off the collider until COMPLETE and restores
                // normal speed.
                m_MachineInfo.Clear();
                if (m_Collider != null)
                {
                    m_Collider.enabled = false;
                }
				m_Ani.timeScale = 1.0f;
				m_Ani.state.SetAnimation(0, "01_wait", false);
            }
			break;

		case ICE_MOTION.PLAY:
            {
                Sound.Play(SND.DESSERT_MACHINE_1_SND, false, false);
                int making_cnt = 0;
                m_MachineInfo.AddStuff(m_InputStuff);
                m_MachineInfo.Making(out making_cnt);
                // Playing at 1 / m_TimeScale stretches the animation to the operation time. With
                // 3, the 2-second animation lasts 6 seconds.
                m_Ani.timeScale = 1.0f / m_TimeScale;
                m_Ani.state.SetAnimation(0, "02_play", false);
                CreateEffect();
            }
			break;

		case ICE_MOTION.COMPLETE:
            {
                // COMPLETE enables the collider for pickup and removes the ice effect.
                if (m_Collider != null)
                {
                    m_Collider.enabled = true;
                }
                DeleteEffect();
                m_Ani.state.SetAnimation(0, "03_complete", false);
            }
			break;

        case ICE_MOTION.CATCH:
            {
                m_Ani.state.SetAnimation(0, "04_catch", false);
            }
            break;

        }
    }
    private void EndIceMakerMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
    {
        // Only WAIT and PLAY advance on completion. COMPLETE and CATCH wait for the player.
        switch (m_CurMotion)
        {
        case ICE_MOTION.WAIT:
            {
                SetIceMakerMotion(ICE_MOTION.PLAY);
            }
            break;

        case ICE_MOTION.PLAY:
            {
                SetIceMakerMotion(ICE_MOTION.COMPLETE);
            }
            break;
        }
    }
    private void CreateEffect()
    {
        // The IcePiece effect sits under the slot's parent, 35 units above the slot and one unit
        // lower in z.
        Vector3 pos = gameObject.transform.localPosition;
        pos.y += 35.0f;
        --pos.z;

        GameObject m_Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "IcePiece");
        m_Effect = (GameObject)GameObject.Instantiate(m_Prefab);
        m_Effect.transform.parent = gameObject.transform.parent;
        m_Effect.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        m_Effect.transform.localPosition = pos;
        SkeletonAnimation ani = m_Effect.GetComponentInChildren<SkeletonAnimation>();
        ani.skeleton.SetToSetupPose();
        ani.state.ClearTrack(0);
        ani.state.SetAnimation(0, "play", true);

        MyAssetBundle.ChangeShader(m_Effect);
    }
    private void DeleteEffect()
    {
        if (m_Effect != null)
        {
            GameObject.Destroy(m_Effect);
        }
    }
    Stuff m_CurStuff;
    BoxCollider2D m_Collider;
    GameObject m_Effect;
	public void CreateStuff()
	{
        StuffInfo making_info = m_MachineInfo.Output[0];
        GameObject m_Prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), making_info.ID.ToString());
        GameObject newObj = (GameObject)GameObject.Instantiate(m_Prefab);
        MyAssetBundle.ChangeShader(newObj);
        newObj.transform.parent = gameObject.transform;
        newObj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        MyCallBack newCallback = newObj.AddComponent<MyCallBack>();
        newCallback.SetCallBack(Complete);
        m_CurStuff = newObj.AddComponent<Stuff>();
        int price_lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_20001.ToString());
        // With price level 2, the image and mask are both "<ID>_2_on".
        string res_res = string.Format("{0}_{1}_{2}", making_info.ID, price_lv, "on");
        string res_msk = res_res;
        m_CurStuff.InitStuffWithImageName(making_info, new Vector3(0.0f, 0.0f, -1.0f), res_res, res_msk);
        GameManager.Instance.SelectObject(newObj);

        SetIceMakerMotion(ICE_MOTION.CATCH);
	}
    private void Complete(string str)
    {
        // "free" counts only when the held object's name contains the output ID. The slot then
        // returns to COMPLETE and the held object is destroyed and deselected.
        if (str.Equals("free"))
        {
            if (GameManager.Instance.m_SelectObj != null)
            {
                if (GameManager.Instance.m_SelectObj.name.Contains(m_CurStuff.m_StuffInfo.ID.ToString()))
                {
                    SetIceMakerMotion(ICE_MOTION.COMPLETE);
                    GameObject.Destroy(GameManager.Instance.m_SelectObj);
                    GameManager.Instance.m_SelectObj = null;
                }
            }
        }
        else if (str.Equals("success"))
        {
            // "success" starts the refill cycle through WAIT.
            SetIceMakerMotion(ICE_MOTION.WAIT);
        }
    }
}
