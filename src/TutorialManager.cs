using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-game tutorial for one goods (the language file's "tuto" steps). While it runs, the
/// clock and new guests wait (GameInterface), and presses and drops are let through only on the
/// object the current Action step names. Ment steps show their text and go on with a tap.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private static TutorialManager _instance = null;

	public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(TutorialManager)) as TutorialManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("TutorialManager");
					_instance = go.AddComponent(typeof(TutorialManager)) as TutorialManager;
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
	public GoodsItems m_Goods = GoodsItems.None;

	List<TutorialStruct> m_Steps;
	// The button of the step just done: pressed again, it hands out anew what a missed drop threw away.
	string m_DoneButton = string.Empty;

	/// <summary>
	/// Starts the tutorial the data has for goods; false when there is none.
	/// </summary>
	public bool InitTutorialManager(GoodsItems goods)
	{
		List<TutorialStruct> steps = JsonParse.Instance.GetTutorialList(goods);
		if (steps == null || steps.Count == 0)
			return false;

		m_Steps = steps;
		m_Goods = goods;
		m_IsTutorial = true;
		ShowStep();
		return true;
	}

	void Update()
	{
		if (m_IsTutorial && m_Steps[0].Type == TutorialTypes.Ment && Input.GetMouseButtonDown(0))
			NextStep();
	}

	void ShowStep()
	{
		TutorialStruct step = m_Steps[0];
		// There is no camera to move in this game's scenes, so such a step just passes.
		if (step.Type == TutorialTypes.CamaraMove)
		{
			NextStep();
			return;
		}
		// The step's text stays while the round waits for the step.
		if (step.Text.Length > 0)
			DefaultToast.Instance.Init(step.Text, float.MaxValue);
	}

	void NextStep()
	{
		m_Steps.RemoveAt(0);
		if (m_Steps.Count == 0)
		{
			m_IsTutorial = false;
			m_Goods = GoodsItems.None;
			DefaultToast.Instance.Release();
			return;
		}
		ShowStep();
	}

	/// <summary>
	/// May this object be pressed now? Pressing the one the step waits for ends the step; the one of
	/// the step just done may be pressed again.
	/// </summary>
	public bool IsButtonDown(string name)
	{
		return (m_IsTutorial && name.Equals(m_DoneButton)) || IsStepButton(name);
	}

	/// <summary>
	/// May the dragged object be dropped on this target now? (The second argument, which the shops
	/// pass either way, makes no difference.)
	/// </summary>
	public bool IsButtonUp(string name, bool check = false)
	{
		return IsStepButton(name);
	}

	bool IsStepButton(string name)
	{
		if (!m_IsTutorial)
			return true;

		TutorialStruct step = m_Steps[0];
		if (step.Type != TutorialTypes.Action || !name.Equals(step.Button))
			return false;

		m_DoneButton = step.Button;
		NextStep();
		return true;
	}

	/// <summary>
	/// The colour the ordered goods are tinted with during the tutorial (the original tint isn't
	/// in the code: a plain yellow).
	/// </summary>
	public Color GetGoodsColor()
	{
		return new Color(1.0f, 1.0f, 0.0f);
	}
}
