using UnityEngine;

/// <summary>
/// Pancake shop batter bowl: a tap hands out its batter to drag (PanCakeShop spawns it). There
/// is one per batter the stage opens; their places aren't in the code, so the second stands
/// beside the first.
/// </summary>
public class PanCakeMixer : MonoBehaviour
{
	StuffItems m_Stuff;

	public void InitPanCakeMixer(StuffItems stuff)
	{
		m_Stuff = stuff;
		gameObject.name = "PanCakeMixer";
		if (stuff != StuffItems.S_18001)
			gameObject.transform.position += new Vector3(150.0f, 0, 0);
		MyAssetBundle.ChangeShader(gameObject);
	}

	public void ClickPanCakeMixer()
	{
		if (!TutorialManager.Instance.IsButtonDown(gameObject.name))
			return;

		ThemeManager.Instance.m_PanCakeShop.CreateStuffFromPanCakeMixer(m_Stuff);
		Sound.Play(SND.PANCAKE_SAUCE_MOVE_SND);
	}
}
