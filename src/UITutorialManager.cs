using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tutorial of the menus (the language file's "ui_tuto" steps, by key: "World", "World2",
/// "Upgrade_T_3001" ...). While it runs, only the button the current Action step names may be
/// pressed (IsButtonDown), and the world's objects ignore taps; Ment steps show their text and go
/// on with a tap.
/// </summary>
public class UITutorialManager : MonoBehaviour
{
	private static UITutorialManager _instance = null;

	public static UITutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(UITutorialManager)) as UITutorialManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("UITutorialManager");
					_instance = go.AddComponent(typeof(UITutorialManager)) as UITutorialManager;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public bool m_IsTutorial = false;

	List<TutorialStruct> m_Steps;

	/// <summary>
	/// Starts the tutorial the data has under key, if any. popup is true for a popup's own
	/// tutorial (UpgradePopup) and false for a scene's; nothing is drawn here, so both run alike.
	/// </summary>
	public void InitUITutorialManager(string key, bool popup)
	{
		List<TutorialStruct> steps = JsonParse.Instance.GetTutorialList(key);
		if (steps == null || steps.Count == 0)
			return;

		m_Steps = steps;
		m_IsTutorial = true;
		ShowStep();
	}

	void Update()
	{
		if (m_IsTutorial && m_Steps[0].Type == TutorialTypes.Ment && Input.GetMouseButtonDown(0))
			NextStep();
	}

	void ShowStep()
	{
		TutorialStruct step = m_Steps[0];
		if (step.Type == TutorialTypes.CamaraMove)
		{
			NextStep();
			return;
		}
		if (step.Text.Length > 0)
			DefaultToast.Instance.Init(step.Text, 3.0f);
	}

	void NextStep()
	{
		m_Steps.RemoveAt(0);
		if (m_Steps.Count == 0)
		{
			m_IsTutorial = false;
			return;
		}
		ShowStep();
	}

	/// <summary>
	/// May this button be pressed now? Pressing the one the step waits for ends the step.
	/// </summary>
	public bool IsButtonDown(string name)
	{
		if (!m_IsTutorial)
			return true;

		TutorialStruct step = m_Steps[0];
		if (step.Type != TutorialTypes.Action || !name.Equals(step.Button))
			return false;

		NextStep();
		return true;
	}
}
