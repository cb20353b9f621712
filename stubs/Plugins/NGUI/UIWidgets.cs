// Stand-in for the NGUI 2.x widgets (UIWidget, UISprite, UISlicedSprite, UIFilledSprite, UILabel), written
// from the game's callers. Nothing is drawn: a widget keeps its colour, pivot, depth and sprite or text, and
// a label measures its text with UIFont's fixed glyph width (see UIAssets.cs).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public int depth = 0;

	Transform mTrans;
	UIPanel mPanel;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}

	// The panel that holds this widget: the nearest UIPanel up the hierarchy.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
			return mPanel;
		}
	}

	// The widget's size in its own units (before the transform's scale): one unit square for a sprite.
	public virtual Vector2 relativeSize
	{
		get { return Vector2.one; }
	}

	// How far the widget is drawn from its transform, in widget sizes: the top-left pivot draws right and
	// down from the position (0, 0), the centre pivot is (-0.5, 0.5), the bottom-right pivot (-1, 1).
	public Vector2 pivotOffset
	{
		get
		{
			Vector2 v = Vector2.zero;
			if (pivot == Pivot.Top || pivot == Pivot.Center || pivot == Pivot.Bottom) v.x = -0.5f;
			else if (pivot == Pivot.TopRight || pivot == Pivot.Right || pivot == Pivot.BottomRight) v.x = -1f;
			if (pivot == Pivot.Left || pivot == Pivot.Center || pivot == Pivot.Right) v.y = 0.5f;
			else if (pivot == Pivot.BottomLeft || pivot == Pivot.Bottom || pivot == Pivot.BottomRight) v.y = 1f;
			return v;
		}
	}

	// Puts the widget on whole pixels.
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = cachedTransform.localPosition;
		pos.x = Mathf.Round(pos.x);
		pos.y = Mathf.Round(pos.y);
		cachedTransform.localPosition = pos;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UISlicedSprite : UISprite
{
}

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	// The part of the sprite shown, 0 to 1.
	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UILabel : UIWidget
{
	public UIFont font;
	public string text = string.Empty;
	// Wrap width in the label's own units (0 = no wrapping) and most lines shown (0 = any number).
	public int lineWidth = 0;
	public int maxLineCount = 0;
	// Whether [rrggbb] colour codes in the text are read as codes.
	public bool supportEncoding = true;
	public UIFont.SymbolStyle symbolStyle = UIFont.SymbolStyle.Uncolored;

	// The printed size of the text: one unit per line high, UIFont.GlyphWidth per character wide.
	public override Vector2 relativeSize
	{
		get
		{
			string s = text;
			if (lineWidth > 0)
			{
				float scale = cachedTransform.localScale.x;
				s = UIFont.Wrap(s, (scale != 0f) ? lineWidth / scale : lineWidth, maxLineCount, supportEncoding);
			}
			Vector2 size = UIFont.CalculatePrintedSize(s, supportEncoding);
			if (size.x == 0f) size.x = 1f;
			if (size.y == 0f) size.y = 1f;
			return size;
		}
	}
}
