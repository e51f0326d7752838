using UnityEngine;
using Spine.Unity;

/// <summary>
/// Pizza shop fryer (M_17002). Locked unless the stage opens it. A tap in WAIT fries for the
/// operation time; the fries are then set in baskets (B_17003) on the fryer's tables (PizzaShop's
/// second tables), one per free table up to the slot count. With every table taken it keeps them
/// until a tap finds room.
/// </summary>
public class ShrimpFried : MonoBehaviour
{
	enum SHRIMP_FRIED_MOTION
	{
		NONE,
		LOCK,
		WAIT,
		PLAY,
		COMPLETE,
	}

	SkeletonAnimation m_Ani;
	SHRIMP_FRIED_MOTION m_CurMotion;
	MachineInfo m_MachineInfo;
	float m_Time;
	Sound m_Sound;

	/// <summary>
	/// Without machine data the fryer stays locked.
	/// </summary>
	public void InitShrimpFried()
	{
		Init();
		SetShrimpFriedMotion(SHRIMP_FRIED_MOTION.LOCK);
	}

	public void InitShrimpFried(MachineInfo info, bool open)
	{
		m_MachineInfo = info;
		Init();
		SetShrimpFriedMotion(open ? SHRIMP_FRIED_MOTION.WAIT : SHRIMP_FRIED_MOTION.LOCK);
	}

	void Init()
	{
		gameObject.name = MachineItems.M_17002.ToString();
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		MyAssetBundle.ChangeShader(gameObject);
	}

	void Update()
	{
		if (GameManager.Instance.m_bPause || GameManager.Instance.m_bGameOver)
			return;

		if (m_CurMotion == SHRIMP_FRIED_MOTION.PLAY)
		{
			m_Time += Time.deltaTime;
			if (m_Time >= m_MachineInfo.OperationTime)
			{
				SetShrimpFriedMotion(SHRIMP_FRIED_MOTION.COMPLETE);
				SetOutDishes();
			}
		}
	}

	void SetShrimpFriedMotion(SHRIMP_FRIED_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case SHRIMP_FRIED_MOTION.LOCK:
			m_Ani.state.SetAnimation(0, "lock", true);
			break;
		case SHRIMP_FRIED_MOTION.WAIT:
			m_Ani.state.SetAnimation(0, "1_wait", true);
			break;
		case SHRIMP_FRIED_MOTION.PLAY:
			m_Time = 0;
			m_Sound = Sound.Play(SND.PIZZA_FRY_SND);
			m_Ani.state.SetAnimation(0, "2_play", true);
			break;
		case SHRIMP_FRIED_MOTION.COMPLETE:
			if (m_Sound)
			{
				m_Sound.Stop();
				m_Sound = null;
			}
			m_Ani.state.SetAnimation(0, "3_complete", true);
			break;
		}
	}

	public void ClickShrimpFried()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		if (m_CurMotion == SHRIMP_FRIED_MOTION.WAIT)
			SetShrimpFriedMotion(SHRIMP_FRIED_MOTION.PLAY);
		else if (m_CurMotion == SHRIMP_FRIED_MOTION.COMPLETE)
			SetOutDishes();
	}

	void SetOutDishes()
	{
		PizzaShop shop = ThemeManager.Instance.m_PizzaShop;
		StuffItems id = JsonParse.Instance.GetMachineFunc(m_MachineInfo.ID)[0].Output[0];
		StuffInfo info = GameManager.Instance.m_Info.GetInfo(id);
		GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), BowlItems.B_17003.ToString());

		int count = 0;
		for (int i = 0; i < m_MachineInfo.SlotCount; i++)
		{
			int idx = shop.GetEmptyTableIndex(TABLE_TYPE.SECOND);
			if (idx == -1)
				break;

			GameObject obj = Instantiate(prefab) as GameObject;
			MyAssetBundle.ChangeShader(obj);
			Bowl bowl = obj.AddComponent<Bowl>();
			bowl.InitBowl(BowlItems.B_17003.ToString(), TABLE_TYPE.SECOND, idx, shop.GetTablePos(TABLE_TYPE.SECOND, idx), shop.GetTableScale(TABLE_TYPE.SECOND, idx), GoodsType.Combine);
			bowl.AddStuff(info);
			shop.AddBowlList(bowl);
			count++;
		}

		if (count > 0)
		{
			Sound.Play(SND.PIZZA_MOVE_1_SND);
			SetShrimpFriedMotion(SHRIMP_FRIED_MOTION.WAIT);
		}
	}
}
