/*
 * Drives a clickable paper that zooms in to show a number grid, lets the player mark up to four
 * numbers, then zooms back out. ClickPaper routes clicks by m_State, and the tween finish
 * callbacks DoneZoomIn and DoneZoomOut complete each move into CHOICE or back to IDLE. Marked
 * numbers are kept in m_CheckList, keyed by number, and read through GetChoiceNumberList or
 * GetChoiceNumber. PlayBall and ReadyBall let outside code lock or reopen the paper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PowerBallPaper : MonoBehaviour
{
	const int MAX_CHECK = 4;
	/// <summary>
	/// Maps each marked number to its check-mark object; the count is capped at MAX_CHECK.
	/// </summary>
	Dictionary<int, GameObject> m_CheckList = new Dictionary<int, GameObject>();
	GameObject m_ChoiceNumber;
	PAPER_STATE m_State;

	UIButton m_PaperBtn;
	BoxCollider m_PaperCollider;

	/// <summary>
	/// Must run before any click, since it caches the button and collider that the zoom methods
	/// use.
	/// </summary>
	public void Init(GameObject parent)
	{
		gameObject.transform.parent = parent.transform;
		gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		gameObject.transform.localPosition = new Vector3(96.0f, 40.0f, -1.0f);
		m_PaperBtn = gameObject.GetComponent<UIButton>();
		m_PaperCollider = gameObject.GetComponent<BoxCollider>();
		m_PaperBtn.onClick.Add(new EventDelegate(ClickPaper));
	}

	public void ClickPaper()
	{
		// Clicks during ZOOM_IN, ZOOM_OUT or PLAY_BALL fall to default and are ignored.
		switch (m_State)
		{
			case PAPER_STATE.IDLE:	ZoomIn();	break;
			case PAPER_STATE.CHOICE:	ZoomOut();	break;
			default:	break;
		}
	}

	void ZoomIn()
	{
		if (m_State != PAPER_STATE.IDLE)
			return;

		PowerBallManager.Instance.SetActiveLableMatch(false);
		PowerBallManager.Instance.GetOutSpinControl();
		PowerBallManager.Instance.SetMcMotion(MC_MOTION.TOUCH);
		m_State = PAPER_STATE.ZOOM_IN;
		// The collider stays off until DoneZoomOut turns it back on.
		m_PaperCollider.enabled = false;
		CreateChoiceNumber();

		// The curve reaches 2 at the halfway point, so the scale overshoots past 1.4 (to about
		// 1.8) before settling at 1.4.
		AnimationCurve animCurve1 = new AnimationCurve(
		new Keyframe(0.0f, 0.0f),
		new Keyframe(0.5f, 2.0f),
		new Keyframe(1.0f, 1.0f));

		TweenScale tween1 = gameObject.AddComponent<TweenScale>();
		tween1.from = new Vector3(1.0f, 1.0f, 1.0f);
		tween1.to = new Vector3(1.4f, 1.4f, 1.0f);
		tween1.duration = 0.3f;
		tween1.animationCurve = animCurve1;
		tween1.style = UITweener.Style.Once;
		tween1.method = UITweener.Method.Linear;
		tween1.eventReceiver = gameObject;
		// The tween calls this method by name on the receiver when the scale ends, which moves the
		// state to CHOICE.
		tween1.callWhenFinished = "DoneZoomIn";

		TweenPosition tween2 = gameObject.AddComponent<TweenPosition>();
		tween2.from = gameObject.transform.localPosition;
		var to = tween2.from;
		// Shifts 100 units right; ZoomOut shifts the same 100 back left.
		to.x += 100.0f;
		tween2.to = to;
		tween2.duration = 0.15f;
		tween2.style = UITweener.Style.Once;
		tween2.method = UITweener.Method.Linear;
	}

	void DoneZoomIn()
	{
		m_State = PAPER_STATE.CHOICE;
		TweenScale tween = gameObject.GetComponent<TweenScale>();
		Destroy(tween);
	}

	void ZoomOut()
	{
		if (m_State != PAPER_STATE.CHOICE)
			return;

		PowerBallManager.Instance.SetActiveLableMatch(true);
		m_State = PAPER_STATE.ZOOM_OUT;
		TweenScale tween1 = gameObject.AddComponent<TweenScale>();
		tween1.from = new Vector3(1.4f, 1.4f, 1.0f);
		tween1.to = new Vector3(1.0f, 1.0f, 1.0f);
		tween1.duration = 0.1f;
		tween1.style = UITweener.Style.Once;
		tween1.method = UITweener.Method.Linear;
		tween1.eventReceiver = gameObject;
		tween1.callWhenFinished = "DoneZoomOut";

		TweenPosition tween2 = gameObject.AddComponent<TweenPosition>();
		tween2.from = gameObject.transform.localPosition;
		var to = tween2.from;
		to.x -= 100.0f;
		tween2.to = to;
		tween2.duration = 0.1f;
		tween2.style = UITweener.Style.Once;
		tween2.method = UITweener.Method.Linear;
	}

	void DoneZoomOut()
	{
		PowerBallManager.Instance.GetInSpinControl();
		PowerBallManager.Instance.SetMcMotion(MC_MOTION.WAIT_0);
		m_State = PAPER_STATE.IDLE;
		// The grid is destroyed, but check marks are parented to the paper itself, so they and
		// m_CheckList remain.
		Destroy(m_ChoiceNumber);
		m_PaperCollider.enabled = true;
		TweenScale tween = gameObject.GetComponent<TweenScale>();
		Destroy(tween);
	}

	void CreateChoiceNumber()
	{
		GameObject prefab = MyAssetBundle.LoadPrefab("powerball", "ChoiceNumber");
		m_ChoiceNumber = (GameObject)Instantiate(prefab);
		MyAssetBundle.ChangeShader(m_ChoiceNumber);
		m_ChoiceNumber.transform.parent = gameObject.transform;
		m_ChoiceNumber.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		m_ChoiceNumber.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		var btns = m_ChoiceNumber.GetComponentsInChildren<UIButton>();
		foreach (var btn in btns)
		{
			// Each number button passes its own GameObject to ClickNumber, which reads the number
			// from that object's name.
			EventDelegate ed = new EventDelegate(this, "ClickNumber");
			ed.parameters[0] = new EventDelegate.Parameter();
			ed.parameters[0].obj = btn.gameObject;
			ed.parameters[0].expectedType = typeof(GameObject);

			EventDelegate.Add(btn.onClick, ed);
		}
	}

	void ClickNumber(GameObject obj)
	{
		// A button named "No_12" gives 12; a name that still holds non-digits makes
		// Convert.ToInt32 throw.
		int num = Convert.ToInt32(obj.name.Replace("No_", string.Empty));
		// Clicking an unmarked number adds a check if fewer than four are marked; clicking a
		// marked one removes it.
		if (!m_CheckList.ContainsKey(num))
		{
			if (m_CheckList.Count < MAX_CHECK)
			{
				GameObject prefab = MyAssetBundle.LoadPrefab("powerball", "Check");
				GameObject check = (GameObject)Instantiate(prefab);
				MyAssetBundle.ChangeShader(check);

				var pos = obj.transform.localPosition;
				pos.z -= 10.0f;

				check.transform.parent = gameObject.transform;
				check.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
				check.transform.localPosition = pos;
				m_CheckList.Add(num, check);

				Sound.Play(SND.LUCKYBALL_CHECK_SND, false, false);
			}
		}
		else
		{
			Destroy(m_CheckList[num]);
			m_CheckList.Remove(num);
		}

		// Marking the fourth number closes the paper through ZoomOut.
		if (m_CheckList.Count >= MAX_CHECK)
			ZoomOut();
	}

	public List<int> GetChoiceNumberList()
	{
		return m_CheckList.Keys.ToList();
	}

	public string GetChoiceNumber()
	{
		// For keys 3, 17 and 25 this yields "3|17|25".
		var str = GetChoiceNumberList().Select(x => x.ToString()).ToArray();
		return string.Join("|", str);
	}

	public void PlayBall()
	{
		m_State = PAPER_STATE.PLAY_BALL;
	}

	public void ReadyBall()
	{
		m_State = PAPER_STATE.IDLE;
	}
}
