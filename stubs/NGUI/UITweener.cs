// Stands in for NGUI's tweens: UITweener and TweenAlpha, TweenScale, TweenPosition, TweenRotation. A tween
// plays by itself once added (or enabled), on the frame clock (unscaled time, as NGUI's default): it waits
// `delay`, then runs over `duration` with its easing `method` (and `animationCurve` when one is set), applying
// from..to to its target each frame. Style Once stops at the end: the tween disables itself, runs onFinished,
// then sends callWhenFinished to eventReceiver with the tween as argument. Loop and PingPong never finish.
// A tween whose from and to are still untouched when it wakes (a blank one on an object made from a missing
// prefab) takes the current value for both, as NGUI does for a tween added in the editor, so it moves nothing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut, BounceIn }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Maps the eased factor once more when set (NGUI's default curve is the identity).</summary>
	public AnimationCurve animationCurve;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted;
	float mWait;
	float mFactor;
	float mDirection = 1f;

	protected virtual void Start() { Step(); }

	protected virtual void Update() { Step(); }

	void Step()
	{
		float delta = Time.unscaledDeltaTime;
		if (!mStarted)
		{
			// The first frame only starts the delay.
			mStarted = true;
			mWait = delay;
			return;
		}
		if (mWait > 0f)
		{
			mWait -= delta;
			if (mWait > 0f) return;
			delta = -mWait;
			mWait = 0f;
		}
		mFactor += duration <= 0f ? mDirection : mDirection * delta / duration;

		if (style == Style.Loop && mFactor > 1f)
		{
			mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			// Bounce off the end and turn round.
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDirection = -mDirection;
		}

		if (style == Style.Once && (duration <= 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this);
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void Sample(float factor, bool isFinished)
	{
		float t = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseInOut:
				// Slow at both ends: t - sin(2 pi t) / (2 pi).
				t -= Mathf.Sin(2f * Mathf.PI * t) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				t = Bounce(t);
				break;
		}
		if (animationCurve != null) t = animationCurve.Evaluate(t);
		OnUpdate(t, isFinished);
	}

	/// <summary>Reaches 1 with three shrinking bounces (parabolas through 1 at 4/11, 8/11, 10/11 and 1).</summary>
	static float Bounce(float t)
	{
		const float k = 121f / 16f;
		if (t < 4f / 11f) return k * t * t;
		if (t < 8f / 11f) { t -= 6f / 11f; return k * t * t + 0.75f; }
		if (t < 10f / 11f) { t -= 9f / 11f; return k * t * t + 0.9375f; }
		t -= 21f / 22f;
		return k * t * t + 0.984375f;
	}

	/// <summary>Applies the eased factor (0 = from, 1 = to) to the target.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(1f); }

	public void PlayReverse() { Play(-1f); }

	void Play(float direction)
	{
		mDirection = direction;
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Step();
	}

	/// <summary>Back to the start of the current direction (from when playing forward), the delay to come again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDirection < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Replaces onFinished with this one callback.</summary>
	public void SetOnFinished(EventDelegate.Callback del)
	{
		onFinished.Clear();
		onFinished.Add(new EventDelegate(del));
	}
}

/// <summary>Tweens the alpha of the widget or panel on its object (or the first one under it).</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;

	UIRect Target
	{
		get
		{
			if (mRect == null)
			{
				mRect = NGUITools.Existing<UIRect>(gameObject);
				if (mRect == null)
				{
					UIRect[] rects = GetComponentsInChildren<UIRect>(true);
					if (rects.Length > 0) mRect = rects[0];
				}
			}
			return mRect;
		}
	}

	protected virtual void Awake()
	{
		if (from == 1f && to == 1f && Target != null) from = to = Target.alpha;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (Target != null) Target.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected virtual void Awake()
	{
		if (from == Vector3.one && to == Vector3.one) from = to = transform.localScale;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected virtual void Awake()
	{
		if (from == Vector3.zero && to == Vector3.zero) from = to = transform.localPosition;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

/// <summary>Tweens the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected virtual void Awake()
	{
		if (from == Vector3.zero && to == Vector3.zero) from = to = transform.localEulerAngles;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Euler(from * (1f - factor) + to * factor);
	}
}
