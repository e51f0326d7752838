/*
 * Runs the master character. Init spawns its Spine skeleton and must run before the other members,
 * which play one-shot reaction animations that return to the looping idle once they complete.
 * CreateTimeEffect plays an item effect, then after its duration ShowTimeIcon flies a time icon
 * along a Bezier curve. DestroyBezier adds MASTER_ADD_TIME to the play time.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class Master : MonoBehaviour
{
	// Manager class
	private static Master _instance = null;

	// Master moton animtion
	private SkeletonAnimation m_Ani;
	/// <summary>
	/// Motion playing on track 0; SetMasterMotion ignores a request for this same motion.
	/// </summary>
	private MASTER_MOTION m_CurMotion;

	// Master Obejct
	private GameObject m_Obj;

	// TimeUp effect
	private GameObject m_TimeEffect;
	/// <summary>
	/// Set by CreateTimeEffect and read later by the delayed ShowTimeIcon.
	/// </summary>
	private Vector3 m_TimeEffectPos;

	// Const Values
	private const int MASTER_ADD_TIME = 7;

	public static Master Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(Master)) as Master;
				if (_instance == null)
				{
					GameObject managerObject = new GameObject("Master");
					_instance = managerObject.AddComponent(typeof(Master)) as Master;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
		m_Obj = null;
		m_TimeEffect = null;
	}

	public void Init()
	{
		m_Obj = Instantiate(Resources.Load("Customer/Master_Prefab")) as GameObject;
		m_Obj.transform.localScale = new Vector3(0.9f, 0.9f, 1);
		m_Obj.transform.position = new Vector3(0, 30, 0);

		m_Ani = m_Obj.GetComponent<SkeletonAnimation>();
		// Every completed animation calls EndMasterMotion, which sends any non-idle motion back to
		// idle.
		m_Ani.state.Complete += EndMasterMotion;

		SetMasterMotion(MASTER_MOTION.IDLE, -1);
	}

	public void SetMasterMotion(MASTER_MOTION motion, int chair_id)
	{
		if (m_CurMotion == motion)
			return;

		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);
		m_CurMotion = motion;

		// Even chair ids pick animation variant 1 and odd ones variant 2, so chair 3 plays
		// "good2". In C#, -1 % 2 is -1, so chair -1 also gives variant 2.
		int id = 1;
		if (chair_id % 2 != 0)
			id = 2;

		switch(m_CurMotion)
		{
			case MASTER_MOTION.BAD:
				m_Ani.state.SetAnimation(0, "bad" + id, false);
				break;
			case MASTER_MOTION.GOOD:
				m_Ani.state.SetAnimation(0, "good" + id, false);
				break;
			case MASTER_MOTION.TIME:
				m_Ani.state.SetAnimation(0, "time", false);
				break;
			case MASTER_MOTION.IDLE:
				m_Ani.state.SetAnimation(0, "idle", true);
				break;
			case MASTER_MOTION.MISS:
				m_Ani.state.SetAnimation(0, "miss" + id, false);
				break;
			case MASTER_MOTION.NORMAL:
				m_Ani.state.SetAnimation(0, "normal" + id, false);
				break;
		}
	}

	private void EndMasterMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(m_CurMotion)
		{
			case MASTER_MOTION.IDLE:
				break;
			case MASTER_MOTION.BAD:
            case MASTER_MOTION.GOOD:
			case MASTER_MOTION.MISS:
			case MASTER_MOTION.NORMAL:
			case MASTER_MOTION.TIME:
				    SetMasterMotion(MASTER_MOTION.IDLE, -1);
				break;
		}
	}

	public void CreateAppetizer()
	{
		Sound.Play(SND.GUEST_EVENT_5_SND);

		ThemeManager.Instance.CreateAppetizerEffect(m_Obj.transform.position, -1, true);
	}

	public void CreateTimeEffect()
	{
		Vector3 pos = m_Obj.transform.position;
		// Places the effect 226 units above the master.
		pos.y += 226f;
		m_TimeEffectPos = pos;

		Sound.Play(SND.GUEST_EVENT_2_SND);

		float time = GameManager.Instance.ShowItemEffect(m_TimeEffectPos, "time");
		// Waits for the duration returned by ShowItemEffect before spawning the icon.
		Invoke("ShowTimeIcon", time);
	}

	private void ShowTimeIcon()
	{
		GameObject ui_root = GameObject.Find("UI Root");
		m_TimeEffect = Instantiate(Resources.Load("Prefabs/Effect/TimeEffect")) as GameObject;
		m_TimeEffect.transform.parent = ui_root.transform;
		m_TimeEffect.transform.localScale = new Vector3(1, 1, 1);
		m_TimeEffect.transform.localPosition = m_TimeEffectPos;

		Bezier bezier = new GameObject("Bezier").AddComponent<Bezier>();
		Vector2 anchorPoint = new Vector2(m_TimeEffectPos.x, m_TimeEffectPos.y);
		Vector2 movePoint = new Vector2(-904, 497);
		// The control point sits below the start by half the vertical gap to the fixed target
		// (-904, 497).
		Vector2 midPoint = new Vector2(m_TimeEffectPos.x, m_TimeEffectPos.y - (Mathf.Abs(anchorPoint.y - movePoint.y) / 2));
		bezier.InitBezier(base.gameObject, m_TimeEffect, anchorPoint, midPoint, movePoint, 0.02f);
	}

	public void FullWaitTime()
	{
		Sound.Play(SND.GUEST_EVENT_1_SND);

		foreach (Customer customer in CustomerManager.Instance.m_CustomerList)
		{
			// Adds 100 through AddWaitTimeFromBuff to every customer now in the scene.
			customer.AddWaitTimeFromBuff(100);
		}
	}

	public void DoneBezierCurve(GameObject obj)
	{
		// Swaps the icon's sprite after the curve finishes.
		m_TimeEffect.GetComponentInChildren<UISprite>().spriteName = "time_effect_1";
	}

	public void DestroyBezier()
	{
		GameManager.Instance.AddPlayTime(MASTER_ADD_TIME);
	}
}
