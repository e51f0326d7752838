using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the list of open popups of the scene and plays their open and close effects. Popups add
/// their holder object when they open and remove it when they close; the popup destroys its own
/// objects (usually in the method the close effect calls back).
/// </summary>
public class PopupUIManager : MonoBehaviour
{
	private static PopupUIManager _instance = null;
	private List<GameObject> m_PopupList = new List<GameObject>();
	// Open and close effects still running; buttons behind a popup ignore clicks meanwhile.
	private List<UITweener> m_EffectList = new List<UITweener>();

	public static PopupUIManager Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(PopupUIManager)) as PopupUIManager;
				if (!_instance)
				{
					GameObject container = new GameObject("PopupUIManager");
					_instance = container.AddComponent(typeof(PopupUIManager)) as PopupUIManager;
				}
			}
			return _instance;
		}
	}

	public static bool IsCreatedInstance()
	{
		if (_instance == null)
			return false;
		return true;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void AddPopup(GameObject popup)
	{
		if (!m_PopupList.Contains(popup))
			m_PopupList.Add(popup);
	}

	// Only takes the popup out of the list; the caller destroys it.
	public void RemoveObject(GameObject popup)
	{
		m_PopupList.Remove(popup);
	}

	public void Clear()
	{
		m_PopupList.Clear();
		m_EffectList.Clear();
	}

	public bool IsShowPopup()
	{
		m_PopupList.RemoveAll(obj => obj == null);
		return m_PopupList.Count > 0;
	}

	public bool CanNotClickButton()
	{
		m_EffectList.RemoveAll(tween => tween == null);
		return m_EffectList.Count > 0;
	}

	// The widget grows from half size to full; when it is done, func is sent to target.
	public void StartOpenShow_GrowEdge(GameObject widget, GameObject target = null, string func = null)
	{
		PlayScale(widget, new Vector3(0.5f, 0.5f, 1f), Vector3.one, 0.2f, target, func);
	}

	// The widget shrinks to nothing; when it is done, func is sent to target.
	public void StartCloseShow_GrowEdge(GameObject widget, GameObject target, string func)
	{
		PlayScale(widget, widget != null ? widget.transform.localScale : Vector3.one, Vector3.zero, 0.1f, target, func);
	}

	public void HelperOpen_Move(GameObject obj, Vector3 from, Vector3 to, GameObject target, string func, UITweener.Method method = UITweener.Method.Linear, float time = 0.15f)
	{
		TweenPosition tween = obj.AddComponent<TweenPosition>();
		tween.from = from;
		tween.to = to;
		tween.duration = time;
		tween.method = method;
		tween.style = UITweener.Style.Once;
		SetReceiver(tween, target, func);
	}

	void PlayScale(GameObject widget, Vector3 from, Vector3 to, float time, GameObject target, string func)
	{
		if (widget == null)
		{
			if (target != null && !string.IsNullOrEmpty(func))
				target.SendMessage(func);
			return;
		}

		TweenScale tween = widget.AddComponent<TweenScale>();
		tween.from = from;
		tween.to = to;
		tween.duration = time;
		tween.method = UITweener.Method.EaseInOut;
		tween.style = UITweener.Style.Once;
		m_EffectList.Add(tween);
		// Runs before the receiver is called, so the popup's callback can already click.
		tween.SetOnFinished(() => { m_EffectList.Remove(tween); Destroy(tween); });
		SetReceiver(tween, target, func);
	}

	void SetReceiver(UITweener tween, GameObject target, string func)
	{
		if (target == null || string.IsNullOrEmpty(func))
			return;
		tween.eventReceiver = target;
		tween.callWhenFinished = func;
	}
}
