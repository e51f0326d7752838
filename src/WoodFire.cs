using UnityEngine;
using Spine.Unity;

/// <summary>
/// Pizza shop oven fire. A log dropped on it flares it up: the oven plays its fire motion and
/// every baking dough bowl gains the firewood time (PizzaShop.SetFireMotion / SetFireTime). The
/// fire crackles all round, paused and resumed with the music.
/// </summary>
public class WoodFire : MonoBehaviour
{
	SkeletonAnimation m_Ani;
	WOODFIRE_MOTION m_CurMotion;
	Sound m_Sound;

	public void InitWoodFire()
	{
		gameObject.name = "WoodFire";
		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.Complete += new Spine.AnimationState.CompleteDelegate(EndWoodFireMotion);
		MyAssetBundle.ChangeShader(gameObject);
		SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
		m_Sound = Sound.Play(SND.PIZZA_STOVE_SND, true);
	}

	void SetWoodFireMotion(WOODFIRE_MOTION motion)
	{
		m_CurMotion = motion;
		m_Ani.skeleton.SetToSetupPose();
		switch (m_CurMotion)
		{
		case WOODFIRE_MOTION.PLAY:
			m_Ani.state.SetAnimation(0, "01_play", true);
			break;
		case WOODFIRE_MOTION.READY:
			m_Ani.state.SetAnimation(0, "02_ready", true);
			break;
		case WOODFIRE_MOTION.FIRE:
			m_Ani.state.SetAnimation(0, "03_fire", false);
			break;
		}
	}

	void EndWoodFireMotion(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (m_CurMotion == WOODFIRE_MOTION.FIRE)
			SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
	}

	/// <summary>
	/// Offered every drop; takes a log dropped on the fire.
	/// </summary>
	public void Collision(GameObject obj)
	{
		if (obj == null || GameManager.Instance.m_CollisionObj != gameObject)
			return;
		if (!obj.name.Contains(StuffItems.S_17058.ToString()))
			return;

		SetWoodFireMotion(WOODFIRE_MOTION.FIRE);
		Sound.Play(SND.PIZZA_FIRE_SND);
		ThemeManager.Instance.m_PizzaShop.SetFireMotion();
		ThemeManager.Instance.m_PizzaShop.SetFireTime();
		GameManager.Instance.DeleteSelectObj("success");
	}

	void OnTriggerEnter2D(Collider2D col)
	{
		if (col.gameObject.name.Contains(StuffItems.S_17058.ToString()))
			GameManager.Instance.TriggerEnter(col.gameObject, gameObject);
	}

	void OnTriggerStay2D(Collider2D col)
	{
		if (GameManager.Instance.m_CollisionObj == gameObject)
			return;
		OnTriggerEnter2D(col);
	}

	void OnTriggerExit2D(Collider2D col)
	{
		GameManager.Instance.TriggerExit(gameObject);
	}

	void Selected()
	{
		if (m_CurMotion == WOODFIRE_MOTION.PLAY)
			SetWoodFireMotion(WOODFIRE_MOTION.READY);
	}

	void UnSelected()
	{
		if (m_CurMotion == WOODFIRE_MOTION.READY)
			SetWoodFireMotion(WOODFIRE_MOTION.PLAY);
	}

	public void PauseSound()
	{
		if (m_Sound)
			m_Sound.Pause();
	}

	public void ResumeSound()
	{
		if (m_Sound)
			m_Sound.Resume();
		else
			m_Sound = Sound.Play(SND.PIZZA_STOVE_SND, true);
	}
}
