// Stand-in for NGUI 2.x's panels and their helpers (UIPanel, UIRoot, UIAnchor, UIScrollBar, UIDraggablePanel,
// UIDragPanelContents, SpringPanel), written from the game's callers. Nothing is drawn or dragged here: they
// keep the values the game sets and reads, UIRoot scales the UI to its manual height and the scroll bar
// reports its changes.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// The clipped area: centre x, y and size width, height in the panel's units.
	public Vector4 clipRange = Vector4.zero;

	Transform mTrans;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null) mTrans = transform;
			return mTrans;
		}
	}
}

public class UIRoot : MonoBehaviour
{
	// The height of the screen in UI units: the root is scaled so that manualHeight units fill it.
	public int manualHeight = 720;

	void Update()
	{
		if (manualHeight > 0)
		{
			float s = 2f / manualHeight;
			transform.localScale = new Vector3(s, s, s);
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
	// Offset in screen fractions (0.1 = a tenth of the screen).
	public Vector2 relativeOffset = Vector2.zero;
}

public class UIScrollBar : MonoBehaviour
{
	public enum Direction
	{
		Horizontal,
		Vertical,
	}

	public delegate void OnScrollBarChange(UIScrollBar sb);

	public UISprite background;
	public Direction direction = Direction.Horizontal;
	public bool inverted = false;
	public OnScrollBarChange onChange;

	float mScroll = 0f;
	float mSize = 1f;
	float mAlpha = 1f;

	// Position of the bar, 0 to 1; a change is reported to onChange.
	public float scrollValue
	{
		get { return mScroll; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mScroll != val)
			{
				mScroll = val;
				if (onChange != null) onChange(this);
			}
		}
	}

	// Size of the bar against the whole track, 0 to 1.
	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}

	public float alpha
	{
		get { return (background != null) ? background.alpha : mAlpha; }
		set
		{
			mAlpha = value;
			if (background != null) background.alpha = value;
		}
	}
}

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragFinished();

	// Called when a drag ends; nothing drags the panel here.
	public OnDragFinished onDragFinished;

	// How fast the panel still moves after a drag: it never moves here.
	public Vector3 currentMomentum
	{
		get { return Vector3.zero; }
	}
}

// Marks an object whose drags move the panel it sits in.
public class UIDragPanelContents : MonoBehaviour
{
}

// Springs a panel into place after a drag; nothing drags the panel here.
public class SpringPanel : MonoBehaviour
{
}
