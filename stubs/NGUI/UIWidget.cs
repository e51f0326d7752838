// Stands in for NGUI's widgets (UIRect, UIWidget, UIBasicSprite, UISprite, UITexture, UI2DSprite, UILabel)
// and the atlas types (UIAtlas, UISpriteData, NGUIText.Alignment). Nothing is drawn: each widget keeps its
// state (text, sprite name, colour, alpha, size, depth, pivot) for the game and the player to read.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	/// <summary>The nearest UIRect (widget or panel) above this one.</summary>
	public UIRect parent
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				UIRect r = NGUITools.Existing<UIRect>(t.gameObject);
				if (r != null) return r;
			}
			return null;
		}
	}
}

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	Color mColor = Color.white;
	int mWidth = 100;
	int mHeight = 100;

	public Pivot pivot = Pivot.Center;
	public int depth;
	/// <summary>NGUI calls this with the draw call's material before drawing; nothing is drawn here.</summary>
	public Action<Material> onRender;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int width { get { return mWidth; } set { mWidth = Math.Max(2, value); } }
	public int height { get { return mHeight; } set { mHeight = Math.Max(2, value); } }

	/// <summary>Asks for a redraw; there is no drawing.</summary>
	public void MarkAsChanged() { }

	/// <summary>Sizes the widget to its art; without the art the size stays as it is.</summary>
	public virtual void MakePixelPerfect() { }

	/// <summary>Whether the point (x, y in world space) is on the widget's rectangle, placed by its pivot.</summary>
	internal bool Contains(Vector3 point)
	{
		int p = (int)pivot;
		float fx = p % 3 * 0.5f, fy = 1f - p / 3 * 0.5f;
		Vector3 pos = transform.position, scale = transform.lossyScale;
		float w = mWidth * Math.Abs(scale.x), h = mHeight * Math.Abs(scale.y);
		float left = pos.x - fx * w, bottom = pos.y - fy * h;
		return point.x >= left && point.x <= left + w && point.y >= bottom && point.y <= bottom + h;
	}
}

public abstract class UIBasicSprite : UIWidget { }

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;

	/// <summary>The sprite's entry in the atlas. The atlas art is missing, so its size is the widget's.</summary>
	public UISpriteData GetAtlasSprite()
	{
		if (string.IsNullOrEmpty(spriteName)) return null;
		return new UISpriteData { width = width, height = height };
	}
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
	public Material material;
}

public class UI2DSprite : UIBasicSprite { }

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8 }

	public string text = "";
	public Font trueTypeFont;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = new Vector2(1f, 1f);
	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;

	/// <summary>
	/// Sizes the label to its text. Without font metrics a glyph is taken as half the line height wide:
	/// the width is the longest line's length times half the height.
	/// </summary>
	public void AssumeNaturalSize()
	{
		int longest = 0;
		foreach (string line in (text ?? "").Split('\n'))
			longest = Math.Max(longest, line.Length);
		width = longest * height / 2;
	}
}

public class UIAtlas : MonoBehaviour { }

public class UISpriteData
{
	public int width;
	public int height;
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }
}
