using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The limousine on the world map (World/Limousine): a tap drives to the other world. The second
/// world opens with the areas its first restaurant (A_0013) requires; the first trip there shows
/// its intro (SECOND_INTRO).
/// </summary>
public class Limousine : WorldTouchObject
{
	public void InitLimousine()
	{
		gameObject.name = "Limousine";
		Place(new Vector3(200f, -850f, -80f));
	}

	protected override void ClickObject()
	{
		if (GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			WorldManager.Instance.m_bEnableClick = false;
			GameSetting.Instance.SetCurWorld(WORLD.FIRST_WORLD);
			Extern.GoScene(SCENE.FIRST_WORLD, SCENE.SECOND_WORLD);
			return;
		}

		List<AreaItems> required = JsonParse.Instance.GetItemInfo(AreaItems.A_0013).RequirePreviousArea;
		foreach (AreaItems area in required)
		{
			if (ModelManager.Instance.GetStageModel().GetAreaStars(area) < 0)
				return;
		}

		Sound.Play(SND.SELECT_BT_SND);
		WorldManager.Instance.m_bEnableClick = false;
		GameSetting.Instance.SetCurWorld(WORLD.SECOND_WORLD);
		if (GameSetting.Instance.ShowSecondIntro)
		{
			Extern.GoScene(SCENE.SECOND_WORLD, SCENE.FIRST_WORLD);
		}
		else
		{
			GameSetting.Instance.ShowSecondIntro = true;
			GameSetting.Instance.SaveSetting();
			Extern.GoScene(SCENE.SECOND_INTRO, SCENE.FIRST_WORLD);
		}
	}
}
