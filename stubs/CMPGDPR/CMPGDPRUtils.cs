// Stands in for the CMP GDPR consent plug-in (global class CMPGDPRUtils), a privacy-consent service.
// A plain stand-in: the GDPR applies when the setting GAME_COUNTRY (default US) is an EU/EEA country code.
// The consent dialog is answered at once with the setting GAME_GDPR_CONSENT ("agreed", the default, or
// "declined"): the answer is kept in PlayerPrefs, as the plug-in keeps it on the device, and sent with
// SendMessage("OnGDPRDialogResult", "agreed" | "declined") to the GameObject whose name the game passes.
// The game hands back the answer its own popup got (setGDPRAgreedPolicyUpdates), which is kept the same way.
using System;
using UnityEngine;

public class CMPGDPRUtils
{
	const string AgreedKey = "CMPGDPRUtils.Agreed";
	const string ResultMethod = "OnGDPRDialogResult";
	static readonly string[] EnforcedCountries = {
		"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
		"LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO" };

	static CMPGDPRUtils s_Instance;

	public static CMPGDPRUtils Instance
	{
		get
		{
			Initialize();
			return s_Instance;
		}
	}

	public static void Initialize()
	{
		if (s_Instance == null)
			s_Instance = new CMPGDPRUtils();
	}

	public bool checkIsGDPREnforcedCountry()
	{
		string country = (Environment.GetEnvironmentVariable("GAME_COUNTRY") ?? string.Empty).Trim().ToUpperInvariant();
		return Array.IndexOf(EnforcedCountries, country) >= 0;
	}

	// Whether the player has agreed to the current privacy policy in this plug-in's dialog.
	public bool checkIfGDPRAgreedPolicyUpdates()
	{
		return PlayerPrefs.GetInt(AgreedKey, 0) == 1;
	}

	public void setGDPRAgreedPolicyUpdates(bool agreed)
	{
		PlayerPrefs.SetInt(AgreedKey, agreed ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void showGDPRDialog(string gameObjectName)
	{
		string consent = (Environment.GetEnvironmentVariable("GAME_GDPR_CONSENT") ?? string.Empty).Trim();
		bool agreed = consent == string.Empty || consent.Equals("agreed", StringComparison.OrdinalIgnoreCase);
		PlayerPrefs.SetInt(AgreedKey, agreed ? 1 : 0);
		PlayerPrefs.Save();

		GameObject target = GameObject.Find(gameObjectName);
		if (target == null)
		{
			Debug.Log("CMPGDPRUtils: no GameObject named " + gameObjectName + " to answer");
			return;
		}
		target.SendMessage(ResultMethod, agreed ? "agreed" : "declined", SendMessageOptions.DontRequireReceiver);
	}
}
