// Stand-in for NGUI 2.x's layout components (UIGrid, UITable), written from the game's callers: Reposition
// puts the active children of the object in rows or columns.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	// Children per row (Horizontal) or per column (Vertical); 0 puts them all on one line.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	void Start()
	{
		Reposition();
	}

	// Lays the active children out on a grid of cells, the first at the origin, going right then down
	// (Horizontal) or down then right (Vertical).
	public void Reposition()
	{
		int x = 0;
		int y = 0;
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!t.gameObject.active) continue;

			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal)
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);

			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}

public class UITable : MonoBehaviour
{
	// Set to lay the children out again at the next update.
	public bool repositionNow = false;

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Stacks the active children top to bottom, each as tall as the widgets it holds.
	void Reposition()
	{
		float y = 0f;
		Transform myTrans = transform;
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!t.gameObject.active) continue;

			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(pos.x, -y, pos.z);
			y += Height(t);
		}
	}

	// Height of the widgets under t, in t's parent's units.
	static float Height(Transform t)
	{
		float fHeight = 0f;
		foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
		{
			Vector3 scale = w.cachedTransform.localScale;
			fHeight = Mathf.Max(fHeight, w.relativeSize.y * scale.y);
		}
		return fHeight * t.localScale.y;
	}
}
