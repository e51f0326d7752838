using UnityEngine;

/// <summary>
/// Full-screen colour over the UI that fades in or out, for scene changes. Fading out covers the
/// screen with the colour; fading in uncovers it. The callback, when given, runs at the end.
/// </summary>
public class FadeInOut : MonoBehaviour
{
	private static FadeInOut _instance = null;
	public static FadeInOut Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = FindObjectOfType(typeof(FadeInOut)) as FadeInOut;
				if (!_instance)
				{
					GameObject container = new GameObject("FadeInOut");
					_instance = container.AddComponent(typeof(FadeInOut)) as FadeInOut;
				}
			}
			return _instance;
		}
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay, PopupCallBackFunc callback)
	{
		GameObject ui_ro = GameObject.Find("UI Root");
		if (ui_ro != null)
		{
			transform.parent = ui_ro.transform;
			transform.localScale = new Vector3(1f, 1f, 1f);
		}

		UITexture screen = GetComponent<UITexture>();
		if (screen == null)
			screen = gameObject.AddComponent<UITexture>();
		screen.color = color;
		screen.depth = 10000;

		TweenAlpha tween = gameObject.AddComponent<TweenAlpha>();
		tween.from = isFadeIn ? 1f : 0f;
		tween.to = isFadeIn ? 0f : 1f;
		tween.duration = duration;
		tween.delay = delay;
		tween.style = UITweener.Style.Once;
		tween.SetOnFinished(() => {
			Destroy(tween);
			if (callback != null)
				callback();
		});
		screen.alpha = tween.from;
	}
}
