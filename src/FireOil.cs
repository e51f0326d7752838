/*
 * Runs the oil station, a clickable dispenser with a limited count of oil portions. After init it
 * plays READY, waits 1.5 seconds, plays START and settles in WAIT. Each click in WAIT creates a
 * draggable oil object and hands it to GameManager as the selection. That object's callback
 * reports "catch" and other results back through Moving, which updates the remaining count. Moving
 * then shows the count-specific wait or catch animation, or END once no portions remain. Wok reads
 * m_OilTime during its own init.
 */
using System;
using Spine;
using Spine.Unity;
using UnityEngine;

public class FireOil : MonoBehaviour
{
	/// <summary>
	/// Wok.InitWok copies this value from the shop's m_FireOil, so it must be set before the woks
	/// are created.
	/// </summary>
	byte[] _oiltime; //요리 안 식는 시간
	public float m_OilTime
	{
		get { return MemEnc.GetFloat(_oiltime); }
		set { _oiltime = MemEnc.SetFloat(value); }
	}

	byte[] _maxcnt; //최대 소스 갯수
	private int m_MaxCnt
	{
		get { return MemEnc.GetInt(_maxcnt); }
		set { _maxcnt = MemEnc.SetInt(value); }
	}

	byte[] _curcnt; //현재 소스 갯수
	private int m_CurCnt
	{
		get { return MemEnc.GetInt(_curcnt); }
		set { _curcnt = MemEnc.SetInt(value); }
	}

	private SkeletonAnimation m_Ani;
    private FIRE_OIL_MOTION m_CurMotion;

    void Update()
    {
		if (Input.GetMouseButtonDown(0) == true)
		{
			// A new portion can be taken only when nothing is already selected.
			if (GameManager.Instance.m_SelectObj == null)
			{
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// A zero-direction 2D raycast at the click's world point returns the collider
				// under the cursor.
				RaycastHit2D hitInfo = Physics2D.Raycast(pos, Vector2.zero);
				if (hitInfo.collider != null && hitInfo.collider.gameObject == this.gameObject)
				{
					// The click only acts in WAIT. During READY, START, CATCH or END it is
					// ignored.
					if (m_CurMotion == FIRE_OIL_MOTION.WAIT)
					{
						var obj = CreateSauce(GameExtern.InputSutff(StuffItems.S_6021));
						obj.transform.position = new Vector3(450, 100f, -300f);
						GameManager.Instance.SelectObject(obj);
					}
				}
			}
		}
    }

	private GameObject CreateSauce(StuffInfo info)
	{
		var prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), info.ID.ToString());
		GameObject obj = (GameObject)GameObject.Instantiate(prefab);
        MyAssetBundle.ChangeShader(obj);
        Stuff comp = obj.AddComponent<Stuff>();
        comp.InitStuff(info);
		MyCallBack mycallback = obj.AddComponent<MyCallBack>();
		// Moving becomes the created object's callback, so drag results for that portion come back
		// to this station.
		mycallback.SetCallBack(Moving);
		return obj;
	}

    public void Moving(string str)
    {
		if (str.Equals("catch"))
		{
            // A catch with no portions left changes nothing.
            if (m_CurCnt > 0)
            {
                SetFireOilMotion(FIRE_OIL_MOTION.CATCH);
            }
        }
        else
        {
            // Only "success" uses up a portion. Any other non-catch result returns to WAIT with
            // the count unchanged, so the portion is kept.
            if (str.Equals("success"))
            {
                m_CurCnt--;
            }

			// For example, with 1 portion left a "success" drops the count to 0, and the station
			// moves to END.
			if (m_CurCnt > 0)
			{
                SetFireOilMotion(FIRE_OIL_MOTION.WAIT);
			}
            else
            {
                SetFireOilMotion(FIRE_OIL_MOTION.END);
            }
        }
    }

    public void InitFireOil(MachineStruct info)
    {
        this.gameObject.transform.position = new Vector3(364f, -54f, -155f);
        // The "UI_" prefix makes Wok's trigger filter skip the station itself.
        this.gameObject.name = "UI_S_6021";
        m_OilTime = info.OperationTime;    
        m_CurCnt = info.SlotCount;
		m_MaxCnt = info.SlotCount;
        
		m_Ani = this.gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += EndFireOilMotion;
        m_CurMotion = FIRE_OIL_MOTION.NONE;
        
        MyAssetBundle.ChangeShader(this.gameObject);
        SetFireOilMotion(FIRE_OIL_MOTION.READY);

        // Invoke finds OpenOil by its name, so renaming that method breaks the delayed start.
        Invoke("OpenOil", 1.5f); //시간 딜레이 go의 설정
    }

	private void OpenOil()
	{
        SetFireOilMotion(FIRE_OIL_MOTION.START);
    }
    private void SetFireOilMotion(FIRE_OIL_MOTION motion)
	{
		m_Ani.skeleton.SetToSetupPose(); //스파인 초기화
		m_CurMotion = motion;

		switch (m_CurMotion)
		{
			case FIRE_OIL_MOTION.READY:
				{
					m_Ani.state.SetAnimation(0, "0_ready", false);
                }
				break;

			case FIRE_OIL_MOTION.START:
                {
                    m_Ani.state.SetAnimation(0, "1_start", false);
                }
                break;

            case FIRE_OIL_MOTION.WAIT:
                {
                    // The animation name holds the remaining and maximum counts. For example, 2 of
                    // 3 left gives "2_wait_2_3", so the skeleton needs a clip for each pair.
                    m_Ani.state.SetAnimation(0, "2_wait_"+ m_CurCnt+"_"+m_MaxCnt, false);

                }
                break;

            case FIRE_OIL_MOTION.CATCH:
                {
					m_Ani.state.SetAnimation(0, "3_catch_" + m_CurCnt + "_" + m_MaxCnt, false);
				}
				break;

			case FIRE_OIL_MOTION.END:
                {
					m_Ani.state.SetAnimation(0, "4_end", false);
                }
                break;
        }
    }

	private void EndFireOilMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch (m_CurMotion)
		{
            // Only START moves on by itself. WAIT and CATCH change only through Moving, and END is
            // final.
            case FIRE_OIL_MOTION.START:
                {
                    SetFireOilMotion(FIRE_OIL_MOTION.WAIT);
                }
                break;


        }
    }
}
