// Stands in for NGUI's input side: UIWidgetContainer, UIButtonColor, UIButton, UIButtonScale, UIToggle,
// UIInput, UICamera.Raycast and NGUITools. There is no event system: a click is NGUI's "OnClick" message,
// which the player sends to the pressed object (or calls on the button directly).
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	internal State mState = State.Normal;

	// The tints of the states; nothing is drawn, so they are only kept.
	public Color defaultColor = Color.white;
	public Color hover = Color.white;
	public Color pressed = Color.white;

	/// <summary>Changes the look only; whether a click works is up to the button's and collider's enabled flags.</summary>
	public virtual void SetState(State state, bool instant)
	{
		mState = state;
	}
}

public class UIButton : UIButtonColor
{
	string mNormalSprite;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>The sprite shown in the normal state; setting it changes the sprite on the button's object then.</summary>
	public string normalSprite
	{
		get
		{
			if (mNormalSprite == null)
			{
				UISprite sprite = NGUITools.Existing<UISprite>(gameObject);
				if (sprite != null) mNormalSprite = sprite.spriteName;
			}
			return mNormalSprite;
		}
		set
		{
			mNormalSprite = value;
			UISprite sprite = NGUITools.Existing<UISprite>(gameObject);
			if (sprite != null && mState == State.Normal) sprite.spriteName = value;
		}
	}

	/// <summary>
	/// True when the button can be clicked: the component is enabled, its object is active in the
	/// hierarchy, and its collider (a Collider or Collider2D on the same object, if it has one) is enabled.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled || !gameObject.activeInHierarchy) return false;
			Collider col = NGUITools.Existing<Collider>(gameObject);
			if (col != null) return col.enabled;
			Collider2D col2 = NGUITools.Existing<Collider2D>(gameObject);
			return col2 == null || col2.enabled;
		}
	}

	/// <summary>NGUI's click message: runs onClick when the button is enabled (isEnabled).</summary>
	public void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIButtonScale : MonoBehaviour { }

public class UIToggle : UIWidgetContainer
{
	bool mValue;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	/// <summary>Setting a different value runs onChange.</summary>
	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue == value) return;
			mValue = value;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>NGUI's click message: flips the value when the toggle is enabled and active.</summary>
	public void OnClick()
	{
		if (enabled && gameObject.activeInHierarchy) value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	string mValue = "";
	UILabel mLabel;

	/// <summary>The label that shows the text: the first UILabel on or under the input.</summary>
	public UILabel label
	{
		get
		{
			if (mLabel == null) mLabel = GetComponentInChildren<UILabel>();
			return mLabel;
		}
	}

	/// <summary>The typed text; a non-empty value is shown on the label.</summary>
	public string value
	{
		get { return mValue; }
		set
		{
			mValue = value ?? "";
			if (mValue.Length > 0 && label != null) label.text = mValue;
		}
	}
}

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// True when the screen point is over UI: an enabled Collider (NGUI's BoxCollider) on an object active in
	/// the hierarchy, in the "NGUI" layer or under a UIPanel, whose widget's rectangle contains the point.
	/// NGUI sizes such a collider to the widget on its object; a collider without a widget is not counted.
	/// Screen and world coordinates are the same here.
	/// </summary>
	public static bool Raycast(Vector3 screenPos)
	{
		int layer = LayerMask.NameToLayer("NGUI");
		foreach (GameObject go in Engine.Objects)
		{
			if (!go.activeInHierarchy) continue;
			Collider col = NGUITools.Existing<Collider>(go);
			UIWidget widget = NGUITools.Existing<UIWidget>(go);
			if (col == null || !col.enabled || widget == null || !IsUI(go, layer)) continue;
			if (widget.Contains(screenPos)) return true;
		}
		return false;
	}

	static bool IsUI(GameObject go, int layer)
	{
		if (go.layer == layer) return true;
		for (Transform t = go.transform; t != null; t = t.parent)
			if (NGUITools.Existing<UIPanel>(t.gameObject) != null) return true;
		return false;
	}
}

public static class NGUITools
{
	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T comp = Existing<T>(go);
		return comp != null ? comp : go.AddComponent<T>();
	}

	/// <summary>The first T on the object or its ancestors.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = Existing<T>(t.gameObject);
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>Tells the widgets under `go` that their parent changed, so they re-anchor; nothing here anchors.</summary>
	public static void MarkParentAsChanged(GameObject go) { }

	/// <summary>A T the object already has (no blank one made for a placeholder), or null.</summary>
	internal static T Existing<T>(GameObject go) where T : Component
	{
		T[] comps = go.GetComponents<T>();
		return comps.Length > 0 ? comps[0] : null;
	}
}
