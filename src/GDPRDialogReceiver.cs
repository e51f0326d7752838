using UnityEngine;

/// <summary>
/// On the title scene's object named "CMPGDPRUtils": the consent plug-in's dialog, shown by
/// GlobalTitleManager.DoneLoadStaticFile in a country where the GDPR applies, sends its answer
/// ("agreed" or "declined") there. Either way the game's own privacy popup follows (GDPRPopup, made
/// for the title: agreeing goes on to the terms and has the consent sent at the title's touch,
/// declining starts the title again), and the answer given there is handed back to the plug-in,
/// which keeps it for the next start.
/// </summary>
public class GDPRDialogReceiver : MonoBehaviour
{
	void OnGDPRDialogResult(string result)
	{
		GDPRPopup popup = GDPRPopup.GetClass();
		popup.initData();
		popup.transform.Find("PanelMain/btn_yes").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => CMPGDPRUtils.Instance.setGDPRAgreedPolicyUpdates(true)));
		popup.transform.Find("PanelMain/btn_no").GetComponent<UIButton>().onClick.Add(new EventDelegate(() => CMPGDPRUtils.Instance.setGDPRAgreedPolicyUpdates(false)));
	}
}
