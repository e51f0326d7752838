using UnityEngine;

/// <summary>
/// On the title scene's object named "CMPGDPRUtils": the consent plug-in's dialog, shown by
/// GlobalTitleManager.DoneLoadStaticFile in a country where the GDPR applies, sends its answer
/// ("agreed" or "declined") there. Either way the game's own privacy popup follows (GDPRPopup, made
/// for the title: agreeing goes on to the terms and has the consent sent at the title's touch,
/// declining starts the title again).
/// </summary>
public class GDPRDialogReceiver : MonoBehaviour
{
	void OnGDPRDialogResult(string result)
	{
		GDPRPopup.GetClass().initData();
	}
}
