// Stands in for NGUI's panels and layout: UIPanel (depth, sorting order, alpha, clip region), UIGrid
// (Reposition over the live children, GetChildList), UIScrollView, SpringPanel, and the bars UIProgressBar,
// UISlider, UIScrollBar. Nothing is drawn and nothing is dragged: the scroll view keeps its drag amount and
// bars, and SpringPanel moves the panel to its target on the frame clock.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	float mAlpha = 1f;

	public int depth;
	public int sortingOrder;
	/// <summary>Centre of the clip region (the screen's size) in the panel's space; SpringPanel moves it.</summary>
	internal Vector2 clipOffset;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	/// <summary>Rebuilds the draw calls; there are none.</summary>
	public void Refresh() { }

	/// <summary>How far a rectangle (min, max) in the panel's space must move to lie within the clip region.</summary>
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float w = Screen.width, h = Screen.height;
		return new Vector3(Constrain(min.x, max.x, clipOffset.x - w * 0.5f, clipOffset.x + w * 0.5f),
			Constrain(min.y, max.y, clipOffset.y - h * 0.5f, clipOffset.y + h * 0.5f), 0f);
	}

	static float Constrain(float min, float max, float areaMin, float areaMax)
	{
		// Content larger than the area may move until its edge meets the area's edge.
		float excess = (max - min) - (areaMax - areaMin);
		if (excess > 0f) { areaMin -= excess; areaMax += excess; }
		float offset = 0f;
		if (min < areaMin) offset += areaMin - min;
		if (max > areaMax) offset -= max - areaMax;
		return offset;
	}
}

public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;

	/// <summary>The grid's children in hierarchy order (inactive ones too; destroyed ones until the frame ends).</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < transform.childCount; i++) list.Add(transform.GetChild(i));
		return list;
	}

	/// <summary>Lays the children out in one row, cellWidth apart, starting at the grid's origin.</summary>
	public void Reposition()
	{
		List<Transform> list = GetChildList();
		for (int i = 0; i < list.Count; i++)
		{
			Vector3 pos = list[i].localPosition;
			list[i].localPosition = new Vector3(i * cellWidth, 0f, pos.z);
		}
	}
}

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }

	public void Set(float value, bool notify) { this.value = value; }
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }

public class UIScrollView : MonoBehaviour
{
	public delegate void OnDragNotification();

	UIProgressBar mVertical;

	public bool disableDragIfFits;
	/// <summary>The drag's momentum; nothing drags here, so it stays zero.</summary>
	public Vector3 currentMomentum = Vector3.zero;
	public OnDragNotification onDragFinished;
	public OnDragNotification onMomentumMove;
	/// <summary>Where the view stands in its content, 0..1 on each axis (0,0 = the top left).</summary>
	internal Vector2 dragAmount;

	/// <summary>
	/// The vertical bar, wired in the prefab in NGUI: here the first UIScrollBar already under one of the
	/// scroll view's ancestors below the scene root (the popup the view belongs to).
	/// </summary>
	public UIProgressBar verticalScrollBar
	{
		get
		{
			if (mVertical != null) return mVertical;
			for (Transform t = transform.parent; t != null && t.parent != null; t = t.parent)
			{
				UIScrollBar[] bars = t.GetComponentsInChildren<UIScrollBar>(true);
				if (bars.Length > 0) return mVertical = bars[0];
			}
			return null;
		}
	}

	/// <summary>The content's bounds (the widgets under the view) in the view's space.</summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(false);
			if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f), max = -min;
			foreach (UIWidget w in widgets)
			{
				Vector3 c = w.transform.position - transform.position;
				min = new Vector3(Mathf.Min(min.x, c.x - w.width * 0.5f), Mathf.Min(min.y, c.y - w.height * 0.5f), 0f);
				max = new Vector3(Mathf.Max(max.x, c.x + w.width * 0.5f), Mathf.Max(max.y, c.y + w.height * 0.5f), 0f);
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
		if (updateScrollbars && verticalScrollBar != null) verticalScrollBar.value = dragAmount.y;
	}

	/// <summary>Back to the start of the content, with the bars.</summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		SetDragAmount(0f, 0f, true);
	}
}

public class SpringPanel : MonoBehaviour
{
	Vector3 target;
	float strength;

	/// <summary>Springs the panel on `go` to the local position `pos`; `strength` is the pull per millisecond x 1000.</summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.AddMissingComponent<SpringPanel>(go);
		sp.target = pos;
		sp.strength = strength;
		sp.enabled = true;
		return sp;
	}

	protected virtual void Update()
	{
		Vector3 before = transform.localPosition;
		// Each millisecond closes `strength` thousandths of the remaining distance.
		float keep = Mathf.Pow(1f - Mathf.Clamp01(strength * 0.001f), Mathf.Min(Time.deltaTime, 1f) * 1000f);
		Vector3 after = (before - target).magnitude < 0.1f ? target : Vector3.Lerp(target, before, keep);
		transform.localPosition = after;
		UIPanel panel = NGUITools.Existing<UIPanel>(gameObject);
		if (panel != null) panel.clipOffset -= new Vector2(after.x - before.x, after.y - before.y);
		if (after == target) enabled = false;
	}
}
